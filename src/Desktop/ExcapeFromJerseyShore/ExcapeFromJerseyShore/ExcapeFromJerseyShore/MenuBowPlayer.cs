/*
 * Drives one AI archer avatar in the menu scene. Each update it may fire an arrow aimed at the
 * other player, poses its skeleton from a shared animation and, while standing, bends arm and
 * wrist bones toward the aim. It then derives world-space bone matrices that the bow and quiver
 * attach to. Update must run before Draw3D, which reads BonesToDraw and those matrices. Shots go
 * into the static MenuBowGame.Arrows list, and the pose copies need GlobalAvatarAnimations.Load to
 * have run.
 */
namespace ExcapeFromJerseyShore
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Media;
    using CustomAvatarAnimation;
    using Avatar_Jetpack;
    using AvatarHotDog;

    public class MenuBowPlayer
    {
        public enum AimationState { Standing, Laugh, Faint, Cry, Celebrate };
        public AvatarRenderer Renderer;
        public AvatarDescription Discription;
        //Avatar Virtial Animation Stuff
        public AimationState CurrentAnimation = AimationState.Standing;
        public List<int> TopBones = new List<int>();
        public List<int> BottomBones = new List<int>();
        /// <summary>
        /// World-space matrix per bone, filled by BowBonesToWorldSpace from BonesToDraw; the quiver
        /// reads entry 5 and the bow reads entry 49.
        /// </summary>
        List<Matrix> BonesTransformedToWorldSpace = new List<Matrix>();
        /// <summary>
        /// Local per-bone transforms handed to the renderer; Update overwrites them from an
        /// animation every frame before the firing pose is layered on.
        /// </summary>
        public List<Matrix> BonesToDraw = new List<Matrix>();
        public Matrix World;
        public PosRoScale PRS;
        public BoundingSphere Bounds;
        public bool Host;
        public bool Networked;
        BoPlayer ActivePlayer;
        Random rand = new Random();

        /// <summary>
        /// Countdown between shots read with a post-decrement: starting at 0, the first shot comes
        /// on the second update, and each reset to 80 gives 82 updates between shots.
        /// </summary>
        int firewaitcount = 0;        
        Vector3 RightArmRotation = new Vector3(0, 0, 0);
        float ArrowAngleStart = -5.93821f;
        float ArrowAngleStart2 = -3f;
        Vector3 BowForwardOffset = Vector3.Zero;
        Vector3 ElbowRotation = Vector3.Zero;

        Vector3 ArrowDirection, EnemyPosition;
        float ArrowArc, ArrowRotation;
        /// <summary>
        /// Updates left before UpdateStand switches back to Standing; because of the
        /// post-decrement, setting it to N keeps another animation for N + 2 calls.
        /// </summary>
        public int standCount = 0;
        private float WristRotateFactor = 9;
        private Vector3 QuiverOffset = new Vector3(-0.0555f, 0.1405f, -0.135f);
        private Vector3 QuiverRotation = new Vector3(11.9891f, -10.83f, -3.4422f);
        private Vector3 BowRotation = new Vector3(0, 0, -MathHelper.Pi);
        private Vector3 BowOffset = new Vector3(0.04f, -0.052f, .27f);
        private Vector3 ArrowInitialOffset = new Vector3(5.969f, -0.7229f, 0.8629f);
        private Vector3 PullStringOffset = new Vector3(0, 0, 0);
        private Vector3 ArrowPositionOffset = new Vector3(0, 2f, 0);
        private Matrix BowMatrix = Matrix.Identity;
        private bool showArrow = true;
        private float factor = 0;
        private Matrix ArrowMatrix = Matrix.Identity;
        private float NormalizedPower;

        /// <summary>
        /// One picks which shared player position this archer stands at (5 units lower, scale 6)
        /// and which position it aims at; the avatar's look is random each time.
        /// </summary>
        public MenuBowPlayer(bool One)
        {
            if (One)
            {
                PRS = new PosRoScale(_3DGameManager.Player1.Position + new Vector3(0,-5,0), Vector3.Zero, 6);
                EnemyPosition = _3DGameManager.Player2.Position;
            }
            else
            {
                PRS = new PosRoScale(_3DGameManager.Player2.Position + new Vector3(0, -5, 0), Vector3.Zero, 6);
                EnemyPosition = _3DGameManager.Player1.Position;
            }
            World = Matrix.Identity;
            Discription = AvatarDescription.CreateRandom();
            LoadAvatar();
            Bounds = new BoundingSphere(PRS.Position, 1.25f);
        } //Constructor     

        /// <summary>
        /// Creates a renderer for the current description and rebuilds every bone list to
        /// AvatarRenderer.BoneCount entries, so it can run again after Discription changes.
        /// </summary>
        public void LoadAvatar()
        {
            Renderer = new AvatarRenderer(Discription, true);

            BonesToDraw.Clear();
            TopBones.Clear();
            BottomBones.Clear();
            BonesTransformedToWorldSpace.Clear();

            for (int i = 0; i < AvatarRenderer.BoneCount; i++)
            {
                BonesTransformedToWorldSpace.Add(Matrix.Identity);
                BonesToDraw.Add(Matrix.Identity);
                TopBones.Add(i);
            }

            BottomBones = this.FindInfluencedBones(AvatarBone.HipLeft, Renderer.ParentBones);
            BottomBones.AddRange(FindInfluencedBones(AvatarBone.HipRight, Renderer.ParentBones));

            // Removing each hip-subtree index from TopBones leaves the two lists disjoint,
            // together covering every bone.
            for (int i = 0; i < BottomBones.Count; i++)
            {
                TopBones.Remove(BottomBones[i]);
            }
        }

        public void UpdateFiringStuff()
        {
            // The shot happens when the value read is already below zero, that is -1 after
            // counting down.
            if (firewaitcount-- < 0)
            {
                Vector3 PerfectVector = DeterminePerfectShot(EnemyPosition);
                int SimRange = 50;
                // Jitters each axis of the ideal direction: rand.Next(-50, 50) yields -50 to 49,
                // so each offset lies between -0.125 and 0.1225.
                ArrowDirection = new Vector3((float)rand.Next(-SimRange, SimRange) / 400 + PerfectVector.X, (float)rand.Next(-SimRange, SimRange) / 400 + PerfectVector.Y, (float)rand.Next(-SimRange, SimRange) / 400 + PerfectVector.Z);
                //The ArC
                if (ArrowDirection.Y < 0)
                    ArrowArc = -MathHelper.Pi - ArrowDirection.Y * (0.25f * MathHelper.Pi);
                else
                    ArrowArc = MathHelper.Pi - ArrowDirection.Y * (0.25f * MathHelper.Pi);
                //The Rotation
                this.ArrowRotation = (float)Math.Atan2(ArrowDirection.X, -ArrowDirection.Z) - MathHelper.PiOver2;
                // ArrowArc maps the vertical component to bow pitch. Y = 0.4 gives π − 0.1π =
                // 0.9π, and a negative Y mirrors this below −π. ArrowRotation is atan2(X, −Z) −
                // π/2, so aiming straight down −Z gives −π/2. UpdateFiringAnimation reads both
                // values.
                FireAIArrow();
            }
        }

        /// <summary>
        /// Spawns an arrow 6 units above the archer and 10 units out along the horizontal aim, with
        /// velocity ArrowDirection × 1.45, then restarts the 80-count wait.
        /// </summary>
        public void FireAIArrow()
        {
            // Only the horizontal part sets the spawn offset, so the launch point sits 10 units
            // out whatever the pitch.
            Vector3 Planer = new Vector3(ArrowDirection.X, 0, ArrowDirection.Z);
            Planer.Normalize();

            MenuBowGame.Arrows.Add(new Arrow(PRS.Position + new Vector3(0, 6, 0) + Planer * 10, ArrowDirection * 1.45f));
            firewaitcount = 80;
        }


        /// <summary>
        /// Solves for a velocity that reaches the target in a fixed T = 200 steps. Horizontally d =
        /// v·T + w·T²/2 with the wind as w, so v = (d − w·T²/2) / T. Vertically v = |g|·T/2, for
        /// which g·T²/2 equals v·T, so the height difference is not used. Dividing by 1.45 cancels
        /// FireAIArrow's multiplier. With no wind and the enemy 100 units away on X, v.X = 0.5,
        /// returned as about 0.345.
        /// </summary>
        public Vector3 DeterminePerfectShot(Vector3 EnemyPosition)
        {
            float TotalFlightTime = 200;
            Vector3 GoalVector = Vector3.Subtract(EnemyPosition, PRS.Position);
            Vector3 WindAdjust = _3DGameManager.WindVelocity / 2f * (TotalFlightTime * TotalFlightTime);
            GoalVector -= WindAdjust;
            GoalVector /= TotalFlightTime;
            GoalVector.Y = (Math.Abs(Arrow.Gravity.Y) / 2 * TotalFlightTime * TotalFlightTime) / TotalFlightTime;


            return GoalVector / 1.45f;
        }

        /// <summary>
        /// Predicts the active arrow's ground-plane displacement. The step count is vertical
        /// velocity / 0.004, truncated, and the wind formula of DeterminePerfectShot is then
        /// applied. A vertical velocity of 0.2 gives 50 steps, so the result is velocity × 50 +
        /// wind × 1250, with Y zeroed.
        /// </summary>
        public Vector3 DetermineWhereArrowWillGo()
        {
            float CurrVelocity = _3DGameManager.ActiveArrow.Velocity.Y;

            int TotalFlightTime = (int)(CurrVelocity / 0.004f);

            Vector3 WhereGo = _3DGameManager.ActiveArrow.Velocity * TotalFlightTime;
            Vector3 WindAdjust = _3DGameManager.WindVelocity / 2f * (float)(TotalFlightTime * TotalFlightTime);
            WhereGo += WindAdjust;
            WhereGo.Y = 0;

            return WhereGo;
        }

        /// <summary>
        /// Each frame: possibly fire, rebuild World from PRS, then pose the skeleton and derive
        /// world-space bones, but only once the renderer has loaded.
        /// </summary>
        public void Update()
        {
            UpdateFiringStuff();

            // XNA multiplies row vectors, so scale applies first and translation last.
            World = Matrix.CreateScale(PRS.Scale) *
                    Matrix.CreateRotationX(PRS.Rotation.X) *
                    Matrix.CreateRotationZ(PRS.Rotation.Z) *
                    Matrix.CreateRotationY(PRS.Rotation.Y - MathHelper.PiOver2) *
                    Matrix.CreateTranslation(PRS.Position);
            if (Renderer.IsLoaded)
            {
                Renderer.World = World;
                switch (CurrentAnimation)
                {
                    // The stand pose is copied fresh each frame before UpdateFiringAnimation
                    // layers rotations onto it, so those *= rotations do not build up across
                    // frames.
                    case AimationState.Standing:
                        for (int i = 0; i < AvatarRenderer.BoneCount; i++)
                            BonesToDraw[i] = GlobalAvatarAnimations.Stand.BoneTransforms[i];
                        UpdateFiringAnimation();
                        break;
                    case AimationState.Celebrate:
                        for (int i = 0; i < AvatarRenderer.BoneCount; i++)
                            BonesToDraw[i] = GlobalAvatarAnimations.Celebrate.BoneTransforms[i];
                        break;
                    case AimationState.Faint:
                        for (int i = 0; i < AvatarRenderer.BoneCount; i++)
                            BonesToDraw[i] = GlobalAvatarAnimations.Faint.BoneTransforms[i];
                        break;
                    case AimationState.Laugh:
                        for (int i = 0; i < AvatarRenderer.BoneCount; i++)
                            BonesToDraw[i] = GlobalAvatarAnimations.Laugh.BoneTransforms[i];
                        break;
                    default:
                        break;
                }
                // Runs after the switch, so a non-standing animation still shows for this frame
                // before the state falls back.
                this.UpdateStand();

                // Must follow the final BonesToDraw of the frame; the draw methods read the result
                // to place the bow and quiver.
                BowBonesToWorldSpace(Renderer, this.BonesToDraw, BonesTransformedToWorldSpace);
            }
        } //Update

        public void UpdateStand()
        {
            if (standCount-- < 0)
                CurrentAnimation = AimationState.Standing;
        } //UpdateStand

        /// <summary>
        /// Bends the standing pose into an aiming stance from ArrowArc and ArrowRotation, both set
        /// by the last shot. Bones 22 and 20 have their rotation replaced while keeping the
        /// animated translation. Bones 19, 28, 25 and 36 have an extra rotation composed onto the
        /// animated one.
        /// </summary>
        public void UpdateFiringAnimation()
        {
            NormalizedPower = 1.1125f;
            float BodyOffsetFactor = 0;
            BodyOffsetFactor = -0.315f;


            // World was already built this frame, so the new yaw takes effect on the next Update.
            PRS.Rotation.Y = this.ArrowRotation;
            // BowRotation is passed to CreateFromYawPitchRoll, so X holds yaw and Y holds pitch.
            BowRotation.X = this.ArrowRotation;
            BowRotation.Y = ArrowArc;
            ArrowPositionOffset.Z = -5.5f;


            // BodyOffsetFactor is −0.315 here, giving 0.315, and is then reused as −0.7 for the
            // string pull offset below.
            BowForwardOffset.X = -BodyOffsetFactor;
            BodyOffsetFactor = -0.7f;

            BonesToDraw[19] *= Matrix.CreateRotationY(0 - MathHelper.PiOver2);
            RightArmRotation.X = 0;
            RightArmRotation.Z = ArrowArc - MathHelper.Pi;
            RightArmRotation.Y = 0;

            // Rebuilding from rotations plus the old translation drops this bone's animated
            // rotation but keeps where it sits.
            BonesToDraw[22] = Matrix.CreateRotationX(RightArmRotation.X) * Matrix.CreateRotationY(RightArmRotation.Y) * Matrix.CreateRotationZ(RightArmRotation.Z) * Matrix.CreateTranslation(this.BonesToDraw[22].Translation);

            ElbowRotation = new Vector3(0, 0.785398f, 0);

            BonesToDraw[28] *= Matrix.CreateRotationX(ElbowRotation.X) * Matrix.CreateRotationY(ElbowRotation.Y) * Matrix.CreateRotationZ(ElbowRotation.Z);

            BonesToDraw[20] = Matrix.CreateRotationX(0) * Matrix.CreateRotationY(0) * Matrix.CreateRotationZ(ArrowArc - MathHelper.Pi) * Matrix.CreateTranslation(this.BonesToDraw[20].Translation);

            // The wrist pitch moves opposite to the aim arc, plus the fixed WristRotateFactor,
            // with a fixed yaw of −π/4.
            BonesToDraw[25] *= Matrix.CreateRotationX(-ArrowArc + WristRotateFactor) * Matrix.CreateRotationY(-MathHelper.PiOver2 / 2f) * Matrix.CreateRotationZ(0);

            BonesToDraw[36] *= Matrix.CreateRotationX(-MathHelper.PiOver2) * Matrix.CreateRotationY(0) * Matrix.CreateRotationZ(0);

            PullStringOffset.X = BodyOffsetFactor;
            PullStringOffset.Z = BodyOffsetFactor;
        } //UpdateFiringAnimation

        void DrawArcheryStuff(AvatarCamera Camera, float BaseRotation)
        {
            DrawBow(Camera, BaseRotation);
            DrawQuiver(Camera, BaseRotation);
        } //DrawArcheryStuff            

        private void DrawQuiver(AvatarCamera Camera, float BaseRotation)
        {
            // Row-vector order: BaseRotation and the model rotations, then a 0.01 scale, then
            // QuiverOffset, all in the space of bone 5, whose world matrix is applied per effect
            // so the quiver follows that bone.
            Matrix world = Matrix.CreateRotationZ(BaseRotation) *
            Matrix.CreateRotationX(QuiverRotation.X) *
            Matrix.CreateRotationY(QuiverRotation.Y) *
            Matrix.CreateRotationZ(QuiverRotation.Z) *
            Matrix.CreateScale(0.01f) *
            Matrix.CreateTranslation(QuiverOffset);

            foreach (ModelMesh mesh in GlobalResourceLibrary.Quiver.Meshes)
            {
                foreach (BasicEffect Effect in mesh.Effects)
                {
                    Effect.EnableDefaultLighting();
                    Effect.World = world * BonesTransformedToWorldSpace[5];
                    Effect.View = Camera.View;
                    Effect.Projection = Camera.Projection;
                }

                mesh.Draw();
            }
        } //DrawQuiver  

        private void DrawBow(AvatarCamera Camera, float BaseRotation)
        {
            // Scales and offsets the bow, orients it by the aim yaw and pitch, then moves it to
            // bone 49's world position. Only that bone's translation is used, so the bow's
            // orientation comes from BowRotation alone. The result is kept in BowMatrix.
            BowMatrix = Matrix.CreateScale(0.065f) *
                     Matrix.CreateTranslation(BowOffset) *
                     Matrix.CreateFromYawPitchRoll(BowRotation.X, BowRotation.Y, BowRotation.Z) *
                     Matrix.CreateTranslation(this.BonesTransformedToWorldSpace[49].Translation);

            foreach (ModelMesh mesh in showArrow ? GlobalResourceLibrary.Bow.Meshes : GlobalResourceLibrary.BowUnloaded.Meshes)
            {
                foreach (BasicEffect Effect in mesh.Effects)
                {
                    Effect.EnableDefaultLighting();
                    Effect.World = BowMatrix;
                    Effect.View = Camera.View;
                    Effect.Projection = Camera.Projection;
                }

                mesh.Draw();
            }
        } //DrawBow

        /// <summary>
        /// Composes with BowMatrix, so the arrow only lines up with the bow if DrawBow ran earlier
        /// in the same frame.
        /// </summary>
        private void DrawArrowOnBow(AvatarCamera Camera, float BaseRotation)
        {
            ArrowMatrix = Matrix.CreateScale(0.5f) *
                          Matrix.CreateRotationY(MathHelper.Pi) *
                          Matrix.CreateTranslation(ArrowPositionOffset) *
                          BowMatrix;

            foreach (ModelMesh mesh in GlobalResourceLibrary.Arrow.Meshes)
            {
                foreach (BasicEffect Effect in mesh.Effects)
                {
                    Effect.EnableDefaultLighting();
                    Effect.World = ArrowMatrix;
                    Effect.View = Camera.View;
                    Effect.Projection = Camera.Projection;
                }

                mesh.Draw();
            }
        } //DrawArrowOnBow  

        /// <summary>
        /// Draws the avatar with this frame's BonesToDraw and a default expression, then the bow
        /// and quiver from matrices Update computed.
        /// </summary>
        public void Draw3D(AvatarCamera camera)
        {
            Renderer.View = camera.View;
            Renderer.Projection = camera.Projection;

            if (Renderer != null)
            {
                Renderer.Draw(this.BonesToDraw, new AvatarExpression());
                DrawArcheryStuff(camera, MathHelper.Pi);
            }
        }

        //THe Helper
        private static void BowBonesToWorldSpace(AvatarRenderer renderer, List<Matrix> TransformsToUpdate, List<Matrix> boneToUpdate)
        {
            IList<Matrix> BindPose = renderer.BindPose;
            IList<Matrix> transforms = TransformsToUpdate;
            IList<int> ParentBones = renderer.ParentBones;

            // Each bone's world matrix is its local transform, then its bind pose, then the
            // parent's world matrix computed earlier in this loop. A root bone (parent −1) uses
            // the renderer's World instead. This only works when every parent index comes before
            // its children.
            for (int b = 0; b < AvatarRenderer.BoneCount; b++)
            {
                Matrix Parent = ParentBones[b] != -1 ? boneToUpdate[ParentBones[b]] : renderer.World;  
                
                boneToUpdate[b] = Matrix.Multiply(Matrix.Multiply(transforms[b], BindPose[b]), Parent);
            }
        } //BowBonesToWorldSpace

        /// <summary>
        /// Collects a bone and its descendants in one forward pass: an index joins when its parent
        /// is already collected. This finds every descendant only when each parent's index is lower
        /// than its children's.
        /// </summary>
        private List<int> FindInfluencedBones(AvatarBone avatarBone, ReadOnlyCollection<int> ParentBones)
        {
            List<int> InfluencedBones = new List<int>();
            InfluencedBones.Add((int)avatarBone);
            int i = InfluencedBones[0] + 1;

            while (i < ParentBones.Count)
            {
                if (InfluencedBones.Contains(ParentBones[i]))
                {
                    InfluencedBones.Add(i);
                }
                i++;
            }

            return InfluencedBones;
        } //FindInfluencedBones    

    } //MenuBowPlayer
} //ExcapeFromJerseyShore
