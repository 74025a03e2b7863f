/*
 * Plays a sprite-sheet animation. The settings give frames of equal size, numbered row by row
 * across one texture. Update adds the elapsed game time and steps the frame index. Draw2DContent
 * cuts the current frame out of the texture and draws it centred on a position. LoadContent must
 * hand in the texture before anything is drawn, and Reset puts the animation back on frame 0.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SharedCode
{
    /// <summary>
    /// Describes a sprite-sheet animation: frames of equal size laid out in rows across one texture
    /// </summary>
    public struct AnimationSettings
    {
        public string m_texturePath;
        public int m_frameWidth;
        public int m_frameHeight;
        public int m_frameCount;
        public int m_frameMilliseconds;
        public bool m_loop;
        public float m_scale;

        public bool Initialized
        {
            get { return !String.IsNullOrEmpty(m_texturePath); }
        }
    }

    /// <summary>
    /// Plays a sprite-sheet animation: Update advances the frames over time, Draw2DContent draws the current one
    /// </summary>
    public class Animation
    {
        AnimationSettings m_settings;
        Texture2D m_texture;
        int m_currentFrame;
        /// <summary>
        /// Time left over after the last frame step, carried into the next Update so the frame
        /// timing does not drift.
        /// </summary>
        double m_frameElapsed;
        bool m_finished;

        public Animation(AnimationSettings settings)
        {
            m_settings = settings;
            // Settings left at their defaults have scale 0, which would draw nothing; only exactly
            // 0 becomes 1, and other values, negatives included, are kept.
            if (m_settings.m_scale == 0f)
                m_settings.m_scale = 1f;
        }

        public int CurrentFrame { get { return m_currentFrame; } }

        public bool Finished { get { return m_finished; } }

        /// <summary>
        /// the size of one frame as drawn
        /// </summary>
        public Rectangle Dimensions_Scaled
        {
            // Sizes are truncated: a 33-pixel frame at scale 1.5 gives 49, not 49.5.
            get { return new Rectangle(0, 0, (int)(m_settings.m_frameWidth * m_settings.m_scale), (int)(m_settings.m_frameHeight * m_settings.m_scale)); }
        }

        public void LoadContent(Texture2D texture)
        {
            m_texture = texture;
        }

        /// <summary>
        /// Also clears Finished, which is the only way a non-looping animation that reached its
        /// last frame plays again.
        /// </summary>
        public void Reset()
        {
            m_currentFrame = 0;
            m_frameElapsed = 0;
            m_finished = false;
        }

        public void Update()
        {
            try
            {
                // an animation with no frame time stays on its frame
                if (m_finished || m_settings.m_frameCount <= 0 || m_settings.m_frameMilliseconds <= 0)
                    return;

                m_frameElapsed += Shared.mGameTime.ElapsedGameTime.TotalMilliseconds;
                // Steps more than one frame after a long update. With 50 ms frames and 120 ms
                // elapsed it steps twice and keeps 20 ms. On a 3-frame animation without loop that
                // starts at frame 1, the first step goes to 2; the second finds no next frame,
                // sets m_finished and so ends the loop.
                while (m_frameElapsed >= m_settings.m_frameMilliseconds && !m_finished)
                {
                    m_frameElapsed -= m_settings.m_frameMilliseconds;
                    if (m_currentFrame + 1 < m_settings.m_frameCount)
                        m_currentFrame++;
                    else if (m_settings.m_loop)
                        m_currentFrame = 0;
                    else
                        m_finished = true;
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        public void Draw2DContent(Vector2 position, float rotation, float layerDepth)
        {
            try
            {
                // a finished animation that does not loop goes on showing its last frame
                if (m_texture == null)
                    return;

                // Frames per row, at least 1. A 256-wide texture with 64-wide frames gives 4
                // columns, so frame 6 is column 2, row 1, and its source is (128, frameHeight).
                int columns = Math.Max(1, m_texture.Width / m_settings.m_frameWidth);
                Rectangle source = new Rectangle((m_currentFrame % columns) * m_settings.m_frameWidth, (m_currentFrame / columns) * m_settings.m_frameHeight,
                    m_settings.m_frameWidth, m_settings.m_frameHeight);

                // The origin is the frame's centre, in integer halves (a 33-pixel width gives 16),
                // so position marks the centre and rotation turns the frame about it.
                Shared.mSpriteBatch.Draw(m_texture, position, source, Color.White, rotation,
                    new Vector2(m_settings.m_frameWidth / 2, m_settings.m_frameHeight / 2), m_settings.m_scale, SpriteEffects.None, layerDepth);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
    }
}
