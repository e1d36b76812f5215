/*
 * Poses and draws a player's avatar as an archer for the XNA avatar renderer. Each Update builds
 * the world matrix from PRS, copies one canned pose from GlobalAvatarAnimations into BonesToDraw
 * and, in the standing pose, bends the arm and wrist bones to follow the BoPlayer's ArrowRotation,
 * ArrowArc and Power. It then chains the bones into world space so Draw3D can draw the avatar and
 * hang a bow and quiver off bones 49 and 5. Initilize must run before Update, because Update reads
 * Renderer and ActivePlayer. Update must run before Draw3D, which reads the world-space bone list
 * that Update fills.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Avatar_Jetpack;
using ExcapeFromJerseyShore;
using static ExcapeFromJerseyShore.Game1;

namespace AvatarHotDog
{
    /// <summary>
    /// Holds one avatar's renderer, pose lists, placement (PRS) and game pad state, plus the
    /// BoPlayer whose aim drives the bow pose.
    /// </summary>
    public class AvatarPlayer
    {
        /// <summary>
        /// Update copies a pose only for Standing, Celebrate, Faint and Laugh, and only Standing
        /// adds the bow-aiming overrides.
        /// </summary>
        public enum AimationState
        {
            Standing,
            Laugh,
            Faint,
            Cry,
            Celebrate,
        }
        
        public AvatarRenderer Renderer;
        public AvatarDescription Discription;
        public AimationState CurrentAnimation = AimationState.Standing;

        public PlayerIndex playerIndex;

        /// <summary>
        /// GS is this poll's pad state and LGS the previous one, which lets CheckInput react to
        /// presses rather than held buttons.
        /// </summary>
        public GamePadState GS, LGS;
        
        /// <summary>
        /// LoadAvatar splits the bone indices between these two lists: BottomBones gets both upper
        /// legs and every bone below them, and TopBones gets all the rest.
        /// </summary>
        public List<int> TopBones = new List<int>();
        public List<int> BottomBones = new List<int>();
        /// <summary>
        /// World-space matrix per bone, filled by BowBonesToWorldSpace and read when the bow and
        /// quiver are placed.
        /// </summary>
        private List<Matrix> BonesTransformedToWorldSpace = new List<Matrix>();
        /// <summary>
        /// Local animation transform per bone, one entry per AvatarRenderer.BoneCount; it is the
        /// list handed to Renderer.Draw.
        /// </summary>
        public List<Matrix> BonesToDraw = new List<Matrix>();

        public string GamerTag = "";
        public int ID = 0;
        public Matrix World;
        public bool SendAvatarData = false;
        public bool AvatarLoaded = false;
        public PosRoScale PRS;
        public BoundingSphere Bounds;
        public bool Host = false;
        public bool Networked = false;
        public bool AI = false;
        Random rand = new Random();

        /// <summary>
        /// Set by Initilize; UpdateFiringAnimation and DrawBow read it without a null check.
        /// </summary>
        BoPlayer ActivePlayer;

        #region Draw Avatar

        #region Right Elbow/Arm

        Vector3 RightArmRotation = new Vector3(0.0f, 0.0f, 0.0f);
        float ArrowAngleStart = -5.93821f;
        float ArrowAngleStart2 = -3.0f;
        Vector3 BowForwardOffset = Vector3.Zero;
        Vector3 ElbowRotation = Vector3.Zero;
        float NormalizedPower;

        #endregion

        #region Misc vars

        public int standCount = 0;
        float WristRotateFactor = 9.0f;

        Vector3 QuiverOffset = new Vector3(-0.0555f, 0.1405f, -0.1350f);
        Vector3 QuiverRotation = new Vector3(11.9891f, -10.83f, -3.4422f);
        Vector3 BowRotation = new Vector3(0, 0, -MathHelper.Pi);
        Vector3 BowOffset = new Vector3(0.04f, -0.052f, 0.270f);
        Vector3 ArrowInitialOffset = new Vector3(5.969f, -0.7229f, 0.8629f);

        Vector3 PullStringOffset = new Vector3(0, 0, 0);

        Vector3 ArrowPositionOffset = new Vector3(0, 2, 0);

        Matrix BowMatrix = Matrix.Identity;
        #endregion

        #region Wrist/Quiver

        float factor = 0;

        #endregion

        #region Arrow

        Matrix ArrowMatrix = Matrix.Identity;

        #endregion

        #endregion

        /// <summary>
        /// Takes the name from a signed-in gamer and sets AvatarLoaded, although Renderer stays
        /// null until LoadAvatar runs.
        /// </summary>
        public AvatarPlayer(PlayerIndex player, AvatarDescription discription,SignedInGamer gamer)
        {
            ID = 0;
            PRS = new PosRoScale(Vector3.Zero,Vector3.Zero, 2);
            World = Matrix.Identity;
            playerIndex = player;
            Discription = discription;
            playerIndex = player;
            GamerTag = gamer.Gamertag;
            AvatarLoaded = true;
        }

        public AvatarPlayer(PlayerIndex player,AvatarDescription discription)
        {
            ID = 0;
            PRS = PRS;
            World = Matrix.Identity;
            Discription = discription;
            // If the signed-in gamer lookup or the Gamertag read throws anything, the name becomes
            // "Guest".
            try
            {
                GamerTag = (Gamer.SignedInGamers[player]).Gamertag;
            }
            catch(Exception e)
            {
                GamerTag = "Guest";
            }
            playerIndex = player;
        }

        /// <summary>
        /// Placeholder AI avatar with a random description; AI = true makes UpdateInput skip pad
        /// polling.
        /// </summary>
        public AvatarPlayer()
        {
            GamerTag = "Temp";
            ID = 1;
            Discription = AvatarDescription.CreateRandom();
            playerIndex = PlayerIndex.One;
            AI = true;
            AvatarLoaded = false;
            PRS = new PosRoScale();
        }

        /// <summary>
        /// Remote player: keeps the network gamer's Id and name, starts at (0.1, 2, 0.1) turned by
        /// Pi on Y, and uses a random description.
        /// </summary>
        public AvatarPlayer(NetworkGamer gamer)
        {
            GamerTag = gamer.Gamertag;
            ID = gamer.Id;
            PRS = new PosRoScale(new Vector3(0.1f, 2, 0.1f), new Vector3(0, MathHelper.Pi, 0), 2);
            World = Matrix.Identity;
            Discription = AvatarDescription.CreateRandom();
            playerIndex = PlayerIndex.One;
            AvatarLoaded = false;
        }


        /// <summary>
        /// Creates the renderer and resizes every bone list to BoneCount. The bounding sphere uses
        /// PRS.Position at this moment and is not moved later.
        /// </summary>
        public void LoadAvatar(AvatarDescription discription)
        {
            Bounds = new BoundingSphere(PRS.Position, 1.25f);
            Discription = discription;
            Renderer = new AvatarRenderer(Discription, true);
            BonesToDraw.Clear();
            TopBones.Clear();
            BottomBones.Clear();
            BonesTransformedToWorldSpace.Clear();

            // Each list gets one identity entry per bone, so later code can write by index instead
            // of calling Add.
            for (int i = 0; i < AvatarRenderer.BoneCount; i++)
            {

                BonesTransformedToWorldSpace.Add(Matrix.Identity);
                BonesToDraw.Add(Matrix.Identity);
                TopBones.Add(i);
            }

            // FindInfluencedBones builds a new list, so this assignment replaces the cleared
            // BottomBones instead of adding to it.
            BottomBones = FindInfluencedBones(AvatarBone.LegLeftUpper, Renderer.ParentBones);
            BottomBones.AddRange(FindInfluencedBones(AvatarBone.LegRightUpper, Renderer.ParentBones));
            // Remove takes the first match, so a bone index listed under both legs does no harm.
            for (int i = 0; i < BottomBones.Count; i++)
            {
                TopBones.Remove(BottomBones[i]);
            }


        }

        /// <summary>
        /// Must run before Update. It stores the BoPlayer and replaces PRS with scale 5 at the
        /// player's position, turned to the player's ArrowRotation.
        /// </summary>
        public void Initilize(BoPlayer activePlayer)
        {
            ActivePlayer = activePlayer; 
            PRS = new PosRoScale();
            PRS.Scale = 5;
            PRS.Position = activePlayer.Position;

            // The avatar stands 5 units lower than the player's Position.
            PRS.Position.Y -= 5;
            PRS.Rotation.Y = activePlayer.ArrowRotation;
            PRS.Rotation.X = 0;
            PRS.Rotation.Z = 0;
            // An invalid description is swapped for a random one, so a renderer is created either
            // way.
            if (Discription.IsValid)
            {
                LoadAvatar(Discription);
            }
            else
            {
                LoadAvatar(AvatarDescription.CreateRandom());
            }
        }


        /// <summary>
        /// Called once per frame; does nothing to the bones until Renderer.IsLoaded.
        /// </summary>
        public void Update()
        {
            // Order is scale, X roll, Z roll, then yaw, then translation. The yaw has a quarter
            // turn taken off, so a Rotation.Y of Pi/2 gives no turn.
            World = Matrix.CreateScale(PRS.Scale) * Matrix.CreateRotationX(PRS.Rotation.X) *
                         Matrix.CreateRotationZ(PRS.Rotation.Z) * Matrix.CreateRotationY(PRS.Rotation.Y - MathHelper.PiOver2) * Matrix.CreateTranslation(PRS.Position);

            if (Renderer.IsLoaded)
            {
                Renderer.World = World;
                // Each case overwrites every entry in BonesToDraw. This resets the standing
                // overrides each frame, so their *= multiplications do not pile up.
                switch (CurrentAnimation)
                {
                    case AimationState.Standing:
                        for (int i = 0; i < AvatarRenderer.BoneCount; i++)
                        {
                            BonesToDraw[i] = GlobalAvatarAnimations.Stand.BoneTransforms[i];
                        }
                        // Runs after the Stand copy so the arm changes sit on top of a fresh pose.
                        UpdateFiringAnimation();
                        break;
                    case AimationState.Celebrate:
                        for (int i = 0; i < AvatarRenderer.BoneCount; i++)
                        {
                            BonesToDraw[i] = GlobalAvatarAnimations.Celebrate.BoneTransforms[i];
                        }
                        break;
                    case AimationState.Faint:
                        for (int i = 0; i < AvatarRenderer.BoneCount; i++)
                        {
                            BonesToDraw[i] = GlobalAvatarAnimations.Faint.BoneTransforms[i];
                        }
                        break;
                    case AimationState.Laugh:
                        for (int i = 0; i < AvatarRenderer.BoneCount; i++)
                        {
                            BonesToDraw[i] = GlobalAvatarAnimations.Laugh.BoneTransforms[i];
                        }
                        break;
                }
                // Runs after the pose is chosen, so a switch back to Standing shows on the next
                // Update.
                UpdateStand();
                // Must follow the pose edits so the bow and quiver see this frame's bones.
                BowBonesToWorldSpace(Renderer, BonesToDraw, BonesTransformedToWorldSpace);
            }
        }

        #region StandManagement
        /// <summary>
        /// This will count down the time we should look like we are firing the
        /// bow.  It basically sets the player back to standing if it has been
        /// too long since the "fire" button was pressed.
        /// </summary>
        public void UpdateStand()
        {
            // The check happens before the decrement. With standCount = 3, four calls see 3, 2, 1
            // and 0 and keep the pose, and the fifth sees -1 and returns to Standing.
            if (standCount-- < 0)
            {
                CurrentAnimation = AimationState.Standing;
            }
        }
        #endregion

        #region Update Firing Animation

        /// <summary>
        /// Copies the BoPlayer's aim into PRS and BowRotation, then rewrites bones 19, 20, 22, 25,
        /// 28 and 36 of the pose Update just copied.
        /// </summary>
        public void UpdateFiringAnimation()
        {
            NormalizedPower = 1 + ActivePlayer.Power / 4;
            float PullBackNormalized = 0;
            // A Power of 1 gives -0.7, so BowForwardOffset.X below becomes 0.7.
            PullBackNormalized = -(ActivePlayer.Power) * 0.7f;
            PRS.Rotation.Y = ActivePlayer.ArrowRotation;
            BowRotation.X = ActivePlayer.ArrowRotation;
            BowRotation.Y = ActivePlayer.ArrowArc;
            // The arrow offset slides with power: Power 0 gives Z = -10 and Power 1 gives Z = 0.
            ArrowPositionOffset.Z = -10 + ActivePlayer.Power * 10;

            #region SettingMatrixes

            BowForwardOffset.X = -PullBackNormalized;
            // From here on the pull-back is fixed at -0.7, so PullStringOffset does not change
            // with power.
            PullBackNormalized = -0.7f;

            // Multiplied onto the copied pose value, so the Stand pose is kept and a quarter turn
            // added.
            BonesToDraw[19] *= Matrix.CreateRotationY(-MathHelper.PiOver2);

            RightArmRotation.X = 0;
            RightArmRotation.Z = ActivePlayer.ArrowArc - MathHelper.Pi;
            RightArmRotation.Y = 0;
            // Bones 22 and 20 are replaced outright. They keep only their Stand translation and
            // are rolled by ArrowArc - Pi, so an ArrowArc of Pi/2 gives -Pi/2.
            BonesToDraw[22] = Matrix.CreateRotationX(RightArmRotation.X) *
                              Matrix.CreateRotationY(RightArmRotation.Y) *
                              Matrix.CreateRotationZ(RightArmRotation.Z) *
                              Matrix.CreateTranslation(BonesToDraw[22].Translation);


            ElbowRotation = new Vector3(0.0f, MathHelper.PiOver4, 0.0f);
            BonesToDraw[28] *= (Matrix.CreateRotationX(ElbowRotation.X)) *
                               (Matrix.CreateRotationY(ElbowRotation.Y)) *
                               (Matrix.CreateRotationZ(ElbowRotation.Z));


            BonesToDraw[20] = Matrix.CreateRotationX(0.0f) *
                              Matrix.CreateRotationY(0.0f) *
                              Matrix.CreateRotationZ(ActivePlayer.ArrowArc - MathHelper.Pi) *
                              Matrix.CreateTranslation(BonesToDraw[20].Translation);


            // The X rotation falls as ArrowArc rises, offset by a constant 9.
            BonesToDraw[25] *= (Matrix.CreateRotationX(-ActivePlayer.ArrowArc + 9)) *
                               (Matrix.CreateRotationY(-MathHelper.PiOver4)) *
                               (Matrix.CreateRotationZ(0));

            #endregion

            #region UpdateWrist
            // Pad state is polled here, so GS and LGS only update while the avatar is standing,
            // and never for AI. Each trigger press changes WristRotateFactor by 0.5.
            UpdateInput();
            if (CheckInput(Buttons.LeftTrigger))
            {
                WristRotateFactor += 0.5f;
            }
            if (CheckInput(Buttons.RightTrigger))
            {
                WristRotateFactor -= 0.5f;
            }

            // The wrist bone gets a fixed quarter turn on X.
            BonesToDraw[36] *= Matrix.CreateRotationX(-MathHelper.PiOver2) *
                               Matrix.CreateRotationY(0) *
                               Matrix.CreateRotationZ(0);

            #endregion

            PullStringOffset.X = PullBackNormalized;
            PullStringOffset.Z = PullBackNormalized;
        }

        #endregion

        private void DrawArcheryStuff(AvatarCamera Camera, float BaseRotation)
        {
            DrawBow(Camera, BaseRotation);
            DrawQuiver(Camera, BaseRotation);
        }

        /// <summary>
        /// The quiver matrix is multiplied by bone 5's full world matrix, so it follows that bone's
        /// position and turn. Scale 0.01 comes before QuiverOffset, so the offset is not scaled.
        /// </summary>
        private void DrawQuiver(AvatarCamera Camera, float BaseRotation)
        {
            Matrix QuiverMatrix = Matrix.CreateRotationZ(BaseRotation) *
                                  Matrix.CreateRotationX(QuiverRotation.X) *
                                  Matrix.CreateRotationY(QuiverRotation.Y) *
                                  Matrix.CreateRotationZ(QuiverRotation.Z) *
                                  Matrix.CreateScale(.01f) *
                                  Matrix.CreateTranslation(QuiverOffset);
            foreach (ModelMesh mesh in GlobalResourceLibrary.Quiver.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    // Reads last Update's world matrices, so Update must have run with a loaded
                    // renderer.
                    effect.World = QuiverMatrix * BonesTransformedToWorldSpace[5];
                    effect.View = Camera.View;
                    effect.Projection = Camera.Projection;
                }
                mesh.Draw();
            }

        }

        /// <summary>
        /// Only bone 49's translation is used, so the bow takes its turn from BowRotation (yaw =
        /// ArrowRotation, pitch = ArrowArc, roll = -Pi) and not from the hand.
        /// </summary>
        private void DrawBow(AvatarCamera Camera, float BaseRotation)
        {
            // Scale is applied before BowOffset, so the offset is in unscaled units. The result is
            // kept in BowMatrix for DrawArrowOnBow.
            BowMatrix  = Matrix.CreateScale(0.065f) *
                         Matrix.CreateTranslation(BowOffset) *
                         Matrix.CreateFromYawPitchRoll(BowRotation.X, BowRotation.Y, BowRotation.Z) *
                         Matrix.CreateTranslation(BonesTransformedToWorldSpace[49].Translation);

            // Shows the strung model while ActivePlayer.ShowArrow is true, and the unloaded bow
            // otherwise.
            ModelMeshCollection Meshes = (ActivePlayer.ShowArrow) ? GlobalResourceLibrary.Bow.Meshes : GlobalResourceLibrary.BowUnloaded.Meshes;
            foreach (ModelMesh mesh in Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = BowMatrix;
                    effect.View = Camera.View;
                    effect.Projection = Camera.Projection;
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Builds on the BowMatrix stored by DrawBow, so it must run after DrawBow in the same
        /// frame, or the arrow uses an old bow position.
        /// </summary>
        private void DrawArrowOnBow(AvatarCamera Camera, float BaseRotation)
        {
            // Half scale, turned to face back along the bow, and pushed along Z by
            // ArrowPositionOffset, which tracks Power.
            ArrowMatrix =   Matrix.CreateScale(.5f) *
                            Matrix.CreateRotationY(MathHelper.Pi) *
                            Matrix.CreateTranslation(ArrowPositionOffset) *
                            BowMatrix;

            foreach (ModelMesh mesh in GlobalResourceLibrary.Arrow.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = ArrowMatrix;
                    effect.View = Camera.View;
                    effect.Projection = Camera.Projection;
                }
                mesh.Draw();
            }
        }


        public void UpdateMovement()
        {



        }


        /// <summary>
        /// Skips drawing until LoadAvatar has made a renderer. The avatar is drawn with a default
        /// expression, and the bow and quiver follow with a base roll of Pi.
        /// </summary>
        public void Draw3D(AvatarCamera camera)
        {
            if (Renderer != null)
            {
                Renderer.View = camera.View;
                Renderer.Projection = camera.Projection;
                Renderer.Draw(BonesToDraw, new AvatarExpression());
                DrawArcheryStuff(camera, MathHelper.Pi);
            }
        }

        /// <summary>
        /// True only on the poll where the button goes from up to down; holding it gives false.
        /// </summary>
        public bool CheckInput(Buttons butt)
        {
            return (GS.IsButtonDown(butt) && LGS.IsButtonUp(butt));
        }

        /// <summary>
        /// Shifts the last state into LGS before reading the pad, which CheckInput's edge test
        /// needs.
        /// </summary>
        public void UpdateInput()
        {
            if (!AI)
            {
                LGS = GS;
                GS = GamePad.GetState(playerIndex);
            }
        }

        /// <summary>
        /// Tuning controls for the shared GameHelper pad, applied to the PosRoScale passed in
        /// rather than to this object's field. Sticks move and turn by a tenth of their deflection
        /// per call. Held triggers add 0.05 and shoulder presses take 0.05 away. Y and A change
        /// scale by 0.001.
        /// </summary>
        public void PositionRotate(ref PosRoScale PRS)
        {

            PRS.Position.X += GameHelper.GS.ThumbSticks.Left.X / 10;
            if (GameHelper.GS.Triggers.Left > 0)
                PRS.Position.Y += 0.05f;
            if (GameHelper.CheckInput(Buttons.LeftShoulder))
                PRS.Position.Y -= 0.05f;
            PRS.Position.Z += GameHelper.GS.ThumbSticks.Left.Y / 10;
            PRS.Rotation.X += GameHelper.GS.ThumbSticks.Right.X / 10;
            if (GameHelper.GS.Triggers.Right > 0)
                PRS.Rotation.Y += 0.05f;
            if (GameHelper.CheckInput(Buttons.RightShoulder))
                PRS.Rotation.Y -= 0.05f;
            PRS.Rotation.Z += GameHelper.GS.ThumbSticks.Right.Y / 10;

            if (GameHelper.GS.IsButtonDown(Buttons.Y))
                PRS.Scale += 0.001f;
            if (GameHelper.GS.IsButtonDown(Buttons.A))
                PRS.Scale -= 0.001f;
        }

        /// <summary>
        /// Computes world_i = anim_i × bindPose_i × world of parent. The root bone uses
        /// renderer.World in place of a parent.
        /// </summary>
        private static void BowBonesToWorldSpace(AvatarRenderer renderer, List<Matrix> TransformsToUpdate, List<Matrix> boneToUpdate)
        {
            IList<Matrix> bindPose = renderer.BindPose;
            IList<Matrix> animationTransforms = TransformsToUpdate;
            IList<int> parentBones = renderer.ParentBones;
            for (int i = 0; i < AvatarRenderer.BoneCount; ++i)
            {
                // The parent's entry must already be filled this pass, so parents must come before
                // children in the bone order.
                Matrix parent = parentBones[i] != -1 ? boneToUpdate[parentBones[i]] : renderer.World;
                boneToUpdate[i] = Matrix.Multiply(Matrix.Multiply(animationTransforms[i],
                                                                  bindPose[i]), parent);
            }
        }

        /// <summary>
        /// Returns avatarBone plus every bone below it, using the same parent-before-child order.
        /// </summary>
        private List<int> FindInfluencedBones(AvatarBone avatarBone, ReadOnlyCollection<int> parentBones)
        {
            List<int> influencedBones = new List<int>();
            influencedBones.Add((int)avatarBone);
            // A single forward pass is enough: if bone 5 is the start and bone 6's parent is 5,
            // bone 6 joins the list. If bone 7's parent is then 6, it joins too. A bone whose
            // parent is 2 is skipped.
            for (int index = influencedBones[0] + 1; index < parentBones.Count; ++index)
            {
                if (influencedBones.Contains(parentBones[index]))
                    influencedBones.Add(index);
            }
            return influencedBones;
        }
    }
}
