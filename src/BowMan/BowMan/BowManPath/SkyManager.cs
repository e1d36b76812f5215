/*
 * Holds one SkyBox, which LoadContent creates and loads for the given map type and Draw forwards
 * to, so LoadContent must come first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ExcapeFromJerseyShore;
using Microsoft.Xna.Framework.Content;

namespace Avatar_Jetpack
{
    public class SkyManager
    {
        SkyBox Sky;

        public void LoadContent(ContentManager Content, int MapType)
        {
            Sky = new SkyBox();
            Sky.LoadContent(Content, MapType);
           
        }

        
        
        public void Draw(GameTime gameTime, AvatarCamera Camera)
        {
            Sky.Draw(gameTime, Camera);
        }

      
    }
}
