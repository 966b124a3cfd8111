/*
 * Coin item: each ball leaving it deals full-duration damage, and the coins are credited once.
 */
using UnityEngine;

public class BrickItemCoin : GeneralBrick {
	public int coins = 1;
	private bool bEarn = false;

	public BrickItemCoin() {
		duration = 1;
		canvasName = "CanvasItem";
	}

	void Awake() {
		base.Awake();
		tag = "it_coin";
	}

	void Start () {
		ChangeNotation(string.Empty);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnCollisionExit2D(Collision2D coll) {
		if(coll.gameObject.tag == "ball") {
			Hit(duration);
			// Several balls can exit; bEarn stops a second credit.
			if(!bEarn) {
				bEarn = true;
				GameDirector.Instance.asset.EarnCoinItem(coins);
			}
		}
	}
}
