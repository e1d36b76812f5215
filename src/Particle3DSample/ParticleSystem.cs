/*
 * Keeps particles in a ring of vertex slots. AddParticle writes four corner vertices at firstFree.
 * Update advances the clock and retires expired particles from firstActive. Draw passes the live
 * span to the effect in one or two index ranges. No particle is moved on the CPU; the effect gets
 * the current time and the settings. A subclass supplies the settings, and Initialize then
 * LoadContent must run before particles are added or drawn.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Particle3DSample
{
    /// <summary>
    /// Base of the 3D particle effects. Particles live in a fixed ring; the particle effect
    /// moves, sizes and turns each one from its birth values, drawn as a camera-facing quad.
    /// </summary>
    public abstract class ParticleSystem
    {
        /// <summary>
        /// One corner of a particle quad.
        /// </summary>
        struct QuadVertex : IVertexType
        {
            public Vector3 Position;    // where the particle was born
            public Vector3 Velocity;
            public Vector4 Data;        // corner x, corner y, random for size, random for rotation
            public float Time;          // birth time in seconds

            /// <summary>
            /// Offsets are in bytes: 12 per Vector3 and 16 for the Vector4, so Data starts at 24,
            /// Time at 40, and each vertex is 44 bytes. Velocity goes in as the normal, and Data
            /// and Time go in as two texture coordinates.
            /// </summary>
            public static readonly VertexDeclaration Declaration = new VertexDeclaration(
                new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
                new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
                new VertexElement(24, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 0),
                new VertexElement(40, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 1));

            VertexDeclaration IVertexType.VertexDeclaration { get { return Declaration; } }
        }

        /// <summary>
        /// Corners run top-left, top-right, bottom-right, bottom-left (y up); QuadIndices splits
        /// the quad into triangles 0-1-2 and 0-2-3.
        /// </summary>
        static readonly Vector2[] Corners = { new Vector2(-1, 1), new Vector2(1, 1), new Vector2(1, -1), new Vector2(-1, -1) };
        static readonly short[] QuadIndices = { 0, 1, 2, 0, 2, 3 };
        static Random random = new Random();

        ContentManager content;
        GraphicsDevice device;
        ParticleSettings settings;
        Effect effect;
        Texture2D texture;

        // The ring: one slot stays empty so a full ring differs from an empty one.
        // Only AddParticle moves firstFree and only Update/RetireAllParticles move firstActive.
        QuadVertex[] vertices;
        /// <summary>
        /// Indices cover every slot and never change, so any run of slots can be drawn by
        /// offsetting the vertex start.
        /// </summary>
        short[] indices;
        int ringSize;
        int firstActive;
        int firstFree;

        float currentTime;
        Matrix view;
        Matrix projection;

        protected ParticleSystem(ContentManager content)
        {
            this.content = content;
            // The device comes from the content manager's services, so the graphics service must
            // be registered before a system is built.
            device = ((IGraphicsDeviceService)content.ServiceProvider.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice;
        }

        /// <summary>
        /// Reads the settings and makes an empty ring; calling it again just starts afresh.
        /// </summary>
        public void Initialize()
        {
            settings = new ParticleSettings();
            InitializeSettings(settings);

            // The ring has one slot more than MaxParticles because one slot stays empty; for
            // example, MaxParticles 100 gives ringSize 101 and at most 100 live particles.
            ringSize = settings.MaxParticles + 1;
            vertices = new QuadVertex[ringSize * 4];
            indices = new short[ringSize * 6];
            // Slot s uses vertices 4s to 4s+3; for example, slot 2 gives indices 8,9,10,8,10,11.
            // Values above 32767 wrap in the short cast, so ringSize must stay at or below 8192.
            for (int i = 0; i < indices.Length; i++)
                indices[i] = (short)(i / 6 * 4 + QuadIndices[i % 6]);

            firstActive = 0;
            firstFree = 0;
        }

        protected abstract void InitializeSettings(ParticleSettings settings);

        public void LoadContent()
        {
            effect = content.Load<Effect>("ParticleEffects/particle");
            texture = content.Load<Texture2D>(settings.TextureName);
        }

        public void SetCamera(Matrix view, Matrix projection)
        {
            this.view = view;
            this.projection = projection;
        }

        /// <summary>
        /// Starts a particle; it is dropped when the ring is full.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            // The ring is full when advancing firstFree would reach firstActive. For example, with
            // ringSize 4, firstActive 1 and firstFree 0, next is 1, so three particles are live
            // and the new one is dropped.
            int next = (firstFree + 1) % ringSize;
            if (next == firstActive)
                return;

            // Adds a random speed between min and max in a random XZ direction; for example, speed
            // 2 at an angle of 90° adds (0,0,2). Vertical speed is drawn separately.
            float angle = (float)random.NextDouble() * MathHelper.TwoPi;
            float horizontal = MathHelper.Lerp(settings.MinHorizontalVelocity, settings.MaxHorizontalVelocity, (float)random.NextDouble());
            velocity.X += horizontal * (float)Math.Cos(angle);
            velocity.Z += horizontal * (float)Math.Sin(angle);
            velocity.Y += MathHelper.Lerp(settings.MinVerticalVelocity, settings.MaxVerticalVelocity, (float)random.NextDouble());

            // Both random values are stored in all four corners, so the effect sees one value per
            // particle.
            float sizeRandom = (float)random.NextDouble();
            float rotateRandom = (float)random.NextDouble();

            for (int i = 0; i < 4; i++)
            {
                QuadVertex vertex;
                vertex.Position = position;
                vertex.Velocity = velocity;
                vertex.Data = new Vector4(Corners[i], sizeRandom, rotateRandom);
                // Birth time uses this system's clock, which only Update advances, so particles
                // added before the first Update all have time 0.
                vertex.Time = currentTime;
                vertices[firstFree * 4 + i] = vertex;
            }
            firstFree = next;
        }

        /// <summary>
        /// Ages the particles and retires the ones older than Duration.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            currentTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Particles are born in ring order with non-decreasing times, so retiring stops at the
            // first young one. For example, with Duration 1.5, currentTime 10 and births at 8.4,
            // 8.6 and 9.0, only the first is retired.
            while (firstActive != firstFree && currentTime - vertices[firstActive * 4].Time > settings.Duration.TotalSeconds)
                firstActive = (firstActive + 1) % ringSize;
        }

        public void RetireAllParticles()
        {
            // Every live particle goes at once; its vertices stay but are no longer drawn.
            firstActive = firstFree;
        }

        public void Draw(GameTime gameTime)
        {
            int first = firstActive;
            int free = firstFree;
            // An empty ring sets no parameters and draws nothing.
            if (first == free)
                return;

            EffectParameterCollection parameters = effect.Parameters;
            // These names must exist in the particle effect; a missing one gives a null parameter,
            // and the SetValue call then throws.
            parameters["View"].SetValue(view);
            parameters["Projection"].SetValue(projection);
            parameters["CurrentTime"].SetValue(currentTime);
            parameters["Duration"].SetValue((float)settings.Duration.TotalSeconds);
            parameters["Gravity"].SetValue(settings.Gravity);
            parameters["EndVelocity"].SetValue(settings.EndVelocity);
            // Sizes and rotation speeds go to the effect as min/max pairs, alongside the
            // per-particle randoms in Data.
            parameters["StartSize"].SetValue(new Vector2(settings.MinStartSize, settings.MaxStartSize));
            parameters["EndSize"].SetValue(new Vector2(settings.MinEndSize, settings.MaxEndSize));
            parameters["RotateSpeed"].SetValue(new Vector2(settings.MinRotateSpeed, settings.MaxRotateSpeed));
            parameters["Texture"].SetValue(texture);

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // A span that wraps past the end is drawn in two calls. For example, with ringSize
                // 101, firstActive 95 and firstFree 3, slots 95-100 are drawn, then 0-2.
                if (first < free)
                    DrawRing(first, free);
                else
                {
                    DrawRing(first, ringSize);
                    DrawRing(0, free);
                }
            }
        }

        void DrawRing(int from, int to)
        {
            // An empty half, such as free being 0 after a wrap, is skipped. Each slot gives four
            // vertices and two triangles, starting at vertex 4 × from.
            if (to > from)
                device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices, from * 4, (to - from) * 4, indices, 0, (to - from) * 2);
        }

        /// <summary>
        /// Blending on and depth writes off for drawing particles.
        /// </summary>
        public void SetParticleRenderStates(RenderState renderState)
        {
            // Particles blend over what is already drawn and write no depth, so they do not hide
            // each other; depth testing is left unchanged.
            renderState.AlphaBlendEnable = true;
            renderState.SourceBlend = Blend.SourceAlpha;
            renderState.DestinationBlend = Blend.InverseSourceAlpha;
            renderState.DepthBufferWriteEnable = false;
        }

        public void ResetRenderStates()
        {
            // This restores only blending and depth writes; the blend factors set by
            // SetParticleRenderStates stay as they are.
            RenderState renderState = device.RenderState;
            renderState.AlphaBlendEnable = false;
            renderState.DepthBufferWriteEnable = true;
        }
    }
}
