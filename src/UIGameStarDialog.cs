/*
 * A five-star rating popup. Tapping star buttons sets a rating from 1 to 5, and tapping the
 * current top star clears it. Confirm opens the store page only at five stars. Any way of closing
 * marks the popup as shown in the asset state. It hides the rect banner when it wakes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGameStarDialog: MonoBehaviour {
    int ratingNum;

    readonly string star_off_path = "v3/별점 소스/별_1";
    readonly string star_on_path = "v3/별점 소스/별";

    readonly string rating_url = "https://play.google.com/store/apps/details?id=com.obtetro.bbb";

	public UIGameStarDialog() {

	}

    void Start() {


	}

    void Update() {
        if(Input.GetKeyDown(KeyCode.Escape) && GameDirector.Instance.dialogs.IsTopDialog(this.gameObject.name)) {
            OnClickButtonClose();
        }
	}

    void Awake() {
        this.GetComponent<Canvas>().worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
        NativePlugins.Instance.HideRectBannerAds();
    }

    void OnEnable() {

    }

   public void OnClickButtonConfirm() {
        GameDirector.Instance.PlaySoundButtonClick();

        Debug.Log("ratingNum : " + ratingNum);

        //별점 5개 선택시 구글 스토어로 이동
        if(ratingNum == 5) {
			Application.OpenURL (rating_url);
        }

        Close();
    }

    public void OnClickButtonClose() {
        GameDirector.Instance.PlaySoundButtonClick();

        Close();
    }

    /// <summary>
    /// id is zero-based. If the rating is 3 and star id 2 is tapped, isAllOff is true, every star
    /// goes off and ratingNum ends at 0. Tapping id 4 sets ratingNum to 5 and lights all five
    /// stars.
    /// </summary>
    public void OnClickButtonStar(int id) {
        GameDirector.Instance.PlaySoundButtonClick();

        bool isAllOff = false;
        if(id+1 == ratingNum) {
            isAllOff = true;
        }

        setStar(id, isAllOff);

        if(isAllOff) {
            // setStar always stores id+1, so the rating has to be cleared here, after that call.
            ratingNum = 0;
        }
    }

    /// <summary>
    /// The five children must be named ButtonStar1 to ButtonStar5, or Find returns null and the
    /// GetComponent call fails. Each star is set to off first, then set to on if it lies within the
    /// rating.
    /// </summary>
    void setStar(int  id, bool isAllOff) {
        int count = 5;
        ratingNum = id + 1;

        Sprite star_off = Resources.Load<Sprite>(star_off_path);
        Sprite star_on = Resources.Load<Sprite>(star_on_path);

        for(int i = 1; i <= count; i ++) {
            transform.Find("ButtonStar"+i).GetComponent<Image>().sprite = star_off;
            if(i <= ratingNum && isAllOff == false) {
                transform.Find("ButtonStar"+i).GetComponent<Image>().sprite = star_on;
            }
        }
    }

    void Close() {
        // The flag is set before hiding. UIMain.Start reads it so it does not open this popup
        // again.
        GameDirector.Instance.asset.isShowStarPopup = true;
		GameDirector.Instance.dialogs.ShowGameDialog(this.gameObject.name, false);
    }
}
