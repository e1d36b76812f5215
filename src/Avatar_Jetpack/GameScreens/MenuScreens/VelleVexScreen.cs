/*
 * Shows the box-art menu. LoadContent creates the background and the BoxArtManager, and each
 * Update first lays out and animates the boxes through SetBoxes, then maps input to manager calls.
 * Up steps the selected box's screenshots forward and down steps them back; left selects the next
 * index and right the previous one, which matches SetBoxes placing higher indexes on the left. B,
 * Back or the B key return through MenuScreen.LastScreen. Draw paints the background first so the
 * boxes land over it.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using static ExcapeFromJerseyShore.Game1;
#endregion

namespace Avatar_Jetpack.GameScreens.MenuScreens
{
    public class VelleVexScreen : GameScreen
    {
        BoxArtManager BoxManager;
        Texture2D Background;
        public override void LoadContent(ContentManager Content)
        {
            Background = Content.Load<Texture2D>("Marketing/Marketing Page Background");
            BoxManager = new BoxArtManager(Content);
        }

        public override void Update(GameTime gameTime)
        {
            BoxManager.SetBoxes();

            // Each direction accepts either thumbstick or the d-pad, and all the checks run on
            // every update, so opposite inputs in one frame both take effect.
            if(GameHelper.CheckInput(Buttons.LeftThumbstickUp) || GameHelper.CheckInput(Buttons.RightThumbstickUp) || GameHelper.CheckInput(Buttons.DPadUp))
            {
                BoxManager.NextScreenShot();
            }
            if (GameHelper.CheckInput(Buttons.LeftThumbstickDown) || GameHelper.CheckInput(Buttons.RightThumbstickDown) || GameHelper.CheckInput(Buttons.DPadDown))
            {
                BoxManager.PrevScreenShot();
            }
            if (GameHelper.CheckInput(Buttons.LeftThumbstickLeft) || GameHelper.CheckInput(Buttons.RightThumbstickLeft) || GameHelper.CheckInput(Buttons.DPadLeft))
            {
                BoxManager.NextBox();
            }
            if (GameHelper.CheckInput(Buttons.LeftThumbstickRight) || GameHelper.CheckInput(Buttons.RightThumbstickRight) || GameHelper.CheckInput(Buttons.DPadRight))
            {
                BoxManager.PreviousBox();
            }
            //now check if we just want to quit...
            if (GameHelper.CheckInput(Buttons.B) || GameHelper.CheckInput(Buttons.Back) || GameHelper.CheckInput(Keys.B))
            {
                MenuScreen.LastScreen();
            }
        }

        public override void Draw(GameTime gameTime, SpriteBatch Sprite)
        {
            Sprite.Draw(Background, Vector2.Zero, Color.White);
            BoxManager.Draw(Sprite);
        }
    }
}
