/*
 * Builds a fixed terrain mesh from a height texture. LoadGraphicsContent reads each texel's red
 * channel into heightMap and the vertex heights, indexes two triangles per grid cell, uploads both
 * buffers and binds the normal and surface textures to the effect. Each frame, Draw sets the
 * transforms and fog and draws every triangle in each pass of the effect's current technique.
 * LoadGraphicsContent must run before Draw, which uses the device, effect and buffers it stores.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Avatar_Jetpack;

namespace TerrainLOD.Components
{
    /// <summary>
    /// Height-mapped terrain: a 256x256 grid, one unit apart, its heights read from the displacement texture's red channel.
    /// </summary>
    public class Terrain
    {
        const int Size = 256;
        const float HeightScale = 64f;          //height of a full red texel

        /// <summary>
        /// heightMap[z, x] is the height at grid point x, z, before TerrainWorld is applied.
        /// </summary>
        public float[,] heightMap = new float[Size, Size];      //[z, x]
        public float FogDistance;
        public Matrix TerrainWorld = Matrix.Identity;

        GraphicsDevice device;
        Effect effect;
        VertexBuffer vertexBuffer;
        IndexBuffer indexBuffer;

        public void LoadGraphicsContent(GraphicsDevice device, Effect effect, Texture2D displacement, Texture2D displacementNormal,
                                        Texture2D sand, Texture2D grass, Texture2D rock, Texture2D snow)
        {
            this.device = device;
            this.effect = effect;

            Color[] texels = new Color[Size * Size];
            // Reads Size * Size texels, so the displacement texture has to be 256x256.
            displacement.GetData(texels);

            VertexPosition[] vertices = new VertexPosition[Size * Size];
            for (int z = 0; z < Size; z++)
                for (int x = 0; x < Size; x++)
                {
                    // For example, red 128 gives 128 / 255 * 64 ≈ 32.1.
                    heightMap[z, x] = texels[z * Size + x].R / 255f * HeightScale;
                    vertices[z * Size + x] = new VertexPosition(new Vector3(x, heightMap[z, x], z));
                }

            // 255 * 255 cells with 6 indices each is 390150 indices. 16-bit indices are enough
            // because the largest vertex index is 256 * 256 - 1 = 65535.
            ushort[] indices = new ushort[(Size - 1) * (Size - 1) * 6];
            int i = 0;
            for (int z = 0; z < Size - 1; z++)
                for (int x = 0; x < Size - 1; x++)
                {
                    int corner = z * Size + x;
                    // Each cell becomes two triangles, (corner, right, below) and (right,
                    // below-right, below), which share the diagonal between corner + 1 and corner
                    // + Size.
                    indices[i++] = (ushort)corner;
                    indices[i++] = (ushort)(corner + 1);
                    indices[i++] = (ushort)(corner + Size);
                    indices[i++] = (ushort)(corner + 1);
                    indices[i++] = (ushort)(corner + Size + 1);
                    indices[i++] = (ushort)(corner + Size);
                }

            vertexBuffer = new VertexBuffer(device, new VertexDeclaration(VertexPosition.VertexElements), vertices.Length, BufferUsage.WriteOnly);
            vertexBuffer.SetData(vertices);
            indexBuffer = new IndexBuffer(device, IndexElementSize.SixteenBits, indices.Length, BufferUsage.WriteOnly);
            indexBuffer.SetData(indices);

            effect.Parameters["NormalTexture"].SetValue(displacementNormal);
            effect.Parameters["SandTexture"].SetValue(sand);
            effect.Parameters["GrassTexture"].SetValue(grass);
            effect.Parameters["RockTexture"].SetValue(rock);
            effect.Parameters["SnowTexture"].SetValue(snow);
        }

        public void Draw(AvatarCamera Camera)
        {
            effect.Parameters["World"].SetValue(TerrainWorld);
            effect.Parameters["View"].SetValue(Camera.View);
            effect.Parameters["Projection"].SetValue(Camera.Projection);
            effect.Parameters["FogDistance"].SetValue(FogDistance);

            device.SetVertexBuffer(vertexBuffer);
            device.Indices = indexBuffer;
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // Draws indexCount / 3 = 130050 triangles, starting from vertex 0 and index 0.
                device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, indexBuffer.IndexCount / 3);
            }
        }
    }
}
