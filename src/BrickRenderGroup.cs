using UnityEngine;

public class BrickRenderGroup : MonoBehaviour {
	private GameObject notationToFollow = null;
	// Use this for initialization
	void Start () {
		// The brick may sit on a parent or on this object itself.
		GeneralBrick brick = GetComponentInParent<GeneralBrick>();
		if(brick == null) {
			brick = GetComponent<GeneralBrick>();
		}
		if(brick != null) {
			notationToFollow = brick.TextNotation;
		}
	}

	void PlayFirstAniRandomly(Animator ani) {
		if(ani == null) {
			return;
		}

		AnimatorStateInfo ai = ani.GetCurrentAnimatorStateInfo(0);

		// Random.Range(float, float) picks a normalized start time anywhere in the clip so that
		// bricks do not animate in step.
		float normTime = UnityEngine.Random.Range(0, 1.0f);

		ani.Play(ai.fullPathHash, 0, normTime);
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void AlignNotationPos() {
		if(this.notationToFollow != null) {
			// Keeps the text notation at a fixed offset from the moving render group.
			notationToFollow.transform.position = transform.position + GeneralBrick.notationDelta;
		}
	}
}
