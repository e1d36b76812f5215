#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using InstancedModelSample;
using ExcapeFromJerseyShore;
using Avatar_Jetpack;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
#endregion

namespace Avatar_Jetpack
{
    /// <summary>
    /// This is a game component that is to Manage the trees.  The trees are
    /// drawn with base InstancedModel sample.
    /// </summary>
    public class TreeManager
    {

        /// <summary>
        /// A small Tree object to keep the parameters for each tree
        /// </summary>
        public class Tree
        {
            public Vector3 Position;            // Where the tree is in world space
            public Matrix World;                // world matrix
            public float Scale;                 // How big to scale it.

            /// <summary>
            /// The tree is lifted 10 units and scaled to 0.4. Its yaw is π times X/Z, taken from
            /// the unlifted parameter. For example, X=64 and Z=128 give π/2. At Z=0 the ratio is
            /// infinite or NaN, and so is the rotation.
            /// </summary>
            public Tree(Vector3 Position)
            {
                Scale = 0.4f;

                this.Position = Position;
                this.Position.Y += 10;
                // Scale and rotate come before translate, so the model turns about its own origin
                // before it is moved into place.
                this.World = Matrix.CreateScale(this.Scale) * Matrix.CreateRotationX(0) *
                                             Matrix.CreateRotationY(MathHelper.Pi * (Position.X / Position.Z)) *
                                                   Matrix.CreateRotationZ(0) * Matrix.CreateTranslation(this.Position);
            }

        }




        Random rand = new Random();                                         // Helps to keep things random


        /// <summary>
        /// InstancedModel for the trees and stumps
        /// </summary>
        public InstancedModel TreeModel,
                              StumpModel;
        /// <summary>
        /// The tree data for each tree
        /// </summary>
        public Tree[] Trees;
        /// <summary>
        /// Matrices for all the trees in world space
        /// </summary>
        private Matrix[,][] TreeWorlds;     // each individual grid squares
        private Matrix[] AllTrees,          // all trees in the level
                         AllStumps;         // All stumps in the level

        private int terrainWidth,           // Dimensions of the tree map
                    terrainLength;          // Dimensions of the tree map
        private float[,] heightData;        // Height of the terrain, not really needed anymore

        /// <summary>
        /// This is an 8x8 grid of 128-unit cells, covering 0–1024 in X and Z.
        /// </summary>
        private BoundingBox[,] Boxes = new BoundingBox[8, 8];
        /// <summary>
        /// Whether the billboard pass is drawn with the trees
        /// </summary>
        private bool DrawBillboards = false;
        private AvatarCamera Camera;


        /// <summary>
        /// Identity matrix for drawing
        /// </summary>
        private Matrix Identity = Matrix.Identity;

        private List<Point> ActiveSquares = new List<Point>();  // List of currnet squares to be drawn
        /// <summary>
        /// this is needed to handle transition.
        /// </summary>
        private Point[] SquareArray1 = { new Point(0, 0) },
                        SquareArray2 = { new Point(0, 0) },                 // Pre-Initilaize to XNA works in windows
                        ActiveSquareArray = { new Point(0, 0) };
        /// <summary>
        /// When this is true, DetermineActiveGridSquares writes SquareArray2, otherwise
        /// SquareArray1. DrawTrees flips it after each draw.
        /// </summary>
        private bool UseFirstBuffer = false;                                // Change buffer value on update

        public TreeManager(InstancedModel TreeModel, InstancedModel StumpModel, ContentManager Content)
        {
            this.TreeModel = TreeModel;
            this.StumpModel = StumpModel;
            this.StumpModel.Initialize(Game1.graphics.GraphicsDevice);
            this.TreeModel.Initialize(Game1.graphics.GraphicsDevice);

            LoadContent(Content);
        }
        /// <summary>
        /// This function sets all the trees up.
        /// 1) Create a new tree object for each position
        /// 2) Collect all tree matrices
        /// 3) create a boundingbox for each grid square
        /// 3.5) label each tree in the gridding system
        /// 4) put each grid in the array
        /// </summary>
        /// <param name="Positions">List of Vector3 Positions</param>
        public void SetTrees(List<Vector3> Positions)
        {
            // Each call builds a fresh grid, and arrays from a previous call are dropped.
            TreeWorlds = new Matrix[8, 8][];

            List<Tree> trees = new List<Tree>();                                            // Make the list
            for (int i = 0; i < Positions.Count; i++)                                       // set the tree
                trees.Add(new Tree(Positions[i]));                                          // palce
            List<Matrix> temp = new List<Matrix>();                                         // List of matrice
            for (int i = 0; i < trees.Count; i++)                                           // go through each tree and add its matrice
                temp.Add(trees[i].World);                                                   // to the list

            AllTrees = temp.ToArray();                                                      // Turn the list into an array
            temp.Clear();                                                                   // and clear the temp
            float maxHeight = 0;

            // The cell index is the truncated X/128. For example, X=300 gives cell 2. Truncation
            // toward zero puts X in (-128, 0) into cell 0. Trees at 1024 or more, or at -128 or
            // less, land in no cell but are still in AllTrees.
            for (int i = 0; i < 8; i++)                                                     // for each 128x128 grid cell
            {
                for (int j = 0; j < 8; j++)                                                 // we need to create a worldmatrix array
                {

                    
                    maxHeight = 0;
                    List<Matrix> world = new List<Matrix>();                                // pretty simple really.
                    for (int m = 0; m < trees.Count; m++)                                   // We run through the trees for its position
                        if ((int)(trees[m].Position.X / 128) == i &&                        // and if its in the grid location
                            (int)(trees[m].Position.Z / 128) == j)                          // we set it in that array
                        {
                            // maxHeight starts at 0 for each cell, so a box top is never below 10.
                            // Translation.Y already includes the tree's +10 lift.
                            if (trees[m].World.Translation.Y > maxHeight)
                                maxHeight = trees[m].World.Translation.Y;
                            world.Add(trees[m].World);                                      // in contrast, we need to remove the element
                            // Stepping m back keeps the index on the element that shifted into
                            // this slot. Each later cell scans only the trees not yet placed.
                            trees.RemoveAt(m);                                              // from the pool because that will make it faster
                            m--;
                        }                                                                   // because we only go through 10-50 trees for each loop

                    
                    // For example, cell (2,3) spans X 256–384 and Z 384–512.
                    Boxes[i, j] = new BoundingBox(new Vector3(128 * i, 0, 128 * j), new Vector3((128) * (i + 1), maxHeight + 10, (128) * (j + 1)));
                    TreeWorlds[i, j] = world.ToArray();                                     // Put the matrices in the Treeworld arrays

                }
            }
        }
        /// <summary>
        /// This function sets the stumps
        /// 1) Create a new tree object for each position
        /// </summary>
        /// <param name="Positions">List for tree Positions</param>
        public void SetStumps(List<Vector3> Positions)
        {
            // Stumps reuse Tree only for its world matrix. They are not gridded or culled.
            List<Tree> trees = new List<Tree>();                                      // We dont use pretty much anything from the tree
            for (int i = 0; i < Positions.Count; i++)                                 // object but the world matrix, so what is the point
                trees.Add(new Tree(Positions[i]));                                    // of going through all the trouble of gridding the stumps
            List<Matrix> temp = new List<Matrix>();                                 // or doing any of the  culling.  They dont cost that much in the end.
            for (int i = 0; i < trees.Count; i++)
                temp.Add(Matrix.CreateScale(0.7f) * Matrix.CreateRotationY((float)rand.NextDouble() * MathHelper.TwoPi) * trees[i].World);

            AllStumps = temp.ToArray();
            temp.Clear();
        }


        public void LoadContent(ContentManager Content)
        {
            List<Vector3> TreeList = GenerateTreePositions(Content.Load<Texture2D>(@"Terrain/MapTrees"));
            // Rows are appended without the collision check or the 20-tree cap, and are gridded
            // with the rest.
            TreeList.AddRange(GenerateTreeRows());
            SetTrees(TreeList);

            SetStumps(GenerateStumpPositions(Content.Load<Texture2D>(@"Terrain/MapTrees")));
            
        }
        private void LoadHeightData(Texture2D heightMap)
        {
            float minimumHeight = float.MaxValue;
            float maximumHeight = float.MinValue;

            terrainWidth = heightMap.Width;
            terrainLength = heightMap.Height;

            Color[] heightMapColors = new Color[terrainWidth * terrainLength];
            heightMap.GetData(heightMapColors);

            heightData = new float[terrainWidth, terrainLength];
            for (int x = 0; x < terrainWidth; x++)
                for (int y = 0; y < terrainLength; y++)
                {
                    // GetData fills row by row, so pixel (x, y) is at x + y·width. Height is the
                    // red channel, 0–255.
                    heightData[x, y] = heightMapColors[x + y * terrainWidth].R;
                }
        }

        /// <summary>
        /// Each map pixel with nonzero red is one world unit and a candidate spot. This overwrites
        /// terrainWidth and terrainLength.
        /// </summary>
        private List<Vector3> GenerateTreePositions(Texture2D treeMap)
        {
            terrainWidth = treeMap.Width;
            terrainLength = treeMap.Height;
            Color[] Colors = new Color[treeMap.Width * treeMap.Height];
            treeMap.GetData(Colors);

            int[,] Treedata = new int[treeMap.Width, treeMap.Height];
            for (int x = 0; x < treeMap.Width; x++)
                for (int y = 0; y < treeMap.Height; y++) Treedata[x, y] = Colors[x + y * treeMap.Width].R;

            List<Vector3> PositionsList = new List<Vector3>();
            Random rand = new Random();
            int numTrees = 0;
            int MaxTrees = 20;
            // X is the outer loop, so once the cap is hit only lower-X columns keep trees. The
            // whole map is still scanned.
            for (int x = 0; x < terrainWidth; x++)
                for (int y = 0; y < terrainLength; y++)
                {
                    {
                        if (Treedata[x, y] != 0)
                        {
                            // This gives each candidate pixel a 1 in 6000 chance.
                            if (rand.Next(6000) == 3)
                            {
                                float PosX = (float)rand.Next(1000) / 1000f;
                                float PosY = (float)rand.Next(1000) / 1000f;
                                // Subtracting [0, 0.999] jitters the spot up to one unit toward
                                // the origin.
                                Vector3 pos = new Vector3(x - PosX, 0, y - PosY);
                                pos.Y = RocketMap.GameTerrain.GetAccurateHeight(ref pos);
                                // Only this pixel is skipped. The height is set before this
                                // collision check.
                                if (ExcapeFromJerseyShore.HouseModelManager.CheckCollision(ref pos))
                                    continue;
                                if (numTrees < MaxTrees)
                                {
                                    numTrees++;
                                    PositionsList.Add(pos);
                                }

                            }

                        }
                    }


                }



            return PositionsList;
        }

        private List<Vector3> GenerateStumpPositions(Texture2D treeMap)
        {
            terrainWidth = treeMap.Width;
            terrainLength = treeMap.Height;
            Color[] Colors = new Color[treeMap.Width * treeMap.Height];
            treeMap.GetData(Colors);

            int[,] Treedata = new int[treeMap.Width, treeMap.Height];
            for (int x = 0; x < treeMap.Width; x++)
                for (int y = 0; y < treeMap.Height; y++) Treedata[x, y] = Colors[x + y * treeMap.Width].R;

            List<Vector3> PositionsList = new List<Vector3>();
            Random rand = new Random();
            int numTrees = 0;
            int MaxTrees = 50;
            for (int x = 0; x < terrainWidth; x++)
                for (int y = 0; y < terrainLength; y++)
                {
                    {
                        if (Treedata[x, y] != 0)
                        {
                            // Stumps use a 1 in 3000 chance and a cap of 50.
                            if (rand.Next(3000) == 3)
                            {
                                float PosX = (float)rand.Next(1000) / 1000f;
                                float PosY = (float)rand.Next(1000) / 1000f;
                                Vector3 pos = new Vector3(x - PosX, 0, y - PosY);
                                // Unlike trees, the collision check here runs with Y still 0,
                                // before the height is sampled.
                                if (ExcapeFromJerseyShore.HouseModelManager.CheckCollision(ref pos))
                                    continue;
                                // This sinks the stump 7.5 units below the surface.
                                pos.Y = RocketMap.GameTerrain.GetAccurateHeight(ref pos) - 7.5f;
                                if (numTrees < MaxTrees)
                                {
                                    numTrees++;
                                    PositionsList.Add(pos);
                                }

                            }

                        }
                    }


                }



            return PositionsList;
        }

        /// <summary>
        /// These are two 45° rows of 14 trees each. The first covers x 0–390 with z 130–520. The
        /// second covers x 100–490 with z 30–420.
        /// </summary>
        public List<Vector3> GenerateTreeRows()
        {
            List<Vector3> PositionsList = new List<Vector3>();
            {
                Vector3 pos;
                int z = 100;
                for (int x = 000; x < 400; x += 30)
                {
                    z += 30;
                    pos = new Vector3(x, 0, z);

                    pos.Y = RocketMap.GameTerrain.GetAccurateHeight(ref pos);
                    PositionsList.Add(pos);
                }
                z = 0;

                for (int x = 100; x < 500; x += 30)
                {
                    z += 30;
                    pos = new Vector3(x, 0, z);
                    pos.Y = RocketMap.GameTerrain.GetAccurateHeight(ref pos);
                    PositionsList.Add(pos);
                }
            }
            return PositionsList;
        }




        /// <summary>
        /// Camera is only set in DrawTrees, so before the first draw the active list stays empty.
        /// </summary>
        public void DetermineActiveGridSquares()
        {
            ActiveSquares.Clear();

            if (Camera != null)
            {
                for (int x = 0; x < 8; x++)
                {
                    for (int z = 0; z < 8; z++)
                    {
                        if (Boxes[x, z].Intersects(Camera.TreeFrustum))
                        {
                            ActiveSquares.Add(new Point(x, z));
                        }
                    }
                }
            }

            if (UseFirstBuffer)
                SquareArray2 = ActiveSquares.ToArray();
            else
                SquareArray1 = ActiveSquares.ToArray();
        }

        public void DrawTreeInstances(AvatarCamera Camera)
        {
            TreeModel.DrawInstances(AllTrees, ref Camera.View, ref Camera.Projection, ref Identity, ref Camera.Position);
            StumpModel.DrawInstances(AllStumps, ref Camera.View, ref Camera.Projection, ref Identity, ref Camera.Position);
        }
        /// <summary>
        /// Pass one draws texels with alpha ≥ 200, opaque and with depth writes on. Pass two blends
        /// texels with alpha &lt; 200 over them, with depth writes off, so soft edges don't hide
        /// what lies behind.
        /// </summary>
        public void DrawTrees(AvatarCamera Camera)
        {
            this.Camera = Camera;
            // This is reset on every call, so a null billboardManager disables billboards only for
            // this frame.
            DrawBillboards = true;
            if (TreeWorlds != null)
            {

                Game1.graphics.GraphicsDevice.RenderState.AlphaTestEnable = true;
                Game1.graphics.GraphicsDevice.RenderState.ReferenceAlpha = 200;
                Game1.graphics.GraphicsDevice.RenderState.AlphaFunction = CompareFunction.GreaterEqual;

                DrawTreeInstances(Camera);

                
                if (DrawBillboards)
                    if (RocketMap.billboardManager != null)
                        RocketMap.billboardManager.DrawBillBoardPass();
                    else
                        DrawBillboards = false;
                    

                Game1.graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
                Game1.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;

                Game1.graphics.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                Game1.graphics.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;

                Game1.graphics.GraphicsDevice.RenderState.AlphaTestEnable = true;
                Game1.graphics.GraphicsDevice.RenderState.AlphaFunction = CompareFunction.Less;
                Game1.graphics.GraphicsDevice.RenderState.ReferenceAlpha = 200;

                DrawTreeInstances(Camera);

                // The buffer flips once per draw, after both passes have run.
                UseFirstBuffer = !UseFirstBuffer;

                if (DrawBillboards)
                    RocketMap.billboardManager.DrawBillBoardPass();

                // This restores render state so later draws are neither blended nor alpha-tested
                // and do write depth.
                Game1.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
                Game1.graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
                Game1.graphics.GraphicsDevice.RenderState.AlphaTestEnable = false;
            }
        }
    }
}
