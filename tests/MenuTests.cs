/*
 * Checks the main menu's summary line, the first play with its tutorial row, and the cost rules
 * for skips and continues, reading the game only through Player and the Asset and Stage handles
 * from GameTest.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void MainMenuShowsCoinsBestStageGiftAndSkipLock()
    {
        Do("wait 1");
        string shown = Player.Show();
        Assert.Contains("scene: main", shown);
        // A fresh data folder starts with no coins and no best stage.
        Assert.Contains("coins: 0  best stage: 0  signed in: yes", shown);
        Assert.Contains("ButtonSkipStart:off", shown);
        Assert.Contains("ButtonRank:on", shown);
        Assert.Contains("ButtonGift:on", shown);
    }

    [Fact]
    public void NewGameStartsStageOneWithTheTutorialRow()
    {
        Do("call UIMain.ClickGame", "wait 1");
        Assert.Equal("play", Engine.currentScene);
        Assert.Equal(1, Stage._stage);
        // Ordering by y lists the tutorial row from left to right: a ball pickup and then a brick
        // of strength 1, both in row 1.
        var row = Stage.GetBrickState().Values.Select(o => o.GetComponent<GeneralBrick>()).OrderBy(b => b.y).ToList();
        Assert.Equal(new[] { "it_ball", "brick" }, row.Select(b => b.tag));
        Assert.All(row, b => Assert.Equal(1, b.x));
        Assert.Equal(1, row[1].duration);
        Assert.NotNull(GameObject.Find("obj_tut_hand"));

        // the first shot ends the tutorial; the volley's end reports it
        Do("drag 0 -2.5 -1 0", "wait 8");
        Assert.False(Asset.isTutorial);
        Assert.Equal(1, VoxelBusters.NativePlugins.NPBinding.GameServices.ReportedProgress["achievementTutorial"]);
    }

    [Fact]
    public void SkipAndContinueCostsFollowTheBestAndCurrentStage()
    {
        Asset.CurrentStage = 57;
        // A best of 57 costs 57 / 10 = 5 coins to skip and starts at (57 + 1) / 2 = 29, leaving 12
        // - 5 = 7.
        Assert.Equal(5, Asset.GetSkipCoin());
        Assert.False(Asset.ConsumeCoinForSkip());
        Asset.AdminCoin(12);
        Assert.True(Asset.ConsumeCoinForSkip());
        Assert.Equal(29, Asset.StartStage);
        Assert.Equal(29, Asset.StartBalls);
        Assert.Equal(7, Asset.CoinRemained);

        Asset.CurrentStage = 5;
        // Stage 5 costs 2.5 coins, rounded to even, so 2; paying it takes 7 down to 5.
        Assert.Equal(2, Asset.GetRelayCoin());
        Assert.True(Asset.ConsumeCoinForRelay(3));
        Assert.Equal(5, Asset.StartStage);
        Assert.Equal(5, Asset.CoinRemained);
    }
}
