using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Avatar_Jetpack;

namespace ExcapeFromJerseyShore
{
    /// <summary>
    /// An arrow of the 3D match; units are per update (see BoPlayer.DeterminePerfectShot).
    /// </summary>
    public class Arrow
    {
        public static Vector3 Gravity = new Vector3(0, -0.004f, 0);

        public Vector3 Position;
        public Vector3 Velocity;
        public Vector3 Direction;
        public Matrix World;

        public bool InMotion = true;
        public bool InRange;
        public bool EagleEye;
        public bool OkToRemove;
        public bool HitBuilding;

        public float slowMoSpeed = 1f;            //eagle eye slows the flight down
        public float ViewDistance = 5f;           //how far the camera follows behind

        private int RestCount = 60;               //updates it stays put after it stops

        public Arrow(Vector3 position, Vector3 velocity)
        {
            Position = position;
            Velocity = velocity;
            UpdateWorld();
        }

        public void Update(Vector3 wind, float timeFactor)
        {
            if (InMotion)
            {
                Velocity += (Gravity + wind) * timeFactor;
                Position += Velocity * timeFactor;
                UpdateWorld();
            }
            else if (RestCount-- < 0)
            {
                OkToRemove = true;
            }
        }

        /// <summary>
        /// Turns the flight sideways (about the up axis).
        /// </summary>
        public void AdjustArrowInFlight(float amount)
        {
            Velocity = Vector3.Transform(Velocity, Matrix.CreateRotationY(amount));
        }

        private void UpdateWorld()
        {
            Direction = Vector3.Normalize(Velocity);

            //same size and facing as the arrow on the bow (AvatarPlayer.DrawArrowOnBow)
            World = Matrix.CreateScale(0.0325f) * Matrix.CreateRotationY(MathHelper.Pi) *
                    Matrix.CreateWorld(Position, Direction, Vector3.Up);
        }

        public void Draw(AvatarCamera Camera)
        {
            foreach (ModelMesh mesh in GlobalResourceLibrary.Arrow.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = World;
                    effect.View = Camera.View;
                    effect.Projection = Camera.Projection;
                }
                mesh.Draw();
            }
        }
    }
}
