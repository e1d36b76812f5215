/*
 * Wraps Guide calls for buying, signing in and sending a message, each tied to a PlayerIndex.
 * ActivateBuyScreen acts only in trial mode: it searches the signed-in gamers for one at the given
 * index that IsSignedInToLive. If it finds one and the Guide is not already showing, it opens the
 * marketplace; otherwise it falls back to MakeSwitchProfile. TellAFriend runs the same search and
 * opens a compose-message screen with a fixed text; with no matching gamer it does nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Avatar_Jetpack;
using Microsoft.Xna.Framework.GamerServices;
using static ExcapeFromJerseyShore.Game1;


namespace Avatar_Jetpack
{
    public class Store
    {
        public void ActivateBuyScreen(PlayerIndex player)
        {
            // shouldn't be a way to even be in the game screen if you aren't a valid user...but just in case
            if (Guide.IsTrialMode == true)
            {
                bool isSignedInToLive = false;

                for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
                {
                    if (Gamer.SignedInGamers[i].PlayerIndex == player)
                    {
                        if (Gamer.SignedInGamers[i].IsSignedInToLive)
                        {
                            isSignedInToLive = true;
                        }
                    }
                }

                if (isSignedInToLive)
                {
                    if (!Guide.IsVisible)
                    {
                        Guide.ShowMarketplace(player);
                    }
                }
                else
                {
                    MakeSwitchProfile();
                }
            }
        }

        public void MakeSwitchProfile()
        {
            try
            {
                if (!Guide.IsVisible)
                {
                    // Requests one sign-in pane limited to online profiles; any exception from the
                    // Guide is caught and ignored.
                    Guide.ShowSignIn(1, true);

                }
            }
            catch
            {

            }
        }

        public void TellAFriend(PlayerIndex player)
        {
            try
            {
                bool isSignedInToLive = false;



                for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
                {
                    if (Gamer.SignedInGamers[i].PlayerIndex == player)
                    {
                        if (Gamer.SignedInGamers[i].IsSignedInToLive)
                        {
                            isSignedInToLive = true;
                        }
                    }
                }

                if (isSignedInToLive)
                {
                    if (!Guide.IsVisible)
                    {
                        string strMessage = "Check Out Avatar Bowman On XBLIG";

                        // Any exception in this method, including one from the Guide, is swallowed
                        // by the empty catch below.
                        Guide.ShowComposeMessage(player, strMessage, null);
                    }
                }
                else
                {

                }
            }
            catch
            {

            }
        }
    }
}
