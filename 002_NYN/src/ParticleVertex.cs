/*
 * Lays out one particle vertex as position, velocity, a packed color and a time, at byte offsets
 * 0, 12, 24 and 28 for 32 bytes in all.
 */
namespace NORBETRO
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Custom vertex structure for drawing the particle system.
    /// </summary>
    struct ParticleVertex
    {
        /// <summary>
        /// Must equal the sum of the element sizes: two 12-byte Vector3 values, a 4-byte Color and
        /// a 4-byte float.
        /// </summary>
        public const int SizeInBytes = 32;

        public Vector3 Position;
        /// <summary>
        /// Declared in VertexElements under the Normal usage at offset 12.
        /// </summary>
        public Vector3 Velocity;
        public Color Random;
        /// <summary>
        /// Declared under the TextureCoordinate usage at offset 28; the field order must follow the
        /// offsets in VertexElements.
        /// </summary>
        public float Time;



        // Describe the layout of this vertex structure.
        public static readonly VertexElement[] VertexElements = new VertexElement[]
        {
            new VertexElement(0, VertexElementFormat.Vector3,
                                    VertexElementUsage.Position, 0),

            new VertexElement(12, VertexElementFormat.Vector3,
                                     VertexElementUsage.Normal, 0),

            new VertexElement(24, VertexElementFormat.Color,
                                     VertexElementUsage.Color, 0),

            new VertexElement(28, VertexElementFormat.Single,
                                     VertexElementUsage.TextureCoordinate, 0)
        };
    }
}
