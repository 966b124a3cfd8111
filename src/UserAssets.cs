/*
 * Holds the player's saved progress and coin ledger and computes the prices and timers that the
 * popups use. Coins are stored as running totals per source plus one total spent, and the balance
 * is derived from them. Most property setters go through OnAssetChanged, which starts a background
 * save and raises AssetChanged. StartStage and StartBalls pass the next run's starting point from
 * skip or continue purchases to later code, and they are not part of the saved data. The
 * interstitial timer lives only in memory, while the gift timer is saved.
 */
using UnityEngine;
using System;
using System.Threading;

public class UserAssets : MonoBehaviour {

	/// <summary>
	/// The serialized save record. Every coin field only accumulates, and none is reduced by
	/// spending, so the balance has to be computed rather than stored.
	/// </summary>
	[Serializable]
	public class UserData
	{
		// 스테이지 정보
		public int _MaxStage = 0; // 최대 도달 스테이지
		public int _currentStage = 0; // 현재 진행 중인 스테이지
		// 돈 정보
		public long _CoinFromGame = 0; // 게임에서 획득한 금액
		public long _CoinFromStore = 0; // 현금으로 구입한 금액
		public long _CoinConsumed = 0; // 사용한 코인
		public long _CoinFromAdmin = 0; // 관리자 기능으로 획득, true가 아니면 0
		public long _CoinFromAds = 0; // 광고으로 획득
        public long _CoinFromGift = 0; // 선물 상자로 획득
		public long _CoinFromD7 = 0; // 소셜 보상으로 획득
        public long _CoinFromBrickAds = 0; // 회색 블록으로 획득
		// 체크상태
		public int _lastGiftRecords;
		public bool _isGetRewardFacebook = false;
		public bool _isShowStarPopup = false;
		public bool _isFirstVideoAds = true;
		public bool _isTutorial = true;
		// fist run
		public bool _isFirstRun = true;
		// life cycle
		public long _lastSavedEpoch = 0;
		// User ID
		public string _user_id = string.Empty;

		protected Version ver = new Version ("1.0");
		public UserData()
		{
		}
	}

	/// <summary>
	/// The current save record. The constructor gives it a default value, and Awake replaces it
	/// with the loaded one.
	/// </summary>
	protected UserData data;
	public static int COIN_EARN_ALLCLEAR = 5;
	/// <summary>
	/// The best stage needed before skipping unlocks.
	/// </summary>
	public const int BOUND_FOR_SKIP = 20;

	/// <summary>
	/// The starting stage and ball count for the next run. They are set by InitStartCondition,
	/// ConsumeCoinForSkip and ConsumeCoinForRelay.
	/// </summary>
	public int StartStage = 1;
	public int StartBalls = 1;
	private const int REWARD_FACEBOOK = 50;
	private const int REWARD_STAR = 50;

	/// <summary>
	/// Epoch seconds of the last interstitial ad. It starts at 0, so the first check after launch
	/// always reports an ad as due.
	/// </summary>
	private int _lastInterstitialAdsRecord = 0;
    private const int INTERSTITIAL_ADS_MIN_SECONDS = 5 * 60;
    private const int GIFT_MIN_SECONDS = 30 * 60;

    public UserAssets()
	{
		// Gives the object a record before Awake runs, so properties never see a null record.
		if (this.data == null)
			this.data = new UserData ();
	}
	void Awake () {
		// Only the first instance loads saved data and registers itself with GameDirector. Any
		// later instance keeps the empty default record.
		if (GameDirector.Instance.asset == null) {
			this.data = UserAssets.Load ();
			GameDirector.Instance.asset = this;
		}
	}

    public bool Login()
    {
        string deviceUniqueIdentifier = SystemInfo.deviceUniqueIdentifier;

        var logData = EventLog.GetDefaultParam();
        logData.Add("kind", "client_auto");
        // Compares the saved ID with this device's ID. In both branches, the analytics user ID is
        // set to the saved value, and then the saved ID is overwritten with the device ID, which
        // triggers a save.
        if (UserId.Equals(deviceUniqueIdentifier))
        {
            Sway.trackEvent("login", logData);
            Sway.setUserID(UserId);
            UserId = deviceUniqueIdentifier;
            return true;
        }
        else
        {
            logData["kind"] = "client_auto";
            logData.Add("reason", "userid_mismatch");
            Sway.trackEvent("login_fail", logData);
            Sway.setUserID(UserId);
            UserId = deviceUniqueIdentifier;
            return false;
        }
    }

	public bool IsSkipStageAvailable()
	{
		return this.MaxStage >= BOUND_FOR_SKIP;
	}

	public bool IsNewRecord(int stage)
	{
		// Uses less-or-equal, so reaching the same stage as the best also counts as a new record.
		return this.MaxStage <= stage;
	}

	public bool IsNewRecord()
	{
		return this.MaxStage <= this.CurrentStage;
	}

	public int MaxStage
	{
		get
		{
			return this.data._MaxStage;
		}

		private set
		{
			this.data._MaxStage = value;
			this.OnAssetChanged (System.EventArgs.Empty);
		}
	}

	public int CurrentStage
	{
		get
		{
			return this.data._currentStage;
		}

		set
		{
			this.data._currentStage = value;
			// Raises the best stage when the new value reaches it. The current-stage write saves
			// only through that path, so moving to a lower stage does not trigger a save by
			// itself.
			if (value >= this.MaxStage) {
				this.MaxStage = value;
			}
		}
	}
	public long CoinRemained
	{
		get
		{
			// The balance is every earned total minus the total spent. For example, 40 from play
			// plus 10 from ads minus 15 spent gives 35.
			return this.CoinFromGame + this.CoinFromStore + this.CoinFromAds + this.CoinFromAdmin + this.CoinFromGift + this.CoinFromD7 + this.CoinFromBrickAds - this.CoinConsumed;
		}
		private set{}
	}

	public long CoinFromGame
	{
		get
		{
			return this.data._CoinFromGame;
		}
		protected set
		{
			this.data._CoinFromGame = value;
			this.OnAssetChanged (System.EventArgs.Empty);
		}
	}

	public long CoinFromStore
	{
		get
		{
			return this.data._CoinFromStore;
		}
		protected set
		{
			this.data._CoinFromStore = value;
			this.OnAssetChanged (System.EventArgs.Empty);
		}
	}

	public long CoinConsumed
	{
		get
		{
			return this.data._CoinConsumed;
		}
		protected set
		{
			this.data._CoinConsumed = value;
			this.OnAssetChanged (System.EventArgs.Empty);
		}
	}

	public long CoinFromAdmin
	{
		get
		{
			return this.data._CoinFromAdmin;
		}
		protected set
		{
			this.data._CoinFromAdmin = value;
			this.OnAssetChanged (System.EventArgs.Empty);
		}
	}

	public long CoinFromAds
	{
		get
		{
			return this.data._CoinFromAds;
		}
		protected set
		{
			this.data._CoinFromAds = value;
			this.OnAssetChanged (System.EventArgs.Empty);
		}
	}

    public long CoinFromGift
    {
        get
        {
            return this.data._CoinFromGift;
        }
        protected set
        {
            this.data._CoinFromGift = value;
            this.OnAssetChanged(System.EventArgs.Empty);
        }
    }

    public long CoinFromD7
	{
		get
		{
			return this.data._CoinFromD7;
		}
		protected set
		{
			this.data._CoinFromD7 = value;
			this.OnAssetChanged (System.EventArgs.Empty);
		}
	}

    public long CoinFromBrickAds
    {
        get
        {
            return this.data._CoinFromBrickAds;
        }
        protected set
        {
            this.data._CoinFromBrickAds = value;
            this.OnAssetChanged(System.EventArgs.Empty);
        }
    }

    public bool isTutorial
	{
		get
		{
			return this.data._isTutorial;
		}
		set
		{
			this.data._isTutorial = value;
			this.OnAssetChanged (System.EventArgs.Empty);
		}
	}

	public bool isFirstVideoAds
	{
		get
		{
			return this.data._isFirstVideoAds;
		}
		set
		{
			this.data._isFirstVideoAds = value;
			this.OnAssetChanged (System.EventArgs.Empty);
		}
	}

	public bool isFirstRun
	{
		get
		{
			return this.data._isFirstRun;
		}
		set
		{
			this.data._isFirstRun = value;
			this.OnAssetChanged (System.EventArgs.Empty);
		}
	}

	public bool isGetRewardFacebook
	{
		get
		{
			return this.data._isGetRewardFacebook;
		}
		set
		{
			this.data._isGetRewardFacebook = value;
			if (this.data._isGetRewardFacebook) {
				// Each assignment of true adds the reward again, and that write is what saves the
				// flag. Assigning false changes the flag without triggering a save.
				this.CoinFromD7 += REWARD_FACEBOOK;
				var logData = EventLog.GetDefaultParam();
				logData.Add("type", "facebook");
				logData.Add("ch_cash1", REWARD_FACEBOOK.ToString());
				logData.Add("ch_rs6", REWARD_FACEBOOK.ToString());
				Sway.trackEvent("reward_coin", logData);
			}
		}
	}

	public bool isShowStarPopup
	{
		get
		{
			return this.data._isShowStarPopup;
		}
		set
		{
			this.data._isShowStarPopup = value;
			this.OnAssetChanged (System.EventArgs.Empty);
		}
	}

    public string UserId
	{
		get
		{
			return this.data._user_id;
		}
		set
		{
			this.data._user_id = value;
			this.OnAssetChanged (System.EventArgs.Empty);
		}
	}

	public void EarnRewardStar()
	{
		// Gives nothing once the star popup flag is set. The method does not set that flag itself.
		if (this.isShowStarPopup)
			return;

		this.CoinFromD7 += REWARD_STAR;
		var logData = EventLog.GetDefaultParam();
		logData.Add("type", "star");
		logData.Add("ch_cash1", REWARD_STAR.ToString());
		logData.Add("ch_rs6", REWARD_STAR.ToString());
		Sway.trackEvent("reward_coin", logData);
	}



	public void EarnVideoAdsCoin(int amount)
	{
		this.CoinFromAds += amount;
        var logData = EventLog.GetDefaultParam();
		logData.Add("ch_rs4", amount.ToString());
		logData.Add("ch_cash1", amount.ToString());
		logData.Add("ad_info", "shop");
		Sway.trackEvent("reward_ad", logData);
	}
	public void EarnClearAllCoin()
	{
		this.CoinFromGame += COIN_EARN_ALLCLEAR;
	}
	public void EarnCoinItem(int amount)
	{
		this.CoinFromGame += amount;
	}
	public void BuyCoin(int amount)
    {
        this.CoinFromStore += amount;
    }

	public void AdminCoin(int amount)
	{
		this.CoinFromAdmin += amount;
	}
	public void AdminCoinSet0()
	{
		// Subtracts the whole current balance from the admin total, bringing the balance to
		// exactly zero. For example, a balance of 40 becomes 0 with the admin total reduced by 40.
		this.CoinFromAdmin -= this.CoinRemained;
	}

	public bool ConsumeCoin(string product)
	{
		try
		{
			// The price lookup throws for an unknown product, and the catch below turns that into
			// false with nothing charged.
			int coin = Shop.Instance.GetCoinShopPrice(product);
			if(this.CoinRemained >= coin)
			{
				this.CoinConsumed += coin;
                var logData = EventLog.GetDefaultParam();
				logData.Add("ch_rs1", coin.ToString());
				logData.Add("ch_cash1", (-1 * coin).ToString());
				logData.Add("skill_type", product);
				logData.Add("id", GameDirector.Instance.stage._stage.ToString());
				logData.Add("ball_cnt", GameDirector.Instance.stage.countOfBalls.ToString());
				// Adds each brick-state entry to the skill-use log. A key that is already in the
				// log throws from Add.
				var logBrickState = EventLog.GetBrickState();
				foreach(var kvp in logBrickState)
				{
					logData.Add(kvp.Key, kvp.Value);
				}
				Sway.trackEvent("use_skill", logData);
				return true;
			}
		}catch(Shop.NotExistProductException ex){
			Debug.Log (ex.Message);
			return false;
		}
		return false;
	}

	public int GetSkipCoin()
	{
		// Ten percent of the best stage, truncated. Best 25 costs 2, and best 9 costs 0.
		return (int)(this.MaxStage * 0.1f);
	}
	public int GetSkipStage()
	{
		// Rounds up to half the best stage. Best 25 gives 13, and best 20 gives 10.
		return (this.MaxStage + 1) / 2;
	}
	public bool ConsumeCoinForSkip()
	{
		try
		{
			int coin = GetSkipCoin();
			if(this.CoinRemained >= coin)
			{
				this.CoinConsumed += coin;
				// The skip stage is used as both the starting stage and the ball count.
				StartStage = this.GetSkipStage ();
				StartBalls = this.GetSkipStage ();
				return true;
			}
		}catch(Shop.NotExistProductException ex){
			Debug.Log (ex.Message);
			return false;
		}
		return false;
	}

	public int GetRelayCoin()
	{
		// Math.Round on a midpoint goes to the even number. Stage 5 costs 2 (2.5 rounds to 2), and
		// stage 7 costs 4 (3.5 rounds to 4).
		return (int) Math.Round(this.CurrentStage / 2f);
	}

	public bool ConsumeCoinForRelay(int balls)
	{
		try
		{
			int coin = GetRelayCoin();
			if(this.CoinRemained >= coin)
			{
				this.CoinConsumed += coin;
				StartStage = this.CurrentStage;
				StartBalls = balls;
				return true;
			}
		}catch(Shop.NotExistProductException ex){
			Debug.Log (ex.Message);
			return false;
		}
		return false;
	}
	/*
	 * Epilogue of asset operation
	 */

	public event System.EventHandler AssetChanged;
	public virtual void OnAssetChanged(System.EventArgs e) {
		// Saves before notifying listeners. Because every setter comes through here, a single
		// purchase can start more than one save thread.
		this.Save ();
		var handler = this.AssetChanged;
		if (handler != null) {
			handler(this, e);            
		}
	}

	public bool CheckAdsShopEnable ()
	{
		return true;
	}

	/*
	 * 사용자 데이타 로드/저장 및 세션 관리 부분
	 */
	public void InitStartCondition ()
	{
		this.StartStage = 1;
		this.StartBalls = 1;
	}

	public bool IsReadyToInterstitialAds ()
	{
		int now = GetNowEpochSeconds ();
		// Needs strictly more than 300 seconds. An ad recorded at time t becomes due again at t +
		// 301.
		return (now - this._lastInterstitialAdsRecord) > INTERSTITIAL_ADS_MIN_SECONDS;
	}

	public void RecordInterstitialAds ()
	{
		this._lastInterstitialAdsRecord = GetNowEpochSeconds ();
	}

	private int GetNowEpochSeconds ()
	{
        return (int)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalSeconds;
	}

	public bool IsReadyToGetGift ()
	{
		int now = GetNowEpochSeconds ();
		return (now - this.data._lastGiftRecords) > GIFT_MIN_SECONDS;
	}

	public int GetGiftRemainMin ()
	{
		// Integer division truncates. With 1000 seconds gone, 800 remain, giving 13 minutes. Once
		// the wait is over, the result turns negative.
		return ((GIFT_MIN_SECONDS - (GetNowEpochSeconds () - this.data._lastGiftRecords)) / 60);
	}

	public int GetGiftRemainSec ()
	{
		int remainder = GIFT_MIN_SECONDS - (GetNowEpochSeconds () - this.data._lastGiftRecords);
		// This is the seconds part of the remaining time. For 800 seconds left, it is 800 - 780 =
		// 20.
		return remainder - ((remainder / 60) * 60);
	}

	public int GetGiftRemainTotalSeconds ()
	{
		int remainder = GIFT_MIN_SECONDS - (GetNowEpochSeconds () - this.data._lastGiftRecords);
		return remainder;
	}

	public void EarnGiftCoins (int coins)
	{
		// The gift time is stamped before the coins are added, so the coin setter's save includes
		// the new timestamp.
		this.data._lastGiftRecords = GetNowEpochSeconds ();
		CoinFromGift += coins;
		var logData = EventLog.GetDefaultParam();
		logData.Add("ch_rs3", coins.ToString());
		logData.Add("ch_cash1", coins.ToString());
		logData.Add("ad_info", "main");
		Sway.trackEvent("reward_ad", logData);
		return;
	}

	public bool Save()
	{
		// True only means a save thread was started. It does not mean the write finished or
		// succeeded.
		if (this.data != null) {
			this.SaveAsync ();
			return true;
		}
		return false;
	}

	public void SaveAsync()
	{
		Thread thread = new Thread (SaveThread);
		thread.Start ();
	}

	void SaveThread()
	{
		// The save time is stamped on the background thread just before the record is written.
		this.data._lastSavedEpoch = this.GetNowEpochSeconds ();
		ClientCrypto.Save<UserData> (this.data);
	}

	public static UserAssets.UserData Load()
	{
		UserData userdata = ClientCrypto.Load<UserData> ();
		// When there is no saved record, a new default one is created with this device's ID. Login
		// then sees a matching ID.
		if (userdata == null) {
			userdata = new UserData ();
            userdata._user_id = SystemInfo.deviceUniqueIdentifier;
        }
		return userdata;
	}
}
