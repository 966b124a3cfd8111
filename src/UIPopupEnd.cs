/*
 * A game-over popup that offers three ways out: return to the main scene, restart from stage 1, or
 * pay coins to start again halfway to the best stage. Each choice may first show an interstitial
 * ad. The ad callback and the no-ad branch run the same closing steps, so a change to one branch
 * usually belongs in the other too. Starting a run only sets the start values on the shared asset
 * object and raises Closed. If coins run short, the shop dialog opens and buys the skip through
 * its AutoClosed event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UIPopupEnd : MonoBehaviour {
    /// <summary>
    /// Child transforms looked up by name in Awake. Find yields null for a missing child, and
    /// UpdateSkipUI checks the lock image and the button for null before using them.
    /// </summary>
    private Transform _TextCoinNeedSkip = null;
    private Transform _TextStageToSkip = null;
    private Transform _ImageLockSkip = null;
    private Transform _ButtonSkipStart = null;
    void Awake() {
        // The camera is found by object name. If no object with that name exists, GetComponent
        // runs on null and throws.
        GetComponent<Canvas>().worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();

        this._ButtonSkipStart = this.transform.Find("ButtonSkipStart");
        this._TextCoinNeedSkip = this.transform.Find("TextCoinNeedSkip");
        this._TextStageToSkip = this.transform.Find("TextStageToSkip");
        this._ImageLockSkip = this.transform.Find("ImageLockSkip");

        // The rectangular banner stays up while this popup exists. OnDestroy switches back to the
        // ordinary banner.
        NativePlugins.Instance.ShowRectBannerAds();
    }
    void Start() {
        // Runs in Start rather than Awake so the child fields cached in Awake are set before they
        // are used.
        UpdateSkipUI();
        this.transform.Find("TextStage").GetComponent<Text>().text = GameDirector.Instance.stage._stage.ToString();

        // The stage reached in this run goes both to the on-screen text and to the leaderboard.
        NativePlugins.Instance.ReportScoreToLeaderBoard(GameDirector.Instance.stage._stage);
    }
    void Update() {
        // Escape only counts when this popup is the top dialog, so the key does nothing here while
        // something like the shop covers it.
        if (Input.GetKeyDown(KeyCode.Escape) && GameDirector.Instance.dialogs.IsTopDialog(this.gameObject.name)) {
            OnClickClose();
        }
    }
    void OnDestroy() {
        NativePlugins.Instance.ShowBannerAds();
    }
    private void Close() {
        // The rect banner is reloaded before leaving. OnClickMain then does the logging and the
        // scene change.
        NativePlugins.Instance.LoadRectBannerAds(false);
        OnClickMain();
    }

    private void CloseAndStart() {
        // Hides this popup through the dialog manager and raises Closed with empty args.
        // StartStage and StartBalls must already be set on the asset before this runs.
        GameDirector.Instance.dialogs.ShowGameDialog(this.gameObject.name, false);
        this.OnClosed(System.EventArgs.Empty);
    }

    /*
     * On Button Click
     */
    // go back to main
    public void OnClickClose() {
        GameDirector.Instance.PlaySoundButtonClick();
        Close();
    }
    // start the game from the first stage
    public void OnClickGame() {
        GameDirector.Instance.PlaySoundButtonClick();

        // Resets the start to stage 1 with 1 ball, overwriting any values left by an earlier skip
        // or continue.
        GameDirector.Instance.asset.InitStartCondition();
        // Ads are throttled by time. When the asset says an ad is due, the start waits until the
        // ad callback fires.
        if (GameDirector.Instance.asset.IsReadyToInterstitialAds())
            NativePlugins.Instance.ShowInterstitialAds(delegate {
                // Records the ad time first so the next check starts a fresh five-minute gap. Then
                // it closes a pause dialog still on top and unpauses the stage, so play does not
                // resume frozen.
                GameDirector.Instance.asset.RecordInterstitialAds();
                NativePlugins.Instance.LoadRectBannerAds(false);
                if (GameDirector.Instance.dialogs.IsTopDialog("CanvasPauseDialog")) {
                    GameDirector.Instance.dialogs.ShowGameDialog("CanvasPauseDialog", false);
                    GameDirector.Instance.stage.SetPause(false);
                }
                this.CloseAndStart();
            });
        else {
            NativePlugins.Instance.LoadRectBannerAds(false);
            this.CloseAndStart();
        }
    }
    // skip the stages. start at the skip stage.
    public void OnClickGameSkip() {
        GameDirector.Instance.PlaySoundButtonClick();
        // Not enough coins: open the shop instead. The purchase and the start then happen in
        // OnShopAutoClosed once the balance covers the cost.
        if (GameDirector.Instance.asset.CoinRemained < GameDirector.Instance.asset.GetSkipCoin()) {
            NativePlugins.Instance.LoadRectBannerAds(false);
            this.GoToShop();
            return;
        }
        // On success this takes the coins and sets the start stage and ball count. For example,
        // best stage 30 costs 3 coins and starts stage 15 with 15 balls. On failure nothing
        // happens and the popup stays open.
        if (GameDirector.Instance.asset.ConsumeCoinForSkip()) {
            if (GameDirector.Instance.asset.IsReadyToInterstitialAds())
                NativePlugins.Instance.ShowInterstitialAds(delegate {
                    GameDirector.Instance.asset.RecordInterstitialAds();
                    NativePlugins.Instance.LoadRectBannerAds(false);
                    if (GameDirector.Instance.dialogs.IsTopDialog("CanvasPauseDialog")) {
                        GameDirector.Instance.dialogs.ShowGameDialog("CanvasPauseDialog", false);
                        GameDirector.Instance.stage.SetPause(false);
                    }
                    this.CloseAndStart();
                });
            else {
                NativePlugins.Instance.LoadRectBannerAds(false);
                this.CloseAndStart();
            }
        }
    }
    private void UpdateSkipUI() {
        // Skipping unlocks at best stage 20. At exactly 20 the labels read -2 coins and stage 10.
        if (GameDirector.Instance.asset.IsSkipStageAvailable()) {
            if (this._ImageLockSkip != null) this._ImageLockSkip.gameObject.SetActive(false);
            // The cost is negated so the label shows it as a deduction. The n0 format adds group
            // separators and drops decimals.
            GameDirector.UpdateUIText(this._TextCoinNeedSkip, (-1 * GameDirector.Instance.asset.GetSkipCoin()).ToString("n0"));
            GameDirector.UpdateUIText(this._TextStageToSkip, GameDirector.Instance.asset.GetSkipStage().ToString("n0"));

            if (this._ButtonSkipStart != null) this._ButtonSkipStart.GetComponent<Button>().interactable = true;
        }
        else {
            if (this._ImageLockSkip != null) this._ImageLockSkip.gameObject.SetActive(true);
            // When locked, both labels are blanked and the button is disabled, so OnClickGameSkip
            // can only be reached once the best stage is high enough.
            GameDirector.UpdateUIText(this._TextCoinNeedSkip, string.Empty);
            GameDirector.UpdateUIText(this._TextStageToSkip, string.Empty);

            if (this._ButtonSkipStart != null) this._ButtonSkipStart.GetComponent<Button>().interactable = false;
        }
    }
    private void GoToShop() {
        // The shop is told the skip cost as its auto-close threshold. Its AutoClosed event is
        // routed back here.
        GameObject _dlg = GameDirector.Instance.dialogs.ShowGameDialog("CanvasShopDialog", true);
        UIGameShopDialog _dlgShop = _dlg.GetComponent<UIGameShopDialog>();
        _dlgShop.SetAutoClose(GameDirector.Instance.asset.GetSkipCoin());
        _dlgShop.AutoClosed += OnShopAutoClosed;
    }
    private void OnShopAutoClosed(object sender, System.EventArgs e) {
        // Reached after the shop closes itself. The coins are charged here, and the run starts
        // without an interstitial ad. If the charge fails, this popup stays put.
        if (GameDirector.Instance.asset.ConsumeCoinForSkip()) {
            this.CloseAndStart();
        }
    }

    public event System.EventHandler Closed;
    public virtual void OnClosed(System.EventArgs e) {
        // Copies the handler to a local so a subscriber removed between the null check and the
        // call cannot cause a null invoke.
        var handler = this.Closed;
        if (handler != null) {
            handler(this, e);
        }
    }

    // go to main
    public void OnClickMain() {
        var data = EventLog.GetDefaultParam();
        data.Add("id", GameDirector.Instance.stage._stage.ToString());
        // The first flag is only added when the best stage is not above the current stage, which
        // means this run matched or set the record.
        if (GameDirector.Instance.asset.IsNewRecord()) data.Add("first", "1");
        data.Add("result", "gameover");
        data.Add("category", "normal");
        // Closes the timed stage_end analytics event as a game over.
        Sway.trackTimedEventEnd("stage_end", data);

        // The same ad throttle as the start buttons. The main scene loads only after the ad
        // callback, or at once when no ad is due.
        if (GameDirector.Instance.asset.IsReadyToInterstitialAds())
            NativePlugins.Instance.ShowInterstitialAds(delegate {
                GameDirector.Instance.asset.RecordInterstitialAds();
                NativePlugins.Instance.LoadRectBannerAds(false);
                if (GameDirector.Instance.dialogs.IsTopDialog("CanvasPauseDialog")) {
                    GameDirector.Instance.dialogs.ShowGameDialog("CanvasPauseDialog", false);
                    GameDirector.Instance.stage.SetPause(false);
                }
                GameDirector.Instance.LoadScene("main", LoadSceneMode.Single);
            });
        else
            GameDirector.Instance.LoadScene("main", LoadSceneMode.Single);
    }
}
