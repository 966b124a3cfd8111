/*
 * Drives the main menu screen. Awake sets up the native plugins once, loads banner ads and starts
 * user authentication. Start caches the child controls, shows the coin count and subscribes to
 * asset, dialog and authentication events, which OnDestroy removes again. It then sets which
 * buttons are usable and may open the rating popup. Button states are recomputed whenever a dialog
 * opens or closes, and Update refreshes the gift, rank and achievement buttons about once per
 * second. The buttons start a game, pay coins to skip stages, or open the shop, leaderboards,
 * achievements, a rewarded-video roulette gift, the rating popup or a Facebook page.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.SceneManagement;

public class UIMain : MonoBehaviour {
    private Scene scene;
 
    private GameObject exit_poup;
    private GameObject shop_poup;
    private GameObject gameover_popup;
    private GameObject gamerelay_popup;
    private GameObject menu_popup;
    private GameObject skill_popup;
    private GameObject rating_popup;

    private GameObject popup;
    private GameObject gameRelay;
    private GameObject skill;
    private GameObject rating;

    private GameObject current_score;
    private GameObject highest_score;

	private GameObject gameover_current_score;
	private GameObject gameover_highest_score;

    private GameObject coin;
    private GameObject log;

    string scene_main = "main";
    string scene_game = "play";

    Transform _TextCoin;
    Transform _TextCoinNeedSkip;
    Transform _TextStageToSkip;
    Transform _TextGiftTimeRemain;
    Transform _ImageLockSkip;

    Transform _ButtonGift;
    Transform _ButtonStart;
    Transform _ButtonSkipStart;
    Transform _ButtonRank;
    Transform _ButtonAchivement;
    Transform _ButtonShop;
    Transform _ButtonCredit;
    Transform _ButtonSnsStar;

    /// <summary>
    /// Starting at 1.0 makes the first Update pass the threshold, so the gift and Google buttons
    /// are refreshed at once rather than after a second.
    /// </summary>
    float accumulativeTime = 1.0F;

    public UIMain() {

    }

    public GameObject GetGameover() {
        return gameover_popup;
    }

    public GameObject GetCurrentScore() {
        return current_score;
    }

    public GameObject GetHighestScore() {
         return highest_score;
    }

  	public GameObject GetGameoverCurrentScore() {
        return gameover_current_score;
    }

    public GameObject GetGameoverHighestScore() {
         return gameover_highest_score;
    }

    public GameObject GetCoin() {
        return coin;
    }

    public GameObject GetLog() {
        return log;
    }

    /// <summary>
    /// The transforms must be cached before AssetUpdated and CheckButtonAvailable run, because both
    /// use them.
    /// </summary>
    void Start() {
        _TextCoin = transform.Find("TextCoin");
        _TextCoinNeedSkip = transform.Find("TextCoinNeedSkip");
        _TextStageToSkip = transform.Find("TextStageToSkip");
        _ImageLockSkip = transform.Find("ImageLockSkip");
        _TextGiftTimeRemain = transform.Find("TextGiftTimeRemain");

        _ButtonGift = transform.Find("ButtonGift");
        _ButtonStart = transform.Find("ButtonStart");
        _ButtonSkipStart = transform.Find("ButtonSkipStart");
        _ButtonRank = transform.Find("ButtonRank");
        _ButtonAchivement = transform.Find("ButtonAchievement");
        _ButtonShop = transform.Find("ButtonShop");
        _ButtonCredit = transform.Find("ButtonCredit");
        _ButtonSnsStar = transform.Find("ButtonSnsStar");

        AssetUpdated();

        // Each of these subscriptions is removed in OnDestroy, so the singletons do not keep
        // calling a destroyed menu.
        GameDirector.Instance.asset.AssetChanged += OnAssetChanged;
        GameDirector.Instance.dialogs.DlgStateChanged += OnDlgStateChanged;
		NativePlugins.Instance.AuthenticateSucceed += OnAuthenticateSucceed;

        CheckButtonAvailable();

        UpdateSkipUI();
        // The rating popup opens by itself only after stage 50 is reached, and only while
        // UIGameStarDialog has not yet set isShowStarPopup.
        if(!GameDirector.Instance.asset.isShowStarPopup && GameDirector.Instance.asset.MaxStage >= 50) {
            GameDirector.Instance.dialogs.ShowGameDialog("CanvasStarDialog", true);
        }
    }

    void Update() {
        accumulativeTime += Time.deltaTime;
        if(accumulativeTime > 1.0F) {
            accumulativeTime = 0.0F;
			CheckGiftAvailable();
			CheckGoogleAvailable();
        }
    }

    void Awake() {	
		this.GetComponent<Canvas>().worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();

        // The flag lives on the NativePlugins singleton, so loading this scene again does not
        // initialise the plugins a second time.
        if(NativePlugins.Instance.isInitilized == false) {
            NativePlugins.Instance.Initilize();
            NativePlugins.Instance.isInitilized = true;
        }

        NativePlugins.Instance.LoadBannerAds(false);
        NativePlugins.Instance.LoadRectBannerAds(false);

        NativePlugins.Instance.AuthenticateUser();

		if(Application.internetReachability == NetworkReachability.NotReachable) {
			Debug.Log("Error. Check internet connection!");
		}
    }

    void OnDestroy() {
        GameDirector.Instance.asset.AssetChanged -= OnAssetChanged;
        GameDirector.Instance.dialogs.DlgStateChanged -= OnDlgStateChanged;
		NativePlugins.Instance.AuthenticateSucceed -= OnAuthenticateSucceed;

        NativePlugins.Instance.ShowBannerAds();
	}

    /// <summary>
    /// Every button except gift depends on no dialog being open. Skip also needs
    /// IsSkipStageAvailable, and rank and achievements need authentication. The credit button ends
    /// up disabled because the last assignment overrides the one before it.
    /// </summary>
    void CheckButtonAvailable() {
        _ButtonGift.GetComponent<Button>().interactable = IsGiftAvailable();
        _ButtonStart.GetComponent<Button>().interactable = !GameDirector.Instance.dialogs.IsDlgShowing();
        _ButtonSkipStart.GetComponent<Button>().interactable = !GameDirector.Instance.dialogs.IsDlgShowing() && GameDirector.Instance.asset.IsSkipStageAvailable();
        _ButtonRank.GetComponent<Button>().interactable = !GameDirector.Instance.dialogs.IsDlgShowing() && NativePlugins.Instance.IsAuthenticated();
        _ButtonAchivement.GetComponent<Button>().interactable = !GameDirector.Instance.dialogs.IsDlgShowing() && NativePlugins.Instance.IsAuthenticated();
        _ButtonShop.GetComponent<Button>().interactable = !GameDirector.Instance.dialogs.IsDlgShowing();
        _ButtonCredit.GetComponent<Button>().interactable = !GameDirector.Instance.dialogs.IsDlgShowing();
        _ButtonSnsStar.GetComponent<Button>().interactable = !GameDirector.Instance.dialogs.IsDlgShowing();
        _ButtonCredit.GetComponent<Button>().interactable = false;
    }

    void OnAssetChanged(object sender, System.EventArgs e) {
        AssetUpdated();
    }

    void AssetUpdated() {
        // The "n0" format groups thousands and drops decimals, so 12345 coins show as 12,345 with
        // the current culture's separator.
        GameDirector.UpdateUIText(_TextCoin, GameDirector.Instance.asset.CoinRemained.ToString("n0"));
    }

	void OnDlgStateChanged(object sender, System.EventArgs e) {
        CheckButtonAvailable();
        // The SNS/star button works out its own look, so it is told to refresh whenever dialog
        // state changes.
        transform.Find("ButtonSnsStar").GetComponent<UIButtonSnsStar>().CheckButtonState();
	}

    void OnAuthenticateSucceed(object sender, System.EventArgs e) {
        CheckButtonAvailable();
    }

	//스테이지 스킵 UI Update
	void UpdateSkipUI() {
		//해제가 되어있으면 ,
		if(GameDirector.Instance.asset.IsSkipStageAvailable()) {
            // The null checks let this screen work without the lock image or skip button.
            if(_ImageLockSkip != null) {
                _ImageLockSkip.gameObject.SetActive(false);
            }

			// The cost is shown negated, so a skip cost of 300 shows as -300.
			GameDirector.UpdateUIText(_TextCoinNeedSkip, (-1*GameDirector.Instance.asset.GetSkipCoin()).ToString("n0"));
			GameDirector.UpdateUIText(_TextStageToSkip, GameDirector.Instance.asset.GetSkipStage().ToString("n0"));

			//버튼 활성화
            if(_ButtonSkipStart != null) {
                _ButtonSkipStart.GetComponent<Button>().interactable = true;
            }
		}
		//아니라면 ,
		else {
            if(_ImageLockSkip != null) {
			    _ImageLockSkip.gameObject.SetActive(true);
            }

			GameDirector.UpdateUIText(_TextCoinNeedSkip, string.Empty);
			GameDirector.UpdateUIText(_TextStageToSkip, string.Empty);

			//버튼 비활성화
            if(_ButtonSkipStart != null) {
                _ButtonSkipStart.GetComponent<Button>().interactable = false;
            }
		}
	}

    public void ClickGoogleGameService() {
        Debug.Log ("click google game service");
    }

    //스테이지 1번부터 게임을 시작한다.
    public void ClickGame() {
		// The start condition is reset before the scene load, so the game begins from stage 1.
		GameDirector.Instance.PlaySoundButtonClick();

        GameDirector.Instance.asset.InitStartCondition();
        GameDirector.Instance.LoadScene(scene_game, LoadSceneMode.Single);
    }

    //스킵버튼누를시 , 스테이지 스킵해서 시작.. 돈 자동 차감.
    public void ClickGameSkip() {
		GameDirector.Instance.PlaySoundButtonClick();

		//돈이 없으면 샵으로 이동
		//돈이 있으면 차감 후 시작
		if(GameDirector.Instance.asset.CoinRemained < GameDirector.Instance.asset.GetSkipCoin()) {
			GoToShop();
		}
		else {
			if(GameDirector.Instance.asset.ConsumeCoinForSkip()) {
		        GameDirector.Instance.LoadScene(scene_game, LoadSceneMode.Single);
			}
		}
    }

    //점수 순위
    public void ClickRank() {
		GameDirector.Instance.PlaySoundButtonClick();
		NativePlugins.Instance.ShowLeaderBoard();
    }

    //업적
    public void ClickAchievements() {
		GameDirector.Instance.PlaySoundButtonClick();
        NativePlugins.Instance.ShowAchievementsUI();
    }

    //선물하기
    public void ClickGift() {
        Debug.Log("click gift");

		GameDirector.Instance.PlaySoundButtonClick();

        // The roulette opens only for an ADMOB_REWARD with a positive amount.
        NativePlugins.Instance.ShowRewardBasedVideoAds( (reward_amount, reward_type) => {
            if(reward_type == NativePlugins.Instance.ADMOB_REWARD && reward_amount > 0) {
                TryRollette();
            }
        });
    }

    bool IsGiftAvailable() {
        return GameDirector.Instance.asset.IsReadyToGetGift() && !GameDirector.Instance.dialogs.IsDlgShowing();
    }

    void CheckGiftAvailable() {
        if(_ButtonGift != null) {
            _ButtonGift.GetComponent<Button>().interactable = IsGiftAvailable();
        }

        if(_ButtonGift != null) {
            _ButtonGift.GetComponent<Button>().interactable = IsGiftAvailable();
        }

        // Once the gift is ready the countdown text is cleared and the gift icon and count appear.
        // Until then they are hidden and a countdown is shown.
        if(GameDirector.Instance.asset.IsReadyToGetGift()) {
			GameDirector.UpdateUIText(_TextGiftTimeRemain, string.Empty);

            _ButtonGift.Find("ImageBtnGift").gameObject.SetActive(true);
            _ButtonGift.Find("TextNumBtnGift").gameObject.SetActive(true);
        }
        else {
            int time_remain = GameDirector.Instance.asset.GetGiftRemainTotalSeconds();
            // The remaining seconds are shown as minutes:seconds, so 125 seconds show as 02:05.
            System.TimeSpan tres = new System.TimeSpan(0, 0, time_remain);
			GameDirector.UpdateUIText(_TextGiftTimeRemain, string.Format ("{0:00}:{1:00}", tres.Minutes, tres.Seconds));

            _ButtonGift.Find("ImageBtnGift").gameObject.SetActive(false);
            _ButtonGift.Find("TextNumBtnGift").gameObject.SetActive(false);
        }

		// Going offline overrides everything above: the gift is hidden and disabled, and the early
		// return stops the lines below from enabling it again.
		if(CheckInternet() == false) {
            _ButtonGift.Find("ImageBtnGift").gameObject.SetActive(false);
            _ButtonGift.Find("TextNumBtnGift").gameObject.SetActive(false);

			_ButtonGift.GetComponent<Button>().interactable = false;
			_ButtonGift.GetComponent<Button>().transition = Selectable.Transition.ColorTint;
			return;
		}

        //보상의 시간이 되었다면 (기획적으로 선물가능 시간이 되었는지 안되었는지에 따라 표기 형식)
        _ButtonGift.GetComponent<Button>().interactable = IsGiftAvailable();

        // SpriteSwap is used only while a gift can be taken, and a plain ColorTint otherwise.
        if(IsGiftAvailable() == false) {
            _ButtonGift.GetComponent<Button>().transition = Selectable.Transition.ColorTint;
        }
        else {
			_ButtonGift.GetComponent<Button>().transition = Selectable.Transition.SpriteSwap;		
        }

     }

	/// <summary>
	/// Rank and achievements are handled the same way. Offline forces them off with ColorTint.
	/// Online they follow the dialog-and-authentication rule from CheckButtonAvailable and use
	/// SpriteSwap.
	/// </summary>
	void CheckGoogleAvailable() {
		if(_ButtonAchivement != null) {
			if(CheckInternet() == false) {
				_ButtonAchivement.GetComponent<Button>().interactable = false;
				_ButtonAchivement.GetComponent<Button>().transition = Selectable.Transition.ColorTint;
			}
			else {
				_ButtonAchivement.GetComponent<Button>().interactable = !GameDirector.Instance.dialogs.IsDlgShowing() && NativePlugins.Instance.IsAuthenticated();
				_ButtonAchivement.GetComponent<Button>().transition = Selectable.Transition.SpriteSwap;		
			}
		}

		if(_ButtonRank != null) {
			if(CheckInternet() == false) {
				_ButtonRank.GetComponent<Button>().interactable = false;
				_ButtonRank.GetComponent<Button>().transition = Selectable.Transition.ColorTint;
			}
			else {
				_ButtonRank.GetComponent<Button>().interactable = !GameDirector.Instance.dialogs.IsDlgShowing() && NativePlugins.Instance.IsAuthenticated();
				_ButtonRank.GetComponent<Button>().transition = Selectable.Transition.SpriteSwap;		
			}
		}
	}

	bool CheckInternet() {
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			return false;
		}
		return true;
	}

    void TryRollette() {
        GameObject obj = GameDirector.Instance.dialogs.ShowGameDialog("CanvasRouletteDialog", true);
        UIGameRoulette script = obj.GetComponent<UIGameRoulette>();
        // A handler is added on each call, on the instance that ShowGameDialog returns.
        script.AutoClosed += OnRouletteAutoClosed;	
        script.SetRouletteStartAvailable(false);
        script.rouletteKind = "main";
    }

    /// <summary>
    /// The cast needs RouletteEventArgs. These coins are credited through EarnGiftCoins, while the
    /// shop dialog uses EarnVideoAdsCoin for its roulette.
    /// </summary>
    void OnRouletteAutoClosed(object sender, System.EventArgs e){
        Roulette.RouletteEventArgs args = (Roulette.RouletteEventArgs) e;
        int coin = args.coins;
        GameDirector.Instance.asset.EarnGiftCoins(coin);
    }

    //광고제거
    public void ClickStopAds() {
        Debug.Log ("click stop ads");
		GameDirector.Instance.PlaySoundButtonClick();
    }

    //샵
    public void ClickShop() {
		GameDirector.Instance.PlaySoundButtonClick();

        GoToShop();
    }

    void GoToShop() {
		GameDirector.Instance.dialogs.ShowGameDialog("CanvasShopDialog", true);
    }

	public void ClickSnsStar() {
		GameDirector.Instance.PlaySoundButtonClick();

		// The button component's ButtonType decides whether this opens the rating popup or the
		// Facebook page.
		if(_ButtonSnsStar.GetComponent<UIButtonSnsStar>().ButtonType == _ButtonSnsStar.GetComponent<UIButtonSnsStar>().STAR) {
			GameDirector.Instance.dialogs.ShowGameDialog("CanvasStarDialog", true);
		}
		else {
            // The Facebook app link is used when that service is available, and the web page
            // otherwise.
            if(NativePlugins.Instance.IsFBShareServiceAvailable()) {
				Application.OpenURL ("fb://page/100000000000000");
            }
            else {
            Application.OpenURL ("https://www.facebook.com/LorriBex-100000000000000/?fref=ts");
        }

            // The first Facebook visit sets isGetRewardFacebook and refreshes the button so it can
            // change its state. Later visits change nothing.
            if(GameDirector.Instance.asset.isGetRewardFacebook == false) {
                GameDirector.Instance.asset.isGetRewardFacebook = true;
                transform.Find("ButtonSnsStar").GetComponent<UIButtonSnsStar>().CheckButtonState();
            }
        }
	}

	public void ClickSharing() {
		NativePlugins.Instance.SharingTextToSocialNetwork();
	}

    //크레딧
    public void ClickCredit() {
        Debug.Log("click credit");
    }
}
