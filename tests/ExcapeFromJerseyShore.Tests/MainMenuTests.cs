/*
 * Drives the main menu through the shared GameFixture. Each of the five options must push its
 * expected menu screen, and B or Back must pop it so MMScreen is on top again. The third option
 * opens TrialScreen while Guide.IsTrialMode is set and HSScreen once it is cleared. The flag is
 * flipped inside try/finally, so later tests still start in trial mode.
 */
using Avatar_Jetpack;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace ExcapeFromJerseyShore.Tests
{
    public class MainMenuTests
    {
        readonly GameFixture game = GameFixture.Instance;

        [Fact]
        public void EachChoiceReachesItsScreenBackReturnsAndQuitEndsTheGame()
        {
            game.ToMainMenu();
            Assert.Same(MenuScreen.SelectTypeScreen, game.Choose(0));
            BackTo(Buttons.B);
            Assert.Same(MenuScreen.classicSelectTypeScreen, game.Choose(1));
            BackTo(Buttons.Back);
            Assert.Same(MenuScreen.TrialScreen, game.Choose(2));
            BackTo(Buttons.B);
            Guide.IsTrialMode = false;
            try
            {
                Assert.Same(MenuScreen.HSScreen, game.Choose(2));
                BackTo(Buttons.Back);
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
            Assert.Same(MenuScreen.SBScreen, game.Choose(3));
            BackTo(Buttons.B);

            bool exiting = false;
            // The handler cancels the exit, so the shared game keeps running for the other tests.
            // Only the raising of Exiting is recorded.
            GameFixture.Game.Exiting += (sender, e) => { exiting = true; e.Cancel = true; };
            game.Choose(4);
            // Quitting must raise Exiting within five frames. Game1.HSManager is expected to be
            // null once it has.
            Assert.True(game.Frames(5, () => exiting));
            Assert.Null(Game1.HSManager);
        }

        void BackTo(Buttons button)
        {
            game.Press(button);
            Assert.Same(MenuScreen.MMScreen, game.Run(() => MenuScreen.MenuScreenStack.Peek()));
        }
    }
}
