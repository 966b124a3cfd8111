/*
 * A continue popup with a countdown. The player can keep the current run by watching a rewarded
 * video or paying coins, or let the timer run out. Each continue choice pauses the countdown. The
 * countdown resumes when a video gives no reward or when this popup becomes the top dialog again.
 * Every exit goes through Close, which logs the result and raises Closed with flags saying whether
 * the run goes on and whether an ad paid for it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UIPopupRelay : MonoBehaviour {
	/// <summary>
	/// Seconds collected since the last countdown tick.
	/// </summary>
	float deltaTime = 0;
	/// <summary>
	/// While true, MinusCountDown ignores ticks. It is set during the video and shop flows.
	/// </summary>
	bool bPause = false;
	/// <summary>
	/// Seconds shown at the start. It is public so it can be set from the inspector.
	/// </summary>
	public int countDown = 10;
	void Awake () {
		GetComponent<Canvas> ().worldCamera = GameObject.Find ("Main Camera").GetComponent<Camera> ();

        NativePlugins.Instance.ShowRectBannerAds();
	}
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && GameDirector.Instance.dialogs.IsTopDialog(this.gameObject.name))
		{
			OnClickClose ();
		}
		// A mouse or touch release counts as one tick at once and restarts the one-second timer.
		// Tapping therefore drains the countdown faster than waiting does.
		if (Input.GetMouseButtonUp (0)) {
			deltaTime = 0;
			MinusCountDown ();
		} else {
			// Without a release, a tick fires once a full second has built up. The remainder is
			// dropped, not carried over.
			deltaTime += Time.deltaTime;
			if (deltaTime >= 1.0f) {
				deltaTime = 0;
				MinusCountDown ();
			}
		}
	}
	/*
	 * UNity Life Cycle
	 */
	void Start () {
		GameDirector.UpdateUIText (this.transform.Find ("ButtonCoin").Find ("TextCoin"), GameDirector.Instance.asset.GetRelayCoin ().ToString ());
		GameDirector.UpdateUIText (this.transform.Find ("TextCountdown"), this.countDown.ToString());
		// The dialog-state subscription lets the countdown resume after a covering dialog closes.
		// OnDestroy removes it so the manager does not call into a destroyed popup.
		GameDirector.Instance.dialogs.DlgStateChanged += OnDlgStateChanged;
	}
	void OnDestroy () {
        GameDirector.Instance.dialogs.DlgStateChanged -= OnDlgStateChanged;

        NativePlugins.Instance.ShowBannerAds();
    }

	/// <summary>
	/// The args carried by Closed. isRelay is true when the run continues, and isAds is true when a
	/// video paid for it. Subscribers must cast the args to read them.
	/// </summary>
	public class EventArgAutoClosed : System.EventArgs
	{
		public bool isRelay;
		public bool isAds;
	}


	/*
	 * On Button Click
	 */
	// don't continue
	public void OnClickClose()
	{
        GameDirector.Instance.PlaySoundButtonClick ();
		Close (false);
	}

	public void OnClickButtonAds()
	{
        PauseCountDown ();
		GameDirector.Instance.PlaySoundButtonClick ();
		// The countdown is paused before the video so time spent watching does not count.
		NativePlugins.Instance.ShowRewardBasedVideoAds(delegate (double amount, string type) {
            // The callback first hides a pause dialog still on top and unpauses, so play does not
            // come back frozen.
            if (GameDirector.Instance.dialogs.IsTopDialog("CanvasPauseDialog"))
            {
                GameDirector.Instance.dialogs.ShowGameDialog("CanvasPauseDialog", false);
                GameDirector.Instance.stage.SetPause(false);
            }
            // The continue is granted only for the expected reward type with a positive amount.
            // Anything else resumes the countdown and leaves the popup open.
            if (type == NativePlugins.Instance.ADMOB_REWARD && amount > 0)
                Close(true, true);
            else
                ResumeCountDown();
        });
    }

	public void OnClickButtonCoin()
	{
        PauseCountDown ();
        GameDirector.Instance.PlaySoundButtonClick ();
		// On success this takes the coins and sets the start stage to the current stage with the
		// current ball count.
		if (!GameDirector.Instance.asset.ConsumeCoinForRelay(GameDirector.Instance.stage.countOfBalls)) {
            NativePlugins.Instance.LoadRectBannerAds(false);
            // Not enough coins: the shop opens with the continue cost as its auto-close threshold,
            // and the countdown stays paused. It resumes through OnDlgStateChanged when this popup
            // is on top again.
            this.GoToShop(GameDirector.Instance.asset.GetRelayCoin());
			return;
		}
		Close (true);
	}

    private void GoToShop(int minimumCoinToAutoClose)
    {
        GameObject _dlg = GameDirector.Instance.dialogs.ShowGameDialog("CanvasShopDialog", true);
        UIGameShopDialog _dlgShop = _dlg.GetComponent<UIGameShopDialog>();
        _dlgShop.SetAutoClose(minimumCoinToAutoClose);
        _dlgShop.AutoClosed += OnShopAutoClosed;
	}

    /// <summary>
    /// The shop closes itself once the balance covers the continue; the coins are taken here as
    /// OnClickButtonCoin does.
    /// </summary>
    private void OnShopAutoClosed(object sender, System.EventArgs e)
    {
        if (GameDirector.Instance.asset.ConsumeCoinForRelay(GameDirector.Instance.stage.countOfBalls))
            this.Close(true);
	}

	private bool TryVideoAds()
	{
		Debug.Log ("needs to implement ads");
		return true;
	}

	void  OnDlgStateChanged (object sender, System.EventArgs e)  
	{
		// Any dialog change that leaves this popup on top resumes the countdown. This covers a
		// shop closed without buying.
		if (GameDirector.Instance.dialogs.IsTopDialog (this.gameObject.name))
			ResumeCountDown ();
	}


	private void Close(bool bRelay, bool bAds = false)
    {
        NativePlugins.Instance.LoadRectBannerAds(false);
        // The popup is hidden before logging and raising Closed, so it is already gone from the
        // dialog stack when subscribers run.
        GameDirector.Instance.dialogs.ShowGameDialog (this.gameObject.name, false);

        if (bRelay) {
            var data = EventLog.GetDefaultParam();
            data.Add("continue_type", bAds ? "ad" : "coin");
            if (!bAds)
            {
                // GetRelayCoin depends only on the current stage, which the charge does not
                // change, so this equals the amount just taken.
                int cost = GameDirector.Instance.asset.GetRelayCoin();
                data.Add("ch_cash1", (-1 * cost).ToString());
                data.Add("ch_rs1", cost.ToString());
            }
            data.Add("id", GameDirector.Instance.stage._stage.ToString());
            Sway.trackTimedEventEnd("stage_continue", data);
        }

        var extra_data = new System.Collections.Generic.Dictionary<string, string> ();
        extra_data.Add("is_continued", bRelay ? "1" : "0");
        // is_continued is added to the still-open stage_end event for every exit, including
        // timeouts.
        Sway.trackTimedEventAppend("stage_end", extra_data);

        EventArgAutoClosed e = new EventArgAutoClosed();
        e.isRelay = bRelay;
        e.isAds = bAds;
        OnClosed(e);
    }

	public event System.EventHandler Closed;
	public virtual void OnClosed(System.EventArgs e) {
		var handler = this.Closed;
		if (handler != null) {
			handler(this, e);            
		}
	}

	private bool CountDownRemained ()
	{
		return this.countDown > 0;
	}

	void PauseCountDown()
	{
		this.bPause = true;
	}

	void ResumeCountDown()
	{
		this.bPause = false;
	}

	void MinusCountDown()
	{
		// Ticks that come while paused are lost, not queued.
		if (bPause) return;
		// From 10, ten ticks bring the display to 0, and the eleventh closes with no continue. A
		// full timeout therefore takes about eleven seconds.
		if (this.countDown > 0) {
			--this.countDown;
			GameDirector.UpdateUIText (this.transform.Find ("TextCountdown"), this.countDown.ToString());
		} else {
			Close (false);
		}
	}
}
