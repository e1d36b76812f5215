using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Threading;
using Microsoft.Xna.Framework.Content;


namespace VolumetricCloudsSample.VolumetricClouds
{
    public class BaseCloud : VolumusObject
    {
        /// <summary>
        /// Shared by every cloud and never decreased, so the first cloud built gets myID 1.
        /// </summary>
        protected static int instance = 0;

        public ParticleVertex[] m_sprites;

        /// <summary>
        /// Allows us to set the color of the particles.. Assigned to each particle when we create the cloud
        /// </summary>
        public Color particleColor;

        /// <summary>
        /// How many sprites we are actually gonna draw in the cloud.
        /// </summary>
        public int partCount;

        /// <summary>
        /// Our Random number generator object
        /// </summary>
        Random rnd;

        /// <summary>
        /// Not Used
        /// </summary>
        protected int myID = 0;

        public float particleScale = 0;

        protected float disipation = 1;

        public bool DrawBoundingBox = false;

        public Color CloudColor = Color.White;

        #region Ctor

        /// <summary>
        /// Intilizes our Base Cloud class
        /// </summary>
        /// <param name="particleCount">Number of particles we want to generate. This also determinds your performance. 8000 particles is a good ammount</param>
        /// <param name="volume">Your bounding box that determinds the volume of your cloud. This is how big and small it will be</param>
        public BaseCloud(int particleCount, BoundingBox volume) : base(volume)
        {
            instance++;
            myID = instance;

            #region Vars setup
            myPosition = Vector3.Zero;
            myScale = Vector3.One;
            myRotation = new Quaternion(0, 0, 0, 1);
            partCount = particleCount;
            particleColor = Color.White;
            #endregion
        }
        #endregion

        public virtual void UnloadContent()
        {
        }

        /// <summary>
        /// Load your cloud content
        /// </summary>
        public virtual void LoadContent()
        {
            // DateTime.Now advances in coarse steps. Without the pause, two clouds loaded one
            // after another could get the same seed and the same particles. Only the low 32 bits
            // of the ticks are kept.
            rnd = new Random((int)DateTime.Now.Ticks);
            Thread.Sleep(15);

            // BuildCloud needs rnd, so m_sprites stays null until LoadContent has run.
            BuildCloud();
        }
        
        /// <summary>
        /// Build our cloud from randomly placed particles.
        /// </summary>
        protected virtual void BuildCloud()
        {
            // One sprite per partCount; a count of 0 gives an empty cloud.
            m_sprites = new ParticleVertex[partCount];
            float maxHeight = volume.Max.Y;

            for (int i = 0; i < m_sprites.Length; i++)
            {
                // random X, Y and Z positions
                float xx = MathHelper.Lerp(volume.Min.X, volume.Max.X, (float)rnd.NextDouble());
                // Each coordinate is uniform over the volume's span on that axis.
                float yy = MathHelper.Lerp(volume.Min.Y, volume.Max.Y, (float)rnd.NextDouble());
                float zz = MathHelper.Lerp(volume.Min.Z, volume.Max.Z, (float)rnd.NextDouble());

                m_sprites[i].Position = new Vector3(xx, yy, zz);
                m_sprites[i].Color = CloudColor;

                // 0 means "derive from the volume". The scale is set at the first particle and
                // kept for the rest. For a box from (0,0,0) to (18,18,9) the diagonal is 27, so
                // the scale is 6. A value set beforehand is left alone.
                if (particleScale == 0) particleScale = Vector3.Distance(volume.Min, volume.Max) / 4.5f;

                int cell = (int)(16 / (volume.Max.Y) * (yy));
                m_sprites[i].Data = new Vector4((cell) / 100f, particleScale, particleScale, disipation);

                // Data.x holds a random cell 0 to 15 as 0.00 to 0.15; width and height are both
                // particleScale.
                m_sprites[i].Data = new Vector4(((float)rnd.Next(0,16)) / 100f, particleScale, particleScale, disipation);
            }
        }


        /// <summary>
        /// Our update method
        /// </summary>
        /// <param name="gameTime">A snapshot of the current time</param>
        public virtual void Update( GameTime gameTime)
        {
        }
    }
}
