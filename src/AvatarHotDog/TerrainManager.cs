/*
 * Loads the terrain shader and textures into a new Terrain, places it with a world matrix built
 * from TerrainPosition, and answers height queries by reading terrain.heightMap. LoadTerrain has
 * to run before UpdatePosition, Draw or either height method, because they all use the terrain it
 * creates. UpdatePosition shifts TerrainPosition from keyboard state on each call and rebuilds the
 * same world matrix, keeping terrainHeight equal to the negated Y offset.
 */
using TerrainLOD.Components;
using static ExcapeFromJerseyShore.Game1;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Avatar_Jetpack;


namespace AvatarHotDog
{
    public class TerrainManager
    {
        public Terrain terrain;

        Texture2D sandTexture;
        Texture2D grassTexture;
        Texture2D rockTexture;
        Texture2D snowTexture;

        Effect gridEffect;
        Texture2D displacementTexture;
        Texture2D displacementNormal;

        #region Override Keys
        /// <summary>
        /// Offset applied to the terrain world matrix; it starts at the origin and changes only
        /// through UpdatePosition.
        /// </summary>
        private Vector3 TerrainPosition = Vector3.Zero;
        #endregion


        public float FogDistance = 180f;
        public float terrainHeight = 0;

        public void LoadTerrain(ContentManager Content, GraphicsDeviceManager Graphics, int MapType)
        {
            gridEffect = Content.Load<Effect>("Terrain/Terrain");
            displacementTexture = Content.Load<Texture2D>("Terrain/CraterIsland");
            displacementNormal = Content.Load<Texture2D>("Terrain/grassNormal");
            sandTexture = Content.Load<Texture2D>("Terrain/newSand");
            grassTexture = Content.Load<Texture2D>("Terrain/grassTexture");
            rockTexture = Content.Load<Texture2D>("Terrain/newGrass"); //Newgrass
            snowTexture = Content.Load<Texture2D>("Terrain/rock"); //Rock

            terrain = new Terrain();

            terrain.FogDistance = FogDistance;

            terrain.LoadGraphicsContent(Graphics.GraphicsDevice, gridEffect,
                                    displacementTexture,
                                    displacementNormal,
                                    sandTexture,
                                    grassTexture,
                                    rockTexture,
                                    snowTexture);

            // Scale 1 leaves the world matrix a pure translation to TerrainPosition with forward
            // and up axes; terrainHeight mirrors the Y offset with its sign flipped.
            terrain.TerrainWorld = Matrix.CreateScale(1f) * Matrix.CreateWorld(TerrainPosition, Vector3.Forward, Vector3.Up); 
            terrainHeight = -TerrainPosition.Y;
        }

        public void UpdatePosition()
        {
            // Each axis uses if/else if, so when both keys of a pair are held only the first one
            // listed applies; X moves 0.05 per call, while Z and Y move 0.1.
            if (GameHelper.KS.IsKeyDown(Keys.Up)) { TerrainPosition.X -= 0.05f; }
            else if (GameHelper.KS.IsKeyDown(Keys.Down)) { TerrainPosition.X += 0.05f; }

            if (GameHelper.KS.IsKeyDown(Keys.Left)) { TerrainPosition.Z += 0.1f; }
            else if (GameHelper.KS.IsKeyDown(Keys.Right)) { TerrainPosition.Z -= 0.1f; }

            if (GameHelper.KS.IsKeyDown(Keys.W)) { TerrainPosition.Y += 0.1f;  }
            else if (GameHelper.KS.IsKeyDown(Keys.S)) { TerrainPosition.Y -= 0.1f;  }

            terrain.TerrainWorld = Matrix.CreateScale(1f) * Matrix.CreateWorld(TerrainPosition, Vector3.Forward, Vector3.Up);
            terrainHeight = -TerrainPosition.Y;
        }

        public void Draw(AvatarCamera Camera)
        {
            terrain.Draw(Camera);
        }

        public float GetHeight(ref Vector3 Pos)
        {
            // Pos is read directly as heightmap cells, row by Z and column by X, clamped to 1..255
            // and then truncated; for example Z = -4, X = 300 reads [1, 255].
            return terrain.heightMap[(int)MathHelper.Clamp(Pos.Z, 1, 255), (int)MathHelper.Clamp(Pos.X, 1, 255)];
        }

        public float GetAccurateHeight(ref Vector3 Position)
        {
            // At Y of -1 or below the method returns 0. Otherwise it blends cell (Z, X) with the
            // diagonal cell (Z+1, X+1), using the mean of the two fractional parts as the weight:
            // at X = 10.4, Z = 20.2 the weight is 0.3, giving heightMap[20,10] plus 0.3 of the gap
            // to heightMap[21,11].
            if (Position.Y > -1)
            {
                float dx = Position.X - (int)Position.X;
                float dz = Position.Z - (int)Position.Z;
                float inter = (dx + dz) / 2;
                float x1 = terrain.heightMap[(int)MathHelper.Clamp(Position.Z, 0, 255), (int)MathHelper.Clamp(Position.X, 0, 255)];
                float x2 = terrain.heightMap[(int)MathHelper.Clamp(Position.Z + 1, 0, 255), (int)MathHelper.Clamp(Position.X + 1, 0, 255)];
                return MathHelper.Lerp(x1, x2, inter);
            }
            return 0;
        }
    }
}
