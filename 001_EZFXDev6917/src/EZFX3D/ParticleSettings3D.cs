/*
 * Holds the tunable values for a 3D particle effect as public fields, each with a default value,
 * so a freshly constructed instance is complete; the class has no methods of its own.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using EZFX.SharedCode;

namespace EZFX.EZFX3D
{
    [Serializable]
    public class ParticleSettings3D
    {
        /// <summary>
        /// our asset content path
        /// </summary>
        public string m_TextureFilename;
        /// <summary>
        /// our amount of total particles
        /// </summary>
        public MinMax m_totalParticles = new MinMax(100);
        /// <summary>
        /// our minmax lifetime
        /// </summary>
        public MinMaxF m_lifetime = new MinMaxF(1f);
        public MinMaxF m_RotationSpeed = new MinMaxF(1f);
       
        public Vector3 m_Velocity = new Vector3(0);
        public Vector3 m_rndSpeed = new Vector3(0f);
        
        public Color m_StartColor = Color.White;
        
        public Color m_EndColor = Color.White;
        
        /// <summary>
        /// Start size defaults to 1 and end size to 0 on both axes, and the start and end colors
        /// above both default to white.
        /// </summary>
        public Vector2 m_StartSize = new Vector2(1);
        
        public Vector2 m_EndSize = new Vector2(0);

        public Vector3 m_Offset = new Vector3(1);

        public Vector3 m_gravity = new Vector3(0);

        public MinMaxF m_PositionRetention = new MinMaxF(1);
    }
}
