/*
 * Lays out strings as glyphs cut from one atlas texture and draws them at once through the
 * SpriteBatch given to the constructor. The DrawText overloads fill missing arguments from
 * settable defaults and end in the full overload. That overload maps each character to a source
 * rectangle with GetRectangle, advances a pen by scaled glyph widths plus optional per-character
 * offsets, and queues FontCharacter records in m_characters. It then shifts the new glyphs for
 * center or right alignment and calls DrawTextToRender, which turns them into draw records, calls
 * SpriteBatch.Draw for each and clears the lists, so DrawText must run between the batch's Begin
 * and End. MeasureText repeats the same advance arithmetic without drawing to report width and
 * height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using FontShared;

namespace Fonts
{
    /// <summary>
    /// The batch reference is captured once at construction, and every draw from an instance goes
    /// through that batch.
    /// </summary>
    public class Impact_72
    {
        #region Members
        private Texture2D m_texture;
        /// <summary>
        /// Draw records built from m_characters; DrawTextToRender fills it, draws it and empties it
        /// when a batch is present.
        /// </summary>
        private List<TextToRender> m_textToRender;
        /// <summary>
        /// Glyphs laid out by the current DrawText call; DrawTextToRender clears it at the end of
        /// each call, so it normally holds one call's text.
        /// </summary>
        private List<FontCharacter> m_characters;
        private List<BackgroundsToRender> m_backgroundImages;

        /// <summary>
        /// Count of queued glyphs when the current DrawText call began; the alignment shift only
        /// moves glyphs at or after this index, so text queued earlier keeps its place.
        /// </summary>
        private int m_lastAlignedIndex;
        /// <summary>
        /// Start index for the leftmost-X scan in DrawText; this class never assigns it, so it
        /// stays 0 and the scan starts at the first queued glyph.
        /// </summary>
        private int lastAlignedIndex;

        // Utilized for storing
        private Align m_defaultalign;
        /// <summary>
        /// The shorter DrawText overloads substitute these values; each one changes only through
        /// its matching write-only property below.
        /// </summary>
        private Color m_defaultcolor = Color.White;
        private Vector2 m_defaultsize = new Vector2(1f, 1f);
        private float m_defaultrotation = 0.0f;
        private float m_defaultdepth = 0.0f;
        private SpriteEffects m_defaulteffects = SpriteEffects.None;
        private Texture2D m_defaultbackground;

        /// <summary>
        /// A copy of the caller's reference; when it is null, DrawTextToRender returns before any
        /// Draw call.
        /// </summary>
        private SpriteBatch m_spriteBatch;

        private List<FontCharacter> Characters
        {
            get { return m_characters; }
        }

        private Texture2D Texture
        {
            get { return m_texture; }
        }
        #endregion

        #region Dynamic Properties
        /// <summary>
        /// These are write-only setters; a change affects only later calls to the shorter
        /// overloads, not glyphs already queued or explicit arguments.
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
        #endregion

        #region Enumeration
        /// <summary>
        /// GetRectangle maps glyphs only for Regular; any other value cast to this type falls
        /// through to an empty rectangle.
        /// </summary>
        public enum FontStyle
        {
            Regular,
        }

        #endregion

        /// <summary>
        /// The batch is passed by ref, but only its reference is copied into m_spriteBatch, so
        /// assigning a new batch to the caller's variable later has no effect here.
        /// </summary>
        public Impact_72(Texture2D texture, ref SpriteBatch spriteBatch, Texture2D backgroundImage)
        {
            m_texture = texture;
            m_spriteBatch = spriteBatch;
            m_textToRender = new List<TextToRender>();
            m_characters = new List<FontCharacter>();
            m_backgroundImages = new List<BackgroundsToRender>();

            if (!(backgroundImage == null))
            {
                m_defaultbackground = backgroundImage;
            }
        }

        #region Overloads
        /// <summary>
        /// Each overload supplies the next missing argument from its default field and forwards it.
        /// The default XOffsets array holds a single 0, so no character gets an extra offset.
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
            DrawText(text, position, style, color, align, size, rotation, depth, effects, new int[]{0});
        }
        
        /// <summary>
        /// Lays out and draws the text immediately. XOffsets[i] is added after the advance of the
        /// i-th character in the string, spaces and newlines included, and characters past the
        /// array's length get no extra offset. A null text or XOffsets throws here, unlike in
        /// MeasureText.
        /// </summary>
        public void DrawText(string text, Vector2 position, FontStyle style, Color color, Align align, Vector2 size, float rotation, float depth, SpriteEffects effects, int[] XOffsets)
        {
            // A shared flag on FontCharacter turns off all font drawing; when it is set, nothing
            // is queued or drawn.
            if (FontCharacter.mBypassFonts)
                return;

            char[] characters = text.ToCharArray();
            Vector2 currentPosition = position;
            bool needsReturn = false;
            Vector2 scale = size;
            m_lastAlignedIndex = Characters.Count;
            // The furthest pen X reached on any line, an absolute coordinate rather than a width;
            // the alignment step uses it as the right edge of the text.
            int currentX = 0;
            int XOffsetIndex = 0;

            foreach (char character in characters)
            {
                // Unknown characters get Rectangle(0, 0, 0, 0): they are still queued but do not
                // move the pen.
                Rectangle rect = GetRectangle(style, character);

                // Spaces and newlines are not queued. A space only advances the pen, by 15 pixels
                // at size.X 1 and 30 at 2. A newline has width 0 and triggers the line break after
                // the offset step.
                if (character == '\n')
                    needsReturn = true;
                else if (character != ' ')
                    Characters.Add(new FontCharacter(rect, currentPosition, color, Vector2.One, scale, depth, rotation, effects));

                // Each glyph's advance is truncated to whole pixels, so fractional scales lose up
                // to a pixel per glyph: a space at size.X 0.5 advances 7, not 7.5.
                currentPosition.X += (int)(rect.Width * size.X);
                if (XOffsets.Length > XOffsetIndex)
                    currentPosition.X += XOffsets[XOffsetIndex];
                // This check runs before a newline resets X, so the line that just ended counts
                // toward the widest extent.
                if (currentPosition.X > currentX)
                    currentX = (int)currentPosition.X;

                if (needsReturn == true)
                {
                    // The line height is the newline glyph's height, 117 scaled by size.Y, and X
                    // returns to the original position.X rather than to 0.
                    currentPosition.Y += (int)(rect.Height * size.Y);
                    currentPosition.X = position.X;
                    needsReturn = false;
                }

                XOffsetIndex++;
            }

            // Update allignment
            int startX = 0;

            // Finds the leftmost X among the queued glyphs, the left edge of the run, for use by
            // the center shift.
            int index = 0;
            foreach (FontShared.FontCharacter character in m_characters)
            {
                if (index >= lastAlignedIndex)
                {
                    if (index == lastAlignedIndex)
                    {
                        startX = (int)character.position.X;
                    }
                    if (character.position.X < startX)
                    {
                        startX = (int)character.position.X;
                    }
                }
                index++;
            }

           // Example for "ab" at X 100 and size 1: each glyph is 52 wide, so currentX is 204 and
           // startX is 100. Center shifts each new glyph left by (204 - 100) / 2 = 52, centering
           // the run on 100. Right shifts by 100 - 204 = -104, so the run ends at 100.
           int triggerAlignment = 0;

            // Any alignment other than Center or Right leaves the glyphs where they were laid out,
            // starting at position.
            switch (align)
            {
                case Align.Center:
                    // For multi-line text this takes half the widest line's extent, so every line
                    // moves by the same amount and shorter lines are not centered on their own.
                    triggerAlignment = ((currentX - startX) / 2);

                    index = 0;
                    foreach (FontShared.FontCharacter character in m_characters)
                    {
                        if (index >= m_lastAlignedIndex)
                        {
                            character.position.X -= triggerAlignment;
                        }
                        index++;
                    }
                    break;
                case Align.Right:
                    // Right uses position.X as the right edge; the shift is measured from the
                    // furthest pen X back to that point.
                    triggerAlignment = (int)position.X - currentX;

                    index = 0;
                    foreach (FontShared.FontCharacter character in m_characters)
                    {
                        if (index >= m_lastAlignedIndex)
                        {
                            character.position.X += triggerAlignment;
                        }
                        index++;
                    }
                    break;
            }
            // Drawing happens inside this call, not at a later flush.
            DrawTextToRender();
        }

        /// <summary>
        /// Maps a character to its source rectangle in the atlas texture. The rectangle's width
        /// also serves as the pen advance and its height as the line height in DrawText and
        /// MeasureText.
        /// </summary>
        private Rectangle GetRectangle(FontStyle style, char a)
        {
            switch (style)
            {
                case FontStyle.Regular:
                    switch (a)
                    {
                        case ' ':
                            // The space has a width but is never queued; DrawText only uses it to
                            // advance the pen.
                            return new Rectangle(0, 0, 15, 117);
                        case '\n':
                            // Zero width keeps a newline from moving the pen sideways, and its
                            // height sets the line spacing.
                            return new Rectangle(0, 0, 0, 117);
                        case 'a':
                            return new Rectangle(19, 0, 52, 117);
                        case 'b':
                            return new Rectangle(152, 0, 52, 117);
                        case 'c':
                            return new Rectangle(285, 0, 52, 117);
                        case 'd':
                            return new Rectangle(418, 0, 52, 117);
                        case 'e':
                            return new Rectangle(551, 0, 52, 117);
                        case 'f':
                            return new Rectangle(684, 0, 30, 117);
                        case 'g':
                            return new Rectangle(817, 0, 52, 117);
                        case 'h':
                            return new Rectangle(950, 0, 52, 117);
                        case 'i':
                            return new Rectangle(1086, 0, 24, 117);
                        case 'j':
                            return new Rectangle(1215, 0, 28, 117);
                        case 'k':
                            return new Rectangle(1349, 0, 52, 117);
                        case 'l':
                            return new Rectangle(1483, 0, 26, 117);
                        case 'm':
                            return new Rectangle(1618, 0, 70, 117);
                        case 'n':
                            return new Rectangle(19, 122, 52, 117);
                        case 'o':
                            return new Rectangle(155, 122, 46, 117);
                        case 'p':
                            return new Rectangle(285, 122, 52, 117);
                        case 'q':
                            return new Rectangle(418, 122, 52, 117);
                        case 'r':
                            return new Rectangle(553, 122, 36, 117);
                        case 's':
                            return new Rectangle(684, 122, 52, 117);
                        case 't':
                            return new Rectangle(816, 122, 34, 117);
                        case 'u':
                            return new Rectangle(950, 122, 52, 117);
                        case 'v':
                            return new Rectangle(1082, 122, 46, 117);
                        case 'w':
                            return new Rectangle(1215, 122, 68, 117);
                        case 'x':
                            return new Rectangle(1348, 122, 48, 117);
                        case 'y':
                            return new Rectangle(1480, 122, 50, 117);
                        case 'z':
                            return new Rectangle(1615, 122, 52, 117);
                        case 'A':
                            return new Rectangle(19, 244, 52, 117);
                        case 'B':
                            return new Rectangle(152, 244, 52, 117);
                        case 'C':
                            return new Rectangle(288, 244, 50, 117);
                        case 'D':
                            return new Rectangle(421, 244, 52, 117);
                        case 'E':
                            return new Rectangle(553, 244, 42, 117);
                        case 'F':
                            return new Rectangle(688, 244, 38, 117);
                        case 'G':
                            return new Rectangle(819, 244, 52, 117);
                        case 'H':
                            return new Rectangle(952, 244, 52, 117);
                        case 'I':
                            return new Rectangle(1086, 244, 26, 117);
                        case 'J':
                            return new Rectangle(1217, 244, 32, 117);
                        case 'K':
                            return new Rectangle(1352, 244, 52, 117);
                        case 'L':
                            return new Rectangle(1485, 244, 36, 117);
                        case 'M':
                            return new Rectangle(1618, 244, 66, 117);
                        case 'N':
                            return new Rectangle(21, 366, 52, 117);
                        case 'O':
                            return new Rectangle(152, 366, 52, 117);
                        case 'P':
                            return new Rectangle(285, 366, 52, 117);
                        case 'Q':
                            return new Rectangle(418, 366, 52, 117);
                        case 'R':
                            return new Rectangle(555, 366, 48, 117);
                        case 'S':
                            return new Rectangle(684, 366, 52, 117);
                        case 'T':
                            return new Rectangle(819, 366, 46, 117);
                        case 'U':
                            return new Rectangle(952, 366, 52, 117);
                        case 'V':
                            return new Rectangle(1083, 366, 54, 117);
                        case 'W':
                            return new Rectangle(1216, 366, 82, 117);
                        case 'X':
                            return new Rectangle(1347, 366, 52, 117);
                        case 'Y':
                            return new Rectangle(1482, 366, 52, 117);
                        case 'Z':
                            return new Rectangle(1615, 366, 52, 117);
                        case '0':
                            return new Rectangle(19, 488, 52, 117);
                        case '1':
                            return new Rectangle(154, 488, 38, 117);
                        case '2':
                            return new Rectangle(285, 488, 52, 117);
                        case '3':
                            return new Rectangle(418, 488, 52, 117);
                        case '4':
                            return new Rectangle(551, 488, 52, 117);
                        case '5':
                            return new Rectangle(684, 488, 52, 117);
                        case '6':
                            return new Rectangle(819, 488, 52, 117);
                        case '7':
                            return new Rectangle(950, 488, 44, 117);
                        case '8':
                            return new Rectangle(1083, 488, 52, 117);
                        case '9':
                            return new Rectangle(1216, 488, 52, 117);
                        case ',':
                            return new Rectangle(15, 610, 30, 117);
                        case '.':
                            return new Rectangle(149, 610, 30, 117);
                        case '/':
                            return new Rectangle(285, 610, 52, 117);
                        case ';':
                            return new Rectangle(418, 610, 52, 117);
                        case '\'':
                            return new Rectangle(551, 610, 52, 117);
                        case '[':
                            return new Rectangle(685, 610, 30, 117);
                        case ']':
                            return new Rectangle(818, 610, 30, 117);
                        case '\\':
                            return new Rectangle(950, 610, 52, 117);
                        case '`':
                            return new Rectangle(1083, 610, 52, 117);
                        case '-':
                            return new Rectangle(1216, 610, 52, 117);
                        case '=':
                            return new Rectangle(1349, 610, 52, 117);
                        case '<':
                            return new Rectangle(1482, 610, 52, 117);
                        case '>':
                            return new Rectangle(1615, 610, 52, 117);
                        case '?':
                            return new Rectangle(19, 732, 52, 117);
                        case ':':
                            return new Rectangle(152, 732, 52, 117);
                        case '"':
                            return new Rectangle(285, 732, 52, 117);
                        case '{':
                            return new Rectangle(418, 732, 52, 117);
                        case '}':
                            return new Rectangle(551, 732, 52, 117);
                        case '|':
                            return new Rectangle(684, 732, 52, 117);
                        case '~':
                            return new Rectangle(817, 732, 52, 117);
                        case '!':
                            return new Rectangle(953, 732, 28, 117);
                        case '@':
                            return new Rectangle(1083, 732, 78, 117);
                        case '#':
                            return new Rectangle(1215, 732, 64, 117);
                        case '$':
                            return new Rectangle(1349, 732, 52, 117);
                        case '%':
                            return new Rectangle(1484, 732, 66, 117);
                        case '^':
                            return new Rectangle(1615, 732, 52, 117);
                        case '&':
                            return new Rectangle(1748, 732, 52, 117);
                        case '*':
                            return new Rectangle(19, 854, 52, 117);
                        case '(':
                            return new Rectangle(152, 854, 52, 117);
                        case ')':
                            return new Rectangle(285, 854, 52, 117);
                        case '_':
                            return new Rectangle(418, 854, 52, 117);
                        case '+':
                            return new Rectangle(551, 854, 52, 117);
                    }
                    break;
            }
            // Fallback for characters with no entry and for styles other than Regular: the zero
            // size means they add neither width nor height.
            return new Rectangle(0, 0, 0, 0);
        }

        /// <summary>
        /// Measures with no extra per-character offsets.
        /// </summary>
        public Vector2 MeasureText(string text, Vector2 scale, FontStyle style)
        {
            int[] temp = new int[] { 0 };
            return MeasureText(text, scale, style, temp);
        }
        /// <summary>
        /// Returns the widest line as the width and the line count times the scaled glyph height as
        /// the height. It uses the same truncated per-glyph advances and offsets as DrawText.
        /// Example at scale 1: "ab\nc" gives 104 for the first line and 52 for the second, so the
        /// result is (104, 234).
        /// </summary>
        public Vector2 MeasureText(string text, Vector2 scale, FontStyle style, int[] XOffsets)
        {
            Vector2 returnValue = new Vector2();
            // Any exception, such as from a null text or XOffsets, is swallowed and whatever has
            // accumulated so far is returned; a null text gives (0, 0).
            try
            {
                char[] chars = text.ToCharArray();
                bool needsReturn = false;
                float currentX = 0f;
                int XOffsetIndex = 0;

                foreach (char a in chars)
                {
                    Rectangle getRect = GetRectangle(style, a);

                    if (a == '\n')
                        needsReturn = true;

                    returnValue.X += (int)(getRect.Width * scale.X);

                    if (XOffsets.Length > XOffsetIndex)
                        returnValue.X += XOffsets[XOffsetIndex];

                    // The first glyph with a non-zero height supplies the first line's height; an
                    // empty string, or one of only unknown characters, measures height 0.
                    if (returnValue.Y == 0)
                        returnValue.Y += (int)(getRect.Height * scale.Y);

                    if (needsReturn == true)
                    {
                        // The finished line's width is kept as a running maximum before X restarts
                        // at 0.
                        if (returnValue.X > currentX)
                        {
                            currentX = returnValue.X;
                        }

                        // A trailing newline still adds a full line of height.
                        returnValue.Y += (int)(getRect.Height * scale.Y);
                        returnValue.X = 0;
                        needsReturn = false;
                    }

                    XOffsetIndex++;
                }

                // This covers the last line, which has no newline to fold it into the maximum.
                if (currentX > returnValue.X)
                    returnValue.X = currentX;
            }
            catch (Exception)
            {

            }
            return returnValue;
        }
        #endregion

        #region Private/Protected Methods
        private void AddCharacter(Texture2D texture, Rectangle sourceRect, Vector2 position, Color color, float layerDepth, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects)
        {
            m_textToRender.Add(new TextToRender(texture, sourceRect, position, color, layerDepth, rotation, origin, scale, effects));
        }

        /// <summary>
        /// Moves the queued glyphs into draw records and issues the draws. Clearing m_characters
        /// here lets the next DrawText call start with an empty queue.
        /// </summary>
        private void DrawTextToRender()
        {
            foreach (FontShared.FontCharacter a in Characters)
            {
                AddCharacter(Texture, a.sourceRect, a.position, a.color, a.layerDepth, a.rotation, a.origin, a.scale, a.effects);
            }
            Characters.Clear();

            // Returns when there is nothing to draw.
            if (m_textToRender.Count + m_backgroundImages.Count <= 0)
                return;

            // Without a batch, the draw records stay in m_textToRender and are not cleared.
            if (m_spriteBatch == null)
                return;

            foreach (TextToRender character in m_textToRender)
            {
                // SpriteBatch.Draw only records the sprite until the batch's End, so this method
                // must run while the batch is between Begin and End.
                m_spriteBatch.Draw(character.texture, new Vector2(character.position.X, character.position.Y), character.sourceRect, character.color, character.rotation, character.origin, character.scale, character.effects, character.layerDepth);
            }

            foreach (BackgroundsToRender background in m_backgroundImages)
            {
                // Backgrounds use the whole texture as their source and are submitted after the
                // text; layer depth and the batch's sort mode decide which appears on top.
                m_spriteBatch.Draw(background.texture, background.position, new Rectangle(0, 0, background.texture.Width, background.texture.Height), background.color, background.rotation, Vector2.One, SpriteEffects.None, background.layerDepth);
            }
            m_backgroundImages.Clear();

            // Cleared after drawing so the next call does not draw the same glyphs again.
            m_textToRender.Clear();
        }
        #endregion
    }
}
