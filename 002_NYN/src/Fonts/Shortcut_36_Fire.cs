/*
 * Draws text with a bitmap font: each supported character maps to a fixed source rectangle in one
 * atlas texture, and a string is laid out glyph by glyph from a start position. The DrawText
 * overloads fill missing arguments from the settable defaults and all end in the full overload.
 * That overload builds FontCharacter entries in m_characters, shifts them for center or right
 * alignment, then calls DrawTextToRender. DrawTextToRender turns them into TextToRender entries
 * and sends them straight to the SpriteBatch given at construction. Because drawing happens inside
 * DrawText, every call must be made while that SpriteBatch is between Begin and End.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SharedCode;
using FontShared;

namespace Fonts
{
    public class Shortcut_36_Fire
    {
        /// <summary>
        /// Regular is the only style; GetRectangle returns an empty rectangle for any other value.
        /// </summary>
        public enum FontStyle
        {
            Regular
        }

        /// <summary>
        /// Atlas texture that every glyph's source rectangle indexes into.
        /// </summary>
        Texture2D m_texture;
        /// <summary>
        /// Draw entries built from m_characters, holding the texture plus all SpriteBatch.Draw
        /// arguments; emptied after they are drawn.
        /// </summary>
        List<TextToRender> m_textToRender = new List<TextToRender>();
        /// <summary>
        /// Glyphs laid out by the current DrawText call; alignment adjusts their positions before
        /// they are turned into draw entries.
        /// </summary>
        List<FontCharacter> m_characters = new List<FontCharacter>();
        List<BackgroundsToRender> m_backgroundImages = new List<BackgroundsToRender>();
        /// <summary>
        /// Index in m_characters where the current call's glyphs begin; only entries from here on
        /// are shifted by alignment. The list is emptied at the end of each call, so in the normal
        /// path this is 0.
        /// </summary>
        int m_lastAlignedIndex = 0;
        int lastAlignedIndex;

        List<FontCharacter> Characters { get { return m_characters; } }
        Texture2D Texture { get { return m_texture; } }
        #region defaults
        /// <summary>
        /// Sets default settings for alignment and size etc.
        /// </summary>
        Color m_defaultcolor = Color.White;
        /// <summary>
        /// Defaults passed by the shorter DrawText overloads; the full overload never reads them.
        /// </summary>
        Align m_defaultalign = Align.Left;
        Vector2 m_defaultsize = new Vector2(1, 1);
        float m_defaultrotation = 0;
        float m_defaultdepth = 0;
        SpriteEffects m_defaulteffects = SpriteEffects.None;
        Texture2D m_defaultbackground = null;
        SpriteBatch m_spriteBatch = null;

        /// <summary>
        /// Set-only, so a new default changes only later calls to the shorter overloads.
        /// </summary>
        public Color DefaultColor { set { m_defaultcolor = value; } }
        public Align DefaultAlignment { set { m_defaultalign = value; } }
        public Vector2 DefaultSize { set { m_defaultsize = value; } }
        public float DefaultRotation { set { m_defaultrotation = value; } }
        public float DefaultDepth { set { m_defaultdepth = value; } }
        public SpriteEffects DefaultSpriteEffects { set { m_defaulteffects = value; } }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of Shortcut_36_Fire.
        /// </summary>
        /// <param name="texture">Texture of a font, with valid character rectangle columns</param>
        public Shortcut_36_Fire(Texture2D texture, ref SpriteBatch spriteBatch, Texture2D backgroundImage)
        {
            // Every glyph drawn by this instance comes from this texture.
            m_texture = texture;

            // The field keeps the SpriteBatch object referenced at construction; assigning a new
            // batch to the caller's variable afterwards does not change it.
            m_spriteBatch = spriteBatch;

            // A null argument leaves the default background as null.
            if (backgroundImage != null)
                m_defaultbackground = backgroundImage;
        }
        #endregion

        /// <summary>
        /// Translate a string into a series of character rectangles.
        /// </summary>
        /// <param name="text">a string to be translated</param>
        public void DrawText(string text, Vector2 position, FontStyle style)
        {
            // Each overload fills one more argument from the defaults and calls the next, until
            // the overload that takes XOffsets.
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
            // The one-element array gives the first character an extra offset of 0, so by default
            // no character gets extra spacing.
            DrawText(text, position, style, color, align, size, rotation, depth, effects, new int[] { 0 });
        }

        /// <summary>
        /// Lays out text left to right from position, one glyph per printable character, with '\n'
        /// starting a new row back at position.X. It then applies alignment and draws at once.
        /// Positions are not rotated; rotation is passed to each glyph separately.
        /// </summary>
        public void DrawText(string text, Vector2 position, FontStyle style, Color color, Align align, Vector2 size, float rotation, float depth, SpriteEffects effects, int[] XOffsets)
        {
            char[] _chars = text.ToCharArray();
            Vector2 _position = position;
            bool newRow = false;
            Vector2 _size = size;

            // New glyphs are appended after any entries already in the list, so alignment starts
            // from this index.
            m_lastAlignedIndex = m_characters.Count;
            int Xmax = 0;
            int _offsetCount = 0;
            foreach (char _char in _chars)
            {
                // Looked up for every character, including space and newline: the width gives the
                // horizontal advance and, for a newline, the height gives the row step.
                Rectangle sourceRect = GetRectangle(style, _char);

                if (_char == '\n')
                {
                    // always start at the left
                    // and go down, to a new row
                    // in the text
                    newRow = true;
                }
                else if (_char != ' ')
                {
                    // Spaces and newlines never become glyphs; they only move the pen.
                    m_characters.Add(
                    new FontCharacter(sourceRect, _position, color,
                        new Vector2(1, 1), _size, depth, rotation, effects));
                }
                // position is absolute, so the below draws across the
                // screen with texture.source.width representing the new position

                _position.X += (int)((sourceRect.Width) * size.X);

                // X has just advanced by the glyph width times size.X, truncated to int; for
                // example 63 * 1.5 = 94.5 becomes 94. XOffsets[k] then adds extra spacing after
                // the k-th character of the text, counting spaces and newlines. Characters past
                // the end of the array get no extra spacing.
                if (XOffsets.Length > _offsetCount)
                {
                    _position.X += XOffsets[_offsetCount];
                }

                // Checked before a newline resets X, so Xmax ends as the farthest right edge of
                // any row, trailing spaces included. Alignment uses it as the right edge of the
                // text.
                if (_position.X > Xmax)
                {
                    Xmax = (int)_position.X;
                }

                if (newRow)
                {
                    // The newline rectangle is 58 high, so with size.Y = 0.5 each row steps down
                    // (int)29 = 29 pixels.
                    _position.Y += (int)((sourceRect.Height) * size.Y);
                    _position.X = position.X;
                    newRow = false;
                }

                // Counts every character, so it stays in step with the XOffsets index.
                _offsetCount++;
            }//end foreach


            //the text alignment

            //find the center
			
			int Xmin = 0;
            int Ymin = 0;
            int Ymax = 0;

            // Xmin ends as the X of the left-most stored glyph. Spaces are not stored, so leading
            // spaces do not count toward it.
            for (int i = 0; i < m_characters.Count; i++)
            {
                if (i >= lastAlignedIndex)
                {
                    if (i == lastAlignedIndex)
                    {
                        Xmin = (int)m_characters[i].position.X;
                    }

                    if (m_characters[i].position.X < Xmin)
                    {
                        Xmin = (int)m_characters[i].position.X;
                    }
                }
            }

            for (int i = 0; i < m_characters.Count; i++)
            {
                if (i >= lastAlignedIndex)
                {
                    if (i == lastAlignedIndex)
                    {
                        Ymin = (int)m_characters[i].position.Y;
                    }

                    if (m_characters[i].position.X < Ymin)
                    {
                        Ymin = (int)m_characters[i].position.Y;
                    }

                    if (m_characters[i].position.X > Ymax)
                    {
                        Ymax = (int)m_characters[i].position.Y + (int)((m_characters[i].sourceRect.Height) * m_characters[i].scale.Y);
                    }
                }
            }

            // Left, or any other value, leaves positions as laid out.
            switch (align)
            {
                case Align.Center:
                    // Shifts every glyph left by half the text width. For "ab" at X = 100 with
                    // size 1, the glyphs are at 100 and 163 and Xmax = 226, so the offset is 63.
                    // They move to 37 and 100, and the span 37..163 is centered on 100.
                    int Xoffset = (Xmax - Xmin) / 2;
                    for (int i = 0; i < m_characters.Count; i++)
                    {
                        if (i >= m_lastAlignedIndex)
                            m_characters[i].position -= new Vector2(Xoffset, 0);
                    }
                    break;
                case Align.Right:

                    // Moves the right edge onto position.X. In the "ab" example the offset is 100
                    // - 226 = -126, so the glyphs move to -26 and 37 and end at X = 100.
                    Xoffset = (int)position.X - Xmax;

                    for (int i = 0; i < m_characters.Count; i++)
                    {
                        if (i >= m_lastAlignedIndex)
                            m_characters[i].position += new Vector2(Xoffset, 0);
                    }

                    break;
            }
            // Drawing happens inside every DrawText call, so nothing is held back for a later
            // frame.
            DrawTextToRender();
        }

        /// <summary>
        /// Gets the source rectangle of a character in the font texture
        /// for the given style.
        /// </summary>
        /// <returns></returns>
        Rectangle GetRectangle(FontStyle style, char a)
        {
            switch (style)
            {
                case FontStyle.Regular:
                    {
                        switch (a)
                        {
                            // The space entry is used only for its 31-pixel advance, since spaces
                            // are never drawn.
                            case ' ': return new Rectangle(0, 0, 31, 58);
                            // Zero width means a newline adds no advance; the height of 58 sets
                            // the row step.
                            case '\n': return new Rectangle(0, 0, 0, 58);
                            // Glyph cells are 63 x 58. Columns start at X = 5 and are 68 pixels
                            // apart, and rows are 63 pixels apart.
                            case 'a': return new Rectangle(5, 0, 63, 58);
                            case 'b': return new Rectangle(73, 0, 63, 58);
                            case 'c': return new Rectangle(141, 0, 63, 58);
                            case 'd': return new Rectangle(209, 0, 63, 58);
                            case 'e': return new Rectangle(277, 0, 63, 58);
                            case 'f': return new Rectangle(345, 0, 63, 58);
                            case 'g': return new Rectangle(413, 0, 63, 58);
                            case 'h': return new Rectangle(481, 0, 63, 58);
                            case 'i': return new Rectangle(549, 0, 63, 58);
                            case 'j': return new Rectangle(617, 0, 63, 58);
                            case 'k': return new Rectangle(685, 0, 63, 58);
                            case 'l': return new Rectangle(753, 0, 63, 58);
                            case 'm': return new Rectangle(821, 0, 63, 58);
                            case 'n': return new Rectangle(5, 63, 63, 58);
                            case 'o': return new Rectangle(73, 63, 63, 58);
                            case 'p': return new Rectangle(141, 63, 63, 58);
                            case 'q': return new Rectangle(209, 63, 63, 58);
                            case 'r': return new Rectangle(277, 63, 63, 58);
                            case 's': return new Rectangle(345, 63, 63, 58);
                            case 't': return new Rectangle(413, 63, 63, 58);
                            case 'u': return new Rectangle(481, 63, 63, 58);
                            case 'v': return new Rectangle(549, 63, 63, 58);
                            case 'w': return new Rectangle(617, 63, 63, 58);
                            case 'x': return new Rectangle(685, 63, 63, 58);
                            case 'y': return new Rectangle(753, 63, 63, 58);
                            case 'z': return new Rectangle(821, 63, 63, 58);
                            case 'A': return new Rectangle(5, 126, 63, 58);
                            case 'B': return new Rectangle(73, 126, 63, 58);
                            case 'C': return new Rectangle(141, 126, 63, 58);
                            case 'D': return new Rectangle(209, 126, 63, 58);
                            case 'E': return new Rectangle(277, 126, 63, 58);
                            case 'F': return new Rectangle(345, 126, 63, 58);
                            case 'G': return new Rectangle(413, 126, 63, 58);
                            case 'H': return new Rectangle(481, 126, 63, 58);
                            case 'I': return new Rectangle(549, 126, 63, 58);
                            case 'J': return new Rectangle(617, 126, 63, 58);
                            case 'K': return new Rectangle(685, 126, 63, 58);
                            case 'L': return new Rectangle(753, 126, 63, 58);
                            case 'M': return new Rectangle(821, 126, 63, 58);
                            case 'N': return new Rectangle(5, 189, 63, 58);
                            case 'O': return new Rectangle(73, 189, 63, 58);
                            case 'P': return new Rectangle(141, 189, 63, 58);
                            case 'Q': return new Rectangle(209, 189, 63, 58);
                            case 'R': return new Rectangle(277, 189, 63, 58);
                            case 'S': return new Rectangle(345, 189, 63, 58);
                            case 'T': return new Rectangle(413, 189, 63, 58);
                            case 'U': return new Rectangle(481, 189, 63, 58);
                            case 'V': return new Rectangle(549, 189, 63, 58);
                            case 'W': return new Rectangle(617, 189, 63, 58);
                            case 'X': return new Rectangle(685, 189, 63, 58);
                            case 'Y': return new Rectangle(753, 189, 63, 58);
                            case 'Z': return new Rectangle(821, 189, 63, 58);
                            case '0': return new Rectangle(5, 252, 63, 58);
                            case '1': return new Rectangle(73, 252, 63, 58);
                            case '2': return new Rectangle(141, 252, 63, 58);
                            case '3': return new Rectangle(209, 252, 63, 58);
                            case '4': return new Rectangle(277, 252, 63, 58);
                            case '5': return new Rectangle(345, 252, 63, 58);
                            case '6': return new Rectangle(413, 252, 63, 58);
                            case '7': return new Rectangle(481, 252, 63, 58);
                            case '8': return new Rectangle(549, 252, 63, 58);
                            case '9': return new Rectangle(617, 252, 63, 58);
                            case ',': return new Rectangle(5, 315, 63, 58);
                            case '.': return new Rectangle(73, 315, 63, 58);
                            case '/': return new Rectangle(141, 315, 63, 58);
                            case ';': return new Rectangle(209, 315, 63, 58);
                            case '\'': return new Rectangle(277, 315, 63, 58);
                            case '[': return new Rectangle(345, 315, 63, 58);
                            case ']': return new Rectangle(413, 315, 63, 58);
                            case '\\': return new Rectangle(481, 315, 63, 58);
                            case '`': return new Rectangle(549, 315, 63, 58);
                            case '-': return new Rectangle(617, 315, 63, 58);
                            case '=': return new Rectangle(685, 315, 63, 58);
                            case '<': return new Rectangle(753, 315, 63, 58);
                            case '>': return new Rectangle(821, 315, 63, 58);
                            case '?': return new Rectangle(5, 378, 63, 58);
                            case ':': return new Rectangle(73, 378, 63, 58);
                            case '"': return new Rectangle(141, 378, 63, 58);
                            case '{': return new Rectangle(209, 378, 63, 58);
                            case '}': return new Rectangle(277, 378, 63, 58);
                            case '|': return new Rectangle(345, 378, 63, 58);
                            case '~': return new Rectangle(413, 378, 63, 58);
                            case '!': return new Rectangle(481, 378, 63, 58);
                            case '@': return new Rectangle(549, 378, 63, 58);
                            case '#': return new Rectangle(617, 378, 63, 58);
                            case '$': return new Rectangle(685, 378, 63, 58);
                            case '%': return new Rectangle(753, 378, 63, 58);
                            case '^': return new Rectangle(821, 378, 63, 58);
                            case '&': return new Rectangle(889, 378, 63, 58);
                            case '*': return new Rectangle(5, 441, 63, 58);
                            case '(': return new Rectangle(73, 441, 63, 58);
                            case ')': return new Rectangle(141, 441, 63, 58);
                            case '_': return new Rectangle(209, 441, 63, 58);
                            case '+': return new Rectangle(277, 441, 63, 58);
                        }
                        break;
                    }
            }

            // Unmapped characters and styles end here with an empty rectangle. Such a character
            // still becomes a glyph but advances X by 0.
            return new Rectangle(0, 0, 0, 0);
        }

        /// <summary>
        /// Packs one glyph's SpriteBatch.Draw arguments into a queued TextToRender entry.
        /// </summary>
        void AddCharacter(Texture2D texture, Rectangle sourceRect, Vector2 position, Color color, float layerDepth, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects)
        {
            m_textToRender.Add(
                new TextToRender(texture, sourceRect, position, color, layerDepth, rotation, origin, scale, effects));
        }

        #region Draw Text

        /// <summary>
        /// Turns the laid-out glyphs into draw entries using the font texture, then issues the
        /// SpriteBatch draws and empties the queues.
        /// </summary>
        void DrawTextToRender()
        {
            foreach(FontCharacter _char in Characters)
            {
                AddCharacter(Texture, _char.sourceRect, 
                    _char.position, _char.color, _char.layerDepth, _char.rotation, _char.origin, _char.scale, _char.effects);
            }

            // Emptied here so the next DrawText call starts with no glyphs.
            Characters.Clear();

            // Returns early when there is nothing queued to draw.
            if (m_textToRender.Count + m_backgroundImages.Count <= 0)
                return;

            // With no SpriteBatch nothing is drawn, and the entries stay in m_textToRender.
            if (m_spriteBatch == null)
                return;

            // Each entry becomes one SpriteBatch.Draw call, with its own rotation, origin, scale,
            // effects and layer depth.
            foreach (TextToRender _ttr in m_textToRender)
            {
                m_spriteBatch.Draw(_ttr.texture, 
                    new Vector2(_ttr.position.X, _ttr.position.Y),
                    _ttr.sourceRect, _ttr.color, _ttr.rotation,_ttr.origin, _ttr.scale, _ttr.effects, _ttr.layerDepth);
            }

            // Each background uses its whole texture as the source rectangle.
            foreach (BackgroundsToRender _background in m_backgroundImages)
            {
                m_spriteBatch.Draw(_background.texture, _background.position,
                    new Rectangle(0, 0, _background.texture.Width, _background.texture.Height),
                    _background.color, _background.rotation, Vector2.One, SpriteEffects.None, _background.layerDepth);
            }
            m_backgroundImages.Clear();

            m_textToRender.Clear();
        }

        #endregion
    }//end class
}//end namespace
