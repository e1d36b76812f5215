/*
 * Vertex layout holding only a position: SizeInBytes 12 is the three 4-byte floats of the Vector3,
 * which one Position element at offset 0 describes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace TerrainLOD.Components
{
    public struct VertexPosition
    {
        public Vector3 Position;

        public VertexPosition(Vector3 Position)
        {
            this.Position = Position;
        }

        public static readonly int SizeInBytes = 12;
        public static readonly VertexElement[] VertexElements = new[]
        {
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0)
        };
    }
}
