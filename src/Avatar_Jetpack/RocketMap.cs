/*
 * Builds and draws a concrete map. LoadContent creates the sky, clouds, terrain, houses, trees and
 * billboards, and Update advances only the clouds. Draw renders the sky, terrain, billboards,
 * houses and trees in that order, switching blending per layer. Menu and game drawing share the
 * same Draw, and clouds are drawn separately through DrawClouds.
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
    public class RocketMap : GameMap
    {
        /// <summary>
        /// These are static so other classes can reach them through the type, as AvatarCamera does
        /// for terrain heights. They stay null until LoadContent runs, so any such access must come
        /// after it.
        /// </summary>
        public static CloudSystemManager cloudManager;
        public static TreeManager Trees;
        public static TerrainManager GameTerrain;
        public static BillboardManager billboardManager;
        public  static HouseModelManager houseManager;
        public void LoadContent(ContentManager Content)
        {
            GameSky = new SkyManager();
            GameSky.LoadContent(Content, 0);
            cloudManager = new CloudSystemManager(Content, 0);

            //load everything related to the ground here
            GameTerrain = new TerrainManager();
            GameTerrain.LoadTerrain(Content, Game1.graphics, 0);

            houseManager = new HouseModelManager();
            houseManager.LoadContent(Content);

            Trees = new TreeManager(Content.Load<InstancedModel>("BoTree/NewTree/NewTree"), Content.Load<InstancedModel>("BoTree/NewTree/StumpAndLog"), Content);

            // Created after the terrain and trees because LoadBillBoards receives both.
            billboardManager = new BillboardManager();
            billboardManager.LoadBillBoards(Content, GameTerrain, Trees);
        }
        

        public override void Update(GameTime gameTime, AvatarCamera cam)
        {
            cloudManager.Update(gameTime);
        }

        public override void CheckPlayerCollision(AvatarPlayer Play)
        {
        }

        public override void Draw(GameTime gameTime, AvatarCamera cam)
        {
            // Blending is on for the sky, then off for the terrain, billboard predraw and houses.
            Game1.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            
           
            GameSky.Draw(gameTime, cam);
            
            Game1.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
            GameTerrain.Draw(cam);
            billboardManager.PredrawBillboards(cam);
            houseManager.Draw(cam);
            
            // Turning blending off and straight back on leaves it enabled for the trees.
            Game1.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
            //draw non blended trees here using the renderer billboard manager and the tree manager
            //have a submodule for each 'new model'
            Game1.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            Trees.DrawTrees(cam);
        }
        public override void DrawMenu(GameTime gameTime, AvatarCamera cam)
        {
            Draw(gameTime, cam);
        }
        public override void DrawGame(GameTime gameTime, AvatarCamera cam)
        {
            Draw(gameTime, cam);
        }

        public override void DrawClouds(GameTime gameTime,AvatarCamera cam)
        {
            cloudManager.Draw(gameTime, cam);
        }
        
    }
}
