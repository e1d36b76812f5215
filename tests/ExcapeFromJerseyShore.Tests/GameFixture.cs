extern alias BowMan;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ExcapeFromJerseyShore;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Xunit.Abstractions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("ExcapeFromJerseyShore.Tests.StartFirstQuitLast", "ExcapeFromJerseyShore.Tests")]

namespace ExcapeFromJerseyShore.Tests
{
    /// <summary>
    /// One real Game1 for the whole run, on a thread of its own that made its graphics device;
    /// tests hand it work and frames through Run and Frames.
    /// </summary>
    public sealed class GameFixture
    {
        public static Game1 Game;
        /// <summary>
        /// The process id in the folder name keeps parallel test runs from sharing storage or
        /// session files.
        /// </summary>
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "bowman-tests-" + Environment.ProcessId);
        static readonly Lazy<GameFixture> instance = new Lazy<GameFixture>(() => new GameFixture());
        public static GameFixture Instance => instance.Value;
        readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        readonly Thread thread;

        GameFixture()
        {
            // These are set before Game1 is built, so anything it reads at startup already points
            // at this run's folder.
            Environment.SetEnvironmentVariable("BOWMAN_STORAGE_DIR", Path.Combine(Folder, "storage"));
            Environment.SetEnvironmentVariable("BOWMAN_NET_REGISTRY", Path.Combine(Folder, "sessions"));
            Environment.SetEnvironmentVariable("BOWMAN_GAMERTAG", "Tester");
            thread = new Thread(() =>
            {
                // The loop blocks while the queue is empty and ends only if adding is completed,
                // so this one thread runs every queued action, in order.
                foreach (Action action in work.GetConsumingEnumerable())
                    action();
            });
            // A background thread, so the endless loop does not keep the test process alive.
            thread.IsBackground = true;
            thread.Start();
            // Game1 is built on the worker thread so its graphics device belongs there; every
            // later touch of the game must go through Run.
            Run(() =>
            {
                Game = new Game1();
                // Without a fixed timestep and with no inactive sleep, each Tick runs once,
                // straight away, even when the window lacks focus.
                Game.IsFixedTimeStep = false;
                Game.InactiveSleepTime = TimeSpan.Zero;
                Game.RunOneFrame();
            });
        }

        /// <summary>Runs the action on the game's thread and waits for it.</summary>
        public void Run(Action action)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    // A failing action still sets done, so the caller never waits forever; the
                    // error is rethrown on the caller's thread with the original as inner
                    // exception.
                    try { action(); }
                    catch (Exception e) { error = e; }
                    done.Set();
                });
                // Calling Run from inside an action deadlocks: the only consumer is the thread
                // that would be waiting.
                done.Wait();
            }
            if (error != null)
                throw new Exception("On the game thread: " + error.Message, error);
        }

        public T Run<T>(Func<T> function)
        {
            T result = default(T);
            Run(() => { result = function(); });
            return result;
        }

        /// <summary>Ticks the game until the condition holds (checked after each frame) or the frames run out;
        /// without drawing where draw is false.</summary>
        public bool Frames(int count, Func<bool> until = null, bool draw = true)
        {
            return Run(() =>
            {
                for (int i = 0; i < count; i++)
                {
                    // SuppressDraw covers only the next Tick, so it is called before every one.
                    if (!draw)
                        Game.SuppressDraw();
                    Game.Tick();
                    if (until != null && until())
                        return true;
                }
                // With no condition, running out of frames counts as success; with one, false
                // means it never held (and count 0 always gives false).
                return until == null;
            });
        }

        /// <summary>Holds the buttons on that pad for one frame, then lets go for one.</summary>
        public void Press(PlayerIndex player, params Buttons[] buttons)
        {
            Pad(player, buttons);
            Frames(1);
            // The frame with the pad released lets the next press of the same button register as
            // new rather than as a continued hold.
            Pad(player);
            Frames(1);
        }

        /// <summary>Sets what the controller stand-in reports for that pad until it is set again.</summary>
        public static void Pad(PlayerIndex player, params Buttons[] buttons)
        {
            BowMan::Microsoft.Xna.Framework.Input.GamePad.TestStates[(int)player] = new GamePadState(Vector2.Zero, Vector2.Zero, 0f, 0f, buttons);
        }

        public void Press(params Buttons[] buttons)
        {
            Press(PlayerIndex.One, buttons);
        }

        /// <summary>Holds the key that the gamer services stand-in reads for the guide for one frame, then lets go for one.</summary>
        public void PressGuideKey(Keys key)
        {
            BowMan::Microsoft.Xna.Framework.GamerServices.GamerServicesComponent.TestKeys = new KeyboardState(key);
            Frames(1);
            BowMan::Microsoft.Xna.Framework.GamerServices.GamerServicesComponent.TestKeys = new KeyboardState();
            Frames(1);
        }

    }

    /// <summary>
    /// The classes run one at a time on the one game: the start first, the main menu (whose Quit ends the game) last.
    /// </summary>
    public class StartFirstQuitLast : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
        {
            // Start tests get 0, the main menu's get 2, the rest 1; OrderBy is stable, so the rest
            // keep the runner's order.
            return testCollections.OrderBy(c => c.DisplayName.Contains(nameof(StartTests)) ? 0 : c.DisplayName.Contains(nameof(MainMenuTests)) ? 2 : 1);
        }
    }
}
