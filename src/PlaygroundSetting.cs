using System;
using UnityEngine;

/// <summary>
/// The grid of the play scene: rows of square cells from a left-top corner. Row 0 is the top row;
/// the last row lies below the shooting line, so a brick reaching it ends the game.
/// </summary>
public class PlaygroundSetting : MonoBehaviour {
	public float lengthOfCell = 0.75f;
	public int countOfColumns = 7;
	public int countOfRows = 9;
	public float positionLeftTopX = -2.625f;
	public float positionLeftTopY = 3.5f;

	void Awake() {
		GameDirector.Instance.playgroundSetting = this;
	}

	public void setLengthOfCell(float val) {
		lengthOfCell = val;
		GameDirector.Instance.OnSettingChanged(EventArgs.Empty);
	}

	public void setColumns(int val) {
		countOfColumns = val;
		GameDirector.Instance.OnSettingChanged(EventArgs.Empty);
	}

	public void setRows(int val) {
		countOfRows = val;
		GameDirector.Instance.OnSettingChanged(EventArgs.Empty);
	}

	public void setPositionLeftTopX(float val) {
		positionLeftTopX = val;
		GameDirector.Instance.OnSettingChanged(EventArgs.Empty);
	}

	public void setPositionLeftTopY(float val) {
		positionLeftTopY = val;
		GameDirector.Instance.OnSettingChanged(EventArgs.Empty);
	}

	/// <summary>
	/// The cell at row x and column y.
	/// </summary>
	public Bounds getBoundsCell(int x, int y) {
		Vector2 center = new Vector2(positionLeftTopX + (y + 0.5f) * lengthOfCell, positionLeftTopY - (x + 0.5f) * lengthOfCell);
		return new Bounds(center, new Vector2(lengthOfCell, lengthOfCell));
	}

	Bounds Band(float top, float height) {
		Bounds b = new Bounds();
		b.SetMinMax(new Vector2(positionLeftTopX, top - height), new Vector2(positionLeftTopX + countOfColumns * lengthOfCell, top));
		return b;
	}

	public Bounds boundFullArea {
		get { return Band(positionLeftTopY, countOfRows * lengthOfCell); }
	}

	/// <summary>
	/// The full area without its last row; its bottom edge is the shooting line.
	/// </summary>
	public Bounds boundPlayArea {
		get { return Band(positionLeftTopY, (countOfRows - 1) * lengthOfCell); }
	}

	public Bounds boundInitShoot {
		get {
			Bounds play = boundPlayArea;
			return new Bounds(new Vector2(play.center.x, play.min.y), new Vector2(lengthOfCell, lengthOfCell));
		}
	}

	public Bounds boundTopArea {
		get { return Band(positionLeftTopY + lengthOfCell, lengthOfCell); }
	}

	public Bounds boundBottomArea {
		get { return Band(boundFullArea.min.y, lengthOfCell); }
	}
}
