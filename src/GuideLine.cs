using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The aiming guide: dots along the path a ball of the shooter's radius would fly, bending where it
/// would bounce, up to a number of bounces or a length. Its colour shows how far the aim lock has
/// come.
/// </summary>
public class GuideLine {
	public bool isMakeGuidance = false;
	public float dotSpacing = 0.3f;
	public Color colorFree = Color.white;
	public Color colorFixed = Color.yellow;

	private List<GameObject> dots = new List<GameObject>();

	public void InitGuide() {
		foreach (GameObject dot in dots) {
			Object.Destroy(dot);
		}
		dots.Clear();
	}

	public void MakeGuide(Vector2 start, float radius, Vector2 dir, float length, int bounds) {
		isMakeGuidance = true;

		Vector2 pos = start;
		Collider2D startCol = null;
		float left = length;
		float carry = dotSpacing;
		for (int bounce = 0; left > 0; bounce++) {
			RaycastHit2D hit = BallMovement.GetEstimatedCollision(pos, radius, dir, startCol);
			float segment = (hit.collider == null) ? left : Mathf.Min(hit.distance, left);

			// dots keep their spacing across the bends
			for (; carry <= segment; carry += dotSpacing) {
				AddDot(pos + dir * carry);
			}
			carry -= segment;

			// a ball passes the bottom wall and comes back there, so the guide ends at it
			if (hit.collider == null || hit.distance >= left || bounce >= bounds || hit.collider.tag == "cage2") {
				break;
			}

			ReflectManager.ReflectInfo info = ReflectManager.GetReflectInfo(radius, pos, dir, hit.collider, hit.centroid, startCol);
			left -= hit.distance;
			pos = info.centroid;
			dir = info.reflect;
			startCol = hit.collider;
		}

		isMakeGuidance = false;
	}

	void AddDot(Vector2 position) {
		GameObject dot = new GameObject("GuideDot");
		dot.AddComponent<SpriteRenderer>().color = colorFree;
		dot.transform.position = position;
		dots.Add(dot);
	}

	/// <summary>
	/// Shows the guide; ratio 0..1 is how far the aim lock has come, 1 when locked.
	/// </summary>
	public void DrawGuide(float ratio) {
		drawn = true;
		if (keeper == null) {
			keeper = new GameObject("GuideKeeper").AddComponent<GuideKeeper>();
			keeper.guide = this;
		}
		Color color = Color.Lerp(colorFree, colorFixed, ratio);
		foreach (GameObject dot in dots) {
			if (dot != null) {
				dot.SetActive(true);
				dot.GetComponent<SpriteRenderer>().color = color;
			}
		}
	}

	private bool drawn = false;
	private GuideKeeper keeper;

	/// <summary>
	/// Called every frame: the guide is drawn by the drag every frame, so when the drag has ended
	/// (shot, released or left the area) the dots are hidden.
	/// </summary>
	internal void HideWhenNotDrawn() {
		if (!drawn) {
			foreach (GameObject dot in dots) {
				if (dot != null) {
					dot.SetActive(false);
				}
			}
		}
		drawn = false;
	}
}

/// <summary>
/// Hides the guide once nobody draws it any more.
/// </summary>
public class GuideKeeper : MonoBehaviour {
	public GuideLine guide;

	void Update() {
		if (guide != null) {
			guide.HideWhenNotDrawn();
		}
	}
}
