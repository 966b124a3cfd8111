/*
 * Random item: every ball leaving it turns by a random angle and restarts its path from its
 * current position.
 */
using System;
using UnityEngine;

public class BrickItemRandom : GeneralBrick {
	public int balls = 1;

	public BrickItemRandom() {
		duration = 1;
		canvasName = "CanvasItem";
	}

	void Awake() {
		base.Awake();
		tag = "it_random";
	}

	void Start () {
		ChangeNotation("3R");
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnCollisionExit2D(Collision2D coll) {
		if(coll.gameObject.tag == "ball") {
			ChangeNotation("3R");
			BallMovement m = coll.gameObject.GetComponent<BallMovement>();
			if(m != null) {
				this.Hit(0);
				// Ratio in [−0.99, 0.99), so the turn stays under ±89.1° and never reverses the
				// ball.
				float turnRatio = UnityEngine.Random.value * 0.99f * 2 - 0.99f;
				Vector2 dir = Quaternion.Euler(0, 0, turnRatio * 90) * m.direction;
				m.setMovement(m.transform.position, dir);

				GameDirector.Instance.stage.RemoveBrickAtNextStage(id);
			}
		}
	}
}
