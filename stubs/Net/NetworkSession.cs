// Stands in for Microsoft.Xna.Framework.Net (XNA 3.1 System Link sessions): sessions are TCP listeners on this machine
// (BOWMAN_NET_ADDRESS, default 127.0.0.1, a free port) that register in the BOWMAN_NET_REGISTRY folder for Find.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType { Local, SystemLink, PlayerMatch, Ranked }

    public enum SendDataOptions { None, Reliable, InOrder, ReliableInOrder, Chat }

    public enum NetworkSessionEndReason { ClientSignedOut, HostEndedSession, RemovedByHost, Disconnected }

    public class NetworkSessionProperties
    {
        readonly int?[] values = new int?[8];

        public int? this[int index]
        {
            get { return values[index]; }
            set { values[index] = value; }
        }

        internal string Encode() => string.Join(",", values);

        internal static NetworkSessionProperties Parse(string line)
        {
            NetworkSessionProperties properties = new NetworkSessionProperties();
            string[] parts = line.Split(',');
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i].Length > 0)
                {
                    properties[i] = int.Parse(parts[i]);
                }
            }
            return properties;
        }
    }

    public class AvailableNetworkSession
    {
        internal string Address;
        internal int Port;

        public NetworkSessionProperties SessionProperties { get; internal set; }
    }

    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> sessions) : base(sessions) { }

        public bool IsDisposed { get; private set; }

        public void Dispose() { IsDisposed = true; }
    }

    public class NetworkGamer : Gamer
    {
        internal TcpClient Client;
        internal BinaryWriter Writer;

        internal NetworkGamer(string gamertag, byte id, bool isHost)
        {
            Gamertag = gamertag;
            Id = id;
            IsHost = isHost;
        }

        public byte Id { get; }
        public bool IsHost { get; }
        public bool IsLocal => this is LocalNetworkGamer;
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        readonly NetworkSession session;
        internal readonly Queue<KeyValuePair<NetworkGamer, byte[]>> Inbox = new Queue<KeyValuePair<NetworkGamer, byte[]>>();

        internal LocalNetworkGamer(NetworkSession session, byte id, bool isHost)
            : base(Gamer.SignedInGamers[0].Gamertag, id, isHost)
        {
            this.session = session;
        }

        /// <summary>True while packets delivered by NetworkSession.Update wait to be read.</summary>
        public bool IsDataAvailable => Inbox.Count > 0;

        /// <summary>Sends the writer's bytes to every gamer in the session (this one too, as XNA does) and empties it.</summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            // The options argument is ignored: every packet goes over TCP, so each one arrives
            // reliably and in order, whereas in XNA SendDataOptions.None and Reliable give no
            // ordering guarantee.
            byte[] bytes = data.TakeBytes();
            session.Post(() => Inbox.Enqueue(new KeyValuePair<NetworkGamer, byte[]>(this, bytes)));
            foreach (NetworkGamer gamer in session.Remotes())
            {
                try
                {
                    lock (gamer.Writer)
                    {
                        gamer.Writer.Write(bytes.Length);
                        gamer.Writer.Write(bytes);
                        gamer.Writer.Flush();
                    }
                }
                catch (Exception)
                {
                    // the peer is gone; its reader thread reports it
                }
            }
        }

        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            KeyValuePair<NetworkGamer, byte[]> packet = Inbox.Dequeue();
            sender = packet.Key;
            data.Fill(packet.Value);
            return packet.Value.Length;
        }
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        internal GamerJoinedEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; }
    }

    public class GamerLeftEventArgs : EventArgs
    {
        internal GamerLeftEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; }
    }

    public class NetworkSessionEndedEventArgs : EventArgs
    {
        internal NetworkSessionEndedEventArgs(NetworkSessionEndReason endReason) { EndReason = endReason; }
        public NetworkSessionEndReason EndReason { get; }
    }

    public class InviteAcceptedEventArgs : EventArgs
    {
    }

    public sealed class NetworkSession : IDisposable
    {
        static string Address => Environment.GetEnvironmentVariable("BOWMAN_NET_ADDRESS") ?? "127.0.0.1";
        static string Registry => Environment.GetEnvironmentVariable("BOWMAN_NET_REGISTRY") ?? Path.Combine(Path.GetTempPath(), "AvatarBowManSessions");

        readonly List<NetworkGamer> allGamers = new List<NetworkGamer>();
        readonly List<LocalNetworkGamer> localGamers = new List<LocalNetworkGamer>();
        readonly List<NetworkGamer> remotes = new List<NetworkGamer>();
        readonly Queue<Action> pending = new Queue<Action>();
        readonly int maxGamers;
        LocalNetworkGamer me;
        TcpListener listener;
        string registryFile;
        byte nextId = 1;

        NetworkSession(int maxGamers)
        {
            this.maxGamers = maxGamers;
            AllGamers = new ReadOnlyCollection<NetworkGamer>(allGamers);
            LocalGamers = new ReadOnlyCollection<LocalNetworkGamer>(localGamers);
        }

        public ReadOnlyCollection<NetworkGamer> AllGamers { get; }
        public ReadOnlyCollection<LocalNetworkGamer> LocalGamers { get; }
        public bool IsDisposed { get; private set; }
        /// <summary>
        /// Only stored: nothing in this stub reads either flag, so the host never migrates here,
        /// unlike XNA when AllowHostMigration is true.
        /// </summary>
        public bool AllowHostMigration { get; set; }
        public bool AllowJoinInProgress { get; set; }

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        /// <summary>Raised when the player accepts an invitation in the guide (GamerServicesComponent's J key).</summary>
        public static event EventHandler<InviteAcceptedEventArgs> InviteAccepted;

        internal static void AcceptInvitation()
        {
            InviteAccepted?.Invoke(null, new InviteAcceptedEventArgs());
        }

        public static NetworkSession Create(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties)
        {
            // maxLocalGamers and privateGamerSlots are ignored, and maxGamers is not range-checked
            // here, so one local gamer is always added.
            NetworkSession session = new NetworkSession(maxGamers);
            session.AddLocal(0, true);
            session.listener = new TcpListener(IPAddress.Parse(Address), 0);
            session.listener.Start();
            int port = ((IPEndPoint)session.listener.LocalEndpoint).Port;
            Directory.CreateDirectory(Registry);
            session.registryFile = Path.Combine(Registry, Address + "_" + port + ".session");
            File.WriteAllLines(session.registryFile + ".tmp", new string[] { Address, port.ToString(), sessionType.ToString(),
                session.me.Gamertag, (sessionProperties ?? new NetworkSessionProperties()).Encode() });
            File.Move(session.registryFile + ".tmp", session.registryFile);
            new Thread(session.AcceptLoop) { IsBackground = true }.Start();
            return session;
        }

        /// <summary>Lists the live sessions registered on this machine whose properties match the non-null search properties.</summary>
        public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, int maxLocalGamers, NetworkSessionProperties searchProperties)
        {
            // maxLocalGamers is ignored. Any entry that cannot be read, parsed or connected to is
            // silently left out of the results.
            List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();
            Directory.CreateDirectory(Registry);
            foreach (string file in Directory.GetFiles(Registry, "*.session"))
            {
                try
                {
                    string[] lines = File.ReadAllLines(file);
                    AvailableNetworkSession available = new AvailableNetworkSession
                    {
                        Address = lines[0],
                        Port = int.Parse(lines[1]),
                        SessionProperties = NetworkSessionProperties.Parse(lines[4])
                    };
                    bool matches = lines[2] == sessionType.ToString();
                    for (int i = 0; i < 8 && searchProperties != null; i++)
                    {
                        matches &= searchProperties[i] == null || searchProperties[i] == available.SessionProperties[i];
                    }
                    if (matches)
                    {
                        new TcpClient(available.Address, available.Port).Close(); // stale entries refuse
                        found.Add(available);
                    }
                }
                catch (Exception)
                {
                }
            }
            return new AvailableNetworkSessionCollection(found);
        }

        public static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            TcpClient client = new TcpClient(availableSession.Address, availableSession.Port);
            BinaryReader reader = new BinaryReader(client.GetStream());
            NetworkSession session = new NetworkSession(0);
            NetworkGamer host;
            try
            {
                BinaryWriter writer = new BinaryWriter(client.GetStream());
                writer.Write(Gamer.SignedInGamers[0].Gamertag);
                writer.Flush();
                host = new NetworkGamer(reader.ReadString(), 0, true) { Client = client, Writer = writer };
                session.AddLocal(reader.ReadByte(), false);
            }
            catch (Exception)
            {
                client.Close();
                // A full or vanished session fails with InvalidOperationException in this stub,
                // where XNA throws NetworkSessionJoinException.
                throw new InvalidOperationException("The session could not be joined (full or gone).");
            }
            session.remotes.Add(host);
            new Thread(() => session.Listen(host, reader)) { IsBackground = true }.Start();
            return session;
        }

        /// <summary>Joins, as Join does, the newest live session registered on this machine: the one the invitation came from.</summary>
        public static NetworkSession JoinInvited(int maxLocalGamers)
        {
            Directory.CreateDirectory(Registry);
            foreach (string file in Directory.GetFiles(Registry, "*.session").OrderByDescending(File.GetLastWriteTimeUtc))
            {
                try
                {
                    string[] lines = File.ReadAllLines(file);
                    return Join(new AvailableNetworkSession { Address = lines[0], Port = int.Parse(lines[1]) });
                }
                catch (Exception)
                {
                    // stale, full or gone: an older session may still be hosted
                }
            }
            throw new InvalidOperationException("No other copy of the game hosts a session to be invited to.");
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result) => ((Task<AvailableNetworkSessionCollection>)result).Result;
        public static NetworkSession EndJoin(IAsyncResult result) => ((Task<NetworkSession>)result).Result;
        public static NetworkSession EndCreate(IAsyncResult result) => ((Task<NetworkSession>)result).Result;

        /// <summary>Raises the events and delivers the packets that arrived since the last call, in order.</summary>
        public void Update()
        {
            while (!IsDisposed)
            {
                Action next;
                lock (pending)
                {
                    if (pending.Count == 0)
                    {
                        return;
                    }
                    next = pending.Dequeue();
                }
                next();
            }
        }

        public void Dispose()
        {
            IsDisposed = true;
            if (listener != null)
            {
                listener.Stop();
                File.Delete(registryFile);
            }
            foreach (NetworkGamer gamer in Remotes())
            {
                gamer.Client.Close();
            }
        }

        internal void Post(Action action)
        {
            lock (pending)
            {
                pending.Enqueue(action);
            }
        }

        internal NetworkGamer[] Remotes()
        {
            lock (remotes)
            {
                return remotes.ToArray();
            }
        }

        void AddLocal(byte id, bool isHost)
        {
            me = new LocalNetworkGamer(this, id, isHost);
            Post(() => Joined(me));
        }

        void Joined(NetworkGamer gamer)
        {
            allGamers.Add(gamer);
            if (gamer is LocalNetworkGamer local)
            {
                localGamers.Add(local);
            }
            GamerJoined?.Invoke(this, new GamerJoinedEventArgs(gamer));
        }

        void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Welcome(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // the listener was stopped by Dispose
            }
        }

        /// <summary>Host side of a connection: the joiner sends its gamertag, the host answers with its own and the joiner's id.</summary>
        void Welcome(TcpClient client)
        {
            BinaryReader reader = new BinaryReader(client.GetStream());
            NetworkGamer gamer;
            try
            {
                string gamertag = reader.ReadString();
                lock (remotes)
                {
                    if (IsDisposed || remotes.Count + 2 > maxGamers)
                    {
                        throw new InvalidOperationException("The session is full.");
                    }
                    gamer = new NetworkGamer(gamertag, nextId++, false) { Client = client, Writer = new BinaryWriter(client.GetStream()) };
                    gamer.Writer.Write(me.Gamertag);
                    gamer.Writer.Write(gamer.Id);
                    gamer.Writer.Flush();
                    remotes.Add(gamer);
                    if (remotes.Count + 1 == maxGamers)
                    {
                        File.Delete(registryFile); // a full session is not found any more
                    }
                }
            }
            catch (Exception)
            {
                client.Close(); // also how Find's liveness probes end
                return;
            }
            Listen(gamer, reader);
        }

        /// <summary>Reads length-prefixed packets from a remote gamer until the connection is lost.</summary>
        void Listen(NetworkGamer gamer, BinaryReader reader)
        {
            Post(() => Joined(gamer));
            try
            {
                while (true)
                {
                    byte[] bytes = reader.ReadBytes(reader.ReadInt32());
                    Post(() => me.Inbox.Enqueue(new KeyValuePair<NetworkGamer, byte[]>(gamer, bytes)));
                }
            }
            catch (Exception)
            {
            }
            lock (remotes)
            {
                remotes.Remove(gamer);
            }
            gamer.Client.Close();
            Post(() =>
            {
                allGamers.Remove(gamer);
                GamerLeft?.Invoke(this, new GamerLeftEventArgs(gamer));
                if (!IsDisposed && allGamers.Count == localGamers.Count)
                {
                    SessionEnded?.Invoke(this, new NetworkSessionEndedEventArgs(gamer.IsHost ? NetworkSessionEndReason.HostEndedSession : NetworkSessionEndReason.Disconnected));
                }
            });
        }
    }
}
