extern alias BowMan;
using System;
using System.Collections;
using Avatar_Jetpack;
using Avatar_Jetpack.GameScreens.MenuScreens;
using CustomAvatarAnimationSample;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Guide = BowMan::Microsoft.Xna.Framework.GamerServices.Guide;

namespace ExcapeFromJerseyShore.Tests
{
    /// <summary>
    /// The classic 2D match (Game1.ClassicGame) for one and two players, reached through the main menu's Play Classic.
    /// </summary>
    public class ClassicMatchTests
    {
        readonly GameFixture game = GameFixture.Instance;

        [Fact]
        public void OnePlayerAimsFiresGetsTheAIsShotAndQuitsFromPause()
        {
            BowMan1 classic = StartClassic(false);
            float? landed = Shoot(classic, 150);
            // Shoot returns null when the arrow hit an archer, and a null comparison is false, so
            // a hit also fails this assert.
            Assert.True(landed > ((Vector2)Read(Read(classic, "Archer1"), "StartPos")).X + 1000);
            // the AI's arrow, then player one's turn again
            Assert.True(game.Updates(3000, () => (bool)MenuSteps.Field(MenuSteps.Field(classic, "Player1Arrow"), "InUse")));
            Assert.True(Ready(classic, PlayerIndex.One));

            // Start pauses the match, and A on the pause screen quits it.
            game.Press(Buttons.Start);
            Assert.True((bool)Read(classic, "Paused"));
            game.Press(Buttons.A);
            Assert.True(game.Updates(300, () => Game1.GameScreenStack.Peek() == Game1.MainMenuScreen));
            Assert.Same(MenuScreen.classicSelectTypeScreen, game.Run(() => MenuScreen.MenuScreenStack.Peek()));
        }

        [Fact]
        public void TwoPlayersHitsTakeRingsUntilOneWins()
        {
            // The two-player match runs out of trial mode; the finally block puts trial mode back
            // whatever the asserts do.
            Guide.IsTrialMode = false;
            try
            {
                BowMan1 classic = StartClassic(true);
                // the archer with the wind behind aims; the other fires short
                bool oneAims = (float)Read(classic, "CloudSpeed") > 0;
                // With oneAims true, Archer1 aims at Archer2; otherwise Archer2 aims at Archer1.
                object shooter = Read(classic, oneAims ? "Archer1" : "Archer2"), target = Read(classic, oneAims ? "Archer2" : "Archer1");
                // The goal lies 80 units beyond the target in the direction of fire: +x when
                // Archer1 shoots, -x when Archer2 does.
                float start = ((Vector2)Read(shooter, "StartPos")).X, goal = ((Vector2)Read(target, "DesiredPos")).X + (oneAims ? 80 : -80);
                // The target's Rings count drops by one for each hit.
                object rings = Read(target, "GroundDir");
                float power = 250;
                int hits = 0;
                for (int turn = 0; turn < 20 && hits < 3; turn++)
                {
                    // FirstPlayerTurn true is Archer1's turn. The other archer fires at power 100,
                    // and the test expects that shot to fall short.
                    bool aiming = (bool)Read(classic, "FirstPlayerTurn") == oneAims;
                    int before = (int)Read(rings, "Rings");
                    float? landed = Shoot(classic, aiming ? power : 100);
                    if (!aiming)
                        continue;
                    if (landed == null)
                    {
                        hits++;
                        Assert.True(game.Updates(300, () => (int)MenuSteps.Field(rings, "Rings") == before - 1));
                    }
                    else
                        power = Math.Min(350, power * MathF.Sqrt((goal - start) / (landed.Value - start)));
                }
                Assert.Equal(3, hits);
                Assert.True(game.Updates(1000, () => (bool)MenuSteps.Field(classic, "Paused")));
                Assert.Equal(oneAims ? BowMan1.PauseState.Player1Win : BowMan1.PauseState.Player2Win, Read(classic, "currentPauseState"));
                // Pad two's A dismisses the win screen.
                game.Press(PlayerIndex.Two, Buttons.A);
                Assert.True(game.Updates(300, () => Game1.GameScreenStack.Peek() == Game1.MainMenuScreen));
                Assert.Same(MenuScreen.classicSelectTypeScreen, game.Run(() => MenuScreen.MenuScreenStack.Peek()));
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
        }

        /// <summary>From wherever the menus are: the main menu, Play Classic, one or two players, Easy; on to the match.</summary>
        BowMan1 StartClassic(bool twoPlayers)
        {
            if (game.Run(() => Game1.GameScreenStack.Peek() == Game1.Introscreen))
                game.Press(Buttons.Start);
            Assert.True(game.Updates(300, () => Game1.GameScreenStack.Peek() == Game1.MainMenuScreen));
            // B backs out of menu screens until the main menu list is on top.
            while (game.Run(() => MenuScreen.MenuScreenStack.Peek() != MenuScreen.MMScreen))
                game.Press(Buttons.B);
            // Option 1 is Play Classic; on the type screen, 0 is one player and 1 is two; on the
            // difficulty screen, 0 is Easy.
            Choose(MenuScreen.MMScreen, 1);
            Choose(MenuScreen.classicSelectTypeScreen, twoPlayers ? 1 : 0);
            if (twoPlayers)
            {
                Assert.Same(MenuScreen.Player2StartScreen, game.Run(() => MenuScreen.MenuScreenStack.Peek()));
                // The second player's screen waits for Start on pad two.
                game.Press(PlayerIndex.Two, Buttons.Start);
            }
            Choose(MenuScreen.classicDifficultyScreen, 0);
            Assert.True(game.Updates(300, () => Game1.GameScreenStack.Peek() == Game1.ClassicGame));
            return Game1.ClassicGame;
        }

        /// <summary>Moves the screen's selection down to the option, then presses A.</summary>
        void Choose(GameScreen screen, int option)
        {
            MenuScreenOptionManger options = (MenuScreenOptionManger)Read(screen, "MenuOptions");
            Assert.Same(screen, game.Run(() => MenuScreen.MenuScreenStack.Peek()));
            // Each DPadDown press moves the selection by one, checked between presses.
            while (game.Run(() => (int)options.OptionSelected()) != option)
                game.Press(Buttons.DPadDown);
            game.Press(Buttons.A);
        }

        /// <summary>
        /// Whoever's turn it is: A, the left stick until the shown angle is 45 degrees up towards the other archer and the
        /// power is as asked, A; then waits for the arrow. Returns where it landed, or null if it hit an archer.
        /// </summary>
        float? Shoot(BowMan1 classic, float power)
        {
            PlayerIndex player = (bool)Read(classic, "FirstPlayerTurn") ? PlayerIndex.One : PlayerIndex.Two;
            Assert.True(Ready(classic, player));
            game.Press(player, Buttons.A);
            // The vector has length equal to power at 45 degrees; y is -1 because screen y grows
            // downwards. For power 150 and player one this is about (106.07, -106.07).
            Vector2 wanted = power * Vector2.Normalize(new Vector2(player == PlayerIndex.One ? 1 : -1, -1));
            Assert.True(game.Updates(100, () =>
            {
                float shown = (float)MenuSteps.Field(classic, "ArrowPower"), angle = (float)MenuSteps.Field(classic, "ArrowAngle");
                // The gap between the shown aim and the wanted vector, divided by 7.5, becomes the
                // stick deflection. Its y is negated to match the stick's axis and clamped to
                // -1..1. The loop stops once the gap is under 0.375 units.
                Vector2 move = (shown * new Vector2(MathF.Cos(angle), MathF.Sin(angle)) - wanted) / 7.5f;
                BowMan::Microsoft.Xna.Framework.Input.GamePad.TestStates[(int)player] = new GamePadState(
                    Vector2.Clamp(new Vector2(move.X, -move.Y), -Vector2.One, Vector2.One), Vector2.Zero, 0, 0, new Buttons[0]);
                return move.Length() < 0.05f;
            }));
            // Centres the stick so that firing doesn't change the aim.
            GameFixture.Pad(player);
            IList landed = (IList)Read(classic, "ArrowsInGroundv2");
            // The count taken before firing means a new landing point appears at index count.
            int count = game.Run(() => landed.Count);
            game.Press(player, Buttons.A);
            Assert.True(game.Updates(1000, () => !(bool)MenuSteps.Field(MenuSteps.Field(classic, "Player1Arrow"), "InUse")));
            return game.Run(() => landed.Count > count ? ((Vector2)landed[count]).X : (float?)null);
        }

        /// <summary>Waits until the player's turn shows the prompt (two frames running: it flickers while the camera turns).</summary>
        bool Ready(BowMan1 classic, PlayerIndex player)
        {
            int shown = 0;
            // shown counts consecutive frames with the prompt drawn and resets to 0 on any frame
            // without it; more than 1 means two frames in a row.
            return game.Updates(3000, () => (shown = (bool)MenuSteps.Field(MenuSteps.Field(classic, "ActiveTutorial"), "Draw") ? shown + 1 : 0) > 1
                && (bool)MenuSteps.Field(classic, "FirstPlayerTurn") == (player == PlayerIndex.One));
        }

        object Read(object owner, string name)
        {
            // Every field read goes through Run, so it happens on the game thread.
            return game.Run(() => MenuSteps.Field(owner, name));
        }
    }
}
