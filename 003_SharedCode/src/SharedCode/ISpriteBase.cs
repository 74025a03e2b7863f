/*
 * Declares the lifecycle contracts for sprites and for the managers that load, update, draw and
 * reset groups of them.
 */
using System;

namespace SharedCode
{
    public interface ISpriteBase
    {
        void Activate();
        /// <summary>
        /// When the argument is true the implementation is asked to skip its deactivation sound.
        /// </summary>
        void Deactivate(bool bypassDeactivateSound);
        void ResetWeapons();
    }
    public interface ISpriteManagerBase
    {
        void Dispose();
        bool ContentLoaded();
        void LoadSpriteContent();
        void Update(TimeSpan elapsedTime);
        void Draw2DContent();
        void Draw2DEffects();
        void Draw2DThrustEffects();
        void Draw3DEffects();
        void ResetSpriteState();
    }
}
