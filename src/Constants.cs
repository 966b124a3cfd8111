using UnityEngine;

public class Constants {
	/// <summary>
	/// Where shooting starts before the playground sets the shooting point.
	/// </summary>
	public static readonly Vector2 POS_SHOOT_STARTING = new Vector2(0f, -3f);
}
