using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SharedCode.LightningEffects
{
    // Define our lightning vertex format
    struct LightningVertex
    {
        //Must be a multiple of 4
        public const int SizeInBytes = 12 + 8 + 8; //Size in bytes = sizeof(Vector3) + sizeof(Vector2) + sizeof(Vector2)

        public Vector3 Position;
        public Vector2 TextureCoordinates;
        public Vector2 ColorGradient;

        /// <summary>
        /// Offsets follow the field layout: Position at 0 (12 bytes), TextureCoordinates at 12,
        /// ColorGradient at 20, ending at 28, which is SizeInBytes. ColorGradient is sent as
        /// texture coordinate index 1.
        /// </summary>
        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
            new VertexElement(20, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 1)
        };
    }
}
