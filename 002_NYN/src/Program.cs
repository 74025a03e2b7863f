/*
 * Entry point: builds the Main game, adds a KeyboardGamePad component before Run starts the game
 * loop, and the using block disposes the game once Run returns.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using NORBETRO;
#endregion

namespace NORBETRO
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (Main game = new Main())
            {
                game.Components.Add(new KeyboardGamePad(game));
                game.Run();
            }
        }
    }
}
