#region Using Statements
using System.Collections.Generic;
using ExcapeFromJerseyShore;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
#endregion


namespace Avatar_Jetpack
{
    /// <summary>
    /// This class draws and updates the sprite effects, 
    /// but since it has no interaction with the user, input isnt needed.
    /// </summary>
    public class SpriteEffectsManager 
    {

        private List<MovieInstance> RockExplosions = new List<MovieInstance>();
        private List<MovieInstance> Explosions = new List<MovieInstance>();
        private Texture2D RockExplosion;
        private Texture2D ExplosionTexture;


        /// <summary>
        /// Loads the movie instances; currently nothing is loaded.
        /// </summary>
        /// <param name="Content"></param>
        public void LoadMovieInstances(ContentManager Content)
        {
        }


        /// <summary>
        /// UPDATE THESE MUTHAFUKERS
        /// </summary>
        /// <param name="gameTime">GameTime</param>
        /// <param name="Cam">AvatarCamera</param>
        public void Update(GameTime gameTime, AvatarCamera Cam)
        {
            for (int i = 0; i < RockExplosions.Count; i++)
            {
                if (!RockExplosions[i].done)
                {
                    // Project maps the world-space Offset to screen space through the camera. The
                    // world matrix is identity because Offset is already in world space. Entries
                    // marked done are skipped but stay in the list.
                    Vector3 pos = Game1.graphics.GraphicsDevice.Viewport.Project(RockExplosions[i].Offset, Cam.Projection, Cam.View, Matrix.Identity);
                    RockExplosions[i].Update(gameTime, pos);
                }
            }

            for (int i = 0; i < Explosions.Count; i++)
            {
                if (!Explosions[i].done)
                {
                    Vector3 pos = Game1.graphics.GraphicsDevice.Viewport.Project(Explosions[i].Offset, Cam.Projection, Cam.View, Matrix.Identity);
                    Explosions[i].Update(gameTime, pos);
                }
            }
        }

        /// <summary>
        /// DRAW THESE MUTHAFUCKAS
        /// </summary>
        /// <param name="spriteBatch">SpriteBatch</param>
        public void Draw(SpriteBatch spriteBatch)
        {
            // This draws with the rectangles computed in Update, so Update must run first. The
            // caller must have Begin called on the SpriteBatch.
            for (int i = 0; i < RockExplosions.Count; i++)
            {
                if (!RockExplosions[i].done)
                    spriteBatch.Draw(RockExplosions[i].Sprite, RockExplosions[i].destinationRect, RockExplosions[i].sourceRect, Color.White);
            }
            for (int i = 0; i < Explosions.Count; i++)
            {
                if (!Explosions[i].done)
                    spriteBatch.Draw(Explosions[i].Sprite, Explosions[i].destinationRect, Explosions[i].sourceRect, Color.White);
            }
        }

        /// <summary>
        /// Wrapper to add new explosion
        /// </summary>
        /// <param name="Pos">Vector3: World Position</param>
        public void AddRockExplosion(Vector3 Pos)
        {
            // Both wrappers send the explosion to the particle manager, and the movie lists are
            // left untouched. Pos is a value-type parameter, so passing it by ref cannot change
            // the caller's vector.
            MainGame.particleManager.AddExplosion(ref Pos);
        }
        /// <summary>
        /// Wrapper to add new explosion
        /// </summary>
        /// <param name="Pos">Vector3: World Position</param>
        public void AddExplosion(Vector3 Pos)
        {
            MainGame.particleManager.AddExplosion(ref Pos);
        }
    }
}
