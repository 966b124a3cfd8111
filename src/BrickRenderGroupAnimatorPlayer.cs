/*
 * Drives a brick's hit animation. Start holds the animator still, and Play restarts the current
 * state at speed 2.5 toward a direction. OnHitAnimationAt, driven by the animation, offsets the
 * parent render group along that direction by this object's world z, then moves the brick's text
 * notation with the group.
 */
using UnityEngine;

public class BrickRenderGroupAnimatorPlayer : MonoBehaviour {

	private GameObject notationToFollow = null;
	// Use this for initialization
	void Start () {
		// Searches from the parent upward first, then this object.
		GeneralBrick brick = this.transform.parent.GetComponentInParent<GeneralBrick>();
		if(brick == null) {
			brick = GetComponent<GeneralBrick>();
		}

		if(brick != null) {
			notationToFollow = brick.TextNotation;
		}

		// stop animating
		Animator ani = GetComponent<Animator>();
		// With speed 0 the animator stays on the first frame until Play is called.
		ani.speed = 0;
		if(ani != null) {
			AnimatorStateInfo ai = ani.GetCurrentAnimatorStateInfo(0);
			ani.Play(ai.fullPathHash, 0);
		}
	}

	private float timeDelta = 0;
	private Vector2 direction;
	private int offset = 0;
	private float delta = 0.1f;
	// Update is called once per frame
	void Update () {
	}

	public void Play(Vector2 dir) {
		Animator ani = GetComponent<Animator>();
		if(ani != null) {
			direction = dir;

			AnimatorStateInfo ai = ani.GetCurrentAnimatorStateInfo(0);
			ani.speed = 2.5f;
			// Normalized time 0 restarts the clip from its beginning on every hit.
			ani.Play(ai.fullPathHash, 0, 0);
		}
	}

	void OnHitAnimationAt(int i) {
		// Offset equals delta × z × direction, e.g. z 2 and direction (1,0) give localPosition
		// (0.2, 0, 0).
		transform.parent.localPosition = new Vector3(delta * transform.position.z * direction.x, delta * transform.position.z * direction.y, 0);
		this.AlignNotationPos();
	}

	public void AlignNotationPos() {
		if(this.notationToFollow != null) {
			notationToFollow.transform.position = transform.parent.position + GeneralBrick.notationDelta;
		}
	}
}
