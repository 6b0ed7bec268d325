/*
 * Stand-in for XNA 3.1's gamer services (Microsoft.Xna.Framework.GamerServices), which MonoGame does not
 * have. The Xbox guide, sign-in and marketplace are host services: this holds only the members the game
 * calls. Guide requests are queued and completed by GamerServicesComponent.Update on the game thread,
 * oldest first, never inside Begin. The game always runs as a trial: IsTrialMode has no setter.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon { None, Error, Warning, Alert }

    /// <summary>
    /// Completes the pending guide requests in its Update.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }

        public override void Update(GameTime gameTime)
        {
            Guide.CompletePending();
            base.Update(gameTime);
        }
    }

    /// <summary>
    /// A pending or completed guide request.
    /// </summary>
    class GuideResult : IAsyncResult
    {
        public object AsyncState { get; set; }
        public bool IsCompleted { get; set; }
        public bool CompletedSynchronously { get { return false; } }
        public WaitHandle AsyncWaitHandle { get { return null; } }
        public AsyncCallback Callback;
        public object Answer;
    }

    public static class Guide
    {
        static bool isTrialMode = true;
        static readonly Queue<GuideResult> pending = new Queue<GuideResult>();
        static readonly StorageDevice device = new StorageDevice();

        public static bool IsTrialMode { get { return isTrialMode; } }

        public static bool IsVisible { get { return pending.Count > 0; } }

        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons,
            int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Console.WriteLine(title + ": " + text);
            return Enqueue(callback, state, (int?)0);
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return (int?)((GuideResult)result).Answer;
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return Enqueue(callback, state, device);
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            return Enqueue(callback, state, device);
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return (StorageDevice)((GuideResult)result).Answer;
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Marketplace: no marketplace is available; the game stays a trial.");
        }

        static IAsyncResult Enqueue(AsyncCallback callback, object state, object answer)
        {
            GuideResult result = new GuideResult { AsyncState = state, Callback = callback, Answer = answer };
            pending.Enqueue(result);
            return result;
        }

        internal static void CompletePending()
        {
            // Requests made by a callback wait for the next Update.
            for (int count = pending.Count; count > 0; count--)
            {
                GuideResult result = pending.Dequeue();
                result.IsCompleted = true;
                if (result.Callback != null)
                    result.Callback(result);
            }
        }
    }

    public class SignedInGamer
    {
        public bool IsSignedInToLive { get { return false; } }
    }

    /// <summary>
    /// The one local profile, signed in (not to Live) for every player index.
    /// </summary>
    public static class Gamer
    {
        public static readonly SignedInGamerCollection SignedInGamers = new SignedInGamerCollection();
    }

    public class SignedInGamerCollection
    {
        readonly SignedInGamer profile = new SignedInGamer();

        public SignedInGamer this[PlayerIndex index] { get { return profile; } }
    }
}
