// Stand-in for the GL object names of Xamarin.Android's OpenTK-1.0: there is no GL context, so names are only counted out.
using System.Collections.Generic;
using System.Threading;

namespace OpenTK.Graphics
{
	/// <summary>The names that gen/create calls hand out (one increasing count for every kind of object), the textures alive and the bound framebuffer.</summary>
	static class Handles
	{
		static int last;
		static readonly HashSet<int> textures = new HashSet<int>();
		static readonly Dictionary<string, int> uniforms = new Dictionary<string, int>();

		public static int Framebuffer;

		public static int Next()
		{
			return Interlocked.Increment(ref last);
		}

		public static void Gen(int n, int[] names)
		{
			for (int i = 0; i < n; i++)
				names[i] = Next();
		}

		public static void Gen(int n, uint[] names)
		{
			for (int i = 0; i < n; i++)
				names[i] = (uint)Next();
		}

		public static int NextTexture()
		{
			int name = Next();
			lock (textures)
				textures.Add(name);
			return name;
		}

		public static void DeleteTexture(int name)
		{
			lock (textures)
				textures.Remove(name);
		}

		public static bool IsTexture(int name)
		{
			lock (textures)
				return textures.Contains(name);
		}

		/// <summary>Each uniform name keeps one location, the same in every program.</summary>
		public static int Uniform(string name)
		{
			lock (uniforms)
			{
				int location;
				if (!uniforms.TryGetValue(name, out location))
					uniforms[name] = location = uniforms.Count;
				return location;
			}
		}
	}
}
