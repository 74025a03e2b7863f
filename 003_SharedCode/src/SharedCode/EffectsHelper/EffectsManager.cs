/*
 * Keeps one particle emitter per distinct XMLParticles value, in separate 2D and 3D dictionaries,
 * creating each on first registration and reusing it afterwards. Callers register an effect with
 * AddEffect2D or AddEffect3D, spawn particles with AddParticles2D or AddParticles3D, and call
 * Update each frame. To draw, they use Draw2DEffects or Draw3DEffects for every effect not flagged
 * for manual drawing, or DrawEffect2D or DrawEffect3D for a single effect. The 3D path takes its
 * device, content, screen size and view and projection matrices from Shared, while 2D creation
 * uses the ContentManager the caller passes. Exceptions are passed to Error.Write_Ex instead of
 * propagating.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SharedCode
{
    public class EffectsManager
    {

        #region Variables

        /// <summary>
        /// A repeated AddEffect2D with an equal key is ignored, so every sprite using the same
        /// settings feeds and draws the one stored emitter.
        /// </summary>
        Dictionary<XMLParticles, EZFX.EZFX2D.ParticleEmitter2D> mEffectEmitters2D = new Dictionary<XMLParticles, EZFX.EZFX2D.ParticleEmitter2D>();
        /// <summary>
        /// Kept apart from the 2D map, so the same XMLParticles value can own both a 2D and a 3D
        /// emitter without clashing.
        /// </summary>
        Dictionary<XMLParticles, EZFX.EZFX3D.ParticleEmitter3D> mEffectEmitters3D = new Dictionary<XMLParticles, EZFX.EZFX3D.ParticleEmitter3D>();

        #endregion

        #region Initialize
        /// <summary>
        /// A null template or an already registered one does nothing; the first emitter stays even
        /// if a later call passes a different ContentManager.
        /// </summary>
        public void AddEffect2D(XMLParticles? template, ContentManager Content)
        {
            try
            {
                if (template.HasValue && mEffectEmitters2D.ContainsKey(template.Value) == false)
                {
                    EZFX.EZFX2D.ParticleEmitter2D emitter = new EZFX.EZFX2D.ParticleEmitter2D(template.Value.m_ParticleSettingsFile, template.Value.m_EffectCount, Content);
                    // The percentage is set before the emitter is stored; if the constructor
                    // throws, nothing is added and later lookups of this key return null.
                    emitter.PercentagePerFrame = template.Value.m_percentagePerFrame;
                    mEffectEmitters2D.Add(template.Value, emitter);
                }
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Loads the settings asset through Shared.Content, using the file path as the asset name.
        /// It then builds the emitter, initializes it with the device and current screen size, and
        /// loads its content. The emitter is stored only after all these steps succeed, so a
        /// failure leaves the key unregistered.
        /// </summary>
        public void AddEffect3D(XMLParticles? template)
        {
            try
            {
                if (template.HasValue && mEffectEmitters3D.ContainsKey(template.Value) == false)
                {
                    //Load the settings into a ParticleSettings object.
                    EZFX.EZFX3D.ParticleSettings3D pSettings = Shared.Content.Load<EZFX.EZFX3D.ParticleSettings3D>(template.Value.m_ParticleSettingsFile);
                    EZFX.EZFX3D.ParticleEmitter3D emitter = new EZFX.EZFX3D.ParticleEmitter3D(pSettings);
                    emitter.Initalize(Shared.GraphicsDevice, new Vector2(Shared.mBounds2D_Screen.Width, Shared.mBounds2D_Screen.Height));
                    emitter.LoadContent(Shared.Content);
                    mEffectEmitters3D.Add(template.Value, emitter);
                }
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
        }
        #endregion

        #region Update
        /// <summary>
        /// Advances every registered emitter, 2D first, including those drawn manually; because one
        /// try covers both loops, an exception from one emitter skips the remaining emitters for
        /// this frame.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            try
            {
                foreach (KeyValuePair<XMLParticles, EZFX.EZFX2D.ParticleEmitter2D> keyValuePair in mEffectEmitters2D)
                {
                  keyValuePair.Value.Update(gameTime);
                }
                foreach (KeyValuePair<XMLParticles, EZFX.EZFX3D.ParticleEmitter3D> keyValuePair in mEffectEmitters3D)
                {
                    keyValuePair.Value.Update(gameTime);
                }
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
        }
        #endregion

        #region Key Exists
        /// <summary>
        /// True only for a non-null key that was registered and whose lookup did not fail.
        /// </summary>
        public bool ContainsKey2D(XMLParticles? key)
        {
            return GetEmitter2D(key) != null;
        }
        public bool ContainsKey3D(XMLParticles? key)
        {
            return GetEmitter3D(key) != null;
        }
        #endregion

        #region Get Emitter
        /// <summary>
        /// Returns null for a null key or an unregistered one, since TryGetValue leaves the out
        /// value null when the key is missing.
        /// </summary>
        public EZFX.EZFX2D.ParticleEmitter2D GetEmitter2D(XMLParticles? key)
        {
            EZFX.EZFX2D.ParticleEmitter2D emitter = null;
            try
            {
                if (key.HasValue)
                {
                    mEffectEmitters2D.TryGetValue(key.Value, out emitter);
                }
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
            return emitter;
        }
        public EZFX.EZFX3D.ParticleEmitter3D GetEmitter3D(XMLParticles? key)
        {
            EZFX.EZFX3D.ParticleEmitter3D emitter = null;
            try
            {
                if (key.HasValue)
                {
                    mEffectEmitters3D.TryGetValue(key.Value, out emitter);
                }
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
            return emitter;
        }
        #endregion

        #region Draw Effect
        /// <summary>
        /// Draws one emitter whether or not its key is flagged for manual drawing; a null or
        /// unregistered key is a silent no-op.
        /// </summary>
        public void DrawEffect2D(XMLParticles? key, ref SpriteBatch spriteBatch)
        {
            try
            {
                EZFX.EZFX2D.ParticleEmitter2D emitter;
                if ((key != null) && (mEffectEmitters2D.TryGetValue(key.Value, out emitter)))
                {
                    emitter.Draw(ref spriteBatch);
                }
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
        }
        public void DrawEffect3D(XMLParticles? key)
        {
            DrawEffect3D(key, ProjectionType.Perspective);
        }
        /// <summary>
        /// Perspective selects Shared.mMatProj; any other ProjectionType value falls to the
        /// orthographic matrix, always with the shared view matrix.
        /// </summary>
        public void DrawEffect3D(XMLParticles? key, ProjectionType projectionType)
        {
            try
            {
                EZFX.EZFX3D.ParticleEmitter3D emitter;
                if ((key != null) && (mEffectEmitters3D.TryGetValue(key.Value, out emitter)))
                {
                    if (projectionType == ProjectionType.Perspective)
                    {
                        emitter.Draw(Shared.GraphicsDevice, Shared.mMatView, Shared.mMatProj);
                    }
                    else
                    {
                        emitter.Draw(Shared.GraphicsDevice, Shared.mMatView, Shared.mMatProj_Orthographic);
                    }
                }
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
        }
        #endregion

        #region Draw All
        /// <summary>
        /// Draws only emitters whose key has m_drawManually false, in dictionary order; an
        /// exception from one stops the rest of the pass.
        /// </summary>
        public void Draw2DEffects(ref SpriteBatch spriteBatch)
        {
            try
            {
                foreach (KeyValuePair<XMLParticles, EZFX.EZFX2D.ParticleEmitter2D> keyValuePair in mEffectEmitters2D)
                {
                    if (!keyValuePair.Key.m_drawManually)
                    {
                        keyValuePair.Value.Draw(ref spriteBatch);
                    }
                }
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
        }
        public void Draw3DEffects()
        {
            Draw3DEffects(ProjectionType.Perspective);
        }
        /// <summary>
        /// Same filtering as Draw2DEffects, with one projection choice applied to every emitter in
        /// the pass.
        /// </summary>
        public void Draw3DEffects(ProjectionType projectionType)
        {
            try
            {
                foreach (KeyValuePair<XMLParticles, EZFX.EZFX3D.ParticleEmitter3D> keyValuePair in mEffectEmitters3D)
                {
                    if (!keyValuePair.Key.m_drawManually)
                    {
                        if (projectionType == ProjectionType.Perspective)
                        {
                            keyValuePair.Value.Draw(Shared.GraphicsDevice, Shared.mMatView, Shared.mMatProj);
                        }
                        else
                        {
                            keyValuePair.Value.Draw(Shared.GraphicsDevice, Shared.mMatView, Shared.mMatProj_Orthographic);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Draws a given emitter with no dictionary lookup, so it also works for emitters not
        /// stored here; a null emitter throws on the Draw call and is only logged.
        /// </summary>
        public void DrawEffect3D(EZFX.EZFX3D.ParticleEmitter3D emitter, ProjectionType projectionType)
        {
            try
            {
                if (projectionType == ProjectionType.Perspective)
                {
                    emitter.Draw(Shared.GraphicsDevice, Shared.mMatView, Shared.mMatProj);
                }
                else
                {
                    emitter.Draw(Shared.GraphicsDevice, Shared.mMatView, Shared.mMatProj_Orthographic);
                }
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
        }
        #endregion

        #region Particle Utils

        #region AddParticles
        /// <summary>
        /// Spawns at the position only when the key is registered; calling it before AddEffect2D
        /// silently adds nothing.
        /// </summary>
        public void AddParticles2D(XMLParticles? key, Vector2 position)
        {
            try
            {
                EZFX.EZFX2D.ParticleEmitter2D emitter;
                if ((key != null) && (mEffectEmitters2D.TryGetValue(key.Value, out emitter)))
                {
                    emitter.AddParticles(position);
                }
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Same as AddParticles2D for the 3D map, with a Vector3 position.
        /// </summary>
        public void AddParticles3D(XMLParticles? key, Vector3 position)
        {
            try
            {
                EZFX.EZFX3D.ParticleEmitter3D emitter;
                if ((key != null) && (mEffectEmitters3D.TryGetValue(key.Value, out emitter)))
                {
                    emitter.AddParticles(position);
                }
            }
            catch (Exception ex)
            {
                SharedCode.Error.Write_Ex(ex);
            }
        }
        #endregion

        #endregion

    }
}
