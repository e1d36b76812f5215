/*
 * A menu screen that loads and draws nothing; each update checks only for a B button press through
 * the shared input helper and, when it sees one, returns to the previous menu screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using ExcapeFromJerseyShore;

namespace Avatar_Jetpack.GameScreens.MenuScreens
{
    public class GameRulesScreen : GameScreen
    {

        public override void LoadContent(ContentManager Content)
        {
        }

        public override void Update(GameTime gameTime)
        {


            if (Game1.GameHelper.CheckInput(Buttons.B))
                MenuScreen.LastScreen();

        }

        public override void Draw(GameTime gameTime, SpriteBatch Sprite)
        {
            
        }
    }
}
