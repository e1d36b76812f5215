/*
 * Builds and draws camera-facing billboards (trees, tall grass or bushes, and grass) over a
 * terrain. LoadBillBoards must run first: it stores the TerrainManager that the position
 * generators sample for heights, turns position lists into vertex buffers, then loads the shared
 * bbEffect and its textures. Each frame, PredrawBillboards pushes the camera frustum and position
 * into bbEffect, and Draw recomputes the camera's grid cell in xPos and yPos. DrawBillBoardPass
 * draws each buffer by swapping the scale and texture parameters on the one effect between draws.
 */
using AvatarHotDog;
using Avatar_Jetpack;
using ExcapeFromJerseyShore;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace AvatarHotDog
{
    public partial class BillboardManager
    {
        /// <summary>
        /// Cleared in LoadBillBoards; SetBuffersAndDraw skips it while it is null.
        /// </summary>
        VertexBuffer treeVertexBuffer = null;
        VertexBuffer BigGrassBuffer = null;

        VertexDeclaration BigGrassDeclaration = null;
        VertexDeclaration treeVertexDeclaration = null;
        /// <summary>
        /// Filled from ShadowTreeList, and only when that list has entries.
        /// </summary>
        VertexBuffer treeShadowVertexBuffer = null;
        VertexDeclaration treeShadowVertexDeclaration = null;
        Texture2D treeTexture;
        Texture2D grassTexture;
        Texture2D bushTexture;
        Effect bbEffect;
        Effect bbEffect2;
        Effect bbShadowEffect;
        Effect bbGrass;

        Matrix EffectBillboard = Matrix.Identity;

        /// <summary>
        /// A 4 by 4 grid of grass chunks; DrawGrassBillboards skips any cell still null.
        /// </summary>
        VertexBuffer[,] grassVertexBuffer = new VertexBuffer[4, 4];
        VertexDeclaration[,] grassVertexDeclaration = new VertexDeclaration[4, 4];

        TerrainManager terrain;
        List<Vector3> TreeList = new List<Vector3>();
        List<Vector3> ShadowTreeList = new List<Vector3>();
        Vector3 MenuDefaultLocation = new Vector3(14.916f, 0, 55.44566f);
        /// <summary>
        /// Caps how many cells GenerateTreePositions2 accepts: 60000.
        /// </summary>
        int maxTrees = 6000 * 10;

        List<Vector3>[,] GrassListGrid = new List<Vector3>[4, 4];
        /// <summary>
        /// Cells are 32 units wide, so the 8 by 8 grid spans 0 to 256 on X and Z.
        /// </summary>
        public List<Vector3>[,] TreeListGrid = new List<Vector3>[8, 8];

        /// <summary>
        /// Visits every integer cell from 1 to 511 on both axes and keeps at most one jittered tree
        /// per cell. The roll Next(1000)/100 lies in 0 to 9.99, so frequency 3 accepts about 30% of
        /// cells before the terrain checks.
        /// </summary>
        private List<Vector3> GenerateTreePositions(int frequency)
        {
            List<Vector3> returnValue = new List<Vector3>();

            Random randomNumbers = new Random();

            for (int x = 1; x < 512; x++)
            {
                for (int z = 1; z < 512; z++)
                {
                    Vector3 temp = new Vector3(x, 0, z);
                    float randomNumber = randomNumbers.Next(1000) / 100f;
                    if (randomNumber < frequency)
                    {
                        // Keeps only ground whose sampled height lies strictly between 0.5 and 6.
                        if (terrain.GetHeight(ref temp) > 0.5f && terrain.GetHeight(ref temp) < 6.0f)
                        {
                            Vector3 temp2 = new Vector3(x + 1, 0, z + 1);
                            // Compares heights at this cell and its diagonal neighbour and drops
                            // cells where they differ by 0.2 or more.
                            if (Math.Abs(terrain.GetAccurateHeight(ref temp) - terrain.GetAccurateHeight(ref temp2)) < 0.2f)
                            {
                                for (int i = 0; i < 1; i++)
                                {
                                    float randomX = randomNumbers.Next(1000) / 1000f;
                                    float randomZ = randomNumbers.Next(1000) / 1000f;

                                    Vector3 tree = new Vector3(x + randomX, 0, z + randomZ);
                                    float height = terrain.GetAccurateHeight(ref tree);
                                    Vector3 tree2 = new Vector3(x + randomX + 1, 0, z + randomZ + 1);
                                    float height2 = terrain.GetAccurateHeight(ref tree2);
                                    // The lower of the two heights is used, so the base of the
                                    // billboard sits at or below the ground on the slope.
                                    tree.Y = Math.Min(height, height2);
                                    returnValue.Add(tree);
                                }
                            }
                        }
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Ignores the terrain and places trees at a fixed height of 3 on every integer cell from
        /// -256 to 511. The roll Next(10000)/100 lies in 0 to 99.99, so frequency acts as a
        /// percentage.
        /// </summary>
        private List<Vector3> GenerateTreePositions2(int frequency)
        {
            List<Vector3> returnValue = new List<Vector3>();

            int treesGenerated = 0;

            Random randomNumbers = new Random();

            for (int x = -256; x < 512; x += 1)
            {
                for (int z = -256; z < 512; z += 1)
                {
                    Vector3 temp = new Vector3(x, 0, z);
                    float randomNumber = randomNumbers.Next(10000) / 100f;
                    if (randomNumber < frequency)
                    {
                        {
                            Vector3 tree = new Vector3(x, 0, z);
                            tree.Y = 3;

                            // Accepts only cells outside the 0 to 256 square on X or Z, keeping
                            // that square free of trees.
                            if (x < 0 || x > 256 || (z < 0 || z > 256))
                            {
                                if (treesGenerated < maxTrees)
                                {
                                    treesGenerated++;

                                    returnValue.Add(tree);
                                    // Each accepted cell adds two equal entries, so the list can
                                    // reach twice maxTrees positions.
                                    returnValue.Add(new Vector3(tree.X, tree.Y, tree.Z));
                                }
                            }
                        }
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Rolls Next(6000)/100, giving 0 to 59.99, so frequency 1 accepts about 1 in 60 cells.
        /// Each kept point is jittered by up to one unit and set on the terrain.
        /// </summary>
        private void GenerateBigGrassPositions(int frequency)
        {
            List<Vector3> returnValue = new List<Vector3>();
            Random randomNumbers = new Random();

            for (int x = 1; x < 256; x += 1)
            {
                for (int z = 1; z < 256; z += 1)
                {
                    Vector3 temp = new Vector3(x, 0, z);
                    float randomNumber = randomNumbers.Next(1000 * 6) / 100f;
                    if (randomNumber < frequency)
                    {
                        Vector3 grass = new Vector3(x + randomNumbers.Next(-100, 100) / 100f, 0, z + randomNumbers.Next(-100, 100) / 100f);
                        grass.Y = terrain.GetAccurateHeight(ref grass);
                        if (grass.Y > 1f && grass.Y < 5.0f)
                        {
                            // Keeps a point only when its horizontal distance from (256, 0, 256)
                            // is under 200. For example, (100, y, 100) is about 221 away and is
                            // dropped.
                            if (Vector3.Distance(new Vector3(grass.X, 0, grass.Z), new Vector3(256, 0, 256)) < 200)
                            {
                                returnValue.Add(grass);
                            }
                        }
                    }
                }
            }
            // If no points survive, BigGrassBuffer keeps its earlier value.
            CreateBillboardVerticesFromList(ref BigGrassBuffer, ref BigGrassDeclaration, returnValue);
        }

        public void LoadBillBoards(ContentManager Content, TerrainManager Terrain, TreeManager trees)
        {
            // Must be set before the generators below, because they sample heights through it.
            terrain = Terrain;

            // With no buffer, DrawBillBoardPass skips the tree draw until another buffer is
            // assigned.
            treeVertexBuffer = null;

            CreateBillboardVerticesFromList(ref treeShadowVertexBuffer, ref treeShadowVertexDeclaration, ShadowTreeList);

            GenerateGrassPositions(1, ExcapeFromJerseyShore.BoPlayer.Player1Position, ExcapeFromJerseyShore.BoPlayer.Player2Position);

            GenerateBigGrassPositions(1);

            // The effect is loaded after the buffers are built, since building them needs only the
            // graphics device.
            bbEffect = Content.Load<Effect>(@"Billboard\bbEffect");

            treeTexture = Content.Load<Texture2D>(@"Billboard\Tree1");
            grassTexture = Content.Load<Texture2D>(@"Billboard\Grass");
            bushTexture = Content.Load<Texture2D>(@"Billboard\Bush");

            // Selects the cylindrical technique and passes the up vector as the allowed rotation
            // direction. The tree texture is the default until DrawBillBoardPass swaps textures.
            bbEffect.CurrentTechnique = bbEffect.Techniques["CylBillboard"];
            bbEffect.Parameters["xWorld"].SetValue(Matrix.CreateScale(1.0f));
            bbEffect.Parameters["xAllowedRotDir"].SetValue(new Vector3(0, 1, 0));

            bbEffect.Parameters["xBillboardTexture"].SetValue(treeTexture);
        }

        /// <summary>
        /// Rebuilds all 64 cells as empty lists, then buckets each entry of TreeList by integer
        /// division of X and Z by 32.
        /// </summary>
        private void ConvertTreesToGrid()
        {
            for (int x = 0; x < 8; x++)
                for (int z = 0; z < 8; z++)
                {
                    TreeListGrid[x, z] = new List<Vector3>();
                }

            for (int i = 0; i < TreeList.Count; i++)
            {
                // Requires X and Z to lie in 0 up to but not including 256. A tree at (70, y, 10)
                // goes to cell [2, 0].
                TreeListGrid[(int)(TreeList[i].X / 32), (int)(TreeList[i].Z / 32)].Add(TreeList[i]);
            }
        }

        /// <summary>
        /// Shared by PredrawBillboards, Draw and DrawGrassBillboards. Whichever of the first two
        /// ran last decides the cell size these hold.
        /// </summary>
        int xPos = 0;
        int yPos = 0;
        /// <summary>
        /// Must run before drawing in a frame so the frustum and camera position in bbEffect are
        /// current.
        /// </summary>
        public void PredrawBillboards(Avatar_Jetpack.AvatarCamera Cam)
        {
            bbEffect.Parameters["xFrustrum"].SetValue(Cam.Frustum.Matrix);
            bbEffect.Parameters["xCamPos"].SetValue(Cam.Position);

            // Below height 100 the camera cell is measured in 128-unit steps; above it, the cell
            // falls back to (0, 0).
            if (Cam.Position.Y < 100)
            {
                xPos = (int)(Cam.Position.X / 128.0f);
                yPos = (int)(Cam.Position.Z / 128.0f);
            }
            else
            {
                xPos = 0;
                yPos = 0;
            }
        }
        // draw
        public void Draw(Avatar_Jetpack.AvatarCamera Cam)
        {
            // The trees are drawn before xPos and yPos are reset to 8-unit cells. A camera at X
            // 300, Z 50, height 20 gives cell (2, 0) here after PredrawBillboards and (37, 6)
            // after this method.
            DrawTreeBillboards();

            if (Cam.Position.Y < 40)
            {
                xPos = (int)(Cam.Position.X / 8.0f);
                yPos = (int)(Cam.Position.Z / 8.0f);
            }
            else
            {
                xPos = 0;
                yPos = 0;
            }
        }

        /// <summary>
        /// Turns on alpha testing against 200 together with blending. The alpha function is left to
        /// the caller, as DrawGrassBillboards sets it.
        /// </summary>
        void SetRenderStates()
        {
            Game1.graphics.GraphicsDevice.RenderState.AlphaTestEnable = true;
            Game1.graphics.GraphicsDevice.RenderState.ReferenceAlpha = 200;
            Game1.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
        }

        /// <summary>
        /// Puts the alpha test, blend source and depth writes back to their defaults after
        /// billboard drawing.
        /// </summary>
        void ResetRenderState()
        {
            Game1.graphics.GraphicsDevice.RenderState.AlphaFunction = CompareFunction.Always;
            Game1.graphics.GraphicsDevice.RenderState.ReferenceAlpha = 0;
            Game1.graphics.GraphicsDevice.RenderState.SourceBlend = Blend.One;
            Game1.graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            Game1.graphics.GraphicsDevice.RenderState.AlphaTestEnable = false;
        }

        /// <summary>
        /// Draws the bush texture at scale 7 over BigGrassBuffer, then trees at scale 10. Each draw
        /// takes whatever texture and scale are set on bbEffect at that moment.
        /// </summary>
        public void DrawBillBoardPass()
        {
            bbEffect.Parameters["xScale"].SetValue(7);
            bbEffect.Parameters["xBillboardTexture"].SetValue(bushTexture);
            SetBuffersAndDraw(ref BigGrassBuffer, ref BigGrassDeclaration);
            bbEffect.Parameters["xScale"].SetValue(10);
            bbEffect.Parameters["xBillboardTexture"].SetValue(treeTexture);
            SetBuffersAndDraw(ref treeVertexBuffer, ref treeVertexDeclaration);
            // These grass settings are left on bbEffect without a draw, so the next draw through
            // bbEffect uses scale 3 and the grass texture.
            bbEffect.Parameters["xScale"].SetValue(3);
            bbEffect.Parameters["xBillboardTexture"].SetValue(grassTexture);
        }

        /// <summary>
        /// Does nothing for a null buffer. Otherwise it opens the effect and its first pass around
        /// a single draw of the whole buffer.
        /// </summary>
        void SetBuffersAndDraw(ref VertexBuffer buffer, ref VertexDeclaration declaration)
        {
            if (buffer != null)
            {
                bbEffect.Begin();
                bbEffect.CurrentTechnique.Passes[0].Begin();
                Game1.graphics.GraphicsDevice.Vertices[0].SetSource(buffer, 0, VertexPositionTexture.SizeInBytes);
                Game1.graphics.GraphicsDevice.VertexDeclaration = declaration;
                // Each billboard is 6 vertices, or two triangles. A buffer for 10 billboards holds
                // 60 vertices and is drawn as 20 triangles.
                Game1.graphics.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, buffer.SizeInBytes / VertexPositionTexture.SizeInBytes / 3);
                bbEffect.CurrentTechnique.Passes[0].End();
                bbEffect.End();
            }
        }

        /// <summary>
        /// Draws the grass chunks in a window from two cells before to one cell after the camera
        /// cell on each axis. For xPos 1 that gives x from 0 to 2.
        /// </summary>
        void DrawGrassBillboards(ref int xPos, ref int yPos)
        {
            bbEffect.Begin();
            bbEffect.CurrentTechnique.Passes[0].Begin();

            // The upper bound is exclusive, so at most 4 by 4 cells are visited.
            for (int x = Math.Max(0, xPos - 2); x < Math.Min(31, xPos + 2); x++)
                for (int z = Math.Max(0, yPos - 2); z < Math.Min(31, yPos + 2); z++)
                {
                    if (grassVertexBuffer[x, z] != null)
                    {
                        Game1.graphics.GraphicsDevice.Vertices[0].SetSource(grassVertexBuffer[x, z], 0, VertexPositionTexture.SizeInBytes);
                        Game1.graphics.GraphicsDevice.VertexDeclaration = grassVertexDeclaration[x, z];
                        // Each chunk is drawn twice. This draw keeps pixels whose alpha reaches
                        // the reference alpha.
                        Game1.graphics.GraphicsDevice.RenderState.AlphaFunction = CompareFunction.GreaterEqual;
                        Game1.graphics.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, grassVertexBuffer[x, z].SizeInBytes / VertexPositionTexture.SizeInBytes / 3);

                        // The second draw keeps only the pixels below the reference alpha, so the
                        // two draws together cover every alpha value.
                        Game1.graphics.GraphicsDevice.RenderState.AlphaFunction = CompareFunction.Less;
                        Game1.graphics.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, grassVertexBuffer[x, z].SizeInBytes / VertexPositionTexture.SizeInBytes / 3);
                    }
                }
            bbEffect.CurrentTechnique.Passes[0].End();
            bbEffect.End();
        }

        // Generates the vertexbuffer from a given list.
        void CreateBillboardVerticesFromList(ref VertexBuffer buffer, ref VertexDeclaration declaration, List<Vector3> treeList)
        {
            // For an empty list, buffer and declaration are left unchanged, which may keep them
            // null.
            if (treeList.Count > 0)
            {
                VertexPositionTexture[] bbVertices = new VertexPositionTexture[treeList.Count * 6];
                int i = 0;
                // All six vertices share the one position and differ only in texture corners (two
                // triangles). Any spread into a visible quad has to come from the effect.
                foreach (Vector3 currentV3 in treeList)
                {
                    bbVertices[i++] = new VertexPositionTexture(currentV3, new Vector2(0, 0));
                    bbVertices[i++] = new VertexPositionTexture(currentV3, new Vector2(1, 0));
                    bbVertices[i++] = new VertexPositionTexture(currentV3, new Vector2(1, 1));
                    bbVertices[i++] = new VertexPositionTexture(currentV3, new Vector2(0, 0));
                    bbVertices[i++] = new VertexPositionTexture(currentV3, new Vector2(1, 1));
                    bbVertices[i++] = new VertexPositionTexture(currentV3, new Vector2(0, 1));
                }

                buffer = new VertexBuffer(Game1.graphics.GraphicsDevice, typeof(VertexPositionTexture), bbVertices.Length, BufferUsage.WriteOnly);
                buffer.SetData(bbVertices);
                declaration = new VertexDeclaration(VertexPositionTexture.VertexElements);
            }
        }
    }
}
