/*
 * Decodes one image, or six cubemap faces, from streams into CPU-side pixel data, then uploads
 * that data to a GL texture on the first Bind and frees the CPU copy. PNGs go through
 * BitmapFactory or the SharpPNG decoder, and the static useSharpPng flag remembers when
 * BitmapFactory failed so later PNGs try SharpPNG first. When non-power-of-two support is not yet
 * known, cubemap faces are scaled to power-of-two sizes. Texture handles are owned per renderer:
 * Dispose only queues the handle, and the owning renderer deletes it in its next Bind, so the GL
 * call runs where that renderer binds textures. RegisterRenderer must have been called for a
 * renderer id before any texture uses that id.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Content.Res;
using System.IO;
using Android.Opengl;
using Java.Nio;
using OpenTK.Graphics.ES20;
using Android.OS;
using OpenTK;
using Android.Util;
using SharpPNG;
using System.Collections.Concurrent;
using PixelFormat = OpenTK.Graphics.ES20.PixelFormat;

namespace Common.Droid.GLRenderer
{
    public class GLTexture : Common.DependencyServices.Texture
    {
        /// <summary>
        /// Each instance takes the next value of the static counter.
        /// </summary>
        private int id = idpool++;
        static int idpool = 0;
        /// <summary>
        /// -1 means no GL texture yet; Bind creates and uploads one when it sees this.
        /// </summary>
        public int Handle = -1;
        /// <summary>
        /// Becomes true, for the rest of the process, once BitmapFactory cannot be trusted for PNGs
        /// (API below 19 or a failed decode).
        /// </summary>
        static bool useSharpPng = false;

        public TextureTarget Target;

        /// <summary>
        /// Stays false until the first upload finds an NPOT extension, so cubemaps created before
        /// that are always scaled.
        /// </summary>
        static bool supportsNPOTCubemaps = false;
        protected bool cubemap;

        /// <summary>
        /// One stack of pending handle deletions per renderer id; the list index is the renderer
        /// id.
        /// </summary>
        static List<ConcurrentStack<int>> ToBeDeleted = new List<ConcurrentStack<int>>();
        private bool disposed = false;
        /// <summary>
        /// Renderer id whose Bind may use and delete this texture's handle.
        /// </summary>
        public int owner; 

        private GLTexture(int w,int h,string src):base(w,h,src)
        {
        }

        /// <summary>
        /// Grows the list so that index id exists. The lock guards the list itself, and the
        /// concurrent stacks let Dispose push from any thread.
        /// </summary>
        public static void RegisterRenderer(int id)
        {
            lock (ToBeDeleted)
            {
                while (ToBeDeleted.Count <= id)
                    ToBeDeleted.Add(new ConcurrentStack<int>());
            }
        }

        /// <summary>
        /// Defers deletion: the handle goes onto the owner's stack and is deleted in that
        /// renderer's next Bind. Exceptions, such as an unregistered owner id, are swallowed.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                disposed = true;
                ToBeDeleted[owner].Push(Handle);
                Handle = -1;
                if (bitmaps != null)
                {
                    foreach (var t in bitmaps)
                        t.Dispose();
                    bitmaps.Clear();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Wraps a texture that already exists in GL; with bitmaps null, Bind only binds the given
        /// handle.
        /// </summary>
        public GLTexture(int handle,int width,int height,string src,int rendererID,TextureTarget target=TextureTarget.Texture2D):base(width,height,src)
        {
            owner = rendererID;
            Handle = handle;
            Target = target;
            bitmaps = null;
        }

        /// <summary>
        /// Pixels of one image or face, held either as an Android Bitmap or as raw bytes in Format.
        /// </summary>
        protected class BitmapData
        {
            public int Width;
            public int Height;
            public byte[] Data;
            public Bitmap Bitmap;
            public PixelFormat Format;

            /// <summary>
            /// Rounds each side down to the largest power of two, with a minimum of 2, and
            /// resamples by nearest neighbour. Example: 1000x600 becomes 512x512, and destination
            /// x=511 reads source column 511*1000/512 = 998.
            /// </summary>
            public void ScaleToPOT()
            {
                // A Bitmap is first copied into a byte array, which the code then treats as RGBA,
                // so the scaling below works on Data alone.
                if(Bitmap!=null)
                {
                    var bb = ByteBuffer.Allocate(Bitmap.ByteCount);
                    Bitmap.CopyPixelsToBuffer(bb);
                    bb.Rewind();
                    Data = new byte[Bitmap.ByteCount];
                    bb.Get(Data);
                    bb.Dispose();
                    Bitmap.Dispose();
                    Bitmap = null;
                    Format = PixelFormat.Rgba;
                }
                if (Data != null)
                {
                    // Formats other than Rgba and Rgb are treated as one byte per pixel.
                    int bytesPerPixel = 1;
                    if (Format==PixelFormat.Rgba)
                        bytesPerPixel = 4;
                    else if(Format==PixelFormat.Rgb)
                        bytesPerPixel = 3;
                    int w = Width, h = Height;
                    int neww = 2;
                    int newh = 2;

                    while (neww * 2 <= w)
                        neww *= 2;
                    while (newh * 2 <= h)
                        newh *= 2;

                    if (neww != w || newh != h)
                    {
                        var newData = new byte[neww * newh * bytesPerPixel];
                        int lastSrcy = -1;
                        for (int y = 0; y < newh; y++)
                        {
                            // Byte offset of the source row: the row index y*h/newh times the
                            // source row length in bytes.
                            int srcy = y * h / newh * w * bytesPerPixel;
                            int dsty = y * neww * bytesPerPixel;

                            // When downscaling, two destination rows can map to the same source
                            // row. Copying the previous destination row then avoids resampling it
                            // again.
                            if (srcy == lastSrcy)
                            {
                                System.Buffer.BlockCopy(newData, dsty - neww * bytesPerPixel, newData, dsty, neww * bytesPerPixel);
                            }
                            else
                            {
                                lastSrcy = srcy;
                                for (int x = 0; x < neww; x++)
                                {
                                    int srcx = x * w / neww * bytesPerPixel + srcy;
                                    int dx = x * bytesPerPixel + dsty;
                                    for (int i = bytesPerPixel; i > 0; i--)
                                        newData[dx++] = Data[srcx++];
                                }
                            }
                        }
                        Width = neww;
                        Height = newh;
                        Data = newData;
                    }
                }
            }

            public void Dispose()
            {
                Data = null;
                Bitmap?.Dispose();
            }
        }

        protected List<BitmapData> bitmaps = new List<BitmapData>();

        /// <summary>
        /// Each stream becomes one BitmapData. Six results make a cubemap, and any other count
        /// makes a 2D texture built from the first one, so at least one stream must decode.
        /// </summary>
        public static GLTexture Create(System.IO.Stream[] datas,string src,int rendererID)
        {
            var bitmaps = new List<BitmapData>();
            foreach (var d in datas)
            {
                // The format is chosen by the src suffix, not by the stream content.
                bool ispng = src.EndsWith("png");

                // Up to three decode attempts per stream. A stream that fails all three adds
                // nothing.
                for (int tries = 0; tries < 3; ++tries)
                {
                    // Rewinds the stream because an earlier attempt may have read part of it.
                    d.Seek(0, System.IO.SeekOrigin.Begin);

                    int w = 0, h = 0;
                    byte[] buffer = null;
                    var format = PixelFormat.Rgba;

                    if (ispng && useSharpPng)
                    {
                        try
                        {
                            var pngdec = new GLImageDecoder();
							Png png = new Png();
							png.read (d, pngdec);
							w = png.ihdr.width;
							h = png.ihdr.height;
							format = (PixelFormat)pngdec.Format;
							buffer = pngdec.Buffer;
                        }
                        catch (Exception) { d.Seek(0, System.IO.SeekOrigin.Begin); }
                    }

                    if (buffer == null)
                    {
                        var opt = new BitmapFactory.Options();
                        // API 19+ can turn off premultiplied alpha. Below that, the PNG flag is
                        // set so later PNGs use SharpPNG and keep straight alpha.
                        if ((int)Build.VERSION.SdkInt >= 19)
                            opt.InPremultiplied = false;
                        else
                            useSharpPng = true;
                        var bitmap = BitmapFactory.DecodeStream(d, null, opt);
                        // A PNG that BitmapFactory rejects is retried through SharpPNG on the next
                        // attempt.
                        if (bitmap == null && ispng)
                        {
                            useSharpPng = true;
                            continue;
                        }
                        if (bitmap == null)
                            continue;
                        if (bitmap.Width == 0 || bitmap.Height == 0)
                        {
                            bitmap.Dispose();
                            continue;
                        }
                        bitmaps.Add(new BitmapData()
                        {
                            Width=bitmap.Width,
                            Height=bitmap.Height,
                            Bitmap = bitmap
                        });
                        break;
                    }
                    // Reached only when SharpPNG produced a buffer.
                    bitmaps.Add(new BitmapData()
                    {
                        Width = w,
                        Height = h,
                        Data = buffer,
                        Format = format
                    }); ;
                    break;
                }
            }

            // Only six-face cubemaps are scaled; 2D textures keep their size.
            if(!supportsNPOTCubemaps && bitmaps.Count==6)
            {
                foreach (var bmp in bitmaps)
                    bmp.ScaleToPOT();
            }

            return new GLTexture(bitmaps[0].Width, bitmaps[0].Height,src)
            {
                owner=rendererID,
                bitmaps = bitmaps,
                cubemap = bitmaps.Count==6,
                Target = bitmaps.Count==6?TextureTarget.TextureCubeMap:TextureTarget.Texture2D
            };
        }

        /// <summary>
        /// pixels must hold width*height*4 bytes in the byte order of an Argb8888 bitmap buffer.
        /// The result is JPEG bytes at quality 88.
        /// </summary>
        public static byte[] SaveAsJpeg(byte[] pixels,int width,int height)
        {
            var Bitmap=Android.Graphics.Bitmap.CreateBitmap(width,height,Android.Graphics.Bitmap.Config.Argb8888);
            Bitmap.CopyPixelsFromBuffer(Java.Nio.ByteBuffer.Wrap(pixels));
            using(System.IO.MemoryStream ms=new System.IO.MemoryStream())
            {
                Bitmap.Compress(Bitmap.CompressFormat.Jpeg, 88, ms);
                Bitmap.Recycle();
                Bitmap.Dispose();
                var output = ms.ToArray();
                return output;
            }
        }

        /// <summary>
        /// Must be called while the renderer's GL context is current. It first deletes handles
        /// queued for this renderer, even when this texture is disposed.
        /// </summary>
        public void Bind(int rendererID)
        {
            int todelete;
            while (ToBeDeleted[rendererID].TryPop(out todelete))
                GL.DeleteTexture(todelete);

            if (disposed)
                return;

            if (rendererID != owner)
                throw new Exception("Texture can only bind on the renderer where it is created");

            // First bind: creates the handle, uploads the pending pixels, sets linear filtering
            // and edge clamping, then drops the CPU copies.
            if (Handle == -1)
            {
                Handle = GL.GenTexture();

                if (!supportsNPOTCubemaps)
                {
                    // Checked once per process at the first upload. Finding either extension stops
                    // cubemap scaling in later Create calls.
                    if (Renderer.Extensions.Contains("GL_OES_texture_npot") || Renderer.Extensions.Contains("GL_ARB_texture_non_power_of_two"))
                        supportsNPOTCubemaps = true;
                }

                GL.BindTexture(Target, Handle);
                if (cubemap)
                {
                    // Face i goes to PositiveX + i, so the streams must follow GL face order: +X,
                    // -X, +Y, -Y, +Z, -Z.
                    for (int i = 0; i < bitmaps.Count; ++i)
                    {
                        if (bitmaps[i].Bitmap != null)
                            GLUtils.TexImage2D((int)TextureTarget.TextureCubeMapPositiveX + i, 0, bitmaps[i].Bitmap, 0);
                        else
                            GL.TexImage2D((TextureTarget)((int)TextureTarget.TextureCubeMapPositiveX + i), 0, bitmaps[i].Format, bitmaps[i].Width, bitmaps[i].Height, 0, bitmaps[i].Format, PixelType.UnsignedByte, bitmaps[i].Data);
                    }
                }
                else if (bitmaps != null)
                {
                    if (bitmaps[0].Bitmap != null)
                        GLUtils.TexImage2D((int)TextureTarget.Texture2D, 0, bitmaps[0].Bitmap, 0);
                    else
                        GL.TexImage2D(TextureTarget.Texture2D, 0, bitmaps[0].Format, bitmaps[0].Width, bitmaps[0].Height, 0, bitmaps[0].Format, PixelType.UnsignedByte, bitmaps[0].Data);
                }
                GL.TexParameter(Target, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
                GL.TexParameter(Target, TextureParameterName.TextureMagFilter, (int)TextureMinFilter.Linear);
                GL.TexParameter(Target, TextureParameterName.TextureWrapS, (int)TextureWrapMode.ClampToEdge);
                GL.TexParameter(Target, TextureParameterName.TextureWrapT, (int)TextureWrapMode.ClampToEdge);

                if (bitmaps != null)
                {
                    foreach (var t in bitmaps)
                        t.Dispose();
                    bitmaps.Clear();
                }
            }
            else
            {
                GL.BindTexture(Target, Handle);
            }
        }

        /// <summary>
        /// Changes whatever texture is currently bound to Target, so call it right after Bind.
        /// </summary>
        public void SetFilteringOnlyOnBound(TextureMinFilter filter)
        {
            GL.TexParameter(Target, TextureParameterName.TextureMinFilter, (int)filter);
            GL.TexParameter(Target, TextureParameterName.TextureMagFilter, (int)filter);
        }

        /// <summary>
        /// Like the filter setter, this acts on the texture currently bound to Target.
        /// </summary>
        public void SetWrapMode(TextureWrapMode wrapMode)
        {
            GL.TexParameter(Target, TextureParameterName.TextureWrapS, (int)wrapMode);
            GL.TexParameter(Target, TextureParameterName.TextureWrapT, (int)wrapMode);
        }
    }
}
