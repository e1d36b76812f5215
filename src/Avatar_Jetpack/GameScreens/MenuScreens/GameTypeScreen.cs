/*
 * Shows a two-option menu. Its behaviour follows the Classic flag, which is set when the instance
 * is created. In normal mode it starts a local game and moves to difficulty, or moves to the
 * network screen. In classic mode it sets up a one- or two-player classic game before moving on. B
 * or Back returns to the previous menu screen.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ExcapeFromJerseyShore;

namespace Avatar_Jetpack.GameScreens.MenuScreens
{
    /// <summary>
    /// Play Game (single player or online), or with Classic set Play Classic (one or two players).
    /// </summary>
    public class GameTypeScreen : GameScreen
    {
        public bool Classic;
        private MenuScreenOptionManger MenuOptions;
        private Texture2D Background;

        public override void LoadContent(ContentManager Content)
        {
            List<Rectangle> Rects = new List<Rectangle>();
            // The two option rows are 37 pixels tall and stacked at y 250 and 287.
            for (int i = 0; i < 2; i++)
            {
                Rects.Add(new Rectangle(500, 250 + (i * 37), 275, 37));
            }
            MenuOptions = new MenuScreenOptionManger(GlobalResourceLibrary.MainMenuGameTypeUnselected, GlobalResourceLibrary.MainMenuGameTypeSelected, Rects, GlobalResourceLibrary.Font);
            Background = Content.Load<Texture2D>(@"Menu/MenuBackground");
        }

        public override void Update(GameTime gameTime)
        {
            MainGame.Camera.UpdateMenu();
            MenuOptions.Update();

            // Back is tested first, so if both are pressed in one frame the screen goes back
            // instead of selecting.
            if (Game1.GameHelper.CheckInput(Buttons.B) || Game1.GameHelper.CheckInput(Buttons.Back))
                MenuScreen.LastScreen();
            else if (Game1.GameHelper.CheckInput(Keys.Enter) || Game1.GameHelper.CheckInput(Buttons.A))
                MakeSelection();
        }

        public void MakeSelection()
        {
            // Any result other than the first option is handled as the second.
            bool first = MenuOptions.OptionSelected() == MenuScreenOptionManger.GenericOptions.FirstOption;
            if (!Classic && first)
            {
                // The game is marked local before the reset, and the first player's index is
                // passed for both sides.
                _3DGameManager.NetworkGame = false;
                MainGame.GameManager.ResetGame(Game1.GameHelper.FirstPlayerIndex, Game1.GameHelper.FirstPlayerIndex);
                MenuScreen.ChangeScreen(screen: MenuScreen.DifficultyScreen);
            }
            else if (!Classic)
            {
                MenuScreen.ChangeScreen(screen: MenuScreen.NetworkScreen);
            }
            else
            {
                // TwoPlayer is set before Initilize, which receives only the first player's index.
                Game1.ClassicGame.TwoPlayer = !first;
                Game1.ClassicGame.Initilize(Game1.GameHelper.FirstPlayerIndex);
                // One player switches to game mode and picks a difficulty; two players go on to
                // the second player's start screen first.
                if (first)
                {
                    Game1.ClassicGame.ChangeToGameMode();
                    MenuScreen.ChangeScreen(screen: MenuScreen.classicDifficultyScreen);
                }
                else
                    MenuScreen.ChangeScreen(screen: MenuScreen.Player2StartScreen);
            }
        }

        public override void Draw(GameTime gameTime, SpriteBatch Sprite)
        {
            Sprite.Draw(Background, Vector2.Zero, Color.White);
            // The overlay tells the classic and normal menus apart.
            Sprite.Draw(Classic ? GlobalResourceLibrary.ClassicOverlay : GlobalResourceLibrary.NormOverlay, Vector2.Zero, Color.White);
            MenuOptions.Draw(Sprite);
        }
    }
}
