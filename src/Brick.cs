/*
 * Colours a damageable brick by its remaining duration, blending between neighbouring entries of a
 * seven-colour table. SetColorLevel builds duration thresholds and the starting colour, and
 * DrawColor repaints after each Hit. An unknown brick shows "?" and takes a random table colour on
 * each redraw.
 */
using UnityEngine;

public class Brick : GeneralBrick {
	public bool isUnKnown = false;

	/// <summary>
	/// Index 0 (magenta) is the colour for the highest initial level; colorIndex moves toward red
	/// (6) as thresholds are crossed.
	/// </summary>
	public Brick() {
		isNotation = true;
		colorLevel[0] = Color.magenta;
		colorLevel[1] = new Color(0.9296875f, 0.5078125f, 0.9296875f);
		colorLevel[2] = Color.blue;
		colorLevel[3] = Color.green;
		colorLevel[4] = Color.yellow;
		colorLevel[5] = new Color(0.99609375f, 0.59765625f, 0f);
		colorLevel[6] = Color.red;
	}

	void Awake() {
		// GeneralBrick's Awake runs before the tag is set.
		base.Awake();
		tag = "brick";
	}

	void Start() {
		if(isUnKnown) {
			ChangeNotation("?");
		}
	}

	private int colorIndex = 0;
	private int durationIndex = 0;
	private Color[] colorLevel = new Color[7];
	private int[] durationLevel = new int[7];

	protected override void ClearBrick () {
		base.ClearBrick ();
		GameDirector.Instance.PlaySound(GameDirector.Instance.stage.GetBrickCrashSound());
	}

	public override void Hit (int damage)
	{
		base.Hit (damage);
		if(isUnKnown) {
			ChangeNotation("?");
		}

		DrawColor();
	}

	public override void Hit (int damage, Vector2 dir)
	{
		base.Hit (damage, dir);
		transform.Find("RenderGroup").Find("animator").GetComponent<BrickRenderGroupAnimatorPlayer>().Play(dir);
	}

	/// <summary>
	/// Levels outside 1–6 become 7. Thresholds are duration − (duration / initLevel) × i; duration
	/// 14 with level 7 gives 14, 12, 10 … 2 and colorIndex 0. Level 2 gives 14, 7, 0, −7 … and
	/// colorIndex 5.
	/// </summary>
	public void SetColorLevel(int initLevel) {
		if(initLevel >= colorLevel.Length || initLevel <= 0) {
			initLevel = colorLevel.Length;
		}
		float durationDiv = duration * 1.0f / initLevel;
		for(int i = 0; i < durationLevel.Length; i++) {
			durationLevel[i] = (int)(duration - (durationDiv * i));
		}
		colorIndex = colorLevel.Length - initLevel;

		DrawColor();
	}

	/// <summary>
	/// The unknown branch takes Random.value × 0.99 × 7, which lies in 0–6.93, so the index stays
	/// in range.
	/// </summary>
	public void DrawColor() {
		Color curColor = Color.red;

		if(isUnKnown) {
			curColor = colorLevel[(int)(Random.value * 0.99f * colorLevel.Length)];
		} else {
			float alpha = 1.0f;

			bool needJump = false;
			if(durationIndex + 1 < durationLevel.Length) {
				int durationBetweenColor = (durationLevel[durationIndex] - durationLevel[durationIndex + 1]);
			int remain = (duration - durationLevel[durationIndex + 1]);

			if(durationLevel[durationIndex + 1] >= duration) {
				needJump = true;
			}

			// alpha is 1 at the current threshold and 0 at the next, e.g. thresholds 14 and 12
			// with duration 13 give 0.5. Reaching the next threshold advances the indices for the
			// next draw.
			alpha = (float)remain / durationBetweenColor;

			}

			Color mainColor = colorLevel[colorIndex];
			Color subColor = colorLevel[colorIndex];
			if(colorIndex + 1 < colorLevel.Length) {
				subColor = colorLevel[colorIndex + 1];
			}

			curColor = Color.Lerp(subColor, mainColor, alpha);

			if(needJump) {
				colorIndex++;
				durationIndex++;
			}
		}
			
		GameObject renderGroup = this.transform.Find("RenderGroup/brick_base").gameObject;
		SpriteRenderer r = renderGroup.GetComponent<SpriteRenderer>();
		if(r != null) {
			r.color = curColor;
		}
	}
}
