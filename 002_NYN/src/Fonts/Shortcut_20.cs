/*
 * Turns strings into sprite draws by looking up each character's source rectangle in one glyph
 * texture, laying the glyphs out left to right with line breaks, and shifting them for center or
 * right alignment. Every DrawText overload fills in one stored default and forwards, so all of
 * them end in the ten-argument version, which fills m_characters, aligns it and hands it to
 * DrawTextToRender. DrawTextToRender copies the glyphs into m_textToRender, clears m_characters,
 * draws the queue through the shared SpriteBatch and then empties it. The drawing happens inside
 * the DrawText call, so the SpriteBatch must already be between Begin and End. MeasureText repeats
 * the same width and line-height arithmetic without drawing.
 */
using FontShared;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fonts
{
    public class Shortcut_20
    {
        /// <summary>
        /// Draw calls built from glyphs by AddCharacter; emptied after drawing in DrawTextToRender,
        /// except when there is no sprite batch, in which case entries stay queued.
        /// </summary>
        private List<TextToRender> m_textToRender = new List<TextToRender>();
        /// <summary>
        /// Glyphs laid out by the current DrawText call; DrawTextToRender always clears it before
        /// DrawText returns, so it holds only the current call's glyphs.
        /// </summary>
        private List<FontCharacter> m_characters = new List<FontCharacter>();
        /// <summary>
        /// Whole-texture images that DrawTextToRender draws after the text entries and then clears.
        /// </summary>
        private List<BackgroundsToRender> m_backgroundImages = new List<BackgroundsToRender>();

        private Texture2D m_texture;
        /// <summary>
        /// Index in m_characters where the current call's glyphs begin; the center and right shifts
        /// leave entries before it untouched.
        /// </summary>
        private int m_lastAlignedIndex;
        private Align m_defaultalign;
        private Color m_defaultcolor = Color.White;
        /// <summary>
        /// Per-axis scale applied to glyph advance, line height and the drawn sprite; (1, 1) draws
        /// glyphs at their texture size.
        /// </summary>
        private Vector2 m_defaultsize = new Vector2(1.0f, 1.0f);
        private float m_defaultrotation;
        private float m_defaultdepth;
        private SpriteEffects m_defaulteffects;
        private Texture2D m_defaultbackground;
        /// <summary>
        /// The caller's SpriteBatch; a null batch makes DrawTextToRender skip drawing.
        /// </summary>
        private SpriteBatch m_spriteBatch;
        /// <summary>
        /// Start index for the leftmost-glyph scan in DrawText; nothing in this class assigns it,
        /// so it stays 0.
        /// </summary>
        private int lastAlignedIndex;

        /// <summary>
        /// Only Regular has glyph rectangles; GetRectangle returns an empty rectangle for any other
        /// value.
        /// </summary>
        public enum FontStyle
        {
            Regular
        }

        /// <summary>
        /// The texture is the sheet that every rectangle from GetRectangle indexes into. A null
        /// backgroundImage leaves m_defaultbackground null, and the ref on spriteBatch only copies
        /// the reference into the field.
        /// </summary>
        public Shortcut_20(Texture2D texture, ref SpriteBatch spriteBatch, Texture2D backgroundImage)
        {
            m_texture = texture;
            m_spriteBatch = spriteBatch;
            if (!(backgroundImage == null))
                m_defaultbackground = backgroundImage;
        }

        /// <summary>
        /// Draws the required text onscreen with the default parameters
        /// </summary>
        /// <param name="text">The text you want to draw</param>
        /// <param name="position">The position for your text original letter</param>
        /// <param name="style">The style of the text you want to draw</param>
        public void DrawText(string text, Vector2 position, FontStyle style)
        {
            DrawText(text, position, style, m_defaultcolor);
        }

        /// <summary>
        /// Draws the required text onscreen with the specified color
        /// </summary>
        /// <param name="text">The text you want to draw</param>
        /// <param name="position">The position for your text original letter</param>
        /// <param name="style">The style of the text you want to draw</param>
        /// <param name="color">The color of the text you want to draw</param>
        public void DrawText(string text, Vector2 position, FontStyle style, Color color)
        {
            DrawText(text, position, style, color, m_defaultalign);
        }

        /// <summary>
        /// Draws the text based on the specified alignment requirements
        /// </summary>
        public void DrawText(string text, Vector2 position, FontStyle style, Color color, Align align)
        {
            DrawText(text, position, style, color, align, m_defaultsize);
        }

        /// <summary>
        /// Draws the text based on the size specified
        /// </summary>
        public void DrawText(string text, Vector2 position, FontStyle style, Color color, Align align, Vector2 size)
        {
            DrawText(text, position, style, color, align, size, m_defaultrotation);
        }

        /// <summary>
        /// Draws the text based on the rotation specified
        /// </summary>
        public void DrawText(string text, Vector2 position, FontStyle style, Color color, Align align, Vector2 size, float rotation)
        {
            DrawText(text, position, style, color, align, size, rotation, m_defaultdepth);
        }

        /// <summary>
        /// Draws the text based on the depth specified
        /// </summary>
        public void DrawText(string text, Vector2 position, FontStyle style, Color color, Align align, Vector2 size, float rotation, float depth)
        {
            DrawText(text, position, style, color, align, size, rotation, depth, m_defaulteffects);
        }

        /// <summary>
        /// Streamlining the drawing process
        /// </summary>
        public void DrawText(string text, Vector2 position, FontStyle style, Color color, Align align, Vector2 size, float rotation, float depth, SpriteEffects effects)
        {
            // A one-element zero array adds 0 after the first character, and every later index
            // falls outside it, so no extra spacing is applied.
            DrawText(text, position, style, color, align, size, rotation, depth, effects, new int[1]);
        }

        /// <summary>
        /// Lays out each character at a pen position, tracks the rightmost X reached, applies the
        /// alignment shift, and then draws everything at once. XOffsets[i] adds pixels after
        /// character i.
        /// </summary>
        public void DrawText(string text, Vector2 position, FontStyle style, Color color, Align align, Vector2 size, float rotation, float depth, SpriteEffects effects, int[] XOffsets)
        {
            // When the shared FontCharacter.mBypassFonts flag is set, nothing is laid out, queued
            // or drawn.
            if (FontCharacter.mBypassFonts)
                return;


            // A null text throws here; MeasureText, by contrast, catches that case.
            char[] characters = text.ToCharArray();
            Vector2 moveposition = position;
            bool newline = false;
            Vector2 Size = size;
            // The previous call cleared m_characters, so this is normally 0.
            m_lastAlignedIndex = m_characters.Count;
            // Rightmost X reached by the pen across all lines, truncated to int. It starts at 0,
            // so text placed entirely left of X = 0 leaves it at 0.
            int count = 0;

            // Index into XOffsets that counts every character, including spaces and line breaks.
            int mPoint = 0;

            foreach (char c in characters)
            {
                // Unlisted characters get an empty rectangle, so they add a zero-size glyph and do
                // not move the pen.
                Rectangle sourceRect = GetRectangle(style, c);

                // Spaces and line breaks only move the pen. Every other character, including
                // unlisted ones, becomes a glyph at the current pen position.
                if (c == '\n')
                    newline = true;
                else if (c != ' ')
                    m_characters.Add(new FontCharacter(sourceRect, moveposition, color, Vector2.One, Size, depth, rotation, effects));
                
                // The advance is truncated to whole pixels for each glyph: a width of 21 at size.X
                // 1.5 gives 31, not 31.5.
                moveposition.X += (int)(sourceRect.Width * size.X);

                // The extra spacing is added after the glyph's own width, so it widens the gap
                // that follows character i.
                if (XOffsets.Length > mPoint)
                    moveposition.X += XOffsets[mPoint];

                // This is updated before a line break resets X, so count ends up covering the
                // widest line.
                if (moveposition.X > count)
                    count = (int)moveposition.X;
                if (newline)
                {
                    // A line break's rectangle is 32 tall, so the next line starts 32 * size.Y
                    // lower (32 at size 1), and X returns to the starting column.
                    moveposition.Y += (int)(sourceRect.Height * size.Y);
                    moveposition.X = position.X;
                    newline = false;
                }


                mPoint++;
            }
            // minX stays 0 when no glyph was added, for example for text made only of spaces.
            int minX = 0;
            int num = 0;
            int x = 0;

            // Finds the leftmost glyph X. Spaces and line breaks are not in the list, so leading
            // spaces never set it.
            foreach (FontCharacter FChar in m_characters)
            {
                if (num >= lastAlignedIndex)
                {
                    if (num == lastAlignedIndex)
                        minX = (int)FChar.position.X;
                    if (FChar.position.X < minX)
                        minX = (int)FChar.position.X;
                }
                num++;
            }
            // Both shifts move the whole block by one amount, so lines are not aligned separately.
            // Any other Align value leaves the glyphs where they were laid out.
            switch (align)
            {
                case Align.Center:
                    // For "ab" at X = 100 and size 1, a sits at 100 and b at 121, with count 142
                    // and minX 100. Then x = (142 - 100) / 2 = 21 moves them to 79 and 100, which
                    // centers the 42-pixel run on 100.
                    x = (count - minX) / 2;
                    num = 0;
                    foreach (FontCharacter FChar in m_characters)
                    {
                        if (num >= m_lastAlignedIndex)
                            FChar.position.X -= x;
                        num++;
                    }
                    break;
                case Align.Right:
                    // Same example: x = 100 - 142 = -42 moves a to 58 and b to 79, so the run ends
                    // at the given position.
                    x = (int)position.X - count;
                    num = 0;
                    foreach (FontCharacter FChar in m_characters)
                    {
                        if (num >= m_lastAlignedIndex)
                            FChar.position.X += x;
                        num++;
                    }
                    break;
            }

            // The glyphs are drawn now, inside this call, so nothing carries over to a later
            // DrawText.
            DrawTextToRender();
        }

        /// <summary>
        /// Gets the source rectangle what stores the location at texture2D where the letter is
        /// </summary>
        /// <param name="style">The style of the text you want to draw</param>
        /// <param name="character">The character you want to draw</param>
        private Rectangle GetRectangle(FontStyle style, char character)
        {
            // Each entry is an (X, Y, Width, Height) region of the glyph texture. Every listed
            // glyph is 32 pixels tall, and its width serves as both the drawn width and the pen
            // advance.
            if (style == FontStyle.Regular)
            {
                switch (character)
                {
                    // The space has a width for advancing the pen, but DrawText never draws it, so
                    // its position in the texture is never read.
                    case ' ':
                        return new Rectangle(0, 0, 10, 32);
                    // Zero width means a line break adds no horizontal advance; its height of 32
                    // drives the line step in DrawText and MeasureText.
                    case '\n':
                        return new Rectangle(0, 0, 0, 32);
                    case 'a':
                        return new Rectangle(6, 0, 21, 32);
                    case 'b':
                        return new Rectangle(48, 0, 21, 32);
                    case 'c':
                        return new Rectangle(90, 0, 21, 32);
                    case 'd':
                        return new Rectangle(132, 0, 21, 32);
                    case 'e':
                        return new Rectangle(174, 0, 21, 32);
                    case 'f':
                        return new Rectangle(216, 0, 21, 32);
                    case 'g':
                        return new Rectangle(258, 0, 21, 32);
                    case 'h':
                        return new Rectangle(300, 0, 21, 32);
                    case 'i':
                        return new Rectangle(342, 0, 13, 32);
                    case 'j':
                        return new Rectangle(384, 0, 21, 32);
                    case 'k':
                        return new Rectangle(426, 0, 21, 32);
                    case 'l':
                        return new Rectangle(468, 0, 21, 32);
                    case 'm':
                        return new Rectangle(512, 0, 21, 32);
                    case 'n':
                        return new Rectangle(6, 37, 21, 32);
                    case 'o':
                        return new Rectangle(48, 37, 21, 32);
                    case 'p':
                        return new Rectangle(90, 37, 21, 32);
                    case 'q':
                        return new Rectangle(132, 37, 21, 32);
                    case 'r':
                        return new Rectangle(174, 37, 21, 32);
                    case 's':
                        return new Rectangle(216, 37, 21, 32);
                    case 't':
                        return new Rectangle(258, 37, 21, 32);
                    case 'u':
                        return new Rectangle(300, 37, 21, 32);
                    case 'v':
                        return new Rectangle(342, 37, 21, 32);
                    case 'w':
                        return new Rectangle(385, 37, 25, 32);
                    case 'x':
                        return new Rectangle(426, 37, 21, 32);
                    case 'y':
                        return new Rectangle(468, 37, 21, 32);
                    case 'z':
                        return new Rectangle(510, 37, 21, 32);
                    case 'A':
                        return new Rectangle(6, 74, 21, 32);
                    case 'B':
                        return new Rectangle(48, 74, 21, 32);
                    case 'C':
                        return new Rectangle(90, 74, 21, 32);
                    case 'D':
                        return new Rectangle(132, 74, 21, 32);
                    case 'E':
                        return new Rectangle(174, 74, 21, 32);
                    case 'F':
                        return new Rectangle(216, 74, 21, 32);
                    case 'G':
                        return new Rectangle(258, 74, 21, 32);
                    case 'H':
                        return new Rectangle(300, 74, 21, 32);
                    case 'I':
                        return new Rectangle(342, 74, 13, 32);
                    case 'J':
                        return new Rectangle(384, 74, 21, 32);
                    case 'K':
                        return new Rectangle(426, 74, 21, 32);
                    case 'L':
                        return new Rectangle(468, 74, 21, 32);
                    case 'M':
                        return new Rectangle(512, 74, 21, 32);
                    case 'N':
                        return new Rectangle(6, 111, 21, 32);
                    case 'O':
                        return new Rectangle(48, 111, 21, 32);
                    case 'P':
                        return new Rectangle(90, 111, 21, 32);
                    case 'Q':
                        return new Rectangle(132, 111, 21, 32);
                    case 'R':
                        return new Rectangle(174, 111, 21, 32);
                    case 'S':
                        return new Rectangle(216, 111, 21, 32);
                    case 'T':
                        return new Rectangle(258, 111, 21, 32);
                    case 'U':
                        return new Rectangle(300, 111, 21, 32);
                    case 'V':
                        return new Rectangle(342, 111, 21, 32);
                    case 'W':
                        return new Rectangle(385, 111, 25, 32);
                    case 'X':
                        return new Rectangle(426, 111, 21, 32);
                    case 'Y':
                        return new Rectangle(468, 111, 21, 32);
                    case 'Z':
                        return new Rectangle(510, 111, 21, 32);
                    case '0':
                        return new Rectangle(7, 148, 19, 32);
                    case '1':
                        return new Rectangle(48, 148, 15, 32);
                    case '2':
                        return new Rectangle(91, 148, 19, 32);
                    case '3':
                        return new Rectangle(133, 148, 19, 32);
                    case '4':
                        return new Rectangle(175, 148, 19, 32);
                    case '5':
                        return new Rectangle(217, 148, 19, 32);
                    case '6':
                        return new Rectangle(259, 148, 19, 32);
                    case '7':
                        return new Rectangle(300, 148, 19, 32);
                    case '8':
                        return new Rectangle(343, 148, 19, 32);
                    case '9':
                        return new Rectangle(385, 148, 19, 32);
                    case ',':
                        return new Rectangle(6, 185, 13, 32);
                    case '.':
                        return new Rectangle(48, 185, 13, 32);
                    case '/':
                        return new Rectangle(90, 185, 13, 32);
                    case ';':
                        return new Rectangle(132, 185, 13, 32);
                    case '\'':
                        return new Rectangle(174, 185, 13, 32);
                    case '[':
                        return new Rectangle(216, 185, 13, 32);
                    case ']':
                        return new Rectangle(258, 185, 13, 32);
                    case '\\':
                        return new Rectangle(300, 185, 13, 32);
                    case '`':
                        return new Rectangle(342, 185, 13, 32);
                    case '-':
                        return new Rectangle(384, 185, 21, 32);
                    case '=':
                        return new Rectangle(426, 185, 21, 32);
                    case '<':
                        return new Rectangle(468, 185, 21, 32);
                    case '>':
                        return new Rectangle(510, 185, 21, 32);
                    case '?':
                        return new Rectangle(8, 222, 15, 32);
                    case ':':
                        return new Rectangle(48, 222, 13, 32);
                    case '"':
                        return new Rectangle(90, 222, 13, 32);
                    case '{':
                        return new Rectangle(132, 222, 21, 32);
                    case '}':
                        return new Rectangle(174, 222, 21, 32);
                    case '|':
                        return new Rectangle(216, 222, 13, 32);
                    case '~':
                        return new Rectangle(258, 222, 21, 32);
                    case '!':
                        return new Rectangle(300, 222, 13, 32);
                    case '@':
                        return new Rectangle(343, 222, 25, 32);
                    case '#':
                        return new Rectangle(384, 222, 21, 32);
                    case '$':
                        return new Rectangle(426, 222, 21, 32);
                    case '%':
                        return new Rectangle(468, 222, 21, 32);
                    case '^':
                        return new Rectangle(510, 222, 21, 32);
                    case '&':
                        return new Rectangle(552, 222, 21, 32);
                    case '*':
                        return new Rectangle(7, 259, 15, 32);
                    case '(':
                        return new Rectangle(48, 259, 13, 32);
                    case ')':
                        return new Rectangle(90, 259, 13, 32);
                    case '_':
                        return new Rectangle(132, 259, 21, 32);
                    case '+':
                        return new Rectangle(174, 259, 21, 32);
                }
            }
            // Any unlisted character, or any style other than Regular, yields an empty rectangle:
            // no advance, no height and a zero-size glyph.
            return new Rectangle(0, 0, 0, 0);
        }

        /// <summary>
        /// Gets the measurements of the required strings so that the text wont be outside of the required screen boundaries
        /// </summary>
        /// <param name="text">The text you needed to be measured</param>
        /// <param name="scale">The size of the text that you will require to stay within the boundaries</param>
        /// <param name="style">The style of the text used</param>
        /// <returns>A vector2 value of the measurements of the text</returns>
        public Vector2 MeasureText(string text, Vector2 scale, FontStyle style)
        {
            // Uses the same default XOffsets as DrawText, so the result matches a DrawText call
            // made without offsets.
            return MeasureText(text, scale, style, new int[1]);
        }

        /// <summary>
        /// Width is the widest line in pixels, measured from 0 rather than from a screen position.
        /// Height is the number of lines times the scaled line height, so a trailing line break
        /// adds a line: "hi\n" at scale 1 measures 64 tall.
        /// </summary>
        public Vector2 MeasureText(string text, Vector2 scale, FontStyle style, int[] XOffsets)
        {
            Vector2 measurements = new Vector2();
            // Any exception is swallowed and the measurement built so far is returned, so a null
            // or empty text gives (0, 0).
            try
            {
                char[] characters = text.ToCharArray();
                bool newline = false;
                float longestline = 0f;
                int XOffset = 0;

                foreach (char c in characters)
                {
                    Rectangle sourceRect = GetRectangle(style, c);

                    if (c == '\n')
                        newline = true;

                    // Truncated per character exactly as in DrawText, so both compute the same
                    // line widths.
                    measurements.X += (int)(sourceRect.Width * scale.X);

                    if (XOffsets.Length > XOffset)
                        measurements.X += XOffsets[XOffset];

                    // Y takes the first line's height from the first character with a nonzero
                    // height, so a string of only unlisted characters measures 0 tall.
                    if (measurements.Y == 0f)
                        measurements.Y += (int)(sourceRect.Height * scale.Y);

                    // For "ab\nc" at scale 1, X reaches 42 and Y becomes 32 at 'a'. At the break,
                    // 42 is stored as longestline, Y rises to 64 and X restarts; 'c' leaves X at
                    // 21, so the result is (42, 64).
                    if (newline)
                    {
                        if (measurements.X > longestline)
                            longestline = measurements.X;
                        measurements.Y += (int)(sourceRect.Height * scale.Y);
                        measurements.X = 0.0f;
                        newline = false;
                    }
                    XOffset++;
                }
                // The last line has no trailing break, so it is compared with the earlier lines
                // here.
                if (longestline > measurements.X)
                    measurements.X = longestline;
            }
            catch (Exception)
            {
            }
            return measurements;
        }

        private void AddCharacter(Texture2D texture, Rectangle sourceRect, Vector2 position, Color color, float layerDepth, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects)
        {
            // Stores one finished draw call for DrawTextToRender to issue.
            m_textToRender.Add(new TextToRender(texture, sourceRect, position, color, layerDepth, rotation, origin, scale, effects));
        }

        private void DrawTextToRender()
        {
            // Every glyph is drawn from the one font texture, with the position, color, depth and
            // scale that DrawText gave it.
            foreach (FontCharacter FC in Characters)
            {
                AddCharacter(Texture, FC.sourceRect, FC.position, FC.color, FC.layerDepth, FC.rotation, FC.origin, FC.scale, FC.effects);
            }
            // The glyph list is cleared before the early return, so glyphs never carry over into
            // the next DrawText call.
            Characters.Clear();
            // Without a sprite batch, the queued draw calls are not cleared and remain for the
            // next call.
            if (m_textToRender.Count + m_backgroundImages.Count <= 0 || m_spriteBatch == null)
            {
                return;
            }

            foreach (TextToRender rendercall in m_textToRender)
            {
                // Stacking against other sprites depends on layerDepth and the sort mode the
                // caller passed to Begin; glyphs use the depth given to DrawText.
                m_spriteBatch.Draw(rendercall.texture, new Vector2(rendercall.position.X, rendercall.position.Y), rendercall.sourceRect, rendercall.color, rendercall.rotation, rendercall.origin, rendercall.scale, rendercall.effects, rendercall.layerDepth);
            }

            foreach (BackgroundsToRender rendercall in m_backgroundImages)
            {
                // Each background is drawn after the text entries, with its full texture as the
                // source region.
                m_spriteBatch.Draw(rendercall.texture, rendercall.position, new Rectangle(0, 0, rendercall.texture.Width, rendercall.texture.Height), rendercall.color, rendercall.rotation, Vector2.One, SpriteEffects.None, rendercall.layerDepth);
            }

            // Both queues are emptied only after drawing, so each entry is drawn exactly once.
            m_backgroundImages.Clear();
            m_textToRender.Clear();
        }

        /// <summary>
        /// Write-only defaults that the shorter DrawText overloads read; a change applies to every
        /// later call that omits that argument.
        /// </summary>
        public Color DefaultColor
        {
            set
            {
                m_defaultcolor = value;
            }
        }

        public Align DefaultAlignment
        {
            set
            {
                m_defaultalign = value;
            }
        }

        public Vector2 DefaultSize
        {
            set
            {
                m_defaultsize = value;
            }
        }

        public float DefaultRotation
        {
            set
            {
                m_defaultrotation = value;
            }
        }

        public float DefaultDepth
        {
            set
            {
                m_defaultdepth = value;
            }
        }

        public SpriteEffects DefaultSpriteEffects
        {
            set
            {
                m_defaulteffects = value;
            }
        }

        private List<FontCharacter> Characters
        {
            get { return m_characters; }
        }

        private Texture2D Texture
        {
            get { return m_texture; }
        }
    }
}
