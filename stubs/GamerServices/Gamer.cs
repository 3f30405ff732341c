// Stand-in for XNA's GamerServices (Xbox Live): nobody is signed in unless a test adds a gamer.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public abstract class Gamer
    {
        /// <summary>
        /// The collection starts empty and only the internal Add fills it, so in this stub no one
        /// is signed in, unlike XNA, where the collection follows the profiles actually signed in.
        /// </summary>
        private static readonly SignedInGamerCollection _signedInGamers = new SignedInGamerCollection();

        public static SignedInGamerCollection SignedInGamers
        {
            get { return _signedInGamers; }
        }
    }

    public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection()
            : base(new List<SignedInGamer>())
        {
        }

        internal void Add(SignedInGamer gamer)
        {
            Items.Add(gamer);
        }

        internal void Clear()
        {
            Items.Clear();
        }
    }

    public class SignedInGamer : Gamer
    {
        private readonly GamerPrivileges _privileges = new GamerPrivileges();
        private readonly GamerPresence _presence = new GamerPresence();

        internal SignedInGamer(PlayerIndex playerIndex, bool isSignedInToLive)
        {
            PlayerIndex = playerIndex;
            IsSignedInToLive = isSignedInToLive;
        }

        public PlayerIndex PlayerIndex { get; internal set; }

        public bool IsSignedInToLive { get; internal set; }

        public GamerPrivileges Privileges
        {
            get { return _privileges; }
        }

        public GamerPresence Presence
        {
            get { return _presence; }
        }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get; internal set; }
    }

    public class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
    }

    public enum GamerPresenceMode
    {
        None = 0,
        SinglePlayer,
        Multiplayer,
        AtMenu
    }
}
