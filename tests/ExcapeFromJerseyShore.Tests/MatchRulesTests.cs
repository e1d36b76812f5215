/*
 * Checks the rules of the 3D match without playing through it. These cover the AI's aim, the order
 * of turns, when a match ends, where trees are placed and which tree squares are active, and the
 * worker pool's error handling. Most checks run inside game.Run against the static state that
 * _3DGameManager shares. Each check that changes the wind, the trial flag or the game state puts
 * it back or calls ResetGame, so the shared fixture stays usable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avatar_Jetpack;
using AvatarHotDog;
using InstancedModelSample;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using static ExcapeFromJerseyShore._3DGameManager;

namespace ExcapeFromJerseyShore.Tests
{
    public class MatchRulesTests
    {
        readonly GameFixture game = GameFixture.Instance;

        [Fact]
        public void TheAisPerfectShotFallsOnPlayerOneUnderGravityAndWind()
        {
            game.Run(() =>
            {
                // The wind is global, so it is saved here and restored in finally.
                Vector3 wind = WindVelocity;
                try
                {
                    // One pass in calm air and one in a diagonal wind. The aim must allow for the
                    // wind as well as for gravity.
                    foreach (Vector3 blowing in new[] { Vector3.Zero, new Vector3(0.004f, 0, -0.004f) })
                    {
                        WindVelocity = blowing;
                        // The arrow starts at player two and is launched along the AI's chosen
                        // direction, scaled by 1 + Power.
                        Arrow arrow = new Arrow(Player2.Position, Player2.DeterminePerfectShot() * (1f + Player2.Power));
                        // 200 steps of time 1 with the same wind are taken to be enough for the
                        // arrow to come down.
                        for (int update = 0; update < 200; update++)
                            arrow.Update(blowing, 1f);
                        // Where the arrow ends up must be inside or touching player one's bounds,
                        // not merely near them.
                        Assert.NotEqual(ContainmentType.Disjoint, Player1.Bounds.Contains(arrow.Position));
                    }
                }
                finally
                {
                    WindVelocity = wind;
                }
            });
        }

        [Fact]
        public void TurnsGoFromAPlayerToItsArrowToTheOtherPlayer()
        {
            game.ToMainMenu();
            game.Run(() =>
            {
                NetworkGame = false;
                // ResetGame is called first, so the sequence starts from a fresh match rather than
                // from earlier tests.
                MainGame.GameManager.ResetGame(PlayerIndex.One, PlayerIndex.One);
                CurrentGameState = GameState.Player1Turn;
                Player1TurnLast = true;
                // Player1Turn leads to ArrowFiring with both FollowMode and OverHeadMode off. The
                // next step from ArrowFiring hands the turn to player two, turning both modes on
                // and clearing Player1TurnLast.
                NextGameState();
                Assert.Equal(GameState.ArrowFiring, CurrentGameState);
                Assert.False(FollowMode || OverHeadMode);
                NextGameState();
                Assert.Equal(GameState.Player2Turn, CurrentGameState);
                Assert.True(FollowMode && OverHeadMode && !Player1TurnLast);
                // Player two's arrow flies, and then the turn comes back to player one, setting
                // Player1TurnLast again.
                NextGameState();
                NextGameState();
                Assert.Equal(GameState.Player1Turn, CurrentGameState);
                Assert.True(Player1TurnLast);
                // Pause, GameOver and OutOfArrows are holding states: NextGameState must leave
                // each of them unchanged.
                foreach (GameState held in new[] { GameState.Pause, GameState.GameOver, GameState.OutOfArrows })
                {
                    CurrentGameState = held;
                    NextGameState();
                    Assert.Equal(held, CurrentGameState);
                }
                MainGame.GameManager.ResetGame(PlayerIndex.One, PlayerIndex.One);
            });
        }

        [Fact]
        public void NoRingsEndsTheMatchAndNoArrowsEndOnlyATrial()
        {
            game.ToMainMenu();
            game.Run(() =>
            {
                _3DGameManager match = MainGame.GameManager;
                NetworkGame = false;
                match.ResetGame(PlayerIndex.One, PlayerIndex.One);
                try
                {
                    // Both players keep one ring and player one still has an arrow, so nothing
                    // ends yet.
                    Player1.NumRings = Player2.NumRings = 1;
                    Player1.NumArrows = 1;
                    CurrentGameState = GameState.Player2Turn;
                    match.DetermineEndOfGame();
                    Assert.Equal(GameState.Player2Turn, CurrentGameState);

                    // With player one's quiver empty, the match moves to OutOfArrows.
                    Player1.NumArrows = 0;
                    match.DetermineEndOfGame();
                    Assert.Equal(GameState.OutOfArrows, CurrentGameState);
                    // Once trial mode is off, UpdateOutOfArrows resumes the turn, and the empty
                    // quiver no longer stops play.
                    MatchSteps.Trial = false;
                    match.UpdateOutOfArrows();
                    Assert.Equal(GameState.Player2Turn, CurrentGameState);
                    match.DetermineEndOfGame();
                    Assert.Equal(GameState.Player2Turn, CurrentGameState);

                    // Running out of rings ends the match for either player. It does so even
                    // mid-flight in ArrowFiring, not only between turns.
                    Player2.NumRings = 0;
                    match.DetermineEndOfGame();
                    Assert.Equal(GameState.GameOver, CurrentGameState);
                    Player2.NumRings = 1;
                    Player1.NumRings = 0;
                    CurrentGameState = GameState.ArrowFiring;
                    match.DetermineEndOfGame();
                    Assert.Equal(GameState.GameOver, CurrentGameState);
                }
                finally
                {
                    // Trial mode and a fresh match are restored even if an assertion fails.
                    MatchSteps.Trial = true;
                    match.ResetGame(PlayerIndex.One, PlayerIndex.One);
                }
            });
        }

        [Fact]
        public void TreesFallIntoTheirGridSquaresAndOnlySquaresInViewAreActive()
        {
            game.Run(() =>
            {
                ContentManager content = Game1.offThreadContent;
                TreeManager trees = new TreeManager(content.Load<InstancedModel>("BoTree/NewTree/NewTree"), content.Load<InstancedModel>("BoTree/NewTree/StumpAndLog"), content);
                // With 128-unit squares, as the asserted boxes imply: (10,10) falls in [0,0],
                // (300,140) in [2,1] because 300/128 = 2 and 140/128 = 1, (250,200) in [1,1], and
                // (1000,900) in [7,7].
                trees.SetTrees(new List<Vector3> { new Vector3(10, 0, 10), new Vector3(300, 20, 140), new Vector3(250, 5, 200), new Vector3(1000, 0, 900) });
                // TreeWorlds and Boxes are private fields, so they are read by reflection.
                Matrix[,][] squares = (Matrix[,][])MenuSteps.Field(trees, "TreeWorlds");
                BoundingBox[,] boxes = (BoundingBox[,])MenuSteps.Field(trees, "Boxes");
                Assert.Single(squares[0, 0]);
                Assert.Single(squares[1, 1]);
                Assert.Single(squares[2, 1]);
                Assert.Single(squares[7, 7]);
                Assert.Empty(squares[1, 0]);
                // Square [2,1] holds the tree at height 20, and its box spans x 256–384, z
                // 128–256, up to 40. The empty square [1,0] is expected to reach only 10.
                Assert.Equal(new BoundingBox(new Vector3(256, 0, 128), new Vector3(384, 40, 256)), boxes[2, 1]);
                Assert.Equal(new BoundingBox(new Vector3(128, 0, 0), new Vector3(256, 10, 128)), boxes[1, 0]);

                AvatarCamera camera = new AvatarCamera();
                camera.Initilize(Game1.graphics.GraphicsDevice);
                // The camera looks straight down on (320, 192), the centre of square [2,1]. Its
                // narrow 0.1-radian field and 350-unit far plane keep every other square out of
                // view.
                camera.TreeFrustum.Matrix = Matrix.CreateLookAt(new Vector3(320, 300, 192), new Vector3(320, 0, 192), Vector3.Forward) *
                                            Matrix.CreatePerspectiveFieldOfView(0.1f, 1f, 1f, 350f);
                // DrawTrees runs before DetermineActiveGridSquares, and the test expects the
                // active list to follow the camera frustum it was given.
                trees.DrawTrees(camera);
                trees.DetermineActiveGridSquares();
                Assert.Equal(new[] { new Point(2, 1) }, (List<Point>)MenuSteps.Field(trees, "ActiveSquares"));
            });
        }

        [Fact]
        public void TreesAndStumpsStandWhereTheTreeMapIsLit()
        {
            game.Run(() =>
            {
                // rows 0-255 of the map (its first half, row by row) are lit
                Texture2D map = new Texture2D(Game1.graphics.GraphicsDevice, 512, 512);
                map.SetData(Enumerable.Range(0, 512 * 512).Select(i => i < 512 * 256 ? Color.White : Color.Black).ToArray());
                ContentManager content = Game1.offThreadContent;
                TreeManager trees = new TreeManager(content.Load<InstancedModel>("BoTree/NewTree/NewTree"), content.Load<InstancedModel>("BoTree/NewTree/StumpAndLog"), new TreeMapContent(map));
                IEnumerable<Vector2> rows = trees.GenerateTreeRows().Select(p => new Vector2(p.X, p.Z));
                // Positions from GenerateTreeRows are removed, leaving only the trees and stumps
                // that came from the map.
                Vector2[] fromMap = ((Matrix[])MenuSteps.Field(trees, "AllTrees")).Concat((Matrix[])MenuSteps.Field(trees, "AllStumps"))
                    .Select(world => new Vector2(world.Translation.X, world.Translation.Z)).Except(rows).ToArray();
                Assert.NotEmpty(fromMap);
                // The test expects map rows to line up with world Z. Every map-placed spot must
                // fall in the lit rows' span, with one unit of slack below zero.
                Assert.All(fromMap, spot => Assert.InRange(spot.Y, -1, 255));
            });
        }

        /// <summary>The game's content, but for the tree map.</summary>
        class TreeMapContent : ContentManager
        {
            readonly Texture2D map;

            /// <summary>
            /// The service provider comes from Game1.offThreadContent, so other assets still load
            /// from the game's Content folder.
            /// </summary>
            public TreeMapContent(Texture2D map) : base(Game1.offThreadContent.ServiceProvider, "Content")
            {
                this.map = map;
            }

            public override T Load<T>(string assetName)
            {
                // Only the "Terrain/MapTrees" asset is replaced by the supplied texture; every
                // other name goes to the base loader.
                return assetName == "Terrain/MapTrees" ? (T)(object)map : base.Load<T>(assetName);
            }
        }

        [Fact]
        public void AnArcherWhoseAvatarIsNotLoadedYetIsNotDrawn()
        {
            // A new AvatarPlayer has no loaded avatar. The test passes as long as Draw3D returns
            // without throwing.
            game.Run(() => new AvatarPlayer().Draw3D(MainGame.Camera));
        }

        [Fact]
        public void ThePoolHandsATasksExceptionToItsCompletionOnTheGameThread()
        {
            Exception thrown = new InvalidOperationException("from the task");
            List<Exception> errors = new List<Exception>();
            // The game thread's id is read inside Run, so it is the id of the thread that runs
            // frames.
            int gameThread = game.Run(() => Environment.CurrentManagedThreadId), completedOn = 0;
            game.Run(() =>
            {
                // The first task throws. Its completion records the error it receives and the
                // thread it runs on.
                Game1.multiThreading.AddTask(() => throw thrown, (task, error) => { errors.Add(error); completedOn = Environment.CurrentManagedThreadId; }, null);
                Game1.multiThreading.AddTask(() => { }, (task, error) => errors.Add(error), null);
            });
            // The pool gets up to 100 frames to call both completions.
            Assert.True(game.Frames(100, () => errors.Count == 2));
            Assert.Contains(thrown, errors);
            // A task that finishes normally reports a null error.
            Assert.Contains(null, errors);
            // The completion must run on the game thread, not on the worker that ran the task.
            Assert.Equal(gameThread, completedOn);
        }
    }
}
