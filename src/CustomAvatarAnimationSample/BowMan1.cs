/*
 * Runs a two-archer avatar game screen. Each frame, Update reads the keyboard, mouse and gamepads,
 * then dispatches on CurrentGameState to credits or gameplay; the menu state does no work there.
 * Draw mirrors that dispatch and lays any active sliding transition on top. In gameplay,
 * UpdateActualGame first animates avatars and tests collisions, then runs either the aim-and-fire
 * sequence or the pause and win menus. An arrow flies in 2D world pixels, and PositionFromVec2
 * maps those pixels into 3D so the arrow models line up with the avatars. Turns alternate in
 * NextTurn between Archer1 and Archer2, who is driven by a second pad or by the AI, and each
 * archer's Ground holds the ring count that decides the round.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
using TeltaRix;
using Avatar_Jetpack;
using InstancedModelSample;
using CustomAvatarAnimation;

namespace CustomAvatarAnimationSample
{
    /// <summary>
    /// Nearly all state lives in fields shared by the methods below, so the order of calls inside
    /// Update and Draw decides which values each method sees. FirstPointSelected, CursorLocation,
    /// ArrowAngle and ArrowPower serve both archers and the AI alike. The firing code resets the
    /// anchor and the cursor after each shot so the next shooter starts clean.
    /// </summary>
    public class BowMan1 : GameScreen
    {
        #region Fields
            #region Screen Fields
                //pointer to main SpriteBatch for Drawing
                SpriteBatch spriteBatch;
                GamerServicesComponent GamerServices;
                //used to clear the screen for the Z direction
                GraphicsDevice device;
            #endregion

            #region Loading Fields
            ContentManager Content;
            //Pointers to assets used during rendering sequence.
            Texture2D Rock3;
            Texture2D Rock2;
            Texture2D Rock1;
            Texture2D Border;
            //spritefont used for debug purposes
            SpriteFont spriteFont;
            Texture2D Ship;
            #endregion
            float sign;
            #region ColorVariables
            float R;
            float G;
            float B;
            /// <summary>
            /// Direction of UpdateColor's ramp: true raises R, then G, then B toward 1; false
            /// lowers them toward 0 in that same R-G-B order.
            /// </summary>
            bool colorUp;
            //Color Fades from black to white and reverses
            Color VariableColor;
            //Inverts VariableColor
            Color InverseVariableColor;
            #endregion

            #region Input
                #region ControllerInput
            //calling Position.IsButtonDown(Button) or Position.IsKeyDown(Key) will constantly returns true as long as the button/key
            //is being depressed. 
            //Ex: 
            //A button is a one time press and will change things like the selected arrow, pausing, menu buttons, etc
            //B button is to back out of the screen.
            //Analog stick is used to move the targeting cursor 

            //Holds Current keyboard state
            KeyboardState KS;
            //Holds last frame's keyboard state
            KeyboardState LKS;
            //Holds Current gamepad state
            public static GamePadState GS;
            //Holds last frame's gamepad state for 1st player
            public static GamePadState LGS;
            //holds current gamepad for 2nd player
            GamePadState GS2;
            //holds last frame's gamepad for 2nd player
            GamePadState LGS2;
            //index for first player
            PlayerIndex firstPlayerIndex;
            //index for second player
            PlayerIndex secondPlayerIndex;

            #endregion
                #region MouseInput
            //Holds current mouse state
            MouseState MS;
            //Holds last frame's mouse state
            MouseState LMS;
                #endregion
            #endregion    
        
            #region GamePlay Variables
            //score isn't being used, but in the first incarnation of the game, when you hit an arrow you scored
            //the amount of points corresponding to the ring of the arrow and all rings above it.
            //5 pts for the arrow 1 ring away from the bullseye...etc...
            double Score = 0;
	        /// <summary>
	        /// Set to true once LoadEverythingElse has finished every loading step.
	        /// </summary>
	        bool EverythingLoaded = false;
        	//randomizer
	        Random RockRand = new Random();
            //level: used to determine the difference in X and Y of each slot (how far apart they are)
            int Level = 1;
            //tells the game when to change to the next level. Not used, since we are using rounds now
            int TimeMultiplier = 10000;
	        //current color of the score.
	        Color ScoreColor = Color.Black;
            //Tells us which screen the game is in.
            GameState CurrentGameState = GameState.Menu;
            //Win, pause and trial screens
            Texture2D PLayer1Win;
            Texture2D PLayer2Win;
            Texture2D PauseScreen;
            Texture2D OutOfArrowsTexture;
            Texture2D ThanksTexture;
            //2d camera following the arrows and archers
            Camera2d Camera;
            #endregion

            #region Pause Variables
                    /// <summary>
                    /// Reticle position in screen pixels, clamped by updateCursorLocation to
                    /// 0..1280 by 0..800. Adding Camera.Position turns it into world pixels for the
                    /// angle and power math.
                    /// </summary>
                    Vector2 CursorLocation = new Vector2(400, 400);
                    /// <summary>
                    /// While set, UpdateActualGame skips aiming and firing and runs the menu chosen
                    /// by currentPauseState; DrawActualGame then overlays that state's image.
                    /// </summary>
                    bool Paused = false;
                    /// <summary>
                    /// Update polls the second pad into GS2 and LGS2 only while this is set.
                    /// TwoPlayer is a separate flag that decides who controls Archer2.
                    /// </summary>
                    bool MultiPlayer = false;
                    PauseState currentPauseState = PauseState.Pause;
                    /// <summary>
                    /// Set by UpdateTransition when the game state is entered. The next
                    /// UpdateActualGame consumes it to unpause, to pick the Pause menu and to clear
                    /// OkCheckInput.
                    /// </summary>
                    bool PlayGameFirstRun = false;
        #endregion

            #region Projectile Variables
            //Constant arrayoffset for the two archers
            Vector2 ArcherOffset = new Vector2(-348.8f, -422.475f);
            Vector2 ArcherOffset2 = new Vector2(-348.8f, -422.475f);

            //Bunch of bool variables for temporary pauses
            bool OkCheckInput = true;
            //List of arrows in ground (2d and 3d)
            List<Matrix> ArrowsInGround = new List<Matrix>();
            List<Vector2> ArrowsInGroundv2 = new List<Vector2>();
            //List of tutorial images
            List<Texture2D> TutorialImages = new List<Texture2D>();
            /// <summary>
            /// True between the press that anchors the aim and the shot. It gates cursor movement,
            /// the power meter text, the arm aim and the nocked arrow model.
            /// </summary>
            bool FirstPointSelected = false;
            Vector2 DefaultCursorLocation = new Vector2(640, 400);
            /// <summary>
            /// Aim anchor in world pixels: the screen point DefaultCursorLocation plus the camera
            /// offset at the moment of the anchoring press.
            /// </summary>
            Vector2 FirstPointPosition = Vector2.Zero;
            bool Bubble = false;
            //is the two player mode on?
            public bool TwoPlayer = false;
            //player one goes first
            bool FirstPlayerTurn = true;
            /// <summary>
            /// Set once either archer's ground has no rings left, and cleared by ResetNewGame.
            /// While set, no turn input is read and the camera stops returning to the shooter.
            /// </summary>
            bool GameEnded = false;
        //Cheating on/off
            bool Cheating = false;
            //Pointer to the Current Arrow
            Arrow Player1Arrow = null;
            /// <summary>
            /// Recreated by ResetTutorial on each new game, so its TimesRun count starts again from
            /// zero.
            /// </summary>
            Tutorial ActiveTutorial;
            #endregion

            #region World Variables
            //Size of the screen texture used to draw the background. Used to determine when more textures
            Vector2 ScreenTileSize = new Vector2(1300, 4000);
            Vector2 BackgroundTexturePosition = Vector2.Zero;
            //Texture used as the background and clouds so we don't see weird patern edges.
            Texture2D SkyTexture;
            //Grassy ground
            Texture2D GroundTexture;
            //Wall Texture is the moving repeating texture beind the grass
            Texture2D WallTexture;
            //List of positions for when we need to draw the screen texture more than once across the screen.
            List<Vector2> PosToDrawScreen = new List<Vector2>();
            //Texture2D of the arrow in body form
            Texture2D ArrowText;
            //Our beaker background's texture
            Texture2D Background;
            Texture2D MovingClouds;
            Texture2D FirstPointTexture;
            Texture2D Measure;
            Vector2 MeasureOffset;
            Texture2D GroundDirt;
            Texture2D Cursor;
            //Random start range
            int MaxStartDistance = 9000;
            int MinStartDistance = 4000;
            int lastStartDistance = 6000;
            /// <summary>
            /// A fixed cycle of spacings that IterateStartDistance walks with startDistanceIndex.
            /// ResetNewGame instead draws a random spacing between MinStartDistance and
            /// MaxStartDistance through GetStartDistance.
            /// </summary>
            List<int> StartDistances = new List<int>();
            int startDistanceIndex = 2;
            //Holds the reticule's current angle (calculated from the first position + camera and the
            //current joystick position + camera
            float ArrowAngle = 0f;
            //holds the reticule's current power (length from first position to second position)
            float ArrowPower = 0f;
            Vector2 ArrowAngleTextPos = new Vector2(607, 297.4f);
            Vector2 ArrowPowerTextOffset = new Vector2(0, -15);
            Vector2 ArrowPowerTextPos = new Vector2(0, 0);
            Color StatTextColor = new Color(189, 64, 9);
            /// <summary>
            /// Indexed by Rings - 1: entry 0 is the one-ring image, entry 1 the two-ring image and
            /// entry 2 the full target, in the order LoadGroundTargets adds them. ResetNewGame also
            /// sizes the ground placement from entry 0.
            /// </summary>
            List<Texture2D> GroundTargets = new List<Texture2D>();
            //This effects the speed of the moving clouds and wall
            float CloudSpeed = 1f;
            //location of the clouds and wall
            Vector2 MovingCloudPosition = Vector2.Zero;
            Vector2 MovingWallPosition = Vector2.Zero;
            #endregion

            #region Avatar Variables
            //Matrix holds avatar position: View, World (3d, duh) 
            Matrix DrawMatrix;
            /// <summary>
            /// The width and depth, in 3D units, across which PositionFromVec2 spreads the 1280 by
            /// 800 pixel screen: 7.6 along X and 4.5 along Z.
            /// </summary>
            float XAvatarOffsetFactor = 7.6f;
            float YAvatarOffsetFactor = 4.5f;
            List<Matrix> bonesWorldSpace;
            //List of bones to check for collision detection of character
                List<int> BonesToCheck = new List<int>();
            List<int> avatarBoneChain = new List<int>();
            int avatarChainIndex = 1;
            //Flag to determine when the avatar is done loading
            bool isAvatarInitialized = false;
            //Animations needed for the game (Standing still, dying, etc)
            AvatarAnimation Standing;
            AvatarAnimation Celebrate;
            AvatarAnimation Laugh;
            CustomAvatarAnimationPlayer Die;
            AvatarAnimation Sad;
            //random description used for the computer opponent
            AvatarDescription RandomDiscription;
            AvatarDescription FirstPlayerAvatar;
            AvatarDescription SecondPlayerAvatar;
            Vector3 AvatarRendererTranslation = Vector3.Zero;
            Vector2 DesiredAvatarPosition = new Vector2(200, 2700);
            /// <summary>
            /// Euler angles for Archer1's avatar. ResetNewGame builds Archer2 with (1.5, 0, -1.7)
            /// instead.
            /// </summary>
            Vector3 AvatarRotation = new Vector3(-1.5f, MathHelper.Pi, -1.7f);

            //List of matrices for world, animation, etc.
            List<Matrix> avatarBoneTransforms;
            List<Matrix> avatarWorldTransforms;
            List<Matrix> avatarLocalTransforms;

            //Texture2D for the drawing of the arrows on the ground (final number of arrows)
            Texture2D ArrowOnGroundTexture;
            Vector2 ArrowsOnGroundOffset = new Vector2(30, 0);
            /// <summary>
            /// Holds every bone index except the twelve that LoadAvatar removes. During the inGame
            /// animation only these bones copy the Standing preset. The removed ones, including
            /// aimed bone 22, string bone 20 and bone 49 that the bow is drawn on, keep values set
            /// by code or by ResetForShooting.
            /// </summary>
            List<int> AvatarBonesToAnimate = new List<int>();
            Vector3 RightArmRotation = new Vector3(0f, 0f, 0f);
            /// <summary>
            /// Base X rotations for aiming arm bone 22. Player one uses -5.93821 plus ArrowAngle;
            /// player two uses -3 minus ArrowAngle, which mirrors the aim.
            /// </summary>
            float ArrowAngleStart = -5.93821f;
            float ArrowAngleStart2 = -3f;
            /// <summary>
            /// False while the Die animation plays forward. UpdateAvatars sets it when the
            /// animation reaches its end, and NextTurn clears it on each new hit.
            /// </summary>
            bool DieReverse = false;

            //Archers have lots of junk to deal with. Check Class for details
            Archer Archer1 = null;
            Archer Archer2 = null;

            //Flags used when a profile signs in or out
            bool ReloadAvatar;
            /// <summary>
            /// Start true in ReloadAvatarFunction and are cleared when a signed-in profile supplies
            /// a valid avatar. Any flag still true there gets a random avatar.
            /// </summary>
            bool Change1pAvatar;
            bool Change2pAvatar;
            #endregion

            #region  Camera Variables
            //Matrices used for the rendering of the avatars
            Matrix view;
            Matrix projection;
            //Camera radius, X rotation, Z rotation, two Y targets that can get messed with
            float cameraRadius = 5f;
            float cameraRotX = -96.73212f;
            float cameraRotZ = 0f;
            float targetY = 0f;
            float targetY2 = 0.16652204f;
            //Avatar Expression needed for avatar renderers, but probably not used
            AvatarExpression Expression;
            #endregion
        
            #region Arrow Variables
            /// <summary>
            /// Offsets and Euler angles, in the bone's local space, that place the quiver on bone 5
            /// and the bow and nocked arrow on bone 49.
            /// </summary>
            Vector3 QuiverOffset = new Vector3(-0.0555f, 0.1405f, -0.135f);
            Vector3 QuiverRotation = new Vector3(11.9891f, -10.83f, -3.4422f);
            Vector3 BowRotation = new Vector3(-4.92211f, 1.7044f, 1.70411f);
            Vector3 BowOffset = new Vector3(0.236648f, 0.0478f, -0.02677f);
            Vector3 ArrowInitialOffset = new Vector3(5.969f, -0.7229f, 0.8629f);
            /// <summary>
            /// Its X is rewritten every frame by UpdateArcher from ArrowPower and read by
            /// DrawArrowOnBow, so the string bone and the nocked arrow move together.
            /// </summary>
            Vector3 PullStringOffset = new Vector3(0, 0, 0);
            Vector3 ArrowPositionOffset = new Vector3(0, 0, 0);
            float factor = 0f;
            //Pool of arrow trail pieces
            List<ArrowTrail> Trails = new List<ArrowTrail>();
            Texture2D ArrowTrailTexture;
            #endregion

            #region AI Variables
            bool AIFirstRun = true;
            /// <summary>
            /// Screen point that the AI cursor eases toward. UpdateAI computes it once per shot
            /// from AIDirection and AIFirePower.
            /// </summary>
            Vector2 DesiredAICursorPosition = Vector2.Zero;
            Vector2 AICursorLocation = Vector2.Zero;
            /// <summary>
            /// Set once the camera starts heading back to Archer2 after a shot lands. UpdateAI
            /// clears it when it fires, so the AI acts only after the camera has panned.
            /// </summary>
            bool AIClearToGO = false;
            //original power of the AI's shot
            float AIPower = 0f;
            //holder of the AI's power. maybe combined with AIPower...
            float AIFirePower = 0f;
            //Direction of the vector required to hit the point
            Vector2 AIDirection = new Vector2(1, 1);
            /// <summary>
            /// Set when a hit lands on an archer with one ring left. It blocks Archer2's turn
            /// whether a second player or the AI controls it; ResetAI clears it.
            /// </summary>
            bool AIDead = false;
            float DistanceToPlayer = 0f;
            float DistanceToShot = 0f;
            float MinX = 150f;
            float MaxX = 200f;
            float MinY = 150f;
            float MaxY = 200f;
            //Random range added to the AI's power
            Point AIRange;
            #endregion

            #region Menu
            Texture2D WhiteMask;
            float WhiteMaskAlpha = 255f;
            Vector2 MenuPosition = new Vector2(3000, 3500);
            /// <summary>
            /// Added to MenuPosition on every menu frame, so the menu camera target drifts 30
            /// pixels right per frame.
            /// </summary>
            Vector2 MenuVelocity = new Vector2(30, 0);
            //the awesome menu's arrows
            List<Texture2D> MenuArrowT = new List<Texture2D>();
            List<Texture2D> MenuArrowSelected = new List<Texture2D>();
            /// <summary>
            /// 0 starts a single-player game, 1 toggles the search for a second player, 2 opens the
            /// credits; up and down wrap across these three.
            /// </summary>
            int MenuSelectedArrowIndex = 0;
        //for active transition
            bool TransitioningToGame = false;
            /// <summary>
            /// Records that trial mode was seen, so that after a purchase UpdateAwesomeMenu swaps
            /// the second menu arrow to its full-game images once.
            /// </summary>
            bool NeedToSwitchedFromTrial = false;
            bool wasTrial = true;
        //For media player song switching
            bool MediaPlayerFading = false;
            bool SongChanged = false;
            Song NextSongToPlay;
            Song BackgroundMusic;
            Song MenuMusic;

            byte IntroAlpha = 255;

            //Arrows for menu selection
            List<MenuArrow> MenuArrows = new List<MenuArrow>();
            Texture2D MenuFlyingArrow;
            Texture2D AwesomeMenuBackground;
            Texture2D PressStart2p;
            Texture2D MenuArrow2pSelected;
            Texture2D MenuArrow2pUnselected;
            Texture2D MenuArrow2pSelectedTrial;
            Texture2D MenuArrow2pUnselectedTrial;
            #endregion

            #region Sound
            SoundEffect FireBow;
            SoundEffect HitGround;
            SoundEffect HitPerson;
            SoundEffect MenuClick;
            SoundEffect MenuSelect;
            #endregion
        
            #region Menu Stuff
        //List of options
        List<MenuOption> MainMenuOptions = new List<MenuOption>();
        //Index to currently selected option
        int MainMenuSelectedIndex = 0;
        //In exit screen?
        bool ExitMode = false;
        bool find2Player = false;
        bool MainMenuFirstRun = false;
        Color MainMenuColor = Color.Red;
        Color MainMenuSelectedColor = Color.White;
        Texture2D MenuBackground;
        Texture2D QuitScreenTrial;
        Texture2D QuitScreen;

        #region BuyScreen
        bool DisplaySignInNotification = false;
                /// <summary>
                /// Frames left to show the sign-in image. DrawBuyScreen counts it down on each
                /// drawn frame and reloads it to 120.
                /// </summary>
                int signInCount = 0;
                Texture2D SignInNotification;
            #endregion    
        #endregion
        
            #region  Credits
            /// <summary>
            /// Alpha of the credits image as a byte. It moves in steps of 5, and 255 is 51 steps of
            /// 5, so the 0..255 checks land on exact values and the byte does not wrap.
            /// </summary>
            byte CreditScreenAlpha = 0;
            Texture2D CreditsScreen;
            #endregion
        
            #region  Transition
            bool TransitionActive = false;
            /// <summary>
            /// Left edge of the sliding transition image. It starts at -1280, off screen to the
            /// left, and moves right 10 pixels per frame.
            /// </summary>
            float TransitionX = -1280;
            GameState TransitionNextState;
            Texture2D TransitionTexture;
            #endregion

        #region LIVE
            bool TellingAFriend = false;
            /// <summary>
            /// Frames, counted only while the Guide stays open, since a tell-a-friend message was
            /// opened. More than 400 earns the arrow reward.
            /// </summary>
            int TellAFriendCount = 0;
            /// <summary>
            /// Caps the arrow reward: a completed message adds two arrows only while fewer than 10
            /// have been counted.
            /// </summary>
            int friendsTold = 0;
            /// <summary>
            /// Last seen number of signed-in gamers. DetermineIfSomeoneSignedOut compares against
            /// it to spot sign-ins and sign-outs.
            /// </summary>
            int NumSignedInGamers = 0;
        #endregion
        #endregion

        #region Constructor/Destructor
        /// <summary>
        /// Only keeps the SpriteBatch and the device. The Draw override receives a SpriteBatch
        /// argument too, but all drawing goes through the one stored here.
        /// </summary>
        public BowMan1(SpriteBatch sprite, GraphicsDevice device)
        {
            this.device = device;
            spriteBatch = sprite;
        }
        #endregion

        #region Loading methods
        public override void LoadContent (ContentManager Content)
        {
            this.Content = Content;
            LoadEverythingElse();
        }
        /// <summary>
        /// The order matters. LoadIntro creates the Camera and spriteFont. LoadActualGame then
        /// reaches ResetNewGame, which reads Camera.CameraCount and builds the Tutorial with that
        /// font. LoadMainMenu loads the sounds that firing and landing play.
        /// </summary>
        private void LoadEverythingElse ()
        {
			LoadIntro();
			LoadActualGame();
			LoadMainMenu();
			LoadTransition();
			EverythingLoaded = true;
		}
		#endregion
		
        #region Update and Draw
        /// <summary>
        /// Entry point for a game started from another screen. It nudges the menu camera, records
        /// player one's pad, and takes that profile's avatar or a random one when no signed-in
        /// gamer matches. The new description reaches Archer1 only when ResetNewGame next builds
        /// the archers.
        /// </summary>
        public void Initilize(PlayerIndex player)
        {
            MenuPosition += MenuVelocity;
            Camera.Speed = .1f;
            Camera.SetDesiredPosition(MenuPosition);
            Camera.Update();
            firstPlayerIndex = player;
            
            bool foundGamer = false;
            foreach (SignedInGamer s in Gamer.SignedInGamers)
            {
                if (s.PlayerIndex == firstPlayerIndex)
                {
                    FirstPlayerAvatar = new AvatarDescription(s.Avatar.Description);
                    foundGamer = true;
                }
            }
            if (!foundGamer)
            {				
         	   FirstPlayerAvatar = AvatarDescription.CreateRandom();
            }
            CurrentGameState = GameState.Game;
        }

        void UpdateGame()
        {
        }
        /// <summary>
        /// Each call moves one channel by .001, so a full climb from black to white takes about
        /// 3000 calls and the descent the same. InverseVariableColor mirrors each channel as 1
        /// minus its value.
        /// </summary>
        public void UpdateColor()
        {
            if (colorUp)
            {
                if (R < 1)
                {
                    R += .001f;
                }
                else if (G < 1)
                {
                    G += .001f;
                }
                else if (B < 1)
                {
                    B += .001f;
                }
                else
                {
                    colorUp = false;
                }

            }
            else
            {
                if (R > 0)
                {
                    R -= .001f;
                }
                else if (G > 0)
                {
                    G -= .001f;
                }
                else if (B > 0)
                {
                    B -= .001f;
                }
                else
                {
                    colorUp = true;
                }

            }
            VariableColor = new Color(R, G, B);
            float r, g, b;
            r = 1 - R;
            g = 1 - G;
            b = 1 - B;
            InverseVariableColor = new Color(r, g, b);
        }
        /// <summary>
        /// Edge test on player one's pad: true only on the frame a button is down in GS but was up
        /// in LGS, so holding it reports once. It is static and public so other code can read the
        /// pad state that this screen's Update refreshes.
        /// </summary>
        public static bool CheckInput(Buttons Button)
        {
            return (GS.IsButtonDown(Button) && LGS.IsButtonUp(Button));
        }
        /// <summary>
        /// Same edge test on the second pad. GS2 and LGS2 are refreshed only in MultiPlayer mode.
        /// </summary>
        bool CheckInput2(Buttons Button)
        {
            return (GS2.IsButtonDown(Button) && LGS2.IsButtonUp(Button));
        }
        /// <summary>
        /// Keyboard edge test: true only on the frame the key goes from up to down.
        /// </summary>
        bool CheckInput(Keys Key)
        {
            return (KS.IsKeyDown(Key) && LKS.IsKeyUp(Key));
        }
        private void ProcessInput()
        {
        }
        /// <summary>
        /// Moves the screen-space reticle by 7.5 pixels per unit of stick deflection, after first
        /// pulling it back toward the anchor when it has been stretched past the power cap.
        /// </summary>
        private void updateCursorLocation (bool FirstPlayer)
        {
			//pretty simple just adjust the position by some arbitrary, 
			//hardcoded, number
			float CursorAdjust = 7.5f;
			// ArrowAngle points from the cursor toward the anchor, so stepping along it pulls an
			// over-stretched cursor back. For example, a cursor 400 pixels from the anchor is more
			// than 355 away and moves 7.5 pixels closer before the stick input is added.
			if (CalculatePower(CursorLocation + Camera.Position, FirstPointPosition) > 355f)
			{
				CursorLocation += new Vector2((float)Math.Cos(ArrowAngle), (float)Math.Sin(ArrowAngle)) * CursorAdjust;
			}
			//Update the cursor Location based on the direction the joystick is pressed.
			if (FirstPlayer)
			{
				CursorLocation.X += GS.ThumbSticks.Left.X * CursorAdjust;
				// Stick Y is positive when pushed up while screen Y grows downward, hence the
				// subtraction.
				CursorLocation.Y -= GS.ThumbSticks.Left.Y * CursorAdjust;
			}
			else
			{
				CursorLocation.X += GS2.ThumbSticks.Left.X * CursorAdjust;
				CursorLocation.Y -= GS2.ThumbSticks.Left.Y * CursorAdjust;
			}
			//constrain the reticle to the screen
			CursorLocation = Vector2.Clamp(CursorLocation, Vector2.Zero, new Vector2(1280, 800));
		}
        /// <summary>
        /// Current input is shifted into the last-frame slots before the new states are read, which
        /// is what the CheckInput edge tests rely on. The second pad is read only in MultiPlayer
        /// mode.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            LKS = KS;
            KS = Microsoft.Xna.Framework.Input.Keyboard.GetState();
            LGS = GS;
            GS = Microsoft.Xna.Framework.Input.GamePad.GetState(firstPlayerIndex);
            LMS = MS;
            MS = Microsoft.Xna.Framework.Input.Mouse.GetState();
            if (MultiPlayer)
            {
                LGS2 = GS2;
                GS2 = Microsoft.Xna.Framework.Input.GamePad.GetState(secondPlayerIndex);
            }
            switch (CurrentGameState)
            {
                // The menu state does no work in this screen's Update.
                case GameState.Menu:
                    break;
                case GameState.Credits:
                    UpdateCredits(gameTime);
                    break;
                case GameState.Game:
                    // Gameplay is frozen while a transition slides, but the transition itself
                    // keeps advancing below.
                    if (!TransitionActive)
                    {
                        UpdateActualGame(gameTime);
                    }
                    break;
            }
            if (TransitionActive)
            {
                UpdateTransition(gameTime);
            }
            UpdateMediaPlayer();
        }

        #region Active Game
        /// <summary>
        /// LoadFiringSequence must come before LoadAvatar. It fills GroundTargets and creates
        /// Player1Arrow, and LoadAvatar's call to ResetNewGame reads GroundTargets[0] and writes
        /// Player1Arrow.InUse.
        /// </summary>
        private void LoadActualGame()
        {
            PLayer1Win = Content.Load<Texture2D>("Game/1stWin");
            PLayer2Win = Content.Load<Texture2D>("Game/2ndWin");
            ThanksTexture = Content.Load<Texture2D>("Game/Thanks");
            PauseScreen = Content.Load<Texture2D>("Game/PauseMenu");
            OutOfArrowsTexture = Content.Load<Texture2D>("Game/OutOfArrows");

            Background = Content.Load<Texture2D>("Game/Background");
            LoadFiringSequence();

            LoadAvatar();
        }
        /// <summary>
        /// Pauses when the Guide is open or a needed pad is disconnected; these cases keep whatever
        /// pause menu was last chosen. A B, Back or Start press from either player pauses into the
        /// plain Pause menu.
        /// </summary>
        private void CheckGameInput()
        {
            if (Guide.IsVisible)
            {
                Paused = true;
            }
            if (!Microsoft.Xna.Framework.Input.GamePad.GetState(firstPlayerIndex).IsConnected)
            {
                Paused = true;
            }
            if (TwoPlayer)
            {
                if (!Microsoft.Xna.Framework.Input.GamePad.GetState(secondPlayerIndex).IsConnected)
                {
                    Paused = true;
                }
            }
            if (CheckInput(Buttons.B) || CheckInput(Buttons.Back) || CheckInput(Buttons.Start))
            {
                if (!Paused)
                {
                    Paused = true;
                    currentPauseState = PauseState.Pause;
                }
            }
            if (TwoPlayer)
            {
                if (CheckInput2(Buttons.B) || CheckInput2(Buttons.Back) || CheckInput2(Buttons.Start))
                {
                    if (!Paused)
                    {
                        Paused = true;
                        currentPauseState = PauseState.Pause;
                    }
                }
            }
        }
        /// <summary>
        /// One gameplay frame: avatars and profile checks first, then either aiming and firing or
        /// the handling of the current pause menu.
        /// </summary>
        private void UpdateActualGame(GameTime gameTime)
        {

            // Consumes the flag set when the transition enters the game, so play starts unpaused
            // with the Pause menu preselected.
            if (PlayGameFirstRun)
            {
                currentPauseState = PauseState.Pause;
                Paused = false;
                PlayGameFirstRun = false;
                OkCheckInput = false;
            }
            
            // Avatars, collisions and profile changes run even while paused, so animations and hit
            // reactions continue behind the pause images.
            UpdateAvatars(gameTime);
            DetermineIfSomeoneSignedOut();
            if (!Paused)
            {
                UpdateFiringSequence();
                UpdateCheating();
            }
            else
            {
                switch (currentPauseState)
                {
                    // Reached when trial player one runs out of arrows. A restarts; X buys; B buys
                    // in trial and otherwise resumes. Telling a friend can also add arrows and
                    // resume.
                    case PauseState.HowToPlay:
                        TellAFriend();
                        if (!Guide.IsVisible && !DisplaySignInNotification)
                        {
                            if (CheckInput(Buttons.A))
                            {
                                ResetNewGame();
                                Paused = false;
                            }
                            if (CheckInput(Buttons.X))
                            {
                                ActivateBuyScreen(firstPlayerIndex);
                            }
                            else
                            {
                                // Any other pad holding X, checked by current state rather than by
                                // edge, opens the purchase flow for that pad; the first pad found
                                // stops the scan.
                                for (PlayerIndex p = PlayerIndex.One; p <= PlayerIndex.Four; p++)
                                {
                                    if (Microsoft.Xna.Framework.Input.GamePad.GetState(p).Buttons.X == ButtonState.Pressed)
                                    {
                                        if (p != firstPlayerIndex)
                                        {
                                            ActivateBuyScreen(p);
                                        }
                                        break;
                                    }
                                }
                            }
                            if (CheckInput(Buttons.B))
                            {
                                if (Guide.IsTrialMode)
                                {
                                    ActivateBuyScreen(firstPlayerIndex);
                                }
                                else
                                {
                                    Paused = false;
                                }
                            }
                            if (TwoPlayer)
                            {
                                if (CheckInput2(Buttons.A) || CheckInput(Keys.Enter))
                                {
                                    ResetNewGame();
                                    Paused = false;
                                }
                                if (CheckInput2(Buttons.X) || CheckInput(Keys.X))
                                {
                                    ActivateBuyScreen(secondPlayerIndex);
                                }
                                if (CheckInput2(Buttons.B))
                                {
                                    if (Guide.IsTrialMode)
                                    {
                                        Paused = false;
                                        ActivateBuyScreen(firstPlayerIndex);
                                    }
                                }
                            }
                        }
                        break;                    
                    // Both win screens share one handler. A, or Enter, leaves through
                    // FadeTransition and MenuScreen, with a second LastScreen call in two-player
                    // mode. X restarts the match.
                    case PauseState.Player1Win:
                    case PauseState.Player2Win:
                        if (!Guide.IsVisible && !DisplaySignInNotification)
                        {
                            if (CheckInput(Buttons.A) || CheckInput(Keys.Enter))
                            {
                                FadeTransition.ActivateBack();
                                MenuScreen.LastScreen();
                                if (TwoPlayer)
                                {
                                    MenuScreen.LastScreen();
                                }
                                Paused = false;
                            }
                            if (CheckInput(Buttons.X) || CheckInput(Keys.X))
                            {
                                ResetNewGame();
                                Paused = false;
                            }
                            TellAFriend();
                            if (TwoPlayer)
                            {
                                if (CheckInput2(Buttons.A) || CheckInput(Keys.Enter))
                                {
                                    FadeTransition.ActivateBack();
                                    MenuScreen.LastScreen();
                                    if (TwoPlayer)
                                    {
                                        MenuScreen.LastScreen();
                                    }
                                    Paused = false;
                                }
                                if (CheckInput2(Buttons.X) || CheckInput(Keys.X))
                                {
                                    ResetNewGame();
                                    Paused = false;
                                }
                                if (CheckInput2(Buttons.Y))
                                {
                                }
                            }
                        }
                        break;

                    // Pause menu: B or Enter resumes, X or the X key restarts, and A or the B key
                    // leaves.
                    case PauseState.Pause:
                        if (!Guide.IsVisible && !DisplaySignInNotification)
                        {
                            if (CheckInput(Buttons.B) || CheckInput(Keys.Enter))
                            {
                                Paused = false;
                            }
                            if (CheckInput(Buttons.X) || CheckInput(Keys.X))
                            {
                                ResetNewGame();
                                Paused = false;
                            }
                            if (CheckInput(Buttons.A) || CheckInput(Keys.B))
                            {
                                FadeTransition.ActivateBack();
                                MenuScreen.LastScreen();
                                if (TwoPlayer)
                                {
                                    MenuScreen.LastScreen();
                                }
                                Paused = false;
                            }
                            if (CheckInput(Buttons.Y))
                            {
                            }
                            TellAFriend();
                            if (TwoPlayer)
                            {
                                if (CheckInput2(Buttons.B))
                                {
                                    Paused = false;
                                }
                                if (CheckInput2(Buttons.A))
                                {
                                    FadeTransition.ActivateBack();
                                    MenuScreen.LastScreen();
                                    if (TwoPlayer)
                                    {
                                        MenuScreen.LastScreen();
                                    }
                                    Paused = false;
                                }
                                if (CheckInput2(Buttons.X) || CheckInput(Keys.X))
                                {
                                    ResetNewGame();
                                    Paused = false;
                                }
                                if (CheckInput2(Buttons.Y))
                                {
                                }
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Draws in three passes: a sprite batch for the background and trial arrow icons, then the
        /// 3D avatars, bows and arrow models, then a second sprite batch for the aim readout and
        /// pause overlays. SaveStateMode.SaveState restores the device state after each batch so
        /// the 3D pass is not drawn with sprite settings.
        /// </summary>
        private void DrawActualGame(GameTime gameTime)
        {
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
            RenderGame();
            DrawArrowsOnGround();
            spriteBatch.End();

            if (Archer1.Renderer.IsLoaded)
            {
                DrawAvatar(ref Archer1);
                // Bone 49 stays at identity until UpdateArcher computes this archer's world bones
                // after a ResetForShooting, so the bow is skipped rather than drawn at the origin.
                if (Archer1.BoneWorldSpace[49] != Matrix.Identity)
                {
                    DrawBow(ref Archer1, MathHelper.Pi);
                }
            }
            if (Archer2.Renderer.IsLoaded)
            {
                DrawAvatar(ref Archer2);
                if (Archer2.BoneWorldSpace[49] != Matrix.Identity)
                {
                    DrawBow(ref Archer2, MathHelper.Pi);
                }
            }
            // The arrow in flight is a 3D model here. RenderArrow's 2D sprite path is not part of
            // this draw.
            if (Player1Arrow.InUse)
            {
                DrawArrowModel();
            }

            DrawArrowsInGround();

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);

            DrawForgroundStuff();
            #region  Draw Pause Screens
            if (Paused)
            {
                switch (currentPauseState)
                {
                    case PauseState.HowToPlay:
                        if (Guide.IsTrialMode)
                        {
                            spriteBatch.Draw(OutOfArrowsTexture, Vector2.Zero, Color.White);
                        }
                        else
                        {
                            spriteBatch.Draw(ThanksTexture, Vector2.Zero, Color.White);
                        }
                        break;
                    case PauseState.Player1Win:
                        spriteBatch.Draw(PLayer1Win, Vector2.Zero, Color.White);
                        break;
                    case PauseState.Player2Win:
                        spriteBatch.Draw(PLayer2Win, Vector2.Zero, Color.White);
                        break;
                    case PauseState.Pause:
                        spriteBatch.Draw(PauseScreen, Vector2.Zero, Color.White);
                        break;
                }
                DrawBuyScreen();
            }
            #endregion
            spriteBatch.End();
        }

        /// <summary>
        /// Draws the measure image and the angle and power readouts while someone aims.
        /// </summary>
        private void DrawForgroundStuff()
        {
            #region Draw Archer Pointers
            if (FirstPointSelected && !Paused && CurrentGameState == GameState.Game)
            {
                if (FirstPlayerTurn)
                {
                    spriteBatch.Draw(Measure, FirstPointPosition - Camera.Position, null, Color.White, 0, MeasureOffset, 1, SpriteEffects.None, 0f);
                    // The angle is shown in degrees after wrapping to -180..180. Screen Y grows
                    // downward, so a shot toward the upper right reads -45.
                    spriteBatch.DrawString(spriteFont, Math.Round(MathHelper.ToDegrees(MathHelper.WrapAngle(ArrowAngle)), 2).ToString(), ArrowAngleTextPos, StatTextColor);
                    // Power is shown as a percentage of the 350 cap, so a power of 262.5 reads 75.
                    // The text is rotated to lie along the aim line at ArrowPowerTextPos, which
                    // RenderArrowPowerMeter set earlier in this frame.
                    spriteBatch.DrawString(spriteFont, Math.Round(((100 * (ArrowPower / 350))), 0).ToString(), ArrowPowerTextPos + ArrowPowerTextOffset, StatTextColor, ArrowAngle, Vector2.Zero, 1, SpriteEffects.None, 0f);
                }
                else
                {

                    // Player two aims leftward, so the measure image is flipped and shifted by its
                    // width. The readouts subtract or add pi, so a shot straight left reads 0
                    // degrees.
                    spriteBatch.Draw(Measure, FirstPointPosition - Camera.Position + new Vector2(MeasureOffset.X, 0), null, Color.White, 0, MeasureOffset, 1, SpriteEffects.FlipHorizontally, 0f);
                    spriteBatch.DrawString(spriteFont, Math.Round(MathHelper.ToDegrees(MathHelper.WrapAngle(ArrowAngle - MathHelper.Pi)), 2).ToString(), ArrowAngleTextPos, StatTextColor);
                    spriteBatch.DrawString(spriteFont, Math.Round(((100 * (ArrowPower / 350))), 0).ToString(), ArrowPowerTextPos + ArrowPowerTextOffset, StatTextColor, ArrowAngle + MathHelper.Pi, Vector2.Zero, 1, SpriteEffects.None, 0f);
                }
            }
            #endregion
        }
        private void StartNewGame(GameTime gameTime)
        {
            UpdateActualGame(gameTime);
        }
        private void ResetTutorial()
        {
            ActiveTutorial = new Tutorial(spriteFont);
        }
        /// <summary>
        /// Advances the tutorial for whichever human is shooting: A moves from PressA to Aim, 151
        /// frames of aiming move it on to Fire, and A then marks it Done and counts a completed
        /// run. This runs before the firing checks in the same frame, and CheckInput does not
        /// consume the press, so the same A also anchors or fires the shot.
        /// </summary>
        private void UpdateTutorial()
        {
            if (FirstPlayerTurn)
            {
                switch (ActiveTutorial.State)
                {
                    case Tutorial.TutorialState.PressA:
                        if (CheckInput(Buttons.A))
                        {
                            ActiveTutorial.State = Tutorial.TutorialState.Aim;
                        }
                        break;
                    case Tutorial.TutorialState.Aim:
                        ActiveTutorial.AimCount += 1;
                        if (ActiveTutorial.AimCount > 150)
                        {
                            ActiveTutorial.State = Tutorial.TutorialState.Fire;
                            ActiveTutorial.AimCount = 0;
                        }
                        break;
                    case Tutorial.TutorialState.Fire:
                        if (CheckInput(Buttons.A))
                        {
                            ActiveTutorial.State = Tutorial.TutorialState.Done;
                            ActiveTutorial.TimesRun += 1;
                        }
                        break;
                }
            }
            else if (TwoPlayer)
            {
                switch (ActiveTutorial.State)
                {
                    case Tutorial.TutorialState.PressA:
                        if (CheckInput2(Buttons.A))
                        {
                            ActiveTutorial.State = Tutorial.TutorialState.Aim;
                        }
                        break;
                    case Tutorial.TutorialState.Aim:
                        ActiveTutorial.AimCount += 1;
                        if (ActiveTutorial.AimCount > 150)
                        {
                            ActiveTutorial.State = Tutorial.TutorialState.Fire;
                            ActiveTutorial.AimCount = 0;
                        }
                        break;
                    case Tutorial.TutorialState.Fire:
                        if (CheckInput2(Buttons.A))
                        {
                            ActiveTutorial.State = Tutorial.TutorialState.Done;
                            ActiveTutorial.TimesRun += 1;
                        }
                        break;
                }
            }
        }

        #region Main Logic
        /// <summary>
        /// Replaces Player1Arrow with a fresh arrow launched from the archer's StartPos. Both
        /// archers and the AI fire through this one field, so only one arrow is in flight at a
        /// time.
        /// </summary>
        private void FireArrow(float Rotation, float Power, Archer Arch)
        {
            Player1Arrow = new Arrow(Arch.StartPos, Rotation, Power);
            Player1Arrow.Fire();
            FireBow.Play();
        }
        /// <summary>
        /// Draws the arrow sprite at its world position minus the camera offset, turned by the
        /// arrow's rotation about its Offset origin.
        /// </summary>
        private void RenderArrow(ref Arrow arrow)
        {
            if (arrow.InUse)
            {
                spriteBatch.Draw(ArrowText, arrow.Position - Camera.Position, null, Color.White, arrow.Rotation, arrow.Offset, 1, SpriteEffects.None, 0f);
            }
        }
        #endregion

        /// <summary>
        /// The measure image's origin is its right edge at half height, so the image ends at the
        /// anchor point. The arrow made here is not in use; it only gives Player1Arrow a value
        /// before the first shot.
        /// </summary>
        private void LoadFiringSequence()
        {
            LoadArrowTrail();
            LoadStartDistances();
            Measure = Content.Load<Texture2D>("Game/Measure");
            MeasureOffset = new Vector2(Measure.Width, Measure.Height / 2);
            ArrowText = Content.Load<Texture2D>("Game/ArrowText");
            Cursor = Content.Load<Texture2D>("Game/Cursor");
            Player1Arrow = new Arrow(FirstPointPosition, 0f, ArrowPower);
            FirstPointTexture = Content.Load<Texture2D>("Game/powerbar");
            LoadGroundTargets();
            TutorialImages.Add(Content.Load<Texture2D>("Game/Tutorial/Instructions1"));
            TutorialImages.Add(Content.Load<Texture2D>("Game/Tutorial/Instructions2"));
            TutorialImages.Add(Content.Load<Texture2D>("Game/Tutorial/Instructions3"));
        }
        /// <summary>
        /// Called after every shot and on each new game. It clears the anchor and returns the
        /// tutorial to PressA, or to Done once four runs have completed.
        /// </summary>
        private void ResetFiringSequence()
        {
            FirstPointSelected = false;
            FirstPointPosition = Vector2.Zero;
            ActiveTutorial.ResetTutorial();
        }
        /// <summary>
        /// Per-frame turn logic: end-of-round checks, input from the current shooter or the AI,
        /// arrow flight, and the camera choreography that gates when the next turn may start.
        /// </summary>
        private void UpdateFiringSequence()
        {
            CheckGameInput();
            UpdateMovingClouds();

            ActiveTutorial.Draw = false;
            // NextTurn sets BlinkCount to 100 during UpdateAvatars earlier in the same frame, so
            // this sees 100 only on the frame a hit lands on an archer with one ring left.
            if (Archer1.GroundDir.Rings == 1 && Archer1.GroundDir.BlinkCount == 100)
            {
                AIDead = true;
            }
            else if (Archer2.GroundDir.Rings == 1 && Archer2.GroundDir.BlinkCount == 100)
            {
                AIDead = true;
            }
            // With no rings left, the camera heads to the surviving archer and the win screen
            // appears once it is within 100 pixels of its target.
            if (Archer1.GroundDir.Rings == 0)
            {
                GameEnded = true;
                Camera.SetDesiredPosition(Archer2.StartPos);
                if (Camera.EndStationary())
                {
                    Paused = true;
                    currentPauseState = PauseState.Player2Win;
                }
            }
            else if (Archer2.GroundDir.Rings == 0)
            {
                GameEnded = true;
                Camera.SetDesiredPosition(Archer1.StartPos);
                if (Camera.EndStationary())
                {
                    Paused = true;
                    currentPauseState = PauseState.Player1Win;
                }
            }
            // Input is accepted only when the camera has settled within 15 pixels of its target
            // and has held more than 25 frames since the last arrow stopped.
            if (!GameEnded && Camera.Stationary() && Camera.CameraCount > Camera.CameraCountValue)
            {
                UpdateTutorial();
                if (FirstPlayerTurn)
                {
                    ActiveTutorial.Draw = true;
				    if (!FirstPointSelected)
				    {
                        // In trial mode, player one's empty quiver opens the out-of-arrows screen
                        // instead of a shot.
                        if (Guide.IsTrialMode && Archer1.NumArrows == 0)
                        {
                            Paused = true;
                            currentPauseState = PauseState.HowToPlay;
                        }
					    // The left mouse button is tested while held, not on a new press, so
					    // holding it anchors the aim on the first eligible frame. The anchor is
					    // the screen point (640, 400) converted to world pixels.
					    if (CheckInput(Buttons.A) || (MS.LeftButton == ButtonState.Pressed))
					    {
                            Archer1.ActiveAnimation = RunningAnimation.inGame;
                            Archer1.ResetAnimationThing = true;
						    FirstPointSelected = true;
						    FirstPointPosition = DefaultCursorLocation + Camera.Position;
					    }
				    }
				    else
				    {
					    updateCursorLocation(true);
					    ArrowAngle = CalculateAngle(FirstPointPosition - (CursorLocation + Camera.Position));
					    ArrowPower = Math.Min(350, CalculatePower(FirstPointPosition, CursorLocation + Camera.Position));
					    // The shot fires on a fresh A press or on the frame the right mouse button
					    // is pressed. Power is the cursor's distance from the anchor, capped at
					    // 350.
					    if (CheckInput(Buttons.A) || (MS.RightButton == ButtonState.Pressed && LMS.RightButton == ButtonState.Released))
					    {
						    FireArrow(ArrowAngle, ArrowPower, Archer1);
						    Archer1.CursorLocation = CursorLocation;
						    ResetFiringSequence();
						    if (TwoPlayer)
						    {
							    CursorLocation = DefaultCursorLocation;
						    }
						    else
						    {
                                CursorLocation = DefaultCursorLocation;
						    }
					    }
				    }
                }
                else
                {
                    // Archer2 is controlled by the second pad in two-player mode and by UpdateAI
                    // otherwise; AIDead stops both.
                    if (TwoPlayer && !AIDead)
                    {
                        ActiveTutorial.Draw = true;
                        if (!FirstPointSelected)
                        {
                            if (CheckInput2(Buttons.A))
                            {
                                Archer2.ActiveAnimation = RunningAnimation.inGame;
                                Archer2.ResetAnimationThing = true;
                                FirstPointSelected = true;
                                FirstPointPosition = DefaultCursorLocation + Camera.Position;
                            }
                        }
                        else
                        {
                            updateCursorLocation(false);
                            ArrowAngle = CalculateAngle(FirstPointPosition - (CursorLocation + Camera.Position));
                            ArrowPower = Math.Min(350, CalculatePower(FirstPointPosition, CursorLocation + Camera.Position));
                            if (CheckInput2(Buttons.A))
                            {
                                FireArrow(ArrowAngle, ArrowPower, Archer2);
                                Archer2.CursorLocation = CursorLocation;
                                ResetFiringSequence();
                                CursorLocation = DefaultCursorLocation;
                            }
                        }
                    }
                    else
                    {
                        if (AIClearToGO)
                        {
                            if (!AIDead)
                            {
                                UpdateAI();
                            }
                        }
                    }
                }
            }
            // PositionV3 is taken from the position before this frame's move, so the 3D model and
            // the collision tests trail the 2D position by one step.
            Player1Arrow.PositionV3 = PositionFromVec2(Player1Arrow.Position);
            Player1Arrow.Update(CloudSpeed);
            UpdateArrowTrail();
            if (Player1Arrow.InUse)
            {
                Camera.SetDesiredPosition(Player1Arrow.Position);
                Camera.UpdateCameraSpeed(.2f);
                Camera.CameraCount = 0;
                // The arrow lands once its Y passes 3850, 150 pixels above the bottom of the
                // 4000-pixel-high world tile.
                if (Player1Arrow.Position.Y > ScreenTileSize.Y - 150)
                {
                    NextTurn(false);
                }
                // A trail piece is placed 75 pixels behind the arrow along its direction and 25
                // pixels higher.
                ActivateArrowTrail(ref Player1Arrow.Rotation, Player1Arrow.Position - Player1Arrow.Direction * 75f - new Vector2(0f, 25f));
            }
            else if (!GameEnded && Camera.CameraCount > Camera.CameraCountValue)
            {
                Camera.UpdateCameraSpeed(.05f);
                if (FirstPlayerTurn)
                {
                    Camera.SetDesiredPosition(Archer1.StartPos);
                }
                else
                {
                    Camera.SetDesiredPosition(Archer2.StartPos);
                    AIClearToGO = true;
                }
            }
            else
            {
                Camera.CameraCount++;
            }
            Camera.Update();
        }
        /// <summary>
        /// Outside trial mode, holding both shoulders, the left stick click and D-pad left together
        /// sets Cheating. With it set, hits on Archer1 play their animations but remove no ring.
        /// </summary>
        private void UpdateCheating()
        {
            if (!Guide.IsTrialMode)
            {
                if (GS.Buttons.LeftShoulder == ButtonState.Pressed)
                {
                    if (GS.Buttons.RightShoulder == ButtonState.Pressed)
                    {
                        if (GS.Buttons.LeftStick == ButtonState.Pressed)
                        {
                            if (GS.DPad.Left == ButtonState.Pressed)
                            {
                                Cheating = true;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Ends a shot. It adjusts the AI's next power, records a ground landing or plays the hit
        /// reactions, spends an arrow, and passes the turn while both archers still have rings.
        /// </summary>
        private void NextTurn(bool HitPlayer)
        {
            Player1Arrow.InUse = false;
            // Runs only after an AI shot. A miss rescales the power from where the arrow landed; a
            // hit keeps the power and only applies the shrinking random jitter.
            if (!TwoPlayer && !FirstPlayerTurn)
            {
                if (!HitPlayer)
                {
                    CalculateNextAIShot();
                }
                else
                {
                    CalculateRandomness();
                }
            }
            // A landed arrow keeps its 3D matrix and its 2D position so DrawArrowsInGround can
            // redraw it at the right place as the camera moves.
            if (!HitPlayer)
            {
                HitGround.Play();
                ArrowsInGround.Add(Player1Arrow.Word);
                ArrowsInGroundv2.Add(Player1Arrow.Position);
            }
            else if (FirstPlayerTurn)
            {
                HitGround.Play();
                Archer1.ActiveAnimation = RunningAnimation.laugh;
                Archer2.ActiveAnimation = RunningAnimation.die;
                Die.CurrentPosition = new TimeSpan(0);
                Die.currentKeyframe += 10;
                DieReverse = false;
                // A hit on an untouched Archer2 resets the AI's power and sets the jitter range to
                // zero.
                if (Archer2.GroundDir.Rings == 3)
                {
                    ResetAI();
                    AIRange = new Point(0, 0);
                }
                Archer2.GroundDir.BlinkCount = 100;
            }
            else if (!FirstPlayerTurn)
            {
                HitGround.Play();
                Archer2.ActiveAnimation = RunningAnimation.laugh;
                Archer1.ActiveAnimation = RunningAnimation.die;
                Die.CurrentPosition = new TimeSpan(0);
                Die.currentKeyframe += 10;
                if (!Cheating)
                {
                    Archer1.GroundDir.BlinkCount = 100;
                }
                DieReverse = false;
            }
            // The arrow is charged to the archer whose turn it was, whether the shot hit or
            // missed.
            if (FirstPlayerTurn)
            {
                Archer1.NumArrows--;

            }
            if (!FirstPlayerTurn)
            {
                Archer2.NumArrows--;
            }

            // Once either archer is out of rings the turn stays where it is, which leaves the
            // end-of-round camera logic in UpdateFiringSequence to finish the match.
            if (Archer1.GroundDir.Rings > 0 && Archer2.GroundDir.Rings > 0)
            {
                FirstPlayerTurn = !FirstPlayerTurn;
            }
            // A hit that leaves an archer blinking on its last ring makes the other archer
            // celebrate and this one cry.
            if (Archer1.GroundDir.Rings == 1 && Archer1.GroundDir.BlinkCount == 100)
            {
                Archer2.ActiveAnimation = RunningAnimation.Celebrate;
                Archer1.ActiveAnimation = RunningAnimation.sad;
            }
            else if (Archer2.GroundDir.Rings == 1 && Archer2.GroundDir.BlinkCount == 100)
            {
                Archer1.ActiveAnimation = RunningAnimation.Celebrate;
                Archer2.ActiveAnimation = RunningAnimation.sad;
            }
        }
     
        private float CalculatePower(Vector2 Point1, Vector2 Point2) //pretty simple, the distance between the 2 points
        {                                //is how strong the archer shoots the arrow
            return Vector2.Distance(Point1, Point2);
        }
        /// <summary>
        /// Returns the screen-space direction of Difference in radians, with 0 pointing right and
        /// -pi/2 pointing up. For example, (200, 0) gives atan2(200, 0) - pi/2 = 0, and (0, -100)
        /// gives -pi/2.
        /// </summary>
        private float CalculateAngle(Vector2 Difference)
        {
            return (float)(Math.Atan2((double)Difference.X, (double)-Difference.Y) - MathHelper.Pi / 2);
        }
        #endregion
        #region Render Background
        /// <summary>
        /// Draws the fixed backdrop, then three 1300-pixel ground and cloud tiles around the
        /// camera, then each archer's ring target.
        /// </summary>
        private void RenderBackground()
        {
            PosToDrawScreen.Clear();
            spriteBatch.Draw(Background, Vector2.Zero, Color.White);
            //calculate how many tiles we will need to draw on X, and how many on Y
            int HorizontalCount = (int)(Camera.Position.X / ScreenTileSize.X) + 1;
            int VerticleCount = (int)(Camera.Position.Y / ScreenTileSize.Y);
	    //Render which tiles of sky and wall to draw
	    for (int CurrentHorizontal = HorizontalCount - 2; CurrentHorizontal < HorizontalCount + 1; CurrentHorizontal++)
            {
                PosToDrawScreen.Add(new Vector2(ScreenTileSize.X * CurrentHorizontal, 0) - Camera.Position);
            }

            //Set up for the actual drawing's up
            foreach (Vector2 ToDraw in PosToDrawScreen)
            {
                spriteBatch.Draw(GroundTexture, ToDraw, Color.White);
                spriteBatch.Draw(MovingClouds, ToDraw + MovingCloudPosition, Color.White);
            }

            DrawGroundDirt(Archer1);
            DrawGroundDirt(Archer2);
        }
        private void LoadStartDistances()
        {
            StartDistances.Add(7000);
            StartDistances.Add(4000);
            StartDistances.Add(8000);
            StartDistances.Add(5000);
            StartDistances.Add(6000);
        }
        /// <summary>
        /// Steps startDistanceIndex through the five entries and wraps from the last back to 0.
        /// </summary>
        private void IterateStartDistance()
        {
            if (startDistanceIndex < StartDistances.Count - 1)
            {
                startDistanceIndex++;
            }
            else
            {
                startDistanceIndex = 0;
            }
        }
        /// <summary>
        /// Random.Next excludes its upper bound, so the spacing is 4000 to 8999 pixels.
        /// </summary>
        private int GetStartDistance()
        {
            return RockRand.Next(MinStartDistance, MaxStartDistance);
        }
        /// <summary>
        /// Builds a fresh match. Note the argument order: the local StartPosition becomes each
        /// Archer's DesiredPos, where the avatar and its ring target stand, while the Vector2 150
        /// pixels inward with Y 3600 becomes StartPos, where arrows launch and the camera frames.
        /// </summary>
        private void ResetNewGame()
        {
            ResetTutorial();
            GameEnded = false;
            Player1Arrow.InUse = false;
            // Player one stands at (300, 3850). Player two stands 4300 to 9299 pixels further
            // along X, at the same height.
            Vector2 StartPosition = new Vector2(300, ScreenTileSize.Y - 150);
            Archer1 = new Archer(true, StartPosition, new Vector2(StartPosition.X + 150, 3600), AvatarRotation, FirstPlayerAvatar);
            // Each ring target sits left of its archer's adjusted DesiredPos and a quarter of the
            // target's height above it. Player one's target is shifted a further 50 pixels right.
            Archer1.GroundDir = new Ground(new Vector2(Archer1.DesiredPos.X - (GroundTargets[0].Width / 1.5f), Archer1.DesiredPos.Y - (GroundTargets[0].Height / 4)) + new Vector2(50, 0));
            StartPosition = new Vector2((float)(300 + GetStartDistance()), ScreenTileSize.Y - 150);
            Archer2 = new Archer(false, StartPosition, new Vector2(StartPosition.X - 150, 3600), new Vector3(1.5f, 0, -1.7f), TwoPlayer ? SecondPlayerAvatar : RandomDiscription);
            Archer2.GroundDir = new Ground(new Vector2(Archer2.DesiredPos.X - (GroundTargets[0].Width / 2.5f), Archer2.DesiredPos.Y - (GroundTargets[0].Height / 4)));
            Archer1.StuckArrowOffsets.Clear();
            Archer1.StuckBones.Clear();
            Archer2.StuckArrowOffsets.Clear();
            Archer2.StuckBones.Clear();
            ResetFiringSequence();
            FirstPlayerTurn = true;
            Camera.CameraCount = 0;
            ArrowsInGround.Clear();
            ArrowsInGroundv2.Clear();
            ResetAI();
            AIFirstRun = true;
        }
        private void UpdateGamePlay()
        {
        }
        /// <summary>
        /// Draws ten shrinking trail sprites from the anchor toward the cursor and records where
        /// the power text goes. With power 200 the sprites sit 0, 20, ... 180 pixels out at scales
        /// 1 down to .1, and the text lands 200 pixels out.
        /// </summary>
        private void RenderArrowPowerMeter()
        {
            Vector2 Position = FirstPointPosition - Camera.Position;

            float Magnitude = ArrowPower / 10; ;
            float Angle = ArrowAngle + MathHelper.Pi;
            Vector2 Direction = new Vector2((float)Math.Cos(Angle), (float)Math.Sin(Angle));
            ArrowPowerTextPos = Position + Direction * ArrowPower;
            for (int i = 0; i < 10; i++)
            {
                //Arrows in the powermeter
                spriteBatch.Draw(ArrowTrailTexture, Position + Direction * Magnitude * i, null, Color.White, Angle, new Vector2(7, 10), 1 - (.1f * i), SpriteEffects.None, 0);
            }
        }
        /// <summary>
        /// The power meter is drawn only while unpaused. The tutorial images appear only once the
        /// camera is within 15 pixels of its target.
        /// </summary>
        private void RenderGame()
        {
            RenderBackground();

            if (!Paused)
                RenderArrowPowerMeter();
            DrawArrowTrail();
            if (!Paused && Camera.Stationary())
            {
                ActiveTutorial.DrawTutorial(new Vector2(300, 300), ref spriteBatch,ref TutorialImages);
            }
        }
        private void LoadGroundTargets()
        {
            GroundTargets.Add(Content.Load<Texture2D>("Game/groundtarget1ring"));
            GroundTargets.Add(Content.Load<Texture2D>("Game/groundtarget2rings"));
            GroundTargets.Add(Content.Load<Texture2D>("Game/groundtarget"));
        }
        /// <summary>
        /// The target is hidden on alternate blink phases while Ground counts down a hit, which
        /// makes it flash before a ring is removed.
        /// </summary>
        private void DrawGroundDirt(Archer Arch)
        {
            if (Arch != null)
            {
                if (Arch.GroundDir.Rings > 0 && Arch.GroundDir.ShowRings)
                {
                    spriteBatch.Draw(GroundTargets[Arch.GroundDir.Rings - 1],
                        Arch.GroundDir.Position - Camera.Position, Color.White);
                }
            }
        }
        /// <summary>
        /// Sets the wind that Arrow.Update adds to every horizontal step. Difficulty 2 gives a
        /// magnitude of 5 plus -2 to just under 2, so 3 to about 7, in a random direction. Values
        /// other than 1, 2 and 3 leave CloudSpeed as it was.
        /// </summary>
        public void SetDifficulty(int difficulty)
        {
            switch (difficulty)
            {
                case 1:
                    CloudSpeed = (3.0f + (RockRand.Next(-1000, 1000) / 500f)) * Sign();
                    break;
                case 2:
                    CloudSpeed = (5.0f + (RockRand.Next(-1000, 1000) / 500f)) * Sign();
                    break;
                case 3:
                    CloudSpeed = (7.0f + (RockRand.Next(-1000, 1000) / 500f)) * Sign();
                    break;
            }
        }
        /// <summary>
        /// Random.Next(2) returns 0 or 1, so the result is -1 or 1 with equal odds.
        /// </summary>
        float Sign()
        {
            return RockRand.Next(2) == 1 ? 1 : -1;
        }
        /// <summary>
        /// Scrolls the cloud layer by the wind speed and keeps its offset within -2600..0 by
        /// jumping exactly one 1300-pixel tile width back to -1300.
        /// </summary>
        private void UpdateMovingClouds()
        {
            MovingCloudPosition.X += CloudSpeed;
            if (MovingCloudPosition.X > 0)
            {
                MovingCloudPosition.X = -1300;
            }
            if (MovingCloudPosition.X < -2600)
            {
                MovingCloudPosition.X = -1300;
            }

            // The wall scrolls at one fortieth of the camera's remaining distance to its target,
            // in the camera's direction of travel. For example, camera X 1000 with target X 1400
            // gives +10 per frame.
            float wallScroll = 0;
            if (Camera.Position.X < Camera.DesiredPosition.X)
                wallScroll = Math.Abs(Camera.Position.X - Camera.DesiredPosition.X) / 40f;
            else
                wallScroll = -Math.Abs(Camera.Position.X - Camera.DesiredPosition.X) / 40f;
            MovingWallPosition.X += wallScroll;
            if (MovingWallPosition.X > 0 || MovingWallPosition.X < -2600)
            {
                MovingWallPosition.X = -1300;
            }
        }
        /// <summary>
        /// Draws the arrow in flight with the world matrix that Arrow.Update built, lit by the
        /// default rig.
        /// </summary>
        private void DrawArrowModel()
        {
             foreach (ModelMesh mesh in GlobalResourceLibrary.Arrow.Meshes)
            {
                 foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = Player1Arrow.Word;
                    effect.View = view;
                    effect.Projection = projection;
                }
                mesh.Draw();
            }
        }
        /// <summary>
        /// Each stored matrix keeps the landing rotation, but its translation is recomputed every
        /// frame from the stored pixel position. That way landed arrows stay fixed in the world as
        /// the camera pans.
        /// </summary>
        private void DrawArrowsInGround()
        {
                for (int i = 0; i < ArrowsInGround.Count; i++)
                {
                    DrawMatrix = ArrowsInGround[i];
                    DrawMatrix.Translation = PositionFromVec2(ArrowsInGroundv2[i]);
                    foreach (ModelMesh mesh in GlobalResourceLibrary.Arrow.Meshes)
                    {
                        foreach (BasicEffect effect in mesh.Effects)
                        {
                            effect.World = DrawMatrix;
                            effect.View = view;
                            effect.Projection = projection;
                        }
                        mesh.Draw();
                    }
                }

        }
        /// <summary>
        /// Draws the arrow at Index in the archer's parallel StuckArrowOffsets and StuckBones
        /// lists, attached to that bone's current world matrix at 1% scale.
        /// </summary>
        private void DrawArrowModel(Archer Arch, int Index)
        {
            foreach (ModelMesh mesh in GlobalResourceLibrary.Arrow.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = Matrix.CreateScale(.01f) * Arch.StuckArrowOffsets[Index] * Arch.BoneWorldSpace[Arch.StuckBones[Index]];

                    effect.View = view;
                    effect.Projection = projection;
                }
                mesh.Draw();
            }
        }
        /// <summary>
        /// Maps a world pixel to 3D relative to the current camera, with the screen centre at the
        /// origin and Y fixed at 0. For example, the left edge (0 pixels across) gives X = 3.8, and
        /// the bottom edge (800 pixels down) gives Z = -2.25.
        /// </summary>
        private Vector3 PositionFromVec2(Vector2 Position)
        {
            Vector2 PositionDiff = Position - Camera.Position;
            Vector3 Position3d = Vector3.Zero;
            Position3d.X = -((PositionDiff.X / 1280 - .5f) * XAvatarOffsetFactor);
            Position3d.Z = -((PositionDiff.Y / 800 - .5f) * YAvatarOffsetFactor);
            float Distance = ((2f * (Math.Abs((PositionDiff.X / 1280) - .5f))));
            return Position3d;
        }
        /// <summary>
        /// Sets up avatar data, first building a match with random avatars that Initilize or
        /// StartTwoPlayerGame can later replace. It then creates the preset animations, the loaded
        /// faint animation and identity-filled bone lists sized to AvatarRenderer.BoneCount.
        /// </summary>
        private void LoadAvatar()
        {
            ArrowOnGroundTexture = Content.Load<Texture2D>("Game/arrowIcon");
            RandomDiscription = AvatarDescription.CreateRandom();
            Vector2 TargetPosition = new Vector2(640, 3600);
            FirstPlayerAvatar = AvatarDescription.CreateRandom();
            SecondPlayerAvatar = AvatarDescription.CreateRandom();
            ResetNewGame();
            Expression = new AvatarExpression();
            Expression.Mouth = AvatarMouth.Smile;
            BonesToCheck.Add(2);
            BonesToCheck.Add(3);
            BonesToCheck.Add(6);
            BonesToCheck.Add(8);
            BonesToCheck.Add(14);
            BonesToCheck.Add(20);
            BonesToCheck.Add(22);
            BonesToCheck.Add(0);
            BonesToCheck.Add(1);
            BonesToCheck.Add(5);
            BonesToCheck.Add(11);
            Laugh = new AvatarAnimation(AvatarAnimationPreset.MaleLaugh);
            Celebrate = new AvatarAnimation(AvatarAnimationPreset.Celebrate);
            Standing = new AvatarAnimation(AvatarAnimationPreset.Clap);
            Sad = new AvatarAnimation(AvatarAnimationPreset.FemaleCry);
            // The die reaction is a custom keyframe animation loaded as content. It plays through
            // CustomAvatarAnimationPlayer, unlike the built-in presets.
            CustomAvatarAnimationData DieData = Content.Load<CustomAvatarAnimationData>("AvatarAnimations/Faint");
            Die = new CustomAvatarAnimationPlayer(DieData.Name, DieData.Length, DieData.Keyframes);
            bonesWorldSpace = new List<Matrix>(AvatarRenderer.BoneCount);
            for (int i = 0; i < AvatarRenderer.BoneCount; i++)
                bonesWorldSpace.Add(Matrix.Identity);
            int transformCount = AvatarRenderer.BoneCount;
            avatarBoneTransforms = new List<Matrix>();
            for (int i = 0; i < transformCount; i++)
            {
                avatarBoneTransforms.Add(Matrix.Identity);
                AvatarBonesToAnimate.Add(i);
            }
            // Remove drops by value, and the list holds 0..BoneCount-1 in order, so each call
            // removes that bone index from the ones that copy the Standing pose.
            AvatarBonesToAnimate.Remove(22);
            AvatarBonesToAnimate.Remove(36);
            AvatarBonesToAnimate.Remove(48);
            AvatarBonesToAnimate.Remove(49);
            AvatarBonesToAnimate.Remove(28);
            AvatarBonesToAnimate.Remove(16);
            AvatarBonesToAnimate.Remove(20);
            AvatarBonesToAnimate.Remove(33);
            AvatarBonesToAnimate.Remove(41);
            AvatarBonesToAnimate.Remove(42);
            AvatarBonesToAnimate.Remove(25);
            AvatarBonesToAnimate.Remove(12);
            // Both fields refer to the same List object as avatarBoneTransforms, so writes through
            // any one of them are seen by all three.
            avatarWorldTransforms = avatarBoneTransforms;
            avatarLocalTransforms = avatarBoneTransforms;

            avatarBoneChain.Clear();
            avatarBoneChain.Add(62);
            avatarBoneChain.Add(33);
            avatarBoneChain.Add(25);
            avatarBoneChain.Add(20);
        }
        /// <summary>
        /// Arrow icons are shown only in trial mode, where arrows are limited: one per remaining
        /// arrow, spaced 30 pixels apart from the archer's ArrowsPosition.
        /// </summary>
        private void DrawArrowsOnGround()
        {
            if (Guide.IsTrialMode)
            {
                for (int i = 0; i < Archer1.NumArrows; i++)
                {
                    spriteBatch.Draw(ArrowOnGroundTexture,
                        Archer1.ArrowsPosition - Camera.Position + (ArrowsOnGroundOffset * (float)i), Color.White);
                }
                for (int i = 0; i < Archer2.NumArrows; i++)
                {
                    spriteBatch.Draw(ArrowOnGroundTexture, Archer2.ArrowsPosition - Camera.Position + (ArrowsOnGroundOffset * (float)i), Color.White);

                }
            }
        }
        /// <summary>
        /// Tests the flying arrow against three spheres on the archer: a head sphere of radius .4
        /// and two .5 spheres at the stomach bone, one raised .25. The first sphere that contains
        /// the arrow retires it and calls NextTurn(true).
        /// </summary>
        private void UpdateCollision(Archer Arch, Arrow Air)
        {
            Vector3 AvatarHeadOffset = new Vector3(0f, .25f, 0f);
            // Bone 19 and bone 1 positions come from BoneWorldSpace, which UpdateArcher filled
            // earlier this frame.
            Vector3 AvatarActualHeadPosition = Arch.BoneWorldSpace[19].Translation + (AvatarHeadOffset);
            Vector3 AvatarActualStomachPosition = Arch.BoneWorldSpace[1].Translation + (AvatarHeadOffset);
            Vector3 AvatarActualStomachPosition2 = Arch.BoneWorldSpace[1].Translation;
            Vector3 arrowOffset2 = new Vector3(1, 1, 1);
            Vector3 arrowOffset = Vector3.Zero;
            if (Air.InUse)
            {
                if (Vector3.Distance(AvatarActualHeadPosition, Air.PositionV3) < .4f)
                {
                    float randX = 100;
                    float distanceToHead = 10;
                    distanceToHead = Vector3.Distance(Air.PositionV3, AvatarActualHeadPosition);
                    if (distanceToHead < .4f)
                    {
                        Air.InUse = false;
                        NextTurn(true);
                    }
                }
                else if (Vector3.Distance(AvatarActualStomachPosition, Air.PositionV3) < .5f)
                {
                    Vector3 Offset = arrowOffset2 + (AvatarActualStomachPosition - arrowOffset);
                    Matrix ArrowToStick = Matrix.CreateRotationX(-Air.Rotation + MathHelper.PiOver2 + MathHelper.Pi) * Matrix.CreateTranslation(Offset);
                    Air.InUse = false;
                    NextTurn(true);
                }
                else if (Vector3.Distance(AvatarActualStomachPosition2, Air.PositionV3) < .5f)
                {
                    Vector3 Offset = arrowOffset2 + (AvatarActualStomachPosition2 - arrowOffset);
                    Matrix ArrowToStick = Matrix.CreateRotationX(-Air.Rotation + MathHelper.PiOver2 + MathHelper.Pi) * Matrix.CreateTranslation(Offset);
                    Air.InUse = false;
                    NextTurn(true);
                }
                else
                {
                }
            }
        }
        /// <summary>
        /// Poses one archer for this frame: copies the bones of the active preset animation,
        /// overrides the arm and string bones while that archer aims, then rebuilds its world-space
        /// bones for collision and bow drawing.
        /// </summary>
        private void UpdateArcher(ref Archer Arch, GameTime gameTime)
        {
            if (Arch.Renderer.IsLoaded)
            {
		        // Set when a shot is anchored; the bone lists are rebuilt at identity once before
		        // the aiming pose is applied.
		        if (Arch.ResetAnimationThing)
                {
                    Arch.ResetAnimationThing = false;
                    Arch.ResetForShooting();
                }
                Arch.Update(gameTime, Camera.Position);
		        switch(Arch.ActiveAnimation)
                {
			        // Only the bones in AvatarBonesToAnimate copy the Standing preset, so the arm,
			        // string and bow bones keep the values written below.
			        case RunningAnimation.inGame:
				        foreach (int ToAnimate in AvatarBonesToAnimate)
                        {
                            Arch.BoneTransforms[ToAnimate] = Standing.BoneTransforms[ToAnimate];
                        }
				        break;
			        case RunningAnimation.Celebrate:
                        for (int ToAnimate = 0; ToAnimate < Arch.BoneTransforms.Count; ToAnimate++)
                        {
                            Arch.BoneTransforms[ToAnimate] = Celebrate.BoneTransforms[ToAnimate];
                        }
				        break;
			        case RunningAnimation.die:
				        for (int ToAnimate = 0; ToAnimate < Arch.BoneTransforms.Count; ToAnimate++)
                        {
                            Arch.BoneTransforms[ToAnimate] = Die.BoneTransforms[ToAnimate];
                        }
				        break;
			        case RunningAnimation.sad:
				        for (int ToAnimate = 0; ToAnimate < Arch.BoneTransforms.Count; ToAnimate++)
                        {
                            Arch.BoneTransforms[ToAnimate] = Sad.BoneTransforms[ToAnimate];
                        }
				        break;
			        case RunningAnimation.laugh:
				        for (int ToAnimate = 0; ToAnimate < Arch.BoneTransforms.Count; ToAnimate++)
                        {
                            Arch.BoneTransforms[ToAnimate] = Laugh.BoneTransforms[ToAnimate];
                        }
				        break;
		        }
            }
            if (!Arch.Renderer.IsLoaded)
            {
                isAvatarInitialized = true;
            }
            else
            {
                // Bone 22 follows the aim only for the archer whose turn it is, and only after the
                // anchor is set.
                RightArmRotation.Y = 1.822f;
                RightArmRotation.Z = -5.105f;
                if (FirstPointSelected)
                {
                    if (FirstPlayerTurn)
                    {
                        if (FirstPlayerTurn == Arch.Player1)
                        {
                            RightArmRotation.X = ArrowAngleStart + ArrowAngle;
                            Arch.BoneTransforms[22] = Matrix.CreateRotationY(RightArmRotation.Y) * Matrix.CreateRotationZ(RightArmRotation.Z) * Matrix.CreateRotationX(RightArmRotation.X);
                        }
                    }
                    else
                    {
                        if (FirstPlayerTurn == Arch.Player1)
                        {
                            RightArmRotation.X = ArrowAngleStart2 - ArrowAngle;
                            Arch.BoneTransforms[22] = Matrix.CreateRotationY(RightArmRotation.Y) * Matrix.CreateRotationZ(RightArmRotation.Z) * Matrix.CreateRotationX(RightArmRotation.X);
                        }
                    }
                }
                // The string bone is pulled back in proportion to power: power 175 gives -.1202,
                // half of the -.2404 reached at the 350 cap.
                PullStringOffset.X = -.2404f * (ArrowPower / 350);
                Arch.BoneTransforms[20] = Matrix.CreateTranslation(PullStringOffset) * Matrix.CreateRotationY(RightArmRotation.Y) * Matrix.CreateRotationZ(RightArmRotation.Z + MathHelper.Pi) * Matrix.CreateRotationX(RightArmRotation.X + MathHelper.Pi - 0.25f);
                // BoneWorldSpace must be current before UpdateCollision and DrawBow read bones 1,
                // 5, 19 and 49.
                BowBonesToWorldSpace(Arch.Renderer, Arch.BoneTransforms, Arch.BoneWorldSpace);
            }
        }
        /// <summary>
        /// Advances the shared animation clocks once per frame and poses both archers. It then
        /// tests the one arrow against Archer2 and Archer1; after a hit the arrow is no longer in
        /// use, so the second test does nothing.
        /// </summary>
        private void UpdateAvatars(GameTime gameTime)
        {
            UpdateGameCamera();
            Standing.Update(gameTime.ElapsedGameTime, true);
            Celebrate.Update(gameTime.ElapsedGameTime, true);
            Laugh.Update(gameTime.ElapsedGameTime, true);
            Sad.Update(gameTime.ElapsedGameTime, true);
            // The faint plays forward to its end, then flips DieReverse and steps the keyframe
            // index back by 10. On the reverse frames any archer still marked as dying returns to
            // the inGame pose.
            if (!DieReverse)
            {
                Die.Update(gameTime.ElapsedGameTime, false);
                if (Die.CurrentPosition == Die.Length)
                {
                    DieReverse = true;
                    Die.currentKeyframe -= 10;
                }
            }
            else
            {
                Die.Update(-gameTime.ElapsedGameTime, false);
                if (Archer1.ActiveAnimation == RunningAnimation.die)
                {
                    Archer1.ActiveAnimation = RunningAnimation.inGame;
                }
                if (Archer2.ActiveAnimation == RunningAnimation.die)
                {
                    Archer2.ActiveAnimation = RunningAnimation.inGame;
                }
            }
            UpdateArcher(ref Archer1, gameTime);
            UpdateArcher(ref Archer2, gameTime);
            UpdateCollision(Archer2, Player1Arrow);
            UpdateCollision(Archer1, Player1Arrow);
        }
        /// <summary>
        /// Draws the avatar with a default expression, then every arrow stuck to its bones.
        /// </summary>
        private void DrawAvatar(ref Archer Arch)
        {
            Arch.Renderer.View = view;
            Arch.Renderer.Projection = projection;
            Arch.Renderer.Draw(Arch.BoneTransforms, new AvatarExpression());

            for (int i = 0; i < Arch.StuckArrowOffsets.Count; i++)
            {
                DrawArrowModel(Arch, i);
            }
        }
        /// <summary>
        /// Draws the archer's second renderer with the same bone pose, using the world matrix that
        /// UpdateBubble set.
        /// </summary>
        private void DrawBubbleAvatar(Archer Arch)
        {
            Arch.BubbleRenderer.View = view;
            Arch.BubbleRenderer.Projection = projection;
            Arch.BubbleRenderer.Draw(Arch.BoneTransforms, new AvatarExpression());
        }
        /// <summary>
        /// Rebuilds the shared view and projection used by the avatars and every model: a camera 5
        /// units back, rotated about X by cameraRotX degrees, with a 45-degree field of view and a
        /// near plane at 1.
        /// </summary>
        private void UpdateGameCamera()
        {
            view = Matrix.CreateRotationY(MathHelper.ToRadians(0)) * Matrix.CreateRotationX(MathHelper.ToRadians(cameraRotX)) * Matrix.CreateRotationZ(MathHelper.ToRadians(cameraRotZ)) * Matrix.CreateLookAt(new Vector3(0f, targetY, -cameraRadius), new Vector3(0.0f, targetY2, 0.0f), Vector3.Up);
            float aspectRatio = device.Viewport.AspectRatio;

            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, 1000.0f);
        }
        /// <summary>
        /// One inverse-kinematics step. It expresses the goal and the end effector in curBone's
        /// space, takes the axis between them from their cross product and the angle from their dot
        /// product, and post-multiplies that rotation onto the bone's transform.
        /// </summary>
        private static void UpdateBone(IList<Matrix> transforms, int curBone, int endEffector, Vector3 goal, IList<Matrix> worldTransforms, IList<Matrix> localTransforms)
        {
            Matrix CurrentBoneTransform = worldTransforms[curBone];
            Vector3 RelativeGoal = Vector3.Transform(goal, Matrix.Invert(CurrentBoneTransform));
            Matrix EndEffectorTransform = worldTransforms[endEffector];
            Vector3 RelativeEffector = Matrix.Multiply(EndEffectorTransform, Matrix.Invert(CurrentBoneTransform)).Translation;

            RelativeEffector.Normalize();
            RelativeGoal.Normalize();
            Vector3 RotationAxis = Vector3.Cross(RelativeEffector, RelativeGoal);

            RotationAxis = Vector3.TransformNormal(RotationAxis, localTransforms[curBone]); // normalize our rotation axis
            RotationAxis.Normalize();

            float DotResult = Vector3.Dot(RelativeGoal, RelativeEffector);
            // Rounding can push the dot of two unit vectors slightly past 1, and Math.Acos would
            // then return NaN.
            DotResult = MathHelper.Clamp(DotResult, -1, 1);
            float AngleBetween = (float)Math.Acos(DotResult);
            AngleBetween = MathHelper.WrapAngle(AngleBetween);
            Matrix RotationMatrix = Matrix.CreateFromAxisAngle(RotationAxis, AngleBetween);

            transforms[curBone] = transforms[curBone] * RotationMatrix; // update our matrix
        }
        /// <summary>
        /// Composes each bone's world matrix as animation times bind pose times the parent's world
        /// matrix, or times renderer.World for a root. This gives current results only when every
        /// parent index is lower than its child's, so the parent is already updated in this pass.
        /// </summary>
        private static void BonesToWorldSpace(AvatarRenderer renderer, AvatarAnimation animation, List<Matrix> boneToUpdate)
        {
            IList<Matrix> BindPose = renderer.BindPose;
            IList<Matrix> AnimationTransforms = animation.BoneTransforms;
            IList<int> Parents = renderer.ParentBones;
            {
                for (int i = 0; i < AvatarRenderer.BoneCount; i++)
                {
                    Matrix Temp = ((Parents[i] != -1) ? boneToUpdate[Parents[i]] : renderer.World);
                    boneToUpdate[i] = Matrix.Multiply(
                        Matrix.Multiply(AnimationTransforms[i], BindPose[i])
                        , Temp);
                }
            }
        }
        /// <summary>
        /// Same composition as BonesToWorldSpace, but it takes an explicit transform list so the
        /// code-set arm and string bones are included.
        /// </summary>
        private static void BowBonesToWorldSpace(AvatarRenderer renderer, List<Matrix> TransformsToUpdate, List<Matrix> boneToUpdate)
        {
            IList<Matrix> BindPose = renderer.BindPose;
            IList<Matrix> AnimationTransforms = TransformsToUpdate;
            IList<int> Parents = renderer.ParentBones;
            {
                for (int i = 0; i < AvatarRenderer.BoneCount; i++)
                {
                    Matrix Temp = ((Parents[i] != -1) ? boneToUpdate[Parents[i]] : renderer.World);
                    boneToUpdate[i] = Matrix.Multiply(
                        Matrix.Multiply(AnimationTransforms[i], BindPose[i])
                        , Temp);
                }
            }
        }
        /// <summary>
        /// Collects a bone and all of its descendants by scanning later indices and adding any
        /// whose parent is already collected. This relies on parents preceding children; for
        /// example, bone 5 with child 7 and grandchild 9 gives [5, 7, 9].
        /// </summary>
        List<int> FindInfluencedBones(AvatarBone avatarBone, ReadOnlyCollection<int> parentBones)
        {
            List<int> InfluencedBones = new List<int>();
            InfluencedBones.Add((int)avatarBone);

            int index = InfluencedBones[0] + 1;
            while (index < parentBones.Count)
            {
                if (InfluencedBones.Contains(parentBones[index]))
                    InfluencedBones.Add(index);
                index++;
            }
            return InfluencedBones;
        }
        /// <summary>
        /// Fills the local and world lists in one forward pass, with bone 0 placed by
        /// rootWorldTransform. This needs the same parent-before-child ordering.
        /// </summary>
        public static void UpdateTransforms(List<Matrix> worldTransforms, List<Matrix> localTransforms, Matrix rootWorldTransform, IList<Matrix> bindPose, List<Matrix> animationTransforms, IList<int> parentBones)
        {
            localTransforms[0] = Matrix.Multiply(animationTransforms[0], bindPose[0]);
            worldTransforms[0] = Matrix.Multiply(localTransforms[0], rootWorldTransform);

            for (int bone = 1; bone < worldTransforms.Count; bone++)
            {
                Matrix localTransform = Matrix.Multiply(animationTransforms[bone], bindPose[bone]);
                Matrix parent = worldTransforms[parentBones[bone]];

                localTransforms[bone] = localTransform;
                worldTransforms[bone] = Matrix.Multiply(localTransform, parent);
            }
        }
        #endregion
        #region Bow and Arrow stuff
        /// <summary>
        /// The arrow on the bow is drawn only while the anchor is set; the bow and quiver are drawn
        /// regardless.
        /// </summary>
        private void DrawBow(ref Archer Arch, float BaseRotation)
        {
            DrawBow(ref Arch, GlobalResourceLibrary.OldBow, BaseRotation);
            if (FirstPointSelected)
            {
                DrawArrowOnBow(ref Arch, BaseRotation);
            }
            DrawQuiver(Arch, GlobalResourceLibrary.Quiver, BaseRotation);
        }
        /// <summary>
        /// The quiver is turned and scaled to 1% in its own space, then parented to bone 5's world
        /// matrix.
        /// </summary>
        private void DrawQuiver(Archer Arch, Model model, float BaseRotation)
        {
            Matrix QuiverMatrix = Matrix.CreateRotationZ(BaseRotation)
                * Matrix.CreateRotationX(QuiverRotation.X)
                * Matrix.CreateRotationY(QuiverRotation.Y)
                * Matrix.CreateRotationZ(QuiverRotation.Z)
                * Matrix.CreateScale(.01f)
                * Matrix.CreateTranslation(QuiverOffset);
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = QuiverMatrix * Arch.BoneWorldSpace[5];
                    effect.View = view;
                    effect.Projection = projection;
                }
                mesh.Draw();
            }
        }
        /// <summary>
        /// The bow is scaled to 2% and parented to bone 49, so it follows the hand as the arm aims.
        /// </summary>
        private void DrawBow(ref Archer Arch, Model model, float BaseRotation)
        {

            Matrix BowMatrix = Matrix.CreateRotationZ(BaseRotation) * Matrix.CreateRotationX(BowRotation.X) * Matrix.CreateRotationY(BowRotation.Y) * Matrix.CreateRotationZ(BowRotation.Z) * Matrix.CreateScale(.02f) * Matrix.CreateTranslation(BowOffset);
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = BowMatrix * Arch.BoneWorldSpace[49];
                    effect.View = view;
                    effect.Projection = projection;
                }
                mesh.Draw();
            }
        }
        /// <summary>
        /// Slides the arrow along X with the string. At power 0 the offset is -.2368, and at the
        /// 350 cap it is .2404 - .2368 = .0036.
        /// </summary>
        private void DrawArrowOnBow(ref Archer Arch, float BaseRotation)
        {
            ArrowPositionOffset.X = -PullStringOffset.X - .2368f;

            Matrix ArrowMatrix = Matrix.CreateRotationZ(BaseRotation) * Matrix.CreateRotationX(BowRotation.X + MathHelper.Pi) * Matrix.CreateRotationY(BowRotation.Y) * Matrix.CreateRotationZ(BowRotation.Z) * Matrix.CreateTranslation(ArrowInitialOffset) * Matrix.CreateScale(.01f) * Matrix.CreateTranslation(ArrowPositionOffset);
            foreach (ModelMesh mesh in GlobalResourceLibrary.Arrow.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = ArrowMatrix * Arch.BoneWorldSpace[49];
                    effect.View = view;
                    effect.Projection = projection;
                }
                mesh.Draw();
            }
        }
        
        #endregion

        /// <summary>
        /// Pre-allocates 15 trail pieces. One is activated per frame of flight, and each lives for
        /// 15 updates, so the pool cycles without growing.
        /// </summary>
        private void LoadArrowTrail()
        {
            ArrowTrailTexture = Content.Load<Texture2D>("Game/ArrowTrail");
            for (int i = 0; i < 15; i++)
            {
                Trails.Add(new ArrowTrail(ArrowTrailTexture));
            }
        }
        private void UpdateArrowTrail()
        {
            foreach (ArrowTrail Trail in Trails)
            {
                if (Trail.InUse)
                {
                    Trail.Update(ref Camera.Position);
                }
            }
        }
        private void DrawArrowTrail()
        {
            foreach (ArrowTrail Trail in Trails)
            {
                if (Trail.InUse)
                {
                    Trail.Draw(ref spriteBatch);
                }
            }
        }
        /// <summary>
        /// Takes the first free piece. Setting i to Trails.Count ends the loop, and when every
        /// piece is busy nothing is added.
        /// </summary>
        private void ActivateArrowTrail(ref float Rotation, Vector2 Position)
        {
            for (int i = 0; i < Trails.Count; i++)
            {
                if (!Trails[i].InUse)
                {
                    Trails[i].Reset(ref Rotation, ref Position);
                    i = Trails.Count;
                }
            }
        }
        /// <summary>
        /// Restores the AI's starting power of 125 and its jitter range of -5..4. This runs on each
        /// new game and after player one's first hit on an untouched Archer2.
        /// </summary>
        private void ResetAI()
        {
            AIPower = 125f;
            AIFirePower = 125f;
            AIDead = false;
            MinX = 100f;
            MaxX = 200f;
            MinY = 100f;
            MaxY = 200f;
            DistanceToPlayer = 0f;
            DistanceToShot = 0f;
            AIFirstRun = true;
            AIRange = new Point(-5, 5);
        }
        /// <summary>
        /// On its first frame the AI anchors at the screen centre and picks a cursor target offset
        /// down-right by AIFirePower on each axis. The cursor then eases toward that target, and
        /// the shot fires when it gets within a pixel.
        /// </summary>
        private void UpdateAI()
        {
            if (AIFirstRun)
            {
                if (Archer2.GroundDir.Rings > 0)
                {
                    Archer2.ActiveAnimation = RunningAnimation.inGame;
                    Archer2.ResetAnimationThing = true;
                }
                AIFirstRun = false;
                FirstPointSelected = true;
                FirstPointPosition = DefaultCursorLocation + Camera.Position;
                // With AIFirePower 125 the target is (765, 525), and the shot leaves up and to the
                // left at about 176.8 power. From about 247.5 upward, the diagonal length reaches
                // the 350 cap.
                DesiredAICursorPosition = DefaultCursorLocation + AIDirection * AIFirePower;
                DesiredAICursorPosition = Vector2.Clamp(DesiredAICursorPosition, Vector2.Zero, new Vector2(1280, 800));
            }
            if (FirstPointSelected)
            {
                ArrowAngle = CalculateAngle(FirstPointPosition - (CursorLocation + Camera.Position));
                ArrowPower = Math.Min(350, CalculatePower(FirstPointPosition, CursorLocation + Camera.Position));
                // Each frame closes 10% of the remaining gap, so from DefaultCursorLocation, where
                // a shot leaves the cursor, a 176.8-pixel gap falls under 1 pixel after 50 frames.
                if (Vector2.Distance(DesiredAICursorPosition, CursorLocation) > 1)
                {
                    CursorLocation = Vector2.Lerp(CursorLocation, DesiredAICursorPosition, .1f);
                }
                else
                {
                    FireArrow(ArrowAngle, ArrowPower, Archer2);
                    ResetFiringSequence();
                    CursorLocation = DefaultCursorLocation;
                    AIFirstRun = true;
                    AIClearToGO = false;
                }
            }
        }
        void DrawAIStats()
        {
            spriteBatch.DrawString(spriteFont, MinX.ToString() + " MaxX: " + MaxX.ToString(), new Vector2(300f, 400f), Color.Black);
            spriteBatch.DrawString(spriteFont, MinY.ToString() + " MaxY: " + MaxY.ToString(), new Vector2(300f, 460f), Color.Black);
        }
        /// <summary>
        /// Scales the AI's power by how short or long the last shot landed relative to the archers'
        /// spacing. With the archers 5000 apart and a landing 4000 from Archer2, the factor is 1.2
        /// and power 125 becomes 150; a landing 6000 away gives 0.8 and 100.
        /// </summary>
        private void CalculateNextAIShot()
        {
            DistanceToPlayer = Math.Abs((Vector2.Distance(Archer2.DesiredPos, Archer1.DesiredPos)));
            DistanceToShot = Math.Abs(Vector2.Distance(Archer2.DesiredPos, Player1Arrow.Position));
            float DistanceToShot2 = Vector2.Distance(Archer1.DesiredPos, Player1Arrow.Position);
            float RandomMult = 1f + ((DistanceToPlayer - DistanceToShot) / DistanceToPlayer);

            AIFirePower *= RandomMult;
            AIFirePower = (int)AIFirePower;
            CalculateRandomness();
        }
        /// <summary>
        /// Adds a random step from AIRange.X up to but excluding AIRange.Y, then narrows the range
        /// by one on each side. From (-5, 5) it reaches (0, 0) after five calls, after which
        /// Random.Next(0, 0) adds nothing.
        /// </summary>
        private void CalculateRandomness()
        {
            AIFirePower += RockRand.Next(AIRange.X, AIRange.Y);
            if (AIRange.Y > 0)
            {
                this.AIRange.Y--;
                this.AIRange.X++;
            }
        }
        #region Intro
        /// <summary>
        /// Loads the ground and cloud art and the font, and creates the camera that every later
        /// loading step and update expects.
        /// </summary>
        private void LoadIntro()
        {
            WhiteMask = Content.Load<Texture2D>("Game/WhiteBackground");
            GroundTexture = Content.Load<Texture2D>("Game/screen2");
            MovingClouds = Content.Load<Texture2D>("Game/MovingClouds");
            spriteFont = Content.Load<SpriteFont>("Game/IceAge");
            Camera = new Camera2d(new Vector2(0, 2200));
        }
        #endregion
		#region Sound
		private void LoadSounds()
		{
			FireBow = Content.Load<SoundEffect>("Sound/FireBow");
			HitGround = Content.Load<SoundEffect>("Sound/Ground");
			HitPerson = Content.Load<SoundEffect>("Sound/HitPerson");
		}
		#endregion
        #region Update And Draw Game methods
		private void LoadMainMenu()
		{
			LoadBuyScreen();
			NeedToSwitchedFromTrial = false;
			LoadSounds();
		}
		/// <summary>
		/// Lines the first three menu arrows up at X 640, 200 pixels apart from Y 200. The list
		/// must hold at least three.
		/// </summary>
		private void ResetMenuArrows ()
		{
			for (int i = 0; i < 3; i++)
			{
				MenuArrows[i].Position = new Vector2(640, 200 + (200 * i));
			}
		}
		/// <summary>
		/// Runs the scrolling arrow menu, which UpdateCredits also calls to keep the backdrop
		/// alive. It handles trial purchases, menu navigation, the exit prompt and the slide into
		/// the game.
		/// </summary>
		private void UpdateAwesomeMenu ()
		{
            if (Guide.IsTrialMode)
            {
                NeedToSwitchedFromTrial = true;
            }
            else
            {
                if (NeedToSwitchedFromTrial)
                {
                    MenuArrows[1].TextureSelected = MenuArrow2pSelected;
                    MenuArrows[1].Texture = MenuArrow2pUnselected;
                    NeedToSwitchedFromTrial = false;
                }
            }
			MenuPosition += MenuVelocity;
			Camera.Speed = .1f;
			Camera.SetDesiredPosition(MenuPosition);
			Camera.Update();
			if (CurrentGameState == GameState.Menu)
			{
				// The credits image fades out at 5 alpha per frame while the menu state is
				// current.
				if (CreditScreenAlpha > 0)
				{
					CreditScreenAlpha -= 5;
				}
			}
			for (int i = 0; i < MenuArrows.Count; i++)
			{
				MenuArrows[i].Update(ref RockRand, (MenuSelectedArrowIndex == i));
			}
			if (!TransitioningToGame)
			{
				{
					if(Guide.IsTrialMode)
					{
						if (CheckInput(Buttons.X))
						{
							ActivateBuyScreen(firstPlayerIndex);
						}
						else
						{
							for (PlayerIndex p = PlayerIndex.One; p <= PlayerIndex.Four; p++)
							{
								if (Microsoft.Xna.Framework.Input.GamePad.GetState(p).Buttons.X == ButtonState.Pressed)
								{
									if (p != firstPlayerIndex)
									{
										ActivateBuyScreen(p);
									}
									break;
								}
							}
						}
					}
					if (!ExitMode)
					{
						// Up and down wrap across the three arrows: up from 0 goes to 2, and down
						// from 2 goes to 0.
						if (CheckInput(Buttons.LeftThumbstickUp) || CheckInput(Buttons.RightThumbstickUp) || CheckInput(Buttons.DPadUp) || CheckInput(Keys.Up))
						{
							if (MenuSelectedArrowIndex > 0)
							{
								MenuSelectedArrowIndex--;
							}
							else
							{
								MenuSelectedArrowIndex = 2;
							}
						}
						if (CheckInput(Buttons.LeftThumbstickDown) || CheckInput(Buttons.RightThumbstickDown) || CheckInput(Buttons.DPadDown) || CheckInput(Keys.Down))
						{
							if (MenuSelectedArrowIndex < 2)
							{
								MenuSelectedArrowIndex++;
							}
							else
							{
								MenuSelectedArrowIndex = 0;
							}
						}
						if (CheckInput(Buttons.Back))
						{
							FadeTransition.ActivateBack();
							MenuScreen.LastScreen();
							
							if (TwoPlayer)
							{
								MenuScreen.LastScreen();
							}
						}
						// A confirms the highlighted arrow. It starts a single-player game,
						// toggles the second-player search, or opens the credits.
						if (CheckInput(Buttons.A) || CheckInput(Keys.Enter))
						{
							HitPerson.Play(.5f, 0, 0);
							switch(MenuSelectedArrowIndex)
							{
								case 0:
									ChangeToGameMode();
									TwoPlayer = false;
									break;
								case 1:
									find2Player = find2Player ? false : true;
									break;
								case 2:
                                    CurrentGameState = GameState.Credits;
									break;
							}
						}
						// While searching, a held Start on any pad, or Enter on the keyboard, ends
						// the scan at the first match.
						if(find2Player)
						{
							for(PlayerIndex p = PlayerIndex.One; p <= PlayerIndex.Four; p++)
							{
								if (Microsoft.Xna.Framework.Input.GamePad.GetState(p).Buttons.Start == ButtonState.Pressed || Microsoft.Xna.Framework.Input.Keyboard.GetState().IsKeyDown(Keys.Enter))
								{
									if (p != firstPlayerIndex)
									{
									}
									break;
								}
							}
						}
					}
					else
					{
						if (CheckInput(Buttons.A) || CheckInput(Keys.Enter))
						{
							Quit();
						}
						if (CheckInput(Buttons.B) || CheckInput(Keys.B))
						{
							ExitMode = false;
						}
					}
				}
			}
			else
			{
				UpdateMenuToGameTransition();
			}
		}
		/// <summary>
		/// Starts a two-player match on the given pad. The second avatar comes from that pad's
		/// signed-in profile or is random.
		/// </summary>
		public void StartTwoPlayerGame(PlayerIndex index)
        {
            MultiPlayer = true;
            secondPlayerIndex = index;
            bool foundGamer = false;
            foreach (SignedInGamer s in Gamer.SignedInGamers)
            {
                if (s.PlayerIndex == secondPlayerIndex)
                {
                    SecondPlayerAvatar = new AvatarDescription(s.Avatar.Description);
                    foundGamer = true;
                }
            }
            if (!foundGamer)
            {
                SecondPlayerAvatar = AvatarDescription.CreateRandom();
            }
            ChangeToGameMode();
			find2Player = false;
            TwoPlayer = true;
        }
		public void ChangeToGameMode()
		{
			ResetNewGame();
			CurrentGameState = GameState.Game;
		}
		/// <summary>
		/// Slides the unselected arrows left and the selected one right by 20 pixels per frame.
		/// From X 640 the selected arrow passes 2560 on the 97th frame, which enters the game and
		/// lines the arrows up again.
		/// </summary>
		void UpdateMenuToGameTransition()
		{
			for (int i = 0; i < MenuArrows.Count; i++)
			{
				if (MenuSelectedArrowIndex != i)
				{
					MenuArrows[i].Position.X = MenuArrows[i].Position.X - 20;
				}
				else
				{
					MenuArrows[i].Position.X = MenuArrows[i].Position.X + 20;
					if (MenuArrows[i].Position.X > 1280 * 2)
					{
						CurrentGameState = GameState.Game;
						TransitioningToGame = false;
						ResetMenuArrows();
					}
				}
			}
		}
		/// <summary>
		/// Menu background and arrows go in one sprite batch. DrawForgroundStuff runs after that
		/// batch has ended, and it draws only while the game state is current.
		/// </summary>
		private void DrawAwesomeMenu()
		{
			spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
			RenderBackground();
			spriteBatch.Draw(AwesomeMenuBackground, Vector2.Zero, Color.White);
			for (int i = 0; i < MenuArrows.Count; i++)
			{
				MenuArrows[i].Draw(ref spriteBatch, (MenuSelectedArrowIndex == i));
			}
			if (ExitMode)
			{
			}
			DrawBuyScreen();
			if(find2Player)
			{
				spriteBatch.Draw(PressStart2p, Vector2.Zero, Color.White);
			}
			spriteBatch.End();
			DrawForgroundStuff();
		}
		/// <summary>
		/// Only arms the fade; UpdateMediaPlayer performs it over the following frames.
		/// </summary>
		private void FadeMediaPlayer (Song nextSong)
		{
			NextSongToPlay = nextSong;
			MediaPlayerFading = true;
			SongChanged = false;
		}
		/// <summary>
		/// Fades out by .005 per frame until the volume drops below .01, switches to the queued
		/// song, then fades back in until it passes .75. Starting from .75, each direction takes
		/// about 150 frames.
		/// </summary>
		private void UpdateMediaPlayer ()
		{
			if(MediaPlayerFading)
			{
				if (!SongChanged)
				{
					MediaPlayer.Volume -= .005f;
					if (MediaPlayer.Volume < .01f)
					{
						MediaPlayer.Stop();
						MediaPlayer.Play(NextSongToPlay);
						SongChanged = true;
					}
				}
				else
				{
					MediaPlayer.Volume += .005f;
					if (MediaPlayer.Volume > .75f)
					{
						MediaPlayerFading = false;
					}
				}
			}
		}
		private void LoadMenu()
		{
		}
		/// <summary>
		/// Handles the text-option menu. MainMenuFirstRun clears any leftover exit prompt after a
		/// transition away from the menu. The selected option starts a game, searches for a second
		/// pad, opens the credits or raises the exit prompt.
		/// </summary>
		private void UpdateMenu(GameTime gameTime)
		{
			if (MainMenuFirstRun)
			{
				ExitMode = false;
				MainMenuFirstRun = false;
			}
			if (!ExitMode)
			{
				if (CheckInput(Buttons.LeftThumbstickUp) || CheckInput(Buttons.RightThumbstickUp) || CheckInput(Buttons.DPadUp) || CheckInput(Keys.Up))
				{
					// The index wraps at both ends of MainMenuOptions, so up from the first option
					// selects the last.
					MainMenuSelectedIndex = MainMenuSelectedIndex == 0? MainMenuOptions.Count - 1 : MainMenuSelectedIndex - 1;
					MenuClick.Play();
				}
				if (CheckInput(Buttons.LeftThumbstickDown) || CheckInput(Buttons.RightThumbstickDown) || CheckInput(Buttons.DPadDown) || CheckInput(Keys.Down))
				{
					MenuClick.Play();
					MainMenuSelectedIndex = MainMenuSelectedIndex == MainMenuOptions.Count - 1? 0 : MainMenuSelectedIndex + 1;
				}
				if (CheckInput(Buttons.A) || CheckInput(Keys.Enter))
				{
					MenuSelect.Play();
					switch (MainMenuSelectedIndex)
					{
						case 0:
							MultiPlayer = false;
							ActivateTransition(GameState.AngerMeter);
							break;
						case 1:
							find2Player = find2Player? false : true;
							break;
						case 2:
							ActivateTransition(GameState.Credits);
							break;
                        case 3:
                            ExitMode = true;
                            break;

					}
				}
				// The first pad other than player one's that holds Start, or a held Enter key,
				// becomes player two, and the game transition starts.
				if (find2Player)
				{
					for (PlayerIndex p = PlayerIndex.One; p <= PlayerIndex.Four; p++)
					{
						if (Microsoft.Xna.Framework.Input.GamePad.GetState(p).Buttons.Start == ButtonState.Pressed || Microsoft.Xna.Framework.Input.Keyboard.GetState().IsKeyDown(Keys.Enter))
						{
							if (p != firstPlayerIndex)
							{
								MultiPlayer = true;
								secondPlayerIndex = p;
								ActivateTransition(GameState.AngerMeter);
								find2Player = false;
							}
							break;
						}
					}
				}
			}
			else
			{
				if (Guide.IsTrialMode)
                {
                    if (CheckInput(Buttons.X))
                    {
                        ActivateBuyScreen(firstPlayerIndex);
                    }
                }
                else if (Guide.IsTrialMode)
                {
                    for (PlayerIndex p = PlayerIndex.One; p <= PlayerIndex.Four; p++)
                    {
                        if (Microsoft.Xna.Framework.Input.GamePad.GetState(p).Buttons.X == ButtonState.Pressed)
                        {
                            if (p != firstPlayerIndex)
                            {
                                ActivateBuyScreen(p);
                            }
                            break;
                        }
                    }
                }
                if (CheckInput(Buttons.A) || CheckInput(Keys.Enter))
                {
                    Quit();
                }
				if (CheckInput(Buttons.B) || CheckInput(Keys.B))
				{
					ExitMode = false;
				}
			}
		}
		/// <summary>
		/// Each option is drawn twice: a black copy one pixel down and right, then the coloured
		/// text, with the selected option larger and white.
		/// </summary>
		private void DrawMenu()
		{
			spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);

			spriteBatch.Draw(MenuBackground, Vector2.Zero, Color.White);
			for(int i = 0; i < MainMenuOptions.Count; i++)
			{
				float Scale;
				Color C;
				if (i == MainMenuSelectedIndex)
				{
					C = MainMenuSelectedColor;
					Scale = 1.25f;
				}
				else
				{
					C = MainMenuColor;
					Scale =.8f;
				}
				// Offsetting the black copy by one pixel gives the text a drop shadow.
				spriteBatch.DrawString(spriteFont, MainMenuOptions[i].Text, MainMenuOptions[i].Position + Vector2.One, Color.Black, 0, Vector2.Zero, Scale, SpriteEffects.None, 0f);
				spriteBatch.DrawString(spriteFont, MainMenuOptions[i].Text, MainMenuOptions[i].Position, C, 0, Vector2.Zero, Scale, SpriteEffects.None, 0f);
			}
			if (ExitMode)
			{
                if (Guide.IsTrialMode)
                {
                    spriteBatch.Draw(QuitScreenTrial, Vector2.Zero, Color.White);
                }
                else
                {
                    spriteBatch.Draw(QuitScreen, Vector2.Zero, Color.White);
                }
			}
			DrawBuyScreen();
			spriteBatch.End();
		}
        void Quit()
        {
            FadeTransition.ActivateBack();
        }
		private void LoadBuyScreen()
		{
			SignInNotification = Content.Load<Texture2D>("Game/Menu/Signin");
		}
		/// <summary>
		/// Shows the sign-in image while signInCount stays positive. From 120 it shows for 119
		/// drawn frames, then the flag clears and the counter reloads to 120.
		/// </summary>
		private void DrawBuyScreen()
		{
			if(DisplaySignInNotification)
			{
				signInCount--;
				if (signInCount > 0)
				{
					spriteBatch.Draw(SignInNotification, new Vector2(640 - (SignInNotification.Width / 2), 400 - (SignInNotification.Height / 2)), Color.White);
				}
				else
				{
					DisplaySignInNotification = false;
					signInCount = 120;
				}
			}
		}
		/// <summary>
		/// A player signed in to LIVE is taken to the Marketplace, unless the Guide is already
		/// open. Anyone else gets the sign-in image and the sign-in prompt.
		/// </summary>
		public void ActivateBuyScreen(PlayerIndex player)
		{
			bool SignedIn = false;
			for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
			{
				if (Gamer.SignedInGamers[i].PlayerIndex == player)
				{
					if (Gamer.SignedInGamers[i].IsSignedInToLive)
					{
						SignedIn = true;
					}
				}
			}
			if (SignedIn)
			{
				if (!Guide.IsVisible)
				{
					Guide.ShowMarketplace(player);
				}
			}
			else
			{
				DisplaySignInNotification = true;
				MakeSwitchProfile();
			}
		}
		/// <summary>
		/// Opens a one-pane, online-only sign-in prompt when the Guide is closed. Any exception
		/// thrown by Guide.ShowSignIn is caught and dropped.
		/// </summary>
		public void MakeSwitchProfile()
		{
            try
            {
                if ((!Guide.IsVisible))
                {
                    Guide.ShowSignIn(1, true);
                }
            }
            catch { }
		}
		#endregion
		#region Credits
		private void LoadCredits()
		{
		}
		/// <summary>
		/// Keeps the menu running underneath, fades the credits in at 5 alpha per frame (51 frames
		/// to full), and leaves on B, Back or Enter.
		/// </summary>
		private void UpdateCredits(GameTime gameTime)
		{
			UpdateAwesomeMenu();
			if (CreditScreenAlpha < 255)
			{
				CreditScreenAlpha += 5;
			}
			if (CheckInput(Buttons.B) || CheckInput(Buttons.Back) || CheckInput(Keys.Enter))
			{
				FadeTransition.ActivateBack();
				MenuScreen.LastScreen();
				if (TwoPlayer)
				{
					MenuScreen.LastScreen();
				}
			}
		}
		/// <summary>
		/// The menu draws first, and the credits are laid over it at the current fade alpha.
		/// </summary>
		private void DrawCredits(GameTime gameTime)
		{
			DrawAwesomeMenu();
			spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
			spriteBatch.Draw(CreditsScreen, Vector2.Zero, new Color(Color.White, CreditScreenAlpha));
			spriteBatch.End();
		}
		#endregion
		#region transition
		private void LoadTransition()
		{
		}
		/// <summary>
		/// Restarts the slide from the left edge. The state change happens later, when the slide
		/// covers the screen.
		/// </summary>
		private void ActivateTransition(GameState NextState)
		{
			TransitionActive = true;
			TransitionNextState = NextState;
			TransitionX = -1280;
		}
		/// <summary>
		/// After 128 frames the image is at X 0 and covers the screen, which is when the state
		/// switches. Entering the game also runs one gameplay update so the start flags are
		/// consumed. The slide ends on the 257th frame, once X passes 1280; the exact match with 0
		/// works because every step is a whole 10 pixels.
		/// </summary>
		private void UpdateTransition(GameTime gameTime)
		{
			TransitionX += 10;
			if (TransitionX == 0)
			{
				switch (CurrentGameState)
				{
					case GameState.Menu:
						MainMenuFirstRun = true;
						break;
				}
				CurrentGameState = TransitionNextState;
				switch (CurrentGameState)
				{
					case GameState.Game:
						PlayGameFirstRun = true;
						StartNewGame(gameTime);
						break;
				}
			}
			if (TransitionX > 1280)
			{
				TransitionActive = false;
			}
		}
		/// <summary>
		/// Drawn after the current state's scene so it covers whatever is underneath.
		/// </summary>
		private void DrawTransition()
		{
			spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
			spriteBatch.Draw(TransitionTexture, new Vector2(TransitionX, 0), Color.White);
			spriteBatch.End();
		}
		#endregion
        #region LIVE
        /// <summary>
        /// Completes any open message and then watches for new requests. If the Guide stays open
        /// for more than 400 of these calls, player one earns two arrows, up to 10 times, and the
        /// out-of-arrows screen is dismissed. Closing the Guide sooner gives nothing.
        /// </summary>
        private void TellAFriend()
        {
            if (TellingAFriend)
            {
                if (Guide.IsVisible)
                {
                    TellAFriendCount++;
                    if (TellAFriendCount > 400)
                    {
                        TellingAFriend = false;
                        if (friendsTold < 10)
                        {
                            friendsTold++;
                            Archer1.NumArrows++;
                            Archer1.NumArrows++;
                            if (currentPauseState == PauseState.HowToPlay)
                            {
                                Paused = false;
                            }
                        }
                    }
                }
                else
                {
                    TellingAFriend = false;
                }
            }
            // Any pad holding Y opens a compose message with a fixed text when that pad's profile
            // is signed in to LIVE; other pads get the sign-in image. Exceptions from the Guide
            // calls are caught and dropped.
            for (PlayerIndex p = PlayerIndex.One; p <= PlayerIndex.Four; p++)
            {
                if (Microsoft.Xna.Framework.Input.GamePad.GetState(p).Buttons.Y == ButtonState.Pressed)
                {
                    try
                    {
                        bool SignedIn = false;
                        for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
                        {
                            if (Gamer.SignedInGamers[i].PlayerIndex == p)
                            {
                                if (Gamer.SignedInGamers[i].IsSignedInToLive)
                                {
                                    SignedIn = true;
                                }
                            }
                        }
                        if (SignedIn)
                        {
                            if (!Guide.IsVisible)
                            {
                                string Message = "Check Out Avatar Bowman 2 On XBLIG";
                                Guide.ShowComposeMessage(p, Message, null);
                                TellingAFriend = true;
                                TellAFriendCount = 0;
                            }
                        }
                        else
                        {
                            DisplaySignInNotification = true;
                        }
                    }
                    catch { }
                }
            }
        }
        /// <summary>
        /// Compares the signed-in count against the last seen value only while the Guide is open.
        /// Outside it the count is just kept in sync, so only changes made through the Guide
        /// trigger an avatar reload.
        /// </summary>
        private void DetermineIfSomeoneSignedOut()
        {
            if (Guide.IsVisible)
            {
                if (NumSignedInGamers != Gamer.SignedInGamers.Count)
                {
                    ReloadAvatar = true;
                    NumSignedInGamers = Gamer.SignedInGamers.Count;
                }
            }
            else
            {
                NumSignedInGamers = Gamer.SignedInGamers.Count;
            }
            if (ReloadAvatar)
            {
                ReloadAvatarFunction();
                ReloadAvatar = false;
            }
        }
        /// <summary>
        /// Rebuilds each human archer's renderer from its pad's signed-in profile. Any archer
        /// without a valid profile avatar gets a random one, and Archer2 is touched only in
        /// two-player mode.
        /// </summary>
        private void ReloadAvatarFunction()
        {
            Change1pAvatar = true;
            Change2pAvatar = true;
            foreach (SignedInGamer s in Gamer.SignedInGamers)
            {
                if (s.PlayerIndex == firstPlayerIndex)
                {
                    FirstPlayerAvatar = new AvatarDescription(s.Avatar.Description);
                    if (FirstPlayerAvatar.IsValid)
                    {
                        Archer1.Renderer = new AvatarRenderer(FirstPlayerAvatar);
                        Change1pAvatar = false;
                    }
                }
                if (TwoPlayer)
                {
                    if (s.PlayerIndex == secondPlayerIndex)
                    {
                        SecondPlayerAvatar = new AvatarDescription(s.Avatar.Description);
                        if (SecondPlayerAvatar.IsValid)
                        {
                            Archer2.Renderer = new AvatarRenderer(SecondPlayerAvatar);
                            Change2pAvatar = false;
                        }
                    }
                }
            }
            if (Change1pAvatar)
            {
                FirstPlayerAvatar = AvatarDescription.CreateRandom();
                Archer1.Renderer = new AvatarRenderer(FirstPlayerAvatar, true);
            }
            if (TwoPlayer && Change2pAvatar)
            {
                SecondPlayerAvatar = AvatarDescription.CreateRandom();
                Archer2.Renderer = new AvatarRenderer(SecondPlayerAvatar, true);
            }
        }
        #endregion
        /// <summary>
        /// Draws the current state's scene, then the transition over it. The sprite argument is not
        /// drawn with; the stored spriteBatch is used instead.
        /// </summary>
        public override void Draw(GameTime gameTime, SpriteBatch sprite)
        {
            switch (CurrentGameState)
            {
                case GameState.Menu:
                    DrawAwesomeMenu();
                    break;
                case GameState.Credits:
                    DrawCredits(gameTime);
                    break;
                case GameState.Game:
                    DrawActualGame(gameTime);
                    break;
            }
            if (TransitionActive)
            {
                DrawTransition();
            }
        }
        #endregion
        /// <summary>
        /// Tutorial state for the aiming help images: the current step, an aim-time counter, the
        /// number of completed runs and a per-frame draw flag set by UpdateFiringSequence.
        /// </summary>
        private class Tutorial
        {                     //draws the tutorial and keeps track of when to change tutorial images.
            #region Fields
            public int TimesRun;
            SpriteFont Font;
            public TutorialState State;
            public int AimCount = 0;
            public bool Draw = false;
            #endregion
            #region Constructor/Destructor
            public Tutorial(SpriteFont font)
            {
                Font = font;
                TimesRun = 0;
                State = TutorialState.PressA;
            }
            #endregion
            #region Update/Draw methods
            /// <summary>
            /// The tutorial restarts after each shot until four runs have completed, after which it
            /// stays Done.
            /// </summary>
            public void ResetTutorial()
            {
                if (TimesRun < 4)
                {
                    State = TutorialState.PressA;
                    AimCount = 0;
                }
                else
                {
                    State = TutorialState.Done;
                }
            }
            /// <summary>
            /// Draws the full-screen image for the current step, but only on frames where Draw was
            /// set.
            /// </summary>
            public void DrawTutorial(Vector2 Position, ref SpriteBatch Sprite, ref List<Texture2D> TutorialImages)
            {
                if (Draw)
                {
                    switch (State)
                    {
                        case TutorialState.PressA:
                            Sprite.Draw(TutorialImages[0], Vector2.Zero, Color.White);
                            break;
                        case TutorialState.Aim:
                            Sprite.Draw(TutorialImages[1], Vector2.Zero, Color.White);
                            break;
                        case TutorialState.Fire:
                            Sprite.Draw(TutorialImages[2], Vector2.Zero, Color.White);
                            break;
                        case TutorialState.Done:
                            break;
                    }
                }
            }
            #endregion
            #region Other Functions
            public enum TutorialState
            {
                PressA,
                Aim,
                Fire,
                Done,
            };
            #endregion
        }
        /// <summary>
        /// An arrow in flight, in world pixels: a velocity moved each frame by wind, gravity and
        /// drag, plus a 3D world matrix, Word, for the model.
        /// </summary>
        private class Arrow
        {
            #region Fields
            public Vector2 Position;
            public Vector3 PositionV3;
            public BoundingSphere Bounds;
            public Vector2 Direction;
            public Vector2 Offset;
            public float Speed;
            public float Rotation;
            public Matrix Word;
            Vector2 Velocity;
            public bool InUse = false;
            /// <summary>
            /// Drag keeps 99.9% of the velocity each frame, and gravity adds .45 pixels per frame
            /// to the downward speed.
            /// </summary>
            float AirDrag = .999f;
            Vector2 Gravity = new Vector2(0, .45f);
            #endregion

            #region Constructor/Destructor
            public Arrow(Matrix matrix)
            {
                Word = matrix;
            }
            /// <summary>
            /// Speed is one fifth of the power, so the 350 cap launches at 70 pixels per frame
            /// along the given angle.
            /// </summary>
            public Arrow(Vector2 Pos, float rotation, float Power)
            {
                Position = Pos;
                Rotation = rotation;
                UpdateDirection(rotation);
                Speed = Power / 5;
                Bounds.Radius = .25f;
            }
            #endregion

            #region Update/Draw
            /// <summary>
            /// Rotation is measured from straight up: (0, -1) gives 0 and (1, 0) gives pi/2.
            /// </summary>
            public void UpdateRotation(Vector2 direction)
            {
                Direction = direction;
                Rotation = (float)Math.Atan2((double)Direction.X, (double)-Direction.Y);
            }
            public void UpdateDirection(float rotation)
            {
                Direction = new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation));
            }
            public void Fire()
            {
                Velocity = Direction * Speed;
                InUse = true;
            }
            /// <summary>
            /// One flight step. With velocity (50, -50) and no wind, the arrow moves by (50, -50),
            /// and the velocity then becomes (50, -49.55) times .999. The model matrix is built
            /// from PositionV3, which the caller sets before this call.
            /// </summary>
            public void Update(float Cloudspeed)
            {
                if (InUse)
                {
                    Position += Velocity;
                    Position.X += Cloudspeed;
                    Velocity += Gravity;
                    Velocity *= AirDrag;
                    UpdateRotation(Vector2.Normalize(Velocity));
                    Word = Matrix.CreateScale(.01f) * Matrix.CreateRotationY(-Rotation) * Matrix.CreateWorld(PositionV3, Vector3.Forward, Vector3.Up);
                }
                Bounds.Center = PositionV3;
            }
            #endregion
        }
        /// <summary>
        /// Screen-following camera in world pixels. Position is the top-left of the view and eases
        /// toward DesiredPosition at Speed per update.
        /// </summary>
        private class Camera2d
        {
            public Vector2 Position;
            public Vector2 DesiredPosition;
            public float Speed;
            /// <summary>
            /// Frames counted since the last arrow stopped. It starts at 101 so the first turn is
            /// not held back by the 25-frame wait.
            /// </summary>
            public int CameraCount = 101;
            public int CameraCountValue = 25;
            public Camera2d(Vector2 Pos)
            {
                Position = Pos;
                DesiredPosition = Pos;
            }
            public void UpdateCameraSpeed(float Speed)
            {
                this.Speed = Speed;
            }
            /// <summary>
            /// Both the position and the target are kept at Y 3200 or less, so the view never
            /// scrolls below that line.
            /// </summary>
            public void Update()
            {
                Position = Vector2.Lerp(Position, DesiredPosition, Speed);
                Position.Y = MathHelper.Min(Position.Y, 3200);
                DesiredPosition.Y = MathHelper.Min(DesiredPosition.Y, 3200);
            }
            /// <summary>
            /// Offsets the point so it lands at (640, 360) on screen. For example, (450, 3600)
            /// gives a target of (-190, 3240), which Update then limits to Y 3200.
            /// </summary>
            public void SetDesiredPosition(Vector2 NewPosition)
            {
                DesiredPosition = NewPosition - new Vector2(640, 360);
            }
            /// <summary>
            /// Within 15 pixels counts as settled for taking turns; EndStationary's looser 100
            /// pixels is used before showing the win screen.
            /// </summary>
            internal bool Stationary()
            {
                return Vector2.Distance(Position, DesiredPosition) < 15;
            }
            internal bool EndStationary()
            {
                return Vector2.Distance(Position, DesiredPosition) < 100;
            }
        }
        /// <summary>
        /// An archer's ring target and its hit countdown. A hit sets BlinkCount to 100, the rings
        /// flash while it counts down, and one ring is removed on the way down.
        /// </summary>
        public class Ground
        {
            public Vector2 Position;
            public int Rings;
            public bool ShowRings;
            public int BlinkCount;
            public int BlinkBlinkCount = 0;
            public Ground(Vector2 Position)
            {
                ShowRings = true;
                BlinkCount = 0;
                this.Position = Position;
                Rings = 3;
            }
            /// <summary>
            /// BlinkCount reaches 1 after 99 updates from 100, and one ring is removed at that
            /// point. The rings toggle visibility on the first update and then every 11 updates.
            /// </summary>
            public void Update()
            {
                if (BlinkCount > 0)
                {
                    BlinkBlinkCount--;
                    if (BlinkBlinkCount < 0)
                    {
                        BlinkBlinkCount = 10;
                        ShowRings = !ShowRings;
                    }
                    BlinkCount--;
                    if (BlinkCount == 1)
                    {
                        Rings--;
                    }
                }
                else
                {
                    ShowRings = true;
                }
            }
        }
        /// <summary>
        /// One avatar archer: its renderers, its ground target, its arrow count, and the parallel
        /// lists of bone transforms used for posing, collision and attaching the bow.
        /// </summary>
        private class Archer
        {
            #region Fields
            public AvatarRenderer Renderer;
            public RunningAnimation ActiveAnimation;
            public bool Player1;
            public AvatarRenderer BubbleRenderer;
            public BoundingSphere Bounds;
            public Vector3 RenderPosition;
            public Vector3 RenderRotation;
            public int NumArrows;
            public Vector2 ArrowsPosition;
            public Ground GroundDir;
            public Vector2 CursorLocation;
            public Vector2 DesiredPos;
            public Vector2 StartPos;
            float XAvatarOffsetFactor = 7.6f;
            float YAvatarOffsetFactor = 4.5f;
            public List<Matrix> BoneTransforms;
            public List<Matrix> BoneWorldSpace;
            public List<Matrix> WorldTransforms;
            public List<Matrix> LocalTransforms;
            public bool ResetAnimationThing = false;
            public List<Matrix> StuckArrowOffsets = new List<Matrix>();
            public List<int> StuckBones = new List<int>();
            #endregion

            #region Constructor/Destructor
            /// <summary>
            /// Despite the names, the DesiredPos argument is where the avatar stands and StartPos
            /// is the launch and camera point. The standing point is shifted before it is stored.
            /// </summary>
            public Archer(bool FirstP, Vector2 DesiredPos, Vector2 StartPos, Vector3 AvatarRotation, AvatarDescription Description)
            {
                Player1 = FirstP;
                CursorLocation = new Vector2(640, 400);
                this.StartPos = StartPos;
                RenderRotation = AvatarRotation;
                this.DesiredPos = DesiredPos;
                if (Description.IsValid)
                {
                    Renderer = new AvatarRenderer(Description, true);
                    BubbleRenderer = new AvatarRenderer(Description, true);
                }
                else
                {
                    Renderer = new AvatarRenderer(AvatarDescription.CreateRandom(), true);
                    BubbleRenderer = new AvatarRenderer(AvatarDescription.CreateRandom(), true);
                }
                int transformCount = AvatarRenderer.BoneCount;
                BoneWorldSpace = new List<Matrix>();
                BoneTransforms = new List<Matrix>();
                NumArrows = 5;
                if (!Player1)
                {
                    // The stored standing point, which is also where the trial arrow icons start,
                    // is shifted up 100 pixels and sideways toward the archer's own side. For
                    // example, player one's (300, 3850) becomes (100, 3750).
                    ArrowsPosition = DesiredPos = DesiredPos + new Vector2(100, -100);
                }
                else
                {
                    ArrowsPosition = DesiredPos = DesiredPos + new Vector2(-200, -100);
                }
                for (int i = 0; i < transformCount; i++)
                {
                    BoneTransforms.Add(Matrix.Identity);
                    BoneWorldSpace.Add(Matrix.Identity);
                }
                // WorldTransforms and LocalTransforms refer to the same List object as
                // BoneTransforms. ResetForShooting later gives BoneTransforms a new list, while
                // these two keep the one created here.
                WorldTransforms = BoneTransforms;
                LocalTransforms = BoneTransforms;
                ActiveAnimation = RunningAnimation.inGame;
            }
            #endregion

            #region Reset
            /// <summary>
            /// Replaces both bone lists with fresh identity matrices. Until the next world-space
            /// pass, bone 49 is identity, which DrawActualGame uses to skip the bow.
            /// </summary>
            public void ResetForShooting()
            {
                int transformCount = AvatarRenderer.BoneCount;
                BoneWorldSpace = new List<Matrix>();
                BoneTransforms = new List<Matrix>();
                for (int i = 0; i < transformCount; i++)
                {
                    BoneTransforms.Add(Matrix.Identity);
                    BoneWorldSpace.Add(Matrix.Identity);
                }
                
            }
            #endregion

            #region Update/Draw
            /// <summary>
            /// Recomputes the avatar's 3D placement from its standing point and the camera each
            /// frame, so it stays fixed in the world as the view pans. It also advances the
            /// ground's blink countdown.
            /// </summary>
            public void Update(GameTime gameTime, Vector2 CameraPos)
            {
                RenderPosition = PositionFromVec2(DesiredPos, CameraPos);
                GroundDir.Update();
                Renderer.World = Matrix.CreateScale(.7f) * Matrix.CreateRotationX(RenderRotation.X) * Matrix.CreateRotationY(RenderRotation.Y) * Matrix.CreateRotationZ(RenderRotation.Z) * Matrix.CreateTranslation(RenderPosition);
                Bounds = new BoundingSphere(RenderPosition, 10);
            }
            /// <summary>
            /// Places the second renderer at a pixel point taken without any camera offset, at the
            /// given scale and the archer's rotation.
            /// </summary>
            public void UpdateBubble(Vector2 BubblePos, Vector2 CameraPos, float BubbleScale)
            {
                Vector3 BubbleRenderPosition = PositionFromVec2(BubblePos, Vector2.Zero);
                BubbleRenderer.World = Matrix.CreateScale(BubbleScale) * Matrix.CreateRotationX(RenderRotation.X) * Matrix.CreateRotationY(RenderRotation.Y) * Matrix.CreateRotationZ(RenderRotation.Z) * Matrix.CreateTranslation(BubbleRenderPosition);
            }
            /// <summary>
            /// Same mapping as the screen's PositionFromVec2, but with the camera passed in rather
            /// than read from the field.
            /// </summary>
            private Vector3 PositionFromVec2(Vector2 Position, Vector2 CameraPos)
            {
                Vector2 PositionDiff = Position - CameraPos;
                Vector3 Position3d = Vector3.Zero;
                Position3d.X = -((PositionDiff.X / 1280 - .5f) * XAvatarOffsetFactor);
                Position3d.Z = -((PositionDiff.Y / 800 - .5f) * YAvatarOffsetFactor);
                float Distance = ((2f * (Math.Abs((PositionDiff.X / 1280) - .5f))));
                return Position3d;
            }
            #endregion
        }
        /// <summary>
        /// One pooled trail sprite that shrinks by a pixel in width and height each update and
        /// frees itself when its width reaches 0.
        /// </summary>
        private class ArrowTrail
        {
            #region Fields
            Vector2 Postion;
            Vector2 Origin;
            public bool InUse;
            float Rotation;
            Rectangle Destination;
            Texture2D texture;
            #endregion
            #region Constructor
            public ArrowTrail(Texture2D Text)
            {
                texture = Text;
                InUse = false;
            }
            #endregion
            #region Update/Refresh/Draw methods
            /// <summary>
            /// Adds pi/2 to the arrow's rotation for the sprite's orientation and starts a 15 by 20
            /// pixel rectangle at the given world point.
            /// </summary>
            public void Reset(ref float Rotation, ref Vector2 Position)
            {
                InUse = true;
                this.Rotation = Rotation + MathHelper.PiOver2;
                Postion = Position;
                Destination = new Rectangle((int)Position.X, (int)Position.Y, 15, 20);
            }
            /// <summary>
            /// Converts the world point to screen space on every update and re-centres the origin
            /// on the shrinking rectangle, so it shrinks about its middle. Starting from width 15,
            /// it is freed after 15 updates.
            /// </summary>
            public void Update(ref Vector2 CamPos)
            {
                Destination.X = (int)(Postion.X - CamPos.X);
                Destination.Y = (int)(Postion.Y - CamPos.Y);
                Destination.Width--;
                Destination.Height--;
                Origin = new Vector2(Destination.Width / 2, Destination.Height / 2);
                if(Destination.Width == 0)
                {
                    InUse = false;
                }
            }
            public void Draw(ref SpriteBatch Sprite)
            {

                Sprite.Draw(texture,Destination,null,Color.White,Rotation,Origin,SpriteEffects.None, 0f);
            }
            #endregion
        }
        /// <summary>
        /// One menu arrow that grows when selected and wobbles with a randomly chosen rocking
        /// motion.
        /// </summary>
        private class MenuArrow
        {
            #region Fields
            public Vector2 Position;
            public Vector2 InitialPosition;
            public Vector2 Origin;
            public float Rotation;
            public float DesiredRotation;
            public int RotationCount;
            public float Scale;
            public float SelectedScale;
            public float NormalScale;
            public Texture2D Texture;
            public Texture2D TextureSelected;
            public bool Selected;
            float interval = 0f;
            float desiredInterval = 0f;
            #endregion
            #region Constructor
            public MenuArrow(Texture2D Text, Texture2D TextS, Vector2 Position)
            {
                Texture = Text;
                TextureSelected = TextS;
                this.Position = Position;
                InitialPosition = Position; 
                Rotation = 0f;
                RotationCount = 0;
                DesiredRotation = 0f;
                Origin = new Vector2(Texture.Width / 2, Texture.Height / 2);
                SelectedScale = 1.5f;
                NormalScale = .75f;
                Scale = NormalScale;
    }
            #endregion
            #region Update/Draw methods
            /// <summary>
            /// Scale eases 4% per frame toward 1.5 when selected and .75 otherwise. The rotation
            /// rocks between random targets of alternating sign, and the Y position bobs with the
            /// rotation while being drawn back toward its start.
            /// </summary>
            public void Update(ref Random Rand,bool Selected)
            {
                if (Selected == true)
                {
                    Scale = MathHelper.Lerp(Scale, SelectedScale, .04f);
                }
                else
                {
                    Scale = MathHelper.Lerp(Scale, NormalScale, .04f);
                }
                RotationCount--;
                if (Math.Abs(Rotation-DesiredRotation) < .1f)
                {
                    // Once the rotation is within .1 of its target, a new target of the opposite
                    // sign is chosen with a magnitude from .05 to .224. The step size starts at
                    // one hundredth of the new gap and decays by 1.5% per frame, which slows the
                    // rocking as it goes.
                    RotationCount = Rand.Next(50);
                    if (DesiredRotation >= 0)
                    {
                        DesiredRotation = -(Rand.Next(175) + 50) / 1000f;
                    }
                    else
                    {
                        DesiredRotation = (Rand.Next(175) + 50) / 1000f;
                    }
                    desiredInterval = Math.Abs(Rotation-DesiredRotation) / 100;
                }
                desiredInterval *= .985f;
                interval = MathHelper.Lerp(interval, desiredInterval, .01f);
                if(Rotation < DesiredRotation)
                {
                    Rotation += interval;
                }
                else
                {
                    Rotation -= interval;
                }
                Position.Y += Rotation * 15;
                
                Position.Y = MathHelper.Lerp(Position.Y, InitialPosition.Y, .03f);
            }
            
            /// <summary>
            /// The selected arrow swaps to its highlighted texture, drawn with the same position,
            /// rotation, centred origin and scale.
            /// </summary>
            public void Draw(ref SpriteBatch sprite, bool Selected)
            {
                if (Selected == false)
                {
                    sprite.Draw(Texture,Position,null,Color.White,Rotation,Origin,Scale,SpriteEffects.None,0);
                }
                else
                {
                    sprite.Draw(TextureSelected,Position,null,Color.White,Rotation,Origin,Scale,SpriteEffects.None,0);
                }
            }
            #endregion

        }
		/// <summary>
		/// One line of text in the text-option menu and the screen position where DrawMenu places
		/// it.
		/// </summary>
		public class MenuOption
		{
			public Vector2 Position;
			public string Text;
			public MenuOption(string text, Vector2 pos)
			{
				Position = pos;
				Text = text;
			}
		}
        /// <summary>
        /// Screens this class switches between. Update and Draw dispatch on it, and
        /// UpdateTransition changes it halfway through a slide.
        /// </summary>
        private enum GameState
        {
            Menu,
            AngerMeter,
            Credits,
            Game
        }
        /// <summary>
        /// Which overlay and input handler a paused game uses. HowToPlay is the screen shown when
        /// trial arrows run out, with a thank-you image outside trial mode.
        /// </summary>
        public enum PauseState
        {
            HowToPlay,
            Player1Win,
            Player2Win,
            Pause
        }
        /// <summary>
        /// Pose source for each archer. UpdateArcher copies the matching animation's bones, and
        /// inGame copies only the bones outside the aim set.
        /// </summary>
        private enum RunningAnimation
        {
            Celebrate,
            inGame,
            laugh,
            die,
            sad
        };
    }
}
