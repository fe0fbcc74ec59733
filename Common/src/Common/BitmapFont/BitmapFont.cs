/*
 * Reads text bitmap font descriptions from embedded resources and turns strings into lists of
 * textured triangles. BitmapFontLoader reads the description line by line and splits each line
 * into name=value tokens. From these it fills a BitmapFont with font metrics, texture page
 * resource names, glyph rectangles and kerning pairs. TextRenderer loads one such font, creates a
 * texture for every page, and on each AddText call appends two triangles per visible glyph to
 * shared position and texture-coordinate lists. GetDrawingMesh copies those lists into a mesh only
 * after they have changed, and Clear empties them before the next batch of labels.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Linq;
using Common.DependencyServices;
using Calbedex.Shared.Geometry2D;
using Xamarin.Forms;

namespace Common.BitmapFont {
    // Kerning information, when given two chars returns the relative offset to use when rendering them
    public struct Kerning : IEquatable<Kerning> {
        public char FirstCharacter { get; set; }
        public char SecondCharacter { get; set; }
        public int Amount { get; set; }

        public Kerning(char firstCharacter, char secondCharacter, int amount) : this() {
            FirstCharacter = firstCharacter;
            SecondCharacter = secondCharacter;
            Amount = amount;
        }

        public override string ToString() {
            return string.Format("{0} to {1} = {2}", FirstCharacter, SecondCharacter, Amount);
        }
        /// <summary>
        /// Equality and hashing look only at the character pair, so two entries for the same pair
        /// with different amounts are the same dictionary key.
        /// </summary>
        public bool Equals(Kerning k) {
            return (FirstCharacter == k.FirstCharacter && SecondCharacter == k.SecondCharacter);
        }

        /// <summary>
        /// XOR gives (a,b) and (b,a) the same hash, and Equals then tells them apart.
        /// </summary>
        public override int GetHashCode() {
            // Enough to use the character pairs as the hash since our collections are pretty small
            return (FirstCharacter.GetHashCode() ^ SecondCharacter.GetHashCode());
        }
    }

    // Outter spacing information for the font
    public struct Padding {
        public int Top { get; set; }
        public int Left { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }

        /// <summary>
        /// Arguments come in left, top, right, bottom order, which differs from the top, right,
        /// bottom, left order that ParsePadding reads from the file.
        /// </summary>
        public Padding(int left, int top, int right, int bottom) : this() {
            this.Top = top;
            this.Left = left;
            this.Right = right;
            this.Bottom = bottom;
        }

        public override string ToString() {
            return String.Format("{0}, {1}, {2}, {3}", Left, Top, Right, Bottom);
        }
    }

    public class BitmapFontLoader {
        /// <summary>
        /// The assembly is named by the text before the first dot, so "App.Fonts.arial.fnt" is
        /// looked up in assembly "App" under its full name; a name without a dot makes IndexOf
        /// return -1 and Substring throw.
        /// </summary>
        public static Stream GetEmbeddedResource(string name) {
            var path = name.Substring(0, name.IndexOf('.'));
            var a = Assembly.Load(new AssemblyName(path));
            return a.GetManifestResourceStream(name);
        }
        /// <summary>
        /// Collects pages, kernings and glyphs in local collections and assigns them to the result
        /// only after the whole description has been read.
        /// </summary>
        public static BitmapFont LoadFromTextRessource(string resname) {
            BitmapFont result = new BitmapFont();
            IDictionary<int, Page> pages = new SortedDictionary<int, Page>();
            IDictionary<Kerning, int> keys = new Dictionary<Kerning, int>();
            IDictionary<char, Character> chars = new Dictionary<char, Character>();
            // The extension and then the last name segment are removed, e.g. "App.Fonts.arial.fnt"
            // gives "App.Fonts", and page file names are resolved under this prefix.
            var path = resname.Substring(0, resname.LastIndexOf('.'));
            if (path.Contains(".")) path = path.Substring(0, path.LastIndexOf('.'));
            using (var f = new StreamReader(BitmapFontLoader.GetEmbeddedResource(resname)))

            while (!f.EndOfStream) {
                var line = Split(f.ReadLine(), ' ');

                // Blank lines split into an empty array and are skipped; lines with an unknown
                // leading keyword fall through the switch and are ignored.
                if (line.Length != 0) {
                    switch (line[0]) {
                        case "info":
                            result.FamilyName = GetNamedString(line, "face");
                            result.FontSize = GetNamedInt(line, "size");
                            result.Bold = GetNamedBool(line, "bold");
                            result.Italic = GetNamedBool(line, "italic");
                            result.Charset = GetNamedString(line, "charset");
                            result.Unicode = GetNamedBool(line, "unicode");
                            result.StretchedHeight = GetNamedInt(line, "stretchH");
                            result.Smoothed = GetNamedBool(line, "smooth");
                            result.SuperSampling = GetNamedInt(line, "aa");
                            // Padding and spacing must be present, because a missing key gives an
                            // empty string and the parsers then index past its single part and
                            // throw.
                            result.Padding = ParsePadding(GetNamedString(line, "padding"));
                            result.Spacing = ParsePoint(GetNamedString(line, "spacing"));
                            result.OutlineSize = GetNamedInt(line, "outline");
                            break;
                        case "common":
                            result.LineHeight = GetNamedInt(line, "lineHeight");
                            result.BaseHeight = GetNamedInt(line, "base");
                            result.TextureSize = new Int2(GetNamedInt(line, "scaleW"), GetNamedInt(line, "scaleH"));
                            result.Packed = GetNamedBool(line, "packed");
                            result.AlphaChannel = GetNamedInt(line, "alphaChnl");
                            result.RedChannel = GetNamedInt(line, "redChnl");
                            result.GreenChannel = GetNamedInt(line, "greenChnl");
                            result.BlueChannel = GetNamedInt(line, "blueChnl");
                            break;
                        case "page":
                            int id = GetNamedInt(line, "id");
                            string file = GetNamedString(line, "file");
                            // A file "arial_0.png" becomes the resource name
                            // "App.Fonts.arial_0.png"; a repeated page id makes Add throw.
                            pages.Add(id, new Page(id, path + "." + file));
                            break;
                        case "char":
                            // Glyph ids are cast to char, so ids above 0xFFFF are truncated, and a
                            // later line with the same id replaces the earlier glyph.
                            var c = new Character
                            {
                                Char = (char)GetNamedInt(line, "id"),
                                Bounds = new Rectangle
                                {
                                    X = GetNamedInt(line, "x"),
                                    Y = GetNamedInt(line, "y"),
                                    Width = GetNamedInt(line, "width"),
                                    Height = GetNamedInt(line, "height")
                                },
                                Offset = new Int2(GetNamedInt(line, "xoffset"), GetNamedInt(line, "yoffset")),
                                XAdvance = GetNamedInt(line, "xadvance"),
                                TexturePage = GetNamedInt(line, "page"),
                                Channel = GetNamedInt(line, "chnl")
                            };
                            chars[c.Char] = c;
                            break;
                        case "kerning":
                            var k = new Kerning((char)GetNamedInt(line, "first"), (char)GetNamedInt(line, "second"), GetNamedInt(line, "amount"));

                            // Only the first amount read for a pair is kept, since Kerning
                            // equality ignores Amount.
                            if (!keys.ContainsKey(k)) keys.Add(k, k.Amount);
                            break;
                    }
                }
            }

            // A font without a space glyph gets one with zero-size bounds, so AddText advances by
            // FontSize without emitting triangles.
            if (!chars.ContainsKey(' ')) {
                chars[' '] = new Character() {
                    Channel = 0,
                    Offset = new Int2(0, 0),
                    XAdvance = result.FontSize,
                    TexturePage = 0,
                    Char = ' '
                };
            }

            // SortedDictionary yields pages in ascending id order, so Pages is ordered by id; if
            // the ids have gaps, an array index no longer equals its page id.
            result.Pages = ToArray(pages.Values);
            result.Characters = chars;
            result.Kernings = keys;

            return result;
        }

        static bool GetNamedBool(string[] parts, string name) {
            // A missing key reads as 0 and therefore gives false.
            return GetNamedInt(parts, name) != 0;
        }

        // Props are given as "name=value name=value ...", retrieves the int value for a given name
        static int GetNamedInt(string[] parts, string name) {
            string tmp = GetNamedString(parts, name);
            // A missing key yields 0; a value that is present but not numeric makes
            // Convert.ToInt32 throw FormatException.
            return (tmp != "") ? Convert.ToInt32(tmp) : 0;
        }

        // Props are given as "name=value name=value ...", retrieves the value for a given name
        static string GetNamedString(string[] parts, string name) {
            // Names compare case-insensitively, only the first matching token counts, and one pair
            // of surrounding quotes is stripped, so face="Arial Black" gives Arial Black; a
            // missing key yields the empty string.
            string result = string.Empty;
            name = name.ToLowerInvariant();

            foreach (string part in parts) {
                int i = part.IndexOf("=");

                if (i != -1) {
                    string identifier = part.Substring(0, i).ToLowerInvariant();
                    string value = part.Substring(i + 1);

                    if (identifier == name) {
                        if (value.StartsWith("\"") && value.EndsWith("\"")) value = value.Substring(1, value.Length - 2);
                        result = value;
                        break; // Always break!
                    }
                }
            }

            return result;
        }

        static Padding ParsePadding(string s) {
            // The file lists top, right, bottom, left, so "1,2,3,4" gives Top 1, Right 2, Bottom
            // 3, Left 4; fewer than four parts throws.
            string[] parts = s.Split(',');

            return new Padding {
                Left = Convert.ToInt32(parts[3].Trim()),
                Top = Convert.ToInt32(parts[0].Trim()),
                Right = Convert.ToInt32(parts[1].Trim()),
                Bottom = Convert.ToInt32(parts[2].Trim())
            };
        }

        static Int2 ParsePoint(string s) {
            // Needs at least two comma-separated integers, e.g. "1,1" gives X 1 and Y 1.
            string[] parts = s.Split(',');

            return new Int2 {
                X = Convert.ToInt32(parts[0].Trim()),
                Y = Convert.ToInt32(parts[1].Trim())
            };
        }

        // Split an *.fnt line into its components, adheres to non tokens such as 'face="some long font name"'
        static string[] Split(string s, char delimiter) {
            string[] result;

            // Tokens are cut at delimiters, but a delimiter lying between the next pair of quotes
            // makes the token run on to the first delimiter after the closing quote. Tracing 'info
            // face="Arial Black" size=32': the first token is info; the next space lies inside the
            // quotes, so that token becomes face="Arial Black"; size=32 then ends at the end of
            // the string because no delimiter follows it. Unlike the quote-free path, repeated
            // delimiters here produce empty tokens.
            if (s.Contains("\"")) {
                List<string> tokens;
                int i = -1;
                tokens = new List<string>();

                do {
                    int x = s.IndexOf("\"", i + 1);
                    int y = s.IndexOf("\"", x + 1);

                    int pos = s.IndexOf(delimiter, i + 1);

                    if (pos == -1)
                        pos = s.Length;

                    bool quoted = (x != -1 && pos > x && pos < y);

                    if (quoted) {
                        pos = s.IndexOf(delimiter, y + 1);
                        if (pos == -1)
                            pos = s.Length;
                    }

                    tokens.Add(s.Substring(i + 1, pos - i - 1));

                    // Moving i back one lets the next IndexOf find the delimiter at pos itself.
                    if (quoted)
                        i = pos - 1;

                    i = s.IndexOf(delimiter, i + 1);
                } while (i != -1);

                result = tokens.ToArray();
            } else {
                // No qoutes, treat all literally
                result = s.Split(new[] { delimiter }, StringSplitOptions.RemoveEmptyEntries);
            }

            return result;
        }

        static T[] ToArray<T>(ICollection<T> values) {
            var ret = new T[values.Count];
            values.CopyTo(ret, 0);
            return ret;
        }
    }
    public class TextRenderer {
        BitmapFont Font;
		public IRenderer Renderer;
		Texture[] Textures;
        /// <summary>
        /// The mesh is reused across frames, and meshdirty records that xys or uvs changed since
        /// they were last copied into it; both lists grow in step, by six entries per drawn glyph.
        /// </summary>
        Colored2DMesh mesh = new Colored2DMesh();
        bool meshdirty = true;
        List<Float2> xys = new List<Float2>(), uvs = new List<Float2>();
        public TextRenderer(IRenderer renderer, string fontresource) {
            Renderer = renderer;
            Font = BitmapFontLoader.LoadFromTextRessource(fontresource);

            // Each page's file name serves both as the resource name to load and as the texture
            // name; AddText and GetDrawingMesh read only Textures[0], so all texture coordinates
            // refer to the first page.
            Textures = Font.Pages.Select(x => renderer.CreateTexture(BitmapFontLoader.GetEmbeddedResource(x.FileName), x.FileName)).ToArray();
        }
        public float LineHeight(float size) {
            // Scales the font's line height to the requested size, e.g. LineHeight 48, FontSize 40
            // and size 20 give 24.
            return Font.LineHeight * size / (float)Font.FontSize;
        }

        public void Clear() {
            // AddText only appends, so this is what starts a new set of labels.
            meshdirty = true;
            xys.Clear();
            uvs.Clear();
        }

        public Colored2DMesh GetDrawingMesh(uint color) {
            // The arrays are copied only on a rebuild, while the color is applied on every call.
            mesh.Color = color;
            if (meshdirty) {
                // building current frame
                meshdirty = false;

                mesh.Texture = Textures[0];
                mesh.Color = color;
                mesh.Topology = Colored2DMeshBase.PrimitiveTopology.Triangles;
                mesh.TextureCoords = uvs.ToArray();
                mesh.TriangleVertices = xys.ToArray();
            }
            return mesh;
        }

        public void Draw(uint color) {
            // All text added since the last Clear is drawn as one mesh in a single call.
            Renderer.Render2DMeshes(new[] { GetDrawingMesh(color) }, true);
        }


        public Float2 AddTextPhysicalPos(string text, Float2 pos, float uisize, bool center, Int2 currentRenderSize) {
            // Physical-pixel inputs are divided by the renderer's pixel scale, laid out, and the
            // returned size multiplied back, e.g. with scale 2 a position (200,100) and render
            // size 1080x1920 become (100,50) and 540x960.
            float scale = (float)Renderer.PhysicalPixelScale();
            var ret = AddText(text, pos * (1 / scale), uisize, center, new Int2((int)(currentRenderSize.X / scale), (int)(currentRenderSize.Y / scale)));
            return new Float2(ret.X * scale, ret.Y * scale);
        }

        public Int2 AddText(string text, Float2 uipos, float size, bool center, Xamarin.Forms.Rectangle currentUISize) {
            // Width and height are truncated to ints before layout.
            return AddText(text, uipos, size, center, new Int2((int)currentUISize.Width, (int)currentUISize.Height));
        }
        // Positions coordinates in the ui-coordinate system, where 0,0 is the top left of the screen, and the screen is currentXSize.x wide
        public Int2 AddText(string text, Float2 uipos, float size, bool center, Int2 currentUISize) {
            // fontscale maps one UI unit to NDC height (2 per screen height), and dividing x by
            // aspect makes it 2 per screen width. With an 800x600 UI, uipos (400,300) gives
            // zeropos (0,0), the screen centre.
            meshdirty = true;

            float aspect = (float)currentUISize.X / (float)currentUISize.Y;
            float fontscale = (float)(2.0f / currentUISize.Y);


            // Converting uipos into NDC coordinates, with origo in the lower left corner
            Float2 zeropos = new Float2((uipos.X * fontscale) / aspect - 1.0f, 1 - uipos.Y * fontscale);


            // size becomes NDC per font pixel: size 20, FontSize 40 and height 600 give
            // 20*(2/600)/40, so a glyph 40 font pixels tall spans 20 UI units.
            size *= fontscale / Font.FontSize;

            Int2 sizet = GetTextsize(text);
            // Centering shifts left by half the width and up by half the height, each widened by
            // twice the left or top padding; it shifts upward because NDC y grows upward while
            // text grows downward.
            if (center) {
                zeropos -= new Float2((sizet.X + Font.Padding.Left * 2) * size / 2.0f / aspect, -(sizet.Y + Font.Padding.Top * 2) * size / 2.0f);
            }

            // last starts as a space, so the first glyph is kerned against a space; it is not
            // reset at line breaks and is not updated by unknown characters.
            char last = ' ';

            string normalizedText = Font.NormalizeLineBreaks(text);

            Float2 pos = Float2.Zero;
            var texturesize = new Int2(Textures[0].Width, Textures[0].Height);

            // pos is the pen offset from zeropos; characters missing from the font are skipped
            // without advancing.
            foreach (char c in normalizedText) {
                if (c == '\n') {
                    pos.X = 0;
                    // The vertical line step is not divided by aspect, since only x values are
                    // corrected for screen shape.
                    pos.Y -= Font.LineHeight * size;
                } else {
                    Character fontchar;

                    if (Font.Characters.TryGetValue(c, out fontchar)) {
                        int kerning = Font.GetKerning(last, c);
                        pos.X += kerning * size / aspect;

                        // Glyphs with zero width, such as the synthesized space, emit no triangles
                        // but still advance the pen.
                        if (fontchar.Bounds.Width > 0) {
                            // Font offsets grow downward, so y is negated for NDC; x values are
                            // divided by aspect to keep glyphs in proportion on non-square
                            // screens.
                            Float2 xypos = zeropos + pos + new Float2(fontchar.Offset.X / aspect, -fontchar.Offset.Y) * size;
                            // Texture coordinates are the glyph rectangle's corner and size
                            // divided by the first page's pixel size.
                            Float2 uvpos = new Float2((float)fontchar.Bounds.X / texturesize.X, (float)fontchar.Bounds.Y / texturesize.Y);

                            Float2 xysize = xypos + new Float2(fontchar.Bounds.Width * size / aspect, -fontchar.Bounds.Height * size);
                            Float2 uvsize = uvpos + new Float2((float)fontchar.Bounds.Width / texturesize.X, (float)fontchar.Bounds.Height / texturesize.Y);

                            // There are 2 triangles
                            xys.Add(xypos); uvs.Add(uvpos);
                            // The triangles are top-left, bottom-left, bottom-right and top-left,
                            // bottom-right, top-right, and each vertex is paired with the matching
                            // corner of the texture rectangle.
                            xys.Add(new Float2(xypos.X, xysize.Y)); uvs.Add(new Float2(uvpos.X, uvsize.Y));
                            xys.Add(xysize); uvs.Add(uvsize);

                            xys.Add(xypos); uvs.Add(uvpos);
                            xys.Add(xysize); uvs.Add(uvsize);
                            xys.Add(new Float2(xysize.X, xypos.Y)); uvs.Add(new Float2(uvsize.X, uvpos.Y));
                        }
                        pos.X += fontchar.XAdvance * size / aspect;

                        last = c;
                    }
                }
            }

            // Returns GetTextsize's measure of the whole text, which does not depend on size,
            // position or screen size.
            return sizet;
        }

        public Int2 GetTextsize(string text) {
            return Font.MeasureFont(text);
        }

    }
}
