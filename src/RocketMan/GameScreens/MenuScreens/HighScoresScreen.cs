/*
 * Draws a border texture with the shared high score table over it and, on entering, warns once if
 * the first player has no signed-in profile, is a guest or lacks online privileges. Update handles
 * that warning through an asynchronous Guide message box first. It then lets Game1.HSManager
 * update and re-request scores every so often, and finally watches for Back or B to leave.
 * messageDisplayed and CheckHighScoreCount live on the screen object and are reset on exit, so the
 * warning can show again on the next visit and the first refresh comes sooner.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using ExcapeFromJerseyShore;
using Microsoft.Xna.Framework.Input;
using Avatar_Jetpack;

namespace Avatar_Jetpack.GameScreens.MenuScreens
{
    public class HighScoresScreen : GameScreen
    {

        /// <summary>
        /// Update counter for score refreshes; starting at 300, above the threshold of 200, means
        /// the first update with hsc set requests scores at once.
        /// </summary>
        private int CheckHighScoreCount = 300;
        private bool HighScoreFirstRun = true;
        private Texture2D HSBorder;
        public override void LoadContent(ContentManager Content)
        {
            HSBorder = Content.Load<Texture2D>("Menu/HighScores");
        }

        bool messageDisplayed = false;
        /// <summary>
        /// Completion callback for the message box: it only ends the asynchronous call, and the
        /// pressed button is ignored.
        /// </summary>
        private void ShowSignIn(IAsyncResult Result)
        {
            Guide.EndShowMessageBox(Result);
        }

        public override void Update(GameTime gameTime)
        {

            // The warning is attempted once per visit; the flag is set even when the Guide was
            // already showing, so in that case no message appears and none is retried until the
            // screen is left.
            if (!messageDisplayed)
            {
                try
                {
                    if (Gamer.SignedInGamers[Game1.GameHelper.FirstPlayerIndex] == null ||
                        Gamer.SignedInGamers[Game1.GameHelper.FirstPlayerIndex].IsGuest ||
                        !Gamer.SignedInGamers[Game1.GameHelper.FirstPlayerIndex].Privileges.AllowOnlineSessions)
                    {
                        if (!messageDisplayed)
                        {
                            if (!Guide.IsVisible)
                            {
                                List<String> Answers = new List<String>();
                                Answers.Add("OK");
                                Guide.BeginShowMessageBox(
                                    "Xbox LIVE Gold Account Required",
                                    "Saving and viewing High Score data requires a signed in Xbox Live Gold Account.",
                                    Answers,
                                    0,
                                    MessageBoxIcon.Alert,
                                    ShowSignIn,
                                    null);

                            }
                            messageDisplayed = true;
                        }
                    }
                }
                catch (Exception E)
                {
                    try
                    {
                        if (Gamer.SignedInGamers[Game1.GameHelper.FirstPlayerIndex] == null ||
                            Gamer.SignedInGamers[Game1.GameHelper.FirstPlayerIndex].IsGuest)
                        {
                            if (!messageDisplayed)
                            {
                                if (!Guide.IsVisible)
                                {
                                    List<String> Answers = new List<String>();
                                    Answers.Add("OK");
                                    Guide.BeginShowMessageBox(
                                        "Xbox LIVE Gold Account Required",
                                        "Saving and viewing High Score data requires a signed in Xbox Live Gold Account.",
                                        Answers,
                                        0,
                                        MessageBoxIcon.Alert,
                                        ShowSignIn,
                                        null);

                                }
                                messageDisplayed = true;
                            }

                        }

                    }
                    catch (Exception)
                    {

                    }

                }
            }

            if (Game1.HSManager.hsc != null)
            {

                Game1.HSManager.Update(gameTime);

                // Post-increment compare: after a reset to 0 the tested value reaches 201 on the
                // 202nd update, so GetHighScores is requested every 202 updates while hsc is set.
                if (CheckHighScoreCount++ > 200)
                {
                    CheckHighScoreCount = 0;
                    Game1.HSManager.GetHighScores();

                }

            }

            if (Game1.GameHelper.CheckInput(Buttons.Back) || Game1.GameHelper.CheckInput(Buttons.B) ||
                Game1.GameHelper.CheckInput(Keys.B))
            {
                messageDisplayed = false;
                // 30 rather than 300: on the next visit the tested value is 29 + k on the k-th
                // update, so the first refresh comes on update 172 instead of immediately.
                CheckHighScoreCount = 30;
                MenuScreen.LastScreen();
            }


        }

        public override void Draw(GameTime gameTime, SpriteBatch Sprite)
        {
            Sprite.Draw(HSBorder, Vector2.Zero, Color.White);
            Game1.HSManager.Draw(new Vector2(400, 200));
        }
    }
}
