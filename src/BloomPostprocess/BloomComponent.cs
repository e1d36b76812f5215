/*
 * Adds a glow to the bright parts of the finished frame. Draw copies the back buffer, keeps pixels
 * above the threshold in a half-size target, and blurs them horizontally and then vertically by
 * swapping between two targets. It then redraws the scene and adds the blur over it. Settings is
 * read on each Draw, so changes show on the next frame. LoadContent takes a ContentManager and
 * must be called before the first Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace BloomPostprocess
{
    /// <summary>
    /// How strong the bloom is: what counts as bright, how far it spreads, and how bloom and scene mix.
    /// </summary>
    public class BloomSettings
    {
        /// <summary>
        /// These defaults are read by the extract, blur and combine passes in Draw.
        /// </summary>
        public float BloomThreshold = 0.25f;
        public float BlurAmount = 4f;
        public float BloomIntensity = 1.25f;
        public float BaseIntensity = 1f;
        public float BloomSaturation = 1f;
        public float BaseSaturation = 1f;
    }

    /// <summary>
    /// Makes the bright parts of the finished scene glow.
    /// </summary>
    public class BloomComponent : DrawableGameComponent
    {
        public BloomSettings Settings = new BloomSettings();
        Effect bloomExtract, gaussianBlur, bloomCombine;
        ResolveTexture2D scene;
        RenderTarget2D target1, target2;
        SpriteBatch spriteBatch;

        public BloomComponent(Game game)
            : base(game)
        {
        }

        public void LoadContent(ContentManager content)
        {
            bloomExtract = content.Load<Effect>("Bloom/BloomExtract");
            gaussianBlur = content.Load<Effect>("Bloom/GaussianBlur");
            bloomCombine = content.Load<Effect>("Bloom/BloomCombine");
            spriteBatch = new SpriteBatch(GraphicsDevice);
            PresentationParameters pp = GraphicsDevice.PresentationParameters;
            // The scene copy matches the back buffer's size so the full frame can be resolved into
            // it.
            scene = new ResolveTexture2D(GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, 1, SurfaceFormat.Color);
            // the bloom works at half size: cheaper and already softer
            target1 = new RenderTarget2D(GraphicsDevice, pp.BackBufferWidth / 2, pp.BackBufferHeight / 2);
            target2 = new RenderTarget2D(GraphicsDevice, pp.BackBufferWidth / 2, pp.BackBufferHeight / 2);
        }

        public override void Draw(GameTime gameTime)
        {
            // This must come before any pass, because the passes draw over the back buffer.
            GraphicsDevice.ResolveBackBuffer(scene);

            bloomExtract.Parameters["BloomThreshold"].SetValue(Settings.BloomThreshold);
            DrawPass(scene, target1, bloomExtract, BlendState.Opaque);

            gaussianBlur.Parameters["BlurAmount"].SetValue(Settings.BlurAmount);
            // TexelStep is one texel across the half-size target: a 1280-wide back buffer gives a
            // 640-wide target and a step of 1/640.
            gaussianBlur.Parameters["TexelStep"].SetValue(new Vector2(1f / target1.Width, 0));
            DrawPass(target1, target2, gaussianBlur, BlendState.Opaque);
            // Both targets are the same size, so target1's height also fits the blur that reads
            // target2.
            gaussianBlur.Parameters["TexelStep"].SetValue(new Vector2(0, 1f / target1.Height));
            DrawPass(target2, target1, gaussianBlur, BlendState.Opaque);

            // the scene goes back as it was, the bloom is added over it
            DrawPass(scene, null, null, BlendState.Opaque);
            bloomCombine.Parameters["BloomIntensity"].SetValue(Settings.BloomIntensity);
            bloomCombine.Parameters["BaseIntensity"].SetValue(Settings.BaseIntensity);
            bloomCombine.Parameters["BloomSaturation"].SetValue(Settings.BloomSaturation);
            bloomCombine.Parameters["BaseSaturation"].SetValue(Settings.BaseSaturation);
            // The blurred half-size texture is stretched to the full viewport and added over the
            // scene.
            DrawPass(target1, null, bloomCombine, BlendState.Additive);
        }

        void DrawPass(Texture2D texture, RenderTarget2D target, Effect effect, BlendState blend)
        {
            // A null target draws to the back buffer. A null effect in Begin copies the texture
            // with no shader.
            GraphicsDevice.SetRenderTarget(target);
            spriteBatch.Begin(SpriteSortMode.Immediate, blend, null, null, null, effect);
            // Viewport.Bounds follows the current target, so each pass fills whatever it draws
            // into.
            spriteBatch.Draw(texture, GraphicsDevice.Viewport.Bounds, Color.White);
            spriteBatch.End();
        }
    }
}
