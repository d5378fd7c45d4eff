/*
 * Checks single rules directly or through short scene runs: the finish orders on a hand-built 3 by
 * 3 grid, when taps are ignored, how sign-in merges best scores, cloud restore of a saved board,
 * how the remote timestamp treats ad counts, and when ads and the banner are suppressed. Tests
 * that seed PlayerPrefs or Cloud.json do so after Game.Reset and start with keepSaves so the
 * seeded values survive.
 */
using System.IO;
using System.Linq;
using Trollpants.CloudOnce;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules, branches and error paths that the jobs rest on.
/// </summary>
public class RuleTests
{
    /// <summary>
    /// Snake reverses the middle row, Mirror reverses every row with the gap at bottom left,
    /// BottomUp reverses the row order, and swapping 1 and 2 matches none.
    /// </summary>
    [Theory]
    [InlineData("1 2 3 4 5 6 7 8 0", FinishType.Standard)]
    [InlineData("1 2 3 6 5 4 7 8 0", FinishType.Snake)]
    [InlineData("3 2 1 6 5 4 0 8 7", FinishType.Mirror)]
    [InlineData("7 8 0 4 5 6 1 2 3", FinishType.BottomUp)]
    [InlineData("2 1 3 4 5 6 7 8 0", FinishType.None)]
    public void FinishCheckKnowsTheFourOrders(string rowsTopDown, FinishType expected)
    {
        Game.Reset();
        LevelManager level = new GameObject("Board").AddComponent<LevelManager>();
        level.columns = 3;
        level.rows = 3;
        level.grid = new Block[3, 3];
        // Rows are listed top-down: index i goes to column i % 3 and row i / 3, so the Snake
        // case's 6 at index 3 lands at column 0, row 1, and 0 leaves its cell null as the gap.
        int[] numbers = rowsTopDown.Split(' ').Select(int.Parse).ToArray();
        for (int i = 0; i < numbers.Length; i++)
        {
            if (numbers[i] > 0)
            {
                level.grid[i % 3, i / 3] = new GameObject("Block").AddComponent<Block>();
                level.grid[i % 3, i / 3].number = numbers[i];
            }
        }

        Assert.Equal(expected, new FinishCheck(level).CheckIfFinished());
    }

    [Fact]
    public void TapsAreIgnoredWhileShufflingWhileMovingUnderAMenuAndAfterTheFinish()
    {
        Game.Load();
        Engine.Frame();
        Engine.Frame();
        // After two frames the shuffle is still running, so this tap is ignored.
        Game.NextToGap().OnMouseDown();
        Assert.Equal(0, Game.Level.moves);

        Game.Until(() => Game.Level.shuffled);
        Block block = Game.NextToGap();
        block.OnMouseDown();
        // After the first tap the block sits in the old gap and the gap is its old cell, so it is
        // next to the gap again; this tap is ignored only because the block is still moving.
        block.OnMouseDown();
        Assert.Equal(1, Game.Level.moves);

        Game.Run("wait 1", "click menu");
        Game.NextToGap().OnMouseDown();
        Game.Run("click back");
        Game.Level.finished = true;
        Game.NextToGap().OnMouseDown();
        Assert.Equal(1, Game.Level.moves);
    }

    /// <summary>
    /// Each row gives local, cloud, then both after sign-in: the lower wins on both sides (80 and
    /// 95 give 80, 120 and 95 give 95); a local -1 takes the cloud's 70; a cloud 999999 never
    /// replaces the local value, while a local 60 is written over it.
    /// </summary>
    [Theory]
    [InlineData(80, 95, 80, 80)]
    [InlineData(120, 95, 95, 95)]
    [InlineData(-1, 70, 70, 70)]
    [InlineData(-1, 999999, -1, 999999)]
    [InlineData(60, 999999, 60, 60)]
    public void SignInKeepsTheLowerOfTheLocalAndCloudBests(int local, int cloud, int localAfter, int cloudAfter)
    {
        Game.Reset();
        File.WriteAllText("Cloud.json", "{\"top_small\":\"" + cloud + "\"}");
        PlayerPrefs.SetInt("top_small", local);
        Game.Start(keepSaves: true);

        Game.Run("click googleplay", "click signin", "wait 1");

        Assert.Equal(localAfter, PlayerPrefs.GetInt("top_small"));
        // The check is a substring on the raw file, so the value must be written as a quoted
        // string.
        Assert.Contains("\"top_small\":\"" + cloudAfter + "\"", File.ReadAllText("Cloud.json"));
    }

    [Fact]
    public void ASavedGameComesBackFromTheCloudOnAnotherDevice()
    {
        Game.Start(LevelSize.Small, 10);
        // Signing in before playing lets the save reach the cloud; the tap and two seconds give
        // one move and at least two seconds to restore.
        Game.Run("click googleplay", "click signin", "wait 1");
        Block block = Game.NextToGap();
        Game.Run("tap " + block.gridX + " " + block.gridY, "wait 2");
        int[] numbers = Game.Numbers(Game.Level);
        Game.Level.SaveLevel();

        // Another device: no local PlayerPrefs, the same cloud.
        PlayerPrefs.DeleteAll();
        // PlayerPrefs were emptied and keepSaves leaves Cloud.json, so only the cloud can supply
        // the board.
        Game.Start(LevelSize.Small, 10, keepSaves: true);
        Game.Run("click googleplay", "click signin", "wait 1");
        Application.LoadLevelAsync(0);
        Game.Run("wait 1");

        Assert.Equal(numbers, Game.Numbers(Game.Level));
        Assert.Equal(1, Game.Level.moves);
        Assert.True(Game.Level.time >= 2);
    }

    /// <summary>
    /// The server sends timestamp 2: a stored 1 is older, so the AdMob count of 5 resets to 0,
    /// while a stored 2 or 3 keeps it.
    /// </summary>
    [Theory]
    [InlineData(1, 0)]
    [InlineData(2, 5)]
    [InlineData(3, 5)]
    public void OnlyANewerRemoteTimestampResetsTheAdCounts(int storedTimestamp, int countAfter)
    {
        Game.Reset();
        PlayerPrefs.SetInt("masterServerTimestamp", storedTimestamp);
        PlayerPrefs.SetInt(AdHandler.AdCountAdmob, 5);

        Game.Start(keepSaves: true);

        Assert.Equal(countAfter, PlayerPrefs.GetInt(AdHandler.AdCountAdmob));
    }

    [Fact]
    public void WithNoNetworkReadyOrANoAdShareNoAdIsCounted()
    {
        Game.Start();
        PlayerPrefs.SetInt("first_ad", 0);
        // Clearing first_ad gets past the first-call skip, and a no-ad share of 100 leaves no
        // network to pick.
        GameMasterServer.instance.NoAds = 100;

        AdHandler.instance.ShowDefaultAd();

        Assert.Equal(1, PlayerPrefs.GetInt(AdHandler.AdCountNoAd));
        Assert.DoesNotContain("interstitial", Game.Printed);
    }

    [Fact]
    public void OnceAdsAreRemovedNoneIsShownAndTheBannerStaysDown()
    {
        Game.Load();
        // Premium is owned before the shuffle ends; first_ad is cleared so the call would
        // otherwise be counted.
        AppStore.OwnForTest("premium");
        Game.Until(() => Game.Level.shuffled);
        PlayerPrefs.SetInt("first_ad", 0);

        AdHandler.instance.ShowDefaultAd();
        AdHandler.instance.ShowBanner();
        Game.Run("wait 1");

        // Summing the three counts shows that no branch, not even no ad, recorded the call.
        Assert.Equal(0, PlayerPrefs.GetInt(AdHandler.AdCountNoAd) + PlayerPrefs.GetInt(AdHandler.AdCountAdmob) + PlayerPrefs.GetInt(AdHandler.AdCountUnity));
        Assert.DoesNotContain("[ad]", Game.Printed);
    }

    [Fact]
    public void ABannerOnScreenGoesDownOnceAdsAreRemoved()
    {
        Game.Start();
        Assert.True(GoogleMobileAds.Api.BannerView.Showing);

        // Owning premium while the banner is up takes it down within a second of frames.
        AppStore.OwnForTest("premium");
        Game.Run("wait 1");

        Assert.False(GoogleMobileAds.Api.BannerView.Showing);
    }

    [Fact]
    public void FacebookOpensOnlyItsFirstPageWhenTheAppIsLeft()
    {
        Game.Start();
        Game.ReloadUntilShown("iconFb");

        Game.Run("click follow", "pause", "resume", "wait 1");

        // Stripping carriage returns and matching up to the newline keeps the first page's line
        // apart from the /posts one.
        Assert.Contains("[open url] https://facebook.example/page\n", Game.Printed.Replace("\r", ""));
        Assert.DoesNotContain("[open url] https://facebook.example/page/posts", Game.Printed);
    }
}
