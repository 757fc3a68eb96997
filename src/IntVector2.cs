/*
 * Integer grid coordinate with addition, negation, subtraction, component-wise equality and
 * rotation by an IntMatrix2, plus an implicit conversion to Unity's Vector2.
 */
using System;
using UnityEngine;

[Serializable]
public struct IntVector2 {
    public int x;
    public int y;
    public static IntVector2 zero = new IntVector2(0, 0);

    public IntVector2(int x, int y) {
        this.x = x;
        this.y = y;
    }

    public static IntVector2 operator +(IntVector2 v1, IntVector2 v2) {
        return new IntVector2(v1.x + v2.x, v1.y + v2.y);
    }

    public static IntVector2 operator -(IntVector2 v1) {
        return new IntVector2(-v1.x, -v1.y);
    }

    /// <summary>
    /// Adds the negation, so (3, 1) - (1, 2) = (3, 1) + (-1, -2) = (2, -1).
    /// </summary>
    public static IntVector2 operator -(IntVector2 v1, IntVector2 v2) {
        return v1 + -v2;
    }

    /// <summary>
    /// Treats the vector as a column and multiplies it by the matrix, e.g. (0, -1) * West gives
    /// (0*0 + (-1)*1, 0*(-1) + (-1)*0) = (-1, 0).
    /// </summary>
    public static IntVector2 operator *(IntVector2 vector, IntMatrix2 matrix) {
        int x = (vector.x * matrix.m00) + (vector.y * matrix.m01);
        int y = (vector.x * matrix.m10) + (vector.y * matrix.m11);
        return new IntVector2(x, y);
    }

	//Used for movement animations
    public static implicit operator Vector2(IntVector2 v) {
        return new Vector2(v.x, v.y);
    }

	public static bool operator ==(IntVector2 v1, IntVector2 v2) {
		return v1.x == v2.x && v1.y == v2.y;
	}

	public static bool operator !=(IntVector2 v1, IntVector2 v2) {
        return !(v1 == v2);
    }

	/// <summary>
	/// Formats as "[x y]", e.g. "[2 -1]".
	/// </summary>
	public override string ToString() {
        return "[" + x + " " + y + "]";
    }
}
