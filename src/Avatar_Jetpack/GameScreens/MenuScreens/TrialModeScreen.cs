/*
 * Handles the trial screen's input. X opens the purchase screen for the first player, and A, B or
 * Back returns to the previous menu.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ExcapeFromJerseyShore;

namespace Avatar_Jetpack.GameScreens.MenuScreens
{
    /// <summary>
    /// Shown in trial mode in place of the high scores: offers the full game.
    /// </summary>
    public class TrialModeScreen : GameScreen
    {
        public override void Update(GameTime gameTime)
        {
            MainGame.Camera.UpdateMenu();
            if (Game1.GameHelper.CheckInput(Buttons.X))
                Game1.TheStore.ActivateBuyScreen(Game1.GameHelper.FirstPlayerIndex);

            // This check is separate from the X check, so X and A in the same frame both open the
            // store and go back.
            if (Game1.GameHelper.CheckInput(Buttons.A) || Game1.GameHelper.CheckInput(Buttons.B) || Game1.GameHelper.CheckInput(Buttons.Back))
                MenuScreen.LastScreen();
        }

        public override void Draw(GameTime gameTime, SpriteBatch Sprite)
        {
            Sprite.Draw(GlobalResourceLibrary.OutOfArrows, Vector2.Zero, Color.White);
        }
    }
}
