/*
 * Computes the view matrix, eye position and culling frustums for several camera modes: a smoothed
 * chase camera behind the player's aim, a game-over shot, a tour between three fixed menu
 * viewpoints, arrow-following and overhead arrow shots, and a free orbit steered by MoveCamera.
 * Initilize must run first, because it builds the projections, creates the frustums that every
 * update writes into, and fills the menu views. Each mode's update is called once per frame and
 * eases shared fields such as AvatarPos, cameraDistance, CameraDirection and ArrowTarget by a
 * fixed fraction, so switching modes blends from wherever the previous mode left them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AvatarHotDog;
using ExcapeFromJerseyShore;
namespace Avatar_Jetpack {
    public class AvatarCamera
    {

        /// <summary>
        /// Limits on cameraArc in radians, applied only by the clamp in MoveCamera; the default arc
        /// of -1.767 lies between them.
        /// </summary>
        private float MaxCamArc = -1;
        private float MinCamArc = -2.9f;

        /// <summary>
        /// Orbit state read by Update(PosRoScale). The chase and arrow modes also ease
        /// cameraDistance, so its value carries over when modes switch.
        /// </summary>
        public float cameraArc = CameraDefaultArc;
        public float cameraRotation = CameraDefaultRotation;
        public float cameraDistance = CameraDefaultDistance;
        public const float CameraDefaultArc = -1.767f;
        const float CameraDefaultRotation = 3.133f;
        const float CameraDefaultDistance = 50.79f;
        private float DesiredCameraDistance = CameraDefaultDistance;
        private Random rand = new Random();
        private float DesiredRotation = 0.0f;

        /// <summary>
        /// Initilize builds all three with the same 45-degree field of view and aspect ratio. Only
        /// the far planes differ (2000, 4000 and 350), so TreeFrustum culls much closer than
        /// Frustum.
        /// </summary>
        public Matrix Projection;
        public Matrix SkyProjection;
        public Matrix TreeProjection;
        public Matrix View;
        public Matrix World;
        /// <summary>
        /// Eye point written by every update path. The chase modes store the point before the 1.2
        /// lift and the terrain clamp that are applied to the actual eye.
        /// </summary>
        public Vector3 Position = new Vector3(100, 100, 100);
        public Vector3 AvatarPos = new Vector3(200, 46.84f, 200);

        public BoundingFrustum Frustum;
        public BoundingFrustum TreeFrustum;

        private List<MenuCameraView> MenuCameraViews = new List<MenuCameraView>();
        public int MenuIndex = 0;

        /// <summary>
        /// Smoothed look-at point. The menu index methods measure its distance to the current
        /// view's target to decide whether a switch is allowed.
        /// </summary>
        Vector3 ArrowTarget = Vector3.Zero;
        Vector3 DesiredArrowTarget = Vector3.Zero;

        private float lastCameraArc;
        private bool Moving;
        private bool UnderGroundLast;

        /// <summary>
        /// The 512-unit cube with one corner at the origin; UpdateArrow and UpdateOverhead retire
        /// arrows outside it.
        /// </summary>
        BoundingBox WorldBounds = new BoundingBox(Vector3.Zero, new Vector3(512f));

        /// <summary>
        /// Must run before any update method, since each one writes into Frustum and TreeFrustum
        /// and the menu methods index MenuCameraViews. A second call appends three more menu views.
        /// </summary>
        public void Initilize(GraphicsDevice Device)
        {
            Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4,
             Device.Viewport.AspectRatio, 0.3f, 2000);

            SkyProjection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4,
             Device.Viewport.AspectRatio, 0.3f, 4000);

            TreeProjection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4,
             Device.Viewport.AspectRatio, 0.3f, 350);

            World = Matrix.Identity;
            TreeFrustum = new BoundingFrustum(Matrix.Identity);
            Frustum = new BoundingFrustum(Matrix.Identity);

            LoadCameraViews();
        }

        private Vector3 LastPos;

        float lastCameraRotation;

        float CameraHeightOffset = 0.0f;

        Vector3 CameraDirection=Vector3.Zero;
        Vector3 CameraPosition = Vector3.Zero;
        Vector3 ArrowDirection = Vector3.Zero;
        Vector3 AdjustedPos;
        Vector3 AdjustedTarget;

   
        public void UpdatePlayer(BoPlayer player)
        {
            // Each call closes 10 percent of the gap to the player, so the focus trails quick
            // moves by a few frames.
            AvatarPos = Vector3.Lerp(AvatarPos, player.Position, 0.1f);
           
            // Eases toward 10. From the default 50.79, the first call gives 50.79 + (10 - 50.79) *
            // 0.1 = 46.711.
            cameraDistance = MathHelper.Lerp(cameraDistance, 10, 0.1f);
            Vector3 FA = player.ArrowDirection;
            FA.Normalize();
            // The camera sits opposite the aim direction. A lerp between two unit vectors is
            // shorter mid-turn, and ToCA scales with its length, so the camera briefly moves
            // closer while turning.
            CameraDirection = Vector3.Lerp(CameraDirection, -FA, 0.1f);

            Vector3 ToCA = CameraDirection * cameraDistance;

            ToCA += World.Translation + AvatarPos;
            // The FlatRight shift places the eye beside the player rather than directly behind.
            ToCA += player.FlatRight;
     
            float CameraHeightOffset = 1.2f;
            Position = ToCA;

            //the advanced camera tracks where the arrow is pointing but will tend to stay glued to ones
            //own head view because its annoying otherwise
            DesiredArrowTarget = AvatarPos + player.FlatRight + new Vector3(0, CameraHeightOffset, 0);
            ArrowTarget = Vector3.Lerp(ArrowTarget, DesiredArrowTarget, 0.1f);

            // Lifts the eye 1.2 units, then keeps it at least 0.25 above the terrain height
            // sampled at that point so it cannot sink into the ground.
            CameraPosition = ToCA + new Vector3(0, 1.2f, 0);
            CameraPosition.Y = MathHelper.Max(RocketMap.GameTerrain.GetAccurateHeight(ref CameraPosition) + 0.25f, CameraPosition.Y);

            View = Matrix.CreateLookAt(CameraPosition, ArrowTarget, Vector3.Up);
          
            //only recreat our frustum if the camera updated
            Frustum.Matrix = View * Projection;
            TreeFrustum.Matrix = View * TreeProjection;
        }

        public void UpdateGameOver(BoPlayer player)
        {
            AvatarPos = Vector3.Lerp(AvatarPos, player.Position, 0.1f);

            // Easing toward -10 flips the offset. With CameraDirection near minus the aim, the eye
            // ends up about 10 units ahead along the aim, looking back at the player.
            cameraDistance = MathHelper.Lerp(cameraDistance, -10, 0.1f);
            Vector3 FA = player.ArrowDirection;
            FA.Normalize();
            CameraDirection = Vector3.Lerp(CameraDirection, -FA, 0.1f);

            Vector3 ToCA = CameraDirection * cameraDistance;

            ToCA += World.Translation + AvatarPos;
            ToCA += player.FlatRight * 10;

            float CameraHeightOffset = 1.2f;
            Position = ToCA;

            // Unlike UpdatePlayer, the target gets no height lift and the eye gets no terrain
            // clamp.
            DesiredArrowTarget = AvatarPos;
            ArrowTarget = Vector3.Lerp(ArrowTarget, DesiredArrowTarget, 0.1f);

            View = Matrix.CreateLookAt(ToCA + new Vector3(0, 1.2f, 0), ArrowTarget, Vector3.Up);
            //only recreat our frustum if the camera updated
            Frustum.Matrix = View * Projection;
            TreeFrustum.Matrix = View * TreeProjection;
        }

        //load the positions of the 3 views of the trees for the main menu
        public void LoadCameraViews()
        {
            MenuCameraViews.Add(new MenuCameraView(new Vector3(276, 132, 493), new Vector3(350, 50, 150)));
            MenuCameraViews.Add(new MenuCameraView(new Vector3(354, 66, 205), new Vector3(512, 150, 512)));
            MenuCameraViews.Add(new MenuCameraView(new Vector3(268, 104, 275), new Vector3(0, 50, 512)));
        }

        //help to break apart inplementation for the main menu
        public void UpdateNextMenuIndex()
        {
            // Auto-advance. The view switches once the smoothed target is within 20 units of the
            // current view's target for view 0, or within 100 for the others; after the last view
            // it wraps to 0.
            if (Vector3.Distance(MenuCameraViews[MenuIndex].Target, ArrowTarget) < (MenuIndex==0 ? 20f :100f))
            {
                if (MenuIndex < MenuCameraViews.Count - 1)
                {
                    MenuIndex += 1;
                }
                else
                {
                    MenuIndex = 0;
                }
            }
        }
        public void NextMenuIndex()
        {
            // A manual switch is ignored until the target has drifted within 150 units of the
            // current view's target, so repeated presses cannot skip views while the camera is
            // still moving.
            if (Vector3.Distance(MenuCameraViews[MenuIndex].Target, ArrowTarget) < 150f)
            {
                if (MenuIndex < MenuCameraViews.Count - 1)
                {
                    MenuIndex += 1;
                }
                else
                {
                    MenuIndex = 0;
                }
            }
        }
        public void PrevMenuIndex()
        {
            if (Vector3.Distance(MenuCameraViews[MenuIndex].Target, ArrowTarget) < 150f)
            {
                if (MenuIndex > 0)
                {
                    MenuIndex -= 1;
                }
                else
                {
                    // Wraps backward: with three views, going back from 0 selects 2.
                    MenuIndex = MenuCameraViews.Count - 1;
                }
            }
        }
        //use the trees images to animate the main menu camera position and direction
        public void UpdateMenu()
        {
            // These fixed values become the starting point for the easing the next time a chase
            // mode runs.
            cameraDistance = 10;
            CameraDirection = new Vector3(-.55f, 0, -.832f);

            //use a lerp for positino and target so it gives this special animated effect
            Position = Vector3.Lerp(Position, MenuCameraViews[MenuIndex].Position, 0.005f);
            ArrowTarget = Vector3.Lerp(ArrowTarget, MenuCameraViews[MenuIndex].Target, 0.005f);
            
            View = Matrix.CreateLookAt(Position, ArrowTarget, Vector3.Up);

            //only recreat our frustum if the camera updated
            Frustum.Matrix = View * Projection;
            TreeFrustum.Matrix = View * TreeProjection;
        }

        /// <summary>
        /// this is primarily useful in getting the correct camera look angle
        /// for showing the arrow bowman in range to hit another arrow. May be useful
        /// for other things.
        /// </summary>
        /// <param name="player"></param>
        /// <param name="arrow"></param>
        public void UpdateWatchArrow(BoPlayer player,Arrow arrow)
        {
            AvatarPos = Vector3.Lerp(AvatarPos, player.Position, 0.1f);

            cameraDistance = MathHelper.Lerp(cameraDistance, 10, 0.1f);
            Vector3 FA = player.ArrowDirection;
            FA.Normalize();
            CameraDirection = Vector3.Lerp(CameraDirection, -FA, 0.1f);

            Vector3 ToCA = CameraDirection * cameraDistance;

            ToCA += World.Translation + AvatarPos;
            ToCA += player.FlatRight;
            
            Position = ToCA;

            // Placement matches UpdatePlayer, but the look-at point eases toward the arrow instead
            // of the player's head.
            DesiredArrowTarget = arrow.Position;
            ArrowTarget = Vector3.Lerp(ArrowTarget, DesiredArrowTarget, 0.1f);

            CameraPosition = ToCA + new Vector3(0, 1.2f, 0);
            CameraPosition.Y = MathHelper.Max(RocketMap.GameTerrain.GetAccurateHeight(ref CameraPosition) + 0.25f, CameraPosition.Y);

            View = Matrix.CreateLookAt(CameraPosition, ArrowTarget, Vector3.Up);

            //only recreat our frustum if the camera updated
            Frustum.Matrix = View * Projection;
            TreeFrustum.Matrix = View * TreeProjection;
        }

      
        /// <summary>
        /// This method is used over lookat for general runtime camera updating
        /// primarily done to watch the arrows
        /// </summary>
        /// <param name="arrow"></param>
        public void UpdateArrow(Arrow arrow)
        {
            // An arrow outside the world cube leaves the camera unchanged for this call and is
            // marked for removal instead.
            if (WorldBounds.Contains(arrow.Position) == ContainmentType.Contains)
            {
                AvatarPos = Vector3.Lerp(AvatarPos, arrow.Position, 0.1f);

                cameraDistance = MathHelper.Lerp(cameraDistance, arrow.ViewDistance, 0.1f);
                Vector3 FA = arrow.Direction;
                FA.Normalize();
                // A lerp amount of 1 returns FA, so ArrowDirection snaps to the arrow's heading
                // and only CameraDirection is smoothed.
                ArrowDirection = Vector3.Lerp(ArrowDirection, FA, 1f);
                CameraDirection = Vector3.Lerp(CameraDirection, -ArrowDirection, 0.1f);

                Vector3 ToCA = CameraDirection * cameraDistance;

                ToCA += World.Translation + AvatarPos;
                
                Position = ToCA;

                DesiredArrowTarget = AvatarPos;
                ArrowTarget = Vector3.Lerp(ArrowTarget, DesiredArrowTarget, 1f);

                View = Matrix.CreateLookAt(ToCA + new Vector3(0, 1.2f, 0), ArrowTarget, Vector3.Up);
                // This assignment replaces the view built on the line above, so the eye is ToCA
                // without the 1.2 lift, aimed at AvatarPos.
                View = Matrix.CreateLookAt(ToCA, AvatarPos, Vector3.Up);


                //only recreat our frustum if the camera updated
                Frustum.Matrix = View * Projection;
                TreeFrustum.Matrix = View * TreeProjection;
            }
            else
            {
                //if out of bounds make it not exists and not in range anymore
                arrow.InMotion = false;
                arrow.InRange = false;
                arrow.OkToRemove = true;
            }
        }
        public void UpdateOverhead(Arrow arrow)
        {
            if (WorldBounds.Contains(arrow.Position) == ContainmentType.Contains)
            {
                // AvatarPos is not updated here, so the overhead eye stays centred on wherever the
                // previous mode left the focus.
                cameraDistance = MathHelper.Lerp(cameraDistance, arrow.ViewDistance, 0.1f);
                // The small x and z parts keep the eye slightly off the vertical above the focus.
                // An arrow at the focus is then not seen along a direction exactly parallel to
                // Vector3.Up, which CreateLookAt cannot turn into a view.
                CameraDirection = Vector3.Lerp(CameraDirection, new Vector3(.001f, 1, .001f), 0.1f);

                // The factor 6 puts the eye high: an arrow ViewDistance of 10 eventually places it
                // about 60 units above the focus.
                Vector3 ToCA = CameraDirection * cameraDistance * 6;

                ToCA += World.Translation + AvatarPos;

                Position = ToCA;
                View = Matrix.CreateLookAt(ToCA, arrow.Position, Vector3.Up);

                //only recreat our frustum if the camera updated
                Frustum.Matrix = View * Projection;
                TreeFrustum.Matrix = View * TreeProjection;
            }
            else
            {
                //if out of bounds make it not exists and not in range anymore
                arrow.InMotion = false;
                arrow.InRange = false;
                arrow.OkToRemove = true;
            }
        }
              
        /// <summary>
        /// This is called to update the game camera
        /// </summary>
        /// <param name="POS"></param>
        public void Update(PosRoScale POS)
        {
            // AvatarPos is set 3 units above the given position, but the orbit below is centred on
            // World.Translation and looks at a fixed point, so it does not use AvatarPos.
            AvatarPos = POS.Position + new Vector3(0, 3, 0);
           
            // Worked example with the defaults (distance 50.79, arc -1.767, rotation 3.133):
            // rotating (0, 50.79, 50.79) about X gives about (0, 39.9, -59.7), and rotating that
            // about Y gives about (-0.5, 39.9, 59.7).
            Vector3 ToCA = new Vector3(0, cameraDistance, cameraDistance);
            ToCA = Vector3.Transform(ToCA, Matrix.CreateRotationX(cameraArc));
            ToCA = Vector3.Transform(ToCA, Matrix.CreateRotationY(cameraRotation));

            ToCA += World.Translation;

            float CameraHeightOffset = 1.2f;
            Position = ToCA;
            View = Matrix.CreateLookAt(ToCA + new Vector3(0, 1.2f, 0), new Vector3(128, 0, 128) + new Vector3(0, CameraHeightOffset, 0), Vector3.Up);
            //only recreat our frustum if the camera updated
            Frustum.Matrix = View * Projection;
            TreeFrustum.Matrix = View * TreeProjection;
        }

        /// <summary>
        /// Used to show player stats during gameplay
        /// </summary>
        /// <param name="sprite"></param>
        public void DrawStats(SpriteBatch sprite)
        {
            
        }
        float cameraMenuYOffset = 0.0f;
        float CameraTurnSpeed = 0.0f;

        public void MoveCamera()
        {

            // Gamepad and keyboard input both apply in one call. Stick Y moves the arc 0.05 per
            // unit of deflection and stick X moves the rotation 0.1, while the left trigger pushes
            // the camera out and the right trigger pulls it in.
            cameraArc -= Game1.GameHelper.GS.ThumbSticks.Right.Y * 0.05f;
            cameraRotation += Game1.GameHelper.GS.ThumbSticks.Right.X * 0.1f;
            cameraDistance += Game1.GameHelper.GS.Triggers.Left * 0.1f;
            cameraDistance -= Game1.GameHelper.GS.Triggers.Right * 0.1f;
            
            // Because of the else-if, Up wins when both arrow keys are held; likewise Left wins
            // over Right and W over S.
            if (Game1.GameHelper.KS.IsKeyDown(Keys.Up))
            {
                cameraArc -= 0.05f;
            }
            else if (Game1.GameHelper.KS.IsKeyDown(Keys.Down))
            {
                cameraArc += 0.05f;
            }
            // Only the arc is clamped here; rotation and distance have no bounds.
            cameraArc = MathHelper.Clamp(cameraArc, MinCamArc, MaxCamArc);

            if (Game1.GameHelper.KS.IsKeyDown(Keys.Left))
            {
                cameraRotation += 0.1f;
            }
            else if (Game1.GameHelper.KS.IsKeyDown(Keys.Right))
            {
                cameraRotation -= 0.1f;
            }

            if (Game1.GameHelper.KS.IsKeyDown(Keys.W))
            {
                cameraDistance += 0.5f;
            }
            else if (Game1.GameHelper.KS.IsKeyDown(Keys.S))
            {
                cameraDistance -= 0.5f;
            }
        }

        private class MenuCameraView
        {
            public Vector3 Target;
            public Vector3 Position;
            public MenuCameraView(Vector3 Position,Vector3 Target)
            {
                this.Position = Position;
                this.Target = Target;
            }
        }
    }

}
