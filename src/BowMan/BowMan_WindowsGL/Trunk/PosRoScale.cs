using Microsoft.Xna.Framework;

namespace AvatarHotDog
{
    /// <summary>
    /// Position, rotation (radians about X, Y, Z) and scale of an avatar.
    /// </summary>
    public class PosRoScale
    {
        public Vector3 Position;
        public Vector3 Rotation;
        public float Scale = 1f;

        public PosRoScale()
        {
        }

        public PosRoScale(Vector3 position, Vector3 rotation, float scale)
        {
            Position = position;
            Rotation = rotation;
            Scale = scale;
        }
    }
}
