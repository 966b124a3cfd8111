/*
 * Doubling item: an original, duplicable ball leaving it spawns a copy turned 30° to a random
 * side. Both balls then become non-duplicable, so neither can trigger a doubling again.
 */
using System;
using UnityEngine;

public class BrickItemDouble : GeneralBrick {
	public int balls = 1;

	public BrickItemDouble() {
		duration = 1;
		canvasName = "CanvasItem";
	}

	void Awake() {
		base.Awake();
		tag = "it_double";
	}

	void Start () {
		ChangeNotation("x2");
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnCollisionExit2D(Collision2D coll) {
		if(coll.gameObject.tag == "ball") {
			ChangeNotation("x2");
			BallMovement m = coll.gameObject.GetComponent<BallMovement>();
			if(m != null && m.isOriginal && m.isDuplicable) {
				this.Hit(0);
				int side = UnityEngine.Random.value <= 0.5f ? -1 : 1;
				// Rotates counterclockwise for side 1, e.g. (0,1) becomes (−0.5, 0.866).
				Vector2 dir = Quaternion.Euler(0, 0, side * 30) * m.direction;
				GameObject newBall = GameDirector.Instance.stage.CreateBall(m.transform.position, dir);
				BallMovement nm = newBall.GetComponent<BallMovement>();
				nm.isOriginal = false;
				nm.isDuplicable = false;
				m.isDuplicable = false;

				GameDirector.Instance.stage.RemoveBrickAtNextStage(id);
			}
		}
	}
}
