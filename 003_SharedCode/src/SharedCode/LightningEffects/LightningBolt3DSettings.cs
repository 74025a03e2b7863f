/*
 * Holds the inputs for one 3D lightning bolt: source and destination points, which start at the
 * origin, and a LightningDescriptor, which starts as LightningDescriptor.Default. The one-argument
 * constructor sets only the descriptor and leaves both endpoints at zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

namespace SharedCode.LightningEffects
{
    public class LightningBolt3DSettings
    {
        public Vector3 m_source = Vector3.Zero;
        public Vector3 m_destination = Vector3.Zero;

        public LightningDescriptor m_descriptor = LightningDescriptor.Default;

        public LightningBolt3DSettings(LightningDescriptor descriptor)
        {
            m_descriptor = descriptor;
        }

        public LightningBolt3DSettings(Vector3 source, Vector3 destination, LightningDescriptor descriptor)
        {
            m_source = source;
            m_destination = destination;
            m_descriptor = descriptor;
        }
    }
}
