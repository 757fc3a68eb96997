/*
 * Immutable 2x2 integer matrix that IntVector2's multiply operator uses to rotate grid offsets;
 * the four statics give one matrix per facing.
 */
using System;
[Serializable]
public class IntMatrix2 {
    public readonly int m00;
    public readonly int m01;
    public readonly int m10;
    public readonly int m11;

	//Matrix for rotation
    public IntMatrix2(int m00, int m01, int m10, int m11) {
        this.m00 = m00;
        this.m01 = m01;
        this.m10 = m10;
        this.m11 = m11;
    }

	//For when the robot is facing North
	public static IntMatrix2 North = new IntMatrix2(1, 0, 0, 1);
	public static IntMatrix2 South = new IntMatrix2(-1, 0, 0, -1);
	/// <summary>
	/// Rotates forward (0, -1) to (1, 0): x = 0*0 + (-1)*(-1) = 1, y = 0*1 + (-1)*0 = 0.
	/// </summary>
	public static IntMatrix2 East = new IntMatrix2(0, -1, 1, 0);
	public static IntMatrix2 West = new IntMatrix2(0, 1, -1, 0);
}
