/*
 * Compiles five GLSL ES programs once per renderer and draws screen-space quads with them: plain
 * textures, packed depth, cube-map views with an optional ID-mask highlight, and equirectangular
 * panoramas. Every draw goes through the static RenderNoShader. It feeds one shared unit-square
 * triangle pair and, for each quad, sets a clip-space rectangle and a UV or angle rectangle as
 * uniforms. The constructor and all draws need a current GL context on the calling thread.
 */
using System;
using Common.DependencyServices;
using Calbedex.Shared.Geometry3D;
using OpenTK;
using OpenTK.Graphics.ES20;

namespace Common.Droid.GLRenderer
{
	class QuadRenderer : IDisposable
	{
		int program;
		int depthprogram;

		int cubeprogram;
		int cubemaskprogram;

        int equirectangularprogram;

		public int RendererID;

		public QuadRenderer(int rendererID)
		{
			RendererID = rendererID;

			// inpos runs over the unit square, and mix maps it onto the clip rectangle
			// (x1,y1)-(x2,y2) and the uv rectangle, so inpos (0,0) lands on (x1,y1) with (u1,v1).
			// With z and w both 1, every quad sits on the far plane.
			string vertexshader =
				"attribute vec2 inpos;\n" +
				"uniform vec4 positions,uvs;\n" +
				"varying vec2 tc;\n" +
				"void main()\n" +
				"{\n" +
				"gl_Position = vec4(mix(positions.xy, positions.zw, inpos), 1, 1);\n" +
				"tc=mix(uvs.xy, uvs.zw, inpos.xy);\n" +
				"}\n";

			string fragmentshader =
				"uniform sampler2D tex;\n" +
				"varying highp vec2 tc;\n" +
				"void main()\n" +
				"{\n" +
				"gl_FragColor =  texture2D(tex,tc);  \n" +
				"}\n";

			string fragmentshader_oes_ext =
				"#enable GL_OES_EGL_image_external;\n" +
				"uniform samplerExternalOES tex;\n" +
				"varying highp vec2 tc;\n" +
				"void main()\n" +
				"{\n" +
				"gl_FragColor =  texture2D(tex,tc);  \n" +
				"}\n";

			// Packs the depth read from the red channel into four 8-bit channels, each keeping the
			// fraction of d scaled by a further 256. For example, d = 0.501953125 gives about
			// (0.502, 0.5, 0, 0).
			string fragmentdepthshader =
				"uniform highp sampler2D tex;\n" +
				"varying highp vec2 tc;\n" +
				"void main()\n" +
				"{\n" +
				"highp float d = texture2D(tex,tc).x;\n" +
				"gl_FragColor =  fract(vec4(d,d*256.,d*65536.,d*16777216.));\n"+
				"}\n";

			// Here uvs holds view angles in radians: its midpoint is the yaw (x) and pitch (y) of
			// the view centre, and its span is the field of view. The direction
			// ((inpos-0.5)*tan(size/2), 0.5) is size/2 off the z axis at each edge. The .yxz
			// swizzles make the inner RotateY tilt by center.y before the outer one turns by
			// center.x.
			string vertexcubeshader =
				"attribute vec2 inpos;\n" +
				"uniform vec4 positions,uvs;\n" +
				"varying vec3 tc;\n" +
				"vec3 RotateY(vec3 r, float v) {float c = cos(v), s = sin(v);return vec3(r.x * c + r.z * s, r.y, r.z * c - r.x * s);}\n" +
				"void main(){\n" +
				"gl_Position = vec4(mix(positions.xy, positions.zw, inpos), 1, 1);\n" +
				"vec2 center = (uvs.xy + uvs.zw) / 2.0, size = abs(uvs.xy - uvs.zw);\n" + 
				"tc=RotateY(RotateY(vec3((inpos-0.5)*tan(size/2.0), 0.5).yxz, center.y).yxz, center.x);\n" + 
				"}\n";

			string fragmentcubeshader =
				"uniform samplerCube tex;\n" +
				"varying mediump vec3 tc;\n" +
				"void main()\n" +
				"{\n" +
				"gl_FragColor =  textureCube(tex,tc);\n" +
				"}\n";

			// A texel whose ID color is closer than 0.7/255 to matchcolor is painted opaque
			// maskcolor; all others show the cube map. An id of (10,20,31)/255 against a match of
			// (10,20,30)/255 gives 1.0, which is not masked, so only an exact 8-bit match is
			// masked.
			string fragmentcubemaskshader =
				"uniform samplerCube tex,idtex;\n" +
				"uniform mediump vec4 matchcolor,maskcolor;\n" +
				"varying mediump vec3 tc;\n" +
				"void main()\n" +
				"{\n" +
				"mediump vec3 m = textureCube(idtex,tc).xyz\n;" +
				"if (length(m - matchcolor.xyz)*255. < .7)\n" +
				"gl_FragColor = vec4(maskcolor.xyz, 1.);\n" +
				"else\n" +
				"gl_FragColor =  textureCube(tex,tc);\n" +
				"}\n";

			program = GLHelper.CreateProgram(vertexshader, fragmentshader, false, null, "");
			cubeprogram = GLHelper.CreateProgram(vertexcubeshader, fragmentcubeshader, false, null, "");
			cubemaskprogram = GLHelper.CreateProgram(vertexcubeshader, fragmentcubemaskshader, false, null, "");
			depthprogram = GLHelper.CreateProgram(vertexshader, fragmentdepthshader, false, null, "");
            string vertShader =
                "attribute vec2 inpos;\n" +
                "uniform vec4 positions,uvs;\n" +
                "varying vec3 texcoords;\n" +
                "vec3 RotateY(vec3 r, float v) {float c = cos(v), s = sin(v);return vec3(r.x * c + r.z * s, r.y, r.z * c - r.x * s);}\n" +
                "void main()\n" +
                "{\n" +
                "gl_Position = vec4(mix(positions.xy, positions.zw, inpos), 1, 1);\n" +
                "vec2 center = (uvs.xy + uvs.zw) / 2.0, size = abs(uvs.xy - uvs.zw);\n" +
                "vec3 rotated = RotateY(RotateY(vec3((inpos-0.5)*tan(size/2.0), 0.5).yxz, center.y).yxz, center.x); \n" +
                " texcoords = rotated;\n" +
                "}\n";

            // Maps the view direction to panorama coordinates. Latitude acos(-y) runs from 0
            // (straight down) to π (straight up), and longitude atan(z, x) runs from -π to π. Then
            // u = 0.5 - lon/2π and v = 1 - lat/π, so direction (1,0,0) lands at (0.5, 0.5).
            string fragShader =
                "uniform sampler2D tex;				\n" +
				"varying highp vec3 texcoords;					\n" +

				"highp float PI = 3.1415926535897932384626433832795;	\n" +

				"highp vec2 ToRadialCoords(highp vec3 coords)									\n" +
				"{						   														\n" +
				"	highp vec3 normalizedCoords = normalize(coords);								\n" +
				"	highp float latitude = acos(-normalizedCoords.y);								\n" +
				"	highp float longitude = atan(normalizedCoords.z, normalizedCoords.x);			\n" +
				"	highp vec2 sphereCoords = vec2(longitude, latitude) * vec2(0.5 / PI, 1.0 / PI);	\n" +
				"	return vec2(0.5, 1.0) - sphereCoords;											\n" +
				"}																					\n" +
			
				"void main()																\n" +
				"{																			\n" +
				"highp vec2 tc = ToRadialCoords(texcoords);									\n" +
				"gl_FragColor = texture2D(tex, tc);											\n" +
				"}																			\n";

            equirectangularprogram = GLHelper.CreateProgram(vertShader, fragShader, false, null, "");
        }

		/// <summary>
		/// GL errors while deleting are swallowed, so Dispose always returns.
		/// </summary>
		public void Dispose()
		{
			try
			{
				GLHelper.DeleteProgram(program);
				GLHelper.DeleteProgram(cubeprogram);
				GLHelper.DeleteProgram(cubemaskprogram);
				GLHelper.DeleteProgram(depthprogram);
				GLHelper.DeleteProgram(equirectangularprogram);
			}
			catch (Exception)
			{ }
		}

		void RenderNoShader(TexturedQuad[] quads, int curprogram, bool pointsampled)
		{
			RenderNoShader(RendererID, quads, curprogram, pointsampled);
		}

		/// <summary>
		/// Binds curprogram and feeds attribute 0, which must be inpos, from the unit-square
		/// triangles. It points sampler tex at unit 0, then for each quad binds the texture on unit
		/// 0, sets both rectangles and draws six vertices. curprogram stays in use afterwards.
		/// </summary>
		internal static unsafe void RenderNoShader(int rendererID, TexturedQuad[] quads, int curprogram, bool pointsampled)
		{
			GL.UseProgram(curprogram);
			GL.EnableVertexAttribArray(0);

			GL.CullFace(CullFaceMode.Back);
			GL.ActiveTexture(TextureUnit.Texture0);
            
            int tex = GL.GetUniformLocation(curprogram, "tex");
            GL.Uniform1(tex, 0);
            int positions = GL.GetUniformLocation(curprogram, "positions");
            int uvs = GL.GetUniformLocation(curprogram, "uvs");
            float[] vertdata = { 0, 1, 0, 0, 1, 1, 0, 0, 1, 0, 1, 1 };
            fixed (float* p = vertdata)
			{
			    GL.VertexAttribPointer(0, 2, VertexAttribPointerType.Float, false, 0, new IntPtr(p));
			for (int i = 0; i < quads.Length; i++)
			{
				var quad = quads[i];
                var Texture = (GLTexture)quad.texture;
				// A quad with no texture draws with whatever is still bound on unit 0.
				if (Texture != null)
				{
					Texture.Bind(rendererID);
					// Nearest filtering lasts only for this draw and is reset to Linear right
					// after it, so the texture is left linear.
					if (pointsampled)
						Texture.SetFilteringOnlyOnBound(TextureMinFilter.Nearest);
				}
				GL.Uniform4(positions, new Vector4(quad.x1, quad.y1, quad.x2, quad.y2));
				GL.Uniform4(uvs, new Vector4(quad.u1, quad.v1, quad.u2, quad.v2));
                GL.DrawArrays (BeginMode.Triangles, 0, 6);
                if (pointsampled && Texture != null)
					Texture.SetFilteringOnlyOnBound(TextureMinFilter.Linear);
			}
			}
		}

		public void RenderDepth(TexturedQuad quad)
		{
			RenderNoShader(new TexturedQuad[] { quad }, depthprogram, false);
		}

		public void Render(TexturedQuad[] quads)
		{
			RenderNoShader(quads, program, false);
		}


		/// <summary>
		/// With an ID texture, the ID map is bound on unit 1 with nearest filtering, so ID colors
		/// are never blended between texels. RenderNoShader then binds the cube maps on unit 0.
		/// Unit 1 must be made active again to reset the ID map to Linear, and unit 0 is left
		/// active.
		/// </summary>
		public void RenderCubes(TexturedQuad[] quads, Texture IDTexture, Float4 matchColor, Float4 markColor, bool pointsampled)
		{
			if (IDTexture == null)
				RenderNoShader(quads, cubeprogram, pointsampled);
			else
			{
				int matchcolor = GL.GetUniformLocation(cubemaskprogram, "matchcolor");
				int maskcolor = GL.GetUniformLocation(cubemaskprogram, "maskcolor");
                int idtex = GL.GetUniformLocation(cubemaskprogram, "idtex");
				// Uniform calls apply to the program in use, so UseProgram must come before the
				// three uniforms are set.
				GL.UseProgram(cubemaskprogram);
				GL.Uniform4(matchcolor, new Vector4(matchColor.X, matchColor.Y, matchColor.Z, 0));
                GL.Uniform4(maskcolor, new Vector4(markColor.X, markColor.Y, markColor.Z, 0));
                GL.ActiveTexture (TextureUnit.Texture1);
				((GLTexture)IDTexture).Bind(RendererID);
				((GLTexture)IDTexture).SetFilteringOnlyOnBound(TextureMinFilter.Nearest);
                GL.Uniform1(idtex, 1);
				RenderNoShader(quads, cubemaskprogram, pointsampled);
                GL.ActiveTexture (TextureUnit.Texture1);
				((GLTexture)IDTexture).SetFilteringOnlyOnBound(TextureMinFilter.Linear);
				GL.ActiveTexture (TextureUnit.Texture0);
			}
		}

        public void RenderEquirectangular(TexturedQuad quad)
        {
            RenderNoShader(new TexturedQuad[] { quad }, equirectangularprogram, false);
        }

    }
}
