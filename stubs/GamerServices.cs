// Stand-in for Microsoft.Xna.Framework.GamerServices (XNA 4.0, Xbox LIVE sign-in and Guide), which no package serves.
// Nobody is signed in at start; Guide.ShowSignIn signs in local profiles ("Player1"...) on free PlayerIndexes.
// There is no Xbox LIVE: nobody is signed in to it, and the game runs as a trial unless a test sets otherwise.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        public GamerCollection(IList<T> gamers) : base(gamers) { }
    }

    public class GamerProfile
    {
        // made once on the game's graphics device by the GamerServicesComponent
        internal static Texture2D s_picture;

        // XNA 3.x: the profile picture; every local profile shows the same blank placeholder (missing art)
        public Texture2D GamerPicture { get { return s_picture; } }
    }

    public abstract class Gamer
    {
        static readonly List<SignedInGamer> s_signedIn = new List<SignedInGamer>();

        public string Gamertag { get; internal set; }
        public object Tag { get; set; }

        public static GamerCollection<SignedInGamer> SignedInGamers
        { get { return new GamerCollection<SignedInGamer>(s_signedIn.ToArray()); } }

        internal static List<SignedInGamer> SignedInList { get { return s_signedIn; } }

        public GamerProfile GetProfile() { return new GamerProfile(); }

        public override string ToString() { return Gamertag; }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; private set; }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; private set; }
    }

    public class SignedInGamer : Gamer
    {
        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        internal SignedInGamer(PlayerIndex playerIndex)
        {
            PlayerIndex = playerIndex;
            Gamertag = "Player" + ((int)playerIndex + 1);
        }

        public PlayerIndex PlayerIndex { get; private set; }
        public bool IsSignedInToLive { get { return false; } }

        internal static void RaiseSignedIn(SignedInGamer gamer)
        {
            if (SignedIn != null) SignedIn(null, new SignedInEventArgs(gamer));
        }

        // signs a local profile out (what a player does from the Guide)
        internal static void SignOut(SignedInGamer gamer)
        {
            if (SignedInList.Remove(gamer) && SignedOut != null)
                SignedOut(null, new SignedOutEventArgs(gamer));
        }
    }

    public static class Guide
    {
        static bool s_isTrialMode = true;

        // the Guide overlay never opens here
        public static bool IsVisible { get { return false; } }

        // there is no marketplace to buy the game from: it stays a trial; only a test may set the full version
        public static bool IsTrialMode
        {
            get { return s_isTrialMode; }
            internal set { s_isTrialMode = value; }
        }

        /// <summary>
        /// Signs in a local profile on each free PlayerIndex up to paneCount; with onlineOnly nobody signs in (there is no Xbox LIVE)
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            if (onlineOnly)
                return;

            for (int i = 0; i < paneCount && i < 4; i++)
                SignIn((PlayerIndex)i);
        }

        // signs the local profile of a free PlayerIndex in
        internal static void SignIn(PlayerIndex index)
        {
            if (Gamer.SignedInList.Exists(g => g.PlayerIndex == index))
                return;

            SignedInGamer gamer = new SignedInGamer(index);
            Gamer.SignedInList.Add(gamer);
            SignedInGamer.RaiseSignedIn(gamer);
        }

        // purchases need a profile signed in to Xbox LIVE, and nobody is: the marketplace refuses, as XNA's does
        public static void ShowMarketplace(PlayerIndex player)
        {
            throw new InvalidOperationException("The profile of " + player + " is not signed in to Xbox LIVE and cannot purchase games.");
        }

        // XNA 3.x storage device selector: the one local device is chosen at once
        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            Task<StorageDevice> result = Task.FromResult(new StorageDevice());
            if (callback != null) callback(result);
            return result;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return ((Task<StorageDevice>)result).Result;
        }
    }

    /// <summary>
    /// The Guide: the Guide button of a controller signs that controller's profile in
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        readonly bool[] m_guideWasDown = new bool[4];

        public GamerServicesComponent(Game game) : base(game) { }

        // the game's graphics device exists now: the profiles' picture is made on it, as large as XNA's gamer pictures
        public override void Initialize()
        {
            GamerProfile.s_picture = new Texture2D(Game.GraphicsDevice, 64, 64);
            GamerProfile.s_picture.SetData(Enumerable.Repeat(Color.White, 64 * 64).ToArray());
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            for (int i = 0; i < 4; i++)
            {
                bool guideDown = Input.GamePad.GetState((PlayerIndex)i).IsButtonDown(Input.Buttons.BigButton);
                if (guideDown && !m_guideWasDown[i])
                    Guide.SignIn((PlayerIndex)i);
                m_guideWasDown[i] = guideDown;
            }
            base.Update(gameTime);
        }
    }
}
