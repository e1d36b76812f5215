using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Avatar_Jetpack;
using Highscores;

namespace ExcapeFromJerseyShore
{
    /// <summary>
    /// Holds the first player's high score table (hsc) and draws it on the High Scores screen.
    /// </summary>
    public class HighScoreManager
    {
        /// <summary>
        /// This is null until InitilizeHSCompotent runs. Draw checks for that; Update,
        /// GetHighScores, AddHighScore and FindLocalInfo do not.
        /// </summary>
        public HighscoreComponent hsc;
        private List<Highscore> Shown = new List<Highscore>();

        public void Initilize(Game game, ContentManager Content)
        {
            Shown.Clear();   //the table is drawn with GlobalResourceLibrary.Font: nothing to load
        }

        public void InitilizeHSCompotent(Game game)
        {
            hsc = new HighscoreComponent(game, Game1.GameHelper.FirstPlayerIndex);
            hsc.Update(null);   //the storage device is chosen now, with the first player
        }

        public void Update(GameTime gameTime)
        {
            hsc.Update(gameTime);
        }

        public void GetHighScores()
        {
            // The copy is taken under the lock so that Draw can read Shown without holding it. The
            // table only changes on screen when this is called again.
            lock (hsc.Scores)
                Shown = new List<Highscore>(hsc.Scores);
        }

        public void Draw(Vector2 Position)
        {
            if (hsc == null)
                return;
            // At most ten rows are drawn.
            for (int i = 0; i < Shown.Count && i < 10; i++)
            {
                Vector2 Row = Position + new Vector2(0, i * GlobalResourceLibrary.Font.LineSpacing);
                Color color = Shown[i].IsLocal ? Color.Yellow : Color.White;
                Game1.spriteBatch.DrawString(GlobalResourceLibrary.Font, (i + 1) + ". " + Shown[i].Gamer, Row, color);
                Game1.spriteBatch.DrawString(GlobalResourceLibrary.Font, Shown[i].Wins.ToString(), Row + new Vector2(320, 0), color);
                Game1.spriteBatch.DrawString(GlobalResourceLibrary.Font, Shown[i].Loses.ToString(), Row + new Vector2(420, 0), color);
            }
        }

        /// <summary>
        /// One more win or loss on that player's entry, dated now.
        /// </summary>
        public void AddHighScore(bool win, PlayerIndex player)
        {
            // The player must be signed in, because the indexer gives null otherwise.
            string tag = Gamer.SignedInGamers[player].Gamertag;
            // Entries are matched by gamertag, and the first match wins.
            Highscore old = hsc.Scores.Find(s => s.Gamer == tag);
            // A new entry is built from the old counts rather than editing the old one. For
            // example, 3 wins and 2 losses plus a win is passed on as 4 and 2.
            Highscore score = new Highscore();
            score.When = DateTime.Now;
            score.Gamer = tag;
            score.IsLocal = true;
            if (old != null)
            {
                score.Wins = old.Wins;
                score.Loses = old.Loses;
            }
            if (win)
                score.Wins++;
            else
                score.Loses++;
            hsc.SetScore(score);
        }

        /// <summary>
        /// Marks the local gamer's own entry.
        /// </summary>
        public void FindLocalInfo()
        {
            SignedInGamer gamer = Gamer.SignedInGamers[Game1.GameHelper.FirstPlayerIndex];
            foreach (Highscore score in hsc.Scores)
                score.IsLocal = gamer != null && score.Gamer == gamer.Gamertag;
        }
    }
}
