/*
 * Item that turns an original, duplicable ball into a bounce ball as it leaves contact, then takes
 * a zero-damage hit and schedules its own removal.
 */
using UnityEngine;

public class BrickItemBounce : GeneralBrick {
	public BrickItemBounce() {
		duration = 1;
		canvasName = "CanvasItem";
	}

	void Awake() {
		base.Awake();
		tag = "it_bounce";
	}

	void Start () {
		ChangeNotation("B");
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnCollisionExit2D(Collision2D coll) {
		if(coll.gameObject.tag == "ball") {
			ChangeNotation("B");
			BallMovement m = coll.gameObject.GetComponent<BallMovement>();
			// isOriginal is cleared here, so each ball triggers this only once.
			if(m != null && m.isOriginal && m.isDuplicable) {
				this.Hit(0);

				m.isOriginal = false;
				m.isBounce = true;

				GameDirector.Instance.stage.RemoveBrickAtNextStage(id);
			}
		}
	}
}
