using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using VoxelBusters.NativePlugins;
using UnityEngine.Advertisements;

/// <summary>
/// Ad, game services and sharing helper kept as one instance for the whole run. Ad SDK callbacks
/// are moved onto Unity's main thread through Enqueue before game callbacks run.
/// </summary>
public class NativePlugins : MonoBehaviour
{

	#region User Configurations

	public string admobBannerUnitId = "YOUR_ADMOB_BANNER_UNIT_ID";
	public string admobRectBannerUnitId = "YOUR_ADMOB_RECT_BANNER_UNIT_ID";
	public string admobInterstitialUnitId = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
	public string admobRewardBasedVideoUnitId = "YOUR_ADMOB_REWARD_BASED_VIDEO_UNIT_ID";

	public string vungleRewardVideoUnitId = "YOUR_VUNGLE_APP_ID";
	/// <summary>
	/// Keys are the Vungle placement ids passed to the SDK; index 0 of their list is the one used.
	/// </summary>
	Dictionary<string, bool> placements = new Dictionary<string, bool> () {
		{ "DEFAULT97241", false }
		};
	List<string> placementIdList;

	#endregion



	// Singleton
	public static NativePlugins Instance { get; private set; }

	/// <summary>
	/// Runs before the first scene loads, so Instance is set before any scene script can ask for
	/// it. An instance already placed in the scene is reused; otherwise one is created.
	/// </summary>
	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
	static void OnRuntimeMethodLoad()
	{
		var instance = FindObjectOfType<NativePlugins> ();
		if (instance == null) {
			instance = new GameObject ("NativePlugins").AddComponent<NativePlugins> ();
		}
		// Keeps the helper, its ad views and its event subscriptions alive across scene changes.
		DontDestroyOnLoad (instance);
		NativePlugins.Instance = instance;
	}
	// !Singleton

	public readonly string ADMOB_REWARD = "reward";

	// Admob Variables
	private BannerView bannerView;
	private BannerView rectBannerView;
	private InterstitialAd interstitial;
	private RewardBasedVideoAd rewardBasedVideo;

	public Callback callback;
	public Callback_reward callback_reward;
	public delegate void Callback(); 
	public delegate void Callback_reward(double amount, string type);

	public bool isInitilized;


	// Vungle Variables
	bool vungle_adInited;
	bool isShowVungRewardVideoAvailable;
	bool isAutoShow_vungleRewardVideo = false;

	// Common Variables
	bool isAutoShow_interstitial = false;
	bool isAutoShow_rewardbasedvideo = false;
	bool isBannerLoaded = false;
	bool isRectBannerLoaded = false;
	double reward_amount = 0;
	string reward_type = string.Empty;

	string _leaderboardGID;
	List<string> _achivements = new List<string> ();



	VoxelBusters.NativePlugins.eShareOptions[] m_excludedOptions  = new VoxelBusters.NativePlugins.eShareOptions[0];


	/// <summary>
	/// Sets up every ad network. The first configured leaderboard becomes the one used for scores.
	/// If none is configured, _leaderboardGID stays null and ShowLeaderBoard does nothing.
	/// </summary>
	public void Initilize() {
		LoadVungleRewardVideoAds();
		LoadBannerAds();
		LoadRectBannerAds();
		LoadInterstitialAds();
		LoadRewardBasedVideoAds();

		LeaderboardMetadata[] leaderboardMetadataCollection = NPSettings.GameServicesSettings.LeaderboardMetadataCollection;
		if (leaderboardMetadataCollection.Length > 0) {
			_leaderboardGID = leaderboardMetadataCollection[0].GlobalID;
		}
	}

	/// <summary>
	/// Releases the native ad views and handlers when this object goes away.
	/// </summary>
	private void OnDestroy(){
		destroyBanner ();
		destroyRectBanner ();
		destroyInterstitial ();
		destroyRewardBasedVideo ();
	}

	// Admob
	public void LoadBannerAds(bool autoShow = false)
	{
		// Each load replaces the old view and its handlers, then requests a new ad. Any exception
		// is only logged, so a failing SDK does not stop the caller.
		try
		{
			destroyBanner ();
			requestBanner();
			bannerEvents();

			// By default the banner stays hidden after loading until ShowBannerAds is called.
			if (!autoShow) {
				HideBannerAds();
			}

		}catch (Exception e){
			Debug.Log ("LoadBannerAds Exception : " + e.Message);
		};
	}

	public void LoadRectBannerAds(bool autoShow = false)
	{
		try
		{
			destroyRectBanner ();
			requestRectBanner();
			rectBannerEvents();

			if (!autoShow) {
				HideRectBannerAds();
			}

		}catch (Exception e){
			Debug.Log ("LoadRectBannerAds Exception : " + e.Message);
		};
	}

	public void LoadInterstitialAds()
	{
		try
		{
			destroyInterstitial ();
			requestInterstitial ();
			interstitialEvents ();

		}catch (Exception e){
			Debug.Log ("LoadInterstitialAds Exception : " + e.Message);
		};

	}

	public void LoadRewardBasedVideoAds()
	{
		try
		{
			destroyRewardBasedVideo ();
			requestRewardBasedVideo ();
			rewardBasedVideoEvents ();

		}catch (Exception e){
			Debug.Log ("LoadRewardBasedVideoAds Exception : " + e.Message);
		};
	}

	/// <summary>
	/// If no banner has loaded yet, a new one is requested and left visible instead of showing an
	/// empty view.
	/// </summary>
	public void ShowBannerAds(){
		if (isBannerLoaded) {
			bannerView.Show ();
		} else {
			LoadBannerAds (true);
		}

	}

	public void ShowRectBannerAds(){

		if (isRectBannerLoaded) {
			rectBannerView.Show ();
		} else {
			LoadRectBannerAds (true);
		}
	}

	/// <summary>
	/// Requires a banner view to exist. LoadBannerAds creates one.
	/// </summary>
	public void HideBannerAds(){
		bannerView.Hide ();
	}

	public void HideRectBannerAds(){
		rectBannerView.Hide ();
	}

	/// <summary>
	/// Requests a new ad into the existing view, keeping its handlers and position.
	/// </summary>
	public void RefreshBannerAds(){
		AdRequest request = new AdRequest.Builder().Build ();
		bannerView.LoadAd(request);
	}

	public void RefreshRectBannerAds(){
		AdRequest request = new AdRequest.Builder().Build ();
		rectBannerView.LoadAd(request);
	}

	/// <summary>
	/// The callback is stored before the loaded check, so it is called whether the ad is shown now
	/// or after a reload.
	/// </summary>
	public void ShowInterstitialAds(Callback callback){
		this.callback = callback;
		// When nothing is loaded, a reload is started and the ad is shown from the loaded handler.
		// The caller gets no error here.
		if (!interstitial.IsLoaded()) {
			LoadInterstitialAds();
			isAutoShow_interstitial = true;
			return;
		}
		interstitial.Show ();
	}

	/// <summary>
	/// Same pattern as ShowInterstitialAds, for rewarded video.
	/// </summary>
	public void ShowRewardBasedVideoAds(Callback_reward callback){
		callback_reward = callback;
		if (!rewardBasedVideo.IsLoaded()) {
			LoadRewardBasedVideoAds ();
			isAutoShow_rewardbasedvideo = true;
			return;
		}
		rewardBasedVideo.Show ();
	}



	// Method to request BannerView
	private void requestBanner() {
		// Initialize the BannerView   
		string adUnitId = admobBannerUnitId;
		bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Top);
		AdRequest request = new AdRequest.Builder().Build ();
		bannerView.LoadAd(request);

	}

	// Method to request BannerView
	private void requestRectBanner() {
		// Initialize the BannerView   
		string adUnitId = admobRectBannerUnitId;


		// Layout is designed for a 1080x1920 screen and scaled to the real one. Width and height
		// are converted from pixels to density-independent units (px * 160 / dpi), which requires
		// Screen.dpi to be non-zero. Example at 1080x1920 and 480 dpi: rectWidth 280, rectHeight
		// 233, bannerWidth 840, bannerHeight 699, sendWidth 40, sendHeight 203, yPos 203 - 113 =
		// 90.
		float scaleX = (Screen.width/1080f);
		float scaleY = (Screen.height/1920f);
		int rectWidth = (int)(840 * scaleX * 160.0f / Screen.dpi);
		int rectHeight = (int)(700 * scaleY * 160.0f / Screen.dpi);

		// Converts the truncated sizes back to pixels so centring uses the size actually
		// requested.
		int bannerWidth = (int)(rectWidth * Screen.dpi / 160.0f);
		int bannerHeight = (int)(rectHeight * Screen.dpi / 160.0f);

		// Left offset in pixels that centres the banner horizontally, converted to units on the
		// next line.
		int width = Screen.width/2 - bannerWidth/2;
		int sendWidth = (int)(width * 160.0f / Screen.dpi);

		int height = Screen.height/2 - bannerHeight/2;
		int sendHeight = (int)(height * 160.0f / Screen.dpi);
		// Moves the centred position up by 340 design pixels, scaled by height and converted to
		// units.
		int yPos = sendHeight - (int)( 340 * scaleY * 160.0f / Screen.dpi);

		AdSize bannerAdsSize = new AdSize(rectWidth, rectHeight);
		// Uses the custom size and an absolute x,y position instead of an AdPosition anchor.
		rectBannerView = new BannerView (adUnitId, bannerAdsSize, sendWidth, yPos);


		AdRequest request = new AdRequest.Builder().Build ();
		rectBannerView.LoadAd(request);

	}

	// Method to request interstitial ads
	private void requestInterstitial()
	{
		string adUnitId = admobInterstitialUnitId;
		// Initialize an InterstitialAd.
		interstitial = new InterstitialAd(adUnitId);
		AdRequest request = new AdRequest.Builder().Build ();
		interstitial.LoadAd(request);
	}

	// Method to request RewardBasedVideoAds
	private void requestRewardBasedVideo() {

		string adRewardBasedVideoUnitId = admobRewardBasedVideoUnitId;

		// Initialize using RewardBasedVideoAd.Instance rather than a constructor.
		rewardBasedVideo = RewardBasedVideoAd.Instance;

		AdRequest request = new AdRequest.Builder().Build ();
		rewardBasedVideo.LoadAd (request, adRewardBasedVideoUnitId);
	}

	private void bannerEvents(){
		// Register for ad events.
		// Called when an ad request has successfully loaded.
		bannerView.OnAdLoaded += HandleOnAdLoaded;
		// Called when an ad request failed to load.
		bannerView.OnAdFailedToLoad += HandleOnAdFailedToLoad;
		// Called when an ad is clicked.
		bannerView.OnAdOpening += HandleOnAdOpening;
		// Called when the user returned from the app after an ad click.
		bannerView.OnAdClosed += HandleOnAdClosed;
		// Called when the ad click caused the user to leave the application.
		bannerView.OnAdLeavingApplication += HandleOnAdLeavingApplication;
	}

	private void rectBannerEvents(){
		// Register for ad events.
		// Called when an ad request has successfully loaded.
		rectBannerView.OnAdLoaded += HandleRectBannerOnAdLoaded;
		// Called when an ad request failed to load.
		rectBannerView.OnAdFailedToLoad += HandleRectBannerOnAdFailedToLoad;
		// Called when an ad is clicked.
		rectBannerView.OnAdOpening += HandleRectBannerOnAdOpening;
		// Called when the user returned from the app after an ad click.
		rectBannerView.OnAdClosed += HandleRectBannerOnAdClosed;
		// Called when the ad click caused the user to leave the application.
		rectBannerView.OnAdLeavingApplication += HandleRectBannerOnAdLeavingApplication;
	}

	private void interstitialEvents(){
		// Called when an ad request has successfully loaded.
		interstitial.OnAdLoaded += HandleInterstitialOnAdLoaded;
		// Called when an ad request failed to load.
		interstitial.OnAdFailedToLoad += HandleInterstitialOnAdFailedToLoad;
		// Called when an ad is clicked.
		interstitial.OnAdOpening += HandleInterstitialOnAdOpening;
		// Called when the user returned from the app after an ad click.
		interstitial.OnAdClosed += HandleInterstitialOnAdClosed;
		// Called when the ad click caused the user to leave the application.
		interstitial.OnAdLeavingApplication += HandleInterstitialOnAdLeavingApplication;
	}

	private void rewardBasedVideoEvents(){

		// Loaded event is fired whenever an video ad has been received
		rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
		// Failed to load event fires if the ad loading failed.
		rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
		// Opened event fires when the video begins playing.
		rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
		// This callback is invoked when the ad is about to be displayed to the user.
		rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
		// Rewarded event fires when the user should recieve the reward.
		rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
		// This callback is invoked when the ad is closed.
		rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
		// Leaving Application event fires when the video opens an outside application (Play store).
		rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;

	}



	/// <summary>
	/// Unsubscribes every handler before destroying the view, so a later recreated view does not
	/// fire the old handlers twice. The loaded flag is reset so Show requests a new ad.
	/// </summary>
	private void destroyBanner(){
		if (bannerView == null) {
			return;
		}
		bannerView.OnAdLoaded -= HandleOnAdLoaded;
		bannerView.OnAdFailedToLoad -= HandleOnAdFailedToLoad;
		bannerView.OnAdOpening -= HandleOnAdOpening;
		bannerView.OnAdClosed -= HandleOnAdClosed;
		bannerView.OnAdLeavingApplication -= HandleOnAdLeavingApplication;

		bannerView.Destroy();
		bannerView = null;
		isBannerLoaded = false;
	}

	private void destroyRectBanner(){
		if (rectBannerView == null) {
			return;
		}
		rectBannerView.OnAdLoaded -= HandleRectBannerOnAdLoaded;
		rectBannerView.OnAdFailedToLoad -= HandleRectBannerOnAdFailedToLoad;
		rectBannerView.OnAdOpening -= HandleRectBannerOnAdOpening;
		rectBannerView.OnAdClosed -= HandleRectBannerOnAdClosed;
		rectBannerView.OnAdLeavingApplication -= HandleRectBannerOnAdLeavingApplication;

		rectBannerView.Destroy();
		rectBannerView = null;
		isRectBannerLoaded = false;
	}

	private void destroyInterstitial(){
		if (interstitial == null) {
			return;
		}
		interstitial.OnAdLoaded -= HandleInterstitialOnAdLoaded;
		interstitial.OnAdFailedToLoad -= HandleInterstitialOnAdFailedToLoad;
		interstitial.OnAdOpening -= HandleInterstitialOnAdOpening;
		interstitial.OnAdClosed -= HandleInterstitialOnAdClosed;
		interstitial.OnAdLeavingApplication -= HandleInterstitialOnAdLeavingApplication;

		interstitial.Destroy();
		interstitial = null;
	}

	/// <summary>
	/// RewardBasedVideoAd is a shared SDK instance, so it is only unsubscribed and dropped, not
	/// destroyed. Leaving handlers attached would make each reload add another set.
	/// </summary>
	private void destroyRewardBasedVideo() {
		if (rewardBasedVideo == null) {
			return;
		}
		rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
		rewardBasedVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
		rewardBasedVideo.OnAdOpening -= HandleRewardBasedVideoOpened;
		rewardBasedVideo.OnAdStarted -= HandleRewardBasedVideoStarted;
		rewardBasedVideo.OnAdRewarded -= HandleRewardBasedVideoRewarded;
		rewardBasedVideo.OnAdClosed -= HandleRewardBasedVideoClosed;
		rewardBasedVideo.OnAdLeavingApplication -= HandleRewardBasedVideoLeftApplication;

		rewardBasedVideo = null;
	}

	#region Banner callback handlers

	public void HandleOnAdLoaded (object sender, EventArgs args)
	{
		Debug.Log ("OnAdLoaded event received.");
		isBannerLoaded = true;
	}


	public void HandleOnAdFailedToLoad (object sender, EventArgs args)
	{
		Debug.Log ("OnAdFailedToLoad event received.");
		isBannerLoaded = false;
	}

	public void HandleOnAdOpening (object sender, EventArgs args)
	{
		Debug.Log ("OnAdOpening event received.");

	}

	public void HandleOnAdClosed (object sender, EventArgs args)
	{
		Debug.Log ("OnAdClosed event received.");
	}

	public void HandleOnAdLeavingApplication (object sender, EventArgs args)
	{
		Debug.Log ("OnAdLeavingApplication event received.");

	}


	#endregion

	#region RectBanner callback handlers

	public void HandleRectBannerOnAdLoaded (object sender, EventArgs args)
	{
		Debug.Log ("RectBannerOnAdLoaded event received.");
		isRectBannerLoaded = true;
	}


	public void HandleRectBannerOnAdFailedToLoad (object sender, EventArgs args)
	{
		Debug.Log ("RectBannerOnAdFailedToLoad event received.");
		isRectBannerLoaded = false;
	}

	public void HandleRectBannerOnAdOpening (object sender, EventArgs args)
	{
		Debug.Log ("RectBannerOnAdOpening event received.");

	}

	public void HandleRectBannerOnAdClosed (object sender, EventArgs args)
	{
		Debug.Log ("RectBannerOnAdClosed event received.");
	}

	public void HandleRectBannerOnAdLeavingApplication (object sender, EventArgs args)
	{
		Debug.Log ("RectBannerOnAdLeavingApplication event received.");

	}


	#endregion



	#region Interstitial callback handlers

	/// <summary>
	/// Shows the ad only if ShowInterstitialAds asked for it while nothing was loaded. The flag is
	/// cleared either way, so a later load does not pop up an ad.
	/// </summary>
	public void HandleInterstitialOnAdLoaded (object sender, EventArgs args)
	{
		Debug.Log ("InterstitialOnAdLoaded event received.");
		if (isAutoShow_interstitial ) {
			if (interstitial.IsLoaded ()) {
				interstitial.Show ();
			}
			isAutoShow_interstitial = false;
		}
	}


	/// <summary>
	/// A failed load also calls the waiting callback, so callers cannot tell a shown ad from a
	/// failed one.
	/// </summary>
	public void HandleInterstitialOnAdFailedToLoad (object sender, EventArgs args)
	{
		Debug.Log ("InterstitialOnAdFailedToLoad event received.");
		if (callback != null) {
			Enqueue (DoAction ());
		}
	}

	/// <summary>
	/// Clears the callback after calling it. A later closed or failed event then has nothing to
	/// call, so each ShowInterstitialAds call answers at most once through this path.
	/// </summary>
	IEnumerator DoAction(){
		if (callback != null) callback ();
		callback = null;
		yield return null;
	}

	public void HandleInterstitialOnAdOpening (object sender, EventArgs args)
	{
		Debug.Log ("InterstitialOnAdOpening event received.");
	}

	/// <summary>
	/// Each interstitial is used once. A fresh one is loaded on close, before the game callback
	/// runs.
	/// </summary>
	public void HandleInterstitialOnAdClosed (object sender, EventArgs args)
	{
		Debug.Log ("InterstitialOnAdClosed event received.");
		LoadInterstitialAds();

		if (callback != null) {
			Enqueue (DoAction ());
		}
	}

	public void HandleInterstitialOnAdLeavingApplication (object sender, EventArgs args)
	{
		Debug.Log ("InterstitialOnAdLeavingApplication event received.");
	}

	#endregion

	#region RewardBasedVideo callback handlers

	/// <summary>
	/// Same auto-show rule as the interstitial loaded handler.
	/// </summary>
	public void HandleRewardBasedVideoLoaded(object sender, EventArgs args) {
		Debug.Log ("RewardBasedVideoLoaded event received.");
		if (isAutoShow_rewardbasedvideo) {
			if (rewardBasedVideo.IsLoaded ()) {
				rewardBasedVideo.Show ();
			}
			isAutoShow_rewardbasedvideo = false;
		}
	}

	public void HandleRewardBasedVideoFailedToLoad(object sender, EventArgs args) {
		Debug.Log ("RewardBasedVideoFailedToLoad event received.");
		if (callback_reward != null) {
			// A failed load still answers the waiting caller, with 0 and an empty type, so the
			// game is not left waiting.
			Enqueue (DoActionReward (0, string.Empty));
		}
	}

	/// <summary>
	/// Clears the reward callback after calling it, for the same reason as DoAction.
	/// </summary>
	IEnumerator DoActionReward(double amount, string type){
		if (callback_reward != null) callback_reward(amount, type);
		callback_reward = null;
		yield return null;
	}

	public void HandleRewardBasedVideoOpened(object sender, EventArgs args) {
		Debug.Log ("RewardBasedVideoOpened event received.");
	}

	public void HandleRewardBasedVideoStarted(object sender, EventArgs args) {
		Debug.Log ("RewardBasedVideoStarted event received.");
	}


	/// <summary>
	/// The reward is only stored here. It is delivered to the game when the video closes, so the
	/// game hears of it after the ad is gone.
	/// </summary>
	public void HandleRewardBasedVideoRewarded(object sender, GoogleMobileAds.Api.Reward args) {
		string type = args.Type;
		double amount = args.Amount;
		Debug.Log (string.Format ("User rewarded with: {0} {1}", amount.ToString(), type));
		reward_amount = amount;
		reward_type = type;
	}

	/// <summary>
	/// The next video is requested before the game callback is queued, so one is loading by the
	/// next ShowRewardBasedVideoAds call.
	/// </summary>
	public void HandleRewardBasedVideoClosed(object sender, EventArgs args) {
		Debug.Log ("RewardBasedVideoClosed event received.");

		LoadRewardBasedVideoAds();

		if (callback_reward != null) {
			// The amount and type are passed in when the coroutine is created, so resetting the
			// fields right after does not change what the callback gets. If the video closes
			// without a reward, the callback receives 0 and an empty type.
			Enqueue (DoActionReward (reward_amount, reward_type));
			reward_amount = 0;
			reward_type = string.Empty;
		}
	}

	public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args) {
		Debug.Log ("RewardBasedVideoLeftApplication event received.");
	}

	#endregion


	// Unity Ads
	private void HandleShowResult(ShowResult result)
	{
		switch (result)
		{
		case ShowResult.Finished:
			Debug.Log("The ad was successfully shown.");

			break;
		case ShowResult.Skipped:
			Debug.Log("The ad was skipped before reaching the end.");

			break;
		case ShowResult.Failed:
			Debug.LogError("The ad failed to be shown.");

			break;
		}
	}

	/// <summary>
	/// Shows only when the placement is ready; otherwise nothing happens. The result is only
	/// logged, with no game callback or reward.
	/// </summary>
	public void ShowUnityAds()
	{
		if (Advertisement.IsReady("rewardedVideo"))
		{
			var options = new ShowOptions { resultCallback = HandleShowResult };
			Advertisement.Show("rewardedVideo", options);
		}
	}



	#region VUNGLE SDK HELPERS

	public void LoadVungleRewardVideoAds(bool autoShow = false){

		try
		{
			// The first call only starts SDK initialization and returns. Loading continues from
			// the initialize event.
			if (!vungle_adInited) {
				requestVungle();
				return;
			}
			if (!autoShow) {
				// Only the first placement from the placements dictionary is loaded and played.
				Vungle.loadAd (placementIdList [0]);
			} else {
				isAutoShow_vungleRewardVideo = true;
			}
		}catch (Exception e){
			Debug.Log ("LoadVungleRewardVideoAds Exception : " + e.Message);
		};

	}

	void requestVungle(){
		string appId = vungleRewardVideoUnitId;
		// The SDK receives the placement ids as an array. The same keys are kept as a list for
		// later load and play calls.
		string[] placementIdArray = new string[placements.Keys.Count];
		placements.Keys.CopyTo (placementIdArray, 0);


		Vungle.init (appId, placementIdArray);

		placementIdList = new List<string>(placements.Keys);

		initializeVungleEventHandlers();

	}

	/// <summary>
	/// Plays if an ad was reported playable; otherwise asks for a load and remembers to play once
	/// one becomes playable.
	/// </summary>
	public void ShowVungle(){
		if (isShowVungRewardVideoAvailable) {
			Vungle.playAd (placementIdList [0]);
		} else {
			LoadVungleRewardVideoAds (true);
		}

	}

	void initializeVungleEventHandlers()
	{
		//AdFinishedEvent is fired when the Ad has completed playing and the user should be rewarded
		//Use the event args object to determine if the user has skipped the ad (IsCompletedView) and if they clicked (WasCallToActionClicked)
		//placementID specifies what ad placement was played


		Vungle.onAdStartedEvent += (placementID) => {
			Debug.Log ("Ad " + placementID + " is starting!  Pause your game  animation or sound here.");
		};

		Vungle.onAdFinishedEvent += (placementID, args) => {
			Debug.Log ("Ad finished - placementID " + placementID + ", was call to action clicked:" + args.WasCallToActionClicked + ", is completed view:" + args.IsCompletedView);

			isShowVungRewardVideoAvailable = false;
		};


		//AdPlayableEvent fires whenever an ad's playable state has changed.  Richer or more complex apps can use this event to
		//determine if an ad has become available or unavailable (e.g. one placement was updated to provide a new ad, or perhaps the
		//user's network connection has lapsed).  
		Vungle.adPlayableEvent += (placementID, adPlayable) => {
			Debug.Log ("Ad's playable state has been changed! placementID " + placementID + ". Now: " + adPlayable);

			isShowVungRewardVideoAvailable = true;

			// A playable change triggers the pending auto-show and clears the request.
			if (isAutoShow_vungleRewardVideo) {
				ShowVungle ();
				isAutoShow_vungleRewardVideo = false;
			}

		};

		//Fires whenever a log message is sent within the Vungle SDK.  This is useful if you need to debug vungle-related issues.
		Vungle.onLogEvent += (log) => {
			Debug.Log ("Log: " + log);
		};

		//Fires when the SDK has initialized, loaded ads, and can serve ads to your users
		Vungle.onInitializeEvent += () => {
			Debug.Log ("SDK initialized");

			// Only the first initialize event starts the automatic load.
			if (!vungle_adInited) {
				LoadVungleRewardVideoAds(true);
			}
			vungle_adInited = true;
		};

	}


	#endregion




	public void showAchievementsUI() {
		Debug.Log("Showing Achievements UI");

	}



	public void showLeaderBoardsUI() {
		Debug.Log("Showing Leader Boards UI");
	}




	/// <summary>
	/// Ad SDK events can arrive on a thread other than Unity's main thread. Work is queued here and
	/// run in Update, where starting coroutines and touching game objects is allowed.
	/// </summary>
	private static readonly Queue<Action> _executionQueue = new Queue<Action>();

	public void Update()
	{
		// The lock is held while draining so that Enqueue calls from other threads cannot change
		// the queue mid-loop.
		lock(_executionQueue)
		{
			while (_executionQueue.Count > 0)
			{
				_executionQueue.Dequeue().Invoke();
			}
		}
	}

	/// <summary>
	/// Wraps the coroutine start in an Action, so StartCoroutine itself is only called later from
	/// Update on the main thread.
	/// </summary>
	public void Enqueue(IEnumerator action)
	{
		lock (_executionQueue)
		{
			_executionQueue.Enqueue(() => {
				StartCoroutine(action);
			});
		}
	}

	/// <summary>
	/// Turns a plain Action into a one-step coroutine so it goes through the same main-thread
	/// queue.
	/// </summary>
	public void Enqueue(Action action)
	{
		Enqueue(ActionWrapper(action));
	}

	IEnumerator ActionWrapper(Action a)
	{
		a();
		yield return null;
	}


	#region Event
	/// <summary>
	/// Indicates if user is Authenticated or not
	/// </summary>
	/// <description>
	/// This method first checks if user has been authenticated or not and returns authentication status 
	/// </description>
	public bool IsAuthenticated()
	{
		return NPBinding.GameServices.LocalUser.IsAuthenticated;	//This binding provides authentication status of user
	}

	/// <summary>
	/// Authenticates user 
	/// </summary>
	/// <description>
	/// This method first checks if user is authenticated or not and if its not then it authenticates with result
	/// </description>
	public void AuthenticateUser()
	{
		// This binding provides authentication status of user
		if (IsAuthenticated())
		{
			return;
		}

		// Authenticate User
		NPBinding.GameServices.LocalUser.Authenticate((_success, _error)=>{
			// Log info
			Debug.Log("Local user authentication finished.");
			Debug.Log("Error= "+ _error + ".");

						// Check operation result
						if (_success)
						{
							OnAuthenticateSucceed(EventArgs.Empty);

							// Log event
							Debug.Log("Local user details= "+ NPBinding.GameServices.LocalUser + ".");
						}
						else
						{
							OnAuthenticateFailed(EventArgs.Empty);
						}
		});	// Signs user into game services
	}

	/// <summary>
	/// Event evokes when authentication is succeed
	/// </summary>
	/// <description>
	/// This method authenticate request succeed this event will fires
	/// </description>
	public event EventHandler AuthenticateSucceed;

	/// <summary>
	/// Calls an event when autheticate is succeed 
	/// </summary>
	/// <description>
	/// This method will calls event when result will be succeed
	/// </description>
	public virtual void OnAuthenticateSucceed(EventArgs e) {
		// The handler is copied to a local first, so a subscriber removed between the null check
		// and the call cannot cause a null call.
		EventHandler handler = AuthenticateSucceed;
		if (handler != null) {
			handler(this, e);
		}
	}

	/// <summary>
	/// Event evokes when authentication is failed
	/// </summary>
	/// <description>
	/// This method authenticate request failed this event will fires
	/// </description>
	public event EventHandler AuthenticateFailed;

	/// <summary>
	/// Calls an event when autheticate is failed 
	/// </summary>
	/// <description>
	/// This method will calls event when result will be failed
	/// </description>
	public virtual void OnAuthenticateFailed(EventArgs e) {
		EventHandler handler = AuthenticateFailed;
		if (handler != null) {
			handler(this, e);
		}
	}
	#endregion

	#region GameServices


	/// <summary>
	/// Show the Leader board
	/// </summary>
	/// <description>
	/// This method first checks if user is authenticated and a leaderboard is set, and if so shows the leaderboard UI
	/// </description>
	public void ShowLeaderBoard()
	{
		// Needs both a signed-in user and a leaderboard id from Initilize.
		if (!IsAuthenticated () || _leaderboardGID == null) {
			return;
		}

		NPBinding.GameServices.ShowLeaderboardUIWithGlobalID(_leaderboardGID, eLeaderboardTimeScope.ALL_TIME, (_error) =>
			{
			// Log info
				Debug.Log ("Leaderboard view dismissed.");
				Debug.Log ("Error= " + _error + ".");
			});	// Shows leaderboard with all scores

	}

	/// <summary>
	/// Report to leader board
	/// </summary>
	/// <description>
	/// This method report user score to leader board with user score
	/// </description>
	public void ReportScoreToLeaderBoard(int score)
	{
		if (!IsAuthenticated ()) {
			return;
		}

		// The banner is reloaded hidden while the score is reported, then shown again in the
		// result callback whether or not the report succeeded.
		LoadBannerAds ();
		NPBinding.GameServices.ReportScoreWithGlobalID (_leaderboardGID, score, (_success, _error) => {
			if (_success) {
				Debug.Log("Request to report score to leaderboard with GID= "+ _leaderboardGID + " finished successfully.");
				Debug.Log("New score= "+ score + ".");
			} else {
				Debug.Log("Request to report score to leaderboard with GID= "+ _leaderboardGID + " failed.");
				Debug.Log("Error= "+ _error + ".");
			}
			ShowBannerAds();
		});	// Reports score to leaderboard with GID
	}



	/// <summary>
	/// Creates an achievement
	/// </summary>
	/// <description>
	/// This method creates an achievement with global id
	/// </description>
	private Achievement CreateAchievementWithGlobalID(string _achievementGID)
	{
		return NPBinding.GameServices.CreateAchievementWithGlobalID(_achievementGID);	//This will return a new achievement with all default values
	}

	/// <summary>
	/// GetNoOfStepsForCompletingAchievement
	/// </summary>
	/// <description>
	/// This method gets the number of steps for completing the achievement with global id
	/// </description>
	private int GetNoOfStepsForCompletingAchievement(string _achievementGID)
	{
		return NPBinding.GameServices.GetNoOfStepsForCompletingAchievement(_achievementGID);	//This will return number of steps required to complete the achievement
	}

	/// <summary>
	/// Loads the achievement descriptions
	/// </summary>
	/// <description>
	/// This method loads achievement description if not then returns
	/// </description>
	private void LoadAchievementDescriptions()
	{
		NPBinding.GameServices.LoadAchievementDescriptions ((_descriptions, _error) => {
			// Log info
			Debug.Log ("Request to load achievement descriptions finished.");
			Debug.Log ("Error= " + _error + ".");

						// Print result
						if (_descriptions != null)
						{
							int _descCount = _descriptions.Length;

							// Look for all descriptions available
							Debug.Log ("Total loaded descriptions= " + _descCount + ".");
							for (int _iter = 0; _iter < _descCount; _iter++)
							{
								Debug.Log(string.Format("[Index {0}]: {1}",_iter, _descriptions[_iter]));
							}
						}
		});	// Get all available achievement descriptions for game
	}

	/// <summary>
	/// Loads the achievements
	/// </summary>
	/// <description>
	/// This method loads achievement if not then returns
	/// </description>
	private void LoadAchievements()
	{
		NPBinding.GameServices.LoadAchievements((achievements, _error) => {
			// Log info
			Debug.Log ("Request to load achievements finished.");
			Debug.Log ("Error= " + _error + ".");

						// Print result
							if (achievements != null)
							{
							int _achivementCount = achievements.Length;

							Debug.Log ("Total loaded achievements= " + _achivementCount + ".");
							for (int _iter = 0; _iter < _achivementCount; _iter++)
							{
								// Ids are appended on every load, so the list can hold duplicates;
								// IndexOf only needs one match.
								_achivements.Add(achievements[_iter].GlobalIdentifier);
								Debug.Log(string.Format("[Index {0}]: {1}",_iter, achievements[_iter]));
							}
						}
		});	// Load available achievements
	}


	/// <summary>
	/// Report progress with the ahievement
	/// </summary>
	/// <description>
	/// This method first checks if user is authenticated or not and if not then return and if so then loads achievement description and achievement then reports player score with achievement 
	/// </description>
	public void ReportProgressWithGlobalID(string _achievementGID)
	{
		// User should be authenticated to complete this operation
		if (!IsAuthenticated ()) {
			return;
		}

		// Both loads complete later. The already-achieved check below only sees ids added by loads
		// that finished earlier.
		LoadAchievements ();
		LoadAchievementDescriptions ();

		if (_achivements.IndexOf (_achievementGID) >= 0) {
			Debug.Log ("Already Achieved:" + _achievementGID);
			return;
		}

		// Find out achievement GID available
		Achievement _achievement = CreateAchievementWithGlobalID(_achievementGID);

		// New achievement progress
		int _progress = 1;

		// Same hide-then-show banner pattern as ReportScoreToLeaderBoard.
		LoadBannerAds ();
		// Report player progress for achievement
		NPBinding.GameServices.ReportProgressWithGlobalID(_achievement.GlobalIdentifier, _progress, (_status, _error) =>
			{
				if (_status)
				{
					Debug.Log("Request to report progress of achievement with GID= "+ _achievementGID + " finished successfully.");
					Debug.Log("Percentage completed= "+ _progress+ ".");
				}
				else
				{
					Debug.Log("Request to report progress of achievement with GID= "+ _achievementGID + " failed.");
					Debug.Log("Error= "+ _error + ".");
				}
				ShowBannerAds();
			});

	}

	/// <summary>
	/// Shows the achievements UI
	/// </summary>
	/// <description>
	/// This method first checks if user is authenticated or not and if so then shows the achievements UI
	/// </description>
	public void ShowAchievementsUI()
	{
		if (!IsAuthenticated ()) {
			return;
		}

		NPBinding.GameServices.ShowAchievementsUI((_error) => {
			// Log info
			Debug.Log ("Achievements view dismissed.");
			Debug.Log ("Error= " + _error + ".");
		});	// Display achievements
	}


	#endregion




	#region Sharing

	/// <summary>
	/// Despite its name, this shares the URL share sheet with a screenshot, not the text-only
	/// sheet.
	/// </summary>
	public void SharingTextToSocialNetwork(){

		ShareURLUsingShareSheet ();
	}

	private void ShareTextMessageOnSocialNetwork () {

		SocialShareSheet _shareSheet = new SocialShareSheet();
		_shareSheet.Text				=  "Action Brick Breaker \n" +
			"http://share.example/app";

		NPBinding.UI.SetPopoverPointAtLastTouchPosition();
		NPBinding.Sharing.ShowView(_shareSheet, FinishedSharing);
	}



	private void ShareURLUsingShareSheet() {

		ShareSheet _shareSheet = new ShareSheet();
		_shareSheet.Text				    			=  "Action Brick Breaker";
		_shareSheet.URL									=  "http://share.example/link";
		_shareSheet.AttachScreenShot();
		// Removes copy-to-pasteboard from the offered share options.
		_shareSheet.ExcludedShareOptions = new VoxelBusters.NativePlugins.eShareOptions[]{eShareOptions.COPY_TO_PASTEBOARD};

		// On tablets the popover is anchored at the last touch position.
		NPBinding.UI.SetPopoverPointAtLastTouchPosition();
		NPBinding.Sharing.ShowView(_shareSheet, FinishedSharing);
	}

	// Called when sharing is finished with result
	private void FinishedSharing(eShareResult _result) {
		Debug.Log ("Finished sharing");
		Debug.Log("Share Result = " + _result);
	}

	public bool IsFBShareServiceAvailable()
	{
		return NPBinding.Sharing.IsFBShareServiceAvailable();	//This method checks for the availability of Facebook share service which could be used to share information to Facebook account
	}

	#endregion
}
