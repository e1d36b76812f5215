/*
 * Tests online play against a NetworkSession the test opens itself, acting as the peer. The Online
 * helpers write fire-arrow packets in the field order NetworkManager reads them. One test hosts
 * and lets the peer join, fire and leave, which must count as a win for "Tester". Another accepts
 * an invitation, first with no host and then with the peer hosting. A third feeds packets straight
 * to NetworkManager.ReadData to pin down when ring counts are taken from a packet.
 */
using System.IO;
using Avatar_Jetpack;
using Highscores;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace ExcapeFromJerseyShore.Tests
{
    public class OnlineMatchTests
    {
        readonly GameFixture game = GameFixture.Instance;

        [Fact]
        public void APeerJoinsTheHostedMatchFiresAndItsLeavingCountsAWin()
        {
            Online.ToSearch(game);
            game.Press(Buttons.A);  // stop searching: host
            Assert.True(game.Frames(300, () => Game1.GameScreenStack.Peek() == Game1.MainGameScreen));
            int wins = game.Run(() => Online.Wins());
            // The peer joins the first match the search returns. Disposing it at the end of the
            // using block is what makes it leave.
            using (NetworkSession peer = NetworkSession.Join(NetworkSession.Find(NetworkSessionType.PlayerMatch, 1, null)[0]))
            {
                // The game must mark player two as networked before any packets are sent.
                Assert.True(game.Frames(300, () => _3DGameManager.Player2.Gamer.Networked));
                game.Updates(3000, () => _3DGameManager.CurrentGameState == _3DGameManager.GameState.Player1Turn
                    && Vector3.Distance(MainGame.Camera.Position, _3DGameManager.Player1.Position) < 15);
                MatchSteps.Stick(0, -1);
                game.Updates(20, () => false);  // aims flat for a short flight
                game.Fire();                    // the turn passes once the arrow lands
                // The turn must pass to the peer within 1000 updates.
                Assert.True(game.Updates(1000, () => _3DGameManager.CurrentGameState == _3DGameManager.GameState.Player2Turn));

                // The peer fires with two rings left.
                Online.Send(peer, true, new Vector3(0.5f, 0.4f, 0.7f), 2);
                // A remote arrow shows as ActiveArrow with Player1TurnLast cleared.
                Assert.True(game.Frames(100, () => _3DGameManager.ActiveArrow != null && !_3DGameManager.Player1TurnLast));
                Vector3 from = game.Run(() => _3DGameManager.ActiveArrow.Position);
                // The test expects the sent direction's positive X and Z to come out negative
                // here.
                Assert.True(game.Run(() => _3DGameManager.ActiveArrow.Velocity.X < 0 && _3DGameManager.ActiveArrow.Velocity.Z < 0));
                Assert.True(game.Updates(20, () => _3DGameManager.ActiveArrow != null && _3DGameManager.ActiveArrow.Position != from));

                // the peer lost a ring (a change its packets carry once RingChangeCount has run out)
                for (int i = 0; i < 150 && !game.Frames(2, () => _3DGameManager.Player2.NumRings == 2); i++)
                    Online.Send(peer, false, Vector3.Forward, 2);
            }
            // Once the peer has left, the game returns to the main menu and records one more win
            // for "Tester".
            Assert.True(game.Frames(300, () => Game1.GameScreenStack.Peek() == Game1.MainMenuScreen));
            Assert.Equal(wins + 1, game.Run(() => Online.Wins()));
        }

        [Fact]
        public void AcceptingAnInvitationJoinsTheHostingPeersMatchAndWithNoHostTheMenuGoesBack()
        {
            game.ToMainMenu();
            game.PressGuideKey(Keys.J);  // no copy hosts: JoinInvited throws and the handler leaves the menu
            Assert.Same(Game1.Introscreen, game.Run(() => Game1.GameScreenStack.Peek()));
            game.PressGuideKey(Keys.J);  // on the intro the handler keeps the last screen
            Assert.Same(Game1.Introscreen, game.Run(() => Game1.GameScreenStack.Peek()));

            game.ToMainMenu();
            // This time the peer hosts, so accepting the invitation finds a match to join.
            using (NetworkSession peer = NetworkSession.Create(NetworkSessionType.PlayerMatch, 1, 2, 0, null))
            {
                game.PressGuideKey(Keys.J);
                Assert.True(game.Frames(300, () => Game1.GameScreenStack.Peek() == Game1.MainGameScreen && _3DGameManager.Player2.Gamer.Networked));
                peer.Update();
                // After the peer's Update, the session holds both gamers.
                Assert.Equal(2, peer.AllGamers.Count);
            }
            // Disposing the hosting peer ends the match, and the game goes back to the main menu.
            Assert.True(game.Frames(300, () => Game1.GameScreenStack.Peek() == Game1.MainMenuScreen));
        }

        [Fact]
        public void ReadDataTakesRingsOnlyWhenRingChangeCountHasRunOutAndNeverGivesThemBack()
        {
            game.ToMainMenu();
            game.Run(() =>
            {
                _3DGameManager.Player1.NumRings = 3;
                _3DGameManager.Player2.NumRings = 3;
                // -1 marks RingChangeCount as run out, so the next packet's ring counts are taken.
                NetworkManager.RingChangeCount = -1;
                // The sender reports 2 rings, and player two drops from 3 to 2.
                Read(2, 3);
                Assert.Equal(2, _3DGameManager.Player2.NumRings);
                // The next 100 packets each claim one ring less for both sides, but neither count
                // changes.
                for (int i = 0; i < 100; i++)
                {
                    Read(1, 2);
                    Assert.Equal((2, 3), (_3DGameManager.Player2.NumRings, _3DGameManager.Player1.NumRings));
                }
                Read(1, 2);   // the sender's rings count; ours wait for the next run-out
                Assert.Equal((1, 3), (_3DGameManager.Player2.NumRings, _3DGameManager.Player1.NumRings));
                NetworkManager.RingChangeCount = -1;
                // With the count run out again, a packet claiming 3 rings does not raise player
                // two back from 1.
                Read(3, 3);
                Assert.Equal(1, _3DGameManager.Player2.NumRings);
            });
        }

        /// <summary>
        /// Writes one packet in memory and feeds it to ReadData as if gamer 0 had sent it.
        /// </summary>
        static void Read(int senderRings, int ourRings)
        {
            PacketWriter writer = new PacketWriter();
            Online.Write(writer, false, Vector3.Forward, senderRings, ourRings);
            PacketReader reader = new PacketReader();
            ((MemoryStream)writer.BaseStream).WriteTo(reader.BaseStream);
            // The reader's stream must be rewound after the copy, or ReadData would start at its
            // end.
            reader.BaseStream.Position = 0;
            Game1.networkManager.ReadData(0, reader);
        }
    }

    /// <summary>The way to the online search and the test's own peer, which writes and reads packets as NetworkManager does.</summary>
    static class Online
    {
        /// <summary>
        /// Returns the win count of the "Tester" entry, or 0 if the high-score table has no such
        /// entry.
        /// </summary>
        public static int Wins()
        {
            Highscore entry = Game1.HSManager.hsc.Scores.Find(s => s.Gamer == "Tester");
            return entry == null ? 0 : entry.Wins;
        }

        /// <summary>Play Game, then online: the searching screen.</summary>
        public static void ToSearch(GameFixture game)
        {
            game.ToMainMenu();
            game.Choose(0);
            Assert.Same(MenuScreen.NetworkScreen, game.Choose(1));
        }

        /// <summary>A fire-arrow packet as NetworkManager.WriteData writes it on the side that is not the host.</summary>
        public static void Write(PacketWriter writer, bool fire, Vector3 direction, int ownRings, int otherRings)
        {
            // The byte layout is fixed: everything after the direction is a constant except the
            // two ring counts. ReadData reads these fields in this order.
            writer.Write((byte)PacketType.FireArrowPacket);
            writer.Write(fire);
            writer.Write(direction);
            writer.Write(true);
            writer.Write(new Vector3(100, 100, 100));
            writer.Write((byte)99);
            writer.Write((byte)ownRings);
            writer.Write((byte)0);
            writer.Write((short)0);
            writer.Write((byte)otherRings);
            writer.Write((byte)0);
            writer.Write((short)0);
            new HighscoreComponent(GameFixture.Game, PlayerIndex.Two).GetNextHighScoreToSend(writer);  // the peer's empty table
        }

        public static void Send(NetworkSession peer, bool fire, Vector3 direction, int ownRings)
        {
            // Updating first processes the peer's pending session events before anything is sent.
            peer.Update();
            PacketWriter writer = new PacketWriter();
            Write(writer, fire, direction, ownRings, 3);
            // InOrder keeps successive fire packets in the order they were written.
            peer.LocalGamers[0].SendData(writer, SendDataOptions.InOrder);
        }

        /// <summary>Raises the peer's events and reads the high score at the end of each fire-arrow packet from the game.</summary>
        public static void Receive(NetworkSession peer, HighscoreComponent scores)
        {
            // Update raises the peer's events and fills its queue of incoming packets.
            peer.Update();
            PacketReader reader = new PacketReader();
            while (peer.LocalGamers[0].IsDataAvailable)
            {
                NetworkGamer sender;
                peer.LocalGamers[0].ReceiveData(reader, out sender);
                // Only packets from the game, not the peer's own, and only those of the fire-arrow
                // type are read further.
                if (!sender.IsLocal && reader.ReadByte() == (byte)PacketType.FireArrowPacket)
                {
                    // 35 bytes: 1 + 12 for fire and direction, 1 + 12 for the avatar flag and
                    // wind, 1 for the state, then 1 + 1 + 2 for each player. The high score that
                    // follows is left for ReadScoreData.
                    reader.ReadBytes(35);  // fire, direction, avatar, wind, state, both players' rings, animations, stand counts
                    scores.ReadScoreData(reader);
                }
            }
        }
    }
}
