using System;
using System.IO;
using Avatar_Jetpack;
using Avatar_Jetpack.GameScreens.MenuScreens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace ExcapeFromJerseyShore.Tests
{
    public class MenuRuleTests
    {
        readonly GameFixture game = GameFixture.Instance;

        [Fact]
        public void MenuOptionsWrapPastEitherEnd()
        {
            game.ToMainMenu();
            game.MoveTo(0);
            // From the first option, up wraps to the fifth, and down from the fifth wraps back to
            // the first.
            game.Press(Buttons.DPadUp);
            Assert.Equal(MenuScreenOptionManger.GenericOptions.FifthOption, Selected());
            game.Press(Buttons.DPadDown);
            Assert.Equal(MenuScreenOptionManger.GenericOptions.FirstOption, Selected());
        }

        [Fact]
        public void FadesChangeTheScreenOnceAtTheirDarkestAndClear()
        {
            game.ToMainMenu();
            // Back on the main menu fades out to the intro, leaving one screen on the stack. Start
            // on the intro fades in to the main menu, leaving two.
            game.Press(Buttons.Back);
            AfterTheFade(Game1.Introscreen, 1);
            game.Press(Buttons.Start);
            AfterTheFade(Game1.MainMenuScreen, 2);
        }

        [Fact]
        public void TheRulesScreenDrawsInTheMenusBatchAndBLeavesIt()
        {
            game.ToMainMenu();
            game.Run(() => MenuScreen.ChangeScreen(new GameRulesScreen()));
            // One drawn frame is enough to show that the rules screen draws inside the menu's
            // sprite batch without throwing.
            game.Frames(1);
            game.Press(Buttons.B);
            Assert.Same(MenuScreen.MMScreen, game.Run(() => MenuScreen.MenuScreenStack.Peek()));
        }

        [Fact]
        public void TheBuyScreenIsTheMarketplaceWhenSignedInElseTheSignIn()
        {
            TextWriter console = Console.Out;
            StringWriter shown = new StringWriter();
            Console.SetOut(shown);
            try
            {
                game.Run(() => Game1.TheStore.ActivateBuyScreen(PlayerIndex.One));
                Assert.Contains("[Guide] Marketplace for player One", shown.ToString());
                game.Run(() => Game1.TheStore.ActivateBuyScreen(PlayerIndex.Two));
                Assert.Contains("[Guide] Sign in", shown.ToString());
                Guide.IsTrialMode = false;
                shown.GetStringBuilder().Clear();
                game.Run(() => Game1.TheStore.ActivateBuyScreen(PlayerIndex.One));
                // Outside trial mode, nothing is shown at all.
                Assert.Equal("", shown.ToString());
            }
            finally
            {
                Guide.IsTrialMode = true;
                Console.SetOut(console);
            }
        }

        MenuScreenOptionManger.GenericOptions Selected()
        {
            return game.Run(() => MenuSteps.Options(MenuScreen.MMScreen).OptionSelected());
        }

        /// <summary>The press's two frames took the fade partway up; the screen changes when it is dark, then it clears.</summary>
        void AfterTheFade(GameScreen next, int screens)
        {
            int frames = 0;
            // The counter grows on every frame checked, including the one where the screen
            // changes.
            Assert.True(game.Frames(60, () => ++frames > 0 && Game1.GameScreenStack.Peek() == next));
            // The change must come 30 to 40 frames after the press, at the darkest point of the
            // fade.
            Assert.InRange(frames, 30, 40);
            Assert.True(game.Frames(60, () => !MenuSteps.Fading()));
            Assert.Same(next, game.Run(() => Game1.GameScreenStack.Peek()));
            // The fade must have changed the stack only once: one screen after the intro, two
            // after the main menu.
            Assert.Equal(screens, game.Run(() => Game1.GameScreenStack.Count));
        }
    }
}
