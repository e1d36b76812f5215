// Stands in for Xbox LIVE sign-in (Microsoft.Xna.Framework.GamerServices): Gamer, SignedInGamer and its collection,
// privileges, game defaults and the SignedIn/SignedOut events. Profiles are signed in and out by GamerServicesComponent.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class Gamer
    {
        public string Gamertag { get; protected set; }

        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
    }

    public class SignedInGamer : Gamer
    {
        internal SignedInGamer(PlayerIndex playerIndex, string gamertag)
        {
            PlayerIndex = playerIndex;
            Gamertag = gamertag;
        }

        public PlayerIndex PlayerIndex { get; }
        public bool IsGuest => false;
        /// <summary>
        /// Always true in this stub, unlike XNA, where it is false for a profile that is not signed
        /// in to LIVE.
        /// </summary>
        public bool IsSignedInToLive => true;
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
        /// <summary>
        /// This stub gives each gamer a new random avatar, unlike XNA, which returns the profile's
        /// own avatar.
        /// </summary>
        public AvatarDescription Avatar { get; } = AvatarDescription.CreateRandom();
        public GameDefaults GameDefaults { get; } = new GameDefaults();

        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        internal static void SignIn(SignedInGamer gamer)
        {
            SignedInGamers.Add(gamer);
            SignedIn?.Invoke(null, new SignedInEventArgs(gamer));
        }

        internal static void SignOut(SignedInGamer gamer)
        {
            SignedInGamers.Remove(gamer);
            SignedOut?.Invoke(null, new SignedOutEventArgs(gamer));
        }
    }

    public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection() : base(new List<SignedInGamer>()) { }

        /// <summary>The gamer signed in at that controller, or null.</summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach (SignedInGamer gamer in this)
                {
                    if (gamer.PlayerIndex == index)
                        return gamer;
                }
                return null;
            }
        }

        internal void Add(SignedInGamer gamer)
        {
            Items.Add(gamer);
        }

        internal void Remove(SignedInGamer gamer)
        {
            Items.Remove(gamer);
        }
    }

    public class GamerPrivileges
    {
        public bool AllowOnlineSessions => true;
    }

    public class GameDefaults
    {
        public bool InvertYAxis => false;
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; }
    }
}
