/*
 * Holds one player's state in a two-player archery duel: position on the terrain, aim as
 * direction, arc, heading and power, arrows and rings left, and gamepad state. Reset puts the
 * player at one of two fixed start spots, aimed at the other, and hands it to its AvatarPlayer. A
 * turn is then driven by UpdateTurn for local input, UpdateAITurn for a computer shot with
 * shrinking random error, or UpdateNetworked for a remote fire flag. Each of these shoots through
 * a Fire method, which creates _3DGameManager.ActiveArrow and advances the manager's state. GotHit
 * and DrawRings track and show rings lost to hits.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using AvatarHotDog;
using Avatar_Jetpack;
using static Avatar_Jetpack.RocketMap;

namespace ExcapeFromJerseyShore
{
    public class BoPlayer
    {
        public Vector3 Position;
        public BoundingBox Bounds;
        public AvatarPlayer Gamer;
        public PlayerIndex playerIndex;
        /// <summary>
        /// Start spots shared by every instance; Reset, ResetTurn and FireArrow read these rather
        /// than each player's live Position, and because they are public static, changing one moves
        /// that start for all players.
        /// </summary>
        public static Vector3 Player1Position = new Vector3(200, 0, 200);
        public static Vector3 Player2Position = new Vector3(312, 0, 312);
        private int playNum;
        private List<Matrix> FlagWorlds;

        #region BoAI Vars

        public bool ShowArrow = true;
        public bool HasOpponentAvatar = false;
        private int AIInitialWaitCount = 25;
        private bool AIFirstRun = true;

        #endregion

        #region Netowrking

        public bool isFiring = false;
        public bool wasFiring = false;

        #endregion

        #region Random

        Random rand = new Random();

        /// <summary>
        /// Set to 30 by FireArrow and cleared to 0 by Reset and LocalReset.
        /// </summary>
        public int FireCount = 0;

        #endregion

        Matrix RingMatrix = Matrix.Identity;

        #region Arrow SHit Information

        public int NumRings = 3;
        /// <summary>
        /// Horizontal vector 3 units long at right angles to the aim, rebuilt by UpdateTurn and
        /// UpdateLookAround; the Fire methods add a third of it, so arrows start 1 unit to the side
        /// of Position.
        /// </summary>
        public Vector3 FlatRight;

        /// <summary>
        /// Vector3.Zero doubles as "no hit recorded"; UpdateAITurn uses it to restart Range at 80.
        /// </summary>
        public Vector3 LastArrowHitPosition;

        private bool FlashRings = false;
        private int RingFlashCount = 0;
        private int TimesFlashed = 0;

        #endregion

        #region Arrow Variables

        public Vector3 ArrowDirection;
        public float ArrowArc;
        public float ArrowRotation;
        private bool DirectionSelected;
        private bool PowerSelected;

        public int NumArrows;
        public float Power;

        private Vector3 PerfectShot;
        /// <summary>
        /// AI error bound per axis, divided by 500 when applied; it shrinks by a quarter on each AI
        /// turn after a recorded hit and to 30% in GotHit.
        /// </summary>
        int Range;

        #endregion

        #region FollowMode

        public static bool FollowMode = false;
        float Dist;

        #endregion

        #region Input

        public GamePadState GS;
        private GamePadState LGS;

        #endregion

        /// <summary>
        /// Restores arrows, rings, selection flags and hit position for a new round, but leaves
        /// Position, aim, Power and Gamer as they are, unlike Reset.
        /// </summary>
        public void LocalReset()
        {
            FireCount = 0;
            LastArrowHitPosition = Vector3.Zero;
            NumArrows = 5;
            DirectionSelected = false;
            PowerSelected = false;
            NumRings = 3;

            ShowArrow = true;
        }

        public void Reset(int PlayerNum, AvatarPlayer Gamer)
        {
            FireCount = 0;
            this.Gamer = Gamer;
            playerIndex = Gamer.playerIndex;
            this.playNum = PlayerNum;
            LastArrowHitPosition = Vector3.Zero;
            NumArrows = 5;
            DirectionSelected = false;
            PowerSelected = false;
            NumRings = 3;

            ShowArrow = true;
            // A PlayerNum other than 1 or 2 matches neither case and leaves Position,
            // ArrowDirection, Power and FlagWorlds at their previous values.
            switch (PlayerNum)
            {
                case 1:
                    Position = Player1Position;
                    ArrowDirection = Vector3.Normalize(Player2Position - Player1Position);
                    // Y is raised to 0.4 after the flat direction is normalized, and the vector is
                    // normalized again below: for player 1, (0.707, 0.4, 0.707) becomes about
                    // (0.66, 0.37, 0.66).
                    ArrowDirection.Y = 0.4f;
                    Position.Y = GameTerrain.GetAccurateHeight(ref Position) + 5f;
                    Power = 0.450f;
                    FlagWorlds = _3DGameManager.Player1Flags;

                    break;
                case 2:
                    Position = Player2Position;
                    ArrowDirection = Vector3.Normalize(Player1Position - Player2Position);
                    ArrowDirection.Y = 0.4f;
                    Position.Y = GameTerrain.GetAccurateHeight(ref Position) + 5f;
                    Power = 0.450f;
                    FlagWorlds = _3DGameManager.Player2Flags;

                    break;

            }
            ArrowDirection.Normalize();


            // The arc is taken from the vertical part of the aim; for player 1, Y ≈ 0.37 gives Pi
            // − 0.37·Pi ≈ 1.98.
            if (ArrowDirection.Y < 0)
            {

                ArrowArc = -MathHelper.Pi -
                  ArrowDirection.Y * MathHelper.Pi;
            }
            else
            {
                ArrowArc = MathHelper.Pi -
                   ArrowDirection.Y * MathHelper.Pi;
            }

            // Heading about the Y axis; for player 1, atan2(0.66, −0.66) − Pi/2 = 3Pi/4 − Pi/2 =
            // Pi/4.
            ArrowRotation = (float)Math.Atan2(ArrowDirection.X, -ArrowDirection.Z) - MathHelper.PiOver2;

            RingMatrix = Matrix.CreateScale(.1f) * Matrix.CreateTranslation(new Vector3(Position.X, Position.Y - 5f, Position.Z));

            // Half-extents of 1.15, 4 and 1.15 around a centre 0.65 below Position give a box 2.3
            // wide and 8 tall.
            Vector3 size = new Vector3(1.15f, 4f, 1.15f);
            Vector3 center = Position + new Vector3(0, -0.65f, 0);
            Bounds = new BoundingBox(center - size, center + size);

            // Called after every field above is set, so the avatar is given a fully placed player.
            Gamer.Initilize(this);

        }

        /// <summary>
        /// Re-aims at the opponent's start spot for a new turn and leaves Position and Power alone.
        /// Its arc uses Y·Pi/4 where Reset uses Y·Pi, so for player 1 the arc is Pi − 0.37·Pi/4 ≈
        /// 2.85, closer to Pi.
        /// </summary>
        public void ResetTurn()
        {
            switch (playNum)
            {
                case 1:
                    ArrowDirection = Vector3.Normalize(Player2Position - Player1Position);
                    ArrowDirection.Y = 0.4f;

                    break;
                case 2:
                    ArrowDirection = Vector3.Normalize(Player1Position - Player2Position);
                    ArrowDirection.Y = 0.4f;
                    break;

            }
            ArrowDirection.Normalize();


            if (ArrowDirection.Y < 0)
            {

                ArrowArc = -MathHelper.Pi -
                  ArrowDirection.Y * (MathHelper.Pi / 4f);
            }
            else
            {
                ArrowArc = MathHelper.Pi -
                   ArrowDirection.Y * (MathHelper.Pi / 4f);
            }

            ArrowRotation = (float)Math.Atan2(ArrowDirection.X, -ArrowDirection.Z) - MathHelper.PiOver2;
        }

        /// <summary>
        /// Reacts only while the camera is within 15 units of Position. Keyboard changes are
        /// applied and turned into ArrowDirection first; gamepad changes are then added and the
        /// direction is rebuilt again, so both inputs count in the same update. GS and LGS are read
        /// as stored, since this method does not call UpdateInput.
        /// </summary>
        public void UpdateTurn(AvatarCamera Camera)
        {


            Vector3 FlatView = new Vector3(ArrowDirection.X, 0, ArrowDirection.Z);
            // Turning the flat aim a quarter turn about Y gives a perpendicular; for player 1,
            // (0.66, 0, 0.66) becomes (0.66, 0, −0.66), scaled to about (2.12, 0, −2.12).
            FlatView = Vector3.Transform(FlatView, Matrix.CreateRotationY(MathHelper.PiOver2));
            FlatView.Normalize();
            FlatRight = FlatView * 3f;

            if (Vector3.Distance(Camera.Position, Position) < 15f)
            {
                Matrix rotateMatrix;

                float rotationSpeed = .008f;
                if (Game1.GameHelper.KS.IsKeyDown(Keys.Up))
                {
                    ArrowArc += rotationSpeed;
                }
                if (Game1.GameHelper.KS.IsKeyDown(Keys.Down))
                {
                    ArrowArc -= rotationSpeed;
                }

                if (Game1.GameHelper.KS.IsKeyDown(Keys.Left))
                {
                    ArrowRotation += rotationSpeed;
                }
                if (Game1.GameHelper.KS.IsKeyDown(Keys.Right))
                {
                    ArrowRotation -= rotationSpeed;
                }

                if (Game1.GameHelper.KS.IsKeyDown(Keys.W))
                {
                    // The limit is tested before adding, so Power can end one step past 1 (0.995
                    // becomes 1.005); in the same way S can take it one step below 0.
                    if (Power < 1f)
                    {
                        Power += 0.01f;


                    }

                }
                if (Game1.GameHelper.KS.IsKeyDown(Keys.S))
                {

                    if (Power > 0f)
                        Power -= 0.01f;
                }

                ArrowArc = MathHelper.WrapAngle(ArrowArc);

                ArrowRotation = MathHelper.WrapAngle(ArrowRotation);


                // Arc (X) is applied before heading (Y), then Vector3.Forward is turned by the
                // result; with arc 2.85 and heading Pi/4 this gives about (0.68, 0.29, 0.68).
                rotateMatrix = Matrix.CreateRotationX(ArrowArc) * Matrix.CreateRotationY(ArrowRotation);


                ArrowDirection =
                    Vector3.Transform(Vector3.Forward, rotateMatrix);

                ArrowDirection.Normalize();


                if (Game1.GameHelper.CheckInput(Keys.Enter))
                {
                    FireArrow();
                }




                // The stick moves the arc only while |arc| is within 0.9 of 3, which after
                // wrapping means above 2.1. Outside that band the arc is pushed 0.001 per update
                // away from zero toward ±Pi, which walks it back into the band.
                if (Math.Abs(Math.Abs(ArrowArc) - 3f) < .9f)
                {

                    ArrowArc -= GS.ThumbSticks.Left.Y / 50f;
                }
                else
                {
                    if (ArrowArc > 0)
                    {
                        ArrowArc += 0.001f;
                    }
                    else
                    {
                        ArrowArc -= 0.001f;
                    }

                }

                ArrowRotation -= GS.ThumbSticks.Left.X / 50f;



                ArrowArc = MathHelper.WrapAngle(ArrowArc);

                ArrowRotation = MathHelper.WrapAngle(ArrowRotation);


                rotateMatrix = Matrix.CreateRotationX(ArrowArc) * Matrix.CreateRotationY(ArrowRotation);

                ArrowDirection =
                    Vector3.Transform(Vector3.Forward, rotateMatrix);

                ArrowDirection.Normalize();
                // Gamepad firing waits for the standing animation, while the Enter key above fires
                // without that check.
                if (Gamer.CurrentAnimation == AvatarPlayer.AimationState.Standing)
                {

                    if (CheckInput(Buttons.A))
                    {
                        FireArrow();
                    }

                }




            }

        }

        /// <summary>
        /// Same gamepad aiming as UpdateTurn, but with no camera distance check, stick steps 2.5
        /// times larger (divided by 20, not 50), triggers for power and no firing; it refreshes GS
        /// itself through UpdateInput.
        /// </summary>
        public void UpdateLookAround(AvatarCamera Camera)
        {
            UpdateInput();
            Vector3 FlatView = new Vector3(ArrowDirection.X, 0, ArrowDirection.Z);
            FlatView = Vector3.Transform(FlatView, Matrix.CreateRotationY(MathHelper.PiOver2));
            FlatView.Normalize();
            FlatRight = FlatView * 3f;


            if (Math.Abs(Math.Abs(ArrowArc) - 3f) < .9f)
            {

                ArrowArc -= GS.ThumbSticks.Left.Y / 20f;
            }
            else
            {
                if (ArrowArc > 0)
                {
                    ArrowArc += 0.001f;
                }
                else
                {
                    ArrowArc -= 0.001f;
                }

            }

            ArrowRotation -= GS.ThumbSticks.Left.X / 20f;

            if (GS.IsButtonDown(Buttons.LeftTrigger))
            {
                if (Power < 1f)
                {
                    Power += 0.01f;


                }

            }
            if (GS.IsButtonDown(Buttons.RightTrigger))
            {

                if (Power > 0f)
                    Power -= 0.01f;
            }


            ArrowArc = MathHelper.WrapAngle(ArrowArc);

            ArrowRotation = MathHelper.WrapAngle(ArrowRotation);


            Matrix rotateMatrix = Matrix.CreateRotationX(ArrowArc) * Matrix.CreateRotationY(ArrowRotation);

            ArrowDirection =
                Vector3.Transform(Vector3.Forward, rotateMatrix);

            ArrowDirection.Normalize();

        }

        #region AI

        public void ResetAI()
        {
            AIInitialWaitCount = 25;
            AIFirstRun = true;
        }

        public void UpdateAITurn()
        {

            if (AIFirstRun)
            {
                // The first shot uses a bound of 80; each turn after a recorded hit shrinks it by
                // a quarter with truncation, 80 → 60 → 45 → 33.
                if (LastArrowHitPosition == Vector3.Zero)
                {
                    Range = 80;
                    PerfectShot = DeterminePerfectShot();
                }
                else
                {
                    Range = (int)(Range * .75f);
                    PerfectShot = DeterminePerfectShot();
                }

                // Each axis gets rand.Next(−Range, Range)/500 added, which for Range 80 is −0.16
                // to 0.158; once Range reaches 0, Next(0, 0) returns 0 and the aim equals
                // PerfectShot.
                ArrowDirection = new Vector3(rand.Next(-Range, Range) / 500f + PerfectShot.X,
                    rand.Next(-Range, Range) / 500f + PerfectShot.Y,
                    rand.Next(-Range, Range) / 500f + PerfectShot.Z);

                ArrowArc = (float)Math.Atan2(ArrowDirection.X, -ArrowDirection.Y);
                ArrowRotation = (float)Math.Atan2(ArrowDirection.X, -ArrowDirection.Z) - MathHelper.PiOver2;
                AIFirstRun = false;


            }

            // Arc and heading are recomputed from ArrowDirection on every call, using the same
            // formulas as ResetTurn.
            if (ArrowDirection.Y < 0)
            {

                ArrowArc = -MathHelper.Pi -
                  ArrowDirection.Y * (MathHelper.Pi / 4f);

            }
            else
            {

                ArrowArc = MathHelper.Pi -
                   ArrowDirection.Y * (MathHelper.Pi / 4f);

            }

            ArrowRotation = (float)Math.Atan2(ArrowDirection.X, -ArrowDirection.Z) - MathHelper.PiOver2;


            if (Gamer.CurrentAnimation == AvatarPlayer.AimationState.Standing)
            {
                // Post-decrement compare: starting from 25, the AI fires on the 27th standing
                // update, when the tested value is −1, and ResetAI then rearms the wait and the
                // aim for the next turn.
                if (AIInitialWaitCount-- < 0)
                {
                    FireAIArrow();
                    ResetAI();
                }
            }
        }

        #endregion

        #region UpdateNetworked

        /// <summary>
        /// Fires only on the update where isFiring changes from false to true; holding it true does
        /// not fire again until it has been false for one update.
        /// </summary>
        public void UpdateNetworked()
        {
            if (isFiring && !wasFiring)
            {
                FireNetworkedArrow();
            }

            wasFiring = isFiring;
        }

        /// <summary>
        /// Recomputes arc and heading from ArrowDirection without changing it; for a networked
        /// gamer the X and Z parts are negated first, the same flip that FireNetworkedArrow applies
        /// to the launch velocity.
        /// </summary>
        public void NetworkUpdateArcAndRotation()
        {

            Vector3 ArrowVector = ArrowDirection;

            if (Gamer.Networked)
            {
                ArrowVector.X *= -1f;
                ArrowVector.Z *= -1f;
            }


            if (ArrowVector.Y < 0)
            {

                ArrowArc = -MathHelper.Pi -
                  ArrowVector.Y * (MathHelper.Pi / 4f);

            }
            else
            {

                ArrowArc = MathHelper.Pi -
                   ArrowVector.Y * (MathHelper.Pi / 4f);

            }




            ArrowRotation = (float)Math.Atan2(ArrowVector.X, -ArrowVector.Z) - MathHelper.PiOver2;

        }



        #endregion

        /// <summary>
        /// Solves for a launch vector that reaches _3DGameManager.Player1 after a flight time of
        /// 200, whichever player calls it, treating WindVelocity as a constant acceleration: v = (d
        /// − w·T²/2)/T on each horizontal axis. With no wind, from player 2's start, d.X = 200 −
        /// 312 = −112, so v.X = −0.56.
        /// </summary>
        public Vector3 DeterminePerfectShot()
        {
            float Time = 200f;
            Vector3 Shot = Vector3.Subtract(_3DGameManager.Player1.Position, this.Position);

            Vector3 WindAcc = (_3DGameManager.WindVelocity / 2f) * (Time * Time);

            Shot -= WindAcc;
            Shot /= Time;

            //Fight gravity
            Shot.Y = (Math.Abs(Arrow.Gravity.Y / 2)) * Time * Time / Time;

            // Vertical speed is |Arrow.Gravity.Y|/2·T and ignores any height difference. Dividing
            // by 1 + Power undoes the scaling the Fire methods apply, e.g. −0.56/1.45 ≈ −0.386 at
            // Power 0.45.
            return Shot / (1f + Power);
        }

        /// <summary>
        /// Predicts the active arrow's horizontal landing offset: Time is Velocity.Y / 0.004
        /// truncated to an int, and offset = v·Time + WindVelocity/2·Time², with Y zeroed. A
        /// vertical speed of 0.4 gives Time 100. It reads ActiveArrow, so that must be assigned
        /// first.
        /// </summary>
        public Vector3 DetermineWhereArrowWillGo()
        {
            float CurrVelocity = _3DGameManager.ActiveArrow.Velocity.Y;
            int Time = (int)(CurrVelocity / 0.004f);



            Vector3 Distance = _3DGameManager.ActiveArrow.Velocity * ((float)Time);

            Vector3 Wind = (_3DGameManager.WindVelocity / 2f) * ((float)Time * Time);

            Distance += Wind;

            Distance.Y = 0f;

            return Distance;
        }

        /// <summary>
        /// Creates the active arrow 1 unit to the side of Position, with velocity ArrowDirection·(1
        /// + Power). It then predicts where the arrow lands and flags it as in range when the
        /// prediction falls within 55 of the opponent's start spot. ActiveArrow is assigned before
        /// the prediction runs because DetermineWhereArrowWillGo reads it.
        /// </summary>
        public void FireArrow()
        {
            FireCount = 30;
            _3DGameManager.ActiveArrow = new Arrow((Position + FlatRight/ 3f), ArrowDirection * (1f + Power));
            float arc = MathHelper.WrapAngle(ArrowArc);

            bool Ring = false;

            // Arrows are used up only in trial mode.
            if (Guide.IsTrialMode)//TRIAL MODE
            {
                NumArrows--;
            }


            Vector3 Target = DetermineWhereArrowWillGo();

            // Landing is measured from this player's start spot, not its live Position: player 1
            // with a predicted offset of (100, 0, 100) lands at (300, 0, 300), about 17 from (312,
            // 0, 312), which is under 55.
            if (playNum == 1)
            {
                Dist = Vector3.Distance(Player2Position, Player1Position + DetermineWhereArrowWillGo());
            }
            else
            {
                Dist = Vector3.Distance(Player1Position, Player2Position + DetermineWhereArrowWillGo());
            }

            if (Dist < 55f)
            {
                Ring = true;
                _3DGameManager.ActiveArrow.EagleEye = true;
            }





            if (Ring)
            {
                _3DGameManager.ActiveArrow.InRange = true;
                _3DGameManager.ActiveArrow.OkToRemove = false;
            }
            else
            {
                _3DGameManager.ActiveArrow.InRange = false;
                _3DGameManager.ActiveArrow.OkToRemove = true;
            }



            _3DGameManager.NextGameState();
            _3DGameManager.FireArrow();
            ShowArrow = false;
        }

        /// <summary>
        /// AI shots skip the landing prediction, so they are never flagged in range, and they use
        /// up an arrow outside trial mode as well.
        /// </summary>
        public void FireAIArrow()
        {
            _3DGameManager.ActiveArrow = new Arrow((Position + FlatRight / 3f), ArrowDirection * (1f + Power));

            _3DGameManager.ActiveArrow.InRange = false;
            _3DGameManager.ActiveArrow.OkToRemove = true;



            _3DGameManager.NextGameState();
            _3DGameManager.FireArrow();
            NumArrows--;
            ShowArrow = false;
        }

        /// <summary>
        /// The horizontal components are negated before scaling by 1 + Power, matching the flip in
        /// NetworkUpdateArcAndRotation; the vertical part is kept.
        /// </summary>
        public void FireNetworkedArrow()
        {
            _3DGameManager.ActiveArrow = new Arrow((Position + FlatRight / 3f),
                new Vector3(-ArrowDirection.X, ArrowDirection.Y, -ArrowDirection.Z) * (1f + Power));

            _3DGameManager.ActiveArrow.InRange = false;
            _3DGameManager.ActiveArrow.OkToRemove = true;



            _3DGameManager.NextGameState();
            _3DGameManager.FireArrow();
            ShowArrow = false;
        }

        /// <summary>
        /// The stick's X steers the arrow in flight, scaled by −0.006, and its Y changes
        /// slowMoSpeed by up to 0.01 per update, held between 0.1 and 1.
        /// </summary>
        public void UpdateFollowMode(Arrow arrow)
        {

            UpdateInput();
            arrow.AdjustArrowInFlight(-0.006f * GS.ThumbSticks.Left.X);
            arrow.slowMoSpeed += GS.ThumbSticks.Left.Y / 100f;
            arrow.slowMoSpeed = MathHelper.Clamp(arrow.slowMoSpeed, .1f, 1f);

        }

        /// <summary>
        /// Only an arrow still in motion counts. A hit cuts the AI error bound to 30% (80 → 24),
        /// restarts the faint animation, sets standCount to 200, starts the ring flash and removes
        /// a ring; this method never takes NumRings below zero.
        /// </summary>
        public void GotHit(Arrow arrow)
        {

            if (arrow.InMotion)
            {
                Range = (int)(Range * .3f);
                Gamer.CurrentAnimation = AvatarPlayer.AimationState.Faint;
                GlobalAvatarAnimations.Faint.CurrentPosition = TimeSpan.Zero;

                Gamer.standCount = 200;

                ActivateFlashRing();

                // In a networked game a ring is taken only while NetworkManager.RingChangeCount is
                // below zero, and the count is then set to 200, so further hit reports while it is
                // non-negative take no more rings.
                if (_3DGameManager.NetworkGame && _3DGameManager.Player2.Gamer.Networked)
                {
                    if (NetworkManager.RingChangeCount < 0)
                    {
                        NetworkManager.RingChangeCount = 200;
                        if (NumRings > 0)
                            NumRings--;
                    }

                }
                else
                {
                    if (NumRings > 0)
                        NumRings--;
                }
            }

        }

        public void ActivateFlashRing()
        {
            FlashRings = true;
            RingFlashCount = 40;
            TimesFlashed = 0;
        }

        /// <summary>
        /// While flashing, each 41-call cycle hides the rings for 21 calls (counter 40 to 20) and
        /// shows them for 20 (19 to 0); after the eighth cycle TimesFlashed exceeds 7 and the rings
        /// are drawn steadily.
        /// </summary>
        public void DrawRings(AvatarCamera Camera)
        {

            if (FlashRings)
            {
                if (RingFlashCount-- < 20)
                {
                    DrawRingModel(Camera);
                }

                if (RingFlashCount < 0)
                {
                    RingFlashCount = 40;
                    TimesFlashed++;

                    if (TimesFlashed > 7)
                        FlashRings = false;
                }

            }
            else
                DrawRingModel(Camera);

        }

        /// <summary>
        /// Draws one flag model per remaining ring at FlagWorlds[index], so FlagWorlds needs at
        /// least NumRings entries; the effects are set again for each ring because every ring
        /// shares the same model.
        /// </summary>
        private void DrawRingModel(AvatarCamera Camera)
        {
            for (int index = 0; index < NumRings; index++)
            {
                foreach (ModelMesh Mesh in GlobalResourceLibrary.FlagModel.Meshes)
                {

                    foreach (BasicEffect be in Mesh.Effects)
                    {
                        be.EnableDefaultLighting();
                        be.LightingEnabled = true;
                        be.PreferPerPixelLighting = true;

                        be.World = FlagWorlds[index];
                        be.View = Camera.View;
                        be.Projection = Camera.Projection;


                    }



                    Mesh.Draw();
                }
            }

        }

        public void Draw(AvatarCamera Camera)
        {
            Gamer.Draw3D(Camera);
        }

        public void DrawAvatar(AvatarCamera Camera)
        {
        }



        public void DrawArrowRotationAndPower(SpriteBatch Sprite)
        {

            Sprite.DrawString(GlobalResourceLibrary.Font, "Power: " + Power.ToString(), new Vector2(400, 400), Color.Red);
            Sprite.DrawString(GlobalResourceLibrary.Font, "Direction: " + ArrowDirection.ToString(), new Vector2(400, 600), Color.Red);
        }

        /// <summary>
        /// True only on the update a button goes from up to down; this depends on UpdateInput
        /// copying GS into LGS once per update, so a second UpdateInput call in the same update
        /// would hide the press.
        /// </summary>
        public bool CheckInput(Buttons butt)
        {
            return GS.IsButtonDown(butt) &&
                    LGS.IsButtonUp(butt);
        }

        public void UpdateInput()
        {
            LGS = GS;
            GS = GamePad.GetState(playerIndex);

        }
}
}
