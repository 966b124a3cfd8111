/*
 * Runs the in-game bag dialog, where coins buy one of four stage items keyed by the product
 * strings "5_clear", "ball_double", "line_clear" and "all_clear". Each item button first asks the
 * stage whether the item is allowed, then tries ConsumeCoin with that key. On success the dialog
 * closes and the item is applied. On failure the shop dialog opens with the product's coin price
 * as its auto-close threshold, and the key is remembered so that the shop's AutoClosed event
 * replays the same button handler. The coin label is set once at Start and again on every
 * AssetChanged event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIGameBagDialog : MonoBehaviour {
	Transform _TextCoin;

	/// <summary>
	/// Product key stored by GoToShop and read by OnShopAutoClosed to choose which purchase to
	/// retry; it stays null until the first shop visit.
	/// </summary>
	string autoExecuteProduct;

	// Use this for initialization
	void Start () {
		// extract asset event.
		AssetUpdated();
		// Paired with the removal in OnDestroy, so a destroyed dialog stops receiving coin
		// updates.
		GameDirector.Instance.asset.AssetChanged += OnAssetChanged;
	}
	
	// Update is called once per frame
	void Update () {
		// Escape closes this dialog only when the dialog manager reports it, by GameObject name,
		// as the topmost dialog.
		if (Input.GetKeyDown(KeyCode.Escape) && GameDirector.Instance.dialogs.IsTopDialog(this.gameObject.name)) {
			OnClickButtonClose();
		}
	}
	/// <summary>
	/// Awake runs before Start, so _TextCoin is already cached when Start calls AssetUpdated.
	/// </summary>
	void Awake() {
		// adjust a camera.
		GetComponent<Canvas>().worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
		
		_TextCoin = transform.Find("TextCoin");
	}
	
	void OnDestroy() {
		GameDirector.Instance.asset.AssetChanged -= OnAssetChanged;
	}
	
	/// <summary>
	/// Interactability is computed only when the dialog becomes enabled, so it reflects the stage
	/// at opening and is not refreshed while the dialog stays open.
	/// </summary>
	void OnEnable() {
		transform.Find("ButtonItem1").GetComponent<Button>().interactable = GameDirector.Instance.stage.CheckBagRemove5();
		transform.Find("ButtonItem2").GetComponent<Button>().interactable = GameDirector.Instance.stage.CheckBagBallsX2();
		transform.Find("ButtonItem3").GetComponent<Button>().interactable = GameDirector.Instance.stage.CheckBagLineUp();
		transform.Find("ButtonItem4").GetComponent<Button>().interactable = GameDirector.Instance.stage.CheckBagAllClear();
	}
	public void OnClickButtonRemove5() {
		GameDirector.Instance.PlaySoundButtonClick();
		if (GameDirector.Instance.stage.CheckBagRemove5()) {
			// ConsumeCoin decides affordability; a false result leads to the shop rather than an
			// error.
			if (GameDirector.Instance.asset.ConsumeCoin("5_clear")) {
				// The dialog is hidden before the item is applied to the stage.
				Close ();
				GameDirector.Instance.stage.UseBagItem_Remove5();
			} else {
				// The product's shop price becomes the coin level at which the shop closes itself
				// and the purchase is retried.
				GoToShop("5_clear", Shop.Instance.GetCoinShopPrice("5_clear"));
				
			}
		}
	}
	public void OnClickButtonBallsX2() {
		GameDirector.Instance.PlaySoundButtonClick();
		if (GameDirector.Instance.stage.CheckBagBallsX2()) {
			if (GameDirector.Instance.asset.ConsumeCoin("ball_double")) {
				Close ();
				GameDirector.Instance.stage.UseBagItem_BallsX2();
			} else {
				GoToShop("ball_double", Shop.Instance.GetCoinShopPrice("ball_double"));
			}
		}
	}
	public void OnClickButtonLineUp() {
		GameDirector.Instance.PlaySoundButtonClick();
		if (GameDirector.Instance.stage.CheckBagLineUp()) {
			if (GameDirector.Instance.asset.ConsumeCoin("line_clear")) {
				Close ();
				GameDirector.Instance.stage.UseBagItem_LineUp();
			} else {
				GoToShop("line_clear", Shop.Instance.GetCoinShopPrice("line_clear"));
			}
		}
	}
	public void OnClickButtonAllClear() {
		GameDirector.Instance.PlaySoundButtonClick();
		if (GameDirector.Instance.stage.CheckBagAllClear()) {
			if (GameDirector.Instance.asset.ConsumeCoin("all_clear")) {
				Close ();
				GameDirector.Instance.stage.UseBagItem_AllClear();
			} else {
				GoToShop("all_clear", Shop.Instance.GetCoinShopPrice("all_clear"));
			}
		}
	}
	
	
	public void OnClickButtonClose() {
		GameDirector.Instance.PlaySoundButtonClick();
		Close ();
	}

	void Close() {
		GameDirector.Instance.dialogs.ShowGameDialog(this.gameObject.name, false);
	}
	/// <summary>
	/// Opens the shop, hands it the coin threshold and subscribes to its AutoClosed event; the
	/// handler is added on every call and is not removed here.
	/// </summary>
	void GoToShop(string product, int minimumCoinToAutoClose) {
		GameObject shopGameObject;
		UIGameShopDialog shop;
		
		shopGameObject = GameDirector.Instance.dialogs.ShowGameDialog("CanvasShopDialog", true);
		shop = shopGameObject.GetComponent<UIGameShopDialog>();
		shop.SetAutoClose(minimumCoinToAutoClose);
		shop.AutoClosed += this.OnShopAutoClosed;
		autoExecuteProduct = product;
	}
	/// <summary>
	/// Re-enters the matching click handler, which checks the stage and coins again; a null or
	/// unknown key matches no case and does nothing.
	/// </summary>
	void OnShopAutoClosed(object sender, System.EventArgs e) {
		switch (autoExecuteProduct) {
		case "5_clear": OnClickButtonRemove5(); break;
		case "ball_double": OnClickButtonBallsX2(); break;
		case "line_clear": OnClickButtonLineUp(); break;
		case "all_clear": OnClickButtonAllClear(); break;
		}
	}

	void OnAssetChanged(object sender, System.EventArgs e) {
		AssetUpdated();
	}
	void AssetUpdated() {
		// "n0" formats with group separators and no decimals, so 12345 shows as "12,345" under an
		// English culture.
		GameDirector.UpdateUIText (_TextCoin, GameDirector.Instance.asset.CoinRemained.ToString("n0"));
	}
}
