/*
 * Checks that pressing Start on the loaded intro screen moves the game to the main menu, with the
 * main-menu screen on top of the menu stack.
 */
using Avatar_Jetpack;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace ExcapeFromJerseyShore.Tests
{
    public class StartTests
    {
        readonly GameFixture game = GameFixture.Instance;

        [Fact]
        public void StartFadesFromTheIntroToTheMainMenu()
        {
            Assert.True(game.Run(() => Game1.EverythingLoaded && Game1.GameScreenStack.Peek() == Game1.Introscreen));
            game.Press(Buttons.Start);
            // The change is not expected on the next frame, so this waits up to 300 frames for the
            // menu to reach the top.
            Assert.True(game.Frames(300, () => Game1.GameScreenStack.Peek() == Game1.MainMenuScreen));
            Assert.Same(MenuScreen.MMScreen, game.Run(() => MenuScreen.MenuScreenStack.Peek()));
        }
    }
}
