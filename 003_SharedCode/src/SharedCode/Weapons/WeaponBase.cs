/*
 * Weapon sprite built on SpriteBase. Each constructor hands the settings, manager and owner to the
 * base constructor, and the longer ones also attach a Thrust2D built from the given settings.
 * Deactivate forwards to the base deactivation and logs any exception through Error.Write_Ex.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace SharedCode.Weapons
{
    public class WeaponBase : SpriteBase
    {
        #region Constructors

        /// <summary>
        /// The owner is passed by reference to the base constructor, so any change the base makes
        /// to it lands in this constructor's parameter, not in the caller's variable.
        /// </summary>
        public WeaponBase(SpriteSettings spriteSettings, WeaponManagerBase manager, SpriteBase owner)
            : base(spriteSettings, manager, ref owner)
        {

        }

        public WeaponBase(SpriteSettings spriteSettings, WeaponManagerBase manager, SpriteBase owner,
            Thrust2DSettings? thrust2DSettings)
            : base(spriteSettings, manager, ref owner)
        {
            try
            {
                // Without thrust settings, m_Thrust2D is left as the base class set it.
                if (thrust2DSettings != null)
                {
                    m_Thrust2D = new Thrust2D(thrust2DSettings.Value);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        public WeaponBase(SpriteSettings spriteSettings, WeaponManagerBase manager, SpriteBase owner,
            Thrust2DSettings? thrust2DSettings, ProximitySettings proximitySettings)
            : base(spriteSettings, manager, ref owner)
        {
            try
            {
                if (thrust2DSettings != null)
                {
                    m_Thrust2D = new Thrust2D(thrust2DSettings.Value);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        #endregion

        #region Destructors

        public void Deactivate(bool bypassDeactivateSound)
        {
            try
            {
                DeactivateSpriteBase(bypassDeactivateSound);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        #endregion
    }
}
