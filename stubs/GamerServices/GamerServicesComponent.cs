// Stands in for XNA's GamerServicesComponent (Xbox LIVE gamer services): on Initialize it signs in one local profile
// at PlayerIndex.One, gamertag from BOWMAN_GAMERTAG (default the OS user name), and raises SignedInGamer.SignedIn.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }

        public override void Initialize()
        {
            string gamertag = Environment.GetEnvironmentVariable("BOWMAN_GAMERTAG");
            if (string.IsNullOrEmpty(gamertag))
                gamertag = Environment.UserName;
            Console.WriteLine("[Gamer services] " + gamertag + " signed in at PlayerIndex.One");
            SignedInGamer.SignIn(new SignedInGamer(PlayerIndex.One, gamertag));
            base.Initialize();
        }
    }
}
