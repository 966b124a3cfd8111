/*
 * Cross item: each ball leaving it deals a zero-damage hit, schedules its removal and damages
 * every "brick"-tagged collider on the four axis rays from its centre.
 */
using UnityEngine;

public class BrickItemCross : GeneralBrick {
	public BrickItemCross() {
		duration = 1;
		canvasName = "CanvasItem";
	}

	void Awake() {
		base.Awake();
		tag = "it_cross";
	}

	void Start () {
		ChangeNotation("+");
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public GameObject effect;
	public int damage = 1;

	void OnCollisionExit2D(Collision2D coll) {
		if(coll.gameObject.tag == "ball") {
			Hit(0);
			ChangeNotation("+");
			GameDirector.Instance.stage.RemoveBrickAtNextStage(id);

			HitBrickToDirection(Vector2.left);
			HitBrickToDirection(Vector2.right);
			HitBrickToDirection(Vector2.up);
			HitBrickToDirection(Vector2.down);
		}
	}

	void HitBrickToDirection(Vector2 dir) {
		// RaycastAll has unlimited distance and returns every collider on the line, so bricks
		// behind other bricks are hit too. Other tags, such as item bricks, are ignored.
		RaycastHit2D[] hits = Physics2D.RaycastAll(transform.position, dir);
		foreach(RaycastHit2D hit in hits) {
			if(hit.collider.tag == "brick") {
				Brick br = hit.collider.gameObject.GetComponent<Brick>();
				br.Hit(damage);
			}
		}
	}
}
