// Stands in for XNA 3.1's GraphicsDevice.RenderState, missing from MonoGame. It keeps the 3.1 device state the code has
// written (3.1 defaults at first) and every write sets the device's BlendState, DepthStencilState and RasterizerState from it,
// which also brings them back after a SpriteBatch changed them (3.1's SaveStateMode.SaveState restored them).
// The alpha test has no MonoGame counterpart and is kept as values.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public class RenderState
    {
        readonly GraphicsDevice device;
        bool alphaBlendEnable;
        Blend sourceBlend = Blend.One;
        Blend destinationBlend = Blend.Zero;
        bool depthBufferWriteEnable = true;
        CullMode cullMode = CullMode.CullCounterClockwiseFace;
        bool alphaTestEnable;
        int referenceAlpha;
        CompareFunction alphaFunction = CompareFunction.Always;
        // MonoGame's state objects can't change once bound: one BlendState for each source/destination pair written.
        static readonly Dictionary<(Blend, Blend), BlendState> blendStates = new Dictionary<(Blend, Blend), BlendState>();

        internal RenderState(GraphicsDevice device)
        {
            this.device = device;
        }

        public bool AlphaBlendEnable
        {
            get { return alphaBlendEnable; }
            set { alphaBlendEnable = value; Apply(); }
        }

        public Blend SourceBlend
        {
            get { return sourceBlend; }
            set { sourceBlend = value; Apply(); }
        }

        public Blend DestinationBlend
        {
            get { return destinationBlend; }
            set { destinationBlend = value; Apply(); }
        }

        public bool DepthBufferWriteEnable
        {
            get { return depthBufferWriteEnable; }
            set { depthBufferWriteEnable = value; Apply(); }
        }

        public CullMode CullMode
        {
            get { return cullMode; }
            set { cullMode = value; Apply(); }
        }

        public bool AlphaTestEnable
        {
            get { return alphaTestEnable; }
            set { alphaTestEnable = value; Apply(); }
        }

        public int ReferenceAlpha
        {
            get { return referenceAlpha; }
            set { referenceAlpha = value; Apply(); }
        }

        public CompareFunction AlphaFunction
        {
            get { return alphaFunction; }
            set { alphaFunction = value; Apply(); }
        }

        void Apply()
        {
            BlendState blendState = BlendState.Opaque;
            // Alpha uses the colour factors, as in 3.1 while SeparateAlphaBlendEnable is off.
            if (alphaBlendEnable && !blendStates.TryGetValue((sourceBlend, destinationBlend), out blendState))
                blendStates[(sourceBlend, destinationBlend)] = blendState = new BlendState
                {
                    ColorSourceBlend = sourceBlend,
                    AlphaSourceBlend = sourceBlend,
                    ColorDestinationBlend = destinationBlend,
                    AlphaDestinationBlend = destinationBlend
                };
            device.BlendState = blendState;
            // The depth test stays on in both cases; 3.1's DepthBufferEnable has no counterpart
            // here.
            device.DepthStencilState = depthBufferWriteEnable ? DepthStencilState.Default : DepthStencilState.DepthRead;
            device.RasterizerState = cullMode == CullMode.None ? RasterizerState.CullNone
                : cullMode == CullMode.CullClockwiseFace ? RasterizerState.CullClockwise : RasterizerState.CullCounterClockwise;
        }
    }
}
