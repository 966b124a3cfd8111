/*
 * Scales the sprite to relativeRenderRatio of a cell and sizes the circle collider from the
 * stage's brick radius.
 */
using UnityEngine;

public class BrickAdjustment : MonoBehaviour {
	public float relativeRenderRatio = 0.9f;

	protected void Awake() {
		SpriteRenderer r = gameObject.GetComponent<SpriteRenderer>();
		if(r != null) {
			Bounds bd = r.sprite.bounds;
			float cell = GameDirector.Instance.playgroundSetting.lengthOfCell;
			float scaleX = cell / (bd.extents.x * 2) * relativeRenderRatio;
			float scaleY = cell / (bd.extents.y * 2) * relativeRenderRatio;
			transform.localScale = new Vector2(scaleX, scaleY);

			SetRelativeRadiusToReal(GameDirector.Instance.stage.radiusOfBrick);
		}
	}

	/// <summary>
	/// Converts a fraction of a cell to local units, e.g. cell 1, scale 0.9 and radius 0.45 give
	/// 0.5 local, which is 0.45 in world units.
	/// </summary>
	public void SetRelativeRadiusToReal(float radius) {
		CircleCollider2D col = transform.GetComponent<CircleCollider2D>();
		if(col != null && GameDirector.Instance != null && GameDirector.Instance.playgroundSetting != null) {
			col.radius = GameDirector.Instance.playgroundSetting.lengthOfCell / transform.localScale.x * radius;
		}
	}
}
