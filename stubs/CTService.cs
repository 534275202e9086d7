// Stand-in for the CTService interstitial-ad SDK (CTServiceSDK): no ad network is reached and
// nothing is shown. A preloaded slot reports a load success, a slot without an id a load failure;
// showInterstitial uses up a loaded slot and reports the ad closed (a load failure when none is
// loaded). Not the SDK's code.
using System;
using System.Collections.Generic;

namespace CTServiceSDK
{
    public static class CTService
    {
        static readonly List<string> _loadedSlots = new List<string>();

        public static event Action interstitialLoadSuccess;
        public static event Action<string> interstitialLoadFailed;
        public static event Action interstitialDidClickRewardAd;
        public static event Action interstitialJumpfailed;
        public static event Action interstitialClose;

        public static void preloadInterstitialWithSlotId(string aSlotId)
        {
            if (string.IsNullOrEmpty(aSlotId)) { interstitialLoadFailed?.Invoke("no slot id"); return; }
            _loadedSlots.Add(aSlotId);
            interstitialLoadSuccess?.Invoke();
        }

        public static void showInterstitial()
        {
            if (_loadedSlots.Count == 0) { interstitialLoadFailed?.Invoke("no interstitial loaded"); return; }
            _loadedSlots.RemoveAt(0);
            interstitialClose?.Invoke();
        }

        public static void release() => _loadedSlots.Clear();
    }
}
