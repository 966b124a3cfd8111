/*
 * Drives the in-play HUD: Start subscribes to the director's setting event, the stage's state,
 * stage and ball-count events, the asset event and the dialog-state event, and OnDestroy removes
 * every one of them. Handlers refresh the coin, stage, max-stage, "NEW!!" and ball labels, and
 * checkButtonAvailable recomputes which HUD buttons are interactable. UpdateSettings lays out the
 * background sprites, labels and buttons from playgroundSetting's full, top and bottom bounds,
 * using the public offset fields. It reruns on SettingChanged and on inspector edits through
 * OnValidate. OnClickButton dispatches button clicks by a string message.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGamePlay : MonoBehaviour {
	Transform _TextMaxNew;
	Transform _TextMaxStage;
	Transform _TextStage;
	Transform _TextCoin;
	Transform _TextBalls;

	Transform _ButtonBag;
	Transform _ButtonSpeed;
	Transform _ButtonSkipNext;
	Transform _ButtonPause;

	/// <summary>
	/// Components are byte values over 256: 102/256, 65/256 and 39/256. This colour is used for the
	/// ball label in normal mode.
	/// </summary>
	Color _normalColor = new Color(0.3984375f, 0.25390625f, 0.15234375f);
	/// <summary>
	/// The halfway blend of red (1,0,0) and yellow (1,1,0) gives (1,0.5,0), which marks the ball
	/// label while balls are doubled.
	/// </summary>
	Color _doubleColor = Color.Lerp(Color.red, Color.yellow, 0.5f);

	// Use this for initialization
	void Start () {
		// Every subscription here has a matching removal in OnDestroy; add and remove new events
		// in both places.
		GameDirector.Instance.SettingChanged += OnPlayGroundChanged;
		GameDirector.Instance.stage.StateChanged += OnStateChanged;
		GameDirector.Instance.stage.StageChanged += OnStageChanged;
		GameDirector.Instance.stage.BallCountChanged += OnBallCountChanged;
		GameDirector.Instance.asset.AssetChanged += OnAssetChanged;
		GameDirector.Instance.dialogs.DlgStateChanged += OnDlgStateChanged;

		_TextMaxNew = transform.Find("TextMaxNew");
		_TextMaxStage = transform.Find("TextMaxStage");
		_TextStage = transform.Find("TextStage");
		_TextCoin = transform.Find("TextCoin");
		_TextBalls = transform.Find("TextBalls");

		_ButtonBag = transform.Find("ButtonBag");
		_ButtonSpeed = transform.Find("ButtonSpeed");
		_ButtonSkipNext = transform.Find("ButtonSkipNext");
		_ButtonPause = transform.Find("ButtonPause");

		// Layout and the coin label are applied once here. The ball label shows StartBalls until
		// the first BallCountChanged event replaces it.
		UpdateSettings();
		AssetUpdated();
		
		GameDirector.UpdateUIText(_TextBalls, GameDirector.Instance.asset.StartBalls.ToString());
	}

	void Awake() {
	}
	/// <summary>
	/// Unity calls OnValidate when inspector values change, so editing the offset fields re-lays
	/// out the HUD. UpdateSettings returns early if the director or its playground setting is
	/// absent.
	/// </summary>
	void OnValidate() {
		UpdateSettings();
	}
	void OnDestroy() {
		// When GameDirector.Instance is null, unsubscription is skipped entirely.
		if (GameDirector.Instance != null) {
			GameDirector.Instance.SettingChanged -= OnPlayGroundChanged;
			GameDirector.Instance.stage.StateChanged -= OnStateChanged;
			GameDirector.Instance.stage.StageChanged -= OnStageChanged;
			GameDirector.Instance.stage.BallCountChanged -= OnBallCountChanged;
			GameDirector.Instance.asset.AssetChanged -= OnAssetChanged;
			GameDirector.Instance.dialogs.DlgStateChanged -= OnDlgStateChanged;
		}
	}
	void OnApplicationPause(bool pauseStatus) {
		// Only the pause transition is forwarded, which opens the pause dialog. Resuming the
		// application does not unpause the stage.
		if (pauseStatus) gamePause(pauseStatus);
	}
	
	void OnAssetChanged(object sender, System.EventArgs e) {
		AssetUpdated();
	}
	void AssetUpdated() {
		GameDirector.UpdateUIText (_TextCoin, GameDirector.Instance.asset.CoinRemained.ToString("n0"));
	}
	void OnStageChanged(object sender, System.EventArgs e) {
		// The cast requires the stage to raise StageChanged with EventStageChanged arguments; any
		// other EventArgs type throws InvalidCastException.
		GameStage.EventStageChanged evt = (GameStage.EventStageChanged)e;
		GameDirector.UpdateUIText(_TextStage, evt.currentStage.ToString("n0"));
		GameDirector.UpdateUIText (_TextMaxStage, GameDirector.Instance.asset.MaxStage.ToString("n0"));

		string maxText = string.Empty;
		// The label shows "NEW!!" when IsNewRecord holds for the current stage; otherwise it is
		// cleared, so it never keeps a stale marker.
		if (GameDirector.Instance.asset.IsNewRecord(evt.currentStage)) {
			maxText = "NEW!!";
		}
		GameDirector.UpdateUIText(_TextMaxNew, maxText);
	}
	void OnDlgStateChanged(object sender, System.EventArgs e) {
		checkButtonAvailable();
	}

	void OnBallCountChanged(object sender, System.EventArgs e) {
		GameStage.EventBallCountChanged evt = (GameStage.EventBallCountChanged)e;
		bool bBallDouble = GameDirector.Instance.stage.isBallDouble;
		// Before shooting is ready the label shows remainedCounts; once ready it shows
		// ownedCounts. The colour follows isBallDouble on every event.
		if (evt.IsReadyToShoot == false) {
			_TextBalls.GetComponent<Text>().text = evt.remainedCounts.ToString();
		}
		else {
			_TextBalls.GetComponent<Text>().text = evt.ownedCounts.ToString();
		}
		if (bBallDouble) {
			_TextBalls.GetComponent<Text>().color = _doubleColor;
		}
		else {
			_TextBalls.GetComponent<Text>().color = _normalColor;
		}
	}

	void OnStateChanged(object sender, System.EventArgs e) {
		checkButtonAvailable();
	}

	/// <summary>
	/// The bag and skip-next buttons follow stage readiness. Speed and pause are disabled whenever
	/// the dialog manager reports any dialog showing.
	/// </summary>
	void checkButtonAvailable() {
		_ButtonBag.GetComponent<Button>().interactable = GameDirector.Instance.stage.IsReadyToShoot();
		_ButtonSpeed.GetComponent<Button>().interactable = !GameDirector.Instance.dialogs.IsDlgShowing();
		_ButtonSkipNext.GetComponent<Button>().interactable = GameDirector.Instance.stage.IsReadyToSkipNext();
		_ButtonPause.GetComponent<Button>().interactable = !GameDirector.Instance.dialogs.IsDlgShowing();
	}

	void OnPlayGroundChanged(object sender, System.EventArgs e) {
		UpdateSettings();
	}
	/// <summary>
	/// offsetTop0-9 are fractions of the top area's width, measured from its left edge. offsetTopY
	/// values shift labels vertically, but they are also scaled by the area's width, not its
	/// height. Unity serializes these public fields, so scene values override these defaults.
	/// </summary>
	public float offsetTop0 = 0.125f;
	public float offsetTop1 = 0.08f;
	public float offsetTop2 = 0.18f;
	public float offsetTop3 = 0.125f;
	public float offsetTop4 = 0.40f;
	public float offsetTop5 = 0.40f;
	public float offsetTop6 = 0.40f;
	public float offsetTop7 = 0.72f;
	public float offsetTop8 = 0.723f;
	public float offsetTop9 = 0.94f;
	public float offsetTopY1 = 0.04f;
	public float offsetTopY2 = 0.037f;
	public float offsetTopY3 = -0.02f;
	public float offsetTopY5 = 0.04f;
	public float offsetTopY6 = -0.015f;
	/// <summary>
	/// offsetBottom0-2 are fractions of the bottom area's width from its left edge. offsetBottom3
	/// and offsetBottomY0 are raw world-unit shifts from the bottom area's centre.
	/// </summary>
	public float offsetBottom0 = 0.11f;
	public float offsetBottom1 = 0.75f;
	public float offsetBottom2 = 0.90f;
	public float offsetBottom3 = -0.01f;
	public float offsetBottomY0 = 0.01f;
	/// <summary>
	/// msg comes from each button's click binding. An unmatched string changes nothing, but button
	/// availability is still recomputed and the click sound still plays.
	/// </summary>
	public void OnClickButton(string msg) {
		switch (msg) {
		case "pause":
			// The pause dialog and stage pause are driven from the stage's current IsPaused flag,
			// so the same button both pauses and resumes.
			gamePause(!GameDirector.Instance.stage.IsPaused);		// pause/replay
			break;
		case "speed":
			gameSpeedToggle();
			break;
		case "removeballs":
			gameRemoveBalls();
			break;
		case "musicONOFF":
			GameDirector.Instance.gameMusicONOFF();
			break;
		case "soundONOFF":
			GameDirector.Instance.gameSoundONOFF();
			break;
		case "bagDialog":
			GameDirector.Instance.dialogs.ShowGameDialog("CanvasBagDialog", true);
			break;
		}
		checkButtonAvailable();
		GameDirector.Instance.PlaySoundButtonClick();
	}
	void gamePause(bool bPause) {
		// The dialog visibility and the stage pause are set from one flag, so they cannot disagree
		// after this call.
		GameDirector.Instance.dialogs.ShowGameDialog("CanvasPauseDialog", bPause);
		GameDirector.Instance.stage.SetPause(bPause);
	}
	void gameStart() {
		// Resets the stage and then advances to the next stage.
		GameDirector.Instance.stage.InitGame();
		GameDirector.Instance.stage.GoNextStage();
	}
	/// <summary>
	/// Flips bVelocityMin and then applies the minimum or maximum ball velocity. The button is
	/// tinted white at minimum speed and yellow at maximum. The button is located with a scene-wide
	/// GameObject.Find by name rather than through the cached _ButtonSpeed.
	/// </summary>
	void gameSpeedToggle() {
		GameDirector.Instance.stage.bVelocityMin = !GameDirector.Instance.stage.bVelocityMin;
		
		GameObject objSpeed = GameObject.Find("ButtonSpeed");
		Image imageSpeed = objSpeed.GetComponent<Image>();
		
		if (GameDirector.Instance.stage.bVelocityMin) {
			GameDirector.Instance.stage.velocityOfBalls = GameDirector.Instance.stage.MinVelocityOfBalls;
			imageSpeed.color = Color.white;
		}
		else {
			GameDirector.Instance.stage.velocityOfBalls = GameDirector.Instance.stage.MaxVelocityOfBalls;
			imageSpeed.color = Color.yellow;
		}
	}
	void gameRemoveBalls() {
		// Clears all balls from the stage and then advances to the next stage.
		GameDirector.Instance.stage.RemoveAllBalls();
		GameDirector.Instance.stage.GoNextStage();
	}
	
	void UpdateSettings() {
		// This guard is needed because OnValidate can call this in the editor before the director
		// or its setting exists.
		if (GameDirector.Instance == null || GameDirector.Instance.playgroundSetting == null) {
			return;
		}
		Transform trPlayGround = transform.Find("PlayGround");
		Transform trPlayGroundBottom = transform.Find("PlayGround_bottom");
		Transform trPlayGroundBottomball = transform.Find("PlayGround_bottomball");
		Transform trBallCount = transform.Find("TextBalls");
		Transform trBagButton = transform.Find("ButtonBag");
		Transform trSpeedButton = transform.Find("ButtonSpeed");
		Transform trSkipNextButton = transform.Find("ButtonSkipNext");
		Transform trPlayGroundTop = transform.Find("PlayGround_top");
		Transform trTopGold = transform.Find("PlayGround_gold");
		Transform trTopScore = transform.Find("PlayGround_score");
		Transform trTopScoreBest = transform.Find("PlayGround_score_best");
		Transform trTopTitle1 = transform.Find("TextMaxTitle");
		Transform trTopTitle1b = transform.Find("TextMaxNew");
		Transform trTopTitle2 = transform.Find("TextMaxStage");
		Transform trTopTitle3 = transform.Find("TextStageTitle");
		Transform trTopTitle4 = transform.Find("TextStage");
		Transform trTopTitle5 = transform.Find("TextCoin");
		Transform trPauseButton = transform.Find("ButtonPause");

		// Each element is looked up by name and skipped when missing, so a layout without some
		// children still works.
		if (trPlayGround != null) {
			SpriteRenderer sr = trPlayGround.gameObject.GetComponent<SpriteRenderer>();
			Bounds fullBound = GameDirector.Instance.playgroundSetting.boundFullArea;
			Vector2 size = new Vector2(2.0f * fullBound.extents.x , 2.0f * fullBound.extents.y);
			// Scale is target size over sprite size. For example, a full area 10 units wide and a
			// sprite 2 units wide give an x scale of 5, so the sprite stretches to fill the area.
			Vector2 scale = new Vector2(size.x / (2.0f * sr.sprite.bounds.extents.x), size.y / (2.0f * sr.sprite.bounds.extents.y));
			trPlayGround.localScale = scale;
			// Assigning a Vector3 centre here keeps the bound's z, while the Vector2 positions
			// assigned below convert with z set to 0.
			trPlayGround.position = fullBound.center;
		}
		
		if (trPlayGroundBottom != null) {
			SpriteRenderer sr = trPlayGroundBottom.gameObject.GetComponent<SpriteRenderer>();
			Bounds bottomBound = GameDirector.Instance.playgroundSetting.boundBottomArea;
			Vector2 size = new Vector2(2.0f * bottomBound.extents.x, 2.0f * bottomBound.extents.y);
			Vector2 scale = new Vector2(size.x / (2.0f * sr.sprite.bounds.extents.x), size.y / (2.0f * sr.sprite.bounds.extents.y));
			trPlayGroundBottom.localScale = scale;
			trPlayGroundBottom.position = bottomBound.center;
		}
		if (trPlayGroundBottomball != null) {
			SpriteRenderer sr = trPlayGroundBottomball.gameObject.GetComponent<SpriteRenderer>();
			Bounds bottomBound = GameDirector.Instance.playgroundSetting.boundBottomArea;
			Vector2 size = new Vector2(2.0f * bottomBound.extents.x, 2.0f * bottomBound.extents.y);
			// Both axes use the bottom area's height, so the sprite scales uniformly. A bottom
			// area 8 by 1 with a sprite 0.5 high gives a scale of (2,2).
			Vector2 scale = new Vector2(size.y / (2.0f * sr.sprite.bounds.extents.y), size.y / (2.0f * sr.sprite.bounds.extents.y));
			trPlayGroundBottomball.localScale = scale;
			trPlayGroundBottomball.position = bottomBound.center;
		}
		if (trBallCount != null) {
			Bounds boundBottom = GameDirector.Instance.playgroundSetting.boundBottomArea;
			// Placed at the bottom area's centre, nudged by the raw offsets offsetBottom3 and
			// offsetBottomY0.
			trBallCount.position = new Vector2(boundBottom.center.x + offsetBottom3, boundBottom.center.y + offsetBottomY0);
		}
		if (trBagButton != null) {
			Bounds boundBottom = GameDirector.Instance.playgroundSetting.boundBottomArea;
			// x = min.x + width × fraction. With min.x = -3, width 6 and offsetBottom0 = 0.11, x =
			// -3 + 0.66 = -2.34; y stays at the area's centre.
			Vector2 buttonPosition = new Vector2(boundBottom.min.x + (2.0f * boundBottom.extents.x) * offsetBottom0, boundBottom.center.y);
			trBagButton.position = buttonPosition;
		}
		if (trSpeedButton != null) {
			Bounds boundBottom = GameDirector.Instance.playgroundSetting.boundBottomArea;
			Vector2 buttonPosition = new Vector2(boundBottom.min.x + (2.0f * boundBottom.extents.x) * offsetBottom1, boundBottom.center.y);
			trSpeedButton.position = buttonPosition;
		}
		if (trSkipNextButton != null) {
			Bounds boundBottom = GameDirector.Instance.playgroundSetting.boundBottomArea;
			Vector2 buttonPosition = new Vector2(boundBottom.min.x + (2.0f * boundBottom.extents.x) * offsetBottom2, boundBottom.center.y);
			trSkipNextButton.position = buttonPosition;
		}

		if (trPlayGroundTop != null) {
			SpriteRenderer sr = trPlayGroundTop.gameObject.GetComponent<SpriteRenderer>();
			Bounds topBound = GameDirector.Instance.playgroundSetting.boundTopArea;
			Vector2 size = new Vector2(2.0f * topBound.extents.x, 2.0f * topBound.extents.y);
			Vector2 scale = new Vector2(size.x / (2.0f * sr.sprite.bounds.extents.x), size.y / (2.0f * sr.sprite.bounds.extents.y));
			trPlayGroundTop.localScale = scale;
			trPlayGroundTop.position = topBound.center;
		}
		if (trTopScoreBest != null) {
			Bounds boundTop = GameDirector.Instance.playgroundSetting.boundTopArea;
			Vector2 pos = new Vector2(boundTop.min.x + (2.0f * boundTop.extents.x) * offsetTop0, boundTop.center.y);
			trTopScoreBest.position = pos;
		}
		if (trTopTitle1 != null) {
			Bounds boundTop = GameDirector.Instance.playgroundSetting.boundTopArea;
			// The vertical shift uses the area's width. With a width of 6 and offsetTopY1 = 0.04,
			// the label sits 0.24 units above the centre.
			Vector2 pos = new Vector2(boundTop.min.x + (2.0f * boundTop.extents.x) * offsetTop1, boundTop.center.y + (2.0f * boundTop.extents.x) * offsetTopY1);
			trTopTitle1.position = pos;
		}
		if (trTopTitle1b != null) {
			Bounds boundTop = GameDirector.Instance.playgroundSetting.boundTopArea;
			Vector2 pos = new Vector2(boundTop.min.x + (2.0f * boundTop.extents.x) * offsetTop2, boundTop.center.y + (2.0f * boundTop.extents.x) * offsetTopY2);
			trTopTitle1b.position = pos;
		}
		if (trTopTitle2 != null) {
			Bounds boundTop = GameDirector.Instance.playgroundSetting.boundTopArea;
			// A negative offsetTopY3 (-0.02) places the max-stage value below the centre line,
			// under its title.
			Vector2 pos = new Vector2(boundTop.min.x + (2.0f * boundTop.extents.x) * offsetTop3, boundTop.center.y + (2.0f * boundTop.extents.x) * offsetTopY3);
			trTopTitle2.position = pos;
		}
		if (trTopScore != null) {
			Bounds boundTop = GameDirector.Instance.playgroundSetting.boundTopArea;
			Vector2 pos = new Vector2(boundTop.min.x + (2.0f * boundTop.extents.x) * offsetTop4, boundTop.center.y);
			trTopScore.position = pos;
		}
		if (trTopTitle3 != null) {
			Bounds boundTop = GameDirector.Instance.playgroundSetting.boundTopArea;
			Vector2 pos = new Vector2(boundTop.min.x + (2.0f * boundTop.extents.x) * offsetTop5, boundTop.center.y + (2.0f * boundTop.extents.x) * offsetTopY5);
			trTopTitle3.position = pos;
		}
		if (trTopTitle4 != null) {
			Bounds boundTop = GameDirector.Instance.playgroundSetting.boundTopArea;
			Vector2 pos = new Vector2(boundTop.min.x + (2.0f * boundTop.extents.x) * offsetTop6, boundTop.center.y + (2.0f * boundTop.extents.x) * offsetTopY6);
			trTopTitle4.position = pos;
		}
		if (trTopGold != null) {
			Bounds boundTop = GameDirector.Instance.playgroundSetting.boundTopArea;
			Vector2 pos = new Vector2(boundTop.min.x + (2.0f * boundTop.extents.x) * offsetTop7, boundTop.center.y);
			trTopGold.position = pos;
		}
		if (trTopTitle5 != null) {
			Bounds boundTop = GameDirector.Instance.playgroundSetting.boundTopArea;
			Vector2 pos = new Vector2(boundTop.min.x + (2.0f * boundTop.extents.x) * offsetTop8, boundTop.center.y);
			trTopTitle5.position = pos;
		}
		if (trPauseButton != null) {
			Bounds boundTop = GameDirector.Instance.playgroundSetting.boundTopArea;
			Vector2 pos = new Vector2(boundTop.min.x + (2.0f * boundTop.extents.x) * offsetTop9, boundTop.center.y);
			trPauseButton.position = pos;
		}
	}

}
