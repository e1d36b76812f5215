// Stands in for XNA 3.1 graphics types missing from MonoGame: sprite/state enums, shader profile, clip planes,
// vertex streams and the resolve texture the back buffer is copied into.
namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode
    {
        None,
        AlphaBlend,
        Additive
    }

    public enum SaveStateMode
    {
        None,
        SaveState
    }

    public enum ShaderProfile
    {
        PS_2_0
    }

    // MonoGame has no user clip planes: the values are only kept.
    public class ClipPlane
    {
        public Plane Plane { get; set; }
        public bool IsEnabled { get; set; }
    }

    public class ClipPlaneCollection
    {
        readonly ClipPlane[] planes = { new ClipPlane(), new ClipPlane(), new ClipPlane(), new ClipPlane(), new ClipPlane(), new ClipPlane() };

        public ClipPlane this[int index]
        {
            get { return planes[index]; }
        }

        public void DisableAll()
        {
            foreach (ClipPlane plane in planes)
                plane.IsEnabled = false;
        }
    }

    public struct VertexStreamCollection
    {
        readonly GraphicsDevice device;

        internal VertexStreamCollection(GraphicsDevice device)
        {
            this.device = device;
        }

        public VertexStream this[int index]
        {
            get { return new VertexStream(device); }
        }
    }

    public struct VertexStream
    {
        readonly GraphicsDevice device;

        internal VertexStream(GraphicsDevice device)
        {
            this.device = device;
        }

        public void SetSource(VertexBuffer vb, int offsetInBytes, int vertexStride)
        {
            device.SetVertexBuffer(vb, offsetInBytes / vertexStride);
        }
    }

    // A Color texture (the back buffer's format) that GraphicsDevice.ResolveBackBuffer copies the back buffer into.
    public class ResolveTexture2D : Texture2D
    {
        internal readonly Color[] Data;

        public ResolveTexture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : base(graphicsDevice, width, height, false, SurfaceFormat.Color)
        {
            Data = new Color[width * height];
        }
    }
}
