using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SharedCode.LightningEffects
{
    //Different operations can be performed when subdividing a lightning bolt
    //These could easily be expanded to include other complexity producing operations such as
    //making the spine branch into two equal sized subbranches off a randomly chosen parent.
    public enum LightningSubdivisionOp
    {
        /// <summary>
        /// Declaration order fixes the integer values 0, 1 and 2. Reordering changes what stored
        /// integers mean.
        /// </summary>
        Jitter,
        JitterAndFork,
        Smooth
    }
}
