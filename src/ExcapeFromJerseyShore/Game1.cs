#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Avatar_Jetpack;
using KiloWatt.Runtime.Support;
using TeltaRix;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using AvatarHotDog;
using BloomPostprocess;
using CustomAvatarAnimationSample;

#endregion

namespace ExcapeFromJerseyShore
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// The graphics device manager is created in the constructor so that the back-buffer and
        /// device settings below apply when the device is first made.
        /// </summary>
        public static GraphicsDeviceManager graphics;
        public static SpriteBatch spriteBatch;
        /// <summary>
        /// The top screen is the only one updated and drawn. Update peeks without a count check, so
        /// the stack must never be empty after LoadContent.
        /// </summary>
        public static Stack<GameScreen> GameScreenStack = new Stack<GameScreen>();
        public static Singleton GameHelper = null;
        public static GlobalResourceLibrary ModelLibrary;
        public static Store TheStore;
        public static bool EverythingLoaded = false;
        public static HighScoreManager HSManager;
        public static SpriteEffectsManager SpriteEffects;
        public static IntroScreen Introscreen;
        public static MenuScreen MainMenuScreen;
        public static MainGame MainGameScreen;
        public static FadeTransition transition;
        public static SoundManager soundManager;
        public static ThreadPoolComponent multiThreading = null;
        public static BloomPostprocess.BloomComponent Bloom;
        public static CustomAvatarAnimationSample.BowMan1 ClassicGame;
        public static NetworkManager networkManager;
        public bool Networked = false;
        /// <summary>
        /// LoadEverything loads everything through this manager. Only the intro screen and the fade
        /// transition use Content.
        /// </summary>
        public static ContentManager offThreadContent;
        public static Game1 game;
        public Game1()
            : base()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8;
            graphics.MinimumPixelShaderProfile = ShaderProfile.PS_2_0;
            // 1280x720 back buffer. HUD and menu positions are written in these pixels, with 640
            // as the horizontal centre.
            graphics.PreferredBackBufferHeight = 720;
            graphics.PreferredBackBufferWidth = 1280;

            offThreadContent = new ContentManager(Services, "Content");
            this.Content.RootDirectory = "Content";

            multiThreading = new ThreadPoolComponent(this);
            Components.Add(multiThreading);
            Components.Add(new GamerServicesComponent(this));

            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            GameHelper = new Singleton();
            Introscreen = new IntroScreen();
            MainMenuScreen = new MenuScreen();
            TheStore = new Store();
            SpriteEffects = new SpriteEffectsManager();
            MainGameScreen = new MainGame();
            ModelLibrary = new GlobalResourceLibrary();
            HSManager = new HighScoreManager();
            soundManager = new SoundManager();
            // This is set before LoadContent runs, because LoadEverything passes it to
            // HSManager.Initilize.
            game = this;
            Bloom = new BloomComponent(this);
            networkManager = new NetworkManager();
            networkManager.Initilize();
            // base.Initialize calls LoadContent, so every object created above must exist before
            // this call.
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // This needs the SpriteBatch and the device, so it is built here rather than in
            // Initialize.
            ClassicGame = new CustomAvatarAnimationSample.BowMan1(spriteBatch, GraphicsDevice);
            Introscreen.LoadContent(Content);
            transition = new FadeTransition(Content);
            // The intro screen is pushed before loading starts, so the first Update always has a
            // screen to peek at.
            GameScreenStack.Push(Introscreen);
            LoadEverything();
        }
        public static void LoadEverything()
        {
            // This stays false until every step below has finished. If any step throws, it is
            // never set to true.
            EverythingLoaded = false;
            Bloom.LoadContent(offThreadContent);
            soundManager.LoadContent(offThreadContent);
            ModelLibrary.Load(offThreadContent);
            ClassicGame.LoadContent(offThreadContent);
            // The main game is initialised before its content is loaded.
            MainGameScreen.Initilize();
            MainGameScreen.LoadContent(offThreadContent);
            MainMenuScreen.LoadContent(offThreadContent);
            SpriteEffects.LoadMovieInstances(offThreadContent);
            HSManager.Initilize(game, offThreadContent);

            EverythingLoaded = true;
        }
        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Peek throws on an empty stack, and LastScreen never pops the bottom screen.
            if (GameScreenStack.Peek().Quit)
            {
                // Shutdown ends in Exit whether or not any step throws.
                try
                {
                    multiThreading.Enabled = false;
                    multiThreading.Dispose();
                    // hsc is created only by InitilizeHSCompotent. If that never ran, this throws
                    // and the catch still exits.
                    HSManager.hsc.Dispose();
                    multiThreading = null;
                    HSManager = null;
                    // network (All)
                    IAsyncResult Junkarino = null;
                    NetworkSession.EndFind(Junkarino);
                    NetworkSession.EndJoin(Junkarino);
                    NetworkSession.EndCreate(Junkarino);
                    this.Exit();
                }
                catch (Exception)
                {
                    this.Exit();
                }
            }
            else
            {
                GameHelper.Update();
                if (GameScreenStack.Count > 0)
                {
                    GameScreenStack.Peek().Update(gameTime);

                }
            }
            // The fade keeps running on every frame, including the one that quits.
            transition.Update();
            base.Update(gameTime);

        }
        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);

            if (GameScreenStack.Count > 0)
            {

                GameScreenStack.Peek().Draw(gameTime, spriteBatch);

            }
            // The fade is drawn after the screen so that it covers it.
            transition.Draw(spriteBatch);
            base.Draw(gameTime);
        }
        /// <summary>
        /// On sign-in, the avatar is reloaded for each player slot that uses the signing gamer's
        /// pad. A random avatar is used when theirs is invalid. Any exception is swallowed.
        /// </summary>
        private void SignedInGamer_SignedIn(object sender, SignedInEventArgs e)
        {
            try
            {
                // Is this person for player1?
                if (_3DGameManager.Player1.Gamer.playerIndex == e.Gamer.PlayerIndex)
                {
                    // Update avatar
                    if (e.Gamer.Avatar.IsValid)
                    {
                        _3DGameManager.Player1.Gamer.LoadAvatar(e.Gamer.Avatar);
                    }
                    else
                    {
                        // The avatar is invalid
                        _3DGameManager.Player1.Gamer.LoadAvatar(AvatarDescription.CreateRandom());
                    }
                }
                // Is this person for player2 and not player1 aswell?
                if (_3DGameManager.Player2.Gamer.playerIndex == e.Gamer.PlayerIndex)
                {
                    // Do not update avatar if we have already logged them in as player1
                    if (_3DGameManager.Player2.Gamer.playerIndex != _3DGameManager.Player1.Gamer.playerIndex)
                    {
                        // Update avatar
                        if (e.Gamer.Avatar.IsValid)
                        {
                            _3DGameManager.Player2.Gamer.LoadAvatar(e.Gamer.Avatar);
                        }
                        else
                        {
                            // The avatar is invalid
                            _3DGameManager.Player2.Gamer.LoadAvatar(AvatarDescription.CreateRandom());

                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// On sign-out, a matching slot gets a random avatar. If both slots share the pad index,
        /// both are replaced.
        /// </summary>
        private void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
        {
            try
            {
                if (_3DGameManager.Player1.Gamer.playerIndex == e.Gamer.PlayerIndex)
                {
                    _3DGameManager.Player1.Gamer.LoadAvatar(AvatarDescription.CreateRandom());
                }

                if (_3DGameManager.Player2.Gamer.playerIndex == e.Gamer.PlayerIndex)
                {
                    _3DGameManager.Player2.Gamer.LoadAvatar(AvatarDescription.CreateRandom());
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// The bottom screen is never popped, so Peek in Update and Draw always has a screen.
        /// </summary>
        public static void LastScreen()
        {
            if (GameScreenStack.Count > 1)
                GameScreenStack.Pop();
        }
        /// <summary>
        /// The current screen stays underneath and comes back on LastScreen. Nothing stops the same
        /// screen from being pushed twice.
        /// </summary>
        public static void ChangeScreen(GameScreen Screen)
        {
            GameScreenStack.Push(Screen);
        }
    }
}
