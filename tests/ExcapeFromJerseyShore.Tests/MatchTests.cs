/*
 * Plays a whole match against the AI, firing only on player one's turns, until player one has lost
 * all three rings. It then checks that the game-over screen and the pause menu both lead back to
 * the menu's SelectTypeScreen. The loops read state through game.Run and advance with Updates.
 * Each loop is bounded by Player2.NumArrows, which keeps falling as the AI fires, so the test
 * cannot loop forever. Trial mode is turned off for the long stretch so that running out of arrows
 * does not stop play.
 */
using Avatar_Jetpack;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static ExcapeFromJerseyShore._3DGameManager;

namespace ExcapeFromJerseyShore.Tests
{
    public class MatchTests
    {
        readonly GameFixture game = GameFixture.Instance;

        [Fact]
        public void ArrowsFlyTurnsPassHitsCostRingsUntilGameOverAndPauseQuits()
        {
            // Difficulty 1 is the middle setting.
            game.StartMatchAgainstTheAi(1);
            Assert.Equal(GameState.Player1Turn, game.Run(() => CurrentGameState));

            game.Fire();
            Arrow arrow = game.Run(() => ActiveArrow);
            Vector3 from = arrow.Position;
            Assert.Equal(GameState.ArrowFiring, game.Run(() => CurrentGameState));
            // The first shot must climb more than 5 units and travel more than 30 within 100
            // updates.
            Assert.True(game.Updates(100, () => arrow.Position.Y > from.Y + 5 && Vector3.Distance(arrow.Position, from) > 30));
            Assert.True(game.Updates(1000, () => !arrow.InMotion));
            Assert.True(game.Updates(200, () => CurrentGameState == GameState.Player2Turn));
            Assert.True(game.Updates(200, () => CurrentGameState == GameState.ArrowFiring && ActiveArrow != null));
            // After one shot each, both quivers are expected to hold 4.
            Assert.Equal(new[] { 4, 4 }, game.Run(() => new[] { Player1.NumArrows, Player2.NumArrows }));

            MatchSteps.Trial = false;
            try
            {
                // Player one fires each time the turn comes back, until a hit costs player one a
                // ring.
                while (game.Run(() => Player1.NumRings == 3 && Player2.NumArrows > -20))
                {
                    game.Updates(1000, () => CurrentGameState == GameState.Player1Turn || Player1.NumRings < 3);
                    if (game.Run(() => Player1.NumRings == 3))
                        game.Fire();
                }
                Assert.Equal(new[] { 2, 3 }, game.Run(() => new[] { Player1.NumRings, Player2.NumRings }));
                // The ring was lost because player two's last arrow hit inside player one's
                // bounds.
                Assert.NotEqual(ContainmentType.Disjoint, game.Run(() => Player1.Bounds.Contains(Player2.LastArrowHitPosition)));

                // The loop continues until all of player one's rings are gone. The cap of -40
                // arrows bounds it.
                while (game.Run(() => CurrentGameState != GameState.GameOver && Player2.NumArrows > -40))
                {
                    game.Updates(1000, () => CurrentGameState == GameState.Player1Turn || CurrentGameState == GameState.GameOver);
                    if (game.Run(() => CurrentGameState == GameState.Player1Turn))
                        game.Fire();
                }
                Assert.Equal(new[] { 0, 3 }, game.Run(() => new[] { Player1.NumRings, Player2.NumRings }));
            }
            finally
            {
                MatchSteps.Trial = true;
            }
            // Two frames let the game-over screen settle before A is taken as the choice to leave.
            game.Frames(2);
            game.Press(Buttons.A);
            Assert.True(game.Updates(100, () => Game1.GameScreenStack.Peek() == Game1.MainMenuScreen));
            Assert.Same(MenuScreen.SelectTypeScreen, game.Run(() => MenuScreen.MenuScreenStack.Peek()));

            game.StartMatchAgainstTheAi(0);
            // Start pauses, and B resumes the turn. Start followed by A then quits to the menu.
            game.Press(Buttons.Start);
            Assert.Equal(GameState.Pause, game.Run(() => CurrentGameState));
            game.Press(Buttons.B);
            Assert.Equal(GameState.Player1Turn, game.Run(() => CurrentGameState));
            game.Press(Buttons.Start);
            game.Press(Buttons.A);
            Assert.True(game.Updates(100, () => Game1.GameScreenStack.Peek() == Game1.MainMenuScreen));
            Assert.Same(MenuScreen.SelectTypeScreen, game.Run(() => MenuScreen.MenuScreenStack.Peek()));
        }
    }
}
