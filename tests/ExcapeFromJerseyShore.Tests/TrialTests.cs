/*
 * Checks that running out of arrows in an AI match, and finishing a ten-shot classic match between
 * two pads, each lead to a trial screen where X shows text containing the marketplace prompt,
 * without leaving that screen.
 */
using Avatar_Jetpack;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static ExcapeFromJerseyShore._3DGameManager;

namespace ExcapeFromJerseyShore.Tests
{
    public class TrialTests
    {
        readonly GameFixture game = GameFixture.Instance;

        [Fact]
        public void ArrowsRunOutIntoTheTrialScreensWhereXShowsTheMarketplace()
        {
            game.StartMatchAgainstTheAi(2);
            for (int shot = 0; shot < 5; shot++)
            {
                // Checked before every shot, so running out early, before the fifth shot, fails
                // the test.
                Assert.NotEqual(GameState.OutOfArrows, game.Run(() => CurrentGameState));
                game.Fire();
            }
            // The state change may lag the last shot, so this allows up to ten updates.
            Assert.True(game.Updates(10, () => CurrentGameState == GameState.OutOfArrows));
            Assert.Contains("[Guide] Marketplace", game.PressAndRead(Buttons.X));
            Assert.True(MatchSteps.Trial);
            Assert.Equal(GameState.OutOfArrows, game.Run(() => CurrentGameState));

            game.ToMainMenu();
            game.Choose(1);
            game.Choose(1);
            game.Press(PlayerIndex.Two, Buttons.Start);
            game.Choose(0);
            Assert.True(game.Updates(100, () => Game1.GameScreenStack.Peek() == Game1.ClassicGame));
            for (int shot = 0; shot < 10; shot++)
            {
                int steady = 0;
                // Steady counts consecutive updates on which the tutorial is drawn and drops back
                // to zero on any update where it isn't, so the wait ends only after 31 drawn
                // updates in a row, within at most 3000 updates.
                Assert.True(game.Updates(3000, () => (steady = (bool)Classic("ActiveTutorial", "Draw") ? steady + 1 : 0) > 30));
                PlayerIndex who = game.Run(() => (bool)Classic("FirstPlayerTurn")) ? PlayerIndex.One : PlayerIndex.Two;
                game.Press(who, Buttons.A);
                // Both players pull the stick down by 0.7; player one tilts it right and player
                // two tilts it left.
                MatchSteps.Stick(who, who == PlayerIndex.One ? 0.7f : -0.7f, -0.7f);
                // The predicate is never true, so this just runs 25 updates between the two A
                // presses.
                game.Updates(25, () => false);
                game.Press(who, Buttons.A);
            }
            Assert.True(game.Updates(3000, () => (bool)Classic("Paused") && Classic("currentPauseState").ToString() == "HowToPlay"));
            Assert.Contains("[Guide] Marketplace", game.PressAndRead(Buttons.X));
            Assert.True(MatchSteps.Trial);
            Assert.Equal("HowToPlay", game.Run(() => Classic("currentPauseState").ToString()));
            game.Press(Buttons.A);
        }

        /// <summary>A private field of the classic match (read, never driven), or a field of that field.</summary>
        static object Classic(params string[] path)
        {
            // Each name in path steps one level deeper from the classic match, so
            // Classic("ActiveTutorial", "Draw") reads the match's ActiveTutorial, then that
            // object's Draw. An empty path returns the match itself.
            object value = Game1.ClassicGame;
            foreach (string name in path)
                value = MenuSteps.Field(value, name);
            return value;
        }
    }
}
