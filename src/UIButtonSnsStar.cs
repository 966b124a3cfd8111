/*
 * Makes one button act as either a social-share or a rating button. CheckButtonState chooses the
 * type from the saved asset flags, shows or hides the coin reward icon and text, then calls
 * setImage to apply the matching sprite loaded from Resources.
 */
using UnityEngine;

public class UIButtonSnsStar : MonoBehaviour {
    public readonly string SNS = "sns";
    public readonly string STAR = "star";

    private readonly string star_path = "v3/rating";
    private readonly string sns_path = "v3/facebook";

    public string ButtonType { get; private set;}

    // Use this for initialization
    void Start () {
        CheckButtonState();
    }

    public void CheckButtonState()
    {
        // Once the star popup has been shown, the button is always SNS; otherwise
        // Random.Range(0,2) yields 0 or 1, giving each type about half the time.
        if(GameDirector.Instance.asset.isShowStarPopup == true)
        {
            ButtonType = SNS;
        }
        else
        {
            int num = Random.Range(0,2);
            if(num < 1)
            {ButtonType = SNS;
            }
            else
            {ButtonType = STAR;
            }
        }

        // isGetReward 소셜 공유 여부에 따라 txt 보이기/가리기
        if(ButtonType == SNS)
        {
            // The coin hint is visible only for an SNS button whose share reward has not been
            // collected.
            if(GameDirector.Instance.asset.isGetRewardFacebook == true)
            {
                transform.Find("ImageCoinSNS").gameObject.SetActive(false);
                transform.Find("TextCoinSNS").gameObject.SetActive(false);
            }
            else
            {
                transform.Find("ImageCoinSNS").gameObject.SetActive(true);
                transform.Find("TextCoinSNS").gameObject.SetActive(true);
            }
        }
        else
        {
            transform.Find("ImageCoinSNS").gameObject.SetActive(false);
            transform.Find("TextCoinSNS").gameObject.SetActive(false);
        }

        setImage();  // Sns or Star... 출력
    }

    // Update is called once per frame
    void Update () {
	
	}

    /// <summary>
    /// Loads both sprites on every call; if a load returns null, the Image gets no sprite.
    /// </summary>
    void setImage()
    {
        Sprite star_sprite = Resources.Load<Sprite>(star_path);
        Sprite sns_sprite = Resources.Load<Sprite>(sns_path);

        if (ButtonType == STAR) 
        {
            this.GetComponent<UnityEngine.UI.Image>().sprite = star_sprite;
        }
        else if(ButtonType == SNS)
        {
            this.GetComponent<UnityEngine.UI.Image>().sprite = sns_sprite;
        }
    }
}
