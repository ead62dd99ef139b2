/*
 * Plays the game through the entry points a player uses. Launch starts the app, Play reaches the
 * board, and Do sends text commands such as drop, bomb, pause or wait; Do returns null on success
 * or a refusal message. Place puts a chosen box type straight onto a cell when a test needs a
 * fixed board. Results are read back from board cells, where "." marks an empty square, and from
 * UI objects, stored preferences, recorded analytics events and the captured Output log. Several
 * tests rely on the fixed first boxes: the first two are both twos, so two adjacent drops merge.
 */
using System.Linq;
using Firebase.Analytics;
using GooglePlayGames;
using Hellmade.Sound;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Assets.BoxHelper;

/// <summary>One test for each thing the player does, each started where a player starts it.</summary>
public class PlayTests : GameTest
{
    [Fact]
    public void LaunchCountsReportsAndLoadsTheServices()
    {
        // A bare launch must raise the play counter to 1 and report it before login. It must also
        // keep the default bundle name, load both rewarded ads and the banner, make Play Games the
        // active social platform, and log no engine errors.
        Launch();
        // The login event does not arrive at once, so the other checks wait for it.
        WaitFor(() => FirebaseAnalytics.Events.Contains("login"));
        Assert.Equal(1, GameHelper.GetInt(GameHelper.PlayerPrefTags.GamePlayCounter));
        Assert.Equal(new[] { "Game PlayedCounter=1", "login" }, FirebaseAnalytics.Events.Where(e => e.StartsWith("Game") || e == "login"));
        Assert.Equal("com.example.puzzlegame", GameHelper.GetString(GameHelper.PlayerPrefTags.BundleName));
        Assert.True(AdManager.Instance.isReadyRwVideoBombBox && AdManager.Instance.isReadyRwVideoAnotherBox);
        Assert.Contains("HandleAdLoaded event received", Output);
        Assert.Contains("[ads] banner shown", Output);
        Assert.IsType<PlayGamesPlatform>(Social.Active);
        Assert.Contains("sound: on (sound_on)", Example.Shell.Screen());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void PlayShowsAnEmptyBoardAndLevelOne()
    {
        Play();
        // Index i walks the 4 by 4 board as row i / 4 and column i % 4, so 0 to 15 visits every
        // cell once.
        Assert.All(Enumerable.Range(0, 16), i => Assert.Equal(".", Cell(i / 4, i % 4)));
        Assert.Equal("2", Picture(Pending));
        // Level 1 of the built-in levels needs 510 points.
        Assert.Equal((1, 510f), (Game.TargetLevel.L, Game.TargetLevel.S));
        Assert.Equal(("0", "0"), (Game.GameScoreText.text, Game.LevelSliderText.text));
        Assert.False(Game.UILevelCompleted.activeInHierarchy || Game.UIFailed.activeInHierarchy || Game.UIPauseScreen.activeInHierarchy);
        // With no best box yet, the first best-box slot shows the slash picture.
        Assert.Equal("slash", Picture(Game.BestBoxes[0]));
    }

    [Fact]
    public void APlacedBoxStaysLockedAndTheNextOneComes()
    {
        Play();
        var first = Pending;
        // A successful drop returns null, and the box stays at row 2, column 3 and can no longer
        // be dragged.
        Assert.Null(Do("drop 2 3"));
        Assert.Equal("2", Cell(2, 3));
        Assert.False(first.GetComponent<Draggable>().CanDrag);
        Assert.Same(first, Game.Board.Boxes[2, 3]);
        Assert.NotSame(first, Pending);
        // Only the new pending box remains under the factory, so the placed box has moved to the
        // board.
        Assert.Single(Game.BoxFactory.GetComponentsInChildren<Box>());
    }

    [Fact]
    public void EqualNeighboursMergeAndScore()
    {
        Play();
        Do("drop 0 0");
        Do("drop 0 1");
        // The merged 4 lands on the cell dropped last, and the first cell empties.
        Assert.Equal((".", "4"), (Cell(0, 0), Cell(0, 1)));
        Assert.Equal(("20", "3"), (Game.GameScoreText.text, Game.LevelSliderText.text));
        // A two-box merge scores 20, which is stored as the high score at once.
        Assert.Equal(20f, GameHelper.GetFloat(GameHelper.PlayerPrefTags.GameHighScore));
        Assert.Contains("[sound] Rising Combo Hit 01", Output);
    }

    [Fact]
    public void TheFirstBoxesAreFixed()
    {
        Play();
        foreach (var (row, column) in new[] { (0, 0), (0, 2), (2, 0), (2, 2) }) Do($"drop {row} {column}");
        // Play spawns the first box and each of the four drops spawns one more, giving five fixed
        // entries.
        Assert.Equal(new[] { BoxType.Box2, BoxType.Box2, BoxType.Box2, BoxType.Box4, BoxType.Box4 }, Game.BoxFactory.BoxHistory);
    }

    [Fact]
    public void BestBoxesOnlyRiseAndAreSaved()
    {
        // A stored game best of 64 must survive a game whose own best is only 4.
        GameHelper.Set(GameHelper.PlayerPrefTags.GameBestBox, (int)BoxType.Box64);
        Play();
        Do("drop 0 0");
        Do("drop 0 1");
        Assert.Equal(("4", "64"), (Picture(Game.BestBoxes[0]), Picture(Game.BestBoxes[1])));
        // The level best follows this game, while the game best keeps the higher stored value.
        Assert.Equal((int)BoxType.Box4, GameHelper.GetInt(GameHelper.PlayerPrefTags.LevelBestBox));
        Assert.Equal((int)BoxType.Box64, GameHelper.GetInt(GameHelper.PlayerPrefTags.GameBestBox));
        Assert.Contains("Game BestAllGame=6", FirebaseAnalytics.Events);
    }

    [Fact]
    public void PassingTheTargetCompletesTheLevelAndNextGoesOn()
    {
        // Level 1 needs only 10 points, so the first merge of 20 passes it. An interstitial
        // interval of 1 second lets an ad show on the way to level 2.
        GameHelper.Set(GameHelper.PlayerPrefTags.Levels, "{\"Levels\":[{\"L\":1,\"S\":10,\"N\":2},{\"L\":2,\"S\":50,\"N\":1}]}");
        GameHelper.Set(GameHelper.PlayerPrefTags.InterstitialAdTime, 1f);
        Play();
        Do("drop 0 0");
        Do("drop 0 1");
        Assert.Contains("screen: UILevelCompleted level 1 score 20", Example.Shell.Screen());
        Assert.Contains("[sound] levelCompleted", Output);
        Assert.Contains("Level LevelScore=20", FirebaseAnalytics.Events);
        // Next hides the completed screen and moves to level 2, with its 50-point target and level
        // text "2".
        Assert.Null(Do("next"));
        Assert.False(Game.UILevelCompleted.activeInHierarchy);
        Assert.Equal((2, 50f, "2"), (Game.TargetLevel.L, Game.TargetLevel.S, Game.LevelSliderText.text));
        Assert.Contains("[ads] interstitial shown", Output);
    }

    [Fact]
    public void AFullBoardWithNoMergeEndsTheGame()
    {
        // Logging in first lets the final score reach the leaderboard.
        Launch();
        Do("login");
        Do("play");
        Do("drop 0 0");
        Do("drop 0 1");
        // Empty cells get a 2 where row plus column is even and a 4 where it is odd. The merged 4
        // at row 0, column 1 sits on an odd cell, so no two neighbours match and the full board
        // ends the game at 20.
        for (var i = 0; i < 16; i++)
            if (Cell(i / 4, i % 4) == ".") Place(i / 4, i % 4, (i / 4 + i % 4) % 2 == 0 ? BoxType.Box2 : BoxType.Box4);
        Assert.Contains("screen: UIFailed score 20", Example.Shell.Screen());
        Assert.Contains("[sound] gameFinal_SFX", Output);
        Assert.Contains("[leaderboard] YOUR_LEADERBOARD_ID: reported 20", Output);
    }

    [Fact]
    public void ABombFromARewardClearsItsNeighboursAndCoolsDown()
    {
        Play();
        // A 2 and a 4 sit right of and below row 0, column 0, which are the neighbours the bomb
        // will hit.
        Place(0, 1, BoxType.Box2);
        Place(1, 0, BoxType.Box4);
        // Using the bomb shows a rewarded ad and swaps the pending box for a bomb.
        Assert.Null(Do("bomb"));
        Assert.Equal("bomb", Picture(Pending));
        Assert.Contains("[ads] rewarded ad shown", Output);
        Do("drop 0 0");
        Assert.All(new[] { Cell(0, 0), Cell(0, 1), Cell(1, 0) }, c => Assert.Equal(".", c));
        // Boxes cleared by the bomb add no points.
        Assert.Equal("0", Game.GameScoreText.text);
        Assert.Equal("bomb: not available now", Do("bomb"));
        // The bomb button is still off after 55 seconds and back on by 58.
        Do("wait 55");
        Assert.False(Example.Scenes.BombButton.GetComponent<Button>().interactable);
        Do("wait 3");
        Assert.True(Example.Scenes.BombButton.GetComponent<Button>().interactable);
    }

    [Fact]
    public void ANewBoxFromARewardReplacesThePendingOne()
    {
        Play();
        var old = Pending;
        Assert.Null(Do("newbox"));
        // Unity's equality operator reports the replaced box as null once it is destroyed.
        Assert.True(old == null);
        Assert.NotNull(Pending);
        // The box from Play plus its replacement make two history entries.
        Assert.Equal(2, Game.BoxFactory.BoxHistory.Count);
        Assert.Contains("[sound] Rising Combo Hit Bonus_v2", Output);
        Assert.False(Example.Scenes.NewBoxButton.GetComponent<Button>().interactable);
        // The button is inactive for one second of the cooldown, and the cooldown still ends by 62
        // seconds in total.
        Example.Scenes.NewBoxButton.SetActive(false);
        Do("wait 1");
        Example.Scenes.NewBoxButton.SetActive(true);
        Do("wait 61");
        Assert.True(Example.Scenes.NewBoxButton.GetComponent<Button>().interactable);
    }

    [Fact]
    public void InterstitialsWaitAndMissingRewardsAreRequestedAgain()
    {
        GameHelper.Set(GameHelper.PlayerPrefTags.InterstitialAdTime, 20f);
        Play();
        AdManager.Instance.ShowInterstitialAd();
        Assert.DoesNotContain("interstitial shown", Output);
        // At 20 seconds the interstitial still holds back, and the bomb spends the bomb reward, so
        // that reward is no longer ready.
        Do("wait 20");
        Do("bomb");
        AdManager.Instance.ShowInterstitialAd();
        Assert.DoesNotContain("interstitial shown", Output);
        Assert.False(AdManager.Instance.isReadyRwVideoBombBox);
        // By 41 seconds the interstitial shows, and within 7 more seconds the bomb reward has
        // loaded again.
        Do("wait 21");
        AdManager.Instance.ShowInterstitialAd();
        Assert.Contains("interstitial shown", Output);
        Do("wait 7");
        Assert.True(AdManager.Instance.isReadyRwVideoBombBox);
    }

    [Fact]
    public void FetchedSettingsAreStoredAndUsed()
    {
        // Serve answers the settings fetch with this JSON, whose values replace the defaults both
        // in stored preferences and in play.
        Serve("{\"InterstitialAdTime\":5,\"BundleName\":\"org.example.merge\",\"BombBoxWaitTime\":3,\"NewBoxWaitTime\":4," +
              "\"Levels\":[{\"L\":1,\"S\":30,\"N\":2}],\"BoxMerge1\":25,\"BoxMerge2\":45,\"BoxMerge3\":65,\"BoxMerge4\":85}");
        Play();
        Assert.Equal(5f, GameHelper.GetFloat(GameHelper.PlayerPrefTags.InterstitialAdTime));
        Assert.Equal(4f, GameHelper.GetFloat(GameHelper.PlayerPrefTags.NewBoxWaitTime));
        Assert.Equal(30f, Game.TargetLevel.S);
        Do("drop 0 0");
        Do("drop 0 1");
        // A two-box merge scores BoxMerge1, here 25 instead of the default 20.
        Assert.Equal("25", Game.GameScoreText.text);
        Do("pause");
        Do("home");
        Do("rate");
        Assert.Contains("[open url] https://play.google.com/store/apps/details?id=org.example.merge", Output);
    }

    [Fact]
    public void SoundOffIsKeptAcrossLaunches()
    {
        Launch();
        // Turning sound off sets the global volume to 0, and the next launch keeps it muted.
        Assert.Null(Do("sound"));
        Assert.Equal(0f, EazySoundManager.GlobalVolume);
        Launch();
        Assert.Equal(0f, EazySoundManager.GlobalVolume);
        Assert.Contains("sound: off (sound_off)", Example.Shell.Screen());
        Do("sound");
        Assert.Contains("sound: on (sound_on)", Example.Shell.Screen());
    }

    [Fact]
    public void PauseRestartAndHomeKeepTheServicesSingle()
    {
        Play();
        var ads = AdManager.Instance;
        Do("drop 0 0");
        Do("pause");
        Assert.True(Game.UIPauseScreen.activeInHierarchy);
        // While the game is paused, the pending box refuses to be dragged.
        Assert.Equal("drop: the box can't be dragged now", Do("drop 1 1"));
        Do("restart");
        Assert.Equal(".", Cell(0, 0));
        Assert.False(Game.UIPauseScreen.activeInHierarchy);
        Do("pause");
        Do("home");
        // Going home destroys the game manager. The ad manager, the play-counter event and the ads
        // initialisation all stay single.
        Assert.True(Game == null);
        Assert.Same(ads, AdManager.Instance);
        Assert.True(ads);
        Assert.Single(FirebaseAnalytics.Events, e => e.StartsWith("Game PlayedCounter"));
        // Splitting on the marker gives one more piece than there are occurrences.
        Assert.Equal(1, Output.Split("[ads] initialised").Length - 1);
        Assert.Null(Do("play"));
        Assert.Equal("2", Picture(Pending));
    }

    [Fact]
    public void RateOpensTheStorePage()
    {
        Launch();
        Do("rate");
        // With no fetched settings, the store link uses the default bundle name.
        Assert.Contains("[open url] https://play.google.com/store/apps/details?id=com.example.puzzlegame", Output);
    }

    [Fact]
    public void LeaderboardSignInShowAndSignOut()
    {
        Launch();
        Do("login");
        Assert.True(LeaderboardManager.Instance.IsLogin);
        Assert.Contains("[leaderboard] YOUR_LEADERBOARD_ID: no scores", Output);
        // The 70 added while logged in is the best shown at the end; the 90 sent after logout does
        // not change it.
        LeaderboardManager.Instance.OnAddScoreToLeaderBorad("YOUR_LEADERBOARD_ID", 70);
        Do("logout");
        LeaderboardManager.Instance.OnAddScoreToLeaderBorad("YOUR_LEADERBOARD_ID", 90);
        Do("leaderboard");
        Assert.EndsWith("[leaderboard] YOUR_LEADERBOARD_ID: best 70", Output.TrimEnd());
    }

    [Fact]
    public void OpenedScreensAreReported()
    {
        Play();
        Do("pause");
        // Screens are reported in the order they open, starting with the start screen.
        Assert.Equal(new[] { "screen StartScreen (GameObject)", "screen UIPauseScreen (GameObject)" }, FirebaseAnalytics.Events.Where(e => e.StartsWith("screen")));
    }

    [Fact]
    public void ButtonsPlayTheirSoundUnlessMuted()
    {
        Launch();
        Do("highscore");
        // Buttons play their sound at volume 40. Once sound is off, the output after this point
        // has no sound line at all.
        Assert.Contains("[sound] button_SFX at volume 40", Output);
        Do("sound");
        var before = Output.Length;
        Do("highscore");
        Assert.DoesNotContain("[sound]", Output.Substring(before));
    }
}
