/*
 * Runs the main menu. LoadContent builds five stacked hit rectangles for a MenuScreenOptionManger.
 * Update advances that manager and then reads back and confirm input. MakeSelection maps the
 * option the manager reports as selected to a screen change or to quitting. Draw layers the
 * background, the shared main overlay and finally the options.
 */
#region usings
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Avatar_Jetpack;
using TeltaRix;
using ExcapeFromJerseyShore;
using Microsoft.Xna.Framework.GamerServices;
#endregion

namespace Avatar_Jetpack.GameScreens.MenuScreens
{
    public class MainMenuScreen : GameScreen
    {
        private MenuScreenOptionManger MenuOptions;


        

        private Texture2D MainMenuBackground,MenuAButton;



        /// <summary>
        /// Loads the content going into the menu this includes 
        /// song and sound loading.
        /// </summary>
        /// <param name="Content">ContentManager</param>
        public override void LoadContent(ContentManager Content)
        {
            //Create the Options for this Screen
             List<string> options = new List<string>();
            // Only the Count of this list is used, to size the rectangle list; the strings
            // themselves are never passed to the option manager.
            options.Add("Play Game");
            options.Add("Play Classic");
            options.Add("VelleVex");
            options.Add("High Scores");
            options.Add("Quit");

            List<Rectangle> Rects = new List<Rectangle>();

            for (int i = 0; i < options.Count; i++)
            {
                // Rectangles stack down from y = 250 in 37-pixel steps, so the fifth option (i =
                // 4) spans y 398 to 435, each 275 pixels wide from x = 500.
                Rects.Add(new Rectangle(500, 250 + (i*37), 275 , 37));                          

            }

             MenuOptions = new MenuScreenOptionManger(GlobalResourceLibrary.MainMenuUnselected, GlobalResourceLibrary.MainMenuSelected  , Rects, GlobalResourceLibrary.Font);
            
            
            
            MainMenuBackground = Content.Load<Texture2D>(@"Menu/MenuBackground");
        }

        /// <summary>
        /// Game screens are updated here - NO INPUT HAS BEEN COLLECTED AT THIS POINT
        /// </summary>
        /// <param name="gameTime">GameTime</param>
        public override void Update(GameTime gameTime)
        {

            // Updated before input is checked, so MakeSelection reads the selection as it stands
            // after this frame's update.
            MenuOptions.Update();
            //cya input
            if (Game1.GameHelper.CheckInput(Buttons.Back) || Game1.GameHelper.CheckInput(Keys.B))
                FadeTransition.ActivateBack();
            // Keyboard Enter and pad A both confirm, just as pad Back and keyboard B both trigger
            // the back fade above.
            if (Game1.GameHelper.CheckInput(Keys.Enter)
                    || Game1.GameHelper.CheckInput(Buttons.A))
                MakeSelection();

            MainGame.Camera.UpdateMenu();
        }

        /// <summary>
        /// Menu selection is made based on the selected option
        /// </summary>
        public void MakeSelection()
        {
            // Any exception thrown while choosing or changing screens sends the game to the
            // previous screen through Game1.LastScreen instead of propagating.
            try
            {

                switch (MenuOptions.OptionSelected())
                {
                    //0
                    case MenuScreenOptionManger.GenericOptions.FirstOption:
                        MenuScreen.ChangeScreen(screen: MenuScreen.SelectTypeScreen);
                        break;

                    case MenuScreenOptionManger.GenericOptions.SecondOption:
                        MenuScreen.ChangeScreen(screen: MenuScreen.classicSelectTypeScreen);
                        break;
                    case MenuScreenOptionManger.GenericOptions.ThirdOption:
                        // In trial mode the third option leads to TrialScreen instead of HSScreen.
                        if (Guide.IsTrialMode)
                            MenuScreen.ChangeScreen(screen: MenuScreen.TrialScreen);
                        else
                            MenuScreen.ChangeScreen(screen: MenuScreen.HSScreen);

                        break;
                    //3
                    case MenuScreenOptionManger.GenericOptions.ForthOption:
                         
                        MenuScreen.ChangeScreen(screen: MenuScreen.SBScreen);
                        break;
                    //4
                    case MenuScreenOptionManger.GenericOptions.FifthOption:
                        // Sets the Quit flag rather than exiting directly here.
                        Quit = true;
                        break;
                    // The sixth and seventh options have no rectangle in this menu's list of five,
                    // and do nothing if the manager reports them.
                    case MenuScreenOptionManger.GenericOptions.SixthOption:
                        break;
                    case MenuScreenOptionManger.GenericOptions.SeventhOption:
                        break;
                   
                }
            }
            catch (Exception e)
            {
                Game1.LastScreen();
            }

        }

        

        /// <summary>
        /// Normal draw call for game screen.
        /// </summary>
        /// <param name="gameTime">GameTime</param>
        /// <param name="Sprite">SpriteBatch for drawing</param>
        public override void Draw(GameTime gameTime, SpriteBatch Sprite)
        {
            Sprite.Draw(MainMenuBackground, Vector2.Zero, Color.White);

            // Drawn after the background and before the options, so the options appear on top of
            // both.
            Sprite.Draw(GlobalResourceLibrary.MainOverlay , Vector2.Zero, Color.White);


            MenuOptions.Draw(Sprite);

        }


    }
}
