using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SharedCode
{
    /// <summary>
    /// This class is used to manage all collisions that occur between child objects of the SpriteBase class.
    /// There should only exist one instance of the CollisionManager class, and it should be referenced through the Shared class.
    /// </summary>
    public class CollisionManager
    {
        #region Fields

        /// <summary>
        /// Compared against Shared.SubtractTime in Update. The summary of CollisionDelay gives the
        /// unit as milliseconds.
        /// </summary>
        private int m_collisionDelay = 1;
        /// <summary>
        /// Sprites are only ever appended to this private list, so the index each sprite stores
        /// when added stays valid.
        /// </summary>
        private List<SpriteBase> m_AllSprites = new List<SpriteBase>();
        private List<SpriteManagerBase> m_AllManagers = new List<SpriteManagerBase>();
        private List<Vector2> m_PointsOfCollision = new List<Vector2>();
        private int m_CollisionCount;
        private static List<SpriteBase> m_AllSpriteBaseInstances = new List<SpriteBase>();

        #endregion

        #region Properties

        /// <summary>
        /// Returns a list of all sprites with state=Active.
        /// </summary>
        public List<SpriteBase> ActiveSprites
        {
            get
            {
                // FindAll builds a new list on every call, so this is a snapshot that later state
                // changes do not update.
                return m_AllSprites.FindAll(Predicate_FindActiveSprites);
            }
        }

        /// <summary>
        /// Returns the collision delay in milliseconds.
        /// </summary>
        public int CollisionDelay
        {
            get
            {
                return m_collisionDelay;
            }
            set
            {
                m_collisionDelay = value;
            }
        }

        /// <summary>
        /// A static collection of SpriteBase instances.
        /// </summary>
        public static List<SpriteBase> AllSpriteBaseInstances
        {
            get
            {
                return m_AllSpriteBaseInstances;
            }
        }

        /// <summary>
        /// Returns the number of times sprites were detected to be colliding with one another.
        /// </summary>
        public int CollsionCount
        {
            get
            {
                return m_CollisionCount;
            }
        }

        /// <summary>
        /// Returns a collection of point collided.
        /// </summary>
        public List<Vector2> PointsOfCollision
        {
            get
            {
                return m_PointsOfCollision;
            }
        }

        /// <summary>
        /// Returns text describing a stat of the CollisionManager.
        /// </summary>
        public string Statistics
        {
            get
            {
                // Produces text such as "3 of 10": active sprites out of all registered sprites.
                return m_AllSprites.FindAll(Predicate_FindActiveSprites).Count.ToString() + " of " +
                   m_AllSprites.Count.ToString();
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Adds a SpriteBase to list of all SpriteBase instances.
        /// </summary>
        public void AddSpriteBase(SpriteBase sprite)
        {
            // Throughout this class, exceptions are logged and swallowed, and callers get a
            // default result (false, null or an empty list) instead.
            try
            {
                m_AllSprites.Add(sprite);
                // The stored index is the slot just appended. Adding the same sprite twice leaves
                // two entries and keeps only the later index.
                sprite.m_AllSpritesIndex = m_AllSprites.Count - 1;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Gets a sprite by it's index in the m_AllSprites list.
        /// </summary>
        /// <param name="AllSpritesIndex">the index of the sprite to the list of AllSprites</param>
        /// <param name="sprite">returns a sprite matching the input index</param>
        public void GetSpriteBase(int AllSpritesIndex, out SpriteBase sprite)
        {
            // An out-of-range index gives null instead of throwing, so callers must check for
            // null.
            if (AllSpritesIndex < 0 || AllSpritesIndex >= m_AllSprites.Count)
            {
                sprite = null;
                return;
            }
            else
            {
                sprite = m_AllSprites[AllSpritesIndex];
            }
        }

        /// <summary>
        /// Gets a sprite by it's index in the m_AllSprites list.
        /// </summary>
        /// <param name="AllSpritesIndex">the index of the sprite to the list of AllSprites</param>
        /// <returns>returns a sprite matching the input index</returns>
        public SpriteBase GetSpriteBase(int AllSpritesIndex)
        {
            if (AllSpritesIndex < 0 || AllSpritesIndex >= m_AllSprites.Count)
            {
                return null;
            }
            else
            {
                return m_AllSprites[AllSpritesIndex];
            }
        }

        /// <summary>
        /// Adds a SpriteManagerBase to the list of managers.
        /// </summary>
        /// <param name="manager">a SpriteManagerBase instance</param>
        public void AddSpriteManager(SpriteManagerBase manager)
        {
            try
            {
                m_AllManagers.Add(manager);
                // The same indexing rule as for sprites applies: the manager keeps the slot it was
                // appended to.
                manager.m_AllSpriteManagersIndex = m_AllManagers.Count - 1;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }

        }

        /// <summary>
        /// Gets a SpriteManagerBase by it's index in the m_AllManagers list.
        /// </summary>
        /// <param name="AllSpriteManagersIndex">the index of the manager to the list of Managers</param>
        /// <param name="manager">returns a SpriteManagerBase matching the input index</param>
        /// <returns>returns true if the sprite manager was found by it's index.</returns>
        public bool GetSpriteManagerBase(int AllSpriteManagersIndex, out SpriteManagerBase manager)
        {
            if (AllSpriteManagersIndex < 0 || AllSpriteManagersIndex >= m_AllManagers.Count)
            {
                manager = null;
            }
            else
            {
                manager = m_AllManagers[AllSpriteManagersIndex];
            }
            // This also returns false when a null manager was stored at a valid index.
            return !(manager == null);
        }

        /// <summary>
        /// Gets a SpriteManagerBase by it's index in the m_AllManagers list.
        /// </summary>
        /// <param name="AllSpriteManagersIndex">the index of the manager to the list of Managers</param>
        /// <returns>returns a SpriteManagerBase matching the input index</returns>
        public SpriteManagerBase GetSpriteManagerBase(int AllSpriteManagersIndex)
        {
            if (AllSpriteManagersIndex < 0 || AllSpriteManagersIndex >= m_AllManagers.Count)
            {
                return null;
            }
            else
            {
                return m_AllManagers[AllSpriteManagersIndex];
            }
        }

        /// <summary>
        /// Calls LoadContent() on each SpriteManager in the list of m_AllManagers list.
        /// </summary>
        public void SpriteManagers_LoadContent()
        {
            foreach (SpriteManagerBase spriteManager in m_AllManagers)
            {
                spriteManager.LoadContent();
            }
        }

        /// <summary>
        /// Calls Dispose() on each SpriteManager in the list of m_AllManagers list.
        /// </summary>
        public void SpriteManagers_Dispose()
        {
            foreach (SpriteManagerBase spriteManager in m_AllManagers)
            {
                spriteManager.Dispose();
            }
        }

        /// <summary>
        /// Calls ResetSpriteState() on each SpriteManager in the list of m_AllManagers list.
        /// </summary>
        public void SpriteManagers_ResetSpriteState()
        {
            foreach (SpriteManagerBase spriteManager in m_AllManagers)
            {
                spriteManager.ResetSpriteState();
            }
        }

        /// <summary>
        /// Call the PlayImpact() on the SpriteManager if it could be found in the CollisionManager.
        /// </summary>
        public void Call_PlayImpact(int AllSpriteManagerBaseIndex, bool colliderIsWeapon)
        {
            try
            {
                SpriteManagerBase manager;
                // The lookup goes through the shared instance, not this one, so it only finds
                // managers registered there.
                if (Shared.mCollisionManager.GetSpriteManagerBase(AllSpriteManagerBaseIndex, out manager))
                {
                    // A sound that is still playing is not restarted, so impacts never overlap on
                    // one manager's instance.
                    if (manager.m_ImpactSoundInstance != null &&
                        manager.m_ImpactSoundInstance.State != Microsoft.Xna.Framework.Audio.SoundState.Playing &&
                        manager.m_SpriteSettings.m_ImpactSoundEffect != null)
                    {
                        // Weapon impacts play unless the effect is set to ignore weapon
                        // collisions. Other impacts always play.
                        if (!colliderIsWeapon ||
                            (colliderIsWeapon && !manager.m_SpriteSettings.m_ImpactSoundEffect.Value.m_ignoreWeaponCollisions))
                        {
                            // When this is zero, the pitch is left as it was set before.
                            if (manager.m_SpriteSettings.m_ImpactSoundEffect.Value.m_randomizePitch != 0f)
                            {
                                // NextDouble is in [0, 1), so a setting of 0.5 gives a pitch from
                                // 0 up to just under 0.5.
                                manager.m_ImpactSoundInstance.Pitch = ((float)Shared.mRandom.NextDouble()) *
                                    manager.m_SpriteSettings.m_ImpactSoundEffect.Value.m_randomizePitch;
                            }

                            manager.m_ImpactSoundInstance.Play();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Call the OnSpriteDeactivate() on the SpriteManager if it could be found in the CollisionManager.
        /// </summary>
        public void Call_OnSpriteDeactivate(int AllSpriteManagerBaseIndex)
        {
            try
            {
                SpriteManagerBase manager;
                if (Shared.mCollisionManager.GetSpriteManagerBase(AllSpriteManagerBaseIndex, out manager))
                {
                    manager.OnSpriteDeactivate();
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }

        }

        /// <summary>
        /// Call the OnSpriteActivate() on the SpriteManager if it could be found in the CollisionManager.
        /// </summary>
        public void Call_OnSpriteActivate(int AllSpriteManagerBaseIndex)
        {
            try
            {
                SpriteManagerBase manager;
                if (Shared.mCollisionManager.GetSpriteManagerBase(AllSpriteManagerBaseIndex, out manager))
                {
                    manager.OnSpriteActivate();
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }

        }

        /// <summary>
        /// Returns true if the SpriteSource spriteBase collides with any active sprite with the 
        /// sibling type and the same derived type.
        /// A given example is two bullets colliding with one another.
        /// </summary>
        public bool CollidesWithSibling(SpriteBase spriteSource)
        {
            try
            {
                List<SpriteBase> activeSprites = ActiveSprites;
                SpriteBase[] sprites;
                SpriteBase.ConvertSpriteBaseListToArray(ref activeSprites, out sprites);
                for (int i = 0; i < sprites.Length; i++)
                {
                    // Types match by short name only, so classes that share a name in different
                    // namespaces count as siblings. The first colliding sibling ends the search.
                    if (sprites[i].m_SpriteState == SpriteState.Active &&
                        !spriteSource.Equals(sprites[i]) &&
                        spriteSource.GetType().Name == sprites[i].GetType().Name &&
                        spriteSource.Collide(sprites[i]))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }

            return false;
        }

        /// <summary>
        /// Returns true if the SpriteSource spriteBase collides with any active sprite with the 
        /// sibling type and the same derived type.
        /// A given example is two bullets colliding with one another.
        /// Additionally, the out spriteCollided is also returned.
        /// </summary>
        public bool CollidesWithSibling(SpriteBase spriteSource, out SpriteBase spriteCollided)
        {
            // This stays null when nothing collides or when an exception is logged.
            spriteCollided = null;

            try
            {
                List<SpriteBase> activeSprites = ActiveSprites;
                for (int i = 0; i < activeSprites.Count; i++)
                {
                    if (activeSprites[i].m_SpriteState == SpriteState.Active &&
                        !spriteSource.Equals(activeSprites[i]) &&
                        spriteSource.GetType().Name == activeSprites[i].GetType().Name &&
                        spriteSource.Collide(activeSprites[i]))
                    {
                        spriteCollided = activeSprites[i];
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }

            return false;
        }

        /// <summary>
        /// Checks for sprite collisons and responds accordingly.
        /// </summary>
        public void Update()
        {
            try
            {
                Vector2? pointOfCollision;
                bool isCollidingWithSomething = false;
                // Every active pair is visited in both orders, as (i, j) and (j, i), so each side
                // gets its own turn as i.
                for (int i = 0; i < m_AllSprites.Count; i++)
                {
                    if (m_AllSprites[i].m_SpriteState == SpriteState.Active)
                    {
                        isCollidingWithSomething = false;

                        for (int j = 0; j < m_AllSprites.Count; j++)
                        {
                            if (m_AllSprites[j].m_SpriteState == SpriteState.Active &&
                                m_AllSprites[i].m_HasEnteredScreen && m_AllSprites[j].m_HasEnteredScreen &&
                                (m_AllSprites[i].m_SpriteSettings.m_CollidesWith & m_AllSprites[j].m_SpriteSettings.m_SpriteType) ==
                                m_AllSprites[j].m_SpriteSettings.m_SpriteType &&
                                m_AllSprites[i].Collide(m_AllSprites[j], out pointOfCollision))
                            {
                                isCollidingWithSomething = true;
                                // While j is still i's recorded last collider, the contact is not
                                // handled again. This keeps a sustained touch from firing every
                                // frame.
                                if (m_AllSprites[i].m_LastCollider == null ||
                                    (m_AllSprites[i].m_LastCollider != null &&
                                    !m_AllSprites[i].m_LastCollider.Equals(m_AllSprites[j])))
                                {
                                    //Prevent the double boings.
                                    if (m_AllSprites[j].m_LastCollision == TimeSpan.Zero ||
                                        Shared.SubtractTime( Shared.mGameTime.TotalGameTime, m_AllSprites[j].m_LastCollision) > m_collisionDelay)
                                    {
                                        // Each side handles the hit with its own CollidesWith
                                        // mask, and i is always handled before j.
                                        m_AllSprites[i].HandleCollision(m_AllSprites[j], m_AllSprites[i].m_SpriteSettings.m_CollidesWith);
                                        m_AllSprites[j].HandleCollision(m_AllSprites[i], m_AllSprites[j].m_SpriteSettings.m_CollidesWith);
                                        // Weapons register hits but never cause a bounce. Only i
                                        // is deflected in this pass.
                                        if (!m_AllSprites[i].m_SpriteSettings.m_isWeapon && !m_AllSprites[j].m_SpriteSettings.m_isWeapon)
                                        {
                                            m_AllSprites[i].Deflect(m_AllSprites[j], ref pointOfCollision);
                                        }
                                    }
                                }
                            }
                        }

                        // Clearing this when i touched nothing this frame lets the next contact
                        // with the same sprite be handled again.
                        if (isCollidingWithSomething == false)
                        {
                            m_AllSprites[i].m_LastCollider = null;
                        }
                    }
                }

                // Cleanup runs after the collision pass, so sprites freed or wrapped here are not
                // seen until the next update.
                CleanupSprites();
            }
            catch(Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// This method performs final cleanup on sprites that fall outside of bounds or
        /// are out of bounds.
        /// </summary>
        public void CleanupSprites()
        {
            try
            {
                // FindAll is used only to visit every sprite. The predicate does its work as a
                // side effect and always returns false, so the result is discarded.
                m_AllSprites.FindAll(Predicate_ResetInactiveSprites);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Frees all instances of Sprite.
        /// </summary>
        public void ResetAllSprites()
        {
            try
            {
                m_AllSprites.FindAll(Predicate_ResetAllSprites);
            }
            catch(Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// This acts on dead sprites and on active sprites outside the 3D screen bounds, and always
        /// returns false.
        /// </summary>
        public static bool Predicate_ResetInactiveSprites(SpriteBase sprite)
        {
            try
            {
                if (sprite.m_SpriteState == SpriteState.Dead ||
                    (sprite.m_SpriteState == SpriteState.Active &&
                    !sprite.IsSpriteInBounds3D(Shared.mBounds3D_Screen_Cartesian)))
                {
                    // Active sprites allowed out of bounds wrap to the opposite edge, but only
                    // while moving outward. An out-of-bounds sprite heading back in is left alone.
                    if (sprite.m_SpriteState == SpriteState.Active &&
                        sprite.m_SpriteSettings.m_AllowSpriteToExistOutOfBounds) 
                    {
                        // Only one axis is wrapped per call, X first. A sprite leaving through a
                        // corner has its Y wrapped on a later update.
                        if (sprite.m_position_cartesian.X < Shared.mBounds3D_Screen_Cartesian.Left &&
                            sprite.m_velocity_cartesian.X < 0)  //LEFT
                        {
                            sprite.m_position_cartesian.X = (float)(Shared.mBounds3D_Screen_Cartesian.Right);
                        }
                        else if (sprite.m_position_cartesian.X > Shared.mBounds3D_Screen_Cartesian.Right &&
                            sprite.m_velocity_cartesian.X > 0)  //RIGHT
                        {
                            sprite.m_position_cartesian.X = (float)(Shared.mBounds3D_Screen_Cartesian.Left);
                        }
                        else if (sprite.m_position_cartesian.Y < Shared.mBounds3D_Screen_Cartesian.Bottom &&
                            sprite.m_velocity_cartesian.Y < 0)  //BOTTOM
                        {
                            sprite.m_position_cartesian.Y = (float)(Shared.mBounds3D_Screen_Cartesian.Top);
                        }
                        else if (sprite.m_position_cartesian.Y > Shared.mBounds3D_Screen_Cartesian.Top &&
                            sprite.m_velocity_cartesian.Y > 0)  //TOP
                        {
                            sprite.m_position_cartesian.Y = (float)(Shared.mBounds3D_Screen_Cartesian.Bottom);
                        }
                    }
                    else if (sprite.m_HasEnteredScreen)
                    {
                        sprite.Free();
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return false;
        }

        /// <summary>
        /// This frees every sprite regardless of state.
        /// </summary>
        public static bool Predicate_ResetAllSprites(SpriteBase sprite)
        {
            try
            {
                sprite.Free();
            }
            catch(Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return false;
        }

        /// <summary>
        /// This requires an exact type match and excludes weapons, unlike the mask test in
        /// FindAllActiveSpritesWithType.
        /// </summary>
        public static bool Predicate_FindEnemySprites(SpriteBase sprite)
        {
            try
            {
                if (sprite.m_SpriteSettings.m_SpriteType == SpriteType.Enemy &&
                    !sprite.m_SpriteSettings.m_isWeapon)
                {
                    return true;
                }
            }
            catch(Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return false;
        }

        public static bool Predicate_FindEnvironmentSprites(SpriteBase sprite)
        {
            try
            {
                if (sprite.m_SpriteSettings.m_SpriteType == SpriteType.Environment &&
                    !sprite.m_SpriteSettings.m_isWeapon)
                {
                    return true;
                }
            }
            catch(Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return false;
        }

        public static bool Predicate_FindPlayerSprites(SpriteBase sprite)
        {
            try
            {
                if (sprite.m_SpriteSettings.m_SpriteType == SpriteType.Player &&
                    !sprite.m_SpriteSettings.m_isWeapon)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return false;
        }

        public static bool Predicate_FindAvailableSprites(SpriteBase sprite)
        {
            try
            {
                if (sprite.m_SpriteState == SpriteState.Available)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return false;
        }

        public static bool Predicate_FindQueuedSprites(SpriteBase sprite)
        {
            try
            {
                if (sprite.m_SpriteState == SpriteState.Queued)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return false;
        }

        public static bool Predicate_FindActiveSprites(SpriteBase sprite)
        {
            try
            {
                if (sprite.m_SpriteState == SpriteState.Active)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return false;
        }

        public static bool Predicate_FindCollidableActiveSprites(SpriteBase sprite)
        {
            try
            {
                if (sprite.m_SpriteState == SpriteState.Active &&
                    sprite.m_SpriteSettings.m_CollidesWith > SpriteType.None)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return false;
        }

        public static bool Predicate_FindDeadSprites(SpriteBase sprite)
        {
            try
            {
                return (sprite.m_SpriteState == SpriteState.Dead);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return false;
        }

        /// <summary>
        /// Returns a list of SpriteBase elements that are otherwise identical to one another
        /// but are not identical instances.
        /// </summary>
        public List<SpriteBase> FindAllSiblingSprites(SpriteBase spriteToMatch, SpriteState state)
        {
            try
            {
                // The type is matched by short name and by the given state, and the instance
                // itself is excluded.
                return m_AllSprites.FindAll(sprite =>
                    sprite.GetType().Name == spriteToMatch.GetType().Name &&
                    sprite.m_SpriteState == state &&
                    !sprite.Equals(spriteToMatch));
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return new List<SpriteBase>();
        }

        /// <summary>
        /// Returns a list of SpriteBase elements that can collide with the input SpriteBase
        /// but are not identical instances.
        /// </summary>
        public List<SpriteBase> FindAllCollidableActiveSprites(SpriteBase spriteToMatch)
        {
            try
            {
                // The other sprite's mask is tested against spriteToMatch's type, not the reverse.
                // Weapons are never returned.
                return m_AllSprites.FindAll(sprite => sprite.m_SpriteState == SpriteState.Active &&
                    !sprite.m_SpriteSettings.m_isWeapon &&
                    (sprite.m_SpriteSettings.m_CollidesWith & spriteToMatch.m_SpriteSettings.m_SpriteType) ==
                    spriteToMatch.m_SpriteSettings.m_SpriteType &&
                    !sprite.Equals(spriteToMatch));
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return new List<SpriteBase>();
        }

        /// <summary>
        /// Returns a collection of active sprites with a specified type.
        /// </summary>
        public List<SpriteBase> FindAllActiveSpritesWithType(SpriteType type, bool IgnoreWeapons)
        {
            try
            {
                return m_AllSprites.FindAll(sprite =>
                {
                    if (sprite.m_SpriteState == SpriteState.Active)
                    {
                        // When IgnoreWeapons is true, weapons are dropped. When it is false, every
                        // sprite passes this test.
                        if ((IgnoreWeapons && !sprite.m_SpriteSettings.m_isWeapon) ||
                            !IgnoreWeapons)
                        {
                            // The sprite's type bits must all lie inside type. For example,
                            // Player|Enemy matches both Player and Enemy sprites, while a
                            // multi-bit sprite type matches only if every one of its bits is
                            // included.
                            if ((sprite.m_SpriteSettings.m_SpriteType & type) ==
                                sprite.m_SpriteSettings.m_SpriteType)
                            {
                                return true;
                            }
                        }
                    }

                    return false;
                });
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return new List<SpriteBase>();
        }

        /// <summary>
        /// Returns a collection of sprites with a specified type.
        /// </summary>
        public List<SpriteBase> FindAllSpritesWithType(SpriteType type, bool IgnoreWeapons)
        {
            try
            {
                // The same filter as FindAllActiveSpritesWithType, but sprites in every state are
                // included.
                return m_AllSprites.FindAll(sprite => ((IgnoreWeapons && !sprite.m_SpriteSettings.m_isWeapon) || !IgnoreWeapons) &&
                    (sprite.m_SpriteSettings.m_SpriteType & type) == sprite.m_SpriteSettings.m_SpriteType);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return new List<SpriteBase>();
        }

        #endregion
    }
}
