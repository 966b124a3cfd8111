using UnityEngine;
using UnityEngine.UI;

public class UIGameSettingChange : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Test buttons: one adds 100 coins, the other sets coins to zero; both do nothing without an
	/// asset object.
	/// </summary>
	public void OnClickButton_ADMINCOIN() {
		if (GameDirector.Instance.asset != null) {
			GameDirector.Instance.asset.AdminCoin(100);
		}
	}
	public void OnClickButton_ADMINCOINSET0() {
		if (GameDirector.Instance.asset != null) {
			GameDirector.Instance.asset.AdminCoinSet0();
		}
	}
}
