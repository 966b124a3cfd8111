/*
 * A pause popup with resume, sound toggles and a return-to-main button. Both resuming and leaving
 * may show an interstitial ad first. In the ad case, the pause dialog is hidden and the stage
 * unpaused inside the ad callback, and only if this dialog is still on top.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UIPopupPause : MonoBehaviour {
	public Sprite btn_bgm_on;
	public Sprite btn_bgm_off;
	public Sprite btn_effect_on;
	public Sprite btn_effect_off;
	/*
	 * UNity Life Cycle
	 */
	void Start () {
		// The effect button's sprite is matched to the saved sound setting when the popup opens.
		if (GameDirector.Instance.isSoundON)			
			this.transform.Find ("ButtonSound").GetComponent<Image> ().sprite = btn_effect_on;
		else
			this.transform.Find ("ButtonSound").GetComponent<Image> ().sprite = btn_effect_off;
	}
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && GameDirector.Instance.dialogs.IsTopDialog(this.gameObject.name))
		{
			OnClickResume ();
		}
	}

	void Awake () {
        GetComponent<Canvas>().worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
        // The rectangular banner is shown while paused. OnDestroy switches back to the ordinary
        // banner.
        NativePlugins.Instance.ShowRectBannerAds();
    }
    void OnDestroy () {
        NativePlugins.Instance.ShowBannerAds();
    }
	/*
	 * On Button Click
	 */
	// continue the game
	public void OnClickResume()
	{
		// When an ad is due, the dialog stays up until the ad callback. The callback records the
		// ad time and then hides the dialog, if it is still on top, before unpausing.
		if (GameDirector.Instance.asset.IsReadyToInterstitialAds())
            NativePlugins.Instance.ShowInterstitialAds(delegate {
                GameDirector.Instance.asset.RecordInterstitialAds();
                NativePlugins.Instance.LoadRectBannerAds(false);
                if (GameDirector.Instance.dialogs.IsTopDialog("CanvasPauseDialog"))
                {
                    GameDirector.Instance.dialogs.ShowGameDialog("CanvasPauseDialog", false);
                    GameDirector.Instance.stage.SetPause(false);
                }
            });
        else
        {
            // No ad is due, so the banner reloads and the dialog hides and unpauses at once.
            NativePlugins.Instance.LoadRectBannerAds(false);
            GameDirector.Instance.dialogs.ShowGameDialog("CanvasPauseDialog", false);
            GameDirector.Instance.stage.SetPause(false);
        }
	}

	public void OnClickSound()
	{
		// Toggles the setting first, then reads the new value back to pick the sprite, so the icon
		// shows the state after the click.
		GameDirector.Instance.gameSoundONOFF ();
		if (GameDirector.Instance.isSoundON)			
			this.transform.Find ("ButtonSound").GetComponent<Image> ().sprite = btn_effect_on;
		else
			this.transform.Find ("ButtonSound").GetComponent<Image> ().sprite = btn_effect_off;
	}

	public void OnClickSoundBgm()
	{
		GameDirector.Instance.gameMusicONOFF ();
		if (GameDirector.Instance.isMusicON)			
			this.transform.Find ("ButtonSoundBgm").GetComponent<Image> ().sprite = btn_bgm_on;
		else
			this.transform.Find ("ButtonSoundBgm").GetComponent<Image> ().sprite = btn_bgm_off;
	}

	// go to main
	public void OnClickMain()
	{
        // Logs the stage as abandoned before leaving.
        var data = EventLog.GetDefaultParam();
        data.Add("id", GameDirector.Instance.stage._stage.ToString());
        data.Add("result", "abandon");
        data.Add("category", "normal");
        Sway.trackTimedEventEnd("stage_end", data);

        // The stage is unpaused before the ad or the scene change.
        GameDirector.Instance.stage.SetPause (false);
		GameDirector.Instance.stage.SetPause (false);
        // The main scene loads inside the ad callback when an ad is due, otherwise right away.
        if (GameDirector.Instance.asset.IsReadyToInterstitialAds())
            NativePlugins.Instance.ShowInterstitialAds(delegate {
                GameDirector.Instance.asset.RecordInterstitialAds();
                NativePlugins.Instance.LoadRectBannerAds(false);
                if (GameDirector.Instance.dialogs.IsTopDialog("CanvasPauseDialog"))
                {
                    GameDirector.Instance.dialogs.ShowGameDialog("CanvasPauseDialog", false);
                    GameDirector.Instance.stage.SetPause(false);
                }
                GameDirector.Instance.LoadScene("main", LoadSceneMode.Single);
            });
        else
            GameDirector.Instance.LoadScene("main", LoadSceneMode.Single);
    }
}
