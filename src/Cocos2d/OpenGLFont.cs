/*
 * Draws a line of text by turning each character into its own texture on first use, kept with its
 * measured advance, then drawing one textured quad per character from left to right. GlyphRun asks
 * OpenGLFont for each glyph, optionally asks a colour callback for its four corner colours, and
 * moves the pen by the glyph's advance. Draw needs a current GL context, as glyph textures can be
 * created while it runs.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;

namespace Cocos2d
{
    public struct Vector4f
    {
        public float X, Y, Z, W;

        public Vector4f(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }
    }

    /// <summary>
    /// The colours, alpha in W, of the four corners of one glyph.
    /// </summary>
    public struct GlyphColors
    {
        public Vector4f TopLeft, TopRight, BottomLeft, BottomRight;
    }

    /// <summary>
    /// Which glyph of the run a colour is asked for, and where it starts.
    /// </summary>
    public struct GlyphPosition
    {
        public int Index;
        /// <summary>
        /// The pen offset of the glyph's left edge, the sum of the advances before it, so 0 for the
        /// first glyph.
        /// </summary>
        public float X;
    }

    /// <summary>
    /// GlyphRun.Draw calls it once per character, in text order, and uses the result as that
    /// glyph's corner colours.
    /// </summary>
    public delegate T VertexShaderHandler<T>(GlyphPosition position);

    /// <summary>
    /// A System.Drawing font whose glyphs are drawn into textures the first time they are needed.
    /// </summary>
    class OpenGLFont
    {
        Font myFont;
        /// <summary>
        /// Both caches are keyed by character and filled in the same step, so a character in glyphs
        /// always has an advance; nothing here removes entries.
        /// </summary>
        Dictionary<char, Texture2D> glyphs = new Dictionary<char, Texture2D>();
        Dictionary<char, float> advances = new Dictionary<char, float>();

        public OpenGLFont(Font font)
        {
            myFont = font;
        }

        public Texture2D GetGlyph(char c, out float advance)
        {
            Texture2D glyph;
            if (!glyphs.TryGetValue(c, out glyph))
            {
                // GenericTypographic drops the extra padding GDI+ adds around measured text, and
                // MeasureTrailingSpaces keeps a lone space from measuring zero wide.
                StringFormat format = new StringFormat(StringFormat.GenericTypographic);
                format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
                SizeF size;
                using (Bitmap measure = new Bitmap(1, 1))
                using (Graphics g = Graphics.FromImage(measure))
                {
                    size = g.MeasureString(c.ToString(), myFont, PointF.Empty, format);
                }

                // The measured size is truncated, then gets a one-pixel margin on each side: a
                // glyph measured 7.6 by 14.2 gets a 9 by 16 bitmap and is drawn at (1, 1).
                using (Bitmap bitmap = new Bitmap((int)size.Width + 2, (int)size.Height + 2))
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    // A transparent background and a white brush leave the glyph only in the
                    // alpha, so the vertex colours alone set its colour.
                    g.Clear(Color.Transparent);
                    g.TextRenderingHint = TextRenderingHint.AntiAlias;
                    g.DrawString(c.ToString(), myFont, Brushes.White, 1, 1, format);
                    glyph = new Texture2D(bitmap);
                }
                glyphs[c] = glyph;
                // The advance is the measured width, not the bitmap width, so the margin pixels of
                // neighbouring glyphs overlap.
                advances[c] = size.Width;
            }
            advance = advances[c];
            return glyph;
        }
    }

    /// <summary>
    /// A line of text drawn from the current origin to the right, with y growing down, each glyph
    /// in the colours that the shader gives it (white without one).
    /// </summary>
    class GlyphRun
    {
        OpenGLFont myFont;
        string myText;
        VertexShaderHandler<GlyphColors> myShader;

        public GlyphRun(OpenGLFont font, string text)
        {
            myFont = font;
            myText = text;
        }

        public void ApplyColorShader(VertexShaderHandler<GlyphColors> shader)
        {
            myShader = shader;
        }

        public void Draw()
        {
            gl.Enable(gl.GL_TEXTURE_2D);
            gl.EnableClientState(gl.GL_VERTEX_ARRAY);
            gl.EnableClientState(gl.GL_TEXTURE_COORD_ARRAY);
            gl.EnableClientState(gl.GL_COLOR_ARRAY);

            Vector4f white = new Vector4f(1, 1, 1, 1);
            float x = 0;
            for (int i = 0; i < myText.Length; i++)
            {
                float advance;
                Texture2D glyph = myFont.GetGlyph(myText[i], out advance);

                GlyphColors colors;
                if (myShader != null)
                {
                    GlyphPosition position;
                    position.Index = i;
                    position.X = x;
                    colors = myShader(position);
                }
                else
                {
                    colors.TopLeft = colors.TopRight = colors.BottomLeft = colors.BottomRight = white;
                }

                // With y down, (x, 0) is the top left; Texture2D puts image row 0 at t = 0, so the
                // glyph's top row lands at y = 0.
                float[] vertices = { x, 0, x + glyph.Width, 0, x, glyph.Height, x + glyph.Width, glyph.Height };
                float[] coordinates = { 0, 0, glyph.MaxS, 0, 0, glyph.MaxT, glyph.MaxS, glyph.MaxT };
                // The colour order follows the vertex order above: top left, top right, bottom
                // left, bottom right.
                float[] vertexColors = { colors.TopLeft.X, colors.TopLeft.Y, colors.TopLeft.Z, colors.TopLeft.W,
                                         colors.TopRight.X, colors.TopRight.Y, colors.TopRight.Z, colors.TopRight.W,
                                         colors.BottomLeft.X, colors.BottomLeft.Y, colors.BottomLeft.Z, colors.BottomLeft.W,
                                         colors.BottomRight.X, colors.BottomRight.Y, colors.BottomRight.Z, colors.BottomRight.W };

                gl.BindTexture(gl.GL_TEXTURE_2D, glyph.Name);
                gl.VertexPointer(2, gl.GL_FLOAT, 0, vertices);
                gl.TexCoordPointer(2, gl.GL_FLOAT, 0, coordinates);
                gl.ColorPointer(4, gl.GL_FLOAT, 0, vertexColors);
                gl.DrawArrays(gl.GL_TRIANGLE_STRIP, 0, 4);

                // For advances of 5 and 7, the third glyph starts at x = 12.
                x += advance;
            }

            gl.DisableClientState(gl.GL_COLOR_ARRAY);
            gl.DisableClientState(gl.GL_TEXTURE_COORD_ARRAY);
            gl.DisableClientState(gl.GL_VERTEX_ARRAY);
            gl.Disable(gl.GL_TEXTURE_2D);
            // Leaves the current colour opaque white for later draws that use it.
            gl.Color4f(1, 1, 1, 1);
        }
    }
}
