/*
 * Runs the main gameplay screen: it creates and loads the shared subsystems (map, game manager,
 * avatar animations, particles, font, camera), then updates and renders them each frame. The
 * fields are static so that other classes can reach these subsystems, and LoadContent must run
 * before Update or Draw. Update queues the avatar animation update as a task, then advances game
 * logic, the camera, high scores, the map, gamepad rumble and particles. Draw renders the scene
 * into a 1280x720 off-screen target, lays the previous frame over it at alpha blurAmount to leave
 * a motion trail, shows the result, and draws bloom, sprite effects and stats on top.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using ExcapeFromJerseyShore;
using AvatarHotDog;
using KiloWatt.Runtime.Support;
using MotionBlurSample;

namespace Avatar_Jetpack
{
    public class MainGame : GameScreen
    {
        public static RocketMap Map;

        public static GlobalAvatarAnimations AnimationManager;

        public static ParticleEffectManager particleManager;

        public static SpriteFont Font;


        public static GameMap ActiveMap;

        public static FPSCounter FPSCount;

        public static AvatarCamera Camera;

        public static AvatarPlayer MainPlayer;

        public static _3DGameManager GameManager;

        /// <summary>
        /// MainPlayer is created only here and not in LoadContent, so this must be called
        /// separately.
        /// </summary>
        public void Initilize()
        {
            MainPlayer = new AvatarPlayer();
        }
        public override void LoadContent(ContentManager Content)
        {
            Map = new RocketMap();
            Map.LoadContent(Content);
            ActiveMap = Map;

            FPSCount = new FPSCounter();

            GameManager = new _3DGameManager();
            GameManager.LoadContent(Content);

            AnimationManager = new GlobalAvatarAnimations();
            AnimationManager.Load(Content);
            particleManager = new ParticleEffectManager();

            particleManager.InitilizeParticleStuff(Content);

            Font = Content.Load<SpriteFont>("Font");

            Camera = new AvatarCamera();
            Camera.Initilize(Game1.graphics.GraphicsDevice);

            LoadScreenBlur(Content);


        }


        /// <summary>
        /// A hit drives both motors to full strength, and UpdateRumble then eases them back to
        /// zero.
        /// </summary>
        public static void GotHit() { LargeRumble = 1.0f; SmallRumble = 1.0f; }
        public static void FiredRocket() { SmallRumble = 0.4f; }
        public static void JetPackActive() {  }
        /// <summary>
        /// Motor strengths for SetVibration, from 0 (off) to 1 (full).
        /// </summary>
        public static float SmallRumble, LargeRumble;
        public override void Update(GameTime gameTime)
        {
           // The animation update is handed to Game1.multiThreading as a task on each frame rather
           // than called directly here.
           Game1.multiThreading.AddTask(new TaskFunction(MainGameThreadTask), null, null);
           
           GameManager.Update(gameTime);
          
            // While Space is held the camera stays still, so the keys can move scene models
            // instead.
            if (!Game1.GameHelper.KS.IsKeyDown(Keys.Space))
              Camera.MoveCamera();
            // High-score work runs only once hsc exists, and local info is looked up on each frame
            // once its storage is available.
            if (Game1.HSManager.hsc != null)
            {
                Game1.HSManager.Update(gameTime);
                Game1.HSManager.hsc.Enabled = true;
                if (Game1.HSManager.hsc.storage_ != null)
                {
                    Game1.HSManager.FindLocalInfo();
                  
                }
            }


            Map.Update(gameTime,Camera);
            UpdateRumble();
           particleManager.Update(gameTime);
        }
        public void MainGameThreadTask()
        {
            AnimationManager.Update();
        }

        public void UpdateRumble()
        {
            // Any exception from the vibration calls is discarded, so a gamepad failure never
            // interrupts Update.
            try
            {
                if (Game1.GameHelper.RumbleEnabled)
                {
                    // Each call moves both strengths 10% of the way toward zero, so after a hit
                    // 1.0 becomes 0.9, then 0.81, and is about 0.35 after ten frames.
                    SmallRumble = MathHelper.Lerp(SmallRumble, 0, 0.1f);
                    LargeRumble = MathHelper.Lerp(LargeRumble, 0, 0.1f);
                    GamePad.SetVibration(Game1.GameHelper.FirstPlayerIndex, LargeRumble, SmallRumble);
                }
                else
                {
                    GamePad.SetVibration(Game1.GameHelper.FirstPlayerIndex, 0, 0);
                }
            }
            catch (Exception)
            {
            }
        }

      
        Texture2D LastFrame;
        Texture2D CurrentFrame;
        RenderTarget2D BlurTarget;
        void LoadScreenBlur(ContentManager Content)
        {
            // The size is fixed at 1280x720 whatever the back buffer is, and a depth-stencil
            // buffer is included so the 3D scene can depth-test while drawing into it.
            BlurTarget = new RenderTarget2D(
                Game1.graphics.GraphicsDevice,
                1280,
                720,
             false,
            SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
        
            // CurrentFrame starts as the intro image, so the first Draw fades that image over the
            // scene before it holds real frames.
            CurrentFrame = Content.Load<Texture2D>("Intro/IntroScreen");
        }

        public static byte blurAmount = 0;
        public override void Draw(GameTime gameTime, SpriteBatch Sprite)
        {
            if (Game1.GameHelper.CheckInput(Keys.I))
            {
                if (blurAmount <= 250)
                    blurAmount += 5;
            }
            if (Game1.GameHelper.CheckInput(Keys.K))
            {
                if (blurAmount >= 5)
                    blurAmount -= 5;
            }

             // The whole scene goes into BlurTarget first, so it can be read back as a texture
             // afterwards.
             Game1.graphics.GraphicsDevice.SetRenderTarget(0,BlurTarget);
             Game1.graphics.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);
            
        
            ActiveMap.DrawGame(gameTime,Camera);


            GameManager.Draw(Camera);
            Game1.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
            particleManager.Draw(Camera, gameTime);
            GameManager.DrawParticles( Camera);

           ActiveMap.DrawClouds(gameTime, Camera);
           Sprite.Begin(SpriteBlendMode.AlphaBlend,SpriteSortMode.Deferred, SaveStateMode.SaveState);
           // Lays last frame's image over the new scene at alpha blurAmount: 0 hides it, and 255
           // covers the new scene completely.
           Sprite.Draw(CurrentFrame, Vector2.Zero, new Color(255,255,255,(int)blurAmount));
            Sprite.End();
           
            
            Game1.graphics.GraphicsDevice.SetRenderTarget(0, null);
            

          // The resolved image is shown now and also becomes the overlay for the next frame, which
          // is what makes the trail.
          CurrentFrame = BlurTarget.GetTexture();

          Game1.graphics.GraphicsDevice.Clear(Color.White);
          Sprite.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);

         

          Sprite.Draw(CurrentFrame, Vector2.Zero, Color.White);
          Sprite.End();

          // Bloom, sprite effects and stats are drawn after the back buffer is restored, so they
          // never enter BlurTarget and leave no trail.
          Game1.Bloom.Draw(gameTime);

          Sprite.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
          Game1.SpriteEffects.Draw(Sprite);
          GameManager.DrawStats(Sprite);
          Sprite.End();

           
          
           
        }
    }
}
