/*
 * Runs a menu screen that waits for another controller to press Start and join as the second
 * player. Each update keeps the menu camera moving, checks for a back command, then polls all four
 * gamepads. A qualifying Start press sets up a two-player classic game and moves on to difficulty
 * selection.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using static ExcapeFromJerseyShore.Game1;
using Microsoft.Xna.Framework;
namespace Avatar_Jetpack.GameScreens.MenuScreens
{
    public class ClassicPlayer2StartScreen : GameScreen
    {
        Texture2D Background;
        public override void LoadContent(ContentManager Content)
        {
            Background = Content.Load<Texture2D>("Menu/Player2PressStart");
        }
        public override void Update(GameTime gameTime)
        {
            MainGame.Camera.UpdateMenu();
            // Back, B, or the keyboard B key returns to the previous menu screen.
            if (GameHelper.CheckInput(Buttons.Back) || GameHelper.CheckInput(Buttons.B) || GameHelper.CheckInput(Keys.B))
            {
                MenuScreen.LastScreen();
            }
            for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++)
            {
                if (GamePad.GetState(index).Buttons.Start == ButtonState.Pressed)
                {
                    // Ignoring the first player's pad means only a different controller can become
                    // player two.
                    if (index != GameHelper.FirstPlayerIndex)
                    {
                        MakeSelection(index);
                    }
                }
            }
        }
        public void MakeSelection(PlayerIndex index)
        {
            ClassicGame.StartTwoPlayerGame(index);
            MenuScreen.ChangeScreen(MenuScreen.classicDifficultyScreen);
        }
        public override void Draw(GameTime gameTime, SpriteBatch Sprite)
        {
            Sprite.Draw(Background, Vector2.Zero, Color.White);
        }
    }
}
