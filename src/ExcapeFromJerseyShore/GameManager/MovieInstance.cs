using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Avatar_Jetpack
{
    /// <summary>
    /// A sprite sheet animation (square frames in one row) played once at a world position.
    /// </summary>
    public class MovieInstance
    {
        public Texture2D Sprite;
        public Vector3 Offset;
        public Rectangle sourceRect;
        public Rectangle destinationRect;
        public bool done;

        private float time;

        public void Update(GameTime gameTime, Vector3 screenPosition)
        {
            int size = Sprite.Height;
            time += (float)gameTime.ElapsedGameTime.TotalSeconds;
            int frame = (int)(time * 30);                   //30 frames a second

            done = frame >= Sprite.Width / size;
            sourceRect = new Rectangle(frame * size, 0, size, size);
            destinationRect = new Rectangle((int)screenPosition.X - size / 2, (int)screenPosition.Y - size / 2, size, size);
        }
    }
}
