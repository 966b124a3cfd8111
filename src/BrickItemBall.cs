using UnityEngine;

public class BrickItemBall : GeneralBrick {
	public int balls = 1;

	public BrickItemBall() {
		canvasName = "CanvasItem";
	}

	void Awake() {
		base.Awake();
		tag = "it_ball";
	}

	void Start () {
		ChangeNotation("+1");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	bool bUse = false;
	void OnCollisionEnter2D(Collision2D coll) {
		if(!bUse && coll.gameObject.tag == "ball") {
			// Damage equal to duration clears the brick in a single hit.
			this.Hit(this.duration);
			// bUse is set on the first contact, so the item grants one ball only.
			bUse = true;
			GameDirector.Instance.stage.GetBall();
		}
	}
}
