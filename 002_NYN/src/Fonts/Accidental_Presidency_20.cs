/*
 * Draws text from a single bitmap font texture through a SpriteBatch. DrawText walks the string
 * and looks up each character's source rectangle in GetRectangle. It lays the glyphs out left to
 * right with line breaks, shifts them for center or right alignment and queues them in
 * m_characters. DrawTextToRender then copies them into m_textToRender, issues the SpriteBatch
 * draws and clears the lists. MeasureText repeats the same layout arithmetic without drawing, and
 * DrawText uses it to build the size it returns. The SpriteBatch must already be between Begin and
 * End whenever DrawText runs.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FontShared;

namespace Fonts
{
    /// <summary>
    /// This is a font class for a font called Accidental_Presidency_20.
    /// </summary>
    public class Accidental_Presidency_20
    {
        /// <summary>
        /// The glyph texture; every queued character is drawn from it.
        /// </summary>
        Texture2D m_texture;

        /// <summary>
        /// The Default* properties are write-only. Their values fill in the arguments that the
        /// shorter DrawText overloads leave out.
        /// </summary>
        public Color DefaultColor
        {
            set { m_defaultcolor = value; }
        }
        public FontShared.Align DefaultAlignment
        {
            set { m_defaultalign = value; }
        }
        public Vector2 DefaultSize
        {
            set { m_defaultsize = value; }
        }
        public float DefaultRotation
        {
            set { m_defaultrotation = value; }
        }
        public float DefaultDepth
        {
            set { m_defaultdepth = value; }
        }
        public SpriteEffects DefaultSpriteEffects
        {
            set { m_defaulteffects = value; }
        }
        /// <summary>
        /// Draw queue filled from m_characters; it is emptied after each draw pass that reaches the
        /// SpriteBatch.
        /// </summary>
        List<TextToRender> m_textToRender = new List<TextToRender>();
        /// <summary>
        /// Glyphs laid out by the current DrawText call; DrawTextToRender empties it at the end of
        /// every call.
        /// </summary>
        List<FontCharacter> m_characters = new List<FontCharacter>();
        /// <summary>
        /// Background draws, issued after the text and cleared together with it.
        /// </summary>
        List<BackgroundsToRender> m_backgroundImages = new List<BackgroundsToRender>();
        /// <summary>
        /// Index in m_characters where this call's glyphs begin; the alignment shifts only apply to
        /// glyphs from here on.
        /// </summary>
        int m_lastAlignedIndex = 0;
        Color m_defaultcolor = Color.White;
        FontShared.Align m_defaultalign = FontShared.Align.Left;
        Vector2 m_defaultsize = new Vector2(1f, 1f);
        float m_defaultrotation = 0f;
        float m_defaultdepth = 0f;
        SpriteEffects m_defaulteffects = SpriteEffects.None;
        Texture2D m_defaultbackground;
        SpriteBatch m_spriteBatch;
        int lastAlignedIndex;

        List<FontCharacter> Characters
        {
            get { return m_characters; }
        }

        Texture2D Texture
        {
            get { return m_texture; }
        }

        /// <summary>
        /// The SpriteBatch arrives by ref, but only its current reference is stored, so later
        /// reassigning the caller's variable doesn't reach this font. A null backgroundImage leaves
        /// m_defaultbackground null.
        /// </summary>
        public Accidental_Presidency_20(Texture2D texture, ref SpriteBatch spriteBatch, Texture2D backgroundImage)
        {
            m_texture = texture;
            m_spriteBatch = spriteBatch;
            if (null != backgroundImage)
            {
                m_defaultbackground = backgroundImage;
            }
        }

        /// <summary>
        /// GetRectangle has glyph rectangles for Regular only.
        /// </summary>
        public enum FontStyle
        {
            Regular,
        };
        /// <summary>
        /// Each overload fills one more argument from the defaults and forwards to the next. The
        /// chain ends in the full DrawText with maxWidth 0, which means no width limit.
        /// </summary>
        public Rectangle DrawText(String text, Vector2 position, FontStyle style)
        {
            return DrawText(text, position, style, m_defaultcolor);
        }
        public Rectangle DrawText(String text, Vector2 position, FontStyle style, Color color)
        {
            return DrawText(text, position, style, color, m_defaultalign);
        }
        public Rectangle DrawText(String text, Vector2 position, FontStyle style, Color color, FontShared.Align align)
        {
            return DrawText(text, position, style, color, align, m_defaultsize);
        }
        public Rectangle DrawText(String text, Vector2 position, FontStyle style, Color color, FontShared.Align align, Vector2 size)
        {
            return DrawText(text, position, style, color, align, size, m_defaultrotation);
        }
        public Rectangle DrawText(String text, Vector2 position, FontStyle style, Color color, FontShared.Align align, Vector2 size, float rotation)
        {
            return DrawText(text, position, style, color, align, size, rotation, m_defaultdepth);
        }
        public Rectangle DrawText(String text, Vector2 position, FontStyle style, Color color, FontShared.Align align, Vector2 size, float rotation, float depth)
        {
            return DrawText(text, position, style, color, align, size, rotation, depth, m_defaulteffects);
        }
        public Rectangle DrawText(String text, Vector2 position, FontStyle style, Color color, FontShared.Align align, Vector2 size, float rotation, float depth, SpriteEffects effects)
        {
            // An empty XOffsets array gives no letter an extra shift.
            return DrawText(text, position, style, color, align, size, rotation, depth, effects, new int[] { });
        }
        public Rectangle DrawText(String text, Vector2 position, FontStyle style, Color color, FontShared.Align align, Vector2 size, float rotation, float depth, SpriteEffects effects, int[] XOffsets)
        {
            return DrawText(text, position, style, color, align, size, rotation, depth, effects, XOffsets, 0);
        }
        /// <summary>
        /// Short form with explicit color, alignment and scale. Only limits[0] is read, as
        /// maxWidth, so a non-null limits needs at least one element; null means no limit.
        /// </summary>
        public Rectangle DrawText(String text, Vector2 position, Color color, FontShared.Align align, Vector2 scale, int[] limits = null)
        {
            return DrawText(text, position, FontStyle.Regular, color, align, scale, m_defaultrotation, m_defaultdepth, m_defaulteffects, new int[] { }, limits == null ? 0 : limits[0]);
        }
        /// <summary>
        /// Lays out, aligns and draws text in one call and returns its bounds. Non-space characters
        /// become FontCharacter entries at the pen position; spaces and newlines only move the pen.
        /// Every advance is truncated to int: a 13 px glyph at size.X 1.5 advances 19, not 19.5.
        /// </summary>
        public Rectangle DrawText(String text, Vector2 position, FontStyle style, Color color, FontShared.Align align, Vector2 size, float rotation, float depth, SpriteEffects effects, int[] XOffsets, int maxWidth)
        {
            // With fonts bypassed, nothing is queued or drawn and the returned bounds are empty.
            if (FontCharacter.mBypassFonts == true)
                return new Rectangle();
            char[] word = text.ToCharArray();
            Vector2 tempPos = position;
            bool newline = false;
            // origin holds size and goes into FontCharacter's scale parameter below, while
            // Vector2.One goes into its origin parameter.
            Vector2 origin = size;
            // Remember where this call's glyphs start so that alignment touches only them.
            m_lastAlignedIndex = m_characters.Count;

            // largestX is the rightmost pen X reached, in absolute screen units; alignment is
            // measured from it.
            int largestX = 0;
            int letterCount = 0;

            // lineWidth sums the scaled glyph widths on the current line only (XOffsets are not
            // counted) and is compared with maxWidth.
            int lineWidth = 0;

            foreach (char i in word)
            {
                // now that we know the character, we can get the info for rendering it from the style
                Rectangle sourceRect = GetRectangle(style, i);
                // see if we have extended too long for our boundary
                lineWidth += (int)(sourceRect.Width * size.X);

                // The width is added before the check, so the glyph that crosses maxWidth is not
                // drawn, and break ends the whole string, not just the line. Example: maxWidth 20,
                // size 1, "ab": 'a' brings lineWidth to 13, then 'b' brings it to 26 > 20, so only
                // 'a' is drawn.
                if (maxWidth > 0 && lineWidth > maxWidth)
                {
                    break;
                }
                // but hold on, its not a letter, let's check to see if its a space
                if (i.Equals('\n'))
                {
                    // The newline still takes its own advance first (its rectangle is 0 wide); the
                    // flag moves the pen down further below.
                    newline = true;
                }
                else if (!i.Equals(' '))
                {
                    // unknown character, but we still know its not a space
                    m_characters.Add(new FontCharacter(sourceRect, tempPos, color, Vector2.One, origin, depth, rotation, effects));
                }
                // Spaces and unmapped characters advance by their rectangle width too: 5 px for a
                // space, 0 for anything GetRectangle doesn't list.
                tempPos.X += (int)(sourceRect.Width * size.X);
                // XOffsets[n] adds a pixel shift after letter n, and letters past the array's end
                // get none. Spaces and newlines use up an index as well.
                if (XOffsets.Length > letterCount)
                    tempPos.X += XOffsets[letterCount];

                if (tempPos.X > largestX)
                    largestX = (int)(tempPos.X);

                if (newline)
                {
                    // The line step is the newline's own rectangle height, 25 scaled by size.Y,
                    // and the pen returns to the starting X.
                    tempPos.Y += (int)(sourceRect.Height * size.Y);
                    tempPos.X = position.X;
                    lineWidth = 0;
                    newline = false;
                }
                letterCount++;
            }


            // Initialize our vars to sane values.
            int begin = 0;
            int top = 0;
            int bottom = 0;

            // Set the first of our vars.
            letterCount = 0;
            // Finds begin, the smallest glyph X before alignment. m_characters is empty at the
            // start of every call and lastAlignedIndex stays 0, so these loops cover exactly the
            // glyphs this call queued.
            foreach (FontCharacter c in m_characters)
            {
                if (letterCount >= lastAlignedIndex)
                {
                    if (letterCount == lastAlignedIndex)
                    {
                        begin = (int)c.position.X;
                    }
                    if (c.position.X < begin)
                    {
                        begin = (int)c.position.X;
                    }
                }
                letterCount++;
            }
            // Set the rest of our vars.
            letterCount = 0;
            // top is the smallest glyph Y and becomes the Y of the returned rectangle.
            foreach (FontCharacter c in m_characters)
            {
                if (letterCount >= lastAlignedIndex)
                {
                    if (letterCount == lastAlignedIndex)
                    {
                        top = (int)c.position.Y;
                    }
                    if (c.position.Y < top)
                    {
                        top = (int)c.position.Y;
                    }
                    if (c.position.Y > bottom)
                    {
                        bottom = (int)c.position.Y + (int)(c.sourceRect.Height * c.scale.Y);
                    }
                }
                letterCount++;
            }

            int dimensionDiff = 0;
            // Left alignment leaves dimensionDiff at 0; Center and Right shift this call's glyphs
            // left by it.
            switch (align)
            {
                case Align.Center:
                    // Center example: position.X 100, "ab" at size 1. The glyphs sit at 100 and
                    // 113, largestX is 126 and begin is 100, so dimensionDiff is 13. The glyphs
                    // move to 87 and 100, which centres the 26 px run on 100.
                    dimensionDiff = (largestX - begin) / 2;
                    letterCount = 0;
                    foreach (FontCharacter c in m_characters)
                    {
                        if (letterCount >= m_lastAlignedIndex)
                            c.position.X -= dimensionDiff;
                        letterCount++;
                    }
                    break;
                case Align.Right:
                    // Right example with the same text: dimensionDiff is 126 - 100 = 26, so the
                    // glyphs move to 74 and 87 and the run ends at position.X.
                    dimensionDiff = largestX - (int)position.X;
                    letterCount = 0;
                    foreach (FontCharacter c in m_characters)
                    {
                        if (letterCount >= m_lastAlignedIndex)
                            c.position.X -= dimensionDiff;
                        letterCount++;
                    }
                    break;
            }
            // The glyphs go to the SpriteBatch within this call rather than at a later flush.
            DrawTextToRender();

            // The size is measured over the whole string, including any characters cut off by
            // maxWidth. The X is begin shifted by the alignment, which is the left edge where the
            // glyphs ended up.
            Vector2 endPoint = MeasureText(text, size, style, XOffsets);
            return new Rectangle(begin - dimensionDiff, top, (int)endPoint.X, (int)endPoint.Y);
        }

        /// <summary>
        /// Maps a character to its rectangle in the glyph texture. A space has width but is never
        /// queued, and a newline has zero width and supplies the line height. Any character not
        /// listed gets an empty rectangle: DrawText still queues it, but it draws nothing and moves
        /// the pen by 0.
        /// </summary>
        private Rectangle GetRectangle(FontStyle style, char a)
        {
            switch (style)
            {
                case FontStyle.Regular:
                    switch (a)
                    {
                        // Only the width matters here, because DrawText never queues a space.
                        case ' ': return new Rectangle(0, 0, 5, 30);
                        // Zero width, so a newline adds nothing to the line; its height is the
                        // line step that DrawText and MeasureText use.
                        case '\n': return new Rectangle(0, 0, 0, 25);

                        // Row 1 	
                        case 'a': return new Rectangle(9, 2, 13, 30);

                        case 'b': return new Rectangle(43, 2, 13, 30);

                        case 'c': return new Rectangle(78, 2, 13, 30);

                        case 'd': return new Rectangle(113, 2, 13, 30);

                        case 'e': return new Rectangle(148, 2, 13, 30);

                        case 'f': return new Rectangle(183, 2, 11, 30);

                        case 'g': return new Rectangle(218, 2, 13, 30);

                        case 'h': return new Rectangle(253, 2, 13, 30);

                        case 'i': return new Rectangle(288, 2, 7, 30);

                        case 'j': return new Rectangle(322, 2, 11, 30);

                        case 'k': return new Rectangle(358, 2, 13, 30);

                        case 'l': return new Rectangle(393, 2, 7, 30);

                        case 'm': return new Rectangle(428, 2, 19, 30);

                        // Row 2 
                        case 'n': return new Rectangle(8, 37, 13, 30);

                        case 'o': return new Rectangle(43, 37, 13, 30);

                        case 'p': return new Rectangle(78, 37, 13, 30);

                        case 'q': return new Rectangle(113, 37, 13, 30);

                        case 'r': return new Rectangle(148, 37, 11, 30);

                        case 's': return new Rectangle(183, 37, 13, 30);

                        case 't': return new Rectangle(219, 37, 9, 30);

                        case 'u': return new Rectangle(253, 37, 13, 30);

                        case 'v': return new Rectangle(288, 37, 13, 30);

                        case 'w': return new Rectangle(324, 37, 17, 30);

                        case 'x': return new Rectangle(358, 37, 13, 30);

                        case 'y': return new Rectangle(394, 37, 11, 30);

                        case 'z': return new Rectangle(428, 37, 13, 30);

                        // Row 3
                        case 'A': return new Rectangle(8, 72, 13, 30);

                        case 'B': return new Rectangle(43, 72, 13, 30);

                        case 'C': return new Rectangle(78, 72, 13, 30);

                        case 'D': return new Rectangle(113, 72, 13, 30);

                        case 'E': return new Rectangle(148, 72, 13, 30);

                        case 'F': return new Rectangle(183, 72, 13, 30);

                        case 'G': return new Rectangle(218, 72, 13, 30);

                        case 'H': return new Rectangle(253, 72, 13, 30);

                        case 'I': return new Rectangle(287, 72, 9, 30);

                        case 'J': return new Rectangle(323, 72, 13, 30);

                        case 'K': return new Rectangle(358, 72, 13, 30);

                        case 'L': return new Rectangle(392, 72, 13, 30);

                        case 'M': return new Rectangle(427, 72, 17, 30);

                        // Row 4
                        case 'N': return new Rectangle(8, 107, 13, 30);

                        case 'O': return new Rectangle(43, 107, 13, 30);

                        case 'P': return new Rectangle(78, 107, 13, 30);

                        case 'Q': return new Rectangle(113, 107, 13, 30);

                        case 'R': return new Rectangle(148, 107, 13, 30);

                        case 'S': return new Rectangle(183, 107, 13, 30);

                        case 'T': return new Rectangle(218, 107, 13, 30);

                        case 'U': return new Rectangle(253, 107, 13, 30);

                        case 'V': return new Rectangle(288, 107, 13, 30);

                        case 'W': return new Rectangle(324, 107, 17, 30);

                        case 'X': return new Rectangle(358, 107, 13, 30);

                        case 'Y': return new Rectangle(393, 107, 13, 30);

                        case 'Z': return new Rectangle(428, 107, 13, 30);

                        // Row 5
                        case '0':
                            return new Rectangle(8, 142, 13, 30);

                        case '1':
                            return new Rectangle(43, 142, 13, 30);

                        case '2':
                            return new Rectangle(78, 142, 13, 30);

                        case '3':
                            return new Rectangle(113, 142, 13, 30);

                        case '4':
                            return new Rectangle(148, 142, 13, 30);

                        case '5':
                            return new Rectangle(183, 142, 13, 30);

                        case '6':
                            return new Rectangle(218, 142, 13, 30);

                        case '7':
                            return new Rectangle(253, 142, 13, 30);

                        case '8':
                            return new Rectangle(288, 142, 13, 30);

                        case '9':
                            return new Rectangle(323, 142, 13, 30);
                        // Row 6
                        case ',':
                            return new Rectangle(8, 177, 8, 30);

                        case '.':
                            return new Rectangle(43, 177, 8, 30);

                        case '/':
                            return new Rectangle(78, 177, 13, 30);

                        case ';':
                            return new Rectangle(113, 177, 13, 30);

                        case '\'':
                            return new Rectangle(148, 177, 8, 30);

                        case '[':
                            return new Rectangle(183, 177, 13, 30);

                        case ']':
                            return new Rectangle(218, 177, 13, 30);

                        case '\\':
                            return new Rectangle(253, 177, 13, 30);

                        case '`':
                            return new Rectangle(288, 177, 8, 30);

                        case '-':
                            return new Rectangle(323, 177, 8, 30);

                        case '=':
                            return new Rectangle(358, 177, 13, 30);

                        case '<':
                            return new Rectangle(393, 177, 13, 30);

                        case '>':
                            return new Rectangle(428, 177, 13, 30);

                        // Row 7
                        case '?':
                            return new Rectangle(8, 212, 13, 30);

                        case ':':
                            return new Rectangle(43, 212, 8, 30);

                        case '"':
                            return new Rectangle(78, 212, 13, 30);

                        case '{':
                            return new Rectangle(113, 212, 13, 30);

                        case '}':
                            return new Rectangle(148, 212, 13, 30);

                        case '|':
                            return new Rectangle(183, 212, 13, 30);

                        case '~':
                            return new Rectangle(220, 212, 15, 30);

                        case '!':
                            return new Rectangle(253, 212, 13, 30);

                        case '@':
                            return new Rectangle(288, 212, 13, 30);

                        case '#':
                            return new Rectangle(323, 212, 21, 30);

                        case '$':
                            return new Rectangle(358, 212, 13, 30);

                        case '%':
                            return new Rectangle(392, 212, 19, 30);

                        case '^':
                            return new Rectangle(428, 212, 13, 30);

                        case '&':
                            return new Rectangle(463, 212, 13, 30);

                        // Row 8
                        case '*':
                            return new Rectangle(8, 247, 13, 30);

                        case '(':
                            return new Rectangle(45, 247, 8, 30);

                        case ')':
                            return new Rectangle(78, 247, 8, 30);

                        case '_':
                            return new Rectangle(113, 247, 13, 30);

                        case '+':
                            return new Rectangle(148, 247, 13, 30);
                    }
                    break;
            }
            return new Rectangle(0, 0, 0, 0);
        }

        /// <summary>
        /// Measures with no per-letter offsets.
        /// </summary>
        public Vector2 MeasureText(String text, Vector2 scale, FontStyle style)
        {
            return MeasureText(text, scale, style, new int[] { });
        }

        /// <summary>
        /// Returns the scaled width of the widest line and the total height, with the same
        /// truncated advances as DrawText. Example, "ab\ncd" at scale 1: after "ab", X is 26 and Y
        /// is 30, the first glyph's height. The newline records 26 as the widest, adds 25 to Y and
        /// resets X. "cd" brings X back to 26, giving (26, 55).
        /// </summary>
        public Vector2 MeasureText(String text, Vector2 scale, FontStyle style, int[] XOffsets)
        {
            Vector2 endPoint = new Vector2();
            // Any exception is swallowed and the partly built result is returned; a null text
            // throws at ToCharArray and so yields (0, 0), as does empty text.
            try
            {
                Rectangle sourceRect;
                char[] word = text.ToCharArray();
                bool newline = false;
                float largestX = 0;
                int letterCount = 0;
                foreach (char i in word)
                {
                    sourceRect = GetRectangle(style, i);
                    if (i.Equals('\n'))
                    {
                        newline = true;
                    }
                    endPoint.X += (int)(sourceRect.Width * scale.X);
                    if (XOffsets.Length > letterCount)
                        endPoint.X += XOffsets[letterCount];
                    // Height starts from the first character's own height, so text that opens with
                    // a newline starts at 25 rather than 30 before the line step.
                    if (endPoint.Y == 0)
                    {
                        endPoint.Y += (int)(sourceRect.Height * scale.Y);
                    }
                    if (newline)
                    {
                        if (endPoint.X > largestX)
                            largestX = endPoint.X;

                        endPoint.Y += (int)(sourceRect.Height * scale.Y);
                        endPoint.X = 0;
                        newline = false;
                    }
                    letterCount++;
                }
                // The last line is never compared inside the loop, so it is compared here.
                if (largestX > endPoint.X)
                    endPoint.X = largestX;
            }
            catch (Exception)
            {
            }
            return endPoint;
        }

        /// <summary>
        /// Queues one draw with the given texture; DrawTextToRender always passes the font texture.
        /// </summary>
        private void AddCharacter(Texture2D texture, Rectangle sourceRect, Vector2 position, Color color, float layerDepth, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects)
        {
            m_textToRender.Add(new TextToRender(texture, sourceRect, position, color, layerDepth, rotation, origin, scale, effects));
        }

        /// <summary>
        /// Moves every laid-out glyph into the draw queue with the font texture and empties
        /// m_characters. Then, if anything is queued and a SpriteBatch exists, it draws all text
        /// first, then the backgrounds, and clears both queues.
        /// </summary>
        private void DrawTextToRender()
        {
            foreach (FontCharacter fc in Characters)
            {
                AddCharacter(Texture, fc.sourceRect, fc.position, fc.color, fc.layerDepth, fc.rotation, fc.origin, fc.scale, fc.effects);
            }

            // This clear runs even without a SpriteBatch, so the next DrawText call starts from an
            // empty list.
            Characters.Clear();
            if (m_textToRender.Count + m_backgroundImages.Count > 0)
            {
                // Without a SpriteBatch the method returns with m_textToRender still holding its
                // entries, and later calls append to them.
                if (null == m_spriteBatch)
                    return;
                foreach (TextToRender ttr in m_textToRender)
                {
                    // This overload takes a Vector2 position and Vector2 scale; the batch must be
                    // between Begin and End.
                    m_spriteBatch.Draw(ttr.texture, new Vector2(ttr.position.X, ttr.position.Y), ttr.sourceRect, ttr.color, ttr.rotation, ttr.origin, ttr.scale, ttr.effects, ttr.layerDepth);
                }
                foreach (BackgroundsToRender btr in m_backgroundImages)
                {
                    // The whole texture is the source and btr.position is the destination
                    // rectangle, so the image is stretched to fit it; the origin is Vector2.One.
                    m_spriteBatch.Draw(btr.texture, btr.position, new Rectangle(0, 0, btr.texture.Width, btr.texture.Height), btr.color, btr.rotation, Vector2.One, SpriteEffects.None, btr.layerDepth);
                }
                m_backgroundImages.Clear();
                m_textToRender.Clear();
            }
        }
    }
}
