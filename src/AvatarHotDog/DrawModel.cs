/*
 * DrawModel keeps a model's position, rotation and scale, turns them into a world matrix, and
 * draws each mesh with BasicEffect using a camera's view and projection. The matrix is built as
 * scale, then X, Y and Z rotation, then translation. The constructors can also set lighting or fog
 * on the model's effects. World is the matrix used for drawing, and TempWorld holds the last full
 * transform so UpdateRotation can spin on top of it. The gamepad and keyboard methods read
 * Game1.GameHelper input once per call, adjust the transform fields, and rebuild both matrices.
 */
#region Using Statements
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using ExcapeFromJerseyShore;
#endregion

namespace AvatarHotDog
{
    /// <summary>
    /// This class sets up basic stuff for a model to be drawn: position, rotation, scale,
    /// lighting and fog.
    /// </summary>
    public class DrawModel
    {
        // Model world vector this will always be the same
        public Model model;
        /// <summary>
        /// Draw assigns this matrix to every effect, so a change here takes effect on the next
        /// Draw.
        /// </summary>
        public Matrix World;
        /// <summary>
        /// UpdateWorld leaves this unchanged, so UpdateRotation spins around the transform from the
        /// last constructor, Update2dPos or input call.
        /// </summary>
        public Matrix TempWorld;
        // Props dimension 
        public Vector3 Position = new Vector3(0.0893f, 3.0f, 14.82617f);
        public Vector3 Rotation = new Vector3(0, -4.5499f, 0);
        public float Scale = .1f;
           /// <summary>
           /// Draw copies this flag into every effect each frame.
           /// </summary>
           bool Lighted = false;
           /// <summary>
           /// Builds up the spin angle in radians across UpdateRotation calls; the sum is stored
           /// without wrapping.
           /// </summary>
           float CurrentRotation = 0;
        // Constructor
        public DrawModel(Vector3 Position, Vector3 Rotation, float Scale, bool Lighted)
        {
            this.Lighted = Lighted;
            this.Position = Position;
            this.Rotation = Rotation;
            this.Scale = Scale;
            model = null;
            // XNA uses row vectors, so the factors apply left to right: with Scale .1, no rotation
            // and Position (0,3,0), the vertex (10,0,0) ends up at (1,3,0). Draw reads
            // model.Meshes, so model must be assigned before Draw is called.
            World = Matrix.CreateScale(Scale) * Matrix.CreateRotationX(Rotation.X)
            * Matrix.CreateRotationY(Rotation.Y)
            * Matrix.CreateRotationZ(Rotation.Z)
            * Matrix.CreateTranslation(Position);
            TempWorld = World;
        }

        public DrawModel(Model model, Vector3 Position, Vector3 Rotation, float Scale, bool Lighted)
        {
            this.Lighted = Lighted;
            this.Position = Position;
            this.Rotation = Rotation;
            this.Scale = Scale;
            this.model = model;
            World = Matrix.CreateScale(Scale) * Matrix.CreateRotationX(Rotation.X)
            * Matrix.CreateRotationY(Rotation.Y)
            * Matrix.CreateRotationZ(Rotation.Z)
            * Matrix.CreateTranslation(Position);
            TempWorld = World;
            
            // Sets white ambient and diffuse light and per-pixel lighting on every BasicEffect.
            // These effects belong to the Model, so the colours stay for later Draw calls, which
            // reset only LightingEnabled and the matrices.
            if (Lighted)
            {
                foreach (ModelMesh mesh in model.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.LightingEnabled = Lighted;
                        effect.AmbientLightColor = Color.White.ToVector3();
                        effect.DiffuseColor = Color.White.ToVector3();
                        effect.PreferPerPixelLighting = true;
                    }
                    mesh.Draw();
                }
            }
        }
        public DrawModel(Model model, Vector3 Position, Vector3 Rotation, float Scale, bool Lighted, bool Fogged)
        {
            this.Lighted = Lighted;
            this.Position = Position;
            this.Rotation = Rotation;
            this.Scale = Scale;
            this.model = model;
            World = Matrix.CreateScale(Scale) * Matrix.CreateRotationX(Rotation.X)
            * Matrix.CreateRotationY(Rotation.Y)
            * Matrix.CreateRotationZ(Rotation.Z)
            * Matrix.CreateTranslation(Position);
            TempWorld = World;

            // Linear white fog runs from 0 to 750 units, and lighting is switched off here. The
            // Lighted block runs after this one, so when both flags are set, lighting ends up
            // enabled.
            if (Fogged)
            {
                foreach (ModelMesh mesh in model.Meshes)
                {
                                       
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        if (Fogged)
                        {
                            effect.FogColor = Color.White.ToVector3();
                            effect.FogEnabled = true;
                            effect.FogStart = 0.0f;
                            effect.FogEnd = 750.0f;
                        }
                        effect.LightingEnabled = false;
                    }
                    mesh.Draw();
                }
            }
            // Turns lighting on with per-pixel shading. Unlike the other lighted constructor, it
            // does not set the ambient or diffuse colours.
            if (Lighted)
            {
                foreach (ModelMesh mesh in model.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.LightingEnabled = Lighted;
                        effect.PreferPerPixelLighting = true;
                    }
                    mesh.Draw();
                }
            }
        }
        public void UpdateWorld()
        {
            // Only World is rebuilt; TempWorld keeps the earlier base.
            World = Matrix.CreateScale(Scale) * Matrix.CreateRotationX(Rotation.X)
             * Matrix.CreateRotationY(Rotation.Y)
              * Matrix.CreateRotationZ(Rotation.Z)
               * Matrix.CreateTranslation(Position);
        }
        public void UpdateRotation(float RotationSpeed)
        {
            // Adds RotationSpeed to CurrentRotation and wraps the result to [-π, π] before the Z
            // spin is applied ahead of TempWorld. For example, 3.1 plus 0.1 gives 3.2, which wraps
            // to about -3.083.
            World = Matrix.CreateRotationZ(MathHelper.WrapAngle(CurrentRotation += RotationSpeed)) * TempWorld;
        }
        // Draw function draws the model
        // Also uses the camera class and uses buildin functions from the library
        public void Draw(Avatar_Jetpack.AvatarCamera Camera)
        {
                // Every mesh gets the current lighting flag, world matrix and camera matrices
                // before it is drawn.
                foreach (ModelMesh mesh in model.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.LightingEnabled = Lighted;
                        effect.World = World;
                        effect.View = Camera.View;
                        effect.Projection = Camera.Projection;
                    }
                    mesh.Draw();
                }
            
        }
        // Vector update function to update scaling,position & rotation
        public void UpdatePosition()
        {
            // Passes the fields by reference, so PositionRotate edits them in place and its matrix
            // rebuild sees the new values.
            PositionRotate(ref Position, ref Rotation, ref Scale);
        }
        public void KeyBoardUpdatePosition()
        {
            KeyBoardPositionRotate(ref Position, ref Rotation, ref Scale);
        }
        public void Update2dPos(Vector3 inPosition)
        {
            // Only X and Z shift, by adding the offset; Y stays the same. Both matrices are
            // rebuilt so later spins centre on the new spot.
            Position.X += inPosition.X;
            Position.Z += inPosition.Z;
            World = Matrix.CreateScale(Scale) * 
                    Matrix.CreateRotationX(Rotation.X) *
                    Matrix.CreateRotationY(Rotation.Y) *
                    Matrix.CreateRotationZ(Rotation.Z) *
                    Matrix.CreateTranslation(Position);
            TempWorld = World;
        }
        public void PositionRotate(ref Vector3 Pos, ref Vector3 Rot, ref float Scal)
        {
            // Stick axes run from -1 to 1, so dividing by 10 moves at most 0.1 per call. A full
            // left push gives -0.1 on X. The trigger and shoulder buttons step Y by 0.05.
            Pos.X = Pos.X + Game1.GameHelper.GS.ThumbSticks.Left.X / 10;
            if( Game1.GameHelper.GS.Triggers.Left >0)
            Pos.Y = Pos.Y + .05f;
            if( Game1.GameHelper.GS.IsButtonDown(Buttons.LeftShoulder))
            Pos.Y = Pos.Y - .05f;
            Pos.Z = Pos.Z + Game1.GameHelper.GS.ThumbSticks.Left.Y / 10;

            Rot.X = Rot.X + Game1.GameHelper.GS.ThumbSticks.Right.X / 10;
            if (Game1.GameHelper.GS.Triggers.Right > 0)
                Rot.Y = Rot.Y + .05f;
            if (Game1.GameHelper.GS.IsButtonDown(Buttons.RightShoulder))
                Rot.Y = Rot.Y - .05f;
            Rot.Z = Rot.Z + Game1.GameHelper.GS.ThumbSticks.Right.Y / 10;
            // B and A change scale by 0.001 per call, and nothing clamps it, so it can reach zero
            // or go negative.
            if (Game1.GameHelper.GS.IsButtonDown(Buttons.B))
                Scal = Scal + .001f;
            if (Game1.GameHelper.GS.IsButtonDown(Buttons.A))
                Scal = Scal - .001f;

            // These are the same fields that UpdatePosition passed by reference, so the matrix
            // reflects this call's input.
            World = Matrix.CreateScale(Scale) * Matrix.CreateRotationX(Rotation.X)
            * Matrix.CreateRotationY(Rotation.Y)
             * Matrix.CreateRotationZ(Rotation.Z)
              * Matrix.CreateTranslation(Position);
            TempWorld = World;
        }
        public void KeyBoardPositionRotate(ref Vector3 Pos, ref Vector3 Rot, ref float Scal)
        {
            // With a step of 1, arrow keys move 1 unit per call (Left raises X, Right lowers it).
            // W and S turn Y by 0.01 radians, period and comma move Y by 1, and plus and minus
            // change scale by 0.005.
            float X = 1;
            if (Game1.GameHelper.KS.IsKeyDown(Keys.Left))
                Pos.X = Pos.X + X;
            if (Game1.GameHelper.KS.IsKeyDown(Keys.Right))
                Pos.X = Pos.X - X;
            if (Game1.GameHelper.KS.IsKeyDown(Keys.Up))
                Pos.Z = Pos.Z + X;
            if (Game1.GameHelper.KS.IsKeyDown(Keys.Down))
                Pos.Z = Pos.Z - X;

            if (Game1.GameHelper.KS.IsKeyDown(Keys.W))
                Rot.Y = Rot.Y + X / 100;
            if (Game1.GameHelper.KS.IsKeyDown(Keys.S))
                Rot.Y = Rot.Y - X / 100;

            if (Game1.GameHelper.KS.IsKeyDown(Keys.OemPeriod))
                Pos.Y = Pos.Y + X;
            if (Game1.GameHelper.KS.IsKeyDown(Keys.OemComma))
                Pos.Y = Pos.Y - X;

            if (Game1.GameHelper.KS.IsKeyDown(Keys.OemPlus))
                Scal = Scal + X / 200;
            if (Game1.GameHelper.KS.IsKeyDown(Keys.OemMinus))
                Scal = Scal - X / 200;

            // Rebuilds from the fields passed by KeyBoardUpdatePosition, so this call's key
            // changes show up at once.
            World = Matrix.CreateScale(Scale) * Matrix.CreateRotationX(Rotation.X)
            * Matrix.CreateRotationY(Rotation.Y)
             * Matrix.CreateRotationZ(Rotation.Z)
              * Matrix.CreateTranslation(Position);
            TempWorld = World;
        }
    }
}
