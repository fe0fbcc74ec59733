/*
 * Builds textured triangle meshes for the round dot and the pill-shaped background behind a text
 * sign. Every mesh samples the same dot texture within its 0.2 to 0.8 region. Sizes are divided by
 * the view size, so pixel measures become fractions of the view's width and height.
 */
using Common.BitmapFont;
using Common.DependencyServices;
using Calbedex.Shared.Geometry2D;

namespace Common.Utilities
{
    public class TextSignRenderer
    {
        public TextSignRenderer(Texture texture)
        {
            dottexture = texture;
        }

        public Colored2DMesh DrawCircle(Int2 viewSize, Float2 position, double radius, uint color)
        {
            // Half-extents as fractions of the view: radius 10 on a 500x1000 view gives 0.02 by
            // 0.01.
            Float2 size = new Float2((float)(radius / viewSize.X), (float)(radius / viewSize.Y));
            Float2[] triangleVertices = new Float2[6];
            // Six vertices make two triangles over one quad: (min, max, (maxX, minY)) and (min,
            // (minX, maxY), max).
            triangleVertices[0] = triangleVertices[3] = position - size;
            triangleVertices[1] = triangleVertices[5] = position + size;
            triangleVertices[2] = new Float2(triangleVertices[1].X, triangleVertices[0].Y);
            triangleVertices[4] = new Float2(triangleVertices[0].X, triangleVertices[1].Y);
            Float2[] textureCoords = new Float2[6];
            // Texture coordinates follow the same corner order but cover only the inner 0.2 to 0.8
            // part of the texture.
            textureCoords[0] = textureCoords[3] = new Float2(0.2f, 0.2f);
            textureCoords[1] = textureCoords[5] = new Float2(0.8f, 0.8f);
            textureCoords[2] = new Float2(textureCoords[1].X, textureCoords[0].Y);
            textureCoords[4] = new Float2(textureCoords[0].X, textureCoords[1].Y);
            return new Colored2DMesh
            {
                Color = color,
                Texture = dottexture,
                Topology = Colored2DMesh.PrimitiveTopology.Triangles,
                TriangleVertices = triangleVertices,
                TextureCoords = textureCoords,
            };
        }

        /// <summary>
        /// Three quads side by side: a left cap from the texture's left half, a middle strip
        /// sampling only the column at u 0.5 so it can stretch, and a right cap from the right
        /// half.
        /// </summary>
        public Colored2DMesh DrawOval(Int2 viewSize, Float2 position, Int2 textSize, uint color)
        {
            // offsetX halves the horizontal positions relative to the view width, and offsetY
            // gives a vertical half-extent of 0.65 textSize.Y relative to the view height.
            float factor = 0.5f, offsetX = 0.5f / viewSize.X, offsetY = 0.65f / viewSize.Y;
            Float2[] triangleVertices = new Float2[18];
            Float2[] textureCoords = new Float2[18];
            // Quad edges in textSize units: with factor 0.5 and textSize (40, 20) they are -50,
            // -30, 30 and 50, so each cap is textSize.Y wide and the middle spans 60.
            float[] xPos = new float[] { -textSize.X - textSize.Y * factor, -textSize.X - textSize.Y * (factor - 1),
                textSize.X + textSize.Y * (factor - 1), textSize.X + textSize.Y * factor };
            float[] u = new float[] { 0.2f, 0.5f, 0.5f, 0.8f };
            // i/6 picks the quad (0, 1 or 2) along with its left and right xPos and u entries.
            for (int i = 0; i < 18; i += 6)
            {
                triangleVertices[i] = triangleVertices[i + 3] = position + new Float2(xPos[i / 6] * offsetX, -textSize.Y * offsetY);
                triangleVertices[i + 1] = triangleVertices[i + 5] = position + new Float2(xPos[i / 6 + 1] * offsetX, textSize.Y * offsetY);
                triangleVertices[i + 2] = new Float2(triangleVertices[i + 1].X, triangleVertices[i].Y);
                triangleVertices[i + 4] = new Float2(triangleVertices[i].X, triangleVertices[i + 1].Y);
                textureCoords[i] = textureCoords[i + 3] = new Float2(u[i / 6], 0.2f);
                textureCoords[i + 1] = textureCoords[i + 5] = new Float2(u[i / 6 + 1], 0.8f);
                textureCoords[i + 2] = new Float2(textureCoords[i + 1].X, textureCoords[i].Y);
                textureCoords[i + 4] = new Float2(textureCoords[i].X, textureCoords[i + 1].Y);
            }
            return new Colored2DMesh
            {
                Color = color,
                Texture = dottexture,
                Topology = Colored2DMesh.PrimitiveTopology.Triangles,
                TriangleVertices = triangleVertices,
                TextureCoords = textureCoords,
            };
        }

        Texture dottexture;
    }
}
