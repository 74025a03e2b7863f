/*
 * Lays out and draws text from a single glyph atlas texture through an XNA SpriteBatch, and
 * measures strings with the same glyph metrics. Each shorter DrawText overload fills one more
 * argument from the write-only defaults and forwards to the next, until the full overload does the
 * work. That overload maps each character to a source rectangle with GetRectangle, places glyphs
 * with a moving pen that handles newlines, shifts them for center or right alignment, and then
 * calls DrawTextToRender. DrawTextToRender turns the placed glyphs into queued draw records,
 * empties the glyph list and submits the records to the sprite batch at once, so the batch must
 * already be between Begin and End when DrawText runs. MeasureText uses the same rectangles but
 * only sums sizes and draws nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SharedCode;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using FontShared;

namespace Fonts
{
    /// <summary>
    /// Per-instance state (placed glyphs and the render queue) is reused across calls and emptied
    /// by DrawTextToRender, so an instance works on one text at a time.
    /// </summary>
    public class Lucida_Console_100
    {
        private Texture2D m_texture;
        /// <summary>
        /// Index in m_characters where the glyphs of the current DrawText call start; the center
        /// and right alignment loops shift only glyphs from this index on.
        /// </summary>
        private int m_lastAlignedIndex;
        private int lastAlignedIndex;

        private Texture2D Texture
        {
            get { return m_texture; }
        }
        /// <summary>
        /// Draw records waiting for the sprite batch; filled from m_characters in DrawTextToRender
        /// and cleared only after they are drawn, so records queued while no batch is set stay
        /// queued for the next call.
        /// </summary>
        private List<TextToRender> m_textToRender = new List<TextToRender>();
        /// <summary>
        /// Glyphs placed by the current DrawText call, with screen positions; emptied at the end of
        /// every layout.
        /// </summary>
        private List<FontCharacter> m_characters = new List<FontCharacter>();
        private List<FontCharacter> Characters
        {
            get { return m_characters; }
        }
        private List<BackgroundsToRender> m_backgroundImages = new List<BackgroundsToRender>();
        /// <summary>
        /// Defaults for the shorter DrawText overloads; the matching properties are write-only, so
        /// callers can change them but never read them back.
        /// </summary>
        private Color m_defaultcolor = Color.White;
        private Align m_defaultalign = Align.Left;
        public Color DefaultColor { set { m_defaultcolor = value; } }
        public Align DefaultAlignment { set { m_defaultalign = value; } }
        /// <summary>
        /// A size of (1,1) draws atlas pixels at their own size; the same vector also scales the
        /// pen advance and line height.
        /// </summary>
        private Vector2 m_defaultsize = new Vector2(1, 1);
        public Vector2 DefaultSize { set { m_defaultsize = value; } }
        private float m_defaultrotation;
        public float DefaultRotation { set { m_defaultrotation = value; } }
        private float m_defaultdepth;
        public float DefaultDepth { set { m_defaultdepth = value; } }
        /// <summary>
        /// Left at default(SpriteEffects), which is SpriteEffects.None.
        /// </summary>
        private SpriteEffects m_defaulteffects;
        public SpriteEffects DefaultSpriteEffects { set { m_defaulteffects = value; } }
        private Texture2D m_defaultbackground;
        private SpriteBatch m_spriteBatch;
        /// <summary>
        /// The batch is passed by ref but only its current value is stored, so later assigning a
        /// new batch to the caller's variable does not reach this instance; a null batch lets
        /// DrawText lay out and queue glyphs without drawing them.
        /// </summary>
        public Lucida_Console_100(Texture2D texture, ref SpriteBatch spriteBatch, Texture2D backgroundImage)
        {
            m_texture = texture;
            m_spriteBatch = spriteBatch;
            if (backgroundImage != null)
                m_defaultbackground = backgroundImage;
        }
        /// <summary>
        /// Fills in DefaultColor; each overload below forwards to the next with one more default
        /// (alignment, size, rotation, depth, effects, then false for the background flag).
        /// </summary>
        public void DrawText(string text, Vector2 position, FontStyle style)
        {
            DrawText(text, position, style, m_defaultcolor);

        }
        public void DrawText(string text, Vector2 position, FontStyle style, Color color)
        {
            DrawText(text, position, style, color, m_defaultalign);

        }
        public void DrawText(string text, Vector2 position, FontStyle style, Color color, Align align)
        {
            DrawText(text, position, style, color, align, m_defaultsize);

        }
        public void DrawText(string text, Vector2 position, FontStyle style, Color color, Align align, Vector2 size)
        {
            DrawText(text, position, style, color, align, size, m_defaultrotation);

        }

        public void DrawText(string text, Vector2 position, FontStyle style, Color color, Align align, Vector2 size, float rotation)
        {
            DrawText(text, position, style, color, align, size, rotation, m_defaultdepth);

        }
        public void DrawText(string text, Vector2 position, FontStyle style, Color color, Align align, Vector2 size, float rotation, float depth)
        {
            DrawText(text, position, style, color, align, size, rotation, depth, m_defaulteffects);

        }
        public void DrawText(string text, Vector2 position, FontStyle style, Color color, Align align, Vector2 size, float rotation, float depth, SpriteEffects effects)
        {
            DrawText(text, position, style, color, align, size, rotation, depth, effects, false);

        }
        /// <summary>
        /// Uses position as the top-left of the first line, aligns the glyphs horizontally, then
        /// draws them immediately.
        /// </summary>
        public void DrawText(string text, Vector2 position, FontStyle style, Color color, Align align, Vector2 size, float rotation, float depth, SpriteEffects effects, Boolean useBackground)
        {
            // A static switch shared through FontCharacter; while it is set nothing is laid out,
            // queued or drawn.
            if (FontCharacter.mBypassFonts)
                return;

            // A null text throws here, before any state has changed.
            char[] chars = text.ToCharArray();
            Vector2 valuePos = position;
            bool newLine = false;

            int XMin = 0;
            int YMax = 0;
            int YMin = 0;
            int index = 0;

            Vector2 scale = size;

            // Marks where this call's glyphs will begin, so the alignment shift leaves glyphs
            // already in the list untouched.
            m_lastAlignedIndex = m_characters.Count;

            int lineWidth = 0;
            // Every character, spaces and newlines included, moves the pen right by its scaled
            // width truncated to an int; e.g. an 85-wide glyph at size.X 0.5 advances 42 pixels,
            // not 42.5.
            foreach (char c in chars)
            {
                Rectangle rectangle = GetRectangle(style, c);

                // A newline's rectangle is 0 wide, so its X step below adds nothing; the line
                // break itself is applied after that step.
                if (c == '\n')
                {
                    newLine = true;
                }
                else if (c != ' ')
                    m_characters.Add(new FontCharacter(rectangle, valuePos, color, Vector2.One, scale, depth, rotation, effects));

                // Spaces get no glyph but still move the pen by 42 * size.X; characters missing
                // from the atlas get a zero-size rectangle, so they add a glyph with no visible
                // area and no advance.
                valuePos.X += (int)(rectangle.Width * size.X);
                // lineWidth keeps the furthest absolute X the pen reached on any line, position.X
                // included, not a width measured from the start.
                if (valuePos.X > lineWidth)
                    lineWidth = (int)valuePos.X;

                // The next line starts one scaled glyph height (133 * size.Y, truncated) lower,
                // back at the starting X.
                if (newLine)
                {
                    valuePos.Y += (int)(rectangle.Height * size.Y);
                    valuePos.X = position.X;
                    newLine = false;
                }


            }
            // Finds XMin, the smallest glyph X from lastAlignedIndex on; the center case uses it
            // as the left edge of the text.
            foreach (FontCharacter c in Characters)
            {
                if (index >= lastAlignedIndex)
                {
                    if (index == lastAlignedIndex)
                        XMin = (int)c.position.X;
                    if (c.position.X < XMin)
                        XMin = (int)c.position.X;
                }
                index++;
            }
            index = 0;
            foreach (FontCharacter c in Characters)
            {
                if (index >= lastAlignedIndex)
                {
                    if (index == lastAlignedIndex)
                        YMin = (int)c.position.Y;
                    if (c.position.X < YMin)
                        YMin = (int)c.position.Y;

                    if (c.position.X > YMax)
                        YMax = (int)c.position.Y + (int)(c.sourceRect.Height * c.scale.Y);
                }
                index++;
            }
            // Alignment only moves glyphs along X; every line of the call gets the same shift,
            // taken from the widest line.
            switch (align)
            {
                case Align.Center:
                    // Moves glyphs left by half the span from XMin to lineWidth. E.g. "ab" at X
                    // 100 and size 1, with only these glyphs in the list: lineWidth 270, XMin 100,
                    // shift 85, so the glyphs land at 15 and 100 and the text spans 15 to 185,
                    // centred on 100.
                    int shiftPos = (lineWidth - XMin) / 2;
                    index = 0;
                    foreach (FontCharacter c in Characters)
                    {
                        if (index >= m_lastAlignedIndex)
                        {
                            c.position.X -= shiftPos;
                        }
                        index++;
                    }
                    break;
                case Align.Right:
                    // Moves glyphs by position.X minus lineWidth so the furthest pen position
                    // lands on position.X. E.g. "ab" at X 100 and size 1: lineWidth 270, shift
                    // -170, glyphs at -70 and 15, and 'b' ends at 15 + 85 = 100.
                    int XPosition = (int)position.X - lineWidth;
                    index = 0;
                    foreach (FontCharacter c in Characters)
                    {
                        if (index >= m_lastAlignedIndex)
                        {
                            c.position.X += XPosition;
                        }
                        index++;
                    }
                    break;
                // The layout already starts at position.X, so left alignment needs no shift.
                case Align.Left:

                    break;
            }

            Vector2 optimalScale = new Vector2(8 * size.X, 8 * size.Y);

            // Drawing happens inside this call, not at a later frame step, so the caller's
            // SpriteBatch must have had Begin called already.
            DrawTextToRender();


        }
        /// <summary>
        /// Maps a character to its atlas source rectangle. Mapped glyphs are 85x133, except space
        /// (42 wide) and newline (0 wide); any unmapped character or style falls through to an
        /// empty Rectangle with zero width and height.
        /// </summary>
        private Rectangle GetRectangle(FontStyle style, char a)
        {
            switch (style)
            {
                case FontStyle.Regular:
                    switch (a)
                    {
                        case ' ' : return new Rectangle(0,0, 42,133);
                        case '\n' : return new Rectangle(0,0, 0,133);
                        case 'a' : return new Rectangle(24,0, 85,133);
                        case 'b' : return new Rectangle(167,0, 85,133);
                        case 'c' : return new Rectangle(310,0, 85,133);
                        case 'd' : return new Rectangle(453,0, 85,133);
                        case 'e' : return new Rectangle(596,0, 85,133);
                        case 'f' : return new Rectangle(739,0, 85,133);
                        case 'g' : return new Rectangle(882,0, 85,133);
                        case 'h' : return new Rectangle(1025,0, 85,133);
                        case 'i' : return new Rectangle(1168,0, 85,133);
                        case 'j' : return new Rectangle(1311,0, 85,133);
                        case 'k' : return new Rectangle(1454,0, 85,133);
                        case 'l' : return new Rectangle(1597,0, 85,133);
                        case 'm' : return new Rectangle(1740,0, 85,133);
                        case 'n' : return new Rectangle(24,138, 85,133);
                        case 'o' : return new Rectangle(167,138, 85,133);
                        case 'p' : return new Rectangle(310,138, 85,133);
                        case 'q' : return new Rectangle(453,138, 85,133);
                        case 'r' : return new Rectangle(596,138, 85,133);
                        case 's' : return new Rectangle(739,138, 85,133);
                        case 't' : return new Rectangle(882,138, 85,133);
                        case 'u' : return new Rectangle(1025,138, 85,133);
                        case 'v' : return new Rectangle(1168,138, 85,133);
                        case 'w' : return new Rectangle(1311,138, 85,133);
                        case 'x' : return new Rectangle(1454,138, 85,133);
                        case 'y' : return new Rectangle(1597,138, 85,133);
                        case 'z' : return new Rectangle(1740,138, 85,133);
                        case 'A' : return new Rectangle(24,276, 85,133);
                        case 'B' : return new Rectangle(167,276, 85,133);
                        case 'C' : return new Rectangle(310,276, 85,133);
                        case 'D' : return new Rectangle(453,276, 85,133);
                        case 'E' : return new Rectangle(596,276, 85,133);
                        case 'F' : return new Rectangle(739,276, 85,133);
                        case 'G' : return new Rectangle(882,276, 85,133);
                        case 'H' : return new Rectangle(1025,276, 85,133);
                        case 'I' : return new Rectangle(1168,276, 85,133);
                        case 'J' : return new Rectangle(1311,276, 85,133);
                        case 'K' : return new Rectangle(1454,276, 85,133);
                        case 'L' : return new Rectangle(1597,276, 85,133);
                        case 'M' : return new Rectangle(1740,276, 85,133);
                        case 'N' : return new Rectangle(24,414, 85,133);
                        case 'O' : return new Rectangle(167,414, 85,133);
                        case 'P' : return new Rectangle(310,414, 85,133);
                        case 'Q' : return new Rectangle(453,414, 85,133);
                        case 'R' : return new Rectangle(596,414, 85,133);
                        case 'S' : return new Rectangle(739,414, 85,133);
                        case 'T' : return new Rectangle(882,414, 85,133);
                        case 'U' : return new Rectangle(1025,414, 85,133);
                        case 'V' : return new Rectangle(1168,414, 85,133);
                        case 'W' : return new Rectangle(1311,414, 85,133);
                        case 'X' : return new Rectangle(1454,414, 85,133);
                        case 'Y' : return new Rectangle(1597,414, 85,133);
                        case 'Z' : return new Rectangle(1740,414, 85,133);
                        case '0' : return new Rectangle(24,552, 85,133);
                        case '1' : return new Rectangle(167,552, 85,133);
                        case '2' : return new Rectangle(310,552, 85,133);
                        case '3' : return new Rectangle(453,552, 85,133);
                        case '4' : return new Rectangle(596,552, 85,133);
                        case '5' : return new Rectangle(739,552, 85,133);
                        case '6' : return new Rectangle(882,552, 85,133);
                        case '7' : return new Rectangle(1025,552, 85,133);
                        case '8' : return new Rectangle(1168,552, 85,133);
                        case '9' : return new Rectangle(1311,552, 85,133);
                        case ',' : return new Rectangle(24,690, 85,133);
                        case '.' : return new Rectangle(167,690, 85,133);
                        case '/' : return new Rectangle(310,690, 85,133);
                        case ';' : return new Rectangle(453,690, 85,133);
                        case '\'' : return new Rectangle(596,690, 85,133);
                        case '[' : return new Rectangle(739,690, 85,133);
                        case ']' : return new Rectangle(882,690, 85,133);
                        case '\\' : return new Rectangle(1025,690, 85,133);
                        case '`' : return new Rectangle(1168,690, 85,133);
                        case '-' : return new Rectangle(1311,690, 85,133);
                        case '=' : return new Rectangle(1454,690, 85,133);
                        case '<' : return new Rectangle(1597,690, 85,133);
                        case '>' : return new Rectangle(1740,690, 85,133);
                        case '?' : return new Rectangle(24,828, 85,133);
                        case ':' : return new Rectangle(167,828, 85,133);
                        case '"' : return new Rectangle(310,828, 85,133);
                        case '{' : return new Rectangle(453,828, 85,133);
                        case '}' : return new Rectangle(596,828, 85,133);
                        case '|' : return new Rectangle(739,828, 85,133);
                        case '~' : return new Rectangle(882,828, 85,133);
                        case '!' : return new Rectangle(1025,828, 85,133);
                        case '@' : return new Rectangle(1168,828, 85,133);
                        case '#' : return new Rectangle(1311,828, 85,133);
                        case '$' : return new Rectangle(1454,828, 85,133);
                        case '%' : return new Rectangle(1597,828, 85,133);
                        case '^' : return new Rectangle(1740,828, 85,133);
                        case '&' : return new Rectangle(1883,828, 85,133);
                        case '*' : return new Rectangle(24,966, 85,133);
                        case '(' : return new Rectangle(167,966, 85,133);
                        case ')' : return new Rectangle(310,966, 85,133);
                        case '_' : return new Rectangle(453,966, 85,133);
                        case '+' : return new Rectangle(596,966, 85,133);
                    }
                    break;

            }
            return new Rectangle();
        }
        /// <summary>
        /// Measures with no extra spacing: the one-element array holds 0, so only the first
        /// character gets a +0 offset.
        /// </summary>
        public Vector2 MeasureText(String text, Vector2 scale, FontStyle style)
        {
            return MeasureText(text, scale, style, new int[1]);
        }
        /// <summary>
        /// Returns the scaled bounding size using the same truncated widths as DrawText, adding
        /// XOffsets[i] pixels after character i when the array is long enough.
        /// </summary>
        public Vector2 MeasureText(String text, Vector2 scale, FontStyle style, int[] XOffsets)
        {
            Vector2 size = new Vector2();
            // Any exception, such as a null text or a null XOffsets, returns the size summed so
            // far; for a null text that is (0,0).
            try
            {
                char[] chars = text.ToCharArray();
                bool newLine = false;
                float lineWidth = 0;
                int chari = 0;

                // Trace for "ab\nc" at scale 1: a gives X 85 and Y 133, b gives X 170, the newline
                // stores 170 as lineWidth, raises Y to 266 and resets X, c gives X 85, and the
                // final check returns (170,266).
                foreach (char c in chars)
                {
                    Rectangle rectangle = GetRectangle(style, c);

                    if (c == '\n')
                    {
                        newLine = true;
                    }
                    size.X += (int)(rectangle.Width * scale.X);
                    
                    if(XOffsets.Length > chari)
                        size.X += XOffsets[chari];
                    // Height starts at one line when the first character with a nonzero height is
                    // seen; a string of only unmapped characters measures 0 high.
                    if (size.Y == 0)
                        size.Y += (int)(rectangle.Height * scale.Y);

                    // The widest finished line is kept in lineWidth and X restarts at 0, so every
                    // later line is compared against it.
                    if (newLine)
                    {
                        if (size.X > lineWidth)
                            lineWidth = size.X;

                        size.Y += (int)(rectangle.Height * scale.Y);

                        size.X = 0;
                        newLine = false;
                    }
                    chari++;
                }
                // The last line has no trailing newline, so it is compared with the widest earlier
                // line here.
                if (lineWidth > size.X)
                    size.X = lineWidth;
            }
            catch (Exception)
            {
                return size;
            }
            return size;
        }
        /// <summary>
        /// Wraps one glyph's draw arguments into a TextToRender record on the queue.
        /// </summary>
        private void AddCharacter(Texture2D texture, Rectangle sourceRect, Vector2 position, Color color, float layerDepth, float rotation, Vector2 origin,
                              Vector2 scale, SpriteEffects effects)
        {
            m_textToRender.Add(new TextToRender(texture, sourceRect, position, color, layerDepth, rotation, origin, scale, effects));
        }
        
        /// <summary>
        /// Copies every placed glyph into the queue with the atlas texture, empties the glyph list,
        /// then submits and clears the queue.
        /// </summary>
        private void DrawTextToRender()
        {

            foreach (FontCharacter c in Characters)
            {
                AddCharacter(Texture, c.sourceRect, c.position, c.color, c.layerDepth, c.rotation, c.origin, c.scale, c.effects);
            }
            Characters.Clear();
            // These early returns keep m_textToRender, so with no batch the records pile up until
            // a call finds one.
            if (m_textToRender.Count + m_backgroundImages.Count <= 0)
                return;

            if (m_spriteBatch == null)
                return;

            // Text records are submitted before backgrounds; which one ends up on top depends on
            // the batch's sort mode and the layerDepth values.
            foreach (TextToRender c in m_textToRender)
            {
                m_spriteBatch.Draw(c.texture, new Vector2(c.position.X, c.position.Y), c.sourceRect,
                  c.color, c.rotation, c.origin, c.scale, c.effects, c.layerDepth);
            }
            foreach (BackgroundsToRender c in m_backgroundImages)
            {
                // This eight-argument overload takes c.position as a destination rectangle, so the
                // whole background texture is stretched to fit it, with origin (1,1).
                m_spriteBatch.Draw(c.texture, c.position, new Rectangle(0, 0, c.texture.Width, c.texture.Height), c.color, c.rotation, Vector2.One, SpriteEffects.None, c.layerDepth);
            }
            // Both queues are emptied after submission, so each record is drawn once.
            m_backgroundImages.Clear();
            m_textToRender.Clear();
        }
        
        /// <summary>
        /// Regular is the only style, and GetRectangle has rectangles only for it.
        /// </summary>
        public enum FontStyle
        {
            Regular
        }
    }
}
