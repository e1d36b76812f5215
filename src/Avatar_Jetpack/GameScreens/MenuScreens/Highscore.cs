#region Using Statements
using System;
using System.Diagnostics;

using Microsoft.Xna.Framework.Net;

#endregion

namespace Highscores
{
    /// <summary>
    /// A network highscore item
    /// </summary>
    public class Highscore : IComparable<Highscore>
    {
        /// <summary>
        /// datetime when entry was made
        /// </summary>
        public DateTime When;

        /// <summary>
        /// player nickname
        /// </summary>
        public string Gamer;

        /// <summary>
        /// player wins
        /// </summary>
        public int Wins = 0;

        /// <summary>
        /// player loses
        /// </summary>
        public int Loses = 0;
        /// <summary>
        /// indicator of a local item
        /// </summary>
        public bool IsLocal = false;

        /// <summary>
        /// generates a string representing this instance
        /// (if new values are added they MUST be AT THE END!!!)
        /// </summary>
        /// <returns>a string representing this instance</returns>
        public string Encode()
        {
            // Fields are joined by ';' in the order Decode expects. A Gamer containing ';' yields
            // more than four fields, so Decode rejects it. IsLocal is not encoded and stays false
            // after a Decode.
            return string.Format("{0};{1};{2};{3}",
                this.When.Ticks,
                this.Gamer,
                this.Wins,
                this.Loses
                );
        }

        /// <summary>
        /// fills the data with informations parsed from a string
        /// (if new values are added they MUST be at the END!!!)
        /// </summary>
        /// <param name="str">the string to parse</param>
        /// <returns>success</returns>
        public bool Decode(string str)
        {
            try
            {
                if (str == null) return false;
                string[] line = str.Split(';');
                // Any field count other than four is rejected, including lines with an appended
                // extra field.
                if (line.Length != 4) return false;
                // A bad or out-of-range number throws and is caught below. Fields assigned before
                // that point keep their new values.
                this.When = new DateTime(Int64.Parse(line[0]));
                this.Gamer = line[1];
                this.Wins = int.Parse(line[2]);
                this.Loses = int.Parse(line[3]);
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("{0}: {1}", HighscoreComponent.HostType, ex.Message));
                return false;
            }
        }

        /// <summary>
        /// writes an item to a writer
        /// </summary>
        /// <param name="wr">the writer</param>
        /// <returns>success</returns>
        public bool Write(PacketWriter wr)
        {
            try
            {
                // The truncation changes this instance's Gamer, not only the written copy. A null
                // Gamer throws here, and the method returns false.
                if (this.Gamer.Length > 32) this.Gamer = this.Gamer.Substring(0, 32);
                // The write order (ticks, name, wins, loses) must match the read order in Read.
                wr.Write(this.When.Ticks);
                wr.Write(this.Gamer);
                wr.Write(this.Wins);
                wr.Write(this.Loses);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("{0}: {1}", HighscoreComponent.HostType, ex.Message));
                return false;
            }
            return true;
        }

        /// <summary>
        /// reads an item from a reader
        /// </summary>
        /// <param name="rd">the reader</param>
        /// <returns>success</returns>
        public bool Read(PacketReader rd)
        {
            try
            {
                // A packet that is too short throws and the method returns false. Fields read
                // before the failure stay updated.
                this.When = new DateTime(rd.ReadInt64());
                this.Gamer = rd.ReadString();
                this.Wins = rd.ReadInt32();
                this.Loses = rd.ReadInt32();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("{0}: {1}", HighscoreComponent.HostType, ex.Message));
                return false;
            }
            return true;
        }
        #region IComparable<Highscore> Members

        /// <summary>
        /// item comparer
        /// (used for sorting)
        /// </summary>
        /// <param name="other">the other object</param>
        /// <returns>status of comparing</returns>
        public int CompareTo(Highscore other)
        {
            // any entry is always greater than null
            if (other == null)
                return -1;

            // anything else is dependant upon value chain
            else if (other.Wins > this.Wins)
                return 1;
            else if (other.Wins < this.Wins)
                return -1;
            else if (other.When > this.When)
                return 1;
            else if (other.When < this.When)
                return -1;
            else
                return other.Gamer.CompareTo(this.Gamer);
        }

        #endregion
    }

}
