//A Doubly Linked Circular List, used for the robot
public class RotationStep {
	private RotationStep _left;
	private RotationStep _right;
	public readonly IntMatrix2 matrix;
	public RotationStep(IntMatrix2 matrix) {
		this.matrix = matrix;
	}

	public RotationStep left {
		get { return _left; }
		private set { _left = value; }
	}

	public RotationStep right {
		get { return _right; }
		private set { _right = value; }
	}

	/// <summary>
	/// Inserts next directly right of this node and returns next so calls chain; on a lone node the
	/// pair form a two-node ring, later calls splice next between this node and its old right
	/// neighbour.
	/// </summary>
	public RotationStep PushRight(RotationStep next) {
		if(right == null) {
			right = left = next;
			next.right = next.left = this;
		} else {
			RotationStep oldRight = right;
			right = next;
			next.right = oldRight;
			next.left = this;
			oldRight.left = next;
		}
		return next;
	}
}
