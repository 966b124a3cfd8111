using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A piece on the grid, brick or item, at row x and column y. Its notation text lives on a canvas
/// outside the piece and follows it.
/// </summary>
public class GeneralBrick : BrickAdjustment {
	private static int lastId = 0;
	public static Vector3 notationDelta = Vector3.zero;

	public int id { get; private set; }
	public int x;
	public int y;
	public bool isNotation = false;
	public string canvasName = "Canvas";
	private int _duration;

	public GameObject TextNotation { get; private set; }

	public GeneralBrick() {
		id = ++lastId;
	}

	/// <summary>
	/// Hits left; a brick with a notation shows it.
	/// </summary>
	public int duration {
		get { return _duration; }
		set {
			_duration = value;
			if (isNotation) {
				ChangeNotation(_duration.ToString());
			}
		}
	}

	protected new void Awake() {
		base.Awake();

		TextNotation = new GameObject("Notation" + id);
		TextNotation.AddComponent<Text>();
		GameObject canvas = GameObject.Find(canvasName);
		if (canvas != null) {
			TextNotation.transform.SetParent(canvas.transform);
		}
		TextNotation.transform.position = transform.position + notationDelta;
		if (isNotation) {
			ChangeNotation(_duration.ToString());
		}
	}

	public void ChangeNotation(string text) {
		if (TextNotation != null) {
			TextNotation.GetComponent<Text>().text = text;
		}
	}

	/// <summary>
	/// Hit(0) only marks a hit; the piece clears once no hits are left.
	/// </summary>
	public virtual void Hit(int damage) {
		duration -= damage;
		if (duration <= 0) {
			ClearBrick();
		}
	}

	public virtual void Hit(int damage, Vector2 dir) {
		Hit(damage);
	}

	protected virtual void ClearBrick() {
		GameDirector.Instance.stage.RemoveBrick(id);
	}

	public void Remove() {
		// out of play at once: the object itself goes at the end of the frame, and a ball bouncing
		// on in the same step must not hit it again
		Collider2D col = GetComponent<Collider2D>();
		if (col != null) {
			col.enabled = false;
		}
		if (TextNotation != null) {
			Destroy(TextNotation);
		}
		Destroy(gameObject);
	}

	public void MoveDown() {
		x++;
		transform.position = GameDirector.Instance.playgroundSetting.getBoundsCell(x, y).center;
		if (TextNotation != null) {
			TextNotation.transform.position = transform.position + notationDelta;
		}
	}
}
