/*
 * Moves a ball in straight segments, each starting at a stored origin and direction, and reflects
 * it when the distance travelled reaches a collision predicted by a circle cast against two
 * bouncing layers. setMovement starts a segment: it stores origin and direction, recomputes the
 * prediction and snaps the ball onto the new line. FixedUpdate moves the ball, checks the
 * prediction and, when the ball leaves the play area, switches to a return phase. In that phase
 * the ball travels to a point supplied by the stage and is then destroyed. The isDuplicable,
 * isBounce and bTrunOffBounce setters repaint the sprite from the current flag combination.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BallMovement : MonoBehaviour {
	/// <summary>
	/// Passed to Brick.Hit when this ball reflects off a brick.
	/// </summary>
	public int damage = 1;

	private bool _isBounce = false;
	/// <summary>
	/// Collider radius in local units; the radius getter multiplies it by localScale.x to give
	/// world size.
	/// </summary>
	private float _radius = 0; 

	public int id { get; set; }
	public bool isOriginal = true;
	public bool _isDuplicable = true;

	/// <summary>
	/// Two entries are added per reflection and concatenated by printLogs just before the ball is
	/// destroyed.
	/// </summary>
	private List<string> logs = new List<string>();

	// Use this for initialization
	void Start () {
		// Scales the sprite so its width and height are relativeRenderRatio of a cell, e.g. cell 1
		// and sprite extents 0.5 (size 1) give scale 0.7.
		SpriteRenderer r = gameObject.GetComponent<SpriteRenderer>();

		if(r != null) {
			Bounds bd = r.sprite.bounds;
			float cell = GameDirector.Instance.playgroundSetting.lengthOfCell;
			float scaleX = cell / (bd.extents.x * 2) * relativeRenderRatio;
			float scaleY = cell / (bd.extents.y * 2) * relativeRenderRatio;
			transform.localScale = new Vector2(scaleX, scaleY);

			// Must follow the scaling, because the radius setter divides by localScale.x.
			radius = GameDirector.Instance.stage.radiusOfBall;
		}
	}

	public float relativeRenderRatio = 0.7f;
	public bool isDuplicable {
		get { return _isDuplicable; }
		set {
			_isDuplicable = value;
			SetBallColor();
		}
	}
	public bool isBounce {
		get { return _isBounce; }
		set {
			_isBounce = value;
			SetBallColor();
		}
	}
	/// <summary>
	/// Precedence: a non-duplicable copy with an active bounce is a yellow–magenta mix, and any
	/// other non-duplicable copy is yellow. Otherwise an active bounce is magenta, and everything
	/// else is white. Bounce counts as active only while bTrunOffBounce is false.
	/// </summary>
	void SetBallColor() {
		Color ballColor = Color.white;
		SpriteRenderer r = gameObject.GetComponent<SpriteRenderer>();
		if(r != null) {
			if(_isDuplicable == false && !isOriginal && _isBounce && bTrunOffBounce == false) {
				ballColor = Color.Lerp(Color.yellow, Color.magenta, 0.5f);
			} else if(_isDuplicable == false && !isOriginal && (_isBounce == false || bTrunOffBounce)) {
				ballColor = Color.yellow;
			} else if(_isBounce && bTrunOffBounce == false) {
				ballColor = Color.magenta;
			} else {
				ballColor = Color.white;
			}

			r.color = ballColor;
		}
	}

	/// <summary>
	/// The setter takes a radius as a fraction of a cell and the getter returns world units. E.g.
	/// cell 1, scale 0.7 and value 0.35 store 0.5 locally, and the getter returns 0.5 × 0.7 = 0.35.
	/// </summary>
	public float radius {
		get { return _radius * transform.localScale.x; }
		set {
			CircleCollider2D col = gameObject.GetComponent<CircleCollider2D>();
			if(col != null) {
				col.radius = GetRelativeRadiusToReal(value);
			}
			_radius = GetRelativeRadiusToReal(value);
		}
	}
	/// <summary>
	/// Converts a fraction of a cell into local units for this object's current scale; localScale.x
	/// must be nonzero.
	/// </summary>
	public float GetRelativeRadiusToReal(float r) {
		return GameDirector.Instance.playgroundSetting.lengthOfCell / transform.localScale.x * r;
	}

	public Vector2 direction { get; set; }
	public Vector2 origin { get; set; }

	/// <summary>
	/// Order matters: the prediction uses the new origin and direction before the position is
	/// projected onto the new line.
	/// </summary>
	public void setMovement(Vector2 origin, Vector2 direction) {
		this.origin = origin;
		this.direction = direction;

		SetEstimatedHit();
		AdjustCurPosition(origin, direction);
	}

	/// <summary>
	/// Keeps the ball's distance from origin but moves it onto the ray, e.g. origin (0,0), ball at
	/// (3,4) and direction (1,0) give (5,0). The distance is preserved only if direction has unit
	/// length.
	/// </summary>
	void AdjustCurPosition(Vector2 origion, Vector2 direction) {
		Vector2 curPos = gameObject.transform.position;
		float length = (curPos - origin).magnitude;

		Vector2 adjustPosDelta = length * direction;
		gameObject.transform.position = origin + adjustPosDelta;
	}
	/// <summary>
	/// distance is the path length to the predicted contact, startCollider is the collider the
	/// segment began against, and hit is the raw cast result.
	/// </summary>
	public struct HIT {
		public float distance;
		public Collider2D startCollider;
		public RaycastHit2D hit;
	}
	/// <summary>
	/// Prediction for the current segment; CheckPassThroughCollision compares its distance with the
	/// length travelled.
	/// </summary>
	private HIT estimatedHit;

	/// <summary>
	/// Reflection counter, used only to tag log entries.
	/// </summary>
	int iRef;
	/// <summary>
	/// Skipped while radius is still zero, i.e. before Start. The previous hit's collider becomes
	/// startCol, so the surface just left, which the new cast touches at distance 0, is not picked
	/// again. That collider is also stored as startCollider.
	/// </summary>
	void SetEstimatedHit() {
		if(radius > 0) {
			Collider2D startCol = estimatedHit.Equals(null) ? null : estimatedHit.hit.collider;
			RaycastHit2D hit = GetEstimatedCollision(origin, radius, direction, startCol);

			estimatedHit.distance = hit.distance;
			estimatedHit.startCollider = estimatedHit.Equals(null) ? null : estimatedHit.hit.collider;
			estimatedHit.hit = hit;
		}
	}
	/// <summary>
	/// Returns the nearest hit at positive distance, or a zero-distance hit on a collider other
	/// than startCol. If nothing qualifies it returns a default RaycastHit2D, which has a null
	/// collider and distance 0. An accepted zero-distance hit sets maxDist to 0, so no later hit
	/// can replace it.
	/// </summary>
	public static RaycastHit2D GetEstimatedCollision(Vector2 pOrigin, float pRadius, Vector2 pDirection, Collider2D startCol = null) {
		int bouncingMask = LayerMask.NameToLayer("BallBouncingLayer");
		int mask = 1 << bouncingMask;

		int bouncingMask2 = LayerMask.NameToLayer("BallBouncingLayer2");
		// The mask combines one bit per layer index, so the cast sees both bouncing layers.
		mask = 1 << bouncingMask | 1 << bouncingMask2;

		RaycastHit2D[] hits = Physics2D.CircleCastAll(pOrigin, pRadius, pDirection, Mathf.Infinity, mask);

		RaycastHit2D retHit = new RaycastHit2D();
		float maxDist = Mathf.Infinity;

		for(int i = 0; i < hits.Length; i++) {
			if((hits[i].distance < maxDist && hits[i].distance > 0) 
				|| (hits[i].distance == 0 && !hits[i].collider.Equals(startCol))) {
				retHit = hits[i];
				maxDist = hits[i].distance;
			}
		}
		return retHit;
	}

	/// <summary>
	/// True once the ball has travelled at least the predicted distance from origin; false while
	/// direction is zero. With a default prediction (distance 0), any movement returns true.
	/// </summary>
	bool CheckPassThroughCollision() {
		if(direction.magnitude == 0) {
			return false;
		}

		Vector2 curPos = transform.position;
		float curLength = (curPos - origin).magnitude;

		float errorDelta = 0;
		bool ret = (curLength >= estimatedHit.distance + errorDelta);
		return ret;
	}

	void FixedUpdate () {
		if(bReturning == false) {
			// Inside FixedUpdate, Time.deltaTime returns the fixed step, so speed is
			// velocityOfBalls units per second.
			transform.Translate(direction * Time.deltaTime * GameDirector.Instance.stage.velocityOfBalls);

			CheckEstimatedCollisionEnter2D();

			// The return starts when the ball is below the play area, moving down and without a
			// bounce of either kind, or when nothing is predicted ahead and the ball is outside
			// the play area.
			if(transform.position.y < GameDirector.Instance.playgroundSetting.boundPlayArea.min.y && bTrunOffBounce == false && isBounce == false && direction.y < 0
				|| (estimatedHit.hit.collider == null && !GameDirector.Instance.playgroundSetting.boundPlayArea.Contains(transform.position))) {
				BallReturnStart();
			}
		} else {
			UpdateBallReturn();
		}
	}

	/// <summary>
	/// Recasts from origin. If the new distance is within 0.01 of the stored one, the predicted
	/// collider is still in place and the ball reflects. Otherwise the prediction is replaced and
	/// the ball keeps going. Only bouncing balls reflect off "cage2".
	/// </summary>
	void CheckEstimatedCollisionEnter2D() {
		if(CheckPassThroughCollision()) {
			Collider2D startCol = estimatedHit.Equals(null) ? null : estimatedHit.startCollider;
			RaycastHit2D hit = GetEstimatedCollision(origin, radius, direction, startCol);
			if(Mathf.Abs(hit.distance - estimatedHit.distance) < 0.01f) {
				if(hit.collider != null) {
					if(hit.collider.tag != "cage2" || isBounce == true) {
						MakeCollisionReflect(hit.collider);
					}
				}
			} else {
				estimatedHit.distance = hit.distance;
				estimatedHit.hit = hit;
			}
		}
	}

	bool _bTrunOffBounce = false;
	/// <summary>
	/// Set after a bouncing ball reflects off "cage2"; the next reflection clears both it and
	/// isBounce, so the bounce lasts exactly one more reflection.
	/// </summary>
	bool bTrunOffBounce {
		get { return _bTrunOffBounce; }
		set {
			_bTrunOffBounce = value;
			SetBallColor();
		}
	}
	/// <summary>
	/// Reflection data (centroid, reflect, normal) comes from ReflectManager.GetReflectInfo.
	/// </summary>
	void MakeCollisionReflect(Collider2D col) {
		ReflectManager.ReflectInfo info = ReflectManager.GetReflectInfo(radius, origin, direction, col, transform.position, estimatedHit.startCollider);
		if(col.tag == "brick") {
			Brick brick = col.gameObject.GetComponent<Brick>();
			// normalDelta is −cos(angle between reflect and normal) × normal: −normal when they
			// are parallel, −0.5 × normal at 60°.
			Vector2 normalDelta = - 1.0f * Mathf.Cos(Mathf.Deg2Rad * Vector2.Angle(info.reflect, info.normal)) * info.normal;
			brick.Hit(damage, normalDelta);
		} else if(col.tag == "cage") {
			AudioSource aud = col.gameObject.GetComponent<AudioSource>();
			if(aud != null && GameDirector.Instance.isSoundON) {
				aud.Play();
			}
		}
		// The new segment starts at the contact centroid along the reflected direction.
		setMovement(info.centroid, info.reflect);

		// Clearing runs before the "cage2" check, so a flag set on this reflection survives until
		// the next one.
		if(bTrunOffBounce) {
			bTrunOffBounce = false;
			isBounce = false;
		}
		if(isBounce == true && col.tag == "cage2") {
			bTrunOffBounce = true;
		}

		iRef++;
		logs.Add(string.Format("[{0}][{1}] {2}, esHit.dis:{3} esHit.col:{4} \n", id, iRef, info.ToString(), estimatedHit.hit.distance, estimatedHit.hit.collider));
		logs.Add(string.Format("[{0}][{1}] bTurnOff:{2}, isBounce:{3}\n", id, iRef, bTrunOffBounce, isBounce));
		// Checks again at once, so a ball that has already passed its next predicted contact in
		// this step, as in a corner, reflects again within the same step.
		CheckEstimatedCollisionEnter2D();
	}
	void printLogs() {
		string log = string.Empty;
		for(int i = 0; i < logs.Count; i++) {
			log += logs[i];
		}
	}

	bool bReturning = false;
	/// <summary>
	/// Target point from the stage and the last step direction; returnDir detects overshoot.
	/// </summary>
	Vector2 returnPos;
	Vector2 returnDir;
	/// <summary>
	/// Moves toward returnPos. When the new direction points against the previous one (dot &lt; 0),
	/// the ball has overshot, so it snaps to the target and ends. Normalize leaves a zero vector
	/// unchanged, so magnitude 0 also ends the return.
	/// </summary>
	void UpdateBallReturn() {
		if(bReturning) {
			Vector2 newDir = new Vector2(returnPos.x - transform.position.x, returnPos.y - transform.position.y);
			newDir.Normalize();
			if(newDir.magnitude == 0 || Vector2.Dot(newDir, returnDir) < 0) {
				transform.position = returnPos;
				BallReturnEnd();
			} else {
				transform.Translate(newDir * Time.deltaTime * GameDirector.Instance.stage.velocityOfBalls);
				returnDir = newDir;
			}
		}
	}
	/// <summary>
	/// Drops the ball onto the bottom edge of the play area, with x pulled 0.1 inside if it lies
	/// outside. The stage then supplies the point the ball travels to.
	/// </summary>
	void BallReturnStart() {
		if(bReturning == false) {
			Vector2 orgPos = new Vector2(transform.position.x, GameDirector.Instance.playgroundSetting.boundPlayArea.min.y);
			if(orgPos.x < GameDirector.Instance.playgroundSetting.boundPlayArea.min.x) {
				orgPos.x = GameDirector.Instance.playgroundSetting.boundPlayArea.min.x + 0.1f;
			} else if(orgPos.x > GameDirector.Instance.playgroundSetting.boundPlayArea.max.x) {
				orgPos.x = GameDirector.Instance.playgroundSetting.boundPlayArea.max.x - 0.1f;
			}
			returnPos = GameDirector.Instance.stage.BallReturnStart(id, orgPos);

			transform.position = orgPos;

			bReturning = true;
		}
	}
	/// <summary>
	/// Notifies the stage, then destroys this object.
	/// </summary>
	void BallReturnEnd() {
		GameDirector.Instance.stage.BallReturnEnd(id);
		bReturning = false;
		printLogs();
		Destroy(gameObject);
	}
}
