// Stands in for XNA 3.1 members missing from MonoGame (GraphicsDevice, SpriteBatch, Effect, EffectPass, VertexBuffer,
// VertexPositionTexture, RenderTarget2D), as C# 14 extension members over MonoGame's own API.
using System.Runtime.CompilerServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public static class Xna31GraphicsExtensions
    {
        static readonly ConditionalWeakTable<GraphicsDevice, RenderState> renderStates = new ConditionalWeakTable<GraphicsDevice, RenderState>();
        static readonly ConditionalWeakTable<GraphicsDevice, ClipPlaneCollection> clipPlanes = new ConditionalWeakTable<GraphicsDevice, ClipPlaneCollection>();

        extension(GraphicsDevice device)
        {
            public RenderState RenderState => renderStates.GetValue(device, d => new RenderState(d));

            public ClipPlaneCollection ClipPlanes => clipPlanes.GetValue(device, d => new ClipPlaneCollection());

            public VertexStreamCollection Vertices => new VertexStreamCollection(device);

            // MonoGame's vertex buffers carry their declaration.
            public VertexDeclaration VertexDeclaration
            {
                set { }
            }

            public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
            {
                // renderTargetIndex is ignored: the target is always bound alone to the first
                // slot, unlike XNA 3.1, which binds it at the given index.
                device.SetRenderTarget(renderTarget);
            }

            public void ResolveBackBuffer(ResolveTexture2D resolveTarget)
            {
                device.GetBackBufferData(resolveTarget.Data);
                resolveTarget.SetData(resolveTarget.Data);
            }
        }

        extension(SpriteBatch spriteBatch)
        {
            // XNA 3.1's AlphaBlend is SourceAlpha/InverseSourceAlpha, i.e. MonoGame's NonPremultiplied.
            public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
            {
                // stateMode is ignored, so SaveState does not restore the device state after End,
                // as it does in XNA 3.1.
                spriteBatch.Begin(sortMode, blendMode == SpriteBlendMode.AlphaBlend ? BlendState.NonPremultiplied
                    : blendMode == SpriteBlendMode.Additive ? BlendState.Additive : BlendState.Opaque);
            }
        }

        extension(Effect effect)
        {
            // The body is empty: the state is applied per pass by EffectPass.Begin instead.
            public void Begin()
            {
            }

            public void Begin(SaveStateMode saveStateMode)
            {
            }

            public void End()
            {
            }
        }

        extension(EffectPass pass)
        {
            public void Begin()
            {
                pass.Apply();
            }

            public void End()
            {
            }
        }

        extension(VertexBuffer buffer)
        {
            public int SizeInBytes => buffer.VertexCount * buffer.VertexDeclaration.VertexStride;
        }

        extension(VertexPositionTexture)
        {
            public static int SizeInBytes => 20;

            public static VertexElement[] VertexElements => VertexPositionTexture.VertexDeclaration.GetVertexElements();
        }

        extension(RenderTarget2D renderTarget)
        {
            public Texture2D GetTexture()
            {
                return renderTarget;
            }
        }
    }
}

namespace Microsoft.Xna.Framework
{
    using Microsoft.Xna.Framework.Graphics;

    public static class Xna31FrameworkExtensions
    {
        extension(GameTime gameTime)
        {
            // This returns game time, which differs from XNA's real elapsed time when a fixed step
            // is used.
            public System.TimeSpan ElapsedRealTime => gameTime.ElapsedGameTime;
        }

        // MonoGame chooses its own shader profile.
        extension(GraphicsDeviceManager graphics)
        {
            public ShaderProfile MinimumPixelShaderProfile
            {
                set { }
            }
        }
    }
}
