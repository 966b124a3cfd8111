// The outside services as the game uses them: game services, sharing, settings panel, saved data,
// analytics, ads, the save timing and the login at start.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

public class ServiceTests : GameTest
{
    private string Log { get { return log.ToString(); } }

    /// <summary>
    /// Returns the latest sent event with that name; Last throws when none was sent, which fails
    /// the test.
    /// </summary>
    private Sway.SentEvent Sent(string name) { return Sway.Sent.Last(e => e.Name == name); }

    /// <summary>One volley aimed up and inward from where the shooter stands, then until it is over.</summary>
    private void Shoot()
    {
        Vector2 s = GameDirector.Instance.touchController.guidePosStartFrom;
        // The drag ends one unit toward the centre and 1.5 higher, e.g. from x 1.2 it ends at x
        // 0.2; 6 s lets the volley finish.
        Do(FormattableString.Invariant($"drag {s.x} {s.y} {(s.x > 0 ? s.x - 1 : s.x + 1)} {s.y + 1.5f}"), "wait 6");
    }

    /// <summary>With four rows a new row reaches the bottom in a few volleys: the continue popup.</summary>
    private void PlayUntilGameOver()
    {
        Do("type InputField_rows 4", "type InputField_stage 60");
        // Eight volleys at most, stopping once any dialog shows.
        for (int i = 0; i < 8 && !GameDirector.Instance.dialogs.IsDlgShowing(); i++) Shoot();
        Assert.Contains("dialogs: CanvasPopupGameRelay", Player.Show());
    }

    /// <summary>Saves run on worker threads: wait until the file holds what the check wants.</summary>
    private static void WaitForSave(Func<UserAssets.UserData, bool> check)
    {
        // Polls 100 times at 50 ms apart, about 5 s in all. A missing file or one that fails the
        // check means the save has not landed yet.
        for (int i = 0; i < 100; i++)
        {
            UserAssets.UserData saved = ClientCrypto.Load<UserAssets.UserData>();
            if (saved != null && check(saved)) return;
            Thread.Sleep(50);
        }
        Assert.Fail("the save did not arrive");
    }

    [Fact]
    public void GameServicesShowBoardsReportAchievementsOnceAndTheStageAtGameEnd()
    {
        // Before any play, the board and the achievements are both empty.
        Do("wait 1", "call UIMain.ClickRank", "call UIMain.ClickAchievements", "wait 0.1");
        Assert.Contains("[VoxelBusters] leaderboard leaderboardBestStage (ALL_TIME): no scores", Log);
        Assert.Contains("[VoxelBusters] achievements: none reported", Log);

        Asset.CurrentStage = 10;
        Do("call UIMain.ClickGame", "wait 1");
        Shoot();
        Shoot();
        // After two volleys the newbie achievement is reported at 1, and a later report of it logs
        // as already achieved.
        Assert.Equal(1, NPBinding.GameServices.ReportedProgress["achievementNewbie"]);
        Assert.Contains("Already Achieved:achievementNewbie", Log);

        PlayUntilGameOver();
        // Closing the continue popup ends the game, and the reached stage goes to the board.
        Do("call UIPopupRelay.OnClickClose", "wait 0.1");
        Assert.Equal(Stage._stage, NPBinding.GameServices.ReportedScores["leaderboardBestStage"]);

        // Admin coins pay for the double-balls skill, and its use reports the first-item
        // achievement.
        Do("call UIPopupEnd.OnClickGame", "wait 1", "call UIGameSettingChange.OnClickButton_ADMINCOIN",
            "call UIGamePlay.OnClickButton bagDialog", "call UIGameBagDialog.OnClickButtonBallsX2", "wait 0.1");
        Assert.True(NPBinding.GameServices.ReportedProgress.ContainsKey("achievement1stItem"));
        // Back on the main screen, the board lists the player with the best stage.
        Do("call UIGamePlay.OnClickButton pause", "call UIPopupPause.OnClickMain", "wait 1", "call UIMain.ClickRank");
        Assert.Contains("leaderboard leaderboardBestStage (ALL_TIME): 1. Player " + Asset.MaxStage, Log);
    }

    [Fact]
    public void SharingShowsTextLinkAndScreenshotWithoutCopy()
    {
        Do("wait 1", "call UIMain.ClickSharing", "wait 0.1");
        Assert.Contains("share sheet shown: text=\"Action Brick Breaker\" url=http://share.example/link screenshot=attached excluded=COPY_TO_PASTEBOARD", Log);
        // The share sheet excludes copy to pasteboard and reports a closed result.
        Assert.Contains("Share Result = CLOSED", Log);
    }

    [Fact]
    public void SettingsPanelLaysOutAgainRestartsAndIgnoresBadText()
    {
        // Changing the columns restarts play at stage 0 with no bricks, and the right wall's
        // offset becomes 1.625 for five columns.
        Do("call UIMain.ClickGame", "wait 1", "type InputField_columns 5", "wait 0.1");
        Assert.Equal(0, Stage._stage);
        Assert.Empty(Stage.GetBrickState());
        Assert.Equal(1.625f, GameObject.Find("Cage_right").GetComponent<BoxCollider2D>().offset.x, 3);

        // Non-numeric and empty text each log a FormatException and leave the columns at 5. The
        // stage value 30 typed first still holds, so one volley gives stage 31.
        Do("type InputField_stage 30", "type InputField_columns abc", "type InputField_stage ", "wait 0.1");
        Assert.Contains("FormatException: The input string 'abc'", Log);
        Assert.Contains("FormatException: The input string ''", Log);
        Assert.Equal(5, GameDirector.Instance.playgroundSetting.countOfColumns);
        Shoot();
        Assert.Equal(31, Stage._stage);
        // Every brick's y stays within 0 to 4, and at least one has a duration of 31 or more.
        Assert.All(Stage.GetBrickState().Values, b => Assert.InRange(b.GetComponent<GeneralBrick>().y, 0, 4));
        Assert.Contains(Stage.GetBrickState().Values, b => b.GetComponent<GeneralBrick>().duration >= 31);
    }

    [Fact]
    public void SavedDataIsThereAtTheNextStart()
    {
        Do("wait 1", "call UIMain.ClickSnsStar", "call UIMain.ClickGift", "wait 12");
        Do("call UIMain.ClickGame", "wait 1");
        Shoot();
        // Each change starts its own save thread: a hundred at once must not collide.
        Do(Enumerable.Repeat("call UIGameSettingChange.OnClickButton_ADMINCOIN", 100).ToArray());
        long coins = Asset.CoinRemained;
        // The 100 presses add up to 10000 admin coins, 100 each, which is the total the save check
        // waits for.
        Assert.True(coins > 10050);
        WaitForSave(d => d._CoinFromAdmin == 10000 && d._MaxStage == 2 && !d._isTutorial && d._isGetRewardFacebook && d._lastGiftRecords > 0);
        // None of the concurrent save threads raised an exception.
        Assert.Equal(0, UnityEngine.Debug.exceptionCount);

        // Boot starts over from the saved file. The gift just taken is not ready again, and its
        // timer reads 29:xx or 30:00.
        Player.Boot();
        Do("wait 1.5");
        Assert.Equal(coins, Asset.CoinRemained);
        Assert.Equal(2, Asset.MaxStage);
        Assert.False(Asset.isTutorial);
        Assert.True(Asset.isGetRewardFacebook);
        Assert.False(Asset.IsReadyToGetGift());
        Assert.Contains("ButtonGift:off", Player.Show());
        Assert.Matches("TextGiftTimeRemain=\"(29:[0-5][0-9]|30:00)\"", Player.Show());
    }

    private static void AssertDefaultParams(Sway.SentEvent e)
    {
        // Every sent event must carry each of these keys, with the device id as user_id.
        foreach (string key in new[] { "ver", "user_id", "lv", "exp", "cash1", "rs1", "rs2", "rs3", "rs4", "rs5", "rs6", "rs7", "rs8", "clr1" })
        {
            Assert.True(e.Params.ContainsKey(key), e.Name + " lacks " + key);
        }
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, e.Params["user_id"]);
    }

    [Fact]
    public void AnalyticsSendsLoginStageSkillAndRewardEventsWithTheDefaultParams()
    {
        Do("wait 1", "call UIMain.ClickSnsStar", "call UIMain.ClickGift", "wait 12");
        // The star button pays a facebook coin reward, and the gift counts as an ad reward from
        // main.
        Assert.Equal("facebook", Sent("reward_coin").Params["type"]);
        Assert.Equal("main", Sent("reward_ad").Params["ad_info"]);

        Do("call UIMain.ClickGame", "wait 1");
        // The game begins at stage 1 with no jump.
        Assert.Equal("1", Sent("stage_beg").Params["id"]);
        Assert.Equal("0", Sent("stage_beg").Params["is_jump"]);

        PlayUntilGameOver();
        // Admin coins pay for the continue.
        Do("call UIGameSettingChange.OnClickButton_ADMINCOIN", "call UIPopupRelay.OnClickButtonCoin", "wait 0.5");
        Assert.Equal("coin", Sent("stage_continue").Params["continue_type"]);
        // Brick count and duration sum are taken before the skill, to match what use_skill
        // reports.
        var bricks = Stage.GetBrickState().Values.Select(b => b.GetComponent<GeneralBrick>()).Where(b => b.tag == "brick").ToList();
        Do("call UIGamePlay.OnClickButton bagDialog", "call UIGameBagDialog.OnClickButtonBallsX2");
        Sway.SentEvent skill = Sent("use_skill");
        Assert.Equal("ball_double", skill.Params["skill_type"]);
        Assert.Equal(bricks.Count.ToString(), skill.Params["brick_cnt"]);
        Assert.Equal(bricks.Sum(b => b.duration).ToString(), skill.Params["brick_sum"]);
        Assert.StartsWith("[{\"x\":", skill.Params["brick_stats"]);

        // Shooting continues until the final game-end popup, at most 8 volleys.
        for (int i = 0; i < 8 && !Player.Show().Contains("dialogs: CanvasPopupGameEnd"); i++) Shoot();
        Do("call UIPopupEnd.OnClickMain", "wait 1");
        Sway.SentEvent end = Sent("stage_end");
        Assert.Equal("gameover", end.Params["result"]);
        Assert.Equal("1", end.Params["is_continued"]);
        // Parsed with the invariant culture so the decimal mark is a dot.
        Assert.True(float.Parse(end.Params["duration"], System.Globalization.CultureInfo.InvariantCulture) > 0);

        // Exactly one login-family event was sent over the whole run, and it is the successful
        // one.
        Assert.Equal("login", Assert.Single(Sway.Sent, e => e.Name.StartsWith("login")).Name);
        Assert.All(Sway.Sent, AssertDefaultParams);
    }

    private static bool Shown(string field)
    {
        // The banner fields are private, so reflection reads them to get their shown state.
        var view = (GoogleMobileAds.Api.BannerView)typeof(NativePlugins).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(NativePlugins.Instance);
        return view.IsShown;
    }

    [Fact]
    public void AdsShowBannersAnInterstitialAtMostEveryFiveMinutesAndAnswerVideoCalls()
    {
        Do("wait 1", "call UIMain.ClickShop", "call UIGameShopDialog.OnClickButtonAds", "wait 0.5");
        Assert.Contains("dialogs: CanvasRouletteDialog", Player.Show());
        Do("call NativePlugins.ShowVungle", "call NativePlugins.ShowUnityAds", "wait 0.2");
        Assert.Contains("Ad finished - placementID DEFAULT97241, was call to action clicked:False, is completed view:True", Log);
        Assert.Contains("The ad was successfully shown.", Log);

        // Pausing shows the rect banner and resuming hides it. Two pause-resume rounds seconds
        // apart log the interstitial only once.
        Do("wait 10", "call UIGameShopDialog.OnClickButtonClose", "call UIMain.ClickGame", "wait 1");
        Assert.True(Shown("bannerView"));
        Assert.False(Shown("rectBannerView"));
        for (int i = 0; i < 2; i++)
        {
            Do("call UIGamePlay.OnClickButton pause", "wait 0.1");
            Assert.True(Shown("rectBannerView"));
            Do("call UIPopupPause.OnClickResume", "wait 0.5");
            Assert.False(Shown("rectBannerView"));
            Assert.False(Stage.IsPaused);
        }
        Assert.Single(Log.Split('\n'), l => l.Contains("interstitial YOUR_ADMOB_INTERSTITIAL_UNIT_ID shown"));
    }

    [Fact]
    public void AdsOfflineFailToLoadAndStillAnswerTheWaitingCaller()
    {
        // While offline, the interstitial fails to load, yet resume still closes the pause dialog
        // and unpauses.
        Do("call UIMain.ClickGame", "wait 1", "offline");
        NativePlugins.Instance.LoadInterstitialAds();
        Do("call UIGamePlay.OnClickButton pause", "call UIPopupPause.OnClickResume", "wait 0.5");
        Assert.Contains("InterstitialOnAdFailedToLoad event received.", Log);
        Assert.Contains("dialogs: none", Player.Show());
        Assert.False(Stage.IsPaused);

        PlayUntilGameOver();
        NativePlugins.Instance.LoadRewardBasedVideoAds();
        // The failed video still answers the relay popup, which moves on to the game-end popup.
        Do("call UIPopupRelay.OnClickButtonAds", "wait 12");
        Assert.Contains("RewardBasedVideoFailedToLoad event received.", Log);
        Assert.Contains("dialogs: CanvasPopupGameEnd", Player.Show());
    }

    [Fact]
    public void SaveTimingPrintsFourTimesAndWritesFourFiles()
    {
        Do("wait 1", "add SaveLoad", "wait 0.1");
        foreach (string way in new[] { "Int", "XOR", "BF", "64" }) Assert.Matches(way + @" save time:\d\d:\d\d:\d\d\.\d+", Log);
        // Each of the four save methods leaves its own file in the data folder.
        foreach (string file in new[] { "int.txt", "XOR.txt", "bf.txt", "64.txt" }) Assert.True(File.Exists(Path.Combine(dataFolder, file)), file);
        Assert.Equal(SaveLoad.mylist, File.ReadAllLines(Path.Combine(dataFolder, "int.txt")));
    }

    [Fact]
    public void LoginAtStartFailsOnceWhenTheStoredIdIsAnotherOne()
    {
        // A fresh start sends one login and then saves this device's id.
        Assert.Equal("login", Assert.Single(Sway.Sent).Name);
        WaitForSave(d => d._user_id == SystemInfo.deviceUniqueIdentifier);
        // The short wait gives any later save thread time to finish before exceptions are counted.
        Thread.Sleep(200);
        Assert.Equal(0, UnityEngine.Debug.exceptionCount);
        // The stored id is now another device's, with stage 7.
        ClientCrypto.Save(new UserAssets.UserData { _user_id = "another-device", _MaxStage = 7 });

        Player.Boot();
        Do("wait 1");
        // On boot the mismatch sends login_fail with the stored id. The id switches to this
        // device, while stage 7 is kept.
        Sway.SentEvent fail = Assert.Single(Sway.Sent, e => e.Name.StartsWith("login"));
        Assert.Equal("login_fail", fail.Name);
        Assert.Equal("userid_mismatch", fail.Params["reason"]);
        Assert.Equal("another-device", fail.Params["user_id"]);
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, Asset.UserId);
        Assert.Equal(7, Asset.MaxStage);
    }
}
