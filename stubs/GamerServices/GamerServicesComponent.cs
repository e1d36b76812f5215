// Stands in for XNA's GamerServicesComponent (Xbox LIVE gamer services): on its first Update, after the game's
// LoadContent as on the Xbox, it signs in one local profile at PlayerIndex.One, gamertag from BOWMAN_GAMERTAG (default
// the OS user name), and raises SignedInGamer.SignedIn. It also stands in for the guide's keys: M signs that profile
// out and in again; J accepts an invitation to the newest System Link session on this machine.
using System;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        /// <summary>A state set here is read instead of the keyboard.</summary>
        public static KeyboardState? TestKeys;

        SignedInGamer profile;
        KeyboardState lastKeys;

        public GamerServicesComponent(Game game) : base(game) { }

        public override void Update(GameTime gameTime)
        {
            // The M and J keys stand in for the guide here; XNA's component reads no keyboard
            // keys.
            KeyboardState keys = TestKeys ?? Keyboard.GetState();
            if (profile == null)
            {
                string gamertag = Environment.GetEnvironmentVariable("BOWMAN_GAMERTAG");
                if (string.IsNullOrEmpty(gamertag))
                    gamertag = Environment.UserName;
                profile = new SignedInGamer(PlayerIndex.One, gamertag);
                Console.WriteLine("[Gamer services] " + gamertag + " signed in at PlayerIndex.One");
                SignedInGamer.SignIn(profile);
            }
            else if (keys.IsKeyDown(Keys.M) && lastKeys.IsKeyUp(Keys.M))
            {
                bool signedIn = Gamer.SignedInGamers.Contains(profile);
                Console.WriteLine("[Gamer services] " + profile.Gamertag + " signed " + (signedIn ? "out" : "in") + " at PlayerIndex.One");
                if (signedIn)
                    SignedInGamer.SignOut(profile);
                else
                    SignedInGamer.SignIn(profile);
            }
            if (keys.IsKeyDown(Keys.J) && lastKeys.IsKeyUp(Keys.J))
            {
                Console.WriteLine("[Guide] Invitation to the newest System Link session accepted");
                NetworkSession.AcceptInvitation();
            }
            lastKeys = keys;
            base.Update(gameTime);
        }
    }
}
