/*
 * Base class for screens: LoadContent, Update and Draw are empty virtual hooks that subclasses
 * override, and Quit is a flag that starts false.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Avatar_Jetpack
{
    public class GameScreen
    {
        public bool Quit = false;

        public virtual void LoadContent(ContentManager Content)
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        public virtual void Draw(GameTime gameTime, SpriteBatch Sprite)
        {
        }
    }
}
