/*
 * Runs the whole menu as a static stack of screens: only the top screen is updated and drawn.
 * LoadContent creates and loads each screen once and starts the stack at the main menu. Screens
 * move between one another through ChangeScreen and LastScreen. Each frame also updates the
 * background bow game and the map. In a network game the network manager is updated first.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ExcapeFromJerseyShore;
using Avatar_Jetpack.GameScreens.MenuScreens;

namespace Avatar_Jetpack
{
    /// <summary>
    /// The main menu: a stack of menu screens over the 3D map and the AI archers' battle.
    /// </summary>
    public class MenuScreen : GameScreen
    {
        /// <summary>
        /// These are static so any menu screen can push or pop without holding a reference to this
        /// one.
        /// </summary>
        public static Stack<GameScreen> MenuScreenStack = new Stack<GameScreen>();
        public static GameScreen MMScreen, SelectTypeScreen, classicSelectTypeScreen, TrialScreen, HSScreen, SBScreen,
                                 DifficultyScreen, classicDifficultyScreen, NetworkScreen, Player2StartScreen;
        public static MenuBowGame BowGame;

        /// <summary>
        /// No check for duplicates: the same screen can be pushed more than once, and each push
        /// needs a matching LastScreen.
        /// </summary>
        public static void ChangeScreen(GameScreen screen)
        {
            MenuScreenStack.Push(screen);
        }

        public static void LastScreen()
        {
            // The bottom screen is never popped, so Peek always has a screen to return.
            if (MenuScreenStack.Count > 1)
                MenuScreenStack.Pop();
        }

        public override void LoadContent(ContentManager Content)
        {
            MMScreen = new MainMenuScreen();
            SelectTypeScreen = new GameTypeScreen();
            // The same screen type serves the classic path, set apart by its Classic flag.
            classicSelectTypeScreen = new GameTypeScreen { Classic = true };
            TrialScreen = new TrialModeScreen();
            HSScreen = new HighScoresScreen();
            SBScreen = new VelleVexScreen();
            DifficultyScreen = new DifficultySelectorScreen();
            classicDifficultyScreen = new DifficultySelectorScreen { Classic = true };
            NetworkScreen = new ChooseNetworkGameScreen();
            Player2StartScreen = new ClassicPlayer2StartScreen();
            foreach (GameScreen screen in new GameScreen[] { MMScreen, SelectTypeScreen, classicSelectTypeScreen, TrialScreen, HSScreen,
                                                             SBScreen, DifficultyScreen, classicDifficultyScreen, NetworkScreen, Player2StartScreen })
                screen.LoadContent(Content);

            // A fresh stack means reloading content does not leave old screens under the main
            // menu.
            MenuScreenStack = new Stack<GameScreen>();
            ChangeScreen(MMScreen);

            BowGame = new MenuBowGame();
            BowGame.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            //sessions only raise their events (GamerJoined starts the match) in NetworkSession.Update
            if (_3DGameManager.NetworkGame)
            {
                Game1.networkManager.Update(gameTime);
                // If the network update put another screen on top of the game stack, this menu
                // stops for the frame.
                if (Game1.GameScreenStack.Peek() != this)
                    return;
            }

            MenuScreenStack.Peek().Update(gameTime);
            // The menu's Quit mirrors whichever screen is on top.
            Quit = MenuScreenStack.Peek().Quit;

            BowGame.Update();
            MainGame.Map.Update(gameTime, MainGame.Camera);
        }

        public override void Draw(GameTime gameTime, SpriteBatch Sprite)
        {
            // The 3D scene, bow game, flags and clouds are drawn first, and the 2D menu goes over
            // them.
            MainGame.ActiveMap.DrawMenu(gameTime, MainGame.Camera);
            BowGame.Draw(MainGame.Camera);
            BowGame.DrawFlags(MainGame.Camera);
            MainGame.ActiveMap.DrawClouds(gameTime, MainGame.Camera);

            // SaveState restores the device states after End, keeping the sprite batch's changes
            // out of later 3D drawing.
            Sprite.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
            MenuScreenStack.Peek().Draw(gameTime, Sprite);
            Sprite.End();
        }
    }
}
