/*
 * Runs a two-player online match over an XNA NetworkSession: it finds or creates the session,
 * exchanges timed game-state packets with the remote player, and keeps a short on-screen message
 * console. UpdateNetworkingMenu queues FindNewGame or CreateNewSession through
 * Game1.multiThreading. Whichever session results gets its join, leave and end handlers from
 * HookSessionEvents. Update must then run every frame so UpdateNetworkSession can pump the
 * session, send local state and read incoming packets. WriteData and WriteAvatar fill one shared
 * PacketWriter, and ReadData decodes the same fields in the same order into the static
 * _3DGameManager players. The sender's Player1 lands in the local Player2, so both ends must keep
 * the field order identical.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

using KiloWatt.Runtime.Support;

using InstancedModelSample;
using ExcapeFromJerseyShore;
using TeltaRix;


namespace Avatar_Jetpack
{
    #region NetworkManager class
    public class NetworkManager
    {
        /// <summary>
        /// Kind of icon passed to ActivateIcon; UpdateMessages hides the icon again after a fixed
        /// number of frames.
        /// </summary>
        public enum IconType
        { 
            selfPwn,
            kill,
            tie
        }

        #region Local Vars

        /// <summary>
        /// Static hold-off counter for ring sync. ReadData sets it to 200 after adopting a ring
        /// change and lowers it twice per state packet, so remote ring counts are ignored for about
        /// a hundred packets afterwards.
        /// </summary>
        public static int RingChangeCount = 0;

        private int CheckPlayersCount = 0;
        /// <summary>
        /// Countdown in send ticks before our avatar is resent. ReadData sets it to 100 when the
        /// remote reports it has no avatar yet. SendLocalData sends the avatar on the tick where
        /// the value read is 1, then keeps counting below zero, which re-arms the reset.
        /// </summary>
        private int writeAvatarCount = 0;
        private int sendAvatarCount = 0;
        // Random number generator for effects
        private Random rand = new Random();

        // Client objects.
        public NetworkSession networkSession;
        public AvailableNetworkSessionCollection availableSessions;
        private string errorMessage;
        private NetworkSessionProperties identifier_;

        // Networked data
        PacketWriter packetWriter = new PacketWriter();
        /// <summary>
        /// Shared by every ReceiveData call in UpdateNetworkSession; each packet is fully consumed
        /// by ReadData before the next one is read into it.
        /// </summary>
        PacketReader packetReader = new PacketReader();
        /// <summary>
        /// Byte count of an avatar description, both written and read; sender and receiver must use
        /// the same value or the avatar packet is misread.
        /// </summary>
        private int AvatarDescriptionLength = 1021;
        /// <summary>
        /// Marker a non-host writes in the wind slot. Receivers compare only its X component to
        /// tell host packets, which carry real wind and game state, from non-host ones.
        /// </summary>
        private Vector3 IrreggularWindVelo = new Vector3(100, 100, 100);

        /// <summary>
        /// Scratch value for the two ring bytes read in ReadData; it is overwritten before each
        /// use.
        /// </summary>
        int newRings = 0;

        /// <summary>
        /// Milliseconds accumulated since the last send; compared against interval in
        /// SendLocalData.
        /// </summary>
        private float Timer;

        // The larger this value, the less bandwidth the game will consume.
        // Low values send more packets, giving a smoother game, but at the
        // risk of saturating the network.
        float interval = 100;

        #endregion

        #region Session and packet functions

        /// <summary>
        /// Initilize this class
        /// </summary>
        public void Initilize()
        {
            // InviteAccepted is a static event, so each call to Initilize adds another
            // subscription.
            NetworkSession.InviteAccepted +=
                new EventHandler<InviteAcceptedEventArgs>(
                    NetworkSession_InviteAccepted);

            identifier_ = new NetworkSessionProperties();
            identifier_[0] = 200;
        }

        /// <summary>
        /// Updates the session and the messages
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // Session work is skipped once a handler has disposed or cleared the session; any
            // exception from it is swallowed so one bad frame does not stop the game loop.
            if (networkSession != null && !networkSession.IsDisposed)
            {
                try
                {
                    UpdateNetworkSession(gameTime);
                }
                catch (Exception)
                {
                }
            }

            // Runs even with no session so the message console and icon keep aging out on menus.
            UpdateMessages();
        }

        /// <summary>
        /// Handles gamer join events.
        /// </summary>
        void GamerJoinedEventHandler(object sender, GamerJoinedEventArgs e)
        {
            // Clearing this makes our next state packet report that we lack the opponent's avatar,
            // which makes the other side schedule a resend of it.
            _3DGameManager.Player1.HasOpponentAvatar = false;

            // First player plays player 2
            if (e.Gamer.IsLocal)
            {
                //first player to join
                if (e.Gamer.IsHost)
                {
                    // When the local gamer is the host, the opponent in Player2 is marked as not
                    // host, and the reverse when it is not.
                    _3DGameManager.Player2.Gamer.Host = false;
                }
                else//this player is the second to join
                {
                    _3DGameManager.Player2.Gamer.Host = true;
                }
                // Both join paths reset the match; only a local join also switches to the main
                // game screen.
                MainGame.GameManager.ResetGame(Game1.GameHelper.FirstPlayerIndex, Game1.GameHelper.FirstPlayerIndex);
                Game1.ChangeScreen(Game1.MainGameScreen);
            }
            else//local player is on second
            {
                if (e.Gamer.IsHost)
                {
                    _3DGameManager.Player2.Gamer.Host = true;
                }
                else
                {
                    _3DGameManager.Player2.Gamer.Host = false;
                }
                MainGame.GameManager.ResetGame(Game1.GameHelper.FirstPlayerIndex, Game1.GameHelper.FirstPlayerIndex);
            }

            // With a single gamer this is our own arrival in an empty session, so no join message
            // is shown.
            if (networkSession.AllGamers.Count > 1)
            {
                AddMessage(e.Gamer.Gamertag + " Joined Game", new Color(253, 250, 199));
            }
        }


        /// <summary>
        /// Handles gamer left events.
        /// </summary>
        void GamerLeftEventHandler(object sender,
                                      GamerLeftEventArgs e)
        {
            // Leaving tears down the whole session for whoever leaves, local or remote.
            AddMessage(e.Gamer.Gamertag + " Left Game", Color.Red);

            // Both checks are needed: the session may already be disposed by another handler
            // before it is cleared.
            if (networkSession != null)
            {
                if (!networkSession.IsDisposed)
                {
                    networkSession.Dispose();
                }
                networkSession = null;
            }

            // A remote departure sends us back a screen and may record a result.
            if (!e.Gamer.IsLocal)
            {
                Game1.LastScreen();
                if (_3DGameManager.CurrentGameState != _3DGameManager.GameState.GameOver)
                {
                    // True unless both players still hold 3 rings; the score is recorded with true
                    // here and false when the local player backs out.
                    if (_3DGameManager.Player1.NumRings != 3 || _3DGameManager.Player2.NumRings != 3)
                    {
                        Game1.HSManager.AddHighScore(true, _3DGameManager.Player1.playerIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Event handler for when the host ends the session.
        /// </summary>
        private void SessionEndedEventHandler(object sender, NetworkSessionEndedEventArgs e)
        {
            Game1.LastScreen();
            // The end reason is stored and shown only while the Y button is held, as with the
            // other status messages.
            errorMessage = e.EndReason.ToString();
            if (Game1.GameHelper.GS.IsButtonDown(Buttons.Y))
            {
                AddMessage(errorMessage, Color.Red);
            }

            // Clean up the session.
            if (networkSession != null)
            {
                if (!networkSession.IsDisposed)
                {
                    networkSession.Dispose();
                }
                networkSession = null;
            }
        }

        /// <summary>
        /// Updates our local session, receiving packets etc.
        /// </summary>
        private void UpdateNetworkSession(GameTime gameTime)
        {
            // Update raises the join, leave and end events, whose handlers can dispose and null
            // networkSession, so it is checked again right after.
            if (networkSession != null)
            {
                networkSession.Update();
            }

            if (networkSession == null)
            {
                return;
            }

            // With more than one gamer the opponent is networked. Every remote gamer's tag is
            // copied to Player2, with the last remote one kept, and the local tag to Player1.
            if (networkSession.AllGamers.Count > 1)
            {
                _3DGameManager.Player2.Gamer.Networked = true;
                for (int m = 0; m < networkSession.AllGamers.Count; m++)
                {
                    if (!networkSession.AllGamers[m].IsLocal)
                    {
                        _3DGameManager.Player2.Gamer.GamerTag = networkSession.AllGamers[m].Gamertag;
                    }
                    else//gamer is local
                    {
                        _3DGameManager.Player1.Gamer.GamerTag = networkSession.AllGamers[m].Gamertag;
                    }
                }
            }
            else
            {
                _3DGameManager.Player2.Gamer.GamerTag = "";
                _3DGameManager.Player2.Gamer.Networked = false;
            }

            // Send happens before receive each frame. Only the first local gamer reads packets,
            // and each packet is handed to UpdateRemoteData, which drops any not sent by a remote
            // gamer.
            if (networkSession != null && networkSession.LocalGamers.Count > 0)
            {
                SendLocalData(gameTime); //Write
                // Read all the packets and update the remote data.
                while (networkSession.LocalGamers[0].IsDataAvailable)
                {
                    NetworkGamer sender;

                    // Read a single packet from the network.
                    networkSession.LocalGamers[0].ReceiveData(packetReader, out sender);

                    // Update the remote gamer with the data from this packet.
                    UpdateRemoteData(sender, packetReader);  //Read data!
                }
            }

            // Quit the game when the gamer presses the back button.
            if (Game1.GameHelper.CheckInput(Buttons.Back))
            {
                // Back leaves the match: it goes back a screen, records a result when an opponent
                // was connected and the match was not over, and disposes the session.
                Game1.LastScreen();

                if (_3DGameManager.Player2.Gamer.Networked)
                {
                    if (_3DGameManager.CurrentGameState != _3DGameManager.GameState.GameOver)
                    {
                        if (_3DGameManager.Player1.NumRings != 3 || _3DGameManager.Player2.NumRings != 3)
                        {
                            Game1.HSManager.AddHighScore(false, _3DGameManager.Player1.playerIndex);
                        }
                    }
                }
                // networkSession is known non-null here because the early return above covers
                // null, and no event runs between the two.
                networkSession.Dispose();
                networkSession = null;
            }
        }
        #endregion

        #region write and Send data/Avatar

        /// <summary>
        /// Helper write avatar function
        /// </summary>
        /// <param name="Description"></param>
        public void WriteAvatar(AvatarDescription Description)
        {
            // Avatar packet layout: a type byte followed by exactly AvatarDescriptionLength
            // description bytes.
            packetWriter.Write((byte)PacketType.AvatarPacket);

            packetWriter.Write(Description.Description, 0, AvatarDescriptionLength);

            // Sent reliably, unlike the state packets, so the avatar is not dropped. SendData also
            // empties packetWriter for the next packet.
            networkSession.LocalGamers[0].SendData(
                packetWriter,
                SendDataOptions.ReliableInOrder);
        }

        /// <summary>
        /// Helper function for sending data over network.
        /// </summary>
        public void WriteData(bool host)
        {
            // State packet layout read back by ReadData: type byte, firing flag, arrow direction,
            // avatar-received flag, wind vector, state byte, then rings, animation and stand count
            // for Player1 and Player2, then high-score data.
            packetWriter.Write((byte)PacketType.FireArrowPacket);
            // Sent as a flag only (true when FireCount is above zero), and the receiver stores it
            // in Player2.isFiring.
            packetWriter.Write(_3DGameManager.Player1.FireCount > 0);
            packetWriter.Write(_3DGameManager.Player1.ArrowDirection);

            //need this in case of a misfire
            // this is turned off after being seen by the server
            packetWriter.Write(_3DGameManager.Player1.HasOpponentAvatar);

            // Only the host's wind and game state are authoritative. A non-host writes the marker
            // vector and 99 so the packet keeps the same length and field order.
            if (host)
            {
                packetWriter.Write(_3DGameManager.WindVelocity);
                packetWriter.Write((byte)_3DGameManager.CurrentGameState);
            }
            else
			{
                // The receiver recognizes this vector by its X value and then discards the
                // following state byte.
                packetWriter.Write(IrreggularWindVelo);
                packetWriter.Write((byte)99);
            }

            //Player1
            packetWriter.Write((byte)_3DGameManager.Player1.NumRings);//from player 1
			
			// Animation is written as a byte and the stand count as a short, so both must fit
			// those ranges to arrive unchanged.
			packetWriter.Write((byte)_3DGameManager.Player1.Gamer.CurrentAnimation);
			// Stand count travels with the animation so the receiver can start a copied Laugh or
			// Faint at the same point.
			packetWriter.Write((short)(_3DGameManager.Player1.Gamer.standCount));
			
            //Player2
			packetWriter.Write((byte)_3DGameManager.Player2.NumRings);
			
			// Our view of the opponent is sent too; the receiver applies it to its own Player1.
			packetWriter.Write((byte)_3DGameManager.Player2.Gamer.CurrentAnimation);
			packetWriter.Write((short)(_3DGameManager.Player2.Gamer.standCount));

            // Appended last; ReadScoreData on the other side must read exactly what this writes.
            Game1.HSManager.hsc.GetNextHighScoreToSend(packetWriter);

        }

        /// <summary>
        /// Helper function for reading data
        /// </summary>
        /// <param name="PlayerIndex"></param>
        /// <param name="reader"></param>
        public void ReadData(int PlayerIndex, PacketReader reader)
        {
            try
            {
                // The type byte selects the layout; unknown types are ignored, and the rest of the
                // packet is left unread.
                int packetType = reader.ReadByte();
                switch (packetType)
                {
                    // Fields are read in WriteData's order. The sender's Player1 fields go to the
                    // local Player2, and its Player2 fields to the local Player1.
                    case (int)PacketType.FireArrowPacket:
                        _3DGameManager.Player2.isFiring = reader.ReadBoolean();
                        _3DGameManager.Player2.ArrowDirection = reader.ReadVector3();//may not be the force direction

                        // The remote's "has opponent avatar" flag. If it is false and no resend is
                        // pending (writeAvatarCount below zero), our avatar is resent about 100
                        // send ticks later.
                        if (!reader.ReadBoolean())
                        {
                            //turn off the avatar bool to synch players
                            if (writeAvatarCount < 0)
                            {
                                writeAvatarCount = 100;
                            }
                        }

                        // A host packet carries real wind and state; a non-host packet carries the
                        // marker vector.
                        Vector3 WindVelo = reader.ReadVector3();

                        // Only the host's packets drive wind and turns, so only the non-host side
                        // ever applies these.
                        if (WindVelo.X != IrreggularWindVelo.X)
                        {
                            //modify the position of the wind mover
                            _3DGameManager.WindVelocity = -WindVelo;

                            // Turns are mirrored: the host's Player1Turn is the opponent's turn
                            // here. If both sides claim the same turn number, the local state is
                            // flipped, e.g. the host says Player1Turn while we are in Player1Turn,
                            // so we switch to Player2Turn.
                            _3DGameManager.GameState state = (_3DGameManager.GameState)reader.ReadByte();
                            if (state == _3DGameManager.GameState.Player1Turn)
                            {
                                if (_3DGameManager.CurrentGameState == _3DGameManager.GameState.Player1Turn)
                                {
                                    _3DGameManager.Player1TurnLast = false;
                                    _3DGameManager.CurrentGameState = _3DGameManager.GameState.Player2Turn;
                                }
                            }
                            else if (state == _3DGameManager.GameState.Player2Turn)
                            {
                                if (_3DGameManager.CurrentGameState == _3DGameManager.GameState.Player2Turn)
                                {
                                    _3DGameManager.Player1TurnLast = true;
                                    _3DGameManager.CurrentGameState = _3DGameManager.GameState.Player1Turn;
                                }
                            }

                        }
                        else
                        {
                            // Discards the non-host's state byte so the following reads stay
                            // aligned.
                            reader.ReadByte();
                        }
                        // The sender's own ring count, applied to our Player2.
                        newRings = reader.ReadByte();
                        // Ignored while the hold-off counter is not negative. The counter is
                        // decremented even when ignored, so it runs out after about a hundred
                        // packets.
                        if (RingChangeCount-- < 0)//stops the net code from overwriting and messing up
                        {                            
                            if (newRings != _3DGameManager.Player2.NumRings)
                            {
                                RingChangeCount = 200;
                                // Rings can only go down through sync: local 3 and remote 2 gives
                                // 2, while local 2 and remote 3 keeps 2 but still restarts the
                                // hold-off.
                                _3DGameManager.Player2.NumRings = Math.Min(newRings, _3DGameManager.Player2.NumRings);
                            }
                        }
						
						// Both animation fields are always read to stay aligned, but only a remote
						// Laugh or Faint that differs from the current one is adopted.
						AvatarHotDog.AvatarPlayer.AimationState animState2 = (AvatarHotDog.AvatarPlayer.AimationState)reader.ReadByte();
						int AnimCount2 = reader.ReadInt16();
							
						if (_3DGameManager.Player2.Gamer.CurrentAnimation != animState2)
						{
							if (animState2 == AvatarHotDog.AvatarPlayer.AimationState.Laugh || animState2 == AvatarHotDog.AvatarPlayer.AimationState.Faint)
							{				
								_3DGameManager.Player2.Gamer.CurrentAnimation = animState2;					
								_3DGameManager.Player2.Gamer.standCount = AnimCount2;
							}
						}						
						
                        // The sender's view of us, applied to our Player1 with the same hold-off
                        // and minimum rules; both ring reads share one counter.
                        newRings = reader.ReadByte();
                        if (RingChangeCount-- < 0)
                        {
                            if (newRings != _3DGameManager.Player1.NumRings)
                            {
                                RingChangeCount = 200;
                                _3DGameManager.Player1.NumRings = Math.Min(newRings, _3DGameManager.Player1.NumRings);
                            }
                        }
						// Same rule for our own player: only Laugh or Faint from the remote side
						// replaces the local animation and its stand count.
						AvatarHotDog.AvatarPlayer.AimationState animState1 = (AvatarHotDog.AvatarPlayer.AimationState)reader.ReadByte();
						int AnimCount1 = reader.ReadInt16();
						
						if (_3DGameManager.Player1.Gamer.CurrentAnimation != animState1)
						{
							if (animState1 == AvatarHotDog.AvatarPlayer.AimationState.Laugh || animState1 == AvatarHotDog.AvatarPlayer.AimationState.Faint)
							{
								
								_3DGameManager.Player1.Gamer.CurrentAnimation = animState1;					
								_3DGameManager.Player1.Gamer.standCount = AnimCount1;
							}
						}

                        // Reads the high-score data appended at the end of every state packet.
                        Game1.HSManager.hsc.ReadScoreData(reader);

                        break;
                    case (int)PacketType.AvatarPacket:
                        try
                        {
                            // Reads a fixed length; a shorter packet throws and is caught below.
                            byte[] data = reader.ReadBytes(AvatarDescriptionLength);

                            // Set before loading, so our next state packet tells the sender it can
                            // stop resending, even if the description turns out invalid.
                            _3DGameManager.Player1.HasOpponentAvatar = true;

                            AvatarDescription AD = new AvatarDescription(data);

                            // An invalid description is replaced by a random avatar rather than
                            // leaving the opponent without one.
                            if (AD.IsValid)
                            {
                                _3DGameManager.Player2.Gamer.LoadAvatar(AD);
                            }
                            else
                            {
                                _3DGameManager.Player2.Gamer.LoadAvatar(AvatarDescription.CreateRandom());
                            }
                        }
                        catch (Exception)
                        {
                            if (Game1.GameHelper.GS.IsButtonDown(Buttons.Y))
                            {
                                AddMessage("AvatarNotLoadedException", Color.Green);
                            }
                        }
                        break;
                }

            }
            catch
            {
                // Read errors are dropped silently unless Y is held. Fields already assigned
                // before the failure keep their new values.
                if (Game1.GameHelper.GS.IsButtonDown(Buttons.Y))
                {
                    AddMessage("DataReadError", Color.Green);
                }
            }
        }

        /// <summary>
        /// Sends this local client's gameplay data to the server.
        /// </summary>
        void SendLocalData(GameTime gameTime)
        {
            // Frame time is added until it passes interval. The timer then restarts from zero, so
            // the leftover part of the interval is dropped.
            float milliseconds = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            Timer += milliseconds;

            if (Timer > interval)
            {
                Timer = 0.0f;

                // Each packet goes out through LocalGamers[0], whichever gamer the loop is on; the
                // gamer's IsHost only decides which WriteData variant is built.
                foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                {
                    // Post-decrement runs on every send tick, so the counter falls by one each
                    // time. An avatar tick replaces that tick's state packet.
                    if (writeAvatarCount-- == 1)
                    {
                        WriteAvatar(_3DGameManager.Player1.Gamer.Discription);
                    }
                    else
                    {
                        WriteData(gamer.IsHost);                        

                        // State packets are in order but unreliable; a lost one is simply
                        // superseded by the next.
                        networkSession.LocalGamers[0].SendData(
                            packetWriter,
                            SendDataOptions.InOrder);
                    }
                }
            }
        }

        /// <summary>
        /// Handles incoming data for a remote network gamer.
        /// </summary>
        void UpdateRemoteData(NetworkGamer sender,
                                     PacketReader reader)
        {
            if (networkSession != null && networkSession.LocalGamers.Count > 0
                && sender != null && !sender.IsLocal)
            {
                // Only gamers other than the local one reach ReadData; the index argument is not
                // read there.
                ReadData(0, reader);
            }
        }

        #endregion

        #region Message Handling/Session Chatter console

        /// <summary>
        /// Local class for storing a message and color.
        /// </summary>
        private struct MessageAndColor
        {
            public string message;
            public Color color;
        }

        /// <summary>
        /// Console queue, oldest first; Draw shows up to its first four entries.
        /// </summary>
        List<MessageAndColor> messages = new List<MessageAndColor>();
        /// <summary>
        /// Frames until the oldest message is removed: 41 updates for the first removal, then 101
        /// for each one after.
        /// </summary>
        int MessageCount = 40;

        /// <summary>
        /// Adds messages to the console.
        /// </summary>
        public void AddMessage(string Message, Color color)
        {
            MessageAndColor mac;
            mac.message = Message;
            mac.color = color;
            messages.Add(mac);
        }


        /// <summary>
        /// Resets messages
        /// </summary>
        public void ResetMessages()
        {
            messages.Clear();
        }

        /// <summary>
        /// Updates the messages on the display
        /// </summary>
        public void UpdateMessages()
        {
            // The countdown only runs while messages exist, so it resumes where it stopped when
            // new ones arrive.
            if (messages.Count > 0)
            {
                MessageCount--;
                if (MessageCount < 0)
                {
                    // Reset after each removal, so messages expire one at a time rather than all
                    // together.
                    MessageCount = 100;
                    messages.RemoveAt(0);
                }
            }

            if (ShowIcon)
            {
                // The icon hides once the post-incremented count exceeds 250, on the 252nd update
                // after ActivateIcon.
                if (IconCount++ > 250)
                {
                    ShowIcon = false;
                }
            }
        }

        int IconCount = 0;
        bool ShowIcon = false;
        IconType iconType;

        /// <summary>
        /// Restarts the display timer, so a new icon always gets the full display time.
        /// </summary>
        public void ActivateIcon(IconType type)
        {
            iconType = type;
            ShowIcon = true;
            IconCount = 0;
        }

        public void Draw()
        {
            //draw messages
            for (int m = 0; m < Math.Min(4, messages.Count); m++)
            {
                // Each message is drawn twice: a black copy one pixel down and right as a shadow,
                // then the colored text. Lines are 40 pixels apart.
                Game1.spriteBatch.DrawString(GlobalResourceLibrary.Font,
                    messages[m].message, new Vector2(415, 527) +
                    new Vector2(0, m * 40), Color.Black, 0.0f,
                    Vector2.Zero, 0.3f, SpriteEffects.None, 0.0f);

                Game1.spriteBatch.DrawString(GlobalResourceLibrary.Font,
                    messages[m].message, new Vector2(414, 526) +
                    new Vector2(0, m * 40), messages[m].color, 0.0f,
                    Vector2.Zero, 0.3f, SpriteEffects.None, 0.0f);
            }
        }

		/// <summary>
        /// Updates the networking asking for new games/making new games
        /// </summary>
        public void UpdateNetworkingMenu()
        {
            // While searching, any pending create count is cleared, and a new search is queued
            // only when none is running.
            if (LookingForEmptyGames)
            {
                createCount = 0;
                if (!FindingSesh)
                {
                    FindingSesh = true;     //one search at a time: a second one would dispose the session just joined
                    // FindNewGame runs as a queued task and clears FindingSesh itself on every
                    // exit path.
                    Game1.multiThreading.AddTask(FindNewGame, null, null);
                }
            }

            #region attempt to back out of finding a session
            // A stops searching and requests up to three create attempts; a generic failure in
            // CreateNewSession adds the attempt back.
            if (Game1.GameHelper.CheckInput(Buttons.A))//stop findingSessions attempts
            {
                LookingForEmptyGames = false;//stop finding session
                createCount = 3;//force the App to start a game
            }
            #endregion

            //while making a new game
            if (createCount > 0)
            {
                // Only one create runs at a time. CreateNewSession clears TryingToCreateGame when
                // it finishes or fails, which allows the next attempt.
                if (!TryingToCreateGame)
                {
                    TryingToCreateGame = true;
                    createCount--;
                    Game1.multiThreading.AddTask(CreateNewSession, null, null);
                }
            }
        }
        /// <summary>
        /// Set here and in FindNewGame, and cleared by FindNewGame; it keeps a second search from
        /// disposing a session just joined.
        /// </summary>
        bool FindingSesh = false;

        bool TryingToCreateGame = false;
        

        #region thread functions synch to mainThread

        /// <summary>
        /// This is a thread function
        /// </summary>
        private void FindNewGame()
        {
            // Clears the console so search status starts from an empty list.
            ResetMessages();

            if (Game1.GameHelper.GS.IsButtonDown(Buttons.Y))
            {
                AddMessage("Finding sessions..", Color.White);
            }
            FindingSesh = true;

            try
            {
                // Online play needs the first player signed in to Live with online-session
                // privilege; otherwise the privilege exception path shows a message box and goes
                // back.
                if (Gamer.SignedInGamers[Game1.GameHelper.FirstPlayerIndex] != null
                    && Gamer.SignedInGamers[Game1.GameHelper.FirstPlayerIndex].IsSignedInToLive
                    && Gamer.SignedInGamers[Game1.GameHelper.FirstPlayerIndex].Privileges.AllowOnlineSessions)
                {
                    // Old search results and any current session are disposed before searching, so
                    // every search starts from no session.
                    if (availableSessions != null)
                    {
                        if (availableSessions.IsDisposed)
                        {
                            availableSessions = null;
                        }
                        else
                        {
                            availableSessions.Dispose();
                            availableSessions = null;
                        }
                    }
                    if (networkSession != null)
                    {
                        if (networkSession.IsDisposed)
                        {
                            networkSession = null;
                        }
                        else
                        {
                            networkSession.Dispose();
                            networkSession = null;
                        }
                    }

                    // Searches player matches for one local gamer with no property filter.
                    availableSessions = NetworkSession.Find(NetworkSessionType.PlayerMatch, 1, null);

                    if (availableSessions.Count == 0)
                    {
                        if (Game1.GameHelper.GS.IsButtonDown(Buttons.Y))
                        {
                            AddMessage("No network sessions found.", Color.Green);
                        }
                        FindingSesh = false;

                        return;
                    }

                    // Join the first session we found.
                    for (int m = 0; m < availableSessions.Count && networkSession == null; m++)
                    {
                        // Only sessions with property slot 0 unset are candidates. The outer loop
                        // stops as soon as a join succeeds.
                        if (!availableSessions[m].SessionProperties[0].HasValue)
                        {
                            // Join the first session we found.

                            for (int a = 0; a < availableSessions.Count; a++)
                            {
                                try
                                {
                                    // Join is tried on the same entry m up to Count times,
                                    // stopping at the first success; failures are swallowed.
                                    networkSession = NetworkSession.Join(availableSessions[m]);

                                    // Events must be hooked right after assignment so join, leave
                                    // and end are handled for this session.
                                    HookSessionEvents();

                                    break;
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }

                    FindingSesh = false;
                }
                else
                {
                    throw new GamerPrivilegeException();
                }
            }
            catch (GamerPrivilegeException ex)
            {
                // The box is shown only when the Guide is not already up, since a second one
                // cannot be opened then.
                if (!Guide.IsVisible)
                {
                    List<string> buttons = new List<string>();
                    buttons.Add("OK");
                    // Show the dialog
                    Guide.BeginShowMessageBox("Gold Account Required For Online Play",
                         "All signed in accounts must have a valid Xbox Live Gold Account",
                         buttons, 0, MessageBoxIcon.Alert,
                         new AsyncCallback(ShowSignIn), null);
                }
                FindingSesh = false;
                if (Game1.GameHelper.GS.IsButtonDown(Buttons.Y))
                {
                    AddMessage(ex.Message, Color.Green);
                }
                // Goes back from the online menu after the privilege failure.
                FadeTransition.ActivateBack();
            }
            catch (InvalidOperationException e)
            {
                if (Game1.GameHelper.GS.IsButtonDown(Buttons.Y))
                {
                    AddMessage(e.Message, Color.Green);
                }
                FindingSesh = false;
            }
            catch (Exception ex)
            {
                if (Game1.GameHelper.GS.IsButtonDown(Buttons.Y))
                {
                    AddMessage(ex.Message, Color.Green);
                }
                FindingSesh = false;
            }
        }
        /// <summary>
        /// Start a new session
        /// </summary>
        private void CreateNewSession()
        {
            if (Game1.GameHelper.GS.IsButtonDown(Buttons.Y))
            {
                AddMessage("Creating session...", Color.White);
            }

            // Any previous session is disposed before creating, so only one session is held at a
            // time.
            if (networkSession != null)
            {
                if (!networkSession.IsDisposed)
                {
                    networkSession.Dispose();
                }
                networkSession = null;
            }
            try
            {
                if (Gamer.SignedInGamers[Game1.GameHelper.FirstPlayerIndex] != null
                    && Gamer.SignedInGamers[Game1.GameHelper.FirstPlayerIndex].IsSignedInToLive
                    && Gamer.SignedInGamers[Game1.GameHelper.FirstPlayerIndex].Privileges.AllowOnlineSessions)
                {
                    // Player match for one local gamer, at most two gamers, no private slots and
                    // no session properties.
                    networkSession = NetworkSession.Create(NetworkSessionType.PlayerMatch, 1, 2, 0, null);

                    // Host migration and join-in-progress let the match continue when the host
                    // leaves and let an opponent join a running session.
                    networkSession.AllowHostMigration = true;
                    networkSession.AllowJoinInProgress = true;

                    // Success clears the pending create count so UpdateNetworkingMenu stops
                    // queuing attempts.
                    createCount = 0;

                    // Hook events
                    HookSessionEvents();

                    TryingToCreateGame = false;

                    // Sets LookingForEmptyGames back to true, its initial value.
                    LookingForEmptyGames = true;
                }
                else
                {
                    throw new GamerPrivilegeException();
                }
            }
            catch (GamerPrivilegeException)
            {
                if (!Guide.IsVisible)
                {
                    List<string> buttons = new List<string>();
                    buttons.Add("OK");
                    // Show the dialog
                    Guide.BeginShowMessageBox(
                         "Gold Account Required For Online Play",
                         "Jet Pack War is primarily an online game.  This requires the full version of the game and an Xbox Live Gold account. Without an Xbox Live Gold account you will not be able to use the online features.\nPractice mode is avalible for non signed in users.",
                         buttons, 0, MessageBoxIcon.Alert,
                         new AsyncCallback(ShowSignIn), null);
                }
                // After a privilege failure the decremented createCount stays as it is, so at most
                // the remaining requested attempts follow.
                TryingToCreateGame = false;
                FadeTransition.ActivateBack();
            }
            catch (Exception ex)
            {
                TryingToCreateGame = false;
                // Puts back the attempt taken in UpdateNetworkingMenu, so generic failures keep
                // retrying without using up the count.
                createCount++;
                if (Game1.GameHelper.GS.IsButtonDown(Buttons.Y))
                {
                    AddMessage(ex.Message, Color.Green);
                }
            }
        }
        /// <summary>
        /// Static, so the search and create requests are shared across all NetworkManager
        /// instances.
        /// </summary>
        public static bool LookingForEmptyGames = true;
        public static int createCount = 0;
        #endregion
        #endregion

        /// <summary>
        /// Closes the message box
        /// </summary>
        /// <param name="Result"></param>
        private void ShowSignIn(IAsyncResult Result)
        {
            // Only completes the asynchronous message box; nothing is done with the chosen button.
            Guide.EndShowMessageBox(Result);
        }

        /// <summary>
        /// Must be called after each new session is assigned to networkSession, because handlers
        /// belong to the session object and a replaced session keeps none of them.
        /// </summary>
        void HookSessionEvents()
        {
            networkSession.GamerJoined += GamerJoinedEventHandler;

            networkSession.SessionEnded += SessionEndedEventHandler;

            networkSession.GamerLeft += GamerLeftEventHandler;
        }

        private void NetworkSession_InviteAccepted(object sender,
                                                   InviteAcceptedEventArgs e)
        {
            try
            {
                // An accepted invite replaces any current session, joining with one local gamer.
                if (networkSession != null)
                {
                    networkSession.Dispose();
                    networkSession = null;
                }

                networkSession = NetworkSession.JoinInvited(1);

                HookSessionEvents();
                // Marks the match as networked for the rest of the game.
                _3DGameManager.NetworkGame = true;
            }
            catch (Exception)
            {
                // A failed invite join only steps back a screen; the exception is not reported.
                Game1.LastScreen();
            }
        }
    }
    #endregion
}
