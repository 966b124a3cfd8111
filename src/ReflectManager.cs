using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Works out where a ball touches a collider and how it leaves it. The answers are kept until the
/// next shot, so every ball of a volley and the guide bend the same way at the same place.
/// </summary>
public static class ReflectManager {
	public class ReflectInfo {
		public Vector2 centroid;
		public Vector2 normal;
		public Vector2 reflect;

		public override string ToString() {
			return string.Format("centroid:{0} normal:{1} reflect:{2}", centroid, normal, reflect);
		}
	}

	private static Dictionary<(float, Vector2, Vector2, Collider2D), ReflectInfo> reflections = new Dictionary<(float, Vector2, Vector2, Collider2D), ReflectInfo>();

	/// <summary>
	/// Where a ball of that radius moving from origin along direction touches col, skipping the
	/// collider it just left; position stands in when the ball is already past the contact.
	/// </summary>
	public static ReflectInfo GetReflectInfo(float radius, Vector2 origin, Vector2 direction, Collider2D col, Vector2 position, Collider2D startCollider) {
		var key = (radius, origin, direction, col);
		ReflectInfo info;
		if (reflections.TryGetValue(key, out info)) {
			return info;
		}

		info = new ReflectInfo();
		info.centroid = position;
		info.normal = -direction.normalized;
		RaycastHit2D[] hits = Physics2D.CircleCastAll(origin, radius, direction, Mathf.Infinity, 1 << col.gameObject.layer);
		foreach (RaycastHit2D hit in hits) {
			if (hit.collider == col && !(hit.distance == 0 && col == startCollider)) {
				info.centroid = hit.centroid;
				info.normal = hit.normal;
				break;
			}
		}

		// mirrored about the normal while moving into the surface; moving away it keeps its way
		Vector2 dir = direction.normalized;
		info.reflect = (Vector2.Dot(dir, info.normal) < 0) ? Vector2.Reflect(dir, info.normal) : dir;
		info.reflect.Normalize();

		reflections[key] = info;
		return info;
	}

	public static void Clear() {
		reflections.Clear();
	}
}
