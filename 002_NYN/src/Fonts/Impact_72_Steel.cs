/*
 * Lays out strings and draws them at once from one bitmap font texture, with each character's
 * source rectangle hard-coded. Each shorter DrawText overload fills one omitted argument from the
 * write-only Default settings and forwards to the next, ending at the full overload. That overload
 * turns the string into positioned FontCharacter entries in m_characters. It advances a pen by
 * scaled glyph widths and steps down a line on each newline, then shifts this call's entries for
 * Center or Right alignment. DrawTextToRender then turns the entries into TextToRender items and
 * issues SpriteBatch.Draw calls, so DrawText must be called between the caller's SpriteBatch Begin
 * and End. MeasureText walks the same glyph widths without drawing and reports a string's size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FontShared;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Fonts
{
    public class Impact_72_Steel
    {
		//////////////////////////////////////////
		// Styles
		//////////////////////////////////////////
        public enum FontStyle
        {
            /// <summary>
            /// The only style, and the only one GetRectangle has glyph rectangles for; any other
            /// value gets an empty rectangle.
            /// </summary>
            Regular,
        }

		/// <summary>
		/// Draw arguments built from m_characters in DrawTextToRender; emptied after they are
		/// drawn.
		/// </summary>
		private List<TextToRender> m_textToRender = new List<TextToRender>();
        /// <summary>
        /// Glyph placements for the current DrawText call; the alignment step moves them, then
        /// DrawTextToRender copies them out and clears the list.
        /// </summary>
        private List<FontCharacter> m_characters = new List<FontCharacter>();
        private Texture2D m_texture;
        /// <summary>
        /// Drawn with their full texture after the text in DrawTextToRender, then cleared.
        /// </summary>
        private List<BackgroundsToRender> m_backgroundImages = new List<BackgroundsToRender>();
		//Alignment, Size, Rotation, Depth and Backgrounds are set at first then overridden at a lower level
        int m_lastAlignedIndex;
        /// <summary>
        /// Colour and size default to white and unit scale. Alignment, rotation, depth and effects
        /// start at their zero values: Left, 0, 0 and SpriteEffects.None.
        /// </summary>
        private Color m_defaultcolor = Color.White;
        FontShared.Align m_defaultalign;
        private Vector2 m_defaultsize = new Vector2(1, 1);
        float m_defaultrotation;
        float m_defaultdepth;
        SpriteEffects m_defaulteffects;
        /// <summary>
        /// Assigned only by the constructor, and only when a non-null image is passed.
        /// </summary>
        private Texture2D m_defaultbackground; //use null if dont want to show a background
        /// <summary>
        /// Target of every Draw call. It is set once in the constructor, and while it is null
        /// DrawTextToRender draws nothing.
        /// </summary>
        SpriteBatch m_spriteBatch;
        int lastAlignedIndex;

		private List<FontCharacter> Characters { get { return m_characters; } }
		private Texture2D Texture { get { return m_texture; } }
		/// <summary>
		/// These setters are write-only, so values cannot be read back. They affect only later
		/// calls to the shorter DrawText overloads, not text already drawn.
		/// </summary>
		public Color DefaultColor { set { m_defaultcolor = value; } }
		
		public Align DefaultAlignment { set { m_defaultalign = value; } }
		
		public Vector2 DefaultSize { set { m_defaultsize = value; } }
		public float DefaultRotation { set { m_defaultrotation = value; } }
		public float DefaultDepth { set { m_defaultdepth = value; } }
		public SpriteEffects DefaultSpriteEffects { set { m_defaulteffects = value; } }
		
		
		
        /// <summary>
        /// texture is the glyph atlas that every GetRectangle rectangle indexes into. The batch is
        /// passed by ref, but only the reference it holds now is stored, so reassigning the
        /// caller's variable later does not change which batch this instance uses.
        /// </summary>
        public Impact_72_Steel(Texture2D texture, ref SpriteBatch spriteBatch, Texture2D backgroundImage)
        {
            m_texture = texture;
            m_spriteBatch = spriteBatch;
            if (backgroundImage != null) { m_defaultbackground = backgroundImage; }
        }

        /// <summary>
        /// Overload chain: each step fills the next missing argument from its default field and
        /// forwards. DrawText(text, position, style) therefore reaches the full overload with every
        /// default and useBackground false.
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
        /// text must be non-null because ToCharArray is called on it, and drawing happens before
        /// this method returns.
        /// </summary>
        public void DrawText(string text, Vector2 position, FontStyle style, Color color, Align align, Vector2 size, float rotation, float depth, SpriteEffects effects, bool useBackground)
        {
            // Static switch on FontCharacter; while it is set, nothing is queued or drawn and
            // m_characters is left as it was.
            if (FontCharacter.mBypassFonts)
            {
               
                return;
            } // Used to bypass font rendering

            char[] split = text.ToCharArray();
            // Pen for the next glyph: X moves by each scaled width, and Y moves by one scaled line
            // height per newline.
            Vector2 buildingPosition = position;
            bool newLine = false;
            Vector2 building_size = size;
            // Recorded before anything is added, so the alignment shifts move only this call's
            // glyphs and leave earlier entries untouched.
            m_lastAlignedIndex = m_characters.Count;
            // Rightmost pen X reached on any line, truncated to int, and used as the text's right
            // edge for Center and Right. Because it starts at 0, it never goes below 0.
            int maxX = 0;

            foreach (char c in split)
            {
                // Looked up for every character, including space and newline. Characters without a
                // case get an empty rectangle and so add no width.
                Rectangle rect = GetRectangle(style, c);
                // The newline is applied only after the X advance below; its rectangle is 0 wide,
                // so that advance adds nothing.
                if (c == '\n') { newLine = true; }
				else if (c != ' ')
				{
                    // Spaces and newlines get no glyph entry but still take part in the advance.
                    // Characters with no glyph case do get an entry, with an empty source
                    // rectangle.
                    m_characters.Add(new FontCharacter(rect, buildingPosition, color, Vector2.One, building_size, depth, rotation, effects));
                }
                // The advance is truncated per glyph. At size.X 1.5 an 'a' (52 wide) moves the pen
                // 78; at size.X 0.5 a space (15 wide) moves it 7.
                buildingPosition.X += (int)(rect.Width * size.X);
                if (buildingPosition.X > maxX)
                {
                    maxX = (int)buildingPosition.X;
                }
                if (newLine)
                {
                    // Uses the newline's own rectangle height of 117 times size.Y, so at size 1
                    // the next line starts 117 lower, back at the starting X.
                    buildingPosition.Y += (int)(rect.Height * size.Y);
					buildingPosition.X = position.X;
                    newLine = false;
                }
            }

            int minX = 0;
            int minY = 0;
            int maxY = 0;
            int i = 0;
            // minX becomes the smallest glyph X among entries from index lastAlignedIndex onward;
            // Center uses it as the text's left edge.
            foreach (FontCharacter d in m_characters)
            {
                if (i >= lastAlignedIndex)
                {
                    if (i == lastAlignedIndex) { minX = (int)d.position.X; }

                    if (d.position.X < minX) { minX = (int)d.position.X; }
                }
                i++;
            }

            i = 0;
            foreach (FontCharacter d in m_characters)
            {
                if (i >= lastAlignedIndex)
                {
                    if (i == lastAlignedIndex) { minY = (int)d.position.Y; }
                    if (d.position.X < minY) { minY = (int)d.position.Y; }
                    if (d.position.X > maxY) { maxY = (int)d.position.Y + (int)(d.sourceRect.Height * d.scale.Y); }
                }
                i++;
            }


            // Left has no case, so left-aligned glyphs stay where they were laid out, with
            // position as their left edge.
            switch (align)
            {
                case Align.Center:
                    // Shifts every glyph left by half the text width. For "ab" at X 100 and size
                    // 1, maxX is 204 after two 52-wide glyphs and minX is 100, so spaceX is 52.
                    // The glyphs move to 48 and 100, centring the text on X 100. All lines move by
                    // the same amount, and integer division drops an odd pixel.
                    int spaceX = (maxX - minX) / 2;
                    i = 0;
                    foreach (FontCharacter d in m_characters)
                    {
                        if (i >= m_lastAlignedIndex)
                        {
                            d.position.X -= spaceX;
                        }
                        i++;
                    }
                    break;

                case Align.Right:
                    // Moves glyphs so the rightmost pen position lands on position.X. For the same
                    // "ab", spaceX is 100 - 204 = -104, which puts the glyphs at -4 and 48 so the
                    // text ends at X 100. Every line gets the same shift, so only the widest line
                    // ends exactly there.
                    spaceX = (int)position.X - maxX;
                    i = 0;
                    foreach (FontCharacter d in m_characters)
                    {
                        if (i >= m_lastAlignedIndex)
                        {
                            d.position.X += spaceX;
                        }
                        i++;
                    }
                    break;
            }
            Vector2 backgroundImageSize = new Vector2(8 * size.X, 8 * size.Y);
           
            // Draws immediately rather than at a later flush, so each DrawText call issues its own
            // Draw calls in call order.
            DrawTextToRender();
        }

        /// <summary>
        /// Returns the glyph's source rectangle in the font texture. Every glyph is 117 pixels tall
        /// and rows start 122 apart; the widths vary, which gives the font its proportional
        /// spacing.
        /// </summary>
        private Rectangle GetRectangle(FontStyle style, char a)
        {
            switch (style)
            {
                case FontStyle.Regular:
                    switch (a)
                    {
                        case ' ':
                            // Space has a width so it advances the pen even though DrawText never
                            // queues it.
                            return new Rectangle(0, 0, 15, 117);
                        case '\n':
                            // Zero width keeps a newline from moving the pen or adding to a
                            // MeasureText width; its height supplies the line step.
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
                        case '\"':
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
                        default:
                            // Characters with no glyph fall back to an empty rectangle, with no
                            // advance and no height.
                            return new Rectangle(0, 0, 0, 0);
                    }
            }

            // Reached only for style values the outer switch has no case for.
            return new Rectangle(0, 0, 0, 0);

        }

        public Vector2 MeasureText(string text, Vector2 scale, FontStyle style)
        {
            // A one-element offset array holding 0, so no extra spacing is added.
            return MeasureText(text, scale, style, new int[] { 0 });
        }


        /// <summary>
        /// Computes the pixel size a string would occupy at scale without queuing or drawing
        /// anything. Width is the widest line, and height is one line plus one more per newline.
        /// XOffsets[i] is added after character i, and indices past the array's end add nothing. At
        /// scale 1, "ab\nc" gives width 104 and height 234.
        /// </summary>
        public Vector2 MeasureText(string text, Vector2 scale, FontStyle style, int[] XOffsets)
        {
            Vector2 size = new Vector2();
            // Any exception, such as from a null text or XOffsets, is caught and the size reached
            // so far is returned, so a null text measures as (0,0).
            try
            {
                char[] split = text.ToCharArray();
                bool newLine = false;
                float maxX = 0;
                int index = 0;
                Rectangle rect = new Rectangle();
                foreach (char c in split)
                {
                    rect = GetRectangle(style, c);
                    if (c == '\n') { newLine = true; }
                    // Truncated per character the same way as DrawText, so measured and drawn
                    // widths match at the same scale.
                    size.X += (int)(rect.Width * scale.X);


                    if (XOffsets.Length > index)
                    {
                        size.X += XOffsets[index];
                    }

                    // Y is set from the first character that has a height, giving one line. An
                    // empty string stays (0,0), and a trailing newline adds a further line.
                    if (size.Y == 0) { size.Y += (int)(rect.Height * scale.Y); }
                    if (newLine)
                    {
                        // The finished line's width, including any offset at the newline's index,
                        // is compared before X resets to 0.
                        if (size.X > maxX) { maxX = size.X; }
                        size.Y += (int)(rect.Height * scale.Y);
                        size.X = 0;
                        newLine = false;
                    }
                    index++;
                }
                // Covers the last line, which has no newline to trigger the comparison above.
                if (maxX > size.X) { size.X = maxX; }
            }
            catch(Exception)
            {

            }
            return size;
        }

        /// <summary>
        /// Wraps one glyph's draw arguments in a TextToRender entry; its parameters follow
        /// TextToRender's order, not SpriteBatch.Draw's.
        /// </summary>
        private void AddCharacter(Texture2D texture, Rectangle sourceRect, Vector2 position, Color color, float layerDepth, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects)
        {
            m_textToRender.Add(new TextToRender(texture, sourceRect, position, color, layerDepth, rotation, origin, scale, effects));
        }
        
        /// <summary>
        /// Converts the laid-out glyphs into draw items and sends them, then the background items,
        /// to the stored SpriteBatch.
        /// </summary>
        private void DrawTextToRender()
        {
            
            // Every glyph uses the single font texture; only sourceRect selects the character.
            foreach (FontCharacter d in Characters)
            {
                AddCharacter(Texture, d.sourceRect, d.position, d.color, d.layerDepth, d.rotation, d.origin, d.scale, d.effects);
            }
            // Cleared even when nothing is drawn below, so glyph entries are never carried into
            // the next DrawText call.
            Characters.Clear();
            
			// This return and the next one happen before either list is cleared, so queued draw
			// items stay in m_textToRender and m_backgroundImages.
			if (m_textToRender.Count + m_backgroundImages.Count <= 0)
			{
				return;
			}
			
			if(m_spriteBatch == null)
			{
				return;
			}
			
            foreach (TextToRender d in m_textToRender)
            {
                // Passes the stored fields in SpriteBatch.Draw's order: texture, position, source,
                // colour, rotation, origin, scale, effects, depth.
                m_spriteBatch.Draw(d.texture, new Vector2(d.position.X, d.position.Y), d.sourceRect, d.color,
              d.rotation, d.origin, d.scale, d.effects, d.layerDepth);
            }
            foreach (BackgroundsToRender d in m_backgroundImages)
            {
                // Each background draws its whole texture, with origin (1,1) and no effects, after
                // all the text.
                m_spriteBatch.Draw(d.texture, d.position, new Rectangle(0, 0, d.texture.Width, d.texture.Height), d.color,
                   d.rotation, Vector2.One, SpriteEffects.None, d.layerDepth);
            }
            // Both lists are emptied only after drawing, so when a batch is present each DrawText
            // call draws just its own entries.
            m_backgroundImages.Clear();
            m_textToRender.Clear();
        }

    }
}
