using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Particle3DSample;
using InstancedModelSample;
using AvatarHotDog;
using ExcapeFromJerseyShore;
namespace Avatar_Jetpack { 
public class ParticleEffectManager 
    {
        // the particle system encapsulates the CPU work to handle all of the particles,
        // as well as the graphics device interop necessary to draw those particles
        // to the screen.  This requires several resources which also need to be loaded.
        Particle3DSample.ParticleSystem MissileSmokePlumeParticles;
        private Particle3DSample.ParticleSystem VortexParticles;
        private Particle3DSample.ParticleSystem ExplosionParticles;
        private Particle3DSample.ParticleSystem VolcanoParticles;

        Effect particleEffect;
        /// <summary>
        /// Static, so one index is shared by every instance. It picks which of the four player-one
        /// trail systems AddArrowTrail writes to and must stay within 0..3.
        /// </summary>
        static public int Player1TrailIndex = 0;
        static public int Player2TrailIndex = 0;
        public ArrowTrailParticleSystem[] Player1Trails;
        public ArrowTrailParticleSystem[] Player2Trails;

        /// <summary>
        /// Must run before any Update, Draw or Add call, because the trail arrays and particle
        /// systems stay null until it does.
        /// </summary>
        public void InitilizeParticleStuff(ContentManager Content)
        {
            particleEffect = Content.Load<Effect>("ParticleEffects/particle");
            // The loops below hard-code four, so resizing these arrays means changing every loop
            // too.
            Player1Trails = new ArrowTrailParticleSystem[4];
            Player2Trails = new ArrowTrailParticleSystem[4];
            for (int i = 0; i < 4; i++)
            {
                Player1Trails[i] = new ArrowTrailParticleSystem(Content);
                Player2Trails[i] = new ArrowTrailParticleSystem(Content);
            }
            MissileSmokePlumeParticles = new MissileSmokePlumeParticleSystem(Content);
            VortexParticles = new VortexParticleSystem(Content);
            ExplosionParticles = new ExplosionParticleSystem(Content);
            VolcanoParticles = new VolcanoParticleSystem(Content);
            VolcanoParticles.Initialize();
            MissileSmokePlumeParticles.Initialize();
            for (int i = 0; i < 4; i++)
            {
                Player1Trails[i].Initialize();
                Player2Trails[i].Initialize();
            }
            VortexParticles.Initialize();
            ExplosionParticles.Initialize();
        }

        public void Update(GameTime gameTime)
        {
            
        }
        public void UpdateP1(GameTime gameTime)
        {
            // All four trails are updated, not only the current index, so particles from earlier
            // arrows keep ageing.
            for (int i = 0; i < 4; i++)
            {
                Player1Trails[i].Update(gameTime);
            }
        }
        public void UpdateP2(GameTime gameTime)
        {
            for (int i = 0; i < 4; i++)
            {
                Player2Trails[i].Update(gameTime);
            }
        }
        public void Draw(AvatarCamera Cam,GameTime gameTime)
        {
            VolcanoParticles.SetParticleRenderStates(Game1.graphics.GraphicsDevice.RenderState);
            VolcanoParticles.ResetRenderStates();
        }
        /// <summary>
        /// Helper for drawing the first player's arrow trails.
        /// </summary>
        public void DrawP1(AvatarCamera Cam,GameTime gameTime)
        {
            // If we set the render states before calling each particle system's draw,
            // we avoid the cost of redundantly re-setting the states.
            
            Player1Trails[0].SetParticleRenderStates(Game1.graphics.GraphicsDevice.RenderState);
            // States were set once through element 0 for all four trails. Each trail still needs
            // the current camera before its own draw.
            for (int i = 0; i < 4; i++)
            {
                Player1Trails[i].SetCamera(Cam.View, Cam.Projection);
                Player1Trails[i].Draw(gameTime);
            }
            Player1Trails[0].ResetRenderStates();
        }
        public void DrawP2(AvatarCamera Cam, GameTime gameTime)
        {
            // If we set the render states before calling each particle system's draw,
            // we avoid the cost of redundantly re-setting the states.

            Player2Trails[0].SetParticleRenderStates(Game1.graphics.GraphicsDevice.RenderState);
            for (int i = 0; i < 4; i++)
            {
                Player2Trails[i].SetCamera(Cam.View, Cam.Projection);
                Player2Trails[i].Draw(gameTime);
            }
            Player2Trails[0].ResetRenderStates();
        }
        /// <summary>
        /// Add a trail particle for the first player's current arrow at the specified position.
        /// </summary>
        public void AddArrowTrail(ref Vector3 Position,ref Vector3 Velocity)
        {   
            // The trail particle gets zero velocity of its own, so it stays where the arrow
            // passed.
            Player1Trails[Player1TrailIndex].AddParticle(Position, Vector3.Zero);
        }
        /// <summary>
        /// Add a trail particle for the second player's current arrow at the specified position.
        /// </summary>
        public void AddArrowTrail2(ref Vector3 Position, ref Vector3 Velocity)
        {
            Player2Trails[Player2TrailIndex].AddParticle(Position, Vector3.Zero);
        }
        public void AddVortexSmoke(ref Vector3 Position, ref Vector3 Velocity)
        {
            VortexParticles.AddParticle(Position, Velocity);
        }
        /// <summary>
        /// Helper for drawing the missile smoke plume.  This one is very easy because
        /// we have the position and that's all.
        /// </summary>
        public void AddMissileSmoke(ref Vector3 Position)
        {
            MissileSmokePlumeParticles.AddParticle(Position, Vector3.Zero);
        }
        /// <summary>
        /// Every volcano particle starts with the same velocity, 20 units upward on Y.
        /// </summary>
        Vector3 Velo = new Vector3(0,20,00);
        public void AddVolcanoSmoke(ref Vector3 Position)
        {
            VolcanoParticles.AddParticle(Position, Velo);
        }

        public void AddExplosion(ref Vector3 Position)
        {
            // Four particles per call at one point, so each explosion uses four slots in the
            // explosion system.
            for (int i = 0; i < 4; i++)
            {
                ExplosionParticles.AddParticle(Position, Vector3.Zero);
            }
        }
    }
}
