/*
 * Shows a waiting screen while the network manager searches for or sets up a game. Each Update
 * marks the 3D game as a network game and runs Game1.networkManager's menu step. B or Back sets
 * NetworkManager.LookingForEmptyGames and returns to the previous menu screen. Draw reads that
 * same static flag to choose which overlay appears over a spinning arrow.
 */
#region usings
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Avatar_Jetpack;
using ExcapeFromJerseyShore;
using TeltaRix;
#endregion


namespace Avatar_Jetpack.GameScreens.MenuScreens
{
    public class ChooseNetworkGameScreen : GameScreen
    {
        /// <summary>
        /// The arrow is drawn at UnderlayPosition on screen and rotates about UnderlayOrigin, a
        /// point given in the arrow texture's own pixels.
        /// </summary>
        Vector2 UnderlayPosition = new Vector2(640, 507),
                UnderlayOrigin = new Vector2(62, 67);
        /// <summary>
        /// Decreased by 0.1 radians on every Draw call, so the spin speed follows the draw rate
        /// rather than game time.
        /// </summary>
        float UnderlayRotation = 0;

        Texture2D Background,UnderLay,Overlay,CreateOverlay;

        public override void LoadContent(ContentManager Content)
        {
           
            CreateOverlay = Content.Load<Texture2D>(@"Menu/CreatingOverlay");
            UnderLay = Content.Load<Texture2D>(@"Menu/LoadingArrow");
            Overlay = Content.Load<Texture2D>(@"Menu/SearchingOverlay");
            Background = Content.Load<Texture2D>(@"Menu/SearchingBackground");

        }

        /// <summary>
        /// Game screens are updated here - NO INPUT HAS BEEN COLLECTED AT THIS POINT
        /// </summary>
        /// <param name="gameTime">GameTime</param>
        public override void Update(GameTime gameTime)
        {

            MainGame.Camera.UpdateMenu();
            if (Game1.GameHelper.CheckInput(Buttons.B) || Game1.GameHelper.CheckInput(Buttons.Back))
            {

                // Reset to true before leaving, so the next visit starts with Overlay drawn rather
                // than CreateOverlay.
                NetworkManager.LookingForEmptyGames = true;
                MenuScreen.LastScreen();
            }

            // These two calls run every frame, including the frame on which Back was pressed.
            _3DGameManager.NetworkGame = true;
            Game1.networkManager.UpdateNetworkingMenu();
        }

        /// <summary>
        /// No selection is made on this screen.
        /// </summary>
        public void MakeSelection()
        {

        }

        /// <summary>
        /// Normal draw call for game screen.
        /// </summary>
        /// <param name="gameTime">GameTime</param>
        /// <param name="Sprite">SpriteBatch for drawing</param>
        public override void Draw(GameTime gameTime, SpriteBatch Sprite)
        {

            Sprite.Draw(Background, Vector2.Zero, Color.White);

            // WrapAngle keeps the angle passed to Draw between -π and π, while the field itself
            // keeps decreasing.
            Sprite.Draw(UnderLay,UnderlayPosition,null,Color.White,MathHelper.WrapAngle(UnderlayRotation-=.1f),UnderlayOrigin,1.0f,SpriteEffects.None,0);
            Sprite.Draw(NetworkManager.LookingForEmptyGames ? Overlay : CreateOverlay, Vector2.Zero, Color.White);

        }


    }
}
