/*
 * Places two onlookers, one near each player. Each update turns them toward the flying arrow, or
 * toward the opposite player when no arrow flies. When an arrow stops within 30 horizontal units
 * of the opposite player, they switch to a laughing animation for a while. Load must run first,
 * once terrain and player positions exist; Update keeps the arrow's flight state across calls, and
 * Draw chooses the animation from the laugh countdown.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Avatar_Jetpack;

namespace ExcapeFromJerseyShore
{
    /// <summary>
    /// Two onlookers, one beside each player: they watch the arrow fly and laugh when it lands near the other side.
    /// </summary>
    public class StandAvatars
    {
        /// <summary>
        /// In every array index i is one side, and 1 - i is always the other side.
        /// </summary>
        Vector3[] Sides = new Vector3[2];
        Vector3[] Positions = new Vector3[2];
        float[] Rotations = new float[2];
        int[] LaughCount = new int[2];
        AvatarRenderer[] Renderers = new AvatarRenderer[2];

        Vector3 LastArrowPosition;
        bool ArrowFlying;

        public void Load(ContentManager Content)
        {
            Sides[0] = BoPlayer.Player1Position;
            Sides[1] = BoPlayer.Player2Position;

            for (int i = 0; i < 2; i++)
            {
                Vector3 toOther = Vector3.Normalize(Sides[1 - i] - Sides[i]);
                // For a player facing +Z, Cross((0,0,1),(0,1,0)) = (-1,0,0), so the onlooker
                // stands 15 units toward the other player and 8 units along -X.
                Positions[i] = Sides[i] + toOther * 15f + Vector3.Cross(toOther, Vector3.Up) * 8f;
                // Snaps the height to the terrain so the avatar stands on the ground.
                Positions[i].Y = RocketMap.GameTerrain.GetAccurateHeight(ref Positions[i]);
                // Atan2(X, Z) gives the yaw about the up axis, with zero facing +Z.
                Rotations[i] = (float)Math.Atan2(toOther.X, toOther.Z);
                Renderers[i] = new AvatarRenderer(AvatarDescription.CreateRandom(), true);
            }
        }

        public void Update(Arrow activeArrow)
        {
            bool flying = activeArrow != null && activeArrow.InMotion;
            if (flying)
                LastArrowPosition = activeArrow.Position;

            for (int i = 0; i < 2; i++)
            {
                //just landed near the other side?
                if (ArrowFlying && !flying &&
                    new Vector2(LastArrowPosition.X - Sides[1 - i].X, LastArrowPosition.Z - Sides[1 - i].Z).Length() < 30f)
                {
                    // Laughs for 300 updates, counted down below.
                    LaughCount[i] = 300;
                }
                LaughCount[i]--;

                //face the arrow while it flies, otherwise the other side
                Vector3 look = (flying ? LastArrowPosition : Sides[1 - i]) - Positions[i];
                // WrapAngle keeps the gap within [-pi, pi] so the turn takes the short way. Each
                // update closes 10% of the remaining gap: a 1 rad gap turns 0.1, then 0.09.
                Rotations[i] += MathHelper.WrapAngle((float)Math.Atan2(look.X, look.Z) - Rotations[i]) * 0.1f;
            }
            // Kept for the next update, so a landing (flying, then not) is seen only once.
            ArrowFlying = flying;
        }

        public void Draw(AvatarCamera Camera)
        {
            for (int i = 0; i < 2; i++)
            {
                AvatarAnimation animation = (LaughCount[i] > 0) ? GlobalAvatarAnimations.Laugh : GlobalAvatarAnimations.Stand;

                Renderers[i].World = Matrix.CreateScale(5f) * Matrix.CreateRotationY(Rotations[i]) * Matrix.CreateTranslation(Positions[i]);
                Renderers[i].View = Camera.View;
                Renderers[i].Projection = Camera.Projection;
                Renderers[i].Draw(animation.BoneTransforms, animation.Expression);
            }
        }
    }
}
