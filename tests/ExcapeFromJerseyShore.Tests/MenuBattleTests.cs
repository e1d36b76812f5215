/*
 * Watches the archer battle behind the main menu. It waits for two new arrows to appear in
 * MenuBowGame.Arrows and checks that they were aimed at different players. It then waits for both
 * arrows to leave the list and checks that each one came down on its target's side, near the
 * terrain height.
 */
using System.Collections.Generic;
using System.Linq;
using Avatar_Jetpack;
using Microsoft.Xna.Framework;
using Xunit;

namespace ExcapeFromJerseyShore.Tests
{
    public class MenuBattleTests
    {
        readonly GameFixture game = GameFixture.Instance;

        [Fact]
        public void TheArchersShootAtEachOtherAndTheirArrowsGoWhereTheyLand()
        {
            game.ToMainMenu();
            List<Arrow> earlier = game.Run(() => MenuBowGame.Arrows.ToList());
            // Arrows already in the air are excluded, so only the two fired after this point
            // count.
            Assert.True(game.Frames(120, () => MenuBowGame.Arrows.Except(earlier).Count() == 2));
            Arrow[] fired = game.Run(() => MenuBowGame.Arrows.Except(earlier).ToArray());
            Vector3[] from = fired.Select(arrow => arrow.Position).ToArray();
            Vector3 one = _3DGameManager.Player1.Position, two = _3DGameManager.Player2.Position;
            // Each arrow's target is taken as the player farther from where it started.
            Vector3[] targets = from.Select(start => Vector3.Distance(start, one) < Vector3.Distance(start, two) ? two : one).ToArray();
            // Different targets mean each archer shot at the other, not both at the same player.
            Assert.NotEqual(targets[0], targets[1]);

            // An arrow leaves the list once it has landed, so its last Position is where it came
            // to rest.
            Assert.True(game.Frames(600, () => !MenuBowGame.Arrows.Intersect(fired).Any()));
            for (int i = 0; i < 2; i++)
            {
                Vector3 landed = fired[i].Position;
                float ground = game.Run(() => RocketMap.GameTerrain.GetAccurateHeight(ref landed));
                // The arrow must stop at or below the ground by at most one step of its final,
                // downward velocity.
                Assert.InRange(landed.Y, ground + fired[i].Velocity.Y, ground);
                // A positive dot product means the arrow travelled toward its target.
                Assert.True(Vector3.Dot(landed - from[i], targets[i] - from[i]) > 0);
            }
        }
    }
}
