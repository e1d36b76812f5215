#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using KiloWatt.Runtime.Support;
using TeltaRix;
using AvatarHotDog;
using Avatar_Jetpack;
#endregion

namespace ExcapeFromJerseyShore
{
    /// <summary>
    /// Contains the logic of BowMan2. Most input and rendering calls are delegated to other classes.
    /// </summary>
    public class _3DGameManager
    {
        /// <summary>
        /// Camera states.
        /// </summary>
        public enum CameraState
        {
            Player1BehindArrowView = 0,
            Player2BehindArrowView = 1,
            InstantReplay = 2,
        }

        /// <summary>
        /// States of the match.
        /// </summary>
        public enum GameState
        {
            Pause = 0,
            GameOver = 1,
            OutOfArrows = 2,
            MiniGame = 3,
            Player1Turn = 4,
            Player2Turn = 5,
            ArrowFiring = 6,
        }

        // Player 1
        /// <summary>
        /// Player 1 data.
        /// </summary>        
        public static BoPlayer Player1;
        /// <summary>
        /// Player 2 data.
        /// </summary>            
        public static BoPlayer Player2;

        public static GameState CurrentGameState;
        /// <summary>
        /// Camera state (which way does it face).
        /// </summary>    
        public static CameraState CurrentCameraState;

        public static Arrow ActiveArrow;              //has the next arrow been fired?
        /// <summary>
        /// This start value is replaced by SetDifficulty, which ResetGame calls from LoadContent.
        /// </summary>
        public static Vector3 WindVelocity = new Vector3(-0.004f, 0, 0.004f);   //current wind velocity   

        public static int MaxWindSpeed = 800;         //maximum wind speed to be used 
        public static int MinWindSpeed = 100;         //minimum wind speed to be used 

        /// <summary>
        /// True while player 1 is the shooter of the current or most recent arrow. It stays set
        /// from the start of player 1's turn until his arrow lands. NextGameState flips it each
        /// time it leaves ArrowFiring, and collision, trails, particles, the power meter and the
        /// cameras all pick a player from it.
        /// </summary>
        public static bool Player1TurnLast;           //let us know who's turn it is
        public static HUD hud;                        //clearly not worth documenting (commenting :-p)

        private int CurrentDifficultyLevel = 0;

        public static bool FollowMode = false;   //switch between the two arrow camera modes (follow , and overhead)
        public static bool OverHeadMode = false;
        private static int FollowModeCount = 0;   //time before we can switch from overhead to following the arrow

        public static bool AfterFire = false;

        private Random windRand = new Random();

        public static StandAvatars standAvatars;      //our two dudes... Gamer 1 and Gamer 2.

        private GroundArrowI GroundArrows;             //manage arrows stuck in the ground
        private AvatarPlayer Gamer1;                    //store the first dude
        private AvatarPlayer Gamer2;                    //store the second dude
       
        public static List<Matrix> Player1Flags;      //test data for flags (currently not used :-p) 
        public static List<Matrix> Player2Flags;

        public static bool NetworkGame;
        private GameTime gameTime;                   //we'll save the GameTime for later in Draw

        private int NetworkPracticeCounter = 0;

        /// <summary>
        /// Only ever assigned from a state other than Pause.
        /// </summary>
        private GameState PausedGameState;           //what the state was of the game, pre-pause

        /// <summary>
        /// The state to return to from OutOfArrows; it is set only in DetermineEndOfGame.
        /// </summary>
        private GameState OutOfArrowResumeState;

        /// <summary>
        /// Prepare game data for the start of the match.
        /// </summary>        
        /// <param name="Content">ContentManager</param>         
        public void LoadContent(ContentManager Content)
        {
            hud = new HUD();                              //load the HUD
            hud.LoadContent(Content);                     //content for hud

            Player1 = new BoPlayer();                     //construct player 1
            Player2 = new BoPlayer();                     //construct player 2

            LoadFlags();                                   //debug test data for flags

            GroundArrows = new GroundArrowI(Content);      //load data handling arrows in the ground

            standAvatars = new StandAvatars();              //stands alone, under the Space Shuttle
            standAvatars.Load(Content);

            // Must come last, because it uses the players and GroundArrows created above.
            ResetGame(PlayerIndex.One, PlayerIndex.One);   //set the game up with a valid start state
        } 

        /// <summary>
        /// Hard coded flag positional data for testing.
        /// </summary>
        public void LoadFlags()
        {
            Player1Flags = new List<Matrix>();
            Player2Flags = new List<Matrix>();

            //first Player
            float Offset = 10.0f;
            float ShiftX = 210.0f;
            float ShiftZ = 160.0f;
            float ShiftY = 40.0f;
            
            // Player 1 flags sit at (170, 40, 200), (160, 40, 210) and (170, 40, 210); each vector
            // is built as (ShiftZ, ShiftY, ShiftX).
            Player1Flags.Add(Matrix.CreateScale(0.2f) * Matrix.CreateRotationY(0) *
                Matrix.CreateTranslation(new Vector3(ShiftZ + Offset, ShiftY, ShiftX - Offset)));

            Player1Flags.Add(Matrix.CreateScale(0.2f) * Matrix.CreateRotationY(0) *
                Matrix.CreateTranslation(new Vector3(ShiftZ, ShiftY, ShiftX)));

            Player1Flags.Add(Matrix.CreateScale(0.2f) * Matrix.CreateRotationY(0) *
                Matrix.CreateTranslation(new Vector3(ShiftZ + Offset, ShiftY, ShiftX)));

            //Second Player
            ShiftZ = 275.0f;
            ShiftX = 325.0f;
            Offset = 10.0f;


            // Player 2 flags are turned half a circle and sit at (285, 40, 315), (275, 40, 325)
            // and (285, 40, 325); ShiftY stays 40.
            Player2Flags.Add(Matrix.CreateScale(0.2f) * Matrix.CreateRotationY(MathHelper.Pi) *
                Matrix.CreateTranslation(new Vector3(ShiftZ + Offset , ShiftY, ShiftX  - Offset)));

            Player2Flags.Add(Matrix.CreateScale(0.2f) * Matrix.CreateRotationY(MathHelper.Pi) *
                Matrix.CreateTranslation(new Vector3(ShiftZ, ShiftY, ShiftX)));

            Player2Flags.Add(Matrix.CreateScale(0.2f) * Matrix.CreateRotationY(MathHelper.Pi) *
                Matrix.CreateTranslation(new Vector3(ShiftZ + Offset, ShiftY, ShiftX)));
        }


        /// <summary>
        /// Given which gamer tags are first and second, prepare the game for play.
        /// </summary>       
        public void ResetGame(PlayerIndex First , PlayerIndex Second)
        {           
            GroundArrows.Reset();                    //remove arrows that are stuck in the ground			
			ActiveArrow = null;                      //get rid of any flying arrows   

            // False makes the NextGameState call below give the first turn to player 1 and flip
            // this to true, so player 1 counts as the shooter for that turn.
            Player1TurnLast = false;                 //set the last turn taken to be player 1 (actually... looking at it, only matters for the first turn)

            //find avatar data on the gamers we want and copy them.
            Gamer1 = FindAndLoadAvatars(First, false);
            // Passing the same index for both sides makes player 2 an AI avatar; LoadContent does
            // this with One and One.
            Gamer2 = FindAndLoadAvatars(Second, (First == Second) ? true : false);

            Player1.Reset(1, Gamer1);            //initial state                                
            Player2.Reset(2, Gamer2);            //initial state                                

            if (NetworkGame)
            {
                // In a network game player 2 is always flagged as AI, and Update drives it with
                // UpdateNetworked when it is also networked.
                Player2.Gamer.AI = true ;

                if (Player2.Gamer.Host)
                {
                    // True here makes NextGameState start with Player2Turn, so a hosting player 2
                    // shoots first.
                    Player1TurnLast = true;
                }
            }
            else
            {
                // A local game never treats player 2 as networked.
                Player2.Gamer.Networked = false;
            }

            // Skipped while the particle manager does not exist yet. It clears all four trail
            // slots per player, the same ring that FireArrow cycles.
            if (MainGame.particleManager != null)
            {
                for (int i = 0; i < 4; i++)
                {
                    MainGame.particleManager.Player1Trails[i].RetireAllParticles();          //remove arrow trails
                    MainGame.particleManager.Player2Trails[i].RetireAllParticles();          //remove arrow trails
                }
            }
     
            MainGame.blurAmount = 0;                                                //never blur, until you follow an arrow

            // Entering through ArrowFiring lets NextGameState pick the first turn; FollowModeCount
            // is not reset by this path.
            CurrentGameState = GameState.ArrowFiring;       //default state
            NextGameState();                   //usually means we'll shift immediately to Player 1 or 2 Turn
            // A full reset always returns to level 2, while ReplayGame keeps the last level set.
            SetDifficulty(2);
        }


        /// <summary>
        /// Reset the game state, but not after we lost connection and a search for a new game 
        /// AND NOT with new random models, uses the same gamertags.
        /// </summary>
        public void ReplayGame()
        {
            GroundArrows.Reset();                                 //remove arrows that are stuck in the ground

            ActiveArrow = null;                                   //wind flying arrows are wound up never to be seen again :-p

            // Unlike ResetGame, this does not give the first turn to a hosting player 2; player 1
            // always shoots first.
            Player1TurnLast = false;                              //reset who picked last, I think for the first shot.

            // The avatars from the last ResetGame are kept.
            Player1.LocalReset();                                 //local refresh not a complete state reset
            Player2.LocalReset();                                 //local refresh not a complete state reset
            MainGame.blurAmount = 0;                              //no eagle eye blur

            CurrentGameState = GameState.ArrowFiring;             //default state -- may bypass
            NextGameState();                                      //move straight on to first turn
            if (MainGame.particleManager != null)                 //clear out particle effects if active
            {
                for (int i = 0; i < 4; i++)
                {
                    MainGame.particleManager.Player1Trails[i].RetireAllParticles();          //remove arrow trails
                    MainGame.particleManager.Player2Trails[i].RetireAllParticles();          //remove arrow trails
                }
            }

            // Keeps the level but picks a new random wind direction.
            SetDifficulty(CurrentDifficultyLevel);   //reset wind and the clouds  (do we ever change difficulty levels? Maybe there for testing)
        }

        public void SetDifficulty(int Level)
        {
            CurrentDifficultyLevel = Level;

            float WindSpeed = 0;
            // Levels other than 1 to 3 leave WindSpeed at 0, which gives no wind.
            switch (Level)
            {
                case 1: 
                    WindSpeed = 0.002f;
                    break;
                case 2: 
                    WindSpeed = 0.003f;
                    break;
                case 3:
                    WindSpeed = 0.004f;
                    break;
            }


            WindVelocity = new Vector3(WindSpeed, 0, -WindSpeed);

            float possbileExtraExtraSpin = (float)(Math.PI / 8.0f); //22.5 deg

            // Rotates the wind about Y by less than 22.5 degrees either way. The two Sign() calls
            // multiply to a random plus or minus 1, and the rotation keeps the vector's length.
            // Example at level 2: (0.003, 0, -0.003), length about 0.0042, turned by a random
            // angle below pi/8.
            WindVelocity = Vector3.Transform(WindVelocity, Matrix.CreateRotationY((0 + (Sign() * (float)windRand.NextDouble() * possbileExtraExtraSpin)) * Sign()));
            
            CloudSystemManager.ResetCloudPositions();
        }

        private float Sign()
        {
            // Next(2) returns 0 or 1, so each sign comes up half the time.
            if (windRand.Next(2) == 1)
                return 1;

            return -1;
        }

        /// <summary>
        /// Copies Gamer Data onto an avatar.
        /// </summary>        
        /// <param name="Index">Gamer's Tag</param>               
        private AvatarPlayer FindAndLoadAvatars(PlayerIndex Index, bool AI)
        {
            if (!AI)
            {
                for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
                {
                    if (Gamer.SignedInGamers[i].PlayerIndex == Index)
                    {
                        // The first signed-in gamer on that controller is used; if there is none,
                        // a random avatar is used instead.
                        return new AvatarPlayer(Index, Gamer.SignedInGamers[i].Avatar, Gamer.SignedInGamers[i]);
                    }
                }

                //well... if no gamer by that tag set just use a random model.
                 return new AvatarPlayer(Index, AvatarDescription.CreateRandom());                          
            }
            else
            {
                return new AvatarPlayer();
            }
        }

        /// <summary>
        /// Update Player Data, Arrows, and React to Connecting and Disconnecting via Xbox Guide (and actions that just get snotty).
        /// </summary>        
        /// <param name="gameTime">Time Update was Requested.</param>        
        public void Update(GameTime gameTime)
        {
            //fetch all current button states
            Player1.UpdateInput();                        //get input state, and move player data accordingly
            Player2.UpdateInput();                        //get input state, and move player data accordingly

            // The task reads ActiveArrow when it runs, not when it is queued, so between arrows it
            // sees null.
            Game1.multiThreading.AddTask(new TaskFunction(UpdateStandAvatars), null, null);
            if (NetworkGame)
            {
                Game1.networkManager.Update(gameTime);

                Player2.NetworkUpdateArcAndRotation();

                Player1.FireCount--;
            }

            // Stored before the tasks queued below, because OffthreadedUpdateStuff reads this
            // field when it runs; the UpdateStandAvatars task queued above does not use it.
            this.gameTime = gameTime;

            Player1.Gamer.Update() ;
            Player2.Gamer.Update() ;



            switch (CurrentGameState)         //mostly player specific updates
            {
                case GameState.Pause:
                    UpdatePause();
                    break;

                case GameState.GameOver:
                    UpdateGameOver();
                    break;

                case GameState.OutOfArrows:
                    UpdateOutOfArrows();
                    break;

                case GameState.Player1Turn:
                    
                    DetermineEndOfGame();                               //kind of a laugh, level will always have more arrows than rings
        
                    MainGame.Camera.UpdatePlayer(Player1);              //default camera to look at player 1
                    Game1.multiThreading.AddTask(new TaskFunction(OffthreadedUpdateStuff), null, null);
                    
                    if (Player1.Gamer.CurrentAnimation == AvatarPlayer.AimationState.Standing)                //only update hud when he's standing still
                        hud.Update(Player1);
                    else
                        hud.DontShow();

                    Player1.UpdateTurn(MainGame.Camera);                //who is active, visible, where camera looks is refreshed
                    break;

                case GameState.Player2Turn:

                    DetermineEndOfGame();                               //kind of a laugh, level will always have more arrows than rings
                    Game1.multiThreading.AddTask(new TaskFunction(OffthreadedUpdateStuff), null, null);
                    
                    // During a bot's turn, the camera and look-around stay on player 1 and the HUD
                    // is hidden.
                    if (Player2.Gamer.AI)                               //dude is a bot
                    {
                        MainGame.Camera.UpdatePlayer(Player1);              //default camera to look at player 1

                        if (Player2.Gamer.Networked)                    //is that bot networked?
                        {
                            Player2.UpdateNetworked();
                        }
                        else
                        {
                            Player2.UpdateAITurn();                     //dude is a bot
                        }
                        


                        Player1.UpdateLookAround(MainGame.Camera);      //show the opponents cool antics        
                        hud.DontShow();
                    }
                    else                                                //player two is not AI
                    {
                        if (Player2.Gamer.CurrentAnimation == AvatarPlayer.AimationState.Standing)                //only update hud when he's standing still                        
                            hud.Update(Player2);
                        else
                            hud.DontShow();
                    
                        MainGame.Camera.UpdatePlayer(Player2);              //default camera to look at player 2
                        Player2.UpdateTurn(MainGame.Camera);                //dude is a player 
                    }
                    break;

                case GameState.MiniGame:
                    // Player1TurnLast being true means player 1 is shooting, so his power meter is
                    // shown.
                    if (Player1TurnLast)
                         hud.UpdatePowerMeter(Player1);
                    else
                         hud.UpdatePowerMeter(Player2);
                    break;

                case GameState.ArrowFiring:
                
                    hud.DontShow();           //hud control gone, power meter off, heading in bottom left off

                    //if the arrow has travel 50% in range, and the follow mode delay is over, track the sucker
                    if (FollowModeCount-- < 0)
                    {
                        // ActiveArrow is read here with no null check once the delay is over, so
                        // ArrowFiring must not run with a null arrow past that point. Once set,
                        // FollowMode and OverHeadMode stay set for the rest of the flight, and
                        // FollowMode takes priority below when both are true.
                        if (ActiveArrow.InRange)            //only follow arrow half way through flight
                        {
                            FollowMode = true;

                            if (ActiveArrow.EagleEye)
                            {
                                // Blur rises 5 per update in eagle-eye; starting from 0 it stops
                                // at exactly 225 after 45 updates.
                                if (MainGame.blurAmount < 225)
                                    MainGame.blurAmount += 5;
                            }
                            else
                            {
                                if (MainGame.blurAmount > 0)
                                    MainGame.blurAmount -= 3;
                            }
                        }
                        else
                        {
                            OverHeadMode = true;                     //otherwise use overhead 
                            MainGame.blurAmount = 0;                                                //we're way zoomed out, no bluring
                        }             
                    }

                    if (FollowMode)
                    {
                        MainGame.Camera.UpdateArrow(ActiveArrow);      //stay attached to the arrows position

                        if (ActiveArrow.EagleEye)
                        {

                            if (Player1TurnLast)
                            {
                                // In a network game, player 1's eagle-eye ends at once without
                                // waiting for A.
                                if (Player1.CheckInput(Buttons.A) || Player2.Gamer.Networked)
                                {
                                    ActiveArrow.EagleEye = false;
                                }
                                Player1.UpdateFollowMode(ActiveArrow);
                            }
                            else
                            {
                                if (Player2.CheckInput(Buttons.A))
                                {
                                    ActiveArrow.EagleEye = false;
                                }
                                Player2.UpdateFollowMode(ActiveArrow);
                            }
           
                            // Slow motion lasts only while EagleEye stays set; once A clears it,
                            // the next update runs at full speed.
                            UpdateArrows(ActiveArrow.slowMoSpeed);
                        }
                        else
                        {
                            UpdateArrows(1.0f);
                        }                           
                    }
                    else if (OverHeadMode)
                    {
                        // A bot's shot is watched from player 1's side instead of overhead.
                        if (!Player1TurnLast && Player2.Gamer.AI )
                        {
                            MainGame.Camera.UpdateWatchArrow(Player1, ActiveArrow);
                        }
                        else
                        {
                            MainGame.Camera.UpdateOverhead(ActiveArrow);      //stay attached to the arrows position  
                        }
                       


                        UpdateArrows(1.0f);
                    }
                    else
                    {
                        Game1.multiThreading.AddTask(new TaskFunction(OffthreadedUpdateStuff), null, null);

                            // A human shooter is watched from his own side, and a bot's shot from
                            // player 1's side.
                            if (Player1TurnLast || Player2.Gamer.AI )
                            {
                                MainGame.Camera.UpdateWatchArrow(Player1, ActiveArrow);
                            }
                        else
                            {
                                MainGame.Camera.UpdateWatchArrow(Player2, ActiveArrow);
                            }

                        UpdateArrows(1.0f);
                    }

                    DetermineEndOfGame();                                         //clean up and advance the game state
                    break;
            }            

            //react to connecting and disconnecting from the guide overlay
            if (!NetworkGame)
            {
                // In a local game, the Guide, any Back or Start press, or player 1's pad
                // disconnecting pauses play; network games never pause here. The state switch
                // above has already run for this update.
                if (Guide.IsVisible || Player1.CheckInput(Buttons.Back) || Player2.CheckInput(Buttons.Back) ||
                    Player1.CheckInput(Buttons.Start) || Player2.CheckInput(Buttons.Start) || !GamePad.GetCapabilities(Player1.playerIndex).IsConnected)
                {
                    // Only the first pausing update saves the state, so staying paused never
                    // stores Pause as the state to return to.
                    if (CurrentGameState != GameState.Pause)
                        PausedGameState = CurrentGameState;

                    CurrentGameState = GameState.Pause;
                }
            }
            else
            {
                // In a network game, Back only leaves when the main game screen is on top of the
                // stack.
                if (Game1.GameScreenStack.Peek() == Game1.MainGameScreen)
                {
                    if (Player1.CheckInput(Buttons.Back))
                    {
                        Game1.LastScreen();
                    }
                }
            }
        }

        /// <summary>
        /// Check Player Status, Possibly Reset game, Go to Game Over, More Turns... etc.
        /// </summary>
        public void DetermineEndOfGame()
        {           
            // The game is over as soon as either player has no rings left. This method runs on
            // every update of a turn or flight, but once the state is GameOver, Update stops
            // calling it, so a high score is added only once.
            if (Player1.NumRings < 1 || Player2.NumRings < 1)
            {
                CurrentGameState = GameState.GameOver;
                if (NetworkGame && Player2.Gamer.Networked)  //win?
                {
                    // Only games against a networked opponent are scored: true when player 1 has
                    // more rings, false when player 2 does. A tie records nothing.
                    if (Player1.NumRings > Player2.NumRings)
                    {
                        Game1.HSManager.AddHighScore(true, Player1.playerIndex);
                    }
                    else if (Player2.NumRings > Player1.NumRings)
                    {   //even?
                        Game1.HSManager.AddHighScore(false, Player1.playerIndex);
                    }
                }
            }

            // In trial mode, player 1 running out of arrows overrides any state, including
            // GameOver, and that state is saved to resume later.
            if (Guide.IsTrialMode)
            {
                if (Player1.NumArrows == 0 )
                {
                    OutOfArrowResumeState = CurrentGameState;
                    CurrentGameState = GameState.OutOfArrows;
                }
            }
        }


        /// <summary>
        ///  The arse end of the Logic of Knock Down.
        /// </summary>
        public void UpdateOutOfArrows()
        {
            // Once trial mode has ended, the saved state resumes on this same update.
            if (!Guide.IsTrialMode)
                CurrentGameState = OutOfArrowResumeState;

            if (Game1.GameHelper.CheckInput(Buttons.B) || Game1.GameHelper.CheckInput(Buttons.A))
            {
                FadeTransition.ActivateBack();
                MenuScreen.LastScreen();

                // When player 2 is human, one more screen is popped than in a game against the
                // bot.
                if (!Player2.Gamer.AI)                //if one player skip up too        
                    MenuScreen.LastScreen();
            }

            // X opens the buy screen for the first player.
            if (Game1.GameHelper.CheckInput(Buttons.X))
            {
                Game1.TheStore.ActivateBuyScreen(Game1.GameHelper.FirstPlayerIndex);
            }

        }

        /// <summary>
        ///  The arse end of the Logic of Knock Down.
        /// </summary>
        public void DrawOutOfArrows(SpriteBatch sprite)
        {
            sprite.Draw(GlobalResourceLibrary.OutOfArrows, Vector2.Zero, Color.White);
        }

        /// <summary>
        /// Logic of the Pause Screen - currently opening the Xbox LIVE Guide brings this up, then closing the guide reloads the game.
        /// </summary>        
        public void UpdatePause()              
        {            
            // B resumes the state saved when the pause began.
            if (Player1.CheckInput(Buttons.B) || Player2.CheckInput(Buttons.B))
            {
                CurrentGameState = PausedGameState;
            }

            if (Player1.CheckInput(Buttons.A) || Player2.CheckInput(Buttons.A))
            {
                FadeTransition.ActivateBack();
                
                // When player 2 is human, one more screen is popped than in a game against the
                // bot.
                if (!Player2.Gamer.AI)                //if one player skip up too        
                    MenuScreen.LastScreen();

                 MenuScreen.LastScreen();
            }
        }


        /// <summary>
        ///  Draw Pause Menu.
        /// </summary>        
        /// <param name="sprite">SpriteBatch to Instance.</param>        
        public void DrawPause(SpriteBatch sprite) 
        {
            sprite.Draw(GlobalResourceLibrary.Pause, Vector2.Zero, Color.White);
            sprite.Draw(GlobalResourceLibrary.MainOverlay, Vector2.Zero, Color.White);
        }

        /// <summary>
        /// Determine who lost and who won, pump their fists or wave their banana hammocks ;).
        /// Return to Main Screen once the bluring of the ArrowCam is cleared up.
        /// </summary>
        public void UpdateGameOver()                              
        {
            MainGame.blurAmount = 0;

            // A tie counts as a win for player 2.
            if (Player1.NumRings > Player2.NumRings)
            {
                Player1.Gamer.CurrentAnimation = AvatarPlayer.AimationState.Celebrate;
                MainGame.Camera.UpdateGameOver(Player1);
            }
            else
            {
                Player2.Gamer.CurrentAnimation = AvatarPlayer.AimationState.Celebrate;
                MainGame.Camera.UpdateGameOver(Player2);
            }

            //someone pressed a possible action and we're y not set yet...
            if (Game1.GameHelper.CheckInput(Buttons.B) || Game1.GameHelper.CheckInput(Buttons.A))
            {
                FadeTransition.ActivateBack();
                MenuScreen.LastScreen();

                if (!Player2.Gamer.AI)                //if one player skip up too        
                    MenuScreen.LastScreen();
            }
            
            if (!Player2.Gamer.Networked)
            {
                if (NetworkGame)
                {
                    // This is a post-increment, so the replay starts on the 302nd game-over
                    // update, about five seconds at 60 updates a second. It applies only in a
                    // network game while player 2 is not networked.
                    if (NetworkPracticeCounter++ > 300)
                    {
                        NetworkPracticeCounter = 0;
                        ReplayGame();
                    }                    
                }
            }
        }

        /// <summary>
        /// Option Text.
        /// </summary>        
        /// <param name="sprite">SpriteBatch to Instance.</param>        
        public void DrawGameOver(SpriteBatch sprite)
        {            
            sprite.Draw(GlobalResourceLibrary.GameOver, Vector2.Zero, Color.White);
        }

        public void OffthreadedUpdateStuff()
        {
            // Only the shooter's particles are updated.
            if (Player1TurnLast)
                MainGame.particleManager.UpdateP1(gameTime);
            else
            {
                // A bot's trails are not updated, and DrawParticles skips drawing them too.
                if (!Player2.Gamer.AI)        //only update the particle manager for human controlled players
                    MainGame.particleManager.UpdateP2(gameTime);
            }
        }

        public void UpdateStandAvatars()
        {
            standAvatars.Update(ActiveArrow);
        }
        /// <summary>
        /// Transition between game states: P1 -> Arrow -> P2 -> arrow -> etc
        /// </summary>
        public static void NextGameState()                     
        {
            // Only turn states and ArrowFiring advance; Pause, GameOver, OutOfArrows and MiniGame
            // stay unchanged.
            switch (CurrentGameState)
            {
                case GameState.Player1Turn:                                 
                case GameState.Player2Turn:                       

                    // This is the delay before the camera may follow the arrow or go overhead; see
                    // the countdown in Update.
                    FollowModeCount = 40;        //40 cycles till we let follow mode come into play          
                    MainGame.blurAmount = 0;     //no longer following an arrow

                    FollowMode = false;          //always set to false
                    OverHeadMode = false;        //always set to false

                    CurrentGameState = GameState.ArrowFiring;    //advance state

                    break;

                case GameState.ArrowFiring:

                    MainGame.blurAmount = 0;     //hopefully not needed  

                    // Both flags stay true through the whole turn and are cleared only when the
                    // next arrow starts, so code that tests them outside ArrowFiring sees true.
                    FollowMode = true;        //always set for the beginning of the first
                    OverHeadMode = true;      //always set for the beginning of the first

                    //turn us around based on who shot the last arrow
                    if (Player1TurnLast)
                    {
                        CurrentGameState = GameState.Player2Turn;

                        // Both ShowArrow flags are set only on the way into player 2's turn.
                        Player2.ResetTurn();                          //fullscreen the camera for overhead
                        Player1.ShowArrow = true;
                        Player2.ShowArrow = true;
                    }
                    else
                    {
                        CurrentGameState = GameState.Player1Turn;

                        Player1.ResetTurn();                          //fullscreen the camera for overhead
                    }

                    // Flipped only after the next turn has been chosen from the old value.
                    // Example: if player 1 shot last, the state becomes Player2Turn and the flag
                    // becomes false.
                    Player1TurnLast = !Player1TurnLast;          //Who Fired last?

                    break;
            }                  
        }

        /// <summary>
        ///   Check collision for the two players, the ground and houses.
        /// </summary>        
        /// <param name="arrow">The Arrow Instance In Flight.</param> 
        public bool CheckArrowCollision(Arrow arrow)
        {
            //only test agaisnt the player who's turn it is not in (removes weird camera movements)

            if (Player1TurnLast)
            {
                // Only the shooter's opponent is tested, so an arrow leaving the shooter's own
                // bounds never counts as a hit on him.
                if (Player2.Bounds.Contains(arrow.Position) != ContainmentType.Disjoint)
                {
                    // Damage, the sound and the laugh happen only while the arrow is moving;
                    // stopping it below makes sure a hit counts once.
                    if (arrow.InMotion)
                    {
                        SoundManager.ArrowHitPersonFX();

                        Player2.GotHit(arrow);             //arrow collision math
                        Player1.Gamer.CurrentAnimation = AvatarPlayer.AimationState.Laugh;     //they got shot

                        Player1.Gamer.standCount = 500; 
                    }
                    // HitBuilding keeps this arrow out of the ground-arrow list in UpdateArrows.
                    arrow.HitBuilding = true;
                    arrow.InMotion = false;                        //kill motion w arrow
                    return true;
                }
            }
            else
            {
                if (Player1.Bounds.Contains(arrow.Position) != ContainmentType.Disjoint)
                {
                    if (arrow.InMotion)
                    {
                        SoundManager.ArrowHitPersonFX();

                        Player1.GotHit(arrow);             //arrow collision math
                        Player2.Gamer.CurrentAnimation = AvatarPlayer.AimationState.Laugh;     //they got shot

                        Player2.Gamer.standCount = 500;
                    }

                    arrow.HitBuilding = true;
                    arrow.InMotion = false;                        //kill motion w arrow
                    return true;
                }
            }

            //test for collision with houses w bounding boxes
            if (HouseModelManager.CheckCollision(ref arrow.Position))
            {
                arrow.InMotion = false;            //kill motion of arrow
                // A house hit is removed on this same update, since UpdateArrows removes stopped
                // arrows that have OkToRemove set.
                arrow.OkToRemove = true;             //don't let it stick in the ground
                arrow.HitBuilding = true;          //house hit test succeeded
                return true;
            }
            else if (RocketMap.GameTerrain.GetAccurateHeight(ref arrow.Position) > arrow.Position.Y)
            {
                // Ground contact means the terrain height under the arrow is above it. Only
                // InMotion is cleared here, so the arrow stays active until OkToRemove is set. The
                // thunk plays once because InMotion is now false.
                if (arrow.InMotion)                                         //we use this to play a thunk sound when we hit the ground
                    SoundManager.ArrowHitGroundFX();

                arrow.InMotion = false;                        //kill motion w gravity?
                return true;
            }

            return false;
        }

        /// <summary>
        /// For the time being just lets us know if we should be firing a particle trailer or not.
        /// </summary>
        public static void FireArrow()
        {
            SoundManager.FireArrowFX();

            // Each player has four trail slots, 0 to 3, used as a ring. The slot after the current
            // one is cleared and then becomes current. Example: index 3 clears slot 0 and wraps to
            // 0, so the last three trails stay visible.
            if (Player1TurnLast)
            {
                if (ParticleEffectManager.Player1TrailIndex < 3)
                {
                    MainGame.particleManager.Player1Trails[ParticleEffectManager.Player1TrailIndex + 1].RetireAllParticles();
                }
                else
                {
                    MainGame.particleManager.Player1Trails[0].RetireAllParticles();
                }

                if (ParticleEffectManager.Player1TrailIndex < 3)
                {
                    ParticleEffectManager.Player1TrailIndex++;
                }
                else
                {
                    ParticleEffectManager.Player1TrailIndex = 0;
                }
            }
            else
            {
                if (ParticleEffectManager.Player2TrailIndex < 3)
                {
                    MainGame.particleManager.Player2Trails[ParticleEffectManager.Player2TrailIndex + 1].RetireAllParticles();
                }
                else
                {
                    MainGame.particleManager.Player2Trails[0].RetireAllParticles();
                }

                if (ParticleEffectManager.Player2TrailIndex < 3)
                {
                    ParticleEffectManager.Player2TrailIndex++;
                }
                else
                {
                    ParticleEffectManager.Player2TrailIndex = 0;
                }
            }
        }

        /// <summary>
        /// MiniGame - hit window on the power meter.
        /// </summary>
        public void MeterHit()
        {            
            //set the arrow flying
            CurrentGameState = GameState.ArrowFiring;
        }

        /// <summary>
        /// MiniGame - hit outside window on the power meter - arrow velocity remains the same
        /// </summary>
        public void MeterMissed()
        {
            // A missed window also drops eagle-eye, so the flight gets no slow motion or arrow
            // control. Like MeterHit, this sets ArrowFiring directly, so FollowModeCount and the
            // camera flags are not reset.
            ActiveArrow.EagleEye = false;
            //set the arrow flying as is
            CurrentGameState = GameState.ArrowFiring;
        }
       
        /// <summary>
        /// Arrow - Update Position and remove when needed.
        /// </summary>
        /// <param name="TimeFactor"></param>
        public void UpdateArrows(float TimeFactor)
        {
            
            if (ActiveArrow != null)
            {
                ActiveArrow.Update(WindVelocity, TimeFactor);

                if (Player1TurnLast)
                {
                    MainGame.particleManager.AddArrowTrail(ref ActiveArrow.Position, ref ActiveArrow.Velocity);
                }
                else
                {
                    MainGame.particleManager.AddArrowTrail2(ref ActiveArrow.Position, ref ActiveArrow.Velocity);
                }

                // Collision is checked after the move, so the stop and cleanup below use this
                // update's position.
                CheckArrowCollision(ActiveArrow);

                //let's cleanup the arrows stuck in the ground
                if (!ActiveArrow.InMotion && ActiveArrow.OkToRemove)
                {

                    // Arrows that hit a person or a house are not kept in the ground.
                    if (!ActiveArrow.HitBuilding)
                    {
                        //add the arrow to a static stuck in the ground gameobject for this level, reduces time we'd have
                        //to loop through the content this go creates per level
                        //could be even faster if uses a quick exclude to big a bounding box as thats the only time we need 
                        //to rotate the arrow and animate fidget on it
                        GroundArrows.AddArrow(ActiveArrow);
                    }

                    //store the current position to reset when we end the loop to refresh camera position
                    if (Player1TurnLast)
                        Player1.LastArrowHitPosition = ActiveArrow.Position;
                    else
                        Player2.LastArrowHitPosition = ActiveArrow.Position;

                    ActiveArrow = null;            //let's us know we'll need to sync up after this

                    // Must run after LastArrowHitPosition is stored above, because it flips
                    // Player1TurnLast, which decides whose hit position is kept.
                    NextGameState();             //move game forward, perhaps streamline usage?
                }                                          
            }
        }

        /// <summary>
        /// Just supports animation tinkering to see how flight related animations work.
        /// </summary>
        /// <param name="Camera"></param>
        public void DrawArrows(AvatarCamera Camera)
        {
            if (ActiveArrow != null)
            {
                ActiveArrow.Draw(Camera);
            }
        }

        /// <summary>
        /// All arrows for the level, if in the ground will be on and vice versa.
        /// </summary>
        /// <param name="Camera"></param>
        public void DrawArrowsInGround(AvatarCamera Camera)
        {
            GroundArrows.Draw(Camera);
        }

        /// <summary>
        /// Draw the HUD, Main Overlay, and The Pause/Gameover text, to the SpriteBatch.
        /// </summary>
        public void DrawStats(SpriteBatch sprite)
        {

            if (NetworkGame)
            {
                Game1.networkManager.Draw();

                if (!Player2.Gamer.Networked) 
                {
                    hud.DrawNetworkOverlay();
                }                
                else
                {
                    hud.DrawInGameNetworkOverlay();
                }
            }

            switch (CurrentGameState)
            {
                case GameState.ArrowFiring :
                
                    if (ActiveArrow != null)
                    {
                       if ( ActiveArrow.EagleEye )
                       {
                           if (FollowMode)
                               sprite.Draw(GlobalResourceLibrary.ArrowControl, Vector2.Zero, Color.White);
                       }
                    }
                    break;

                case GameState.Player1Turn :
                    hud.Draw();
                    break;

                case GameState.Player2Turn :               
                    hud.Draw();               
                    break;

                case GameState.MiniGame :            
                    hud.Draw();
                    break;

                 case GameState.Pause:
                    DrawPause(sprite);
                    break;

                 case GameState.GameOver:
                    DrawGameOver(sprite);
                    break;

                 case GameState.OutOfArrows:
                    DrawOutOfArrows(sprite);
                    break;
            }
        }

       
        /// <summary>
        ///  Draw Particles based on who's player 1 and if we are in following view, just has it drawn once.
        ///  We draw twice for the splitscreen for Player 2 so needed to track with a bool and not draw for P1 when in this mode.
        /// </summary>        
        /// <param name="Camera">AvatarCamera Instance to Reference.</param>        
        public void DrawParticles(AvatarCamera Camera)
        {
            // Trails are drawn only when the camera is not following an arrow or no arrow is in
            // flight.
            if (!FollowMode || ActiveArrow == null)
            {
                if (Player1TurnLast)
                {
                    MainGame.particleManager.DrawP1(Camera, gameTime);
                }
                else
                {
                    if (!Player2.Gamer.AI )            //if player 2 is not a computer, draw trail 
                        MainGame.particleManager.DrawP2(Camera, gameTime);
                }
            }
        }        
       
        /// <summary>
        /// Draw Scene.
        /// </summary>        
        /// <param name="Camera">AvatarCamera Instance to Reference.</param>         
        public void Draw(AvatarCamera Camera)
        {
            //Sorta a hack to get particles to work for first player in, we trail behind the last guy
            //could use instanced arrows to do a rotating effect, though with motion blur that wouldn't work as well...
            //we'll see, ideally we'd use full screen motion blur as in Banana Hammock, but take a lot of time for that effect, no time :-p.            
            Player1.Draw(Camera);

            hud.DetermineGamerTagSpot(Camera);

            Player2.Draw(Camera);

            standAvatars.Draw(Camera);

            DrawArrows(Camera);

            DrawArrowsInGround(Camera);
        }
    }
}
