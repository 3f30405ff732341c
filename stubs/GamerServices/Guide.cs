// Stand-in for XNA's GamerServices (Xbox Live): the game is unpaid and the guide shows nothing.
namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        static Guide()
        {
            IsTrialMode = true;
        }

        public static bool IsTrialMode { get; internal set; }

        public static int SignInRequests { get; internal set; }
        public static int LastSignInPaneCount { get; internal set; }
        public static bool LastSignInOnlineOnly { get; internal set; }

        public static int MarketplaceRequests { get; internal set; }
        public static PlayerIndex LastMarketplacePlayer { get; internal set; }

        /// <summary>
        /// This only counts the call and keeps its arguments; XNA's Guide.ShowSignIn opens the
        /// sign-in screen instead.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            SignInRequests++;
            LastSignInPaneCount = paneCount;
            LastSignInOnlineOnly = onlineOnly;
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
            MarketplaceRequests++;
            LastMarketplacePlayer = player;
        }
    }
}
