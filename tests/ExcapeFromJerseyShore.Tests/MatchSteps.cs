extern alias BowMan;
using System;
using System.IO;
using Avatar_Jetpack;
using AvatarHotDog;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using static ExcapeFromJerseyShore._3DGameManager;

namespace ExcapeFromJerseyShore.Tests
{
    /// <summary>
    /// Ways into and through the 3D match for the match and trial tests.
    /// </summary>
    static class MatchSteps
    {
        /// <summary>Ticks Update alone (the match's drawing is slow under Xvfb) until the condition holds.</summary>
        public static bool Updates(this GameFixture game, int count, Func<bool> until)
        {
            return game.Frames(count, until, false);
        }

        /// <summary>Main menu, Play Game, single player, the difficulty (0 easy .. 2 hard); waits for the match.</summary>
        public static void StartMatchAgainstTheAi(this GameFixture game, int difficulty)
        {
            game.ToMainMenu();
            game.Choose(0);
            game.Choose(0);
            game.Choose(difficulty);
            // This also waits for the fade to clear, not just for the match screen to be on top.
            game.Updates(100, () => Game1.GameScreenStack.Peek() == Game1.MainGameScreen && !MenuSteps.Fading());
        }

        /// <summary>Waits for player one's aim (camera at the player, standing) and presses A.</summary>
        public static void Fire(this GameFixture game)
        {
            // The camera has to be back within 15 units of player one; 3000 updates allow for the
            // AI's whole turn in between.
            game.Updates(3000, () => CurrentGameState == GameState.Player1Turn && Player1.Gamer.CurrentAnimation == AvatarPlayer.AimationState.Standing
                && Vector3.Distance(MainGame.Camera.Position, Player1.Position) < 15);
            game.Press(Buttons.A);
        }

        /// <summary>What the game writes to the console (the Guide stand-in's marketplace) while pressing the button.</summary>
        public static string PressAndRead(this GameFixture game, Buttons button)
        {
            TextWriter console = Console.Out;
            StringWriter written = new StringWriter();
            Console.SetOut(written);
            try
            {
                game.Press(button);
            }
            finally
            {
                // The console is restored in the finally, so a failing press cannot leave output
                // captured.
                Console.SetOut(console);
            }
            return written.ToString();
        }

        public static void Stick(float x, float y)
        {
            Stick(PlayerIndex.One, x, y);
        }

        /// <summary>Holds the pad's left stick there (no buttons) until the pad is set again.</summary>
        public static void Stick(PlayerIndex player, float x, float y)
        {
            // No buttons are held, so setting the stick also releases any held button.
            BowMan::Microsoft.Xna.Framework.Input.GamePad.TestStates[(int)player] = new GamePadState(new Vector2(x, y), Vector2.Zero, 0f, 0f, new Buttons[0]);
        }

        public static bool Trial
        {
            get { return BowMan::Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode; }
            set { BowMan::Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode = value; }
        }
    }
}
