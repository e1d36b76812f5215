/*
 * Runs the menu's background archery scene. Two AI archers facing each other add shots to a shared
 * static arrow list, which this class steps through wind and collision each frame and draws along
 * with the flags. Update moves both archers, which may add arrows, before stepping the arrows.
 * LoadContent must run before DrawFlags.
 */
namespace ExcapeFromJerseyShore
{
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Media;
    using Microsoft.Xna.Framework.Net;
    using System.Xml.Serialization;
    using TeltaRix;
    using Avatar_Jetpack;

    public class MenuBowGame
    {
        MenuBowPlayer Player1, Player2;
        List<Matrix> AllFlags;
        /// <summary>
        /// Static so MenuBowPlayer can add shots directly; constructing a new game replaces it,
        /// dropping earlier arrows.
        /// </summary>
        public static List<Arrow> Arrows;

        public MenuBowGame()
        {
            //Instances
            Player1 = new MenuBowPlayer(true);
            Player2 = new MenuBowPlayer(false);
            Arrows = new List<Arrow>();
        }

        public void LoadContent()
        {
            // AllFlags is the same list object as Player1Flags, so AddRange grows that list too,
            // and each further call appends Player2Flags again.
            AllFlags = _3DGameManager.Player1Flags;
            AllFlags.AddRange(_3DGameManager.Player2Flags);
        }

        public void Update()
        {
            Player2.Update();
            Player1.Update();
            UpdateArrows();
        }

        public void DrawFlags(AvatarCamera Camera)
        {
            for (int d = 0; d < AllFlags.Count; d++)
            {
                foreach (ModelMesh mesh in GlobalResourceLibrary.FlagModel.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.EnableDefaultLighting();
                        effect.LightingEnabled = true;
                        effect.PreferPerPixelLighting = true;
                        effect.World = AllFlags[d];
                        effect.View = Camera.View;
                        effect.Projection = Camera.Projection;
                    }
                    mesh.Draw();
                }
            }
        }

        public void Draw(AvatarCamera Camera)
        {           
            Player1.Draw3D(Camera);
            Player2.Draw3D(Camera);
            for (int i = 0; i < Arrows.Count; i++)
            {
                Arrows[i].Draw(Camera);
            }
        }

        public void UpdateArrows()
        {
            for (int i = 0; i < Arrows.Count; i++)
            {
                Arrows[i].Update(_3DGameManager.WindVelocity, 1);

                if (CheckCollision(Arrows[i]))
                {
                    // Stepping i back keeps the element that shifts into slot i from being
                    // skipped.
                    Arrows.RemoveAt(i);
                    i--;
                }
            }
        }

        public bool CheckCollision(Arrow arrow)
        {
            if (HouseModelManager.CheckCollision(ref arrow.Position))
                return true;

            // An arrow also counts as hit once the terrain height at its position is above it.
            if (RocketMap.GameTerrain.GetAccurateHeight(ref arrow.Position) > arrow.Position.Y)
                return true;

            return false;
        }
    
    }
}
