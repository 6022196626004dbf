// Stand-in for the Fancy.Mob ad and analytics SDK (an ad service, not rebuilt): every ad is ready and every call prints one line.
using System;
using System.Collections;
using Fancy.Mob.Internal.Ads;

namespace Fancy.Mob
{
    public static class FancyMob
    {
        /// <summary>Whether a rewarded video is ready; a test may set it false.</summary>
        public static bool rewardedVideoReady = true;

        static bool Print(string line, bool result = true)
        {
            Console.WriteLine("FancyMob: " + line);
            return result;
        }

        public static void Init(Action onInitialized)
        {
            Print("Init");
            onInitialized?.Invoke();
        }

        public static bool IsAdsServiceEnabled() => Print("ads service enabled");
        public static bool IsRewardedVdieoAdAvailable(int slot) => Print("rewarded video " + slot + (rewardedVideoReady ? " ready" : " not ready"), rewardedVideoReady);

        /// <summary>The video is watched to its end.</summary>
        public static void ShowRewardedVideoAd(int slot, Action<bool> onComplete)
        {
            Print("rewarded video " + slot + " watched");
            onComplete?.Invoke(true);
        }

        public static bool IsInterstitialAdAvailable() => Print("interstitial ready");
        public static void ShowInterstitialAd() => Print("interstitial shown");
        public static bool IsFullscreenVideoAdAvailable() => Print("fullscreen video ready");
        public static void ShowFullscreenVideoAd() => Print("fullscreen video shown");
        public static bool IsBannerAdAvailable() => Print("banner ready");
        public static void ShowBannerAd(bool top) => Print("banner shown" + (top ? " at top" : ""));
        public static void HideBannerAd() => Print("banner hidden");
        public static bool IsSplashAdAvailable() => Print("splash ready");
        public static void ShowSplashAd(Action onClosed)
        {
            Print("splash shown");
            onClosed?.Invoke();
        }
        public static bool IsAnalyticsEnabled() => Print("analytics enabled");
        public static void TrackCustomEvent(string eventName) => Print("event " + eventName);
        public static void TrackCustomEvent(string eventName, string value) => Print("event " + eventName + " = " + value);
        public static void OnGameFailed(string level, string reason) => Print("game failed at level " + level);
    }
}

namespace Fancy.Mob.Internal.Ads
{
    public class ConfigResponse
    {
        public bool ads_enabled;
    }
}

namespace Fancy.Mob.Internal
{
    public static class AdsServerConfig
    {
        /// <summary>A coroutine: the stand-in's own config comes back on the next frame.</summary>
        public static IEnumerator CheckServerConfig(Action<ConfigResponse> onResponse)
        {
            yield return null;
            Console.WriteLine("FancyMob: server config checked");
            onResponse?.Invoke(new ConfigResponse { ads_enabled = true });
        }
    }
}
