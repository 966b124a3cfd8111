/*
 * Hosts a roulette dialog. Setting rouletteKind finds the child Roulette, builds it for that kind,
 * shows the maximum prize as "X" plus its name, and starts a spin. Start stacks sorting orders
 * from the dialog canvas's own order: the wheel sprites sit at consecutive orders in hierarchy
 * sequence, with CanvasLastOrder and the arrow above them. Closing hides the dialog by name and
 * raises AutoClosed with the roulette's result event.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGameRoulette : MonoBehaviour {
	Roulette roulette;
	string _rouletteKind;

	// Use this for initialization
	void Start () {
		// With a base order of 20, the wheel sprites get 20, 21, 22 and so on, CanvasLastOrder
		// gets 25 and the arrow gets 30.
		int orderDelta = GetComponent<Canvas>().sortingOrder;

		// set roulette layer order
		if (roulette != null) {
			// roulette is set only by the rouletteKind setter, so wheel layering happens only if
			// the kind was assigned before Start runs.
			roulette.gameObject.GetComponent<Canvas>().sortingOrder = orderDelta;
			SpriteRenderer[] childRenderers = roulette.gameObject.GetComponentsInChildren<SpriteRenderer>();
			int i = 0;
			foreach (SpriteRenderer r in childRenderers) {
				r.sortingOrder = orderDelta + (i++);
			}
		}
		// set others.
		transform.Find("background").GetComponent<SpriteRenderer>().sortingOrder = orderDelta;
		transform.Find("CanvasLastOrder").GetComponent<Canvas>().sortingOrder = orderDelta + 5;
		transform.Find("Roulette_arrow").GetComponent<SpriteRenderer>().sortingOrder = orderDelta + 10;
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape) && GameDirector.Instance.dialogs.IsTopDialog(this.gameObject.name)) {
			OnClickButtonClose();
		}
	}

	public string rouletteKind {
		get {
			return _rouletteKind; 
		}
		set {
			_rouletteKind = value;

			// create roulette
			roulette = GetComponentInChildren<Roulette>();
			// Every assignment rebuilds the roulette for the new kind and spins it immediately.
			roulette.CreateRoulette(rouletteKind);
			
			// set max coin
			transform.Find("TopBox").Find("TextGold").GetComponent<Text>().text = ("X" + roulette.GetMaxName());

			// roulette run
			roulette.RunRoulette();
		}
	}

	void Awake() {
		// adjust a camera.
		GetComponent<Canvas>().worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
		// adjust ads.
		NativePlugins.Instance.LoadRectBannerAds(false);
	}
	public void OnClickButtonClose() {
		GameDirector.Instance.PlaySoundButtonClick();
		Close ();
		// The roulette's result event is forwarded to AutoClosed subscribers through
		// Close(EventArgs).
		Roulette r = GetComponentInChildren<Roulette>();
		Close (r.GetResultEvent());
	}
	public void OnClickButtonRun() {
		GameDirector.Instance.PlaySoundButtonClick();
		Roulette r = GetComponentInChildren<Roulette>();
		if (r != null) {
			r.RunRoulette();

		}
	}
	void Close() {
		GameDirector.Instance.dialogs.ShowGameDialog(this.gameObject.name, false);
	}
	public void SetRouletteStartAvailable(bool bAvailable) {
		transform.Find("CanvasLastOrder").Find("ButtonStart").GetComponent<Button>().interactable = bAvailable;
	}
	/// <summary>
	/// Hides the dialog and then notifies subscribers, so handlers run after the dialog is already
	/// hidden.
	/// </summary>
	public void Close(System.EventArgs e) {
		Close ();
		OnAutoClosed(e);
	}
	public event System.EventHandler AutoClosed;
	public virtual void OnAutoClosed(System.EventArgs e) {
		// Copying the delegate to a local before the null check avoids calling a handler list that
		// is emptied between the check and the call.
		System.EventHandler handler = AutoClosed;
		if (handler != null) {
			handler(this, e);
		}
	}
}
