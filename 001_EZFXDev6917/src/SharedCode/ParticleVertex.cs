using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EZFX.SharedCode
{	    
		/// <summary>
		/// Offsets follow the field order with no padding. They must stay in step with the fields
		/// and with the shader's input semantics, where Position, Normal and TextureCoordinate each
		/// appear under several usage indices.
		/// </summary>
		public struct ParticleVertex
        {
        	// Stores the starting position of the particle.
        	public Vector3 Position;
        	
            // Stores the initial velocity of the particle. It is constant.
        	public Vector3 Velocity;
            
        	// Four random values, used to make every particle look slightly different.
        	public Color Random;
        	
        	// The total amount of time the particle remains alive.
        	public float Duration;
        	
            // The current age of the particle.
        	public float Time;

            // Stores the initial gravity of the particle. It is constant.
            public Vector3 Gravity;

            // Stores the rotation of the particle. It is constant.
            public Vector2 Rotation;

            // Stores the position retention of the particle.
            public float PositionRetention;

            public Vector3 PositionOffset;
            
        	// Describe the size and layout of this vertex structure,
        	// so it can be uploaded directely to the graphics device.
        	public readonly static VertexElement[] VertexElements =
        	{
                // position
	            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
	            // velocity
	            new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
	            // color
	            new VertexElement(24, VertexElementFormat.Color, VertexElementUsage.Color, 0),
	            // start
	            new VertexElement(28, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 0),
	            // duration
	            new VertexElement(32, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 1),
	            // gravity
	            new VertexElement(36, VertexElementFormat.Vector3, VertexElementUsage.Normal, 1),
	            // rotation
	            new VertexElement(48, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 2),
	            // position retention
	            new VertexElement(56, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 3),
	            // position offset
	            new VertexElement(60, VertexElementFormat.Vector3, VertexElementUsage.Position, 1)
        	};
        	
        	/// <summary>
        	/// 8 floats (32 bytes) plus 10 floats (40 bytes) give 72, which is where the last
        	/// element ends: a 12-byte Vector3 at offset 60. The 4-byte Color counts as one float.
        	/// </summary>
        	public const int SizeInBytes = (3 + 3 + 1 + 1) * sizeof(float) + 10 * sizeof(float);
        }
    
}
