// Stands in for the Xbox guide overlay and marketplace (Microsoft.Xna.Framework.GamerServices.Guide): what the guide
// would show is written to standard output and every call completes at once. The game stays a trial.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        /// <summary>True: the game is unpaid. Only tests set it; nothing in the game (nor the marketplace) does.</summary>
        public static bool IsTrialMode { get; set; } = true;

        public static bool IsVisible => false;

        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton,
            MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Console.WriteLine("[Guide] Message box: " + title + " - " + text + " [" + string.Join(" | ", buttons) + "]");
            return Complete<int?>(focusButton, callback, state);
        }

        /// <summary>The button chosen: the focused one.</summary>
        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return ((Task<int?>)result).Result;
        }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            Console.WriteLine("[Guide] Sign in: " + paneCount + " pane(s), online only " + onlineOnly);
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("[Guide] Marketplace for player " + player + ": the full game can't be bought here; still a trial");
        }

        public static void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients)
        {
            Console.WriteLine("[Guide] Compose message from player " + player + ": " + text);
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return Complete(new StorageDevice(), callback, state);
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return ((Task<StorageDevice>)result).Result;
        }

        static IAsyncResult Complete<T>(T value, AsyncCallback callback, object state)
        {
            TaskCompletionSource<T> source = new TaskCompletionSource<T>(state);
            source.SetResult(value);
            callback?.Invoke(source.Task);
            return source.Task;
        }
    }

    public enum MessageBoxIcon
    {
        Alert
    }

    public class GamerPrivilegeException : Exception
    {
    }
}
