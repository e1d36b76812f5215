using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace Highscores
{
    /// <summary>
    /// The table of high scores: kept in storage, ranked, and swapped with the other copy of the game in every packet.
    /// </summary>
    public class HighscoreComponent : GameComponent
    {
        public static string HostType = Environment.OSVersion.Platform.ToString();
        const string Title = "AvatarBowMan", FileName = "Highscores.txt";

        public StorageDevice storage_;
        public List<Highscore> Scores = new List<Highscore>();
        public event HighscoresChanged HighscoresChanged;
        PlayerIndex player_;
        /// <summary>
        /// Index of the entry sent last. The first packet sends entry 1, or entry 0 when the table
        /// holds one.
        /// </summary>
        int next_;
        /// <summary>
        /// Keeps Update from opening a second selector while one is showing. It is cleared only on
        /// cancel; after a success, storage_ stops further asks.
        /// </summary>
        bool selecting_;

        public HighscoreComponent(Game game, PlayerIndex player)
            : base(game)
        {
            player_ = player;
        }

        /// <summary>
        /// Asks for a storage device until there is one.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // The selector can't be opened while the guide is showing, so the ask waits for a
            // later frame.
            if (storage_ == null && !selecting_ && !Guide.IsVisible)
            {
                selecting_ = true;
                Guide.BeginShowStorageDeviceSelector(player_, StorageSelected, null);
            }
        }

        /// <summary>
        /// The selector's callback, run on another thread: Scores changes only under its lock.
        /// </summary>
        void StorageSelected(IAsyncResult result)
        {
            StorageDevice device = Guide.EndShowStorageDeviceSelector(result);
            if (device == null || !device.IsConnected)
            {
                selecting_ = false;   //cancelled or removed: ask again
                return;
            }
            // Lines that don't decode are skipped. A decoded entry replaces a gamer's entry only
            // if it is newer.
            using (StorageContainer container = device.OpenContainer(Title))
            {
                string file = Path.Combine(container.Path, FileName);
                if (File.Exists(file))
                {
                    foreach (string line in File.ReadAllLines(file))
                    {
                        Highscore score = new Highscore();
                        if (score.Decode(line))
                            Merge(score);
                    }
                }
            }
            // storage_ is set only after the merge. The Save calls made by Merge during loading
            // therefore return early, and the merged table is written once, here.
            storage_ = device;
            Save();
        }

        void Save()
        {
            // With no device, or a removed one, the table lives only in memory until the next save
            // succeeds.
            if (storage_ == null || !storage_.IsConnected)
                return;
            // The lock keeps the callback thread and the game thread from changing Scores while it
            // is encoded.
            using (StorageContainer container = storage_.OpenContainer(Title))
                lock (Scores)
                    File.WriteAllLines(Path.Combine(container.Path, FileName), Scores.ConvertAll(s => s.Encode()));
        }

        /// <summary>
        /// Puts the entry in place of the one with the same gamer, re-ranks and saves the table.
        /// </summary>
        public void SetScore(Highscore score)
        {
            lock (Scores)
            {
                // The top entry is compared by its encoding, so the event fires only when the
                // first entry's contents change. An empty table gives null, so the first entry
                // ever added always raises it.
                string top = Scores.Count > 0 ? Scores[0].Encode() : null;
                // One entry per gamer. The new entry replaces the old one whatever their scores.
                Scores.RemoveAll(s => s.Gamer == score.Gamer);
                Scores.Add(score);
                Scores.Sort();
                Save();
                // Scores[0] exists here, since an entry was just added.
                if (Scores[0].Encode() != top && HighscoresChanged != null)
                    HighscoresChanged(this, Scores[0]);
            }
        }

        void Merge(Highscore score)
        {
            lock (Scores)
            {
                // Newer When wins. An equal or older entry, such as the same one received again,
                // changes nothing. SetScore takes the same lock again, which the same thread may
                // do.
                Highscore old = Scores.Find(s => s.Gamer == score.Gamer);
                if (old == null || score.When > old.When)
                    SetScore(score);
            }
        }

        /// <summary>
        /// Writes whether an entry follows, then the next entry of the table in turn.
        /// </summary>
        public void GetNextHighScoreToSend(PacketWriter writer)
        {
            lock (Scores)
            {
                // The flag tells the reader whether an entry follows; an empty table writes only
                // false.
                writer.Write(Scores.Count > 0);
                if (Scores.Count > 0)
                {
                    // One entry per packet, in turn. With 3 entries the sends go 1, 2, 0, 1, and
                    // so on.
                    next_ = (next_ + 1) % Scores.Count;
                    Scores[next_].Write(writer);
                }
            }
        }

        public void ReadScoreData(PacketReader reader)
        {
            Highscore score = new Highscore();
            // Read runs only when the flag is true, mirroring GetNextHighScoreToSend.
            if (reader.ReadBoolean() && score.Read(reader))
                Merge(score);
        }
    }
}
