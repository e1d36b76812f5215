/*
 * Builds a 128x128-vertex height-field grid spanning 256x256 units around the origin, with heights
 * read from a height-map texture, and renders it with one shader either as textured terrain or as
 * water. Reset must be called before any drawing: it loads the height map, builds the CPU vertex
 * and index arrays on its first call, uploads them to GPU buffers, loads the shader and textures,
 * and stores the device. PrepareReflection draws the terrain mirrored about a horizontal plane,
 * resolves the back buffer into reflectionMap, and that map is bound to the water shader. Dispose
 * releases the GPU buffers, the vertex declaration and the reflection texture.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace TerrainDemo
{
    public class SimpleTerrain
    {
        /// <summary>
        /// World-space extent of the grid along X and Z; the grid is centred on the origin, so it
        /// runs from -128 to +128.
        /// </summary>
        private float sizeX = 256.0f;
        private float sizeZ = 256.0f;

        /// <summary>
        /// Vertex counts per axis; the height map is indexed as x * 128 + z, so it must hold at
        /// least 128*128 pixels, and the 16384 vertices stay within 16-bit index range.
        /// </summary>
        private int vertexCountX = 128;
        private int vertexCountZ = 128;

        /// <summary>
        /// Texture coordinates step by 1/8 per vertex, so the detail textures repeat once every 8
        /// cells, about 15.9 times across the 127 cells.
        /// </summary>
        private float tileFactor = 1.0f/8.0f;

        private VertexBuffer vb;
        private IndexBuffer ib;

        private SimpleTerrainVertex[] localVertexData = null;
        private Int16[] localIndexData;

        private VertexDeclaration declaration;
        private Effect terrainShader;

        /// <summary>
        /// Set to opposite extremes so the first vertex sets both; CreateGrid keeps them up to date
        /// and Draw passes them to the shader.
        /// </summary>
        private float maxHeight = Single.MinValue;
        private float minHeight = Single.MaxValue;

        private Texture2D detailMap1;
        private Texture2D detailMap2;
        private Texture2D detailMap3;
        private Texture2D detailMap4;

        private Texture2D heightMap;
        private int[] heightData;

        private Texture2D waveMap;
        private ResolveTexture2D reflectionMap;

        private GraphicsDevice device;

        public SimpleTerrain()
        {
        }

        /// <summary>
        /// Sent to the shader in Reset and again on every Draw, so changes take effect on the next
        /// Draw.
        /// </summary>
        public Vector3 LightDirection = new Vector3(-2, -1, 0);

        private void CreateGrid()
        {
            int V = vertexCountX * vertexCountZ;

            localVertexData = new SimpleTerrainVertex[V];

            // Slice up the grid into a bunch of points.

            float startX = -sizeX / 2.0f;
            float startZ = -sizeZ / 2.0f;

            // Spacing is 256 / 127, about 2.016, so the last vertex lands exactly on +128.
            float deltaX = sizeX / (float)(vertexCountX - 1);
            float deltaZ = sizeZ / (float)(vertexCountZ - 1);

            for (int x = 0; x < vertexCountX; ++x)
            {
                for (int z = 0; z < vertexCountZ; ++z)
                {
                    // Vertices are stored column by column, so vertex (x, z) is at x * 128 + z;
                    // for example (1, 0) is index 128.
                    int index = x * vertexCountZ + z;

                    float px = x * deltaX + startX;
                    float pz = z * deltaZ + startZ;

                    int height = heightData[x * vertexCountZ + z];
                    // Only bits 16 to 23 of each packed 32-bit pixel are used, giving a height
                    // value from 0 to 255.
                    int b = (height & 0x00FF0000) >> 16;

                    // Maps 0..255 to world heights from -7 up to 44 (255 / 5 - 7).
                    float py = b / 5.0f - 7.0f;

                    maxHeight = py > maxHeight ? py : maxHeight;
                    minHeight = py < minHeight ? py : minHeight;

                    // Normals start at zero and are built up from the faces around each vertex in
                    // the index loop below.
                    localVertexData[index] = new SimpleTerrainVertex(new Vector3(px, py, pz), Vector3.Zero, tileFactor * x, tileFactor * z);
                }
            }

            // Fill up the index buffer.

            int cellCountX = vertexCountX - 1;
            int cellCountZ = vertexCountZ - 1;

            // 127 x 127 = 16129 cells, two triangles each, giving 32258 triangles and 96774
            // indices.
            int cellCount = cellCountX * cellCountZ;
            int tCount = 2 * cellCount;
            int I = 3 * tCount;

            localIndexData = new Int16[I];

            // rCount is the index of the current cell's corner vertex (x, z); the extra increment
            // after each column skips the column's last vertex, so after column 0 it moves from
            // 127 to 128, the start of column 1.
            int rCount = 0;

            int k = 0;
            for (int x = 0; x < cellCountX; ++x)
            {
                for (int z = 0; z < cellCountZ; ++z)
                {
                    // First triangle of the cell: (x, z), (x+1, z), (x, z+1).
                    short a = (short)rCount;
                    short b = (short)(rCount + vertexCountZ);
                    short c = (short)(rCount + 1);

                    // The face normal is added to each corner, so a vertex's normal is the sum of
                    // the unit normals of all triangles that touch it.
                    Vector3 n = Vector3.Cross(localVertexData[c].Position - localVertexData[a].Position, localVertexData[b].Position - localVertexData[a].Position);
                    n.Normalize();

                    localVertexData[a].Normal += n;
                    localVertexData[b].Normal += n;
                    localVertexData[c].Normal += n;

                    localIndexData[k++] = a;
                    localIndexData[k++] = b;
                    localIndexData[k++] = c;

                    // Second triangle of the cell: (x+1, z+1), (x, z+1), (x+1, z).
                    a = (short)(rCount + vertexCountZ + 1);
                    b = (short)(rCount + 1);
                    c = (short)(rCount + vertexCountZ);

                    n = Vector3.Cross(localVertexData[c].Position - localVertexData[a].Position, localVertexData[b].Position - localVertexData[a].Position);
                    n.Normalize();

                    localVertexData[a].Normal += n;
                    localVertexData[b].Normal += n;
                    localVertexData[c].Normal += n;

                    localIndexData[k++] = a;
                    localIndexData[k++] = b;
                    localIndexData[k++] = c;

                    rCount++;
                }

                rCount++;
            }
        }
        
        /// <summary>
        /// Draws the terrain mirrored about the horizontal plane y = 1 (normal up, D = -1), clips
        /// away geometry on the wrong side of that plane, and resolves the back buffer into
        /// reflectionMap for the water shader.
        /// </summary>
        public void PrepareReflection(GameTime gameTime, Matrix world, Matrix view, Matrix projection)
        {
            // Clears the back buffer first, so the resolved image holds only the mirrored terrain
            // on the clear colour.
            device.Clear(Color.CornflowerBlue);
            // Create reflection plane

            Plane clipPlane = new Plane(new Vector3(0, 1, 0), -1);

            Matrix reflectionMatrix = Matrix.CreateReflection(clipPlane);

            // The clip plane is moved through the same world, reflection, view and projection
            // chain as the mirrored geometry, so it clips in the space where drawing happens.
            clipPlane = Plane.Transform(clipPlane, world * reflectionMatrix * view * projection);

            device.ClipPlanes[0].Plane = clipPlane;
            device.ClipPlanes[0].IsEnabled = true;

            // Mirroring reverses triangle winding, so the culled face is flipped for this pass and
            // then set back to the counter-clockwise default below.
            device.RenderState.CullMode = CullMode.CullClockwiseFace;

            Draw(world * reflectionMatrix, view, projection);

            device.ClipPlanes.DisableAll();
            device.RenderState.CullMode = CullMode.CullCounterClockwiseFace;

            device.ResolveBackBuffer(reflectionMap);
        }

        /// <summary>
        /// Binds the shared buffers and declaration on every call, because DrawWater uses the same
        /// device slots, then draws all 32258 triangles with the Terrain technique.
        /// </summary>
        public void Draw(Matrix world, Matrix view, Matrix projection)
        {
            device.Vertices[0].SetSource(vb, 0, SimpleTerrainVertex.SizeInBytes);
            device.Indices = ib;
            device.VertexDeclaration = declaration;

            Matrix viewProjection = view * projection;


            terrainShader.CurrentTechnique = terrainShader.Techniques["Terrain"];
            terrainShader.Parameters["WorldMatrix"].SetValue(world);
            terrainShader.Parameters["WorldViewProjectionMatrix"].SetValue(world * viewProjection);
            terrainShader.Parameters["LightDirection"].SetValue(LightDirection);
            terrainShader.Parameters["DetailMap1"].SetValue(detailMap1);
            terrainShader.Parameters["DetailMap2"].SetValue(detailMap2);
            terrainShader.Parameters["DetailMap3"].SetValue(detailMap3);
            terrainShader.Parameters["DetailMap4"].SetValue(detailMap4);
            // The grid's height range, as measured in CreateGrid, is given to the shader together
            // with the per-vertex heights.
            terrainShader.Parameters["MaxHeight"].SetValue(maxHeight);
            terrainShader.Parameters["MinHeight"].SetValue(minHeight);
            terrainShader.Begin(SaveStateMode.SaveState);

            foreach (EffectPass pass in terrainShader.CurrentTechnique.Passes)
            {
                pass.Begin();

                device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, localVertexData.Length, 0, localIndexData.Length / 3);

                pass.End();
            }

            terrainShader.End();
        }

        /// <summary>
        /// Draws the same grid geometry with the Water technique; the camera's frustum matrix
        /// serves as view-projection, gt is passed as ApplicationTime, and the wave and reflection
        /// maps were bound once in Reset.
        /// </summary>
        public void DrawWater(Matrix world, Avatar_Jetpack.AvatarCamera Camera, float gt)
        {
            device.Vertices[0].SetSource(vb, 0, SimpleTerrainVertex.SizeInBytes);
            device.Indices = ib;
            device.VertexDeclaration = declaration;

            terrainShader.CurrentTechnique = terrainShader.Techniques["Water"];
            terrainShader.Parameters["WorldMatrix"].SetValue(world);
            terrainShader.Parameters["WorldViewProjectionMatrix"].SetValue(world * Camera.Frustum.Matrix);
            terrainShader.Parameters["ApplicationTime"].SetValue(gt);
            terrainShader.Parameters["CameraPosition"].SetValue(Camera.Position);
            terrainShader.Begin(SaveStateMode.SaveState);

            foreach (EffectPass pass in terrainShader.CurrentTechnique.Passes)
            {
                pass.Begin();

                device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, localVertexData.Length, 0, localIndexData.Length / 3);

                pass.End();
            }

            terrainShader.End();
        }
        /// <summary>
        /// Height data is reloaded on every call, but the grid is built only on the first call,
        /// since localVertexData is no longer null afterward; later calls only rebuild the GPU
        /// resources from the existing arrays.
        /// </summary>
        public void Reset(GraphicsDevice device, ContentManager cm)
        {
            heightMap = cm.Load<Texture2D>("Terrain/SimpleTerrain/CraterIsland3");

            heightData = new int[heightMap.Width * heightMap.Height];
            // Reads each pixel as one 32-bit int, which CreateGrid then unpacks.
            heightMap.GetData<int>(heightData);

            if (localVertexData == null)
            {
            CreateGrid();
            }

            
            vb = new VertexBuffer(device, typeof(SimpleTerrainVertex), localVertexData.Length, BufferUsage.WriteOnly);
            vb.SetData<SimpleTerrainVertex>(localVertexData);

            ib = new IndexBuffer(device, typeof(Int16), localIndexData.Length, BufferUsage.WriteOnly);
            ib.SetData<Int16>(localIndexData);

            declaration = new VertexDeclaration(SimpleTerrainVertex.DeclarationElements);
            terrainShader = cm.Load<Effect>("Terrain/SimpleTerrain/SimpleTerrain");

            detailMap1 = cm.Load<Texture2D>("Terrain/SimpleTerrain/sand");
            detailMap2 = cm.Load<Texture2D>("Terrain/SimpleTerrain/grass");
            detailMap3 = cm.Load<Texture2D>("Terrain/SimpleTerrain/stone2");
            detailMap4 = cm.Load<Texture2D>("Terrain/SimpleTerrain/snow");


           waveMap = cm.Load<Texture2D>("Terrain/SimpleTerrain/waves_bump2");
            // The reflection texture is sized to the viewport at the time of this call, to match
            // the back buffer that PrepareReflection resolves into it.
            reflectionMap = new ResolveTexture2D(device, device.Viewport.Width, device.Viewport.Height, 0, SurfaceFormat.Color);

            terrainShader.Parameters["LightDirection"].SetValue(LightDirection);

            terrainShader.Parameters["WaveMap"].SetValue(waveMap);
            terrainShader.Parameters["ReflectionMap"].SetValue(reflectionMap);
            terrainShader.CurrentTechnique = terrainShader.Techniques["Water"];
            // The device is stored last, and every draw method uses it, so drawing before Reset
            // completes would fail.
            this.device = device;
        }

        /// <summary>
        /// Each resource is nulled after disposal, so repeated calls do nothing; the shader and
        /// textures are left to the ContentManager that loaded them.
        /// </summary>
        public void Dispose()
        {
            if (vb != null)
            {
                vb.Dispose();
                vb = null;
            }

            if (ib != null)
            {
                ib.Dispose();
                ib = null;
            }

            if (declaration != null)
            {
                declaration.Dispose();
                declaration = null;
            }

            if (reflectionMap != null)
            {
                reflectionMap.Dispose();
                reflectionMap = null;
            }
        }
    }

    /// <summary>
    /// 32-byte vertex with position at byte 0, normal at byte 12 and texture coordinate at byte 24;
    /// DeclarationElements must match this field order.
    /// </summary>
    [Serializable]
    public struct SimpleTerrainVertex
    {
        /// <summary>
        /// 8 floats (3 position, 3 normal, 2 texture) x 4 bytes = 32, used as the vertex stride
        /// when binding the buffer.
        /// </summary>
        public const short SizeInBytes = sizeof(float) * 8;

        public Vector3 Position;
        public Vector3 Normal;
        public Vector2 TileUV;

        public SimpleTerrainVertex(Vector3 p, Vector3 n, float tileU, float tileV)
        {
            Position = p;
            Normal = n;
            TileUV = new Vector2(tileU, tileV);
        }

        public static VertexElement[] DeclarationElements
        {
            get
            {
                return(new VertexElement[]
		        {
			        new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
			        new VertexElement(sizeof(float) * 3 , VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
			        new VertexElement(sizeof(float) * 6, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
		        }
                );
            }
        }
    }
}
