/*
 * Sizes each cage wall's box collider, chosen by object name, as a one-unit-thick strip just
 * outside the full play area. The walls resize in Start and again whenever GameDirector raises
 * SettingChanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CageAdjustment : MonoBehaviour {

	void UpdateSettings() {
		if(GameDirector.Instance != null && GameDirector.Instance.playgroundSetting != null) {
			BoxCollider2D col = gameObject.GetComponent<BoxCollider2D>();
			Bounds bound = GameDirector.Instance.playgroundSetting.boundFullArea;
			Vector2 boxOffset = bound.center;
			// Walls are 1 unit thick; a name outside the four cases keeps a 1×1 box at the area
			// centre.
			Vector2 boxSize = new Vector2(1, 1);

			List<Vector2> points = new List<Vector2>();
			switch(gameObject.name) {
			case "Cage_left":
				boxSize.y = bound.size.y;
				boxOffset.x = bound.min.x - boxSize.x / 2;
				break;
			case "Cage_top":
				// Top and bottom are widened by two thicknesses to cover the corners; e.g. an area
				// centred at (0,0) of size (6,10) gives a top box of size (8,1) at y 5.5.
				boxSize.x = bound.size.x + boxSize.x * 2;
				boxOffset.y = bound.max.y + boxSize.y / 2;
				break;
			case "Cage_right":
				boxSize.y = bound.size.y;
				// Placed half a thickness outside the edge, e.g. max x 3 gives offset x 3.5.
				boxOffset.x = bound.max.x + boxSize.x / 2;
				break;
			case "Cage_bottom":
				boxSize.x = bound.size.x + boxSize.x * 2;
				boxOffset.y = bound.min.y - boxSize.y / 2;
				break;
			}

			col.offset = boxOffset;
			col.size = boxSize;
		}
	}

	void SettingChangedToCage(object sender, EventArgs e) {
		UpdateSettings();
	}

	void Awake() {
		GameDirector.Instance.SettingChanged += new EventHandler(SettingChangedToCage);
	}

	// Use this for initialization
	void Start () {
		UpdateSettings();
	}

	void OnDestroy() {
		if(GameDirector.Instance != null) {
			// Removal works with a new delegate because delegates compare equal by target and
			// method.
			GameDirector.Instance.SettingChanged -= new EventHandler(SettingChangedToCage);
		}
	}
}
