/*
 * Checks the rules behind play by calling game methods directly and arranging the board with
 * Place. It covers how spawn weights follow the best box, board fill and moves without a match,
 * and how merges score and chain. It also covers when levels complete and advance, how level lists
 * and fetched settings fall back, and how drops that cannot land return the box. SetBest changes
 * the stored game best between calls, so weights for several bests can be read on one board.
 */
using System;
using System.Linq;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Assets.BoxHelper;

/// <summary>The rules, branches and error paths that play rests on.</summary>
public class RuleTests : GameTest
{
    /// <summary>
    /// The tests read a weight of 1 for a type that can spawn and 0 for one that cannot.
    /// </summary>
    static int SpawnWeight(BoxType type) => Game.BoxFactory.GetSpawnWeight(type);

    static void SetBest(BoxType type) => GameHelper.Set(GameHelper.PlayerPrefTags.GameBestBox, (int)type);

    [Fact]
    public void SpawnWeight_TakesTheWindowBelowTheBestBoxAndLowerTypesOnlyFromTheBoard()
    {
        Play();
        Place(0, 0, BoxType.Box2);
        // The 2 lies below the window yet counts because one is already on the board, while the
        // unplaced 4 and 8 get 0.
        SetBest(BoxType.Box1024);
        // Best 10 on a wide board: from 10 - 6 up to below 10 - 3.
        Assert.Equal(new[] { BoxType.Box2, BoxType.Box16, BoxType.Box32, BoxType.Box64 }, Enum.GetValues<BoxType>().Where(t => SpawnWeight(t) == 1));
    }

    [Fact]
    public void SpawnWeight_NarrowsWithTheBoardAndGivesALuckyBoxAfterMovesWithNoMatch()
    {
        Play();
        // 13 boxes and no match: an 8, then twos and fours in a checkerboard.
        for (var i = 0; i < 13; i++) Place(i / 4, i % 4, i == 0 ? BoxType.Box8 : (i / 4 + i % 4) % 2 == 0 ? BoxType.Box2 : BoxType.Box4);
        // Thirteen placements with no merge push the no-match counter to at least 3.
        Assert.True(Game.NoMatchActionCounter >= 3);
        SetBest(BoxType.Box1024);
        // On this fuller board, a best of 1024 lets a 128 spawn, although 128 lies above the
        // wide-board window.
        Assert.Equal(1, SpawnWeight(BoxType.Box128));
        SetBest(BoxType.Box4);
        Assert.Equal(1, SpawnWeight(BoxType.Box2));
        // The 4 is on the board but is not its highest type, so over 40 draws it comes up as a
        // lucky box sometimes but not always.
        var lucky = Enumerable.Range(0, 40).Select(_ => SpawnWeight(BoxType.Box4)).ToList();
        Assert.Contains(1, lucky);
        Assert.Contains(0, lucky);
        // The highest type on the board is never the lucky one, and no lucky box comes before 3 moves.
        Assert.All(Enumerable.Range(0, 40), _ => Assert.Equal(0, SpawnWeight(BoxType.Box8)));
        Game.NoMatchActionCounter = 2;
        Assert.All(Enumerable.Range(0, 40), _ => Assert.Equal(0, SpawnWeight(BoxType.Box4)));
    }

    [Fact]
    public void CreateBox_NeverRepeatsTheTypeSpawnedLast()
    {
        Play();
        SetBest(BoxType.Box1024);
        // Play spawned one box, so four more use up the five fixed first boxes before random
        // spawns start.
        for (var i = 0; i < 4; i++) Game.BoxFactory.CreateBox();
        for (var i = 0; i < 30; i++)
        {
            var last = Game.BoxFactory.BoxHistory.Last();
            Game.BoxFactory.CreateBox();
            Assert.NotEqual(last, Game.BoxFactory.BoxHistory.Last());
            // On an empty board with a best of 1024, only 16, 32 and 64 can spawn, and none
            // repeats the one before it.
            Assert.InRange(Game.BoxFactory.BoxHistory.Last(), BoxType.Box16, BoxType.Box64);
        }
    }

    [Fact]
    public void Merges_ScoreByHowManyMergedAtOnceAndChain()
    {
        Play();
        Place(0, 0, BoxType.Box4);
        Place(1, 1, BoxType.Box2);
        Place(0, 2, BoxType.Box2);
        // The 2 at row 0, column 1 has two equal neighbours, at row 0, column 2 and row 1, column
        // 1. The 4 from that merge then meets the 4 at row 0, column 0.
        Place(0, 1, BoxType.Box2);
        // Two twos merge (40) into a 4, which then merges with the 4 beside it (20) into an 8.
        Assert.Equal(new[] { ".", "8", ".", "." }, new[] { Cell(0, 0), Cell(0, 1), Cell(0, 2), Cell(1, 1) });
        Assert.Equal("60", Game.GameScoreText.text);
        Assert.Contains("[sound] Rising Combo Hit 02", Output);
        // The highest type has no next type, so it maps to itself.
        Assert.Equal(BoxType.Box8192, GetNextBoxType(BoxType.Box8192));
    }

    [Fact]
    public void Level_CompletesOnlyAboveItsTargetAndReportsOnce()
    {
        GameHelper.Set(GameHelper.PlayerPrefTags.Levels, "{\"Levels\":[{\"L\":1,\"S\":20,\"N\":1}]}");
        Play();
        Do("drop 0 0");
        Do("drop 0 1");
        // A score of exactly the 20-point target does not complete the level. One more point
        // passes it, and a further point must not report the level again.
        Assert.False(Game.UILevelCompleted.activeInHierarchy);
        Game.AddPoints(1);
        Game.AddPoints(1);
        Assert.True(Game.UILevelCompleted.activeInHierarchy);
        Assert.Single(FirebaseAnalytics.Events, e => e.StartsWith("Level LevelId"));
    }

    [Fact]
    public void NextLevel_FollowsItsNextAndWrapsAfterLevel100()
    {
        Play();
        // Level 1 leads to level 2 with a 520-point target, and level 100 wraps back to level 1.
        Game.NextLevel();
        Assert.Equal((2, 520f), (Game.TargetLevel.L, Game.TargetLevel.S));
        Game.TargetLevel = Game.GetCurrentLevel(100);
        Game.NextLevel();
        Assert.Equal((1, 510f), (Game.TargetLevel.L, Game.TargetLevel.S));
    }

    [Theory]
    [InlineData(null)]
    [InlineData("")]
    [InlineData("{}")]
    [InlineData("{\"Levels\":[{\"L\":1,")]
    public void Levels_FallBackTo100Generated(string stored)
    {
        // Null leaves the key unset; the other cases store an empty text, a list-less object or
        // cut-off JSON.
        if (stored != null) GameHelper.Set(GameHelper.PlayerPrefTags.Levels, stored);
        // Under an inactive object the engine does not wake the manager.
        var holder = new GameObject("holder");
        holder.SetActive(false);
        var levels = holder.AddComponent<GameManager>().Levels;
        // Every case yields the same 100 generated levels, from 510 points for level 1 to 1500 for
        // level 100.
        Assert.Equal(100, levels.Count);
        Assert.Equal((1, 510f, 2), (levels[0].L, levels[0].S, levels[0].N));
        Assert.Equal((100, 1500f, 1), (levels[99].L, levels[99].S, levels[99].N));
    }

    [Fact]
    public void Settings_ABadAnswerKeepsWhatAnEarlierFetchStored()
    {
        Serve("{\"BundleName\":\"org.example.merge\",\"BoxMerge2\":45,\"Levels\":[{\"L\":1,\"S\":30,\"N\":1}]}");
        Launch();
        // The second fetch returns HTML, which does not replace the values the first fetch stored.
        Serve("<html>not found</html>");
        Play();
        Assert.Equal("org.example.merge", GameHelper.GetString(GameHelper.PlayerPrefTags.BundleName));
        Assert.Equal(45, GameHelper.GetInt(GameHelper.PlayerPrefTags.BoxMerge2));
        Assert.Equal(30f, Game.TargetLevel.S);
    }

    [Fact]
    public void Settings_ANetworkErrorFillsOnlyMissingKeys()
    {
        GameHelper.Set(GameHelper.PlayerPrefTags.BoxMerge1, 25);
        // Without a served answer, the value stored beforehand stays and unset keys get defaults,
        // such as 40 for BoxMerge2. Loading still counts as finished.
        Launch();
        Assert.Equal(25, GameHelper.GetInt(GameHelper.PlayerPrefTags.BoxMerge1));
        Assert.Equal(40, GameHelper.GetInt(GameHelper.PlayerPrefTags.BoxMerge2));
        Assert.Equal("com.example.puzzlegame", GameHelper.GetString(GameHelper.PlayerPrefTags.BundleName));
        Assert.True(RemoteLoadManager.Instance.isLoaded);
    }

    [Fact]
    public void StatusCounter_AfterItsCoolDownWaitsForTheAd()
    {
        GameHelper.Set(GameHelper.PlayerPrefTags.NewBoxWaitTime, 3f);
        Play();
        Do("newbox");
        var button = Example.Scenes.NewBoxButton.GetComponent<Button>();
        // Even with a 3-second cooldown, the button is still off at 5 seconds and only on by 30,
        // since it also waits for the reward.
        Do("wait 5");
        Assert.False(button.interactable);
        Do("wait 25");
        Assert.True(button.interactable);
    }

    [Fact]
    public void Drops_OnABoxOffTheBoardOrOnTheSlotGoBack()
    {
        Play();
        Do("drop 0 0");
        var pending = Pending;
        // A drop on the occupied cell, far off the board, or at a negative row returns null and
        // leaves the same box pending.
        foreach (var drop in new[] { "drop 0 0", "drop 9 9", "drop -1 0" })
        {
            Assert.Null(Do(drop));
            Assert.Same(pending, Pending);
        }
        // Dragging the box onto its own slot also sends it back still draggable, with only the
        // first box on the board.
        Assert.True(Host.Drag(pending.transform.position, pending.transform.position));
        Host.Run(1);
        Assert.Same(pending, Pending);
        Assert.True(pending.GetComponent<Draggable>().CanDrag);
        Assert.Single(Game.Board.GetComponentsInChildren<Box>());
    }
}
