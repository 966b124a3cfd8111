/*
 * Hole item: any ball leaving it is removed through the stage, and the item schedules its own
 * removal.
 */
using UnityEngine;

public class BrickItemHole : GeneralBrick {
	public int balls = 1;

	public BrickItemHole() {
		duration = 1;
		canvasName = "CanvasItem";
	}

	void Awake() {
		base.Awake();
		tag = "it_hole";
	}

	void Start () {
		ChangeNotation("X");
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnCollisionExit2D(Collision2D coll) {
		if(coll.gameObject.tag == "ball") {
			ChangeNotation("X");
			BallMovement m = coll.gameObject.GetComponent<BallMovement>();
			if(m != null) {
				this.Hit(0);
				GameDirector.Instance.stage.RemoveBrickAtNextStage(id);
				GameDirector.Instance.stage.RemoveBall(m.id);
			}
		}
	}
}
