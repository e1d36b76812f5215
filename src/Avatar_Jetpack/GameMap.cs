/*
 * Base type for a playable map. The camera-aware update and draw hooks and the player collision
 * check are virtual and empty, so a map does only what its subclass overrides, and GameSky is left
 * for that subclass to create.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using InstancedModelSample;
using AvatarHotDog;
using ExcapeFromJerseyShore;
using Particle3DSample;
namespace Avatar_Jetpack 
{
    public class GameMap
    {
        public SkyManager GameSky;
        public float MinY = 2;
        /// <summary>
        /// Overriding is optional; the base version does nothing.
        /// </summary>
        public virtual void CheckPlayerCollision(AvatarPlayer Play)
        {
        }
        public virtual void Update(GameTime gameTime, AvatarCamera cam)
        {
        }
        public virtual void Draw(GameTime gameTime, AvatarCamera cam)
        {
        }
        public virtual void DrawMenu(GameTime gameTime, AvatarCamera cam)
        {
        }
        public virtual void DrawGame(GameTime gameTime, AvatarCamera cam)
        {
        }
        public virtual void DrawClouds(GameTime gameTime, AvatarCamera cam)
        {
        }
        public virtual void DrawMenuOverlay(SpriteBatch sprite)
        {
        }
    }
}
