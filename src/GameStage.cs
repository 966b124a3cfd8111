/*
 * Runs one brick-breaking game as a Unity component: it keeps the stage number, the ball count and
 * registries of live bricks and shot balls. Start calls StartGame, which resets everything and
 * calls GoNextStage; that coroutine moves every brick down, spawns a new row and checks whether a
 * normal brick reached the bottom. ShootBalls releases balls one at a time, and each ball reports
 * back through RemoveBall or BallReturnEnd; once no ball remains, CheckToGoNextStage starts the
 * next stage. Game over shows a one-time relay popup and then an end popup, whose close restarts
 * the game. Bag items remove bricks over time with bItemUsing set, and every state change is
 * broadcast through the three events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameStage : MonoBehaviour {
  public int _stage;
  /// <summary>
  /// The setter sends StageChanged with the old and new values even when they are equal, and copies
  /// the value into asset.CurrentStage first so listeners see the saved value already updated.
  /// </summary>
  private int stage
  {
    get
    {
      return _stage;
    }
    set
    {
      EventStageChanged arg = new EventStageChanged();
      arg.prevStage = _stage;
      arg.currentStage = value;

      _stage = value;
      if(GameDirector.Instance.asset != null)
      {
        GameDirector.Instance.asset.CurrentStage = _stage;
      }
      
      OnStageChanged(arg);
    }
  }

  public GameObject AllClearPref;

  public Sprite tut_hand;
  public Sprite tut_guideline;
  public RuntimeAnimatorController tut_aniController;
  /// <summary>
  /// -1 means no tutorial step has run yet; TutorialProgress stores the last step it accepted here.
  /// </summary>
  private int _tut_step = -1;
  private GameObject obj_tut_hand;
  private GameObject obj_tut_guideline;

  #region General

  // managed listeners
  public event System.EventHandler StateChanged;
  public event System.EventHandler StageChanged;
  public event System.EventHandler BallCountChanged;

  // state vars
  private bool bItemUsing; // use accumulated => stuck
  private bool _isBallDouble;
  /// <summary>
  /// Number of balls added by the last doubling, so the exact amount can be subtracted when
  /// doubling ends.
  /// </summary>
  private int _ballsDoubled;
  private bool _bShooting; // doesn't shooting finished
  private bool _bBallWaiting; //  doesn't return balls finished
  private bool _bFirstBallReturned;
  private bool _IsPaused;
  /// <summary>
  /// Time.timeScale saved on entering pause and put back on leaving it.
  /// </summary>
  private float _tempTimeScale;

  // string constants
  private const string TAG_BRICK = "brick";

  // Use this for initialization
  void Awake()
  {
    // Registers this component on the GameDirector singleton; OnDestroy removes the settings
    // subscription so the singleton keeps no handler to a destroyed stage.
    GameDirector.Instance.stage = this;
    GameDirector.Instance.SettingChanged += SettingChangedToGameStage;

    bVelocityMin = true;
    velocityOfBalls = MinVelocityOfBalls;

    // Later code reads asset without null checks (StartGame, stage setter guard aside), so a
    // throwaway UserAssets object is created when none exists.
    if(GameDirector.Instance.asset == null)
    {
      GameDirector.Instance.asset = (new GameObject("TemporaryUserAsset")).AddComponent<UserAssets>();
    }
  }

  void SettingChangedToGameStage(object sender, System.EventArgs e)
  {
    SettingsUpdated();
  }

  /// <summary>
  /// Any settings change restarts from stage 0 with one ball, then reapplies the ball radius, which
  /// also rebuilds the shooter.
  /// </summary>
  private void SettingsUpdated()
  {
    InitGame();
    this.setBallRadius(radiusOfBall);
  }

  void OnDestroy()
  {
    if (GameDirector.Instance != null) {
      GameDirector.Instance.SettingChanged -= SettingChangedToGameStage;
    }
  }

  /// <summary>
  /// Unity calls this in the editor when inspector values change, so edited radii and the chosen
  /// speed take effect on live objects.
  /// </summary>
  void OnValidate()
  {
    setBallRadius(radiusOfBall);
    setBrickRadius(radiusOfBrick);

    if (bVelocityMin)
    {
      velocityOfBalls = MinVelocityOfBalls;
    }
    else
    {
      velocityOfBalls = MaxVelocityOfBalls;
    }
  }

  void Start() {
    this.StartGame();
  }

  /// <summary>
  /// Order matters: InitGame first resets stage to 0, then the saved start stage minus one is
  /// loaded so that GoNextStage's increment lands on it; StartStage 5 gives stage 4 and then stage
  /// 5, while StartStage 0 or below gives 0 and then stage 1.
  /// </summary>
  private void StartGame()
  {
    this.InitGame();

    // init with saved progress
    stage = (GameDirector.Instance.asset.StartStage > 0)? GameDirector.Instance.asset.StartStage-1 : 0;
    // Overwrites the single ball InitGame set with the saved starting ball count.
    countOfBalls = GameDirector.Instance.asset.StartBalls;

    // next
    this.GoNextStage();

    // GoNextStage only increments after a 0.1 s wait, so stage is still the pre-increment value
    // here and id is logged as stage+1; is_jump is "1" whenever a saved start stage skipped ahead,
    // and the skip cost in coins is logged as a negative cash change.
    var param = EventLog.GetDefaultParam();
    param.Add("id", (stage+1).ToString());
    param.Add("is_jump", (stage == 0)?"0":"1");
    if (stage != 0) {
      int coins = GameDirector.Instance.asset.GetSkipCoin();
      param.Add("ch_cash1", (-1 * coins).ToString());
      param.Add("ch_rs1", coins.ToString());
    }
    Sway.trackEvent("stage_beg", param);
    Sway.trackTimedEventBegin("stage_end", null, true);
    Sway.trackTimedEventBegin("stage_continue", null, true);
  }

  /// <summary>
  /// Setting stage to 0 and countOfBalls to 1 here each raise their change events; the ball and
  /// brick objects are destroyed and the registries emptied before a new prefab look is chosen.
  /// </summary>
  public void InitGame()
  {
    // stage
    stage = 0;

    // init state; a doubled volley left unused ends with the game
    _isBallDouble = false;
    countOfBalls = 1;

    bShooting = false;
    bBallWaiting = false;

    // remove all balls
    RemoveAllBalls();

    // remove all bricks
    RemoveAllBricks();

    // random brick number
    brickIdx = UnityEngine.Random.Range(0, BrickPrefabs.Length);

    // random ball number
    int prevBallIdx = ballIdx;
    // Random.Range with ints excludes the upper bound, so a list of 3 prefabs yields 0, 1 or 2;
    // the shooter is only rebuilt when the index actually changes.
    ballIdx = UnityEngine.Random.Range(0, BallPrefabs.Length);
    if(ballIdx != prevBallIdx)
    {
      GameDirector.Instance.touchController.CreateShooter();
    }
  }

  /// <summary>
  /// Only objects tagged "brick" block the reward; rows that still hold only items count as
  /// cleared. While a bag item is running bItemUsing suppresses the reward, so item removals never
  /// pay the clear-all coin.
  /// </summary>
  void CheckAllClear()
  {
    if(AllClearPref == null)
    {
      return;
    }

    // normal bricks
    foreach(var brick in bricks)
    {
      if(brick.Value.tag == TAG_BRICK)
      {
        return;
      }
    }

    if(!bItemUsing)
    {
      GameDirector.Instance.CreatePrefUntil(AllClearPref, Vector2.zero, 2.0f);
      GameDirector.Instance.asset.EarnClearAllCoin();
    }
    
  }

  #endregion

  #region Stages

  /// <summary>
  /// The coroutine waits 0.1 s, resets the crash-sound sequence, increments the stage, reports
  /// stage achievements, hits queued bricks, moves every brick down, spawns a new row, and then
  /// tests for game over, in that order.
  /// </summary>
  public void GoNextStage()
  {
    StartCoroutine(_GoNextStage());
  }

  // next stage
  public IEnumerator _GoNextStage()
  {
    // move to safe area for bricks removal
    yield return new WaitForSeconds(0.1f);

    // init crash sound
    InitBrickCrashSound();
    
    // increase stage
    stage++;
    // The switch matches exact values only, so each achievement is reported when MaxStage equals
    // 10, 100, 777, 1000 or 10000 at this moment.
    switch(GameDirector.Instance.asset.MaxStage)
    {
    case 10:
      NativePlugins.Instance.ReportProgressWithGlobalID("achievementNewbie");
      break;
    case 100:
      NativePlugins.Instance.ReportProgressWithGlobalID("achievementSkilled");
      break;
    case 777:
      NativePlugins.Instance.ReportProgressWithGlobalID("achievementLucky777");
      break;
    case 1000:
      NativePlugins.Instance.ReportProgressWithGlobalID("achievementMaster");
      break;
    case 10000:
      NativePlugins.Instance.ReportProgressWithGlobalID("achievementChallenger");
      break;
    }

    // intercept brick
    foreach(int brickId in this.brickToRemove)
    {
      // Ids queued with RemoveBrickAtNextStage that are no longer registered are skipped; found
      // ones are hit with their full duration so they break outright.
      GameObject brick;
      if(this.bricks.TryGetValue(brickId, out brick))
      {
        var gb = brick.GetComponent<GeneralBrick>();
        gb.Hit(gb.duration);
      }
    }
    // Cleared after the loop so each queued id is processed at most once per stage.
    this.brickToRemove.Clear();

    // move down all bricks
    foreach (KeyValuePair<int, GameObject> item in bricks) {
      var brick = item.Value;
      var generalBrick = brick.GetComponent<GeneralBrick>();
      generalBrick.MoveDown();
    }

    // new
    GenerateBricks();

    // check if game end
    bool bGameEnd = false;
    // Items that reached the bottom are only collected here and hit after the scan finishes;
    // normal bricks there end the game instead.
    List<GeneralBrick> ItemToRemove = new List<GeneralBrick>();
    foreach (KeyValuePair<int, GameObject> item in bricks) {
      var obj = item.Value;
      var brick = obj.GetComponent<GeneralBrick>();

      Bounds boundEnd = new Bounds();
      Bounds boundBrick = obj.GetComponentInChildren<SpriteRenderer>().bounds;

      // The end zone spans from the full area's lower-left corner to the play area's right edge at
      // its bottom, i.e. the strip below the play area; any brick sprite touching it has reached
      // the end.
      boundEnd.SetMinMax(GameDirector.Instance.playgroundSetting.boundFullArea.min, 
                         new Vector2(GameDirector.Instance.playgroundSetting.boundPlayArea.max.x, GameDirector.Instance.playgroundSetting.boundPlayArea.min.y));
      if(boundEnd.Intersects(boundBrick))
      {
        // reached end
        if(brick.tag != TAG_BRICK)
        {
          ItemToRemove.Add(brick);
        }
        else
        {
          bGameEnd = true;
        }
      }
      
    }

    foreach(var brick in ItemToRemove)
    {
      brick.Hit(brick.duration);
    }

    // Step 2 runs before step 0 so a tutorial that was finished by step 1 gets its achievement
    // before the step 0 guard is checked again.
    TutorialProgress(2);
    TutorialProgress(0);

    // game over
    if (bGameEnd)
    {
      OnGameEnd();
    }
  }

  public void GetBall()
  {
    countOfBalls++;
  }

  /// <summary>
  /// Builds the guideline sprite and an animated hand. The hand child is placed at world (0, 0.5)
  /// while its parent is still at the origin, so after parenting and moving the parent to (0, -2.5)
  /// the hand sits at (0, -2.0).
  /// </summary>
  void TutorialStep0()
  {
    obj_tut_guideline = new GameObject();
    obj_tut_guideline.name = "obj_tut_guideline";
    SpriteRenderer sr_tut_guide = obj_tut_guideline.AddComponent<SpriteRenderer>();
    sr_tut_guide.sprite = tut_guideline;
    obj_tut_guideline.transform.position = new Vector2(0, -1.5f);
    
    obj_tut_hand = new GameObject();
    obj_tut_hand.name = "obj_tut_hand";
    GameObject obj_tut_hand_child = new GameObject();
    obj_tut_hand_child.name = "obj_tut_hand_child";
    SpriteRenderer sr_tut_hand = obj_tut_hand_child.AddComponent<SpriteRenderer>();
    sr_tut_hand.sprite = tut_hand;
    obj_tut_hand_child.transform.position = new Vector2(0, 0.5f);
    obj_tut_hand_child.transform.SetParent(obj_tut_hand.transform);

    obj_tut_hand.transform.position = new Vector2(0, -2.5f);
    Animator animator = obj_tut_hand.AddComponent<Animator>();
    animator.runtimeAnimatorController = tut_aniController;
  }

  public void TutorialProgress(int step)
  {
    // Step 1 ends the tutorial flag so the next row is random; step 2 still runs after it.
    if(GameDirector.Instance.asset.isTutorial || _tut_step == 1)
    {
      // Trace with the tutorial on: first stage, step 2 does nothing (last step -1) and step 0
      // shows the guide; step 1 from elsewhere removes it and clears isTutorial; next stage, step
      // 2 passes because the last step is 1 and reports the achievement, then step 0 is refused
      // since the flag is off and the last step is 2.
      if(step == 0)
      {
        TutorialStep0();
      }
      else if(step == 1)
      {
        if(_tut_step == 0)
        {
          if(obj_tut_hand != null) {
            Destroy(obj_tut_hand);
          }
          if(obj_tut_guideline != null) {
            Destroy(obj_tut_guideline);
          }
          GameDirector.Instance.asset.isTutorial = false;
        }
      }
      else if(step == 2)
      {
        if(_tut_step == 1)
        {
          GameDirector.Instance.asset.isTutorial = false;
          NativePlugins.Instance.ReportProgressWithGlobalID("achievementTutorial");
        }
        
      }

      _tut_step = step;
    }
    
  }

  #endregion

  #region GameEnd

  public AudioClip clipGameEnd;

  private bool IsEnableRelay = true;

  /// <summary>
  /// The first game over in a run offers the relay popup and disables it; a second game over in the
  /// same run goes straight to the end popup.
  /// </summary>
  void OnGameEnd()
  {
    GameDirector.Instance.PlaySound(clipGameEnd);

    if(IsEnableRelay)
    {
      IsEnableRelay = false;
      var dlg = GameDirector.Instance.dialogs.ShowGameDialog("CanvasPopupGameRelay", true);
      UIPopupRelay dlgContent = dlg.GetComponent<UIPopupRelay>();
      dlgContent.Closed += OnGameRelayClosed;
    }
    else
    {
      ShowGameEnd();
    }
  }

  void OnGameRelayClosed(object sender, System.EventArgs e)
  {
    // The cast expects the popup to close with EventArgAutoClosed; any other EventArgs type throws
    // InvalidCastException here.
    var arg = (UIPopupRelay.EventArgAutoClosed)e;
    if(arg.isRelay)
    {
      GameRelay();
    }
    else
    {
      ShowGameEnd();
    }
  }

  void ShowGameEnd()
  {
    var dlg = GameDirector.Instance.dialogs.ShowGameDialog("CanvasPopupGameEnd", true);
    UIPopupEnd dlgContent = dlg.GetComponent<UIPopupEnd>();
    dlgContent.Closed += OnGameEndClosed;
  }

  /// <summary>
  /// Logs the reached stage, without the +1 used at start, and marks a new record; re-enabling the
  /// relay before StartGame gives the new run its own relay.
  /// </summary>
  void OnGameEndClosed(object sender, System.EventArgs e)
  {
    var param = EventLog.GetDefaultParam();
    param.Add("id", stage.ToString());
    if(GameDirector.Instance.asset.IsNewRecord())
    {
      param.Add("first", "1");
    }
    param.Add("result", "gameover");
    param.Add("category", "normal");
    Sway.trackTimedEventEnd("stage_end", param);

    IsEnableRelay = true;
    StartGame();
  }

  void GameRelay()
  {
    StartCoroutine(_GameRelay());
  }

  IEnumerator _GameRelay()
  {
    var brickIds = new List<int>();
    
    foreach(var brick in bricks)
    {
      var b = brick.Value.GetComponent<GeneralBrick>();
      // Selects bricks whose x lies within one of countOfColumns-1; with 7 columns that is x of 6,
      // 7 or 8.
      if(b.x >= GameDirector.Instance.playgroundSetting.countOfColumns - 1 && b.x <= GameDirector.Instance.playgroundSetting.countOfColumns + 1)
      {
        brickIds.Add(brick.Key);
      }
    }

    // use accumulated item => don't let all clear
    bItemUsing = true;
    
    // Bricks are hit 0.25 s apart and ids already gone from the registry are skipped; when nothing
    // at all remains the stage may advance, subject to CheckToGoNextStage's own ball checks.
    for(int i=0; i<brickIds.Count; i++)
    {
      GameObject brickToRemove;
      if(this.bricks.TryGetValue(brickIds[i], out brickToRemove))
      {
        var gb = brickToRemove.GetComponent<GeneralBrick>();
        gb.Hit(gb.duration);
    
        yield return new WaitForSeconds(0.25f);
      }
    }

    bItemUsing = false;
    if(isAllClear())
    {
      CheckToGoNextStage();
    }
  }

  #endregion

  #region Items

  /// <summary>
  /// Turning it on adds the current count again: 5 balls become 10 with 5 remembered. Turning it
  /// off subtracts those 5, so a ball picked up in between is kept (11 becomes 6). Both paths go
  /// through countOfBalls and so raise BallCountChanged.
  /// </summary>
  public bool isBallDouble
  {
    get
    {
      return _isBallDouble;
    }

    private set
    {
      _isBallDouble = value;
      if(_isBallDouble)
      {
        _ballsDoubled = countOfBalls;
        countOfBalls = countOfBalls + _ballsDoubled;
      }
      else
      {
        countOfBalls = countOfBalls - _ballsDoubled;
      }
      
    }
  }

  /// <summary>
  /// Each of these flag setters raises OnStateChanged, so listeners learn about shooting, waiting
  /// and return changes even when the value did not change.
  /// </summary>
  bool bShooting 
  { 
    get 
    { 
      return _bShooting;
    } 
    set
    {
      _bShooting = value;
      OnStateChanged(System.EventArgs.Empty);
    }
  }

  bool bBallWaiting 
  { 
    get 
    { 
      return _bBallWaiting;
    } 
    set
    {
      _bBallWaiting = value;
      OnStateChanged(System.EventArgs.Empty);
    }
  }

  bool bFirstBallReturned 
  { 
    get 
    { 
      return _bFirstBallReturned;
    } 
    set
    {
      _bFirstBallReturned = value;
      OnStateChanged(System.EventArgs.Empty);
    }
  }

  #region Event

  public class EventBallCountChanged: System.EventArgs
  {
    public bool IsReadyToShoot;
    public int remainedCounts;
    public int ownedCounts;
  }

  public class EventStageChanged: System.EventArgs
  {
    public int prevStage;
    public int currentStage;
  }

  /// <summary>
  /// Every state change also sends BallCountChanged with the fresh ready flag and owned count;
  /// remainedCounts stays 0 in this event.
  /// </summary>
  public virtual void OnStateChanged(System.EventArgs e)
  {
    EventBallCountChanged ballEvent = new EventBallCountChanged();
    ballEvent.IsReadyToShoot = IsReadyToShoot();
    ballEvent.ownedCounts = _countOfBalls;
    OnBallCountChanged(ballEvent);

    System.EventHandler handler = StateChanged;
    if (handler != null) {
        handler(this, e);
    }
  }

  public virtual void OnStageChanged(System.EventArgs e)
  {
    System.EventHandler handler = StageChanged;
    if (handler != null) {
        handler(this, e);
    }
  }

  public virtual void OnBallCountChanged(System.EventArgs e)
  {
    System.EventHandler handler = BallCountChanged;
    if (handler != null) {
        handler(this, e);
    }
  }

  #endregion

  /// <summary>
  /// Shooting is allowed only when not paused, no volley is being released, no ball is still out
  /// and no dialog is open.
  /// </summary>
  public bool IsReadyToShoot()
  {
    return !IsPaused && !bShooting && !bBallWaiting && !GameDirector.Instance.dialogs.IsDlgShowing();
  }

  /// <summary>
  /// The opposite case for skipping: a volley is still running or balls are still out, with no
  /// pause or dialog.
  /// </summary>
  public bool IsReadyToSkipNext()
  {
    return !IsPaused && !GameDirector.Instance.dialogs.IsDlgShowing() && (bShooting || bBallWaiting);
  }

  public bool IsPaused 
  {
    get
    {
      return _IsPaused;
    } 
    
    private set
    {
      _IsPaused = value;
      OnStateChanged(System.EventArgs.Empty);
    }
  }

  public void SetPause(bool bPause)
  {
    if(bPause)
    {
      // The scale is saved only on the transition into pause, so pausing twice does not overwrite
      // the saved value with the 0 set below.
      if(IsPaused != bPause)
      {
        // only saved when pause is local event
        _tempTimeScale = Time.timeScale;
      }
      
      Time.timeScale = 0;
    }
    else
    {
      Time.timeScale = _tempTimeScale;
    }

    IsPaused = bPause;
  }

  public bool IsShooting()
  {
    return bShooting;
  }

  #region Bricks
  /// <summary>
  /// Returns the live registry, not a copy, so callers see and can alter the stage's own bricks.
  /// </summary>
  public Dictionary<int, GameObject> GetBrickState()
  {
    return bricks;
  }

  // brick pref
  public GameObject BrickPrefabSolo;
  public GameObject[] BrickPrefabs;
  private int brickIdx;

  // how bricks are generated
  //  [*][ ][ ][ ]
  //  [ ][ ][*][*]
  //  [ ][ ][ ][*]
  //  [*][*][*][ ]
  //  [ ][ ][*][ ]
  public float GEN_BRICK_PROB = 0.6f; // it's average rate.
  /// <summary>
  /// Cumulative thresholds for NewBrick's strength roll; the remainder after both gives a plain
  /// brick.
  /// </summary>
  public float BRICK_X2_PROB = 0.33f;
  public float BRICK_X15_PROB = 0.33f;
  public float BRICK_UNKNOWN_PROB = 0.1f;
  public float GEN_ITEMBALL_PROB = 0.5f; // it's average rate.
  public float GEN_ITEMETC_PROB = 0.5f; // it's average rate.

  public GameObject BrickItemBallPrefab;
  public GameObject BrickItemBouncePrefab;
  public GameObject BrickItemCoinPrefab;
  public GameObject BrickItemCrossPrefab;
  public GameObject BrickItemDoublePrefab;
  public GameObject BrickItemHolePrefab;
  public GameObject BrickItemRandomPrefab;
  public float ITEMETC_BOUNCE_PROB = 0.15f; 
  public float ITEMETC_CROSS_PROB = 0.15f;
  public float ITEMETC_DOUBLE_PROB = 0.15f;
  public float ITEMETC_HOLE_PROB = 0.15f;
  public float ITEMETC_RANDOM_PROB = 0.15f;
  /// <summary>
  /// While MaxStage is at or below this value, GenerateBricks and NewItemEtc switch to fixed easier
  /// probabilities.
  /// </summary>
  private const int PROB_CHANGE_BOUND = 30;

  // unknown brick
  public int unKnownBrickWhen = 20;

  // all bricks for destroy
  Dictionary<int, GameObject> bricks = new Dictionary<int, GameObject>();

  /// <summary>
  /// A column can hold only one thing: the item ball and the other item each take a column out of
  /// the list before bricks are rolled for the remaining columns. The tutorial instead always
  /// places one item ball in column 0 and a 1-hit brick in column 1.
  /// </summary>
  void GenerateBricks()
  {
    int countOfColumns = GameDirector.Instance.playgroundSetting.countOfColumns;
    List<int> columns = new List<int>();
    for(int i=0; i<countOfColumns; i++)
    {
      columns.Add(i);
    }

    if(GameDirector.Instance.asset.isTutorial)
    {
      NewItemBall(1, 0);
      NewBrick(1, 1, 1);
      return;
    }

    // item - ball
    if(Random.value < GEN_ITEMBALL_PROB)
    {
      // Random.value can be 1.0, so it is scaled by 0.99 to keep the index below Count: with 7
      // columns, 1.0 gives 6.93, truncated to 6.
      int randomIdx = columns[(int)(Random.value * 0.99f * columns.Count)];
      NewItemBall(1,randomIdx);
      columns.Remove(randomIdx);
    }
    
    // item - etc
    if(Random.value < GEN_ITEMETC_PROB)
    {
      int randomIdx = columns[(int)(Random.value * 0.99f * columns.Count)];
      NewItemEtc(1, randomIdx);
      columns.Remove(randomIdx);
    }

    float genBrickProb = GEN_BRICK_PROB;

    // Early in progress each column gets a brick with 0.3 instead of GEN_BRICK_PROB.
    if(GameDirector.Instance.asset.MaxStage <= PROB_CHANGE_BOUND)
    {
      genBrickProb = 0.3f;
    }

    // brick
    bool bGen = false;
    foreach(int i in columns)
    {
      if(Random.value < genBrickProb)
      {
        NewBrick(1, i);
        bGen = true;
      }
    }

    // generate at least one brick
    if(!bGen)
    {
      // If no column won its roll, one remaining column is forced to hold a brick.
      NewBrick(1, columns[(int)(Random.value * 0.99f * columns.Count)]);
    }
  }

  void NewItemBall(int x, int y)
  {
    Bounds b = GameDirector.Instance.playgroundSetting.getBoundsCell(x, y);
    var obj = Instantiate(BrickItemBallPrefab, (Vector2)b.center, Quaternion.identity);

    var brickComponent = obj.GetComponent<GeneralBrick>();
    brickComponent.x = x;
    brickComponent.y = y;
    bricks.Add(brickComponent.id, obj);
  }

  void NewItemEtc(int x, int y)
  {
    Bounds b = GameDirector.Instance.playgroundSetting.getBoundsCell(x, y);
    GameObject itemPref;

    // One roll is compared against running sums: with the default 0.15 each, bounce is below 0.15,
    // cross below 0.30, double below 0.45, hole below 0.60, random below 0.75, and coin takes the
    // rest up to 0.99.
    float prob = Random.value * 0.99f;

    float bounc_prob = ITEMETC_BOUNCE_PROB;
    float cross_prob = ITEMETC_CROSS_PROB;
    float double_prob = ITEMETC_DOUBLE_PROB;
    float hole_prob = ITEMETC_HOLE_PROB;
    float random_prob = ITEMETC_RANDOM_PROB;

    // Early on, hole drops to 0.05 and the others rise to 0.17, so the cutoffs become 0.17, 0.34,
    // 0.51, 0.56 and 0.73.
    if(GameDirector.Instance.asset.MaxStage <= PROB_CHANGE_BOUND)
    {
      bounc_prob = 0.17f;
      cross_prob = 0.17f;
      double_prob = 0.17f;
      hole_prob = 0.05f;
      random_prob = 0.17f;
    }

    if(prob < bounc_prob)
    {
      itemPref = BrickItemBouncePrefab;
    }
    else if(prob < bounc_prob + cross_prob )
    {
      itemPref = BrickItemCrossPrefab;
    }
    else if(prob < bounc_prob + cross_prob + double_prob)
    {
      itemPref = BrickItemDoublePrefab;
    }
    else if(prob < bounc_prob + cross_prob + double_prob + hole_prob)
    {
      itemPref = BrickItemHolePrefab;
    }
    else if(prob < bounc_prob + cross_prob + double_prob + hole_prob + random_prob)
    {
      itemPref = BrickItemRandomPrefab;
    }
    else
    {
      itemPref = BrickItemCoinPrefab;
    }


    var obj = Instantiate(itemPref, (Vector2)b.center, Quaternion.identity);

    var brickComponent = obj.GetComponent<GeneralBrick>();
    brickComponent.x = x;
    brickComponent.y = y;
    bricks.Add(brickComponent.id, obj);
  }

  /// <summary>
  /// A single assigned prefab overrides the per-game random choice from BrickPrefabs.
  /// </summary>
  public GameObject InstantiateBrick(Vector2 position)
  {
    GameObject obj;
    if(BrickPrefabSolo != null)
    {
      obj = Instantiate(BrickPrefabSolo, position, Quaternion.identity);
    }
    else
    {
      obj = Instantiate(BrickPrefabs[brickIdx], position, Quaternion.identity);
    }
    
    return obj;
  }

  void NewBrick(int x, int y, int duration=0)
  {
    Bounds b = GameDirector.Instance.playgroundSetting.getBoundsCell(x, y);
    var obj = InstantiateBrick(b.center);

    var brickComponent = obj.GetComponent<Brick>();
    brickComponent.x = x;
    brickComponent.y = y;
    // A duration of 0 or below means roll the strength from the stage, which has already been
    // incremented for the new row. At stage 5 this gives 10 hits (color 7), 7 hits (5 × 1.5
    // truncated, color 6) or 5 hits (color 4).
    if (duration <= 0) 
    {
      var prob = Random.value * 0.999f;
      if (prob < BRICK_X2_PROB)
      {
        brickComponent.duration = stage * 2;
        brickComponent.SetColorLevel(7);
      }
      else if (prob < BRICK_X2_PROB + BRICK_X15_PROB)
      {
        brickComponent.duration = (int)(stage * 1.5f);
        brickComponent.SetColorLevel(6);
      }
      else
      {
        brickComponent.duration = stage;
        brickComponent.SetColorLevel(4);
      }
    }
    else
    {
      brickComponent.duration = duration;
      brickComponent.SetColorLevel(4);
    }

    float prob_unknown = Random.value;
    // From stage unKnownBrickWhen on, a 10% roll (by default) marks the brick unknown and replaces
    // its duration, including an explicit one, with a random value up to twice the stage; 0 is
    // raised to 1.
    if(stage >= unKnownBrickWhen && prob_unknown < BRICK_UNKNOWN_PROB)
    {
      brickComponent.isUnKnown = true;
      int dur = (int)(Random.value * stage * 2f);
      brickComponent.duration = (dur == 0)? 1 : dur;
    }

    // Dictionary.Add throws on a repeated id, so every brick id must be unique.
    bricks.Add(brickComponent.id, obj);
  }

  /// <summary>
  /// Unknown ids are ignored; the clear-all check runs only when the removed object is a normal
  /// brick, not an item.
  /// </summary>
  public void RemoveBrick(int id)
  {
    GameObject rawbrick;
    if(bricks.TryGetValue(id, out rawbrick))
    {
      var item = rawbrick.GetComponent<GeneralBrick>();
      item.Remove();
      bricks.Remove(id);

      if(item.tag == TAG_BRICK)
      {
        // check all cleared
        CheckAllClear();
      }
    }
  }

  /// <summary>
  /// The id is resolved at the start of the next stage, after the current volley finishes.
  /// </summary>
  public void RemoveBrickAtNextStage(int id)
  {
    this.brickToRemove.Add(id);
  }
  
  public void RemoveAllBricks()
  {
    // remove all
    foreach(var item in bricks)
    {
      var rawbrick = item.Value;
      var brick = rawbrick.GetComponent<GeneralBrick>();
      brick.Remove();
    }

    // clear
    bricks.Clear();
  }

  #endregion

  #region Balls

  public int _countOfBalls = 1; // count of ball
  /// <summary>
  /// Every write sends BallCountChanged with the current ready flag; remainedCounts is left at 0
  /// here.
  /// </summary>
  public int countOfBalls
  {
    get { return _countOfBalls; }
    set
    {
      this._countOfBalls = value;
      
      EventBallCountChanged arg = new EventBallCountChanged();
      arg.IsReadyToShoot = IsReadyToShoot();
      arg.ownedCounts = _countOfBalls;
      OnBallCountChanged(arg);
    }
  }
  /// <summary>
  /// Holds either the minimum or maximum speed depending on bVelocityMin; the setters below and
  /// OnValidate keep it in step.
  /// </summary>
  public float velocityOfBalls { get; set ; } // velocity of shooted ball

  public float MinVelocityOfBalls = 14f;
  public float MaxVelocityOfBalls = 30f;

  public bool bVelocityMin { get; set; }

  // regeneration list
  List<int> brickToRemove = new List<int>();

  // for ball
  public GameObject BallPrefabSolo;
  public GameObject[] BallPrefabs;
  private int ballIdx;

  // shooted balls
  Dictionary<int, GameObject> ballsShooted = new Dictionary<int, GameObject>();

  private int _ballId;
  /// <summary>
  /// Each read increments the counter and returns it, so the first ball gets 1 and reading twice
  /// yields two ids. InitGame does not reset it, so ids keep rising across games.
  /// </summary>
  private int ballId
  {
    get {
      _ballId++;
      return _ballId;
    }
  }

  public float radiusOfBall = 0.3f;
  public float radiusOfBrick = 0.35f;

  public float interval = 0.5f;

  /// <summary>
  /// The count is snapshotted, so balls gained during the volley count only for the next one.
  /// </summary>
  public void ShootBalls(Vector2 position, Vector2 direction)
  {
    int cnt = countOfBalls;
    bShooting = true;
    bBallWaiting = true;
    StartCoroutine(ShootingBallOneByOne(cnt, this.interval, position, direction));
  }

  IEnumerator ShootingBallOneByOne(int cnt, float intervalTime, Vector2 position, Vector2 direction)
  {
    for(int i=0; i<cnt; i++)
    {
      // RemoveAllBalls clears bShooting, which ends a running volley at its next iteration.
      if(!bShooting)
      {
        break;
      }

      // generate balls
      CreateBall(position, direction);

      // The last ball clears bShooting before its event is sent; the player still can't shoot
      // because bBallWaiting stays set until every ball is back.
      if(i+1 == cnt)
      {
        bShooting = false;
      }

      // At maximum speed the gap between balls is halved, 0.5 s becoming 0.25 s.
      float _intervalTime = intervalTime;
      if(!bVelocityMin)
      {
        _intervalTime = intervalTime/2;
      }

      // info
      EventBallCountChanged arg = new EventBallCountChanged();
      // remainedCounts counts down per ball: a volley of 3 reports 2, 1, 0.
      arg.IsReadyToShoot = IsReadyToShoot();
      arg.remainedCounts = cnt-(i+1);
      arg.ownedCounts = _countOfBalls;
      OnBallCountChanged(arg);

      // continue after N seconds
      yield return new WaitForSeconds(_intervalTime);
    }

    // Doubling lasts for one volley; it is undone only after the wait that follows the last ball.
    if(isBallDouble)
    {
      isBallDouble = false;
    }
  }

  public GameObject InstantiateBall(Vector2 position)
  {
    GameObject obj;
    if(BallPrefabSolo != null)
    {
      obj = Instantiate(BallPrefabSolo, position, Quaternion.identity);
    }
    else
    {
      obj = Instantiate(BallPrefabs[ballIdx], position, Quaternion.identity);
    }
    
    // The shooting sound plays once per ball created.
    if(clipShooting != null)
    {
      GameDirector.Instance.PlaySound(clipShooting);
    }

    return obj;
  }

  public GameObject CreateBall(Vector2 position, Vector2 direction)
  {
    var obj = InstantiateBall(position);

    var ball = obj.GetComponent<BallMovement>();
    // ballId is read exactly once because each read advances the counter.
    ball.id = ballId;
    ball.radius = this.radiusOfBall;
    ball.setMovement(position, direction);

    ballsShooted.Add(ball.id, obj); 

    return obj;
  }
  
  /// <summary>
  /// Destroys the object if registered; the advance check runs even for an unknown id.
  /// </summary>
  public void RemoveBall(int id)
  {
    GameObject ball;
    if(ballsShooted.TryGetValue(id, out ball))
    {
      Destroy(ball);
      ballsShooted.Remove(id);
    }
        
    CheckToGoNextStage();
  }

  public void RemoveAllBalls()
  {
    // remove all
    foreach(var ball in ballsShooted)
    {
      Destroy(ball.Value);
    }
  
    // clear
    ballsShooted.Clear();
    // Clearing both flags also stops any running volley coroutine and raises state events.
    bShooting = false;
    bBallWaiting = false;
  }

  public Vector2 BallReturnStart(int ballId, Vector2 pos)
  {
    // The first ball back in a volley fixes where the shooter starts next; every later ball gets
    // that same position. The flag is reset in CheckToGoNextStage.
    if(!bFirstBallReturned)
    {
      bFirstBallReturned = true;
      GameDirector.Instance.touchController.guidePosStartFrom = pos;
    }

    return GameDirector.Instance.touchController.guidePosStartFrom;
  }

  public void BallReturnEnd(int ballId)
  {
    // Unlike RemoveBall this only unregisters the ball without destroying its object.
    if(ballsShooted.ContainsKey(ballId))
    {
      ballsShooted.Remove(ballId);
    }
    
    CheckToGoNextStage();
  }

  void CheckToGoNextStage()
  {
    // Advances only when no registered ball remains and the volley has released all its balls;
    // both flags are reset first so the next volley starts clean.
    if(ballsShooted.Count == 0 && !bShooting)
    {
      bFirstBallReturned = false;
      bBallWaiting = false;

      // it never comes up when the first call has been finished
      GoNextStage();
    }
  }

  #endregion

  #region Item Use

  /// <summary>
  /// Counts items as well as bricks; isBricksClear below looks only at objects tagged "brick".
  /// </summary>
  bool isAllClear()
  {
    return bricks.Count == 0;
  }

  bool isBricksClear()
  {
    foreach (KeyValuePair<int, GameObject> item in bricks) {
      var obj = item.Value;
      if(obj.tag == TAG_BRICK)
      {
        return false;
      }
    }

    return true;
  }

  /// <summary>
  /// The Check methods say whether a bag item may be used: removal items need a normal brick left,
  /// LineUp needs any object, and doubling needs it not to be active already.
  /// </summary>
  public bool CheckBagRemove5()
  {
    return !isBricksClear();
  }

  public void UseBagItem_Remove5()
  { 
    NativePlugins.Instance.ReportProgressWithGlobalID("achievement1stItem");
    StartCoroutine(_UseBagItem_Remove5());
  }

  /// <summary>
  /// Collects every normal brick, keeps at most five chosen at random, then hits each 0.25 s apart
  /// with bItemUsing set so no clear-all reward is paid.
  /// </summary>
  IEnumerator _UseBagItem_Remove5()
  {
    var brickIds = new List<int>();
    
    foreach(var brick in bricks)
    {
      if(brick.Value.tag == TAG_BRICK)
      {
        brickIds.Add(brick.Key);
      }
    }

    // Random removals shrink the list to five bricks; five or fewer leaves it unchanged.
    while(brickIds.Count > 5)
    {
      // Random.Range with ints excludes Count, so every removal hits a valid index.
      brickIds.RemoveAt(UnityEngine.Random.Range(0, brickIds.Count));
    }

    // use accumulated item => don't let all clear
    bItemUsing = true;

    for(int i=0; i<brickIds.Count; i++)
    {
      GameObject brickToRemove;
      if(this.bricks.TryGetValue(brickIds[i], out brickToRemove))
      {
        var brick = brickToRemove.GetComponent<Brick>();
        brick.Hit(brick.duration);
    
        yield return new WaitForSeconds(0.25f);
      }
    }

    bItemUsing = false;
  }

  public bool CheckBagBallsX2()
  {
    return !isBallDouble;
  }

  /// <summary>
  /// The achievement is reported only when doubling is actually switched on.
  /// </summary>
  public void UseBagItem_BallsX2()
  {
    if(!isBallDouble)
    {
      NativePlugins.Instance.ReportProgressWithGlobalID("achievement1stItem");
      this.isBallDouble = true;
    }
  }

  public bool CheckBagLineUp()
  {
    return !isAllClear();
  }

  public void UseBagItem_LineUp()
  { 
    NativePlugins.Instance.ReportProgressWithGlobalID("achievement1stItem");
    StartCoroutine(_UseBagItem_LineUp());
  }

  IEnumerator _UseBagItem_LineUp()
  {
    var brickIds = new List<int>();

    // Objects with x of 1 or less are collected for removal, and every object's x, collected or
    // not, is reduced by one: x 1 becomes 0, x 3 becomes 2.
    foreach(var brick in bricks)
    {
      var b = brick.Value.GetComponent<GeneralBrick>();
      if(b.x <= 1)
      {
        brickIds.Add(brick.Key);
      }
      
      // move to lower
      b.x--;
    }

    // use accumulated item => don't let all clear
    bItemUsing = true;

    for(int i=0; i<brickIds.Count; i++)
    {
      GameObject brickToRemove;
      if(this.bricks.TryGetValue(brickIds[i], out brickToRemove))
      {
        var brick = brickToRemove.GetComponent<GeneralBrick>();

        // remove all bricks 
        // items are passed to next stage
        brick.Hit(brick.duration);
    
        yield return new WaitForSeconds(0.25f);
      }
    }

    bItemUsing = false;

    // all clear ? remove all brick, next stage
    if(isAllClear())
    {
      CheckToGoNextStage();
    }
  }

  public bool CheckBagAllClear()
  {
    return !isBricksClear();
  }

  public void UseBagItem_AllClear()
  {
    NativePlugins.Instance.ReportProgressWithGlobalID("achievement1stItem");
    StartCoroutine(_UseBagItem_AllClear());
  }

  /// <summary>
  /// Hits every normal brick 0.25 s apart; items stay, and the stage advances afterwards only if
  /// nothing at all is left.
  /// </summary>
  IEnumerator _UseBagItem_AllClear()
  {
    var brickIds = new List<int>();
    
    foreach(var brick in bricks)
    {
      if(brick.Value.tag == TAG_BRICK)
      {
        brickIds.Add(brick.Key);
      }
    }

    // use accumulated item => don't let all clear
    bItemUsing = true;

    for(int i=0; i<brickIds.Count; i++)
    {
      GameObject brickToRemove;
      if(this.bricks.TryGetValue(brickIds[i], out brickToRemove))
      {
        var brick = brickToRemove.GetComponent<GeneralBrick>();
        brick.Hit(brick.duration);
    
        yield return new WaitForSeconds(0.25f);
      }
    }

    bItemUsing = false;

    // all clear ? remove all brick, next stage
    if(isAllClear())
    {
      CheckToGoNextStage();
    }
  }

  #endregion

  #endregion

  #region Sound

  public AudioClip clipShooting;
  public List<AudioClip> soundBrickCrash = new List<AudioClip>();
  int soundBrickCrashIdx;

  void InitBrickCrashSound()
  {
    soundBrickCrashIdx = 0;
  }

  /// <summary>
  /// Returns successive clips within a stage and then repeats the last one: with 3 clips the calls
  /// give 0, 1, 2, 2, 2 until InitBrickCrashSound resets it. The list needs at least one clip or
  /// indexing throws.
  /// </summary>
  public AudioClip GetBrickCrashSound()
  {
    int retIdx = soundBrickCrashIdx;
    if(soundBrickCrashIdx < soundBrickCrash.Count-1)
    {
      soundBrickCrashIdx++;
    }

    return soundBrickCrash[retIdx];
  }

  #endregion

  #region Setting Apply

  public void setBalls(int balls)
  {
    this.countOfBalls = balls;
  }

  /// <summary>
  /// Both speed setters reapply whichever speed bVelocityMin currently selects, so changing the
  /// inactive one has no visible effect until it is chosen.
  /// </summary>
  public void setMinV(float v)
  {
    this.MinVelocityOfBalls = v;
    if (bVelocityMin)
    {
      velocityOfBalls = MinVelocityOfBalls;
    }
    else
    {
      velocityOfBalls = MaxVelocityOfBalls;
    }
  }

  public void setMaxV(float v)
  {
    this.MaxVelocityOfBalls = v;
    if (bVelocityMin)
    {
      velocityOfBalls = MinVelocityOfBalls;
    }
    else
    {
      velocityOfBalls = MaxVelocityOfBalls;
    }
  }

  /// <summary>
  /// Also called from OnValidate in the editor, hence the null checks before rebuilding the
  /// shooter.
  /// </summary>
  public void setBallRadius(float val)
  {
    radiusOfBall = val;

    // apply to existed balls
    GameObject[] balls = GameObject.FindGameObjectsWithTag("ball");
    foreach (GameObject ball in balls) {
      BallMovement b = ball.GetComponent<BallMovement>();
      b.radius = radiusOfBall;
    }

    // apply to shooter of master ball
    if(GameDirector.Instance != null && GameDirector.Instance.touchController != null)
    {
      GameDirector.Instance.touchController.CreateShooter();
    }
  }

  public void setBrickRadius(float val)
  {
    radiusOfBrick = val;

    // apply to existed bricks
    GameObject[] brickObjects = GameObject.FindGameObjectsWithTag("brick");
    // Only objects tagged "brick" are resized, so items keep their size.
    foreach (GameObject brickObject in brickObjects) {
      Brick b = brickObject.GetComponent<Brick>();
      b.SetRelativeRadiusToReal(radiusOfBrick);
    }
  }

  // timer
  public void setShootInterval(float val)
  {
    interval = val;
  }

  // Max Stage
  public void setStage(int val)
  {
    // Writes the backing field directly, so no StageChanged event is raised and asset.CurrentStage
    // is not updated; the next stage increment starts from this value.
    _stage = val;
  }

  // prob - new brick appears
  public void setProbGenBrick(float val)
  {
    GEN_BRICK_PROB = val;
  }

  public void setProb2xBrick(float val)
  {
    BRICK_X2_PROB = val;
  }

  public void setProb15xBrick(float val)
  {
    BRICK_X15_PROB = val;
  }

  #endregion
}
