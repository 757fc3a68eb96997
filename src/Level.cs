/*
 * Stores a tile grid as Row objects addressed as this[x, y], with y choosing the row, plus a start
 * direction and one SerializableState per colour. Resizing keeps the tiles that still fit, Copy
 * gives a separate grid, and DetachEnemies pulls enemy tiles out into Enemy objects.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class Level : ScriptableObject {
	public Row[] rows; //Public Array of Rows

	//Ths holds the trigger condition of the flag for each state
	public SerializableState redState;
	public SerializableState blueState;
	public SerializableState greenState;
	public SerializableState yellowState;	

	//Returns the tile's position if it is the start tile, then returns (0, 0)
	public IntVector2 startPosition {
		get {
			// Scans row by row from y = 0, so the first Start tile in that order wins; with none
			// it logs a warning and falls back to (0, 0).
			for(int y = 0; y < height; y++) {
                for(int x = 0; x < width; x++) {
                    if(this[x, y] == TileType.Start) {
                        return new IntVector2(x, y);
                    }
                }
            }
            Debug.LogWarning("NO START TILE!");
            return new IntVector2(0, 0);
		}
	}

	//Determines the x and y of the level
	public TileType this[int x, int y] {
		get {
			return rows[y][x];
		}
		set {
			rows[y][x] = value;
		}
	}

	//Returns the height of the level, dependent of the number of rows (with a value)
	public int height {
		get { return rows == null ? 0 : rows.Length; }
		set {
			// Keeps the first min(old, new) rows and fills the rest with rows of the current
			// width, e.g. height 3 to 5 keeps rows 0 to 2 and adds two Blank rows; shrinking drops
			// the bottom rows.
			Row[] newRows = new Row[value];
            for(int y = 0; y < newRows.Length && y < rows.Length; y++) {
                newRows[y] = rows[y];
            }

            for(int i = 0; i < newRows.Length; i++) {
                if(newRows[i] == null) {
                    newRows[i] = new Row(width);
                }
            }
            rows = newRows;
		}
	}

	//Returns the width of the level, dependent on the number of columns (with a value)
	public int width {
		get {
			if(rows == null || rows.Length == 0) {
				return 0;
			}
			if(rows[0] == null) {
				return 0;
			}
			// Width comes from the first row only, so every row is expected to have the same
			// length.
			return rows[0].columns == null ? 0 : rows[0].columns.Length;
		}
		set {
			// Replaces each row with one of the new width and copies the overlapping columns;
			// growing pads with TileType's default, Blank, and shrinking drops the right-hand
			// columns.
			for (int y = 0; y < rows.Length; y++) {
				Row old = rows[y];
				Row curr = rows[y] = new Row(value);
				for(int x = 0; x < old.columns.Length && x < curr.columns.Length; x++) {
					curr[x] = old[x];
				}
			}
		}
	}

	//Copies the current level
	public Level Copy() {
		// The copy gets its own Row arrays, so editing its tiles leaves this level unchanged; the
		// four states are class references and end up shared.
		Level newLevel = ScriptableObject.CreateInstance<Level>();
		newLevel.rows = new Row[rows.Length];
		for(int i = 0; i < newLevel.rows.Length; i++) {
			newLevel.rows[i] = new Row(width);
		}
		for(int x = 0; x < width; x++) {
			for(int y = 0; y < height; y++) {
				newLevel[x, y] = this[x, y];
			}
		}

		newLevel.startDirection = startDirection;
		newLevel.blueState = blueState;
		newLevel.greenState = greenState;
		newLevel.yellowState = yellowState;
		newLevel.redState = redState;

		return newLevel;
	}

	public enum StartDirection {
		Right = 0,
		Left = 1,
		Up = 2,
		Down = 3
	}

	public StartDirection startDirection;


	
	/// <summary>
	/// Scans column by column, so enemies come out in x-major order; each enemy tile goes with its
	/// coordinates and the factory to Enemy's constructor and is then set to Blank in this level
	/// itself.
	/// </summary>
	public List<Enemy> DetachEnemies(Func<TileType, IntVector2, RectTransform> createObjFunc) {
		var enemies = new List<Enemy>();
		for(int x = 0; x < width; x++) {
			for(int y = 0; y < height; y++) {
				if(this[x, y].IsEnemy()) {
					enemies.Add(new Enemy(this[x, y], x, y, createObjFunc));
					this[x, y] = TileType.Blank;
				}
			}
		}
		return enemies;
	}
}

[System.Serializable]
public class Row {
	public TileType[] columns;
	/// <summary>
	/// Leaves columns null; the width getter reports 0 when the first row is like this.
	/// </summary>
	public Row() { }
	public Row(int width) {
		columns = new TileType[width];
	}

	public TileType this[int i] {
		get { return columns[i]; }
		set { columns[i] = value; }
	}
	
}
public static class TileTypeExtension {



	/// <summary>
	/// Steps to the next enum member and wraps the last, Enemy_FacingWest, back to Blank; e.g. Goal
	/// gives Hole.
	/// </summary>
	public static TileType Next(this TileType tileType) {
		if(tileType == TileType.Enemy_FacingWest) {
			return TileType.Blank;
		}
		return (TileType)((int)tileType + 1);
	}

	/// <summary>
	/// Inverse of Next, wrapping Blank to Enemy_FacingWest.
	/// </summary>
	public static TileType Previous(this TileType tileType) {
		if(tileType == TileType.Blank) {
			return TileType.Enemy_FacingWest;
		}
		return (TileType)((int)tileType - 1);
	}

	public static Boolean IsEnemy(this TileType tileType) {
		return tileType == TileType.Enemy_FacingEast || tileType == TileType.Enemy_FacingNorth || tileType == TileType.Enemy_FacingSouth || tileType == TileType.Enemy_FacingWest;
	}

}
