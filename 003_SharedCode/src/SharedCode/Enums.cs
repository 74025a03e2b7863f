using System;

namespace SharedCode
{
    /// <summary>
    /// Flags values combine bitwise, so any new member needs the next unused power of two.
    /// </summary>
    [Flags]
    public enum SpriteActions
    {
        None = 0,
        Strafe = 1,
    }

    public enum SeekType
    {
        None = 0,
        Nearest_Horizontal = 1,
        Locked_Horizontal = 2,
        Nearest_Vertical = 3,
        Locked_Vertical = 4,
        Nearest_Both = 5,
        Locked_Both = 6,
        Follow = 7
    }
    /// <summary>
    /// None is 1, not 0, so it is a bit of its own. A value with no bits set matches none of these
    /// names.
    /// </summary>
    [Flags]
    public enum SpriteType // options for enemy types
    {
        /// <summary>
        /// sprite is not of any type, none of these
        /// </summary>
        None = 1,
        /// <summary>
        /// this is the player sprite
        /// </summary>
        Player = 2,
        /// <summary>
        /// this is a sprite that is attached to the player
        /// </summary>
        PlayerAttachment = 4,
        /// <summary>
        /// this is an environmental sprite
        /// </summary>
        Environment = 8,
        /// <summary>
        /// this is a power up sprite
        /// </summary>
        PowerUp = 16,
        /// <summary>
        /// this is an enemy sprite
        /// </summary>
        Enemy = 32,
        /// <summary>
        /// this is a sprite that already exists in the scene, such as the platform in platform.cs, the system doesn't know whether to respawn it or not
        /// </summary>
        SceneSprite = 64,
    }
       
    public enum InstancingTechnique
    {
        VFetchInstancing,
    }
    public enum ProjectionType
    {
        Perspective,
        Orthographic
    }

    public enum SpriteState
    {
        Available,
        Queued,
        Active,
        Dead
    }
}
