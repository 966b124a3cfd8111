/*
 * A shop dialog that gives coins from three purchase buttons, or from a rewarded video that opens
 * a roulette, and can close itself once the coin balance reaches a minimum set through
 * SetAutoClose, then raise AutoClosed. Every close goes through the dialog manager, which hides
 * the dialog by its object name. Escape closes it only while it is the top dialog. The ad button
 * is enabled or disabled to follow network reachability. When the dialog is destroyed, the rect
 * banner comes back if the relay or end popup is on top.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIGameShopDialog: MonoBehaviour {
	public event EventHandler AutoClosed;

    private Transform _ButtonAds;
    int minimumCoinToAutoClose;
    bool isAutoClose = false;

    float accumulativeTime = 1.0F;

	public UIGameShopDialog() {

	}

    void Start() {

	}

    void Update() {
        // The top-dialog test stops Escape from closing this shop while another dialog is stacked
        // above it.
        if(Input.GetKeyDown(KeyCode.Escape) && GameDirector.Instance.dialogs.IsTopDialog(this.gameObject.name)) {
            OnClickButtonClose();
        }

        accumulativeTime += Time.deltaTime;

        // accumulativeTime starts at 1.0 and is never reset here, so from the first frame on this
        // reachability check runs on every frame.
        if(accumulativeTime > 1.0F && _ButtonAds != null) {
            if(Application.internetReachability == NetworkReachability.NotReachable) {
                _ButtonAds.GetComponent<Button>().interactable = false;
            }
            else {
                _ButtonAds.GetComponent<Button>().interactable = true;
            }
        }
    }

    void Awake() {
        this.GetComponent<Canvas>().worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
        _ButtonAds = transform.Find("ButtonAds");
    }

    void OnEnable() {

    }

    void OnDestroy() {
        // The rect banner is shown again only when the screen underneath is the relay or end
        // popup.
        if(GameDirector.Instance.dialogs.IsTopDialog("CanvasPopupGameRelay")) {
            NativePlugins.Instance.ShowRectBannerAds();
        }
        else if(GameDirector.Instance.dialogs.IsTopDialog("CanvasPopupGameEnd")) {
            NativePlugins.Instance.ShowRectBannerAds();
        }
	}

    public void OnClickButtonAds() {
		GameDirector.Instance.PlaySoundButtonClick();

        // The callback first reloads the rect banner. It then closes the pause dialog and unpauses
        // the stage if that dialog is on top. Only an ADMOB_REWARD with a positive amount opens
        // the roulette.
        NativePlugins.Instance.ShowRewardBasedVideoAds((amount, type) => {
            NativePlugins.Instance.LoadRectBannerAds(false);

            if(GameDirector.Instance.dialogs.IsTopDialog("CanvasPauseDialog")) {
                GameDirector.Instance.dialogs.ShowGameDialog("CanvasPauseDialog", false);
                GameDirector.Instance.stage.SetPause(false);
            }

            if(type == NativePlugins.Instance.ADMOB_REWARD) {
                if(amount > 0) {
                    TryRollette();
                }
            }
        });
    }

	public void OnClickButtonBuy100() {
		string productName = "iap_coin_100";

		// Coins are granted, and auto-close is checked, only when TryIAP reports success.
		if(TryIAP(productName) == true) {
			GameDirector.Instance.asset.BuyCoin( Shop.Instance.GetIAPShopReward(productName));
			CheckAutoClose();
		}
	}

	public void OnClickButtonBuy550() {
		string productName = "iap_coin_550";

		if(TryIAP(productName) == true) {
			GameDirector.Instance.asset.BuyCoin( Shop.Instance.GetIAPShopReward(productName));
			CheckAutoClose();
		}
	}

	public void OnClickButtonBuy1200() {
		string productName = "iap_coin_1200";

		if(TryIAP(productName) == true) {
			GameDirector.Instance.asset.BuyCoin( Shop.Instance.GetIAPShopReward(productName));
			CheckAutoClose();
		}
	}

	public void OnClickButtonClose() {
		GameDirector.Instance.PlaySoundButtonClick();

		Close();
	}

    /// <summary>
    /// Auto-close stays off until this is called. After that, every later coin gain is checked
    /// against minimumCoin.
    /// </summary>
    public void SetAutoClose(int minimumCoin) {
        minimumCoinToAutoClose = minimumCoin;
        isAutoClose = true;
    }

    void CheckAutoClose() {
        if(isAutoClose == true) {
            // With a minimum of 500, a balance of 600 closes the dialog and raises AutoClosed,
            // while 400 leaves it open.
            if(GameDirector.Instance.asset.CoinRemained >= minimumCoinToAutoClose) {
                Close();
                OnAutoClosed(EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Copying the delegate to a local before the null test means a handler removed between the
    /// test and the call cannot leave a null to invoke.
    /// </summary>
    virtual public void OnAutoClosed(EventArgs e) {
        var handler = AutoClosed;
        if(handler != null)
            handler(this, e);
    }

    bool TryIAP(string product_name) {
        Debug.Log("needs to implement iap");
        return true;
    }

    bool TryVideoAds() {
        Debug.Log("needs to implement ads");
        return true;
    }

    void TryRollette() {
        GameObject obj = GameDirector.Instance.dialogs.ShowGameDialog("CanvasRouletteDialog", true);
        UIGameRoulette script = obj.GetComponent<UIGameRoulette>();
        // A handler is added on each call, on the instance that ShowGameDialog returns.
        script.AutoClosed += OnRouletteAutoClosed;	
        script.SetRouletteStartAvailable(false);

        Debug.Log("TryRollette kind:shop");

        script.rouletteKind = "shop";
    }

    void OnRouletteAutoClosed(object sender, EventArgs e){
        // The cast throws InvalidCastException unless the roulette raises its event with
        // RouletteEventArgs.
        Roulette.RouletteEventArgs args = (Roulette.RouletteEventArgs) e;
        int coin = args.coins;
        GameDirector.Instance.asset.EarnVideoAdsCoin(coin);

        // Roulette coins are credited before the check, so the new balance counts toward
        // auto-close.
        CheckAutoClose();      
  	}

    void Close() {
		GameDirector.Instance.dialogs.ShowGameDialog(this.gameObject.name, false);
    }

}
