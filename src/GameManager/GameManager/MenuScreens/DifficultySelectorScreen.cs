/*
 * Lets the player pick Easy, Med or Hard from three tall option rectangles. Every Update keeps the
 * menu camera on index 1, advances the option manager and handles back and confirm. It then sets
 * HouseModelManager.windmillspeed from the highlighted option, so the windmill speed changes as
 * the player moves through the list. MakeSelection sends the difficulty to the classic game or to
 * the main game manager, depending on the Classic flag, and fades to that game.
 */
#region usings
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Avatar_Jetpack;
using System.IO.IsolatedStorage;
using TeltaRix;
using ExcapeFromJerseyShore;
#endregion

namespace Avatar_Jetpack.GameScreens.MenuScreens
{
    public class DifficultySelectorScreen : GameScreen
    {

        /// <summary>
        /// When true, MakeSelection sets the difficulty on Game1.ClassicGame and fades to it,
        /// skipping the main-game path.
        /// </summary>
        public bool Classic;    //the classic game's difficulty screen
        private Texture2D Background;
        private MenuScreenOptionManger MenuOptions;
        
        public override void LoadContent(ContentManager Content)
        {
            List<string> options = new List<string>();
            options.Add("Easy");
            options.Add("Med");
            options.Add("Hard");                        

            List<Rectangle> Rects = new List<Rectangle>();

            for (int i = 0; i < options.Count; i++)
            {
                // Each rectangle is 139 pixels tall, starting at y = 245, so the third option (i =
                // 2) starts at y = 523.
                Rects.Add(new Rectangle(538, 245 + (i * 139), 223, 139));

            }

            MenuOptions = new MenuScreenOptionManger(GlobalResourceLibrary.DifficultyUnselected, GlobalResourceLibrary.DifficultySelected, Rects, GlobalResourceLibrary.Font);
            Background = Content.Load<Texture2D>(@"Menu/DifficultyBackground");
        }

        /// <summary>
        /// Game screens are updated here - NO INPUT HAS BEEN COLLECTED AT THIS POINT
        /// </summary>
        /// <param name="gameTime">GameTime</param>
        public override void Update(GameTime gameTime)
        {
            MainGame.Camera.UpdateMenu();
            // Reassigned on every frame, so the value holds for as long as this screen is updated.
            MainGame.Camera.MenuIndex = 1;
            MenuOptions.Update();
            
            if (Game1.GameHelper.CheckInput(Buttons.B) || Game1.GameHelper.CheckInput(Buttons.Back))
                MenuScreen.LastScreen();

            if (Game1.GameHelper.CheckInput(Buttons.A))
                MakeSelection();


            // Runs after MakeSelection on every frame, whether or not anything was confirmed; the
            // speeds rise from 0.003 for the first option to 0.02 for the third.
            switch (MenuOptions.OptionSelected())
            {
                //0
                case MenuScreenOptionManger.GenericOptions.FirstOption:
                    ExcapeFromJerseyShore.HouseModelManager.windmillspeed = 0.003f;
                    break;

                case MenuScreenOptionManger.GenericOptions.SecondOption:

                    ExcapeFromJerseyShore.HouseModelManager.windmillspeed = 0.01f;
                    break;
                case MenuScreenOptionManger.GenericOptions.ThirdOption:

                    ExcapeFromJerseyShore.HouseModelManager.windmillspeed = 0.02f;
                    break;
                
                

            }

        }

        /// <summary>
        /// Menu selection is made based on the selected option
        /// There are three possible selections
        /// </summary>
        public void MakeSelection()
        {
            if (Classic)
            {
                // The selected enum value is cast to int and shifted up by one, whereas the
                // non-classic path passes 1, 2 and 3 explicitly for the same three options.
                Game1.ClassicGame.SetDifficulty((int)MenuOptions.OptionSelected() + 1);
                FadeTransition.Activate(Game1.ClassicGame);
                // Returning here keeps the main-game fade below from also firing.
                return;
            }
            try
            {
                switch (MenuOptions.OptionSelected())
                {
                    //0
                    case MenuScreenOptionManger.GenericOptions.FirstOption:
                        MainGame.GameManager.SetDifficulty(1);
                        break;

                    case MenuScreenOptionManger.GenericOptions.SecondOption:
                        MainGame.GameManager.SetDifficulty(2);
                        break;
                    case MenuScreenOptionManger.GenericOptions.ThirdOption:
                        MainGame.GameManager.SetDifficulty(3);
                        break;



                }
            
		    }
            catch (Exception e)
            {
                // After an exception this calls LastScreen, but execution still continues to the
                // fade into the main game below.
                Game1.LastScreen();
            }
            // Runs on every non-classic confirm, including when the selected option matches none
            // of the three cases and no difficulty is set.
            FadeTransition.Activate(Game1.MainGameScreen);

        }

       

        /// <summary>
        /// Normal draw call for game screen.
        /// </summary>
        /// <param name="gameTime">GameTime</param>
        /// <param name="Sprite">SpriteBatch for drawing</param>
        public override void Draw(GameTime gameTime, SpriteBatch Sprite)
        {
            Sprite.Draw(Background, Vector2.Zero, Color.White);
            MenuOptions.Draw(Sprite);

        }


    }
}
