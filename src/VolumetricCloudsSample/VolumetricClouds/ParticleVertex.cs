using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace VolumetricCloudsSample.VolumetricClouds
{
    /// <summary>
    /// A cloud sprite. BaseCloud fills Data with (texture cell / 100, width, height, disipation);
    /// CloudSystemManager draws quads of them with the texture coordinate in Data.xy.
    /// </summary>
    public struct ParticleVertex : IVertexType
    {
        public Vector3 Position;
        public Color Color;
        public Vector4 Data;

        /// <summary>
        /// Offsets follow the field order: Position takes 12 bytes at 0, Color 4 bytes at 12, and
        /// Data starts at 16, for 32 bytes per vertex. Reordering the fields would need new
        /// offsets.
        /// </summary>
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Color, VertexElementUsage.Color, 0),
            new VertexElement(16, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 0));

        /// <summary>
        /// Every vertex returns the one static declaration.
        /// </summary>
        VertexDeclaration IVertexType.VertexDeclaration { get { return VertexDeclaration; } }
    }
}
