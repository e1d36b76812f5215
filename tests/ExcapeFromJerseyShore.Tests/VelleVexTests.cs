/*
 * Checks that on the screen Choose(3) returns, left and right move the selected box and up and
 * down step through its screenshots. The helpers read the box manager's private fields inside
 * game.Run.
 */
using System.Collections;
using Avatar_Jetpack;
using Avatar_Jetpack.GameScreens.MenuScreens;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace ExcapeFromJerseyShore.Tests
{
    public class VelleVexTests
    {
        readonly GameFixture game = GameFixture.Instance;

        [Fact]
        public void LeftAndRightChangeTheBoxUpAndDownItsScreenshot()
        {
            game.ToMainMenu();
            Assert.Same(MenuScreen.SBScreen, game.Choose(3));
            // The manager is read once and reused, so every later read looks at this same object.
            object boxes = game.Run(() => MenuSteps.Field(MenuScreen.SBScreen, "BoxManager"));
            int box = Box(boxes);

            game.Press(Buttons.DPadLeft);
            // Moving to another box is expected to start on screenshot 0.
            Assert.Equal(box + 1, Box(boxes));
            Assert.Equal(0, Shown(boxes));
            game.Press(Buttons.DPadUp);
            Assert.Equal(1, Shown(boxes));
            game.Press(Buttons.DPadDown);
            Assert.Equal(0, Shown(boxes));
            game.Press(Buttons.DPadRight);
            Assert.Equal(box, Box(boxes));
            game.Press(Buttons.B);
        }

        int Box(object boxes)
        {
            return game.Run(() => (int)MenuSteps.Field(boxes, "selectedIndex"));
        }

        int Shown(object boxes)
        {
            int box = Box(boxes);
            // Reads the selected index in its own call, then indexes the Boxes list with it, so it
            // always reports the screenshot of the currently selected box.
            return game.Run(() => ((BoxArtObject)((IList)MenuSteps.Field(boxes, "Boxes"))[box]).screenShotIndex);
        }
    }
}
