using System.Reflection;
using Avatar_Jetpack;
using Avatar_Jetpack.GameScreens.MenuScreens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using TeltaRix;

namespace ExcapeFromJerseyShore.Tests
{
    /// <summary>
    /// Ways through the menus for the menu tests.
    /// </summary>
    static class MenuSteps
    {
        /// <summary>Lets a fade end, leaves the screens above the main menu, and enters it from the intro if need be.</summary>
        public static void ToMainMenu(this GameFixture game)
        {
            // Both pads are set up before anything is pressed, so a press from either player can
            // be read from here on.
            GameFixture.Pad(PlayerIndex.One);
            GameFixture.Pad(PlayerIndex.Two);
            // Waits up to 80 frames for a running fade to end before the screen stacks are
            // changed.
            game.Frames(80, () => !Fading());
            game.Run(() =>
            {
                // The bottom screen is never popped, so a stack holding only the intro stays on
                // the intro.
                while (Game1.GameScreenStack.Count > 1 && Game1.GameScreenStack.Peek() != Game1.MainMenuScreen)
                    Game1.LastScreen();
                // Unwinds the menu screens down to the bottom one.
                while (MenuScreen.MenuScreenStack.Count > 1)
                    MenuScreen.LastScreen();
            });
            // Only the intro can be left on top here, and Start then fades into the main menu.
            if (game.Run(() => Game1.GameScreenStack.Peek() == Game1.Introscreen))
            {
                game.Press(Buttons.Start);
                game.Frames(80, () => !Fading());
            }
        }

        /// <summary>Whether the fade between screens is running (a private flag; read, never driven).</summary>
        public static bool Fading()
        {
            // The field is static, so it is read with a null target. If it is renamed, GetField
            // returns null and this throws.
            return (bool)typeof(FadeTransition).GetField("TransitionActive", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        /// <summary>Moves the top menu screen's choice to the option with the d-pad (without passing an end).</summary>
        public static void MoveTo(this GameFixture game, int option)
        {
            // Counts presses from the current choice. Going from 1 to 3 presses down twice, so the
            // list never has to wrap.
            int at = game.Run(() => (int)Options(MenuScreen.MenuScreenStack.Peek()).OptionSelected());
            for (; at < option; at++)
                game.Press(Buttons.DPadDown);
            for (; at > option; at--)
                game.Press(Buttons.DPadUp);
        }

        /// <summary>Moves to the option and presses A; returns the menu's new top screen.</summary>
        public static GameScreen Choose(this GameFixture game, int option)
        {
            game.MoveTo(option);
            game.Press(Buttons.A);
            return game.Run(() => MenuScreen.MenuScreenStack.Peek());
        }

        /// <summary>The screen's own option list (a private field; read, never driven).</summary>
        public static MenuScreenOptionManger Options(GameScreen screen)
        {
            return (MenuScreenOptionManger)Field(screen, "MenuOptions");
        }

        /// <summary>A field the game keeps to itself (read, never driven).</summary>
        public static object Field(object owner, string name)
        {
            // A private field declared only on a base type is not found this way, and a missing
            // name throws on the null FieldInfo.
            return owner.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }
    }
}
