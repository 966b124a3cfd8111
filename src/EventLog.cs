/*
 * Builds string-to-string parameter dictionaries for event logging: event name constants,
 * attribute keys, a default set describing the current user's progress and coin totals, and a
 * snapshot of the stage's bricks. Both static builders read shared state through
 * GameDirector.Instance, so GameDirector and its asset or stage must exist before either is
 * called. Each call returns a new dictionary, and the two builders use different keys.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Start and Update are empty, and the builders are static, so callers need no instance of this
/// component.
/// </summary>
public class EventLog : MonoBehaviour {

    /// <summary>
    /// 앱 시작.
    /// </summary>
    public const string EVENTLOG_APPSTART = "app_start";
    public const string EVENTLOG_LOGIN = "login";
    public const string EVENTLOG_LOGINFAIL = "login_fail";
    public const string EVENTLOG_REWARD_AD = "reward_ad";
    public const string EVENTLOG_REWARD_COIN = "reward_coin";
    public const string EVENTLOG_USE_SKILL = "use_skill";
    /// <summary>
    /// 새로운 스테이지 시작.
    /// </summary>
    public const string EVENTLOG_STAGE_BEGIN = "stage_beg";
    public const string EVENTLOG_STAGE_CONTINUE = "stage_continue";
    /// <summary>
    /// 스테이지 완료.
    /// </summary>
    public const string EVENTLOG_STAGE_END = "stage_end";

    public const string ATT_NAME_VERSION = "ver";
    public const string ATT_NAME_USERID = "user_id";
    public const string ATT_NAME_LV = "lv";
    public const string ATT_NAME_EXP = "exp";
    public const string ATT_NAME_CASH1 = "cash1";
    /// <summary>
    /// Coin attributes use the short keys rs1 to rs8, and the constant names tell which counter
    /// each key carries.
    /// </summary>
    public const string ATT_NAME_CoinConsumed = "rs1";
    public const string ATT_NAME_CoinFromGame = "rs2";
    public const string ATT_NAME_CoinFromGift = "rs3";
    public const string ATT_NAME_CoinFromAds = "rs4";
    public const string ATT_NAME_CoinFromStore = "rs5";
    public const string ATT_NAME_CoinFromD7 = "rs6";
    public const string ATT_NAME_CoinFromBrickAds = "rs7";
    public const string ATT_NAME_CoinFromAdmin = "rs8";
    public const string ATT_NAME_CLR1 = "clr1";
    public const string ATT_NAME_POSTBACK = "postback";
    public const string ATT_NAME_ADINFO = "ad_info";
    public const string ATT_NAME_SKILL_TYPE = "skill_type";
    public const string ATT_NAME_ID = "id";
    public const string ATT_NAME_TYPE = "type";
    public const string ATT_NAME_BALLCNT = "ball_cnt";
    public const string ATT_NAME_BRICKSTATE = "brick_stats";
    public const string ATT_NAME_BRICKSTATE_SUM = "brick_sum";
    public const string ATT_NAME_BRICKSTATE_CNT = "brick_cnt";
    public const string ATT_NAME_BRICKSTATE_SUM_B2 = "brick_sum_b2";
    public const string ATT_NAME_BRICKSTATE_CNT_B2 = "brick_cnt_b2";
    /// <summary>
    /// The ch_ keys repeat cash1 and rs1 to rs8 with a prefix, and GetDefaultParam does not fill
    /// them.
    /// </summary>
    public const string ATT_NAME_CHCASH1 = "ch_cash1";
    public const string ATT_NAME_CHCoinConsumed = "ch_rs1";
    public const string ATT_NAME_CHCoinFromGame = "ch_rs2";
    public const string ATT_NAME_CHCoinFromGift = "ch_rs3";
    public const string ATT_NAME_CHCoinFromAds = "ch_rs4";
    public const string ATT_NAME_CHCoinFromStore = "ch_rs5";
    public const string ATT_NAME_CHCoinFromD7 = "ch_rs6";
    public const string ATT_NAME_CHCoinFromBrickAds = "ch_rs7";
    public const string ATT_NAME_CHCoinFromAdmin = "ch_rs8";

    /// <summary>
    /// Sent as the ver value in every default parameter set.
    /// </summary>
    public const string ATT_VAL_VERSION = "1.0";

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// 현재 유저에 대한 기본 파라미터 생성
    /// </summary>
    public static Dictionary<string, string> GetDefaultParam()
    {
        // Every value below comes from this one asset object.
        UserAssets asset = GameDirector.Instance.asset;

        // Each key is added with Add, so adding the same constant twice here would throw
        // ArgumentException.
        Dictionary<string, string> param = new Dictionary<string, string>();

        // 버전
        param.Add(ATT_NAME_VERSION, ATT_VAL_VERSION);
        // 유저 아이디
        param.Add(ATT_NAME_USERID, asset.UserId);
        // 유저 레벨
        param.Add(ATT_NAME_LV, asset.MaxStage.ToString());
        // 유저 경험치
        param.Add(ATT_NAME_EXP, asset.MaxStage.ToString());
        // 잔여 재화
        param.Add(ATT_NAME_CASH1, asset.CoinRemained.ToString());
        // 소비 재화
        param.Add(ATT_NAME_CoinConsumed, asset.CoinConsumed.ToString());
        // 획득 게임 재화
        param.Add(ATT_NAME_CoinFromGame, asset.CoinFromGame.ToString());
        // 획득 선물 재화
        param.Add(ATT_NAME_CoinFromGift, asset.CoinFromGift.ToString());
        // 획득 광고 재화
        param.Add(ATT_NAME_CoinFromAds, asset.CoinFromAds.ToString());
        // 획득 상점 재화
        param.Add(ATT_NAME_CoinFromStore, asset.CoinFromStore.ToString());
        param.Add(ATT_NAME_CoinFromD7, asset.CoinFromD7.ToString());
        // 획득 블럭 광고 재화
        param.Add(ATT_NAME_CoinFromBrickAds, asset.CoinFromBrickAds.ToString());
        // 획득 지급 재화
        param.Add(ATT_NAME_CoinFromAdmin, asset.CoinFromAdmin.ToString());
        // 클리어 스테이지
        param.Add(ATT_NAME_CLR1, asset.MaxStage.ToString());
        // Every value is a string made with ToString, so the caller receives no numeric types.
        return param;
    }

    /// <summary>
    /// Snapshots the current stage's bricks as one JSON-style array string, plus counts and
    /// duration sums, both overall and for the bricks near the row limit.
    /// </summary>
    public static Dictionary<string, string> GetBrickState()
    {
        Dictionary<string, string> param = new Dictionary<string, string>();

        // cnt and sum cover every object tagged brick; cnt2 and sum2 cover only those in the last
        // three rows by x.
        int cnt = 0, sum = 0;
        int cnt2 = 0, sum2 = 0;

        // 스테이지의 블럭 모듬
        var blocks = GameDirector.Instance.stage.GetBrickState();

        // 블럭들에 대해 
        List<string> bricks = new List<string>();
        foreach (var kv in blocks)
        {
            // The entry's GeneralBrick component supplies the position, duration and tag.
            GeneralBrick item = kv.Value.GetComponent<GeneralBrick>();
            // Every field is written as a quoted string, numbers included; type turns any tag
            // other than brick into item, while item keeps the raw tag. Example: tag brick, x 2, y
            // 5, duration 3 gives {"x":"2","y":"5","duration":"3","type":"brick","item":"brick"}.
            string o = string.Format( "\"x\":\"{0}\",\"y\":\"{1}\",\"duration\":\"{2}\",\"type\":\"{3}\",\"item\":\"{4}\""
                 , item.x, item.y, item.duration, (item.tag == "brick" ? "brick" : "item"), item.tag);
            bricks.Add("{" + o + "}");

            // Entries tagged other than brick still appear in the list but add nothing to the
            // counts or sums.
            if (item.tag.Equals("brick"))
            {
                cnt++;
                sum += item.duration;

                // With countOfRows 10, any x of 7 or more qualifies, so these bricks are tallied
                // in both pairs of totals.
                if ( item.x >= GameDirector.Instance.playgroundSetting.countOfRows - 3 )
                {
                    cnt2++;
                    sum2 += item.duration;
                }
            }
        }
        // With no bricks, the array is [] and all four counts are 0.
        param.Add(ATT_NAME_BRICKSTATE, "[" + string.Join(",", bricks.ToArray()) + "]");
        param.Add(ATT_NAME_BRICKSTATE_CNT, cnt.ToString());
        param.Add(ATT_NAME_BRICKSTATE_SUM, sum.ToString());
        param.Add(ATT_NAME_BRICKSTATE_CNT_B2, cnt2.ToString());
        param.Add(ATT_NAME_BRICKSTATE_SUM_B2, sum2.ToString());
        return param;
    }
}
