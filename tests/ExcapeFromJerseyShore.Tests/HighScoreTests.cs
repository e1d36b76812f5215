/*
 * Checks the high score table through the game's HSManager and through Highscore and
 * HighscoreComponent directly. It covers reloading from storage, merging with a network peer,
 * entry encoding and the packet format, and ranking. Restart can rewrite Highscores.txt under the
 * fixture's storage folder, then rebuilds the table from it. Entry builds entries with one loss
 * and a timestamp offset by whole days, which the merge and ranking tests use to make one entry
 * newer than another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Highscores;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace ExcapeFromJerseyShore.Tests
{
    public class HighScoreTests
    {
        readonly GameFixture game = GameFixture.Instance;

        static Highscore Entry(string gamer, int wins, int day)
        {
            // Only the day offset varies the timestamp, so a larger day means a newer entry.
            return new Highscore { Gamer = gamer, Wins = wins, Loses = 1, When = new DateTime(2010, 5, 1).AddDays(day) };
        }

        /// <summary>Writes the storage file (when lines are given) and starts the table again, as the intro's Start does.</summary>
        void Restart(params string[] lines)
        {
            game.ToMainMenu();
            if (lines.Length > 0)
                File.WriteAllLines(Path.Combine(GameFixture.Folder, "storage", "AvatarBowMan", "Highscores.txt"), lines);
            game.Run(() => Game1.HSManager.InitilizeHSCompotent(Game1.game));
        }

        string[] Table()
        {
            return game.Run(() => Game1.HSManager.hsc.Scores.Select(s => s.Gamer + " " + s.Wins).ToArray());
        }

        [Fact]
        public void StoredEntriesComeBackRankedAfterARestart()
        {
            // The line "Ann;two;1" is malformed and is expected to be dropped. Tester starts with
            // 4 wins, and the win added for PlayerIndex.One, the configured Tester gamertag, makes
            // 5. Tester then ties Bob and is expected first.
            Restart(Entry("Ann", 2, 0).Encode(), "Ann;two;1", Entry("Tester", 4, 0).Encode(), Entry("Bob", 5, 1).Encode());
            game.Run(() => Game1.HSManager.AddHighScore(true, PlayerIndex.One));
            Restart();
            Assert.Equal(new[] { "Tester 5", "Bob 5", "Ann 2" }, Table());
        }

        [Fact]
        public void AnOnlineMatchSendsTheTableToThePeerWhichKeepsTheNewerEntries()
        {
            Restart(Entry("Ann", 2, 5).Encode(), Entry("Bob", 5, 5).Encode());
            // A second table for PlayerIndex.Two acts as the peer's.
            HighscoreComponent peerTable = new HighscoreComponent(GameFixture.Game, PlayerIndex.Two);
            peerTable.SetScore(Entry("Ann", 9, 0));
            peerTable.SetScore(Entry("Bob", 1, 9));
            using (NetworkSession peer = NetworkSession.Create(NetworkSessionType.PlayerMatch, 1, 2, 0, null))
            {
                Online.ToSearch(game);  // finds the peer's session and joins it
                Assert.True(game.Frames(300, () => Game1.GameScreenStack.Peek() == Game1.MainGameScreen));
                // Frames are pumped and packets received until the peer sees Ann's game-side value
                // of 2 wins.
                for (int i = 0; i < 100 && peerTable.Scores.Find(s => s.Gamer == "Ann").Wins != 2; i++)
                {
                    game.Frames(2);
                    Online.Receive(peer, peerTable);
                }
                // A few more frames and one last receive take in any entries sent after Ann's.
                game.Frames(10);
                Online.Receive(peer, peerTable);
            }
            // The newer entry wins each merge. The game's Ann (day 5) replaces the peer's Ann (day
            // 0, 9 wins), while the peer's Bob (day 9) outlasts the game's Bob (day 5).
            Assert.Equal(new[] { "Ann 2", "Bob 1" }, peerTable.Scores.Select(s => s.Gamer + " " + s.Wins));
            Assert.True(game.Frames(300, () => Game1.GameScreenStack.Peek() == Game1.MainMenuScreen));
        }

        [Fact]
        public void AnEntryEncodesWritesAndReadsItselfAndRejectsWhatItCannotParse()
        {
            Highscore ann = Entry("Ann", 2, 0), back = new Highscore();
            Assert.True(back.Decode(ann.Encode()));
            Assert.Equal((ann.When, "Ann", 2, 1), (back.When, back.Gamer, back.Wins, back.Loses));
            // Decode rejects null, three or five fields, a non-numeric first field and a
            // non-numeric loss count.
            foreach (string bad in new[] { null, "1;Ann;2", "1;Ann;2;1;0", "x;Ann;2;1", "1;Ann;2;one" })
                Assert.False(new Highscore().Decode(bad));

            PacketWriter writer = new PacketWriter();
            // A 40-character name is accepted on write and is expected back cut to 32 characters.
            Assert.True(Entry(new string('a', 40), 2, 0).Write(writer));
            PacketReader reader = new PacketReader();
            ((MemoryStream)writer.BaseStream).WriteTo(reader.BaseStream);
            // Rewinds after the copy so Read starts at the first written byte.
            reader.BaseStream.Position = 0;
            Assert.True(back.Read(reader));
            Assert.Equal((ann.When, new string('a', 32), 2, 1), (back.When, back.Gamer, back.Wins, back.Loses));
            // With the single entry consumed, a second Read on the empty stream returns false.
            Assert.False(back.Read(reader));
        }

        [Fact]
        public void RankingPutsMoreWinsFirstThenTheNewerEntryThenTheLaterName()
        {
            List<Highscore> table = new List<Highscore> { Entry("Ann", 2, 0), Entry("Cat", 2, 0), Entry("Bob", 2, 1), Entry("Dan", 3, 0) };
            table.Sort();
            // Dan's 3 wins come first. Among the 2-win entries, Bob's day 1 is newest, and Cat
            // comes ahead of Ann on the same day.
            Assert.Equal(new[] { "Dan", "Bob", "Cat", "Ann" }, table.Select(s => s.Gamer));
            // A negative result means any entry ranks before null.
            Assert.True(table[0].CompareTo(null) < 0);
        }
    }
}
