// The dialogs around play: continue, end, bag, shop, roulettes, gift, pause, rating, exit.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test drives the game from its first menu with player commands and reads state through
/// GameDirector and the log. Find, Text, On and Sprite take a path whose first segment names a root
/// object and whose rest is a child path under it. Volley and ReachGameOver are the building blocks
/// that bring a game to its continue or end popup.
/// </summary>
public class DialogTests : GameTest
{
    /// <summary>
    /// Shot is the drag the game-over tests repeat; the test counts the interstitial line in the
    /// log to see when a full-screen ad was shown.
    /// </summary>
    private const string Shot = "drag -1.5 0.5 -1.4 3", Interstitial = "interstitial YOUR_ADMOB_INTERSTITIAL_UNIT_ID shown";
    /// <summary>
    /// Goes from the main menu into play and straight back through the pause popup, so the main
    /// menu opens again and re-checks values set on Asset before it.
    /// </summary>
    private static readonly string[] BackToMenu = { "call UIMain.ClickGame", "wait 1", "call UIGamePlay.OnClickButton pause", "call UIPopupPause.OnClickMain", "wait 1" };

    private UIDialogManager Dialogs { get { return GameDirector.Instance.dialogs; } }

    private static Transform Find(string path)
    {
        // The limit of 2 keeps any further slashes in the child part, so "Root/A/B" yields the
        // root "Root" and the child path "A/B".
        string[] parts = path.Split('/', 2);
        Transform t = GameObject.Find(parts[0]).transform;
        // With no slash in the path the root itself is returned.
        return parts.Length > 1 ? t.Find(parts[1]) : t;
    }

    private static string Text(string path) { return Find(path).GetComponent<Text>().text; }

    private static bool On(string path) { return Find(path).GetComponent<Button>().interactable; }

    private static string Sprite(string path) { return Find(path).GetComponent<Image>().sprite.name; }

    /// <summary>
    /// Regex.Escape makes the dots and question marks in logged URLs match as literal characters,
    /// so this counts exact occurrences of s in everything logged so far.
    /// </summary>
    private int Count(string s) { return Regex.Matches(log.ToString(), Regex.Escape(s)).Count; }

    /// <summary>
    /// Pieces covers everything on the board, item pickups such as "it_ball" included; Bricks keeps
    /// only those tagged "brick".
    /// </summary>
    private GeneralBrick[] Pieces() { return Stage.GetBrickState().Values.Select(o => o.GetComponent<GeneralBrick>()).ToArray(); }

    private GeneralBrick[] Bricks() { return Pieces().Where(b => b.tag == "brick").ToArray(); }

    /// <summary>One volley, until the next stage is ready to shoot or a dialog opened.</summary>
    private void Volley(string drag)
    {
        Do(drag, "wait 0.5");
        // At most 60 quarter-second waits, so a volley gives up after about 15 seconds.
        for (int i = 0; i < 60 && !Dialogs.IsDlgShowing() && !Stage.IsReadyToShoot(); i++) Do("wait 0.25");
        // The extra settle time is skipped once a dialog is open, so the dialog's countdown is not
        // run down further.
        if (!Dialogs.IsDlgShowing()) Do("wait 0.3");
    }

    /// <summary>A 3 x 5 board (the rescue's rows are its bottom three), bricks from that stage, no
    /// coins, played until the continue or end popup opens; 0 keeps the board.</summary>
    private void ReachGameOver(int stage)
    {
        // Only enters play from the main menu; a call made during play keeps the running game.
        if (Engine.currentScene == "main") Do("call UIMain.ClickGame", "wait 1");
        // Stage 0 skips the setup, so the board left by an earlier rescue is played on. The last
        // call sets coins to zero, so the continue popup cannot be paid for from the start.
        if (stage > 0) Do("type InputField_columns 3", "type InputField_rows 5", "type InputField_stage " + stage, "call UIGameSettingChange.OnClickButton_ADMINCOINSET0", "wait 0.5");
        for (int i = 0; i < 10 && !Dialogs.IsDlgShowing(); i++) Volley(Shot);
        Assert.True(Dialogs.IsDlgShowing());
    }

    [Fact]
    public void GameOverCountsDownAndContinuesForCoins()
    {
        ReachGameOver(9);
        Assert.True(Dialogs.IsTopDialog("CanvasPopupGameRelay"));
        // The continue cost is half the stage, rounded to even: stage 9 gives 4.5, which rounds to
        // 4.
        int cost = (int)Math.Round(Stage._stage / 2f), stage = Stage._stage;
        Assert.Equal(cost.ToString(), Text("CanvasPopupGameRelay(Clone)/ButtonCoin/TextCoin"));
        Assert.Equal("10", Text("TextCountdown"));
        // The countdown is expected to lose one per second and one per tap, so 2.1 seconds and two
        // taps take 10 down to 6.
        Do("wait 2.1", "tap", "tap");
        Assert.Equal("6", Text("TextCountdown"));

        // Adds 100 coins before paying, so the balance that follows is 100 minus the cost.
        Do("call UIGameSettingChange.OnClickButton_ADMINCOIN", "call UIPopupRelay.OnClickButtonCoin", "wait 2");
        Assert.False(Dialogs.IsDlgShowing());
        Assert.Equal(100 - cost, Asset.CoinRemained);
        // Rows are indexed 0 to 4 from the top, so x >= 2 are the bottom three rows, and the
        // continue must have emptied them.
        Assert.DoesNotContain(Bricks(), b => b.x >= 2);
        Volley(Shot);
        // The stage advancing by one shows that play really resumed after the rescue.
        Assert.Equal(stage + 1, Stage._stage);
    }

    [Fact]
    public void VideoContinuesOnceAndTheNextGameOverEnds()
    {
        ReachGameOver(9);
        Do("call UIPopupRelay.OnClickButtonAds", "wait 0.5");
        Assert.False(Dialogs.IsDlgShowing());
        // The video continue charges nothing, so the zero balance set up by ReachGameOver stays.
        Assert.Equal(0, Asset.CoinRemained);
        Assert.Contains("continue_type=ad", log.ToString());
        // Stage 0 plays on the rescued board. A second game over in the same game goes straight to
        // the end popup because the continue is offered once.
        ReachGameOver(0);
        Assert.True(Dialogs.IsTopDialog("CanvasPopupGameEnd"));
    }

    [Fact]
    public void ShopOpenedFromContinueClosesOnPurchaseAndTakesTheCost()
    {
        ReachGameOver(9);
        int cost = Asset.GetRelayCoin();
        // With no coins, the coin button opens the shop on top of the continue popup.
        Do("call UIPopupRelay.OnClickButtonCoin", "wait 0.5");
        Assert.True(Dialogs.IsTopDialog("CanvasShopDialog"));
        string count = Text("TextCountdown");
        Do("wait 3");
        // The countdown must not move while the shop covers the popup.
        Assert.Equal(count, Text("TextCountdown"));
        Do("call UIGameShopDialog.OnClickButtonBuy100", "wait 2");
        Assert.False(Dialogs.IsDlgShowing());
        // Buying 100 closes the shop and pays for the continue at once.
        Assert.Equal(100 - cost, Asset.CoinRemained);
        Assert.DoesNotContain(Bricks(), b => b.x >= 2);
    }

    [Fact]
    public void EndPopupRestartsSkipsForCoinsAndGoesBack()
    {
        ReachGameOver(19);
        // Waiting past the ten-second countdown lets the continue popup run out and open the end
        // popup.
        Do("wait 12");
        Assert.True(Dialogs.IsTopDialog("CanvasPopupGameEnd"));
        int best = Asset.MaxStage;
        Assert.True(On("CanvasPopupGameEnd(Clone)/ButtonSkipStart"));
        // The skip is labelled with a negative cost of best / 10 in integer division: a best of 19
        // shows "-1".
        Assert.Equal((-(best / 10)).ToString(), Text("TextCoinNeedSkip"));
        Do("call UIPopupEnd.OnClickGame", "wait 1");
        Assert.Equal(1, Stage._stage);
        // The restart shows one interstitial.
        Assert.Equal(1, Count(Interstitial));

        ReachGameOver(19);
        // Closing the continue popup opens the end popup; 100 coins are added so the skip can be
        // paid for.
        Do("call UIPopupRelay.OnClickClose", "call UIGameSettingChange.OnClickButton_ADMINCOIN", "call UIPopupEnd.OnClickGameSkip", "wait 1");
        best = Asset.MaxStage;
        // A skip starts at half the best, rounded up, with as many balls: a best of 19 starts at
        // stage 10 with 10 balls.
        Assert.Equal((best + 1) / 2, Stage._stage);
        Assert.Equal((best + 1) / 2, Stage.countOfBalls);
        Assert.Equal(100 - best / 10, Asset.CoinRemained);
        // The count is still 1, so the skip start showed no second interstitial.
        Assert.Equal(1, Count(Interstitial));

        ReachGameOver(19);
        Do("call UIPopupRelay.OnClickClose", "key escape", "wait 1");
        Assert.Equal("main", Engine.currentScene);
    }

    [Fact]
    public void BagItemsTakeCoinsAndFallBackToTheShop()
    {
        Do("call UIMain.ClickGame", "wait 1", "type InputField_stage 30");
        // Three volleys fill the board enough that Remove5 has more than five bricks to take.
        for (int i = 0; i < 3; i++) Volley("drag 0 -2.5 -2 0");
        Do("call UIGameSettingChange.OnClickButton_ADMINCOIN", "call UIGamePlay.OnClickButton bagDialog");
        long coins = Asset.CoinRemained;
        int before = Bricks().Length;
        Assert.True(before > 5);
        // With 100 coins added, all four bag items can be bought.
        Assert.All(Enumerable.Range(1, 4), i => Assert.True(On("CanvasBagDialog(Clone)/ButtonItem" + i)));
        Do("call UIGameBagDialog.OnClickButtonRemove5", "wait 3");
        Assert.Equal(before - 5, Bricks().Length);

        int balls = Stage.countOfBalls;
        Do("call UIGamePlay.OnClickButton bagDialog", "call UIGameBagDialog.OnClickButtonBallsX2");
        Assert.Equal(2 * balls, Stage.countOfBalls);
        // After doubling, the ball count text turns the colour halfway between red and yellow.
        Assert.Equal(Color.Lerp(Color.red, Color.yellow, 0.5f), GameObject.Find("TextBalls").GetComponent<Text>().color);
        Do("call UIGamePlay.OnClickButton bagDialog");
        // The balls item cannot be used again right after it was used.
        Assert.False(On("CanvasBagDialog(Clone)/ButtonItem2"));
        // Remove5 and the ball doubling together cost 50.
        Assert.Equal(coins - 50, Asset.CoinRemained);

        // The largest row index is the lowest row with a piece on it.
        int lowest = Pieces().Max(b => b.x);
        Do("call UIGameBagDialog.OnClickButtonLineUp", "wait 0.5");
        // Only 50 coins remain, too few for LineUp, so the shop opens in its place.
        Assert.True(Dialogs.IsTopDialog("CanvasShopDialog"));
        Do("call UIGameShopDialog.OnClickButtonBuy100", "wait 3");
        Assert.False(Dialogs.IsDlgShowing());
        // The 100 pack is bought and LineUp goes ahead, so the coins spent since the start total
        // 110: the earlier 50 plus 60 for LineUp.
        Assert.Equal(coins + 100 - 110, Asset.CoinRemained);
        // LineUp lifts every piece by one row, so the lowest row index drops by one.
        Assert.Equal(lowest - 1, Pieces().Max(b => b.x));

        Do("call UIGamePlay.OnClickButton bagDialog", "call UIGameBagDialog.OnClickButtonAllClear", "call UIGameShopDialog.OnClickButtonBuy1200", "wait 5");
        Assert.Empty(Bricks());
        // Packs of 100 and 1200 were bought, and 310 spent in all, so AllClear took 200 once paid
        // through the shop.
        Assert.Equal(coins + 1300 - 310, Asset.CoinRemained);
    }

    [Fact]
    public void ShopSellsPacksAndItsVideoRouletteLandsOnFiftyFirst()
    {
        Do("call UIMain.ClickShop", "wait 0.5");
        Assert.Equal("20", Text("TextSale"));
        Assert.Equal("$4,400", Text("TextPriceSale"));
        Do("call UIGameShopDialog.OnClickButtonBuy100", "call UIGameShopDialog.OnClickButtonBuy550", "call UIGameShopDialog.OnClickButtonBuy1200");
        // The three packs add 100 + 550 + 1200 = 1850.
        Assert.Equal(1850, Asset.CoinRemained);

        Do("call UIGameShopDialog.OnClickButtonAds", "wait 0.5");
        Animator wheel = UnityEngine.Object.FindObjectOfType<Roulette>().GetComponent<Animator>();
        Do("wait 10");
        Assert.True(Dialogs.IsTopDialog("CanvasShopDialog"));
        // The roulette adds 50 coins and hands control back to the shop.
        Assert.Equal(1900, Asset.CoinRemained);
        float turn = wheel.GetCurrentAnimatorStateInfo(0).normalizedTime % 1f;
        // Each 60-degree slice of the wheel is a prize slot; the slot index is expected to be 5,
        // so the wheel stops between 300 and 360 degrees.
        Assert.Equal(5, (int)(turn * 360) / 60);
        Assert.Contains("ch_rs4=50 ch_cash1=50 ad_info=shop", log.ToString());
    }

    [Fact]
    public void GiftSpinsTheMainRouletteOnlineAndRestartsTheTimer()
    {
        Do("offline", "wait 1.5");
        // The gift button is only enabled while the device is online.
        Assert.False(On("CanvasMain/ButtonGift"));
        Do("online", "wait 1.5");
        Assert.True(On("CanvasMain/ButtonGift"));
        Do("call UIMain.ClickGift", "wait 10");
        Assert.False(Dialogs.IsDlgShowing());
        // The game starts with no coins, so the balance after the spin equals the amount won.
        Assert.Contains("ch_rs3=" + Asset.CoinRemained + " ch_cash1=" + Asset.CoinRemained + " ad_info=main", log.ToString());
        // Allows a second or so to pass after the timer restarts at thirty minutes.
        Assert.Matches(@"^(30:00|29:5\d)$", Text("TextGiftTimeRemain"));
        Assert.False(On("CanvasMain/ButtonGift"));
    }

    [Fact]
    public void SkipStartFromTheMainMenuGoesThroughTheShopWhenShort()
    {
        Asset.CurrentStage = 25;
        Do(BackToMenu);
        // A best of 25 gives a skip start of (25 + 1) / 2 = 13.
        Assert.Equal("13", Text("TextStageToSkip"));
        Do("call UIMain.ClickGameSkip", "wait 0.5");
        Assert.True(Dialogs.IsTopDialog("CanvasShopDialog"));
        // The first skip falls to the shop for lack of coins; after buying 100 and closing it, the
        // second skip starts play.
        Do("call UIGameShopDialog.OnClickButtonBuy100", "call UIGameShopDialog.OnClickButtonClose", "call UIMain.ClickGameSkip", "wait 1");
        Assert.Equal("play", Engine.currentScene);
        Assert.Equal(13, Stage._stage);
        Assert.Equal(13, Stage.countOfBalls);
        // The skip costs 25 / 10 = 2 of the 100 bought, leaving 98.
        Assert.Equal(98, Asset.CoinRemained);
    }

    [Fact]
    public void PauseFreezesPlayTogglesSoundAndLeavesAsAbandon()
    {
        Do("call UIMain.ClickGame", "wait 1", "drag 0 -2.5 -1 0", "wait 0.3", "call UIGamePlay.OnClickButton pause");
        // The pause popup freezes time by setting the time scale to zero.
        Assert.Equal(0f, Time.timeScale);
        // Lists the position of each active ball so frozen and moving balls can be told apart.
        Func<string> balls = () => string.Join(" ", Engine.AllObjects().Where(g => g.activeInHierarchy && g.GetComponent<BallMovement>() != null).Select(g => g.transform.position));
        string before = balls();
        Do("wait 2");
        Assert.Equal(before, balls());
        Do("call UIPopupPause.OnClickSound", "call UIPopupPause.OnClickSoundBgm");
        Assert.Equal("btn_effect_off", Sprite("ButtonSound"));
        Assert.Equal("btn_bgm_off", Sprite("ButtonSoundBgm"));
        Assert.False(GameDirector.Instance.isSoundON || GameDirector.Instance.isMusicON);
        Do("call UIPopupPause.OnClickResume", "wait 0.2");
        // Resuming shows one interstitial.
        Assert.Equal(1, Count(Interstitial));
        Assert.False(Dialogs.IsDlgShowing());
        Assert.NotEqual(before, balls());
        // Sending the app to the background pauses play and opens the pause popup by itself.
        Do("background");
        Assert.True(Stage.IsPaused && Dialogs.IsTopDialog("CanvasPauseDialog"));
        Do("call UIPopupPause.OnClickMain", "wait 1");
        Assert.Equal("main", Engine.currentScene);
        Assert.Contains("result=abandon", log.ToString());
        // Leaving through the pause popup restores the time scale to 1.
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void StarDialogRatesAndSnsPaysOnce()
    {
        UIButtonSnsStar button = GameObject.Find("ButtonSnsStar").GetComponent<UIButtonSnsStar>();
        // Opens and closes the shop, at most 20 times, until the main menu's button shows its star
        // form.
        for (int i = 0; i < 20 && button.ButtonType != button.STAR; i++) Do("call UIMain.ClickShop", "call UIGameShopDialog.OnClickButtonClose");
        // Tapping the same star twice turns it off again; a third tap turns it back on.
        Do("call UIMain.ClickSnsStar", "call UIGameStarDialog.OnClickButtonStar 4", "call UIGameStarDialog.OnClickButtonStar 4");
        Assert.Equal("star_off", Sprite("ButtonStar5"));
        Do("call UIGameStarDialog.OnClickButtonStar 4");
        Assert.Equal("star_on", Sprite("ButtonStar5"));
        Do("call UIGameStarDialog.OnClickButtonConfirm");
        // Confirming opens the store page and afterwards the button turns into its social form.
        Assert.Contains("open URL https://play.google.com/store/apps/details?id=com.obtetro.bbb", log.ToString());
        Assert.True(Asset.isShowStarPopup);
        Assert.Equal(button.SNS, button.ButtonType);
        Do("call UIMain.ClickSnsStar", "call UIMain.ClickSnsStar");
        Assert.Equal(2, Count("open URL https://www.facebook.com"));
        // The social button opens its page every time but pays 50 coins only once.
        Assert.Equal(50, Asset.CoinRemained);
    }

    [Fact]
    public void StarDialogOpensByItselfAtBestFiftyUntilShown()
    {
        Asset.CurrentStage = 50;
        Do(BackToMenu);
        // Reaching a best of 50 opens the rating dialog by itself on the main menu.
        Assert.True(Dialogs.IsTopDialog("CanvasStarDialog"));
        Do("key escape");
        Do(BackToMenu);
        // Once it has been shown, the rating dialog stays closed on later visits.
        Assert.False(Dialogs.IsDlgShowing());
    }

    [Fact]
    public void BackKeyAsksToExitAndConfirmSavesAndQuits()
    {
        Do("key escape");
        Assert.True(Dialogs.IsTopDialog("CanvasPopupGameExit"));
        // Escape also closes the exit popup, and in play it opens the exit popup as well.
        Do("key escape", "call UIMain.ClickGame", "wait 1", "key escape");
        Assert.True(Dialogs.IsTopDialog("CanvasPopupGameExit"));
        Do("call UIPopupExit.OnClickClose");
        Assert.False(Dialogs.IsDlgShowing());
        Do("key escape", "call UIPopupExit.OnClickExitConfirm", "wait 2");
        Assert.True(Engine.quitRequested);
        // Confirming the exit saves the player data before the quit request.
        Assert.Contains("Save UserData completed", log.ToString());
    }

    [Fact]
    public void AdminButtonsAddAHundredAndClearCoins()
    {
        Do("call UIMain.ClickGame", "wait 1", "call UIGameSettingChange.OnClickButton_ADMINCOIN", "call UIGameSettingChange.OnClickButton_ADMINCOIN");
        Assert.Equal(200, Asset.CoinRemained);
        Do("call UIGameSettingChange.OnClickButton_ADMINCOINSET0");
        Assert.Equal(0, Asset.CoinRemained);
        // Setting coins to zero also updates the coin text shown on screen.
        Assert.Equal("0", Text("CanvasUI/TextCoin"));
    }
}
