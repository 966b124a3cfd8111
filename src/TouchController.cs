/*
 * Turns a mouse or touch drag inside the play area into an aim direction, draws a guide line for
 * it, and fires the stage's balls on release. A press records the shooter position as the aim
 * origin; each Update while dragging computes a damped pointer position, may lock the aim after
 * the pointer holds still, clamps the direction away from horizontal, and rebuilds the guide only
 * when the direction changes. The release shoots with the direction and position stored at the
 * last guide rebuild. Settings changes raised by GameDirector move the shooter to the configured
 * launch point.
 */
using UnityEngine;
using System.Linq;

public class TouchController : MonoBehaviour {
    private Vector2 dragPosStart = Constants.POS_SHOOT_STARTING;
    private Vector2 dragPosEnd = Constants.POS_SHOOT_STARTING;
    private Vector2 dragPosMoving = Constants.POS_SHOOT_STARTING;
    public Vector2 dragPosMovingFirst;
    /// <summary>
    /// Owns the preview; InitGuide resets it before each MakeGuide.
    /// </summary>
    private GuideLine guideline = new GuideLine();
    public float angleOfShootLimit = 10;            // angle limit to shoot ( degree)
    public float lengthOfGuide = 10;
    /// <summary>
    /// Bounce count passed to MakeGuide.
    /// </summary>
    public int numberOfGuideBound = 3;
    
    private Vector2 _guidePosStartFrom;
    public Vector2 guidePosStartFrom {
        get { return _guidePosStartFrom;}
        // Moving the launch point also moves the existing shooter there and clears its rotation.
        set
        {
            _guidePosStartFrom = value;
            if(shooter != null) {
                shooter.transform.position = value;
                shooter.transform.rotation = Quaternion.identity;
            }
        }
    }
    
    private bool bDragging = false;
    private Vector2 directionPrev;
    private Vector2 shootDirection;
    private Vector2 shootPosition; 
    /// <summary>
    /// Aim point captured when the lock engages; used as the aim while isGuideFixed is true.
    /// </summary>
    private Vector2 fix_dragPos;
    /// <summary>
    /// Seconds the damped pointer has stayed exactly still; capped at fix_limitTime once the aim
    /// locks.
    /// </summary>
    private float fix_dragTime = 0;
    public bool isGuideFixed = false;
    public float fix_limitTime = 2.0f; 
    /// <summary>
    /// Blend weight toward the live pointer: 1 follows it directly, 0.5 uses the midpoint between
    /// the press point and the pointer.
    /// </summary>
    public float moveSensitive = 0.5f;  // 0 ~ 1
    private const float fix_freeAngle = 20;              // fix이후 움직일수 있는 최소각도
    
    private void Awake()
    {
        GameDirector.Instance.touchController = this;
        // Subscribed here and removed in OnDestroy, so the director stops calling this handler
        // once the controller is destroyed.
        GameDirector.Instance.SettingChanged += new System.EventHandler(SettingChangedToTouchCountroller); 
    }

    public void CreateShooter()
    {
        CreateShooter(guidePosStartFrom);
    }
    
    /// <summary>
    /// Replaces any existing shooter with a fresh ball from the stage at position.
    /// </summary>
    public void CreateShooter(Vector2 position)      
    {
        if(shooter != null)
        {
            Destroy(shooter);
        }
        this.shooter = GameDirector.Instance.stage.InstantiateBall(position);
    }
    
    
    private float guidelineTimeGap = 0;
    public GameObject shooter { get; set; }
	
	// Use this for initialization
	void Start () {
        // CreateShooter runs before UpdateSettings, so the ball is first created at the default
        // guidePosStartFrom and then moved by its setter to the configured launch point.
        CreateShooter();
        UpdateSettings();
	}

    private void UpdateSettings()
    {
        guidePosStartFrom = GameDirector.Instance.playgroundSetting.boundInitShoot.center;
    }

	private void SettingChangedToTouchCountroller(object sender, System.EventArgs e)
    {
        UpdateSettings();
    }

    private void OnDestroy()
    {
        if(GameDirector.Instance != null)
        {
            // A new delegate for the same method and target compares equal, so this removes the
            // handler added in Awake.
            GameDirector.Instance.SettingChanged -= new System.EventHandler(SettingChangedToTouchCountroller);
        }
    }

	void Update()
	{
        if (bDragging == true)
        {
            Vector2 v = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            
            //out test
            if(!GameDirector.Instance.playgroundSetting.boundFullArea.Contains(v))
            {
                // Leaving the play area cancels the drag and its aim lock, and the later release
                // then fires nothing.
                bDragging = false;
                isGuideFixed = false;
                return;
            }
            
            //moving v
            if(moveSensitive < 1)
                v = Vector2.Lerp(dragPosMovingFirst, v, moveSensitive);
            
            //---	
            if (isGuideFixed == false)
            {
                // Exact equality means any pointer movement resets the hold timer; with
                // fix_limitTime 2 the aim locks after two seconds without movement.
                if (dragPosMoving == v)
                {
                    fix_dragTime += Time.deltaTime;
                    if (fix_dragTime >= fix_limitTime)
                    {
                        isGuideFixed = true;
                        fix_dragTime = fix_limitTime;
                        fix_dragPos = dragPosMoving;
                    }
                }
                else
                {
                    dragPosMoving = v;
                    fix_dragTime = 0;
                }
            }
            else
            {
                // While locked, the aim is held unless the pointer's direction from the origin
                // turns at least fix_freeAngle (20 degrees) away from the locked one, which
                // unlocks it and restarts the hold timer.
                float fixedAngle = Vector2.Angle(v - dragPosStart, fix_dragPos - dragPosStart);
                if (Mathf.Abs(fixedAngle) >= fix_freeAngle)
                {
                    isGuideFixed = false;
                    dragPosMoving = v;
                    fix_dragTime = 0;
                }
                else
                {
                    dragPosMoving = fix_dragPos;
                }
            }
            
            //---
            Vector2 direction = Vector3.Normalize(dragPosMoving - dragPosStart);
            Vector2 dirOrthogonal = Vector2.up;
            Vector3 cross = Vector3.Cross(dirOrthogonal, direction);
            float angle = Vector3.Angle(dirOrthogonal, direction);
            float degree = 0.0f;
            // Clamps the aim to at most 90 - angleOfShootLimit degrees from straight up: with a
            // limit of 10, an aim 85 degrees from up gives degree 5 and is turned back to 80, and
            // an aim 120 degrees from up is turned by 40 to 80. cross.z is negative when the aim
            // points right, and its sign picks the rotation axis so the turn always goes toward
            // up.
            if (angle > 90 - angleOfShootLimit)
            {
                degree = angle - (90 - angleOfShootLimit);
                if (cross.z >= 0)
                {
                    direction = Quaternion.AngleAxis(degree, Vector3.back) * direction;
                }
                else
                {
                    direction = Quaternion.AngleAxis(degree, Vector3.forward) * direction;
                }
            }
            direction.Normalize();
            
            //--- guideline
            if (object.Equals(direction, directionPrev) == true)
            {
            }
            else
            {
                // The guide, shootDirection and shootPosition are updated only when the clamped
                // direction differs from the previous one, so the release fires with the values
                // from the last rebuild.
                guideline.InitGuide();
                if (shooter != null)
                {
                    BallMovement movement = shooter.GetComponent<BallMovement>();
					guideline.MakeGuide(guidePosStartFrom, movement.radius, direction, lengthOfGuide * GameDirector.Instance.playgroundSetting.lengthOfCell, numberOfGuideBound);
                }
                directionPrev = direction;
                shootDirection = direction;
                shootPosition = guidePosStartFrom;
            }
            // The argument is the hold progress from 0 to 1, reaching 1 when the aim locks.
            if (guideline.isMakeGuidance == false)
                guideline.DrawGuide(fix_dragTime / fix_limitTime);
        }

        if (Input.GetMouseButtonDown(0))
        {
            // A press while the stage is not ready, or outside the play area, starts no drag.
            if(GameDirector.Instance.stage.IsReadyToShoot() == false) return;
            
            Vector2 v = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            if(!GameDirector.Instance.playgroundSetting.boundFullArea.Contains(v)) return;
            
            // The aim origin is the launch point, not the press point; the press point only
            // anchors the damping.
            dragPosStart = guidePosStartFrom;
            dragPosMovingFirst = v;
            bDragging = true;
            
            GameDirector.Instance.stage.TutorialProgress(1);
        }
        else if (Input.GetMouseButtonUp(0))
        {
            // Releasing without an active drag, or while the stage is not ready, only clears the
            // drag flag.
            if( GameDirector.Instance.stage.IsReadyToShoot() == false || bDragging == false) { bDragging = false; return; }

            // The shot threshold compares the release point with the launch point, so releasing
            // within 0.01 units of the shooter on both axes fires nothing.
            dragPosEnd = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            ReflectManager.Clear();

            // if mouse doesn't move a little, not to consider it as shooting
            if (Mathf.Abs(dragPosEnd.x - dragPosStart.x) > 0.01f || Mathf.Abs(dragPosEnd.y - dragPosStart.y) > 0.01f)
            {
                GameDirector.Instance.stage.ShootBalls(shootPosition, shootDirection);
                isGuideFixed = false;
            }
            
            bDragging = false;
        }
    }
    
    /// <summary>
    /// The guide length and bounce count set by these methods take effect the next time the
    /// direction changes and the guide is rebuilt; the angle limit and sensitivity apply from the
    /// next dragging frame.
    /// </summary>
    public void setGuideLength(float val)
    {
        this.lengthOfGuide = val;
    }

    public void setGuideMinAngle(float val)
    {
        this.angleOfShootLimit = val;
    }
    
    public void setGuideBound(int val)
    {
        this.numberOfGuideBound = val;
    }
    
    public void setGuideSensitive(float val)
    {
        this.moveSensitive = val;
    }
}
