using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GoogleMobileAds.Api;
using Trollpants.CloudOnce;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test for each job in the jobs list, run through the example's scene and commands.
/// </summary>
public class JobTests
{
    [Fact]
    public void StartBuildsAColouredBoardShufflesItFadesInAndAsksForTheBanner()
    {
        // Load runs no frames, so after this single frame the shuffle is still under way and the
        // widescreen filter has not reached its end Size of 1.5.
        Game.Load(LevelSize.Medium, 20);
        Engine.Frame();
        CameraFilterPack_TV_WideScreenHorizontal filter = Camera.main.GetComponent<CameraFilterPack_TV_WideScreenHorizontal>();
        Assert.True(filter.Size < 1.5f);
        Assert.False(Game.Level.shuffled);

        Game.Until(() => Game.Level.shuffled);
        Game.Run("wait 1");
        Assert.Equal(1.5f, filter.Size);
        Assert.Equal(4, Game.Level.columns);
        // A medium board is 4 by 4: fifteen blocks numbered 1 to 15 plus the null gap.
        Block[] blocks = Game.Level.grid.Cast<Block>().Where(b => b != null).ToArray();
        Assert.Equal(Enumerable.Range(1, 15), blocks.Select(b => b.number).OrderBy(n => n));
        Assert.Contains(blocks, b => b.gridX != b.startGridX || b.gridY != b.startGridY);
        // Row colours follow the solved order: 12 on a 4-wide board sits in row (12 - 1) / 4 = 2,
        // so its mesh must be coloured rowColors[2]. GetComponentsInChildren includes the block's
        // own MeshFilter, hence the - 1 when counting the two meshes below it.
        Block twelve = blocks.Single(b => b.number == 12);
        Assert.Equal(2, twelve.GetComponentsInChildren<MeshFilter>().Length - 1);
        Assert.All(twelve.GetComponent<MeshFilter>().mesh.colors, c => Assert.Equal(Game.Level.rowColors[2], c));
        Assert.True(BannerView.Showing);
    }

    [Fact]
    public void TapNextToTheGapSlidesTheBlockThereCountsRegistersAndSoundsTheMove()
    {
        Game.Start(LevelSize.Small, 10);
        // NextToGap takes the cell left of the gap, or right of it when the gap is in column 0, so
        // the block shares the gap's row and x is its column.
        int[] gap = Game.Gap();
        Block block = Game.NextToGap();
        int x = block.gridX;

        Game.Run("tap " + x + " " + gap[1]);

        Assert.Same(block, Game.At(gap[0], gap[1]));
        Assert.Null(Game.At(x, gap[1]));
        // The block moves through its parent transform, which must land on the world position of
        // the gap's cell.
        Assert.Equal(Game.Level.GetGridPosition(gap[0], gap[1]), block.transform.parent.position);
        Assert.Equal(1, Game.Level.moves);
        Assert.Contains("[sound] move", Game.Printed);
        // The first registered move in the saved level is the tapped cell, the block's cell before
        // it slid.
        Game.Level.SaveLevel();
        LevelSave save = LevelSave.LoadFromString(PlayerPrefs.GetString("last_game_small"));
        Assert.Equal(new[] { x, gap[1] }, new[] { save.registeredMoves[0].x, save.registeredMoves[0].y });
    }

    [Fact]
    public void SolvingTheBoardRunsTheWholeFinish()
    {
        Game.Start(LevelSize.Small, 1);
        int[] gap = Game.Gap();
        // With one shuffle move the board is one slide from solved: the block whose start cell is
        // now the gap is the one that moved, and tapping it puts it back.
        Block last = Game.Level.grid.Cast<Block>().Single(b => b != null && b.startGridX == gap[0] && b.startGridY == gap[1]);

        Game.Run("tap " + last.gridX + " " + last.gridY, "wait 5");

        Assert.True(Game.Level.finished);
        // top_small is read with -1 as default, so a missing key fails instead of passing.
        Assert.Equal(1, PlayerPrefs.GetInt("top_small", -1));
        Assert.Equal(1, PlayerPrefs.GetInt("small_completed", 0));
        Assert.Equal("FinishedMenu", MenuManager.instance.navigationHistory.Peek().name);
        Assert.Equal("1", Game.Level.finishedMenu.scoreText.text);
        // Eight win sounds rise in even steps of (1.00 - 0.60) / 7, about 0.057, printed with two
        // decimals.
        string[] pitches = Regex.Matches(Game.Printed, @"\[sound\] win at pitch (\S+)").Select(m => m.Groups[1].Value).ToArray();
        Assert.Equal(new[] { "0.60", "0.66", "0.71", "0.77", "0.83", "0.89", "0.94", "1.00" }, pitches);
        Assert.Contains("UpdateCloudData", Game.Printed);
        // Read with 1 as default, so first_ad must actually be written as 0.
        Assert.Equal(0, PlayerPrefs.GetInt("first_ad", 1));
    }

    [Fact]
    public void ExitSavesTheLevelAndTheNewBoardResumesIt()
    {
        Game.Start(LevelSize.Small, 10);
        Block block = Game.NextToGap();
        Game.Run("tap " + block.gridX + " " + block.gridY);
        LevelManager before = Game.Level;
        int[] numbers = Game.Numbers(before);

        // Exit saves, then a new LevelManager resumes that save instead of shuffling: same
        // numbers, one move, and a time not behind the old board's.
        Game.Run("click menu", "click exit", "wait 1");

        Assert.NotSame(before, Game.Level);
        Assert.True(Game.Level.shuffled);
        Assert.Equal(numbers, Game.Numbers(Game.Level));
        Assert.Equal(1, Game.Level.moves);
        Assert.True(Game.Level.time >= before.time);
        Assert.Contains("[animation] exit: Out at speed 1.50", Game.Printed);
        Assert.Contains("[analytics] exitLevel size=Small", Game.Printed);
        Assert.Equal(1, CloudOnceHandler.instance.cloudLevelSave.moves);
    }

    [Fact]
    public void AMenuOpensOverTheGameAndBackOrEscapeClosesIt()
    {
        Game.Start();
        DarkeningImage darkening = GameObject.Find("Canvas").GetComponent<DarkeningManager>().darkeningObject;

        // The opened menu is pushed onto navigationHistory above the game's entry, giving a count
        // of 2, and the screen darkens to half alpha.
        Game.Run("click menu");
        Assert.Equal(2, MenuManager.instance.navigationHistory.Count);
        Assert.NotNull(GameObject.Find("back"));
        Assert.Equal(0.5f, darkening.color.a);
        // With the overlay up, a click on the googleplay button beneath it is stopped and the
        // blocker is printed instead.
        Game.Run("click googleplay");
        Assert.Contains("covered by Darkening", Game.Printed);

        Game.Run("click back", "wait 1");
        Assert.Single(MenuManager.instance.navigationHistory);
        Assert.False(darkening.gameObject.activeSelf);

        // Escape closes the menu the same way the back button does.
        Game.Run("click menu", "key escape");
        Assert.Single(MenuManager.instance.navigationHistory);

        // A nearly clear overlay lets the click through.
        darkening.gameObject.SetActive(true);
        darkening.color = new Color(0, 0, 0, 0.04f);
        // At alpha 0.04 the click the half-dark overlay stopped now reaches googleplay.
        Game.Run("click googleplay");
        Assert.Equal("SignInMenu", MenuManager.instance.navigationHistory.Peek().name);
    }

    [Fact]
    public void PauseFreezesGameTimeAndResumeRestoresIt()
    {
        Game.Start();
        float time = Game.Level.time;

        // Two seconds of frames while paused must leave the game time exactly as read before.
        Game.Run("pause", "wait 2");
        Assert.Equal(time, Game.Level.time);

        Game.Run("resume");
        Assert.True(Game.Level.time > time);
    }

    [Fact]
    public void AdsSkipTheFirstCallThenFollowTheSharesAndPastCountsWithA45SecondGap()
    {
        Game.Start();
        AdHandler ads = AdHandler.instance;

        // This first call is skipped; other tests write first_ad as 0 to get past it.
        ads.ShowDefaultAd();
        Assert.DoesNotContain("Showing AD", Game.Printed);

        // Shares AdMob 40, Unity 30, Amazon 20, no ad 10, and nothing shown yet: AdMob.
        ads.ShowDefaultAd();
        Assert.Equal(1, PlayerPrefs.GetInt(AdHandler.AdCountAdmob));
        Assert.Contains("[ad] AdMob interstitial", Game.Printed);

        // Coming right after the AdMob ad, this call falls inside the 45-second gap, so neither
        // count changes.
        ads.ShowDefaultAd();
        Assert.Equal(1, PlayerPrefs.GetInt(AdHandler.AdCountAdmob));
        Assert.Equal(0, PlayerPrefs.GetInt(AdHandler.AdCountUnity));

        // AdMob is now 60 points over its share, so Unity (30 under) comes first.
        Game.Run("wait 46");
        // 46 seconds of frames clears the 45-second gap, so this call is counted.
        ads.ShowDefaultAd();
        Assert.Equal(1, PlayerPrefs.GetInt(AdHandler.AdCountUnity));
    }

    [Fact]
    public void RemoteSettingsAreDownloadedAndKeptInPlayerPrefs()
    {
        Game.Start();

        // These values come from the settings server that Game starts; the timestamp it sends, 2,
        // is kept in PlayerPrefs.
        Assert.Equal(40f, GameMasterServer.instance.AdMob);
        Assert.Equal(10f, GameMasterServer.instance.NoAds);
        Assert.True(GameMasterServer.instance.EnableFacebookFollow);
        Assert.Equal("https://facebook.example/page/posts", GameMasterServer.instance.FacebookSecondUrl);
        Assert.Equal(2, PlayerPrefs.GetInt("masterServerTimestamp"));
    }

    [Fact]
    public void SignInFromItsButtonSyncsTheCloudAndSignsInAgainOnTheNextStart()
    {
        Game.Reset();
        PlayerPrefs.SetInt("top_small", 80);
        PlayerPrefs.SetInt("medium_completed", 1);
        File.WriteAllText("Cloud.json", "{\"SmallCompleted\":\"1\"}");
        // keepSaves stops Start from deleting the hand-written PlayerPrefs and Cloud.json.
        Game.Start(keepSaves: true);

        // Sign-in merges both ways: the local best of 80 goes to the leaderboard and the cloud,
        // the local medium completion goes up, and the cloud's small completion comes down into
        // PlayerPrefs.
        Game.Run("click googleplay", "click signin", "wait 1");
        Assert.True(Cloud.Provider.IsSignedIn);
        Assert.Single(MenuManager.instance.navigationHistory);
        Assert.Contains("[leaderboard] Small: 80", Game.Printed);
        Assert.Equal("1", CloudFile("MediumCompleted"));
        Assert.Equal("1", CloudFile("SmallCompleted"));
        Assert.Equal(1, PlayerPrefs.GetInt("small_completed"));
        Assert.Equal("80", CloudFile("leaderboard_Small"));

        Game.Run("click menu", "wait 1");
        // Once signed in, the menu offers signout instead of signin.
        Assert.Null(GameObject.Find("signin"));
        Game.Run("click signout");
        Assert.False(Cloud.Provider.IsSignedIn);

        // A new run with saves kept must sign in on its own, without the signin button.
        Game.Start(keepSaves: true);
        Assert.True(Cloud.Provider.IsSignedIn);
    }

    [Fact]
    public void BuyingPremiumIsRefusedByTheStoreAndTheAdsStay()
    {
        Game.Start();

        Game.Run("click menu", "click premium");

        Assert.Contains("[store] purchase of premium refused", Game.Printed);
        Assert.False(StoreLogic.instance.IsRemoveAdsBought());
        Assert.True(BannerView.Showing);
    }

    [Fact]
    public void FollowSharesBehindThePreloaderOrOpensTheFacebookPages()
    {
        Game.Start();
        Game.ReloadUntilShown("iconShare");
        // In share mode the click shows the preloader overlay, which is gone three seconds later.
        Game.Run("click follow");
        Assert.True(PreloadingManager.instance.overlay.activeSelf);
        Assert.Contains("[share] I play", Game.Printed);
        Game.Run("wait 3");
        Assert.False(PreloadingManager.instance.overlay.activeSelf);

        Game.ReloadUntilShown("iconFb");
        // In Facebook mode the click opens the second page URL from the remote settings.
        Game.Run("click follow", "wait 1");
        Assert.Contains("[open url] https://facebook.example/page/posts", Game.Printed);
    }

    [Fact]
    public void TheVersionLabelShowsTheAppVersion()
    {
        Game.Start();

        Assert.Equal(Application.version, GameObject.Find("version").GetComponent<Text>().text);
    }

    [Fact]
    public void AButtonClicksThroughTheCameraAudioOnPointerDown()
    {
        Game.Start();

        Game.Run("click menu");

        // Only the menu button is clicked, so the click sound must come from that button's
        // pointer-down.
        Assert.Contains("[sound] click", Game.Printed);
    }

    [Fact]
    public void TheBoardHolderSnapsToTheGrid()
    {
        Game.Start();

        Assert.Equal(0.5f, Game.Level.transform.position.x);
        Assert.Equal(0f, Game.Level.transform.position.y);
    }

    private static string CloudFile(string key)
    {
        // Cloud.json is read as a flat map of string keys to string values; a missing key throws
        // KeyNotFoundException and fails the test.
        return System.Text.Json.JsonSerializer.Deserialize<System.Collections.Generic.Dictionary<string, string>>(File.ReadAllText("Cloud.json"))[key];
    }
}
