/*
 * An exit-confirmation popup. Confirming logs the stage as abandoned, saves user data, waits a
 * second and quits the application. Cancelling only hides the dialog.
 */
using UnityEngine;
using System.Collections;

public class UIPopupExit : MonoBehaviour {
	void Awake () {
		GetComponent<Canvas> ().worldCamera = GameObject.Find ("Main Camera").GetComponent<Camera> ();

        NativePlugins.Instance.ShowRectBannerAds();
	}
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && GameDirector.Instance.dialogs.IsTopDialog(this.gameObject.name))
		{
			OnClickClose ();
		}
	}
	void OnDestroy () {
	}
	/*
	* On Button Click
	*/
    // ExitGame
    public void OnClickExitConfirm()
    {
        // The analytics call is wrapped so a failure while building the log is written to the
        // console and never stops the quit.
        try
        {
            var data = EventLog.GetDefaultParam();
            data.Add("id", GameDirector.Instance.stage._stage.ToString());
            data.Add("result", "abandon");
            data.Add("category", "normal");
            Sway.trackTimedEventEnd("stage_end", data);
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
        }
        GameDirector.Instance.PlaySoundButtonClick();
        this.StartCoroutine(Quit());
    }

    private IEnumerator Quit()
    {
        // Save only starts a background thread, so its result means a save began. The one-second
        // wait gives that thread time to finish before the process quits.
        bool bSave = GameDirector.Instance.asset.Save();
        yield return new WaitForSeconds(1.0f);
        if (!bSave) Debug.Log("Lost UserData... ");
        else Debug.Log("Save UserData completed");
        Application.Quit();
    }
    // don't exit from game
    public void OnClickClose()
    {
        NativePlugins.Instance.LoadRectBannerAds(false);
        GameDirector.Instance.PlaySoundButtonClick();
        GameDirector.Instance.dialogs.ShowGameDialog(this.name, false);
    }
}
