/*
 * Runs a set of volumetric clouds over a 512-unit square map. The constructor builds 8 clouds of
 * 30 sprites and fixes the index list once. Update moves the clouds by the wind and wraps them
 * across the map edges. Each Draw rebuilds one camera-facing quad per sprite into a shared vertex
 * array and draws them all at once with alpha blending. The cloud array and its Random are static,
 * so ResetCloudPositions works on the array the latest instance built.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ExcapeFromJerseyShore;
using VolumetricCloudsSample.VolumetricClouds;

namespace Avatar_Jetpack
{
    /// <summary>
    /// A few volumetric clouds over the 512x512 map; they drift with the wind and wrap around the map.
    /// </summary>
    public class CloudSystemManager
    {
        const int CloudCount = 8;
        const int SpritesPerCloud = 30;
        const float MapSize = 512;
        const float CloudSpeed = 1000;      // the wind velocity is tiny (it pushes arrows each frame), clouds move by it this much a second

        /// <summary>
        /// Corners run top-left, top-right, bottom-right, bottom-left, and QuadIndices splits the
        /// quad into triangles 0-1-2 and 0-2-3.
        /// </summary>
        static readonly Vector2[] Corners = { new Vector2(-1, 1), new Vector2(1, 1), new Vector2(1, -1), new Vector2(-1, -1) };
        static readonly short[] QuadIndices = { 0, 1, 2, 0, 2, 3 };
        /// <summary>
        /// It starts empty, so ResetCloudPositions does nothing before a manager has been
        /// constructed.
        /// </summary>
        static BaseCloud[] Clouds = new BaseCloud[0];
        static Random rand = new Random();

        BasicEffect effect;
        ParticleVertex[] vertices;
        short[] indices;

        public CloudSystemManager(ContentManager Content, int mapType)
        {
            effect = new BasicEffect(Game1.graphics.GraphicsDevice);
            effect.TextureEnabled = true;
            effect.VertexColorEnabled = true;
            effect.Texture = Content.Load<Texture2D>("Clouds/CloudSprites");   //4x4 cells of cloud puffs

            Clouds = new BaseCloud[CloudCount];
            for (int i = 0; i < CloudCount; i++)
            {
                // Each cloud gets 30 sprites and a box 80 wide, 16 high and 50 deep, centred on
                // its origin.
                Clouds[i] = new BaseCloud(SpritesPerCloud, new BoundingBox(new Vector3(-40, -8, -25), new Vector3(40, 8, 25)));
                Clouds[i].LoadContent();
            }

            // There are 8 × 30 = 240 quads, which gives 960 vertices and 1440 indices; the largest
            // index, 959, fits in a short.
            vertices = new ParticleVertex[CloudCount * SpritesPerCloud * 4];
            indices = new short[CloudCount * SpritesPerCloud * 6];
            for (int i = 0; i < indices.Length; i++)
                indices[i] = (short)(i / 6 * 4 + QuadIndices[i % 6]);

            ResetCloudPositions();
        }

        /// <summary>
        /// Scatters the clouds afresh over the map.
        /// </summary>
        public static void ResetCloudPositions()
        {
            foreach (BaseCloud cloud in Clouds)
                cloud.myPosition = new Vector3((float)rand.NextDouble() * MapSize, 110 + (float)rand.NextDouble() * 40, (float)rand.NextDouble() * MapSize);
        }

        public void Update(GameTime gameTime)
        {
            // Drift is scaled by the frame's seconds, so the speed does not depend on the frame
            // rate.
            Vector3 drift = _3DGameManager.WindVelocity * CloudSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            foreach (BaseCloud cloud in Clouds)
            {
                cloud.myPosition += drift;
                cloud.myPosition.X = Wrap(cloud.myPosition.X);
                cloud.myPosition.Z = Wrap(cloud.myPosition.Z);
            }
        }

        /// <summary>
        /// A single add or subtract of 512 is enough for a step smaller than the map: -3 becomes
        /// 509 and 515 becomes 3.
        /// </summary>
        static float Wrap(float value)
        {
            if (value < 0)
                return value + MapSize;
            if (value >= MapSize)
                return value - MapSize;
            return value;
        }

        /// <summary>
        /// Draws every cloud sprite as a quad facing the camera.
        /// </summary>
        public void Draw(GameTime gameTime, AvatarCamera Cam)
        {
            // In the view matrix, the first column holds the camera's world-space right vector and
            // the second column its up vector.
            Vector3 right = new Vector3(Cam.View.M11, Cam.View.M21, Cam.View.M31);
            Vector3 up = new Vector3(Cam.View.M12, Cam.View.M22, Cam.View.M32);

            int v = 0;
            foreach (BaseCloud cloud in Clouds)
            {
                foreach (ParticleVertex sprite in cloud.m_sprites)
                {
                    // Data.X holds the atlas cell divided by 100; rounding keeps float error from
                    // picking the wrong cell. Cell 6 gives corner (2, 1)/4 = (0.5, 0.25).
                    int cell = (int)Math.Round(sprite.Data.X * 100);
                    Vector2 cellCorner = new Vector2(cell % 4, cell / 4) / 4f;
                    for (int i = 0; i < 4; i++)
                    {
                        // Data.Y and Data.Z are the sprite's width and height; halving them gives
                        // the offsets from the centre out to each corner.
                        vertices[v].Position = cloud.myPosition + sprite.Position + (right * Corners[i].X * sprite.Data.Y + up * Corners[i].Y * sprite.Data.Z) / 2;
                        vertices[v].Color = sprite.Color;
                        // (x+1)/8 and (1-y)/8 map the corners to 0..0.25 within the cell. Corner 0
                        // (-1, 1) gets the cell's top-left and corner 2 (1, -1) its bottom-right.
                        // W passes through unchanged.
                        vertices[v].Data = new Vector4(cellCorner + new Vector2(Corners[i].X + 1, 1 - Corners[i].Y) / 8f, 0, sprite.Data.W);
                        v++;
                    }
                }
            }

            effect.View = Cam.View;
            effect.Projection = Cam.Projection;

            GraphicsDevice device = Game1.graphics.GraphicsDevice;
            device.RenderState.AlphaBlendEnable = true;
            device.RenderState.SourceBlend = Blend.SourceAlpha;
            device.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
            // Depth writes are off so the translucent puffs don't hide one another.
            device.RenderState.DepthBufferWriteEnable = false;

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // Four vertices make two triangles, so the primitive count is vertices.Length / 2.
                device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices, 0, vertices.Length, indices, 0, vertices.Length / 2);
            }

            // The blend and depth-write states are restored for whatever draws next.
            device.RenderState.AlphaBlendEnable = false;
            device.RenderState.DepthBufferWriteEnable = true;
        }
    }
}
