/*
 * Scatters grass around both players and builds one billboard vertex set per cell of a 4x4 grid,
 * then draws the tree billboards. Each player gets frequency × 300 random spots within about 30
 * units on X and Z. Each spot is placed on the terrain height and filed into the cell of its X and
 * Z. All sixteen cell lists are rebuilt on every call.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace AvatarHotDog
{
    public partial class BillboardManager
    {
        /// <summary>
        /// Grass spots on the terrain around the two players, sorted into the 128-unit grass cells.
        /// </summary>
        private void GenerateGrassPositions(int frequency, Vector3 player1Position, Vector3 player2Position)
        {
            Random randomNumbers = new Random();

            // Every cell list is replaced, so grass from an earlier call does not carry over.
            for (int x = 0; x < 4; x++)
                for (int z = 0; z < 4; z++)
                    GrassListGrid[x, z] = new List<Vector3>();

            foreach (Vector3 player in new[] { player1Position, player2Position })
            {
                // Frequency 2 gives 600 spots per player, 1200 in all; zero or a negative
                // frequency adds none, and the cells stay empty.
                for (int i = 0; i < frequency * 300; i++)
                {
                    // Next's upper bound is exclusive, so each offset falls in [-30, 29.99] units.
                    Vector3 grass = new Vector3(player.X + randomNumbers.Next(-3000, 3000) / 100f, 0, player.Z + randomNumbers.Next(-3000, 3000) / 100f);
                    grass.Y = terrain.GetAccurateHeight(ref grass);
                    // A spot at X 129 lands in cell 1 (129/128 ≈ 1.01). A spot at X -5 lands in
                    // cell 0 and one at X 600 in cell 3, because of the clamp.
                    GrassListGrid[(int)MathHelper.Clamp(grass.X / 128, 0, 3), (int)MathHelper.Clamp(grass.Z / 128, 0, 3)].Add(grass);
                }
            }

            for (int x = 0; x < 4; x++)
                for (int z = 0; z < 4; z++)
                    CreateBillboardVerticesFromList(ref grassVertexBuffer[x, z], ref grassVertexDeclaration[x, z], GrassListGrid[x, z]);
        }

        private void DrawTreeBillboards()
        {
            SetRenderStates();
            // xScale 10 is the size given to the tree billboards.
            bbEffect.Parameters["xScale"].SetValue(10f);
            bbEffect.Parameters["xBillboardTexture"].SetValue(treeTexture);
            SetBuffersAndDraw(ref treeVertexBuffer, ref treeVertexDeclaration);
            ResetRenderState();
        }
    }
}
