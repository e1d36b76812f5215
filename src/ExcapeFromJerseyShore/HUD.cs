/*
 * Draws the 3D match's overlay from state other code sets with separate calls. Update picks the
 * aiming player and shows that player's panel, and DontShow hides it. DetermineGamerTagSpot
 * projects both players' heads to the screen for the gamer tags. UpdatePowerMeter moves the power
 * meter's needle and reports a hit or a miss. LoadContent must run before Draw, because each bar
 * and the wind arrow is a 1×1 pixel texture stretched and tinted.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Avatar_Jetpack;

namespace ExcapeFromJerseyShore
{
    /// <summary>
    /// The 3D match's overlay: aiming player's power and arrows, both players' rings, the wind, gamertags and the power meter.
    /// Drawn through Game1.spriteBatch inside MainGame's Begin/End.
    /// </summary>
    public class HUD
    {
        /// <summary>
        /// All HUD text is drawn at 30% of the font's size.
        /// </summary>
        const float TextScale = 0.3f;
        /// <summary>
        /// A stop counts as a hit only strictly between 70% and 85% of the meter.
        /// </summary>
        const float MeterWindowStart = 0.7f, MeterWindowEnd = 0.85f;

        Texture2D Pixel;
        bool Show;
        BoPlayer ActivePlayer;
        Vector3 Player1TagSpot, Player2TagSpot;
        float Meter, MeterSpeed = 0.02f;

        public void LoadContent(ContentManager Content)
        {
            // This single white pixel is stretched and tinted to draw each rectangle.
            Pixel = new Texture2D(Game1.graphics.GraphicsDevice, 1, 1);
            Pixel.SetData(new[] { Color.White });
        }

        public void Update(BoPlayer player)
        {
            ActivePlayer = player;
            Show = true;
        }

        public void DontShow()
        {
            Show = false;
        }

        /// <summary>
        /// Power meter mini game: stop the sweeping needle inside the window.
        /// </summary>
        public void UpdatePowerMeter(BoPlayer player)
        {
            // At 0.02 per call the needle takes about 50 calls to cross. It turns only after
            // passing an end, so it can reach about 1.02 or -0.02.
            Meter += MeterSpeed;
            if (Meter > 1f || Meter < 0f)
                MeterSpeed = -MeterSpeed;

            if (player.CheckInput(Buttons.A) || Game1.GameHelper.CheckInput(Keys.Enter))
            {
                if (Meter > MeterWindowStart && Meter < MeterWindowEnd)
                    MainGame.GameManager.MeterHit();
                else
                    MainGame.GameManager.MeterMissed();
                // A press always sends the needle back to 0, but its current direction is kept.
                Meter = 0;
            }
        }

        public void DetermineGamerTagSpot(AvatarCamera Camera)
        {
            // The tag point is 5 units above each player. Project returns screen X and Y and a
            // depth in Z, which DrawGamerTag tests.
            Player1TagSpot = Game1.graphics.GraphicsDevice.Viewport.Project(_3DGameManager.Player1.Position + new Vector3(0, 5, 0), Camera.Projection, Camera.View, Matrix.Identity);
            Player2TagSpot = Game1.graphics.GraphicsDevice.Viewport.Project(_3DGameManager.Player2.Position + new Vector3(0, 5, 0), Camera.Projection, Camera.View, Matrix.Identity);
        }

        public void Draw()
        {
            SpriteBatch sprite = Game1.spriteBatch;
            sprite.Draw(GlobalResourceLibrary.NormOverlay, Vector2.Zero, Color.White);

            DrawGamerTag(_3DGameManager.Player1, Player1TagSpot);
            DrawGamerTag(_3DGameManager.Player2, Player2TagSpot);

            if (Show)
            {
                DrawText("Player 1 Rings: " + _3DGameManager.Player1.NumRings, new Vector2(260, 80), Color.White);
                DrawText("Player 2 Rings: " + _3DGameManager.Player2.NumRings, new Vector2(1020, 80), Color.White);

                DrawText("Arrows: " + ActivePlayer.NumArrows, new Vector2(260, 540), Color.White);
                DrawText("Power", new Vector2(260, 580), Color.White);
                sprite.Draw(Pixel, new Rectangle(160, 620, 200, 20), Color.Black);
                // The red bar's width is 200 × Power, so a power of 0.5 fills 100 of the 200
                // pixels.
                sprite.Draw(Pixel, new Rectangle(160, 620, (int)(200 * ActivePlayer.Power), 20), Color.Red);

                //wind arrow: up is the way the player aims
                Vector3 wind = _3DGameManager.WindVelocity;
                Vector3 aim = ActivePlayer.ArrowDirection;
                // Both headings treat -Z as forward, so the difference is the wind's turn from the
                // aim: wind blowing the way the player aims gives 0, an arrow pointing straight
                // up.
                float angle = (float)(Math.Atan2(wind.X, -wind.Z) - Math.Atan2(aim.X, -aim.Z));
                DrawText("Wind " + (wind.Length() * 1000).ToString("0.0"), new Vector2(1020, 540), Color.White);
                // The origin (0.5, 1) is the pixel's bottom centre, so the arrow turns about its
                // base. It is 6 pixels wide and wind length × 12000 pixels long.
                sprite.Draw(Pixel, new Vector2(1020, 640), null, Color.LightBlue, angle, new Vector2(0.5f, 1f),
                    new Vector2(6, wind.Length() * 12000), SpriteEffects.None, 0);
            }

            if (_3DGameManager.CurrentGameState == _3DGameManager.GameState.MiniGame)
            {
                sprite.Draw(Pixel, new Rectangle(440, 620, 400, 24), Color.Black);
                sprite.Draw(Pixel, new Rectangle(440 + (int)(400 * MeterWindowStart), 620, (int)(400 * (MeterWindowEnd - MeterWindowStart)), 24), Color.Green);
                // The needle is 4 pixels wide; starting at 438 centres it on 440 + 400 × Meter.
                sprite.Draw(Pixel, new Rectangle(438 + (int)(400 * Meter), 612, 4, 40), Color.White);
            }
        }

        /// <summary>
        /// Online, no opponent yet.
        /// </summary>
        public void DrawNetworkOverlay()
        {
            DrawText("Searching for an opponent...", new Vector2(640, 80), Color.White);
            DrawText("Practice against the computer meanwhile", new Vector2(640, 120), Color.White);
        }

        /// <summary>
        /// Online with an opponent.
        /// </summary>
        public void DrawInGameNetworkOverlay()
        {
            DrawText(_3DGameManager.Player1.Gamer.GamerTag + " vs " + _3DGameManager.Player2.Gamer.GamerTag, new Vector2(640, 80), Color.White);
        }

        private void DrawGamerTag(BoPlayer player, Vector3 spot)
        {
            // Tags are shown for human players and for networked players, not for the local bot.
            if (spot.Z < 1 && (!player.Gamer.AI || player.Gamer.Networked))         //in front of the camera, not the bot
                DrawText(player.Gamer.GamerTag, new Vector2(spot.X, spot.Y), Color.Yellow);
        }

        /// <summary>
        /// Shadowed text centred on position.X.
        /// </summary>
        private void DrawText(string text, Vector2 position, Color color)
        {
            // Half the scaled text width is subtracted, so position.X marks the centre.
            position.X -= GlobalResourceLibrary.Font.MeasureString(text).X * TextScale / 2;
            // The black shadow is drawn one pixel down and to the right, before the coloured text
            // over it.
            Game1.spriteBatch.DrawString(GlobalResourceLibrary.Font, text, position + Vector2.One, Color.Black, 0, Vector2.Zero, TextScale, SpriteEffects.None, 0);
            Game1.spriteBatch.DrawString(GlobalResourceLibrary.Font, text, position, color, 0, Vector2.Zero, TextScale, SpriteEffects.None, 0);
        }
    }
}
