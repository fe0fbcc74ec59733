/*
 * Loads a compact scene description into a flat list of renderable nodes and manages their
 * per-frame visibility and GPU memory. Unpack extracts a zipped scene into an XML structure file
 * plus binary stream files, undoing delta and interleave encodings on the way. Load reads those
 * files back and walks the shape tree recursively, folding each parent transform into its children
 * and attaching bounds, material and buffer data to each node that has geometry. At render time
 * the Cull overloads set CulledLastFrame and the visible index ranges, UpdateMask and
 * UpdateMinCameraDist rank nodes, and PruneMemory frees GPU buffers against a shared kilobyte
 * counter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Runtime.InteropServices;
using System.IO;

using System.IO.Compression;
using System.Xml.Linq;
using Common.DependencyServices;

using Calbedex.Shared.Geometry3D;

namespace Common.BimEngine
{
	public class SlimNode
	{
		public Float4x4 World;
		public BoundingSphere WorldBoundingSphere;
		public BoundingBox WorldBoundingBox;

		public bool IsTransparent;
		public Float3 Color;
		public float Alpha;

		/// <summary>
		/// Vertex, per-vertex ID and index data for this node, read from the binary streams by name
		/// and format.
		/// </summary>
		public DataSet VertexBuffer;
		public DataSet VertexIDBuffer;
		public DataSet IndexBuffer;
		/// <summary>
		/// Cleared by UpdateMask when none of the node's contained IDs is set in the mask; every
		/// Cull overload then treats the node as culled.
		/// </summary>
		public bool HasEnabledIDs = true;

		public ISlimNodeGPU GPUBuffers;
		/// <summary>
		/// Added to each entry of ContainedIDs before it is looked up in the mask passed to
		/// UpdateMask.
		/// </summary>
		public int IDOffset;

		/// <summary>
		/// When null, UpdateMask always leaves the node enabled.
		/// </summary>
		public int[] ContainedIDs;
		/// <summary>
		/// Stays null unless the geometry lists SubMesh elements; each entry covers the index range
		/// IdxLow up to IdxHigh.
		/// </summary>
		public List<SubMesh> SubMeshes = null;

		public class SubMesh
		{
			public BoundingBox WorldBoundingBox;
			public int IdxLow;
			public int IdxHigh;
		}

		public float Area;   // Only set when loading from file

		// Calculated each frame
		public bool CulledLastFrame;
		public bool TouchesClipPlane;
		/// <summary>
		/// Flattened low/high pairs of index ranges, e.g. {0,60,90,120}; null means the whole index
		/// buffer is used.
		/// </summary>
		public int[] VisibleIndexRanges = null;
		public double MinCameraDist;


		/// <summary>
		/// Overlapping fields let one byte array be read and written as shorts or ints in place, so
		/// delta sums and interleaving need no conversion copy.
		/// </summary>
		[StructLayout(LayoutKind.Explicit, Pack = 2)]
		private class MixBuffer
		{
			[FieldOffset(0)] public byte[] Bytes;
			[FieldOffset(0)] public short[] Shorts;
			[FieldOffset(0)] public int[] Ints;
		};

		public static void Unpack(string dc3file, string outbasefile)
		{
			// Unzip the file
			var tmpfiles = new List<string>();
			// Every output is first written under a ".tmp" name; the names are only finalised
			// after all streams are extracted.
			using (var datastr = DependencyServiceFactory.FileSystem.OpenStreamRead(dc3file))
			{
				var archive = new ZipArchive(datastr, ZipArchiveMode.Read);
				XDocument doc;
				using (var tmp = archive.GetEntry("structure.xml").Open())
				{
					DependencyServiceFactory.FileSystem.WriteStream(outbasefile + ".xml.tmp", tmp);
					tmpfiles.Add(outbasefile + ".xml.tmp");
				}

				using (var xmlstr = DependencyServiceFactory.FileSystem.OpenStreamRead(outbasefile + ".xml.tmp"))
				{
					doc = XDocument.Load(xmlstr);
                }

				// Without Stream elements the archive carries a single data.bin; otherwise each
				// stream becomes a file named by the output base plus the entry's extension.
				var streams = doc.Element("Scene").Elements("Stream").ToList();
				if (streams.Count < 1)
				{
					using (var f = archive.GetEntry("data.bin").Open())
                    {
						DependencyServiceFactory.FileSystem.WriteStream(outbasefile + ".bin.tmp", f);
						tmpfiles.Add(outbasefile + ".bin.tmp");
					}
				}
				else
                {
					foreach (var stream in streams)
                    {
						var fname = stream.Attribute("file").Value;
						var delta16 = stream.Attribute("delta16") != null;
						var delta32 = stream.Attribute("delta32") != null;
						var outname = outbasefile + Path.GetExtension(fname) + ".tmp";
						tmpfiles.Add(outname);
						var l = archive.GetEntry(fname).Length;
						using (var f = archive.GetEntry(fname).Open())
						{
							if (delta16 || delta32)
								using (var fw = DependencyServiceFactory.FileSystem.OpenStreamWrite(outname))
								{
									// Delta decoding is a running sum: stored values 5, 2, -1
									// become 5, 7, 6. The sum carries across 4096-byte chunks, so
									// values stay continuous at chunk boundaries.
									var buf = new MixBuffer { Bytes = new byte[4096] };
									int n = 1;
									int sum = 0;
									var shorts = buf.Shorts;
									var ints = buf.Ints;
									while (n > 0)
									{
										n = 0;
										int r;
										// Keeps reading until the chunk is full or the stream
										// ends, so short reads never split a 2- or 4-byte value
										// across chunks.
										while (n < buf.Bytes.Length && (r = f.Read(buf.Bytes, n, buf.Bytes.Length - n)) > 0)
											n += r;
										if (delta16)
											for (int i = 0; i < n / 2; i++)
											{
												sum += shorts[i];
												// The sum is kept as an int and truncated back to 16
												// bits, so wrap-around in the stored deltas cancels
												// out.
												shorts[i] = (short)sum;
											}
										else
											for (int i = 0; i < n / 4; i++)
											{
												sum += ints[i];
												ints[i] = sum;
											}
										fw.Write(buf.Bytes, 0, n);
									}
								}
							else
								DependencyServiceFactory.FileSystem.WriteStream(outname, f);
						}

						// The decoded file is split into four equal quarters and rewritten so
						// shorts alternate between them: a0 b0 c0 d0 a1 b1 c1 d1 and so on.
						if (stream.Attribute("interleave16x4") != null)
						{
							string outname1 = outname + ".moved";
							DependencyServiceFactory.FileSystem.MoveFile(outname, outname1);
                            using (var fw = DependencyServiceFactory.FileSystem.OpenStreamWrite(outname))
							{

								var sts = new Stream[4];
								var mbs = new MixBuffer[4];
								for (int i = 0; i < 4; i++)
								{
									sts[i] = DependencyServiceFactory.FileSystem.OpenStreamRead(outname1);
									// Each of the four readers starts at its own quarter of the
									// moved file.
									sts[i].Seek(sts[i].Length * i / 4, SeekOrigin.Begin);
									mbs[i] = new MixBuffer { Bytes = new byte[4096] };
								}
								var ob = new MixBuffer { Bytes = new byte[4096 * 4] };

								int n = 1;
								while (n > 0)
								{
									for (int i = 0; i < 4; i++)
									{
										n = sts[i].Read(mbs[i].Bytes, 0, mbs[i].Bytes.Length);
									}
									int j = 0;
									for (int i = 0; i < n / 2; i++)
									{
										for (int k = 0; k < 4; k++)
											ob.Shorts[j++] = mbs[k].Shorts[i];
									}
									// Each input chunk of n bytes contributes to all four
									// quarters, giving n * 4 output bytes.
									fw.Write(ob.Bytes, 0, n * 4);
								}
								foreach (var s in sts)
									s.Dispose();
							}
							DependencyServiceFactory.FileSystem.DeleteFile(outname1);
						}
					}
                }
            }

			// Move the file to the proper names
			foreach (string file in tmpfiles)
				DependencyServiceFactory.FileSystem.MoveFile(file, file.Substring(0, file.Length - 4));
		}

		public static IEnumerable<SlimNode> Load(string structurexml, string databin, Double3 offset)
		{
			// Load the structure
			XDocument doc;
            using (var stream = DependencyServiceFactory.FileSystem.OpenStreamRead(structurexml))
                doc = XDocument.Load(stream);
			var scene = doc.Element("Scene");

			// Load the data
			var binaryfiles = new List<string>();

			// A single data file is used when present; otherwise the stream file names are rebuilt
			// by replacing the last four characters of databin, such as ".bin", with each stream's
			// extension.
			if (DependencyServiceFactory.FileSystem.FileExists(databin))
				binaryfiles.Add(databin);
			else
            {
				string datapath = databin.Substring(0, databin.Length - 4);
				binaryfiles.AddRange(scene.Elements("Stream").Select((x) => datapath + Path.GetExtension(x.Attribute("file").Value)));
			}

			// Convert
			if (scene == null || scene.Attribute("compact") == null || scene.Attribute("compact").Value.ToLower() != "true")
			{
				throw new Exception("Not compact format");
			}
			var result = new List<SlimNode>();
			foreach (var elem in scene.Elements("Shape"))
			{
				// The offset becomes a translation passed as the parent transform to every
				// top-level shape, so it ends up in every node's World.
				LoadShapesCompact(elem, binaryfiles, Float4x4.CreateTranslation(new Float3((float)offset.X, (float)offset.Y, (float)offset.Z)), result);
			}
			return result;
		}

		private static Float3 ReadFloat3(XElement element, string attribute, Float3 defvalue)
		{
			if (element.Attribute(attribute) == null)
				return defvalue;
            return Float3.Parse(element.Attribute(attribute).Value);
		}

		private static float ReadFloat(XElement element, string attribute, float defvalue)
		{
			if (element.Attribute(attribute) == null)
				return defvalue;
            return float.Parse(element.Attribute(attribute).Value, CultureInfo.InvariantCulture );
		}

		private static Float4x4 ReadTransformation(XElement shapeelement)
		{
			var trans = shapeelement.Element("Transformation");
			if (trans != null)
			{
				var scale = new Float3(1.0f, 1.0f, 1.0f);
				var translation = new Float3(0f, 0f, 0f);

				if (trans.Attribute("translation") != null)
					translation = Float3.Parse(trans.Attribute("translation").Value);
				if (trans.Attribute("scale") != null)
					scale = Float3.Parse(trans.Attribute("scale").Value);

				var rotaxis = new Float3(1.0f, 0f, 0f);
				float rot = 0;
				if (trans.Attribute("rotation") != null)
				{
					// Four numbers: axis x, y, z followed by the angle.
					var erot = trans.Attribute("rotation").Value.Split(' ').Select((x) => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
					rotaxis = new Float3(erot[0], erot[1], erot[2]);
					rot = erot[3];
				}
				// Composed as scale, then axis rotation, then translation, in this multiplication
				// order.
				return Float4x4.CreateScaling(scale) * Float4x4.CreateAxisRotation(rot, rotaxis) * Float4x4.CreateTranslation(translation);

			}

			return Float4x4.Identity;
		}

		private static void LoadShapesCompact(XElement shapeelement, List<string> binaryfiles, Float4x4 parent, List<SlimNode> result)
		{
			// Local transform times parent, so the parent's transform is applied after the local
			// one.
			var transform = ReadTransformation(shapeelement) * parent;

    		var geometry = shapeelement.Element("Geometry");
			if (geometry != null)
			{
				// Nodes without a material keep this mid-grey colour.
				var node = new SlimNode { World = transform, Color = new Float3(0.5f, 0.5f, 0.5f), IsTransparent = false };

				var material = shapeelement.Element("Material");
				if (material != null)
				{
					var surfaceparam = material.Element("MaterialParams");

					float alpha = 1f;

					var t = surfaceparam.Attribute("is_transparent");
					var trans = surfaceparam.Attribute("transparency");
					if (t != null && t.Value.ToLower() == "true" && trans != null)
					{
						// Transparency 0.3 gives alpha 0.7, which is below 0.99, so the node
						// counts as transparent.
						alpha = 1f - float.Parse(trans.Value, CultureInfo.InvariantCulture);
					}
					node.IsTransparent = alpha < 0.99f;
					node.Alpha = alpha;
					if (surfaceparam.Attribute("diffuse") != null)
					{
						// Colour components are integers 0 to 255, separated by spaces or commas;
						// "255,128,0" becomes (1, 0.502, 0).
						var cols = surfaceparam.Attribute("diffuse").Value.Split(' ', ',').Select((x) => int.Parse(x)).ToArray();

						node.Color = new Float3(cols[0] / 255f, cols[1] / 255f, cols[2] / 255f);
					}
				}

				if (geometry.Attribute("boundingcenter") != null)
				{
					var bp = ReadFloat3(geometry, "boundingcenter", Float3.Zero);
					var c = transform.TransformCoordinate(bp);
					float r = ReadFloat(geometry, "boundingradius", 0f);
					// The offset r/1.73 on each axis is a vector of length about r, so measuring
					// it after the transform gives a world radius that reflects any scaling.
					var brorig = transform.TransformCoordinate(bp + new Float3(r / 1.73f, r / 1.73f, r / 1.73f));
					var front = (c - brorig);
					var ir = front.Length();
					node.WorldBoundingSphere = new BoundingSphere { Center = c, Radius = ir };
					// World is replaced so it also scales by the bounding radius and moves to the
					// bounding centre before the shape transform.
					node.World = Float4x4.CreateScaling(new Float3(r, r, r)) * Float4x4.CreateTranslation(bp) * transform;
				}

				// Transforms all eight corners of the local box and takes their component-wise min
				// and max, giving a world axis-aligned box that encloses a rotated one.
				var getbb = new Func<XElement, BoundingBox>((xe) =>
				{
					var bb = new Float3[] { ReadFloat3(xe, "bbmin", Float3.Zero), ReadFloat3(xe, "bbmax", Float3.Zero) };
					var newmax = transform.TransformCoordinate(bb[0]);
					var newmin = newmax;
					for (int i = 0; i < 2; i++)
						for (int j = 0; j < 2; j++)
							for (int k = 0; k < 2; k++)
							{
								var v = transform.TransformCoordinate(new Float3(bb[i].X, bb[j].Y, bb[k].Z));
								newmin = Float3.Min(newmin, v);
								newmax = Float3.Max(newmax, v);
							}
					return new BoundingBox { Min = newmin, Max = newmax };
				});

				if (geometry.Attribute("bbmin") != null)
				{
					node.WorldBoundingBox = getbb(geometry);
				}
				else
				{
					// A null box makes the culling code rely on the bounding sphere alone.
					node.WorldBoundingBox = null;
				}

				foreach (var sub in geometry.Elements("SubMesh"))
				{
					int low = int.Parse(sub.Attribute("idxlow").Value);
					int high = int.Parse(sub.Attribute("idxhigh").Value);
					if (node.SubMeshes == null)
						node.SubMeshes = new List<SubMesh>();
					node.SubMeshes.Add(new SubMesh { IdxLow = low, IdxHigh = high, WorldBoundingBox = getbb(sub) });
				}

				node.Area = ReadFloat(geometry, "trianglearea", 0);

				node.VertexBuffer = DataSet.Get(binaryfiles, geometry, "Coordinates", "4in16");
				node.IndexBuffer = DataSet.Get(binaryfiles, geometry, "TriangleIndices", "1u16");
				node.VertexIDBuffer = DataSet.Get(binaryfiles, geometry, "VertexIds", "1u32");
				var containedids = DataSet.Get(binaryfiles, geometry, "ContainedIds", null);
				if (containedids != null)
				{
					node.ContainedIDs = containedids.ReadIndices();
				}

				// Parents are added before their children, so result is in depth-first order.
				result.Add(node);

			}

			var children = shapeelement.Element("Children");
			if (children != null)
			{
				foreach (var childelem in children.Elements("Shape"))
				{
					LoadShapesCompact(childelem, binaryfiles, transform, result);
				}
			}
		}

		/// <summary>
		/// Shallow copy: buffers and arrays stay shared, only the GPU buffer reference is dropped,
		/// so the clone does not hold the original's GPU resources.
		/// </summary>
		public SlimNode CloneNoGPU()
		{
			var s = (SlimNode)MemberwiseClone();
			s.GPUBuffers = null;
			return s;
		}

		public int GPUBufferSize()
		{
			return VertexBuffer.Size + VertexIDBuffer.Size + IndexBuffer.Size;
		}

		public static int MemoryUsageKb = 0;
		public void IncrementMemory()
		{
			// Each node's size is truncated to whole kilobytes; Increment and Decrement use the
			// same figure so the shared counter balances, e.g. 3000 bytes counts as 2 KB both
			// ways.
			MemoryUsageKb += GPUBufferSize() / 1024;
		}

		public void DecrementMemory()
		{
			MemoryUsageKb -= GPUBufferSize() / 1024;
		}

		/// <summary>
		/// On the first call of a frame it frees buffers of nodes culled last frame and clears the
		/// flag through the ref; then it frees from the end of the list toward the front until
		/// usage is below the limit, so list order sets which nodes lose buffers first.
		/// </summary>
		public static void PruneMemory(List<SlimNode> nodes, int maxmemkb, ref bool firstInFrame)
		{
			Action<SlimNode> remove = (sn) =>
				{
					// Nodes without buffers are skipped, so repeated calls free nothing twice.
					if (sn.GPUBuffers != null)
					{
						sn.DecrementMemory();
						sn.GPUBuffers.Dispose();
						sn.GPUBuffers = null;
					}
				};

			// If first, remove all that did not participate last frame, then remove while memory usage is too high
			if (firstInFrame)
			{
				firstInFrame = false;
				foreach (var sn in nodes)
				{
					if (sn.CulledLastFrame)
					{
						remove(sn);
					}
				}
			}

			for (int i = nodes.Count - 1; i >= 0; i--)
			{
				if (MemoryUsageKb < maxmemkb)
					break;
				remove(nodes[i]);
			}
		}


		/// <summary>
		/// Updates the CulledLastFrame flag
		/// </summary>
		/// <param name="frustum">The &lt;see cref="ViewFrustum" /></param>
		public bool Cull(ViewFrustum frustum, Float4 clipplane)
		{
			Cull(frustum);
			TouchesClipPlane = false;
			if (!CulledLastFrame && clipplane!= Float4.Zero)
			{
				// Signed distance of the sphere centre from the plane: with d = -2 and radius 3
				// the node stays visible but touches the plane; with d = -4 it is culled.
				var d = clipplane.XYZ.Dot(WorldBoundingSphere.Center) + clipplane.W;
				CulledLastFrame |= d + WorldBoundingSphere.Radius < 0;
				TouchesClipPlane = !CulledLastFrame && d - WorldBoundingSphere.Radius < 0;
			}
			return CulledLastFrame;
		}

		public bool Cull(List<Float4> clipplanes)
		{
			CulledLastFrame = !HasEnabledIDs;
			foreach (var plane in clipplanes)
			{
				if (CulledLastFrame)
					break;
				// The sphere is culled only if it lies entirely on the negative side of a plane.
				var d = plane.XYZ.Dot(WorldBoundingSphere.Center) + plane.W;
				CulledLastFrame |= d + WorldBoundingSphere.Radius < 0;

				// If we have a bb, do a better cull
				if (WorldBoundingBox != null)
				{
					// Picks the box corner farthest along the plane normal; if even that corner is
					// behind the plane, the whole box is.
					Float3 check = new Float3(plane.X > 0 ? WorldBoundingBox.Max.X : WorldBoundingBox.Min.X,
										 plane.Y > 0 ? WorldBoundingBox.Max.Y : WorldBoundingBox.Min.Y,
										 plane.Z > 0 ? WorldBoundingBox.Max.Z : WorldBoundingBox.Min.Z);
					CulledLastFrame |= plane.XYZ.Dot(check) + plane.W < 0;
				}
			}
			return CulledLastFrame;
		}

		public bool Cull(ViewFrustum frustum)
		{
			// The sphere test runs first; the box test only refines nodes the sphere left visible.
			CulledLastFrame = !HasEnabledIDs ||
				!frustum.OffsetInside(WorldBoundingSphere.Center.ToDouble3(), (double)WorldBoundingSphere.Radius);
			if (!CulledLastFrame && WorldBoundingBox != null)
			{
				var m = frustum.BBoxIntersecting(WorldBoundingBox.Min.ToDouble3(), WorldBoundingBox.Max.ToDouble3());
				if (m == ViewFrustum.IntersectStatus.Outside)
				{
					CulledLastFrame = true;
				}
				VisibleIndexRanges = null;
				// Only a partly visible node with submeshes gets index ranges; otherwise the
				// ranges stay null and the whole buffer is used.
				if (m == ViewFrustum.IntersectStatus.Intersecting && SubMeshes != null)
				{
					int low = 0;
					int high = 0;

					// Add a new range
					var addnew = new Action(() =>
					{
                        if (VisibleIndexRanges == null)
                        {
                            VisibleIndexRanges = new int[2];
                        }
                        else
						{
							var oldarray = VisibleIndexRanges;
							VisibleIndexRanges = new int[oldarray.Length + 2];
							oldarray.CopyTo(VisibleIndexRanges, 0);
						}
						VisibleIndexRanges[VisibleIndexRanges.Length - 2] = low;
						VisibleIndexRanges[VisibleIndexRanges.Length - 1] = high;
					});

					foreach (var sm in SubMeshes)
					{
						if (frustum.BBoxIntersecting(sm.WorldBoundingBox.Min.ToDouble3(), sm.WorldBoundingBox.Max.ToDouble3()) != ViewFrustum.IntersectStatus.Outside)
						{
							// Touching ranges are merged: visible submeshes [0,30), [30,60) and
							// [90,120) give the pairs 0,60 and 90,120.
							if (sm.IdxLow == high) // Extension of the last one
								high = sm.IdxHigh;
							else // New index
							{
								if (low < high)
									addnew();

								low = sm.IdxLow;
								high = sm.IdxHigh;
							}
						}
					}
					if (low < high)
					{
						// A single merged range covering the whole index buffer adds nothing,
						// leaving the ranges null.
						if (low > 0 || high < IndexBuffer.Count)
							addnew();
					}
				}
			}
			return CulledLastFrame;
		}

		/// <summary>
		/// Must be called after Cull()
		/// </summary>
		/// <param name="eyepos"></param>
		public void UpdateMinCameraDist(Float3 eyepos)
		{
			// Distance from the eye to the sphere surface, clamped at zero and scaled by 100;
			// larger meshes per index are pulled slightly closer, and nodes with no enabled IDs
			// are pushed back by 100. Centre distance 12, radius 2, area 500 and 99 indices give
			// 1000 - 0.5 + 0.00002 = 999.50002.
			MinCameraDist = (WorldBoundingSphere.Center - eyepos).Length() - WorldBoundingSphere.Radius;
			var meancomponentarea = Area / (IndexBuffer.Count + 1);
			MinCameraDist = Math.Max(0, MinCameraDist) * 100 - meancomponentarea * 0.1 + WorldBoundingSphere.Radius * 0.00001 + (HasEnabledIDs ? 0 : 100);
		}

		public static void UpdateMask(IEnumerable<SlimNode> nodes, uint[] mask)
		{
			foreach (var node in nodes)
			{
				// A node is enabled if it has no ID list, or if any of its IDs plus IDOffset falls
				// inside the mask with a non-zero entry; IDs beyond the mask are ignored.
				node.HasEnabledIDs = node.ContainedIDs == null;
				if (!node.HasEnabledIDs)
				{
					foreach (var id in node.ContainedIDs)
						if (id + node.IDOffset < mask.Length && mask[id + node.IDOffset] != 0)
						{
							node.HasEnabledIDs = true;
							break;
						}
				}
			}
		}
    }
}
