// Stand-ins for the outside libraries and services that the game's scripts call. None is the real
// library: each is a plain replacement with the members the scripts call.
//  - DG.Tweening: a tweening library (the punch-scale effect).
//  - Hellmade.Sound: a sound manager; there is no sound device, so playing prints the clip.
//  - Firebase, Firebase.Analytics: an analytics service; events are printed and kept in order.
//  - GooglePlayGames: sign-in and leaderboards; the player always signs in, scores stay in memory.
//  - GoogleMobileAds.Api: ads; every ad loads at once, showing one prints it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace DG.Tweening
{
    public class Tween
    {
        internal Transform target;
        internal Vector3 start, punch;
        internal float duration, elapsed;
        internal int vibrato;
        internal Action onComplete;
        internal bool active = true;

        public CustomYieldInstruction WaitForCompletion() => new Completion(this);

        sealed class Completion : CustomYieldInstruction
        {
            readonly Tween tween;

            public Completion(Tween tween) => this.tween = tween;

            public override bool keepWaiting => tween.active;
        }

        /// <summary>A tween whose target is gone stops without its callback.</summary>
        internal void Advance(float dt)
        {
            if (target == null)
            {
                active = false;
                return;
            }
            elapsed += dt;
            if (elapsed < duration)
            {
                var t = elapsed / duration;
                target.localScale = start + punch * (MathF.Sin(t * MathF.PI * (vibrato + 1)) * (1 - t));
                return;
            }
            target.localScale = start;
            active = false;
            onComplete?.Invoke();
        }
    }

    /// <summary>Advances the tweens each frame from a kept object of its own.</summary>
    class TweenUpdater : MonoBehaviour
    {
        static TweenUpdater instance;
        static readonly List<Tween> tweens = new List<Tween>();

        internal static Tween Add(Tween tween)
        {
            if (instance == null)
            {
                tweens.Clear();
                var g = new GameObject("DOTween");
                DontDestroyOnLoad(g);
                instance = g.AddComponent<TweenUpdater>();
            }
            tweens.Add(tween);
            return tween;
        }

        void Update()
        {
            foreach (var tween in tweens.ToList()) tween.Advance(Time.deltaTime);
            tweens.RemoveAll(t => !t.active);
        }
    }

    /// <summary>
    /// DOPunchScale here ignores its elasticity argument, which in DOTween controls how far the
    /// punch swings back past the starting scale.
    /// </summary>
    public static class ShortcutExtensions
    {
        /// <summary>Over duration the scale swings by up to punch and ends where it began.</summary>
        public static Tween DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) =>
            TweenUpdater.Add(new Tween { target = target, start = target.localScale, punch = punch, duration = duration, vibrato = vibrato });

        public static T OnComplete<T>(this T tween, Action action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }
    }
}

namespace Hellmade.Sound
{
    public static class EazySoundManager
    {
        public static float GlobalVolume { get; set; } = 1f;

        public static void PlaySound(AudioClip clip, float volume)
        {
            if (clip == null) throw new ArgumentNullException(nameof(clip));
            if (GlobalVolume > 0) Console.WriteLine($"[sound] {clip.name} at volume {volume * GlobalVolume}");
        }
    }
}

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableOther
    }

    public class FirebaseApp
    {
        /// <summary>
        /// Completes at once with Available; the real check runs asynchronously and can report a
        /// status other than Available.
        /// </summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public const string EventLogin = "login";

        static readonly List<string> events = new List<string>();

        /// <summary>What was reported so far, in order.</summary>
        public static string[] Events
        {
            get { lock (events) return events.ToArray(); }
        }

        public static void Clear()
        {
            lock (events) events.Clear();
        }

        static void Report(string line)
        {
            lock (events)
            {
                events.Add(line);
                Console.WriteLine($"[analytics] {line}");
            }
        }

        public static void LogEvent(string name) => Report(name);

        public static void LogEvent(string name, string parameterName, int parameterValue) => Report($"{name} {parameterName}={parameterValue}");

        public static void SetAnalyticsCollectionEnabled(bool enabled) => Report($"collection enabled={enabled}");

        public static void SetCurrentScreen(string screenName, string screenClass) => Report($"screen {screenName} ({screenClass})");
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        public static bool DebugLogEnabled;
        static PlayGamesPlatform instance;

        readonly Dictionary<string, long> best = new Dictionary<string, long>();
        readonly Player player = new Player();

        public ILocalUser localUser => player;

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) => instance = new PlayGamesPlatform();

        public static PlayGamesPlatform Activate()
        {
            Social.Active = instance;
            return instance;
        }

        /// <summary>Keeps the best score of each board.</summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            best[board] = Math.Max(score, best.GetValueOrDefault(board, long.MinValue));
            Console.WriteLine($"[leaderboard] {board}: reported {score}");
            callback(true);
        }

        public void ShowLeaderboardUI(string board) =>
            Console.WriteLine(best.TryGetValue(board, out var score) ? $"[leaderboard] {board}: best {score}" : $"[leaderboard] {board}: no scores");

        public void SignOut()
        {
            player.authenticated = false;
            Console.WriteLine("[leaderboard] signed out");
        }

        class Player : ILocalUser
        {
            public bool authenticated { get; set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                Console.WriteLine("[leaderboard] signed in");
                callback(true);
            }
        }
    }
}

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) => Console.WriteLine($"[ads] initialised for {appId}");

        /// <summary>
        /// Does nothing here; in the Mobile Ads plugin it sets whether the app pauses on iOS while
        /// a full-screen ad is shown.
        /// </summary>
        public static void SetiOSAppPauseOnBackground(bool pause) { }
    }

    public class AdRequest
    {
        public class Builder
        {
            /// <summary>
            /// The device ID is ignored here; the real builder records it so that test ads are
            /// served to that device.
            /// </summary>
            public Builder AddTestDevice(string deviceId) => this;

            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition
    {
        Top
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class AdErrorEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    /// <summary>What the three kinds of ad share: a load that succeeds at once, and show.</summary>
    public abstract class Ad
    {
        readonly string kind, unit;
        bool loaded;

        protected Ad(string kind, string unit)
        {
            this.kind = kind;
            this.unit = unit;
        }

        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed;

        public bool IsLoaded() => loaded;

        public void LoadAd(AdRequest request)
        {
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy() => loaded = false;

        /// <summary>Opens, prints, runs what the ad gives, closes, and is no longer loaded.</summary>
        protected void Play(Action during = null)
        {
            if (!loaded) return;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            Console.WriteLine($"[ads] {kind} shown ({unit})");
            during?.Invoke();
            loaded = false;
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class BannerView : Ad
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) : base("banner", adUnitId) { }

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void Show() => Console.WriteLine("[ads] banner shown");
    }

    public class InterstitialAd : Ad
    {
        public InterstitialAd(string adUnitId) : base("interstitial", adUnitId) { }

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void Show() => Play();
    }

    public class RewardedAd : Ad
    {
        public RewardedAd(string adUnitId) : base("rewarded ad", adUnitId) { }

        public event EventHandler<AdErrorEventArgs> OnAdFailedToLoad, OnAdFailedToShow;
        public event EventHandler<Reward> OnUserEarnedReward;

        public void Show() => Play(() => OnUserEarnedReward?.Invoke(this, new Reward { Type = "reward", Amount = 1 }));
    }
}
