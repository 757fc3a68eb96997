/*
 * Models the robot's grid position and facing and drives its on-screen image through a nested
 * RobotAnimator. Facing is a node in a four-step RotationStep ring built in the static
 * constructor, so turns follow right or left links and the node's matrix rotates relative offsets.
 * Most actions change state at once and return a coroutine from the animator for the caller to
 * run; TurnAround instead starts its own on the scene's Controller. Reset restores the start
 * position and facing captured at construction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Robot {
	private RotationStep rotation;
	private RotationStep startRotation;
	private IntVector2 position;
	private IntVector2 startPosition;
	private RobotAnimator animator;

	/// <summary>
	/// The animator is created before SetImageRotationInstant because it reads the facing back
	/// through this robot.
	/// </summary>
	public Robot(IntVector2 startPosition, RotationStep startRot, Transform image) {
		rotation = startRotation = startRot;
		this.startPosition = position = startPosition;
		animator = new RobotAnimator(this, image);

		animator.SetImageRotationInstant();
		Reset();
	}

	public IntVector2 GetGridPosition() {
		return position;
	}

	public void Reset() {
		rotation = startRotation;
		position = startPosition;
		
		animator.SetImageRotationInstant();
		animator.ResetAnim();	
	}

	public IntVector2 RelativePosition(IntVector2 offset) {
		// Rotates an offset given in the robot's own frame and adds it to the position, e.g. at
		// (2, 3) facing East, forward (0, -1) becomes (1, 0), giving (3, 3).
		return position + offset * rotation.matrix;
	}

	/// <summary>
	/// With North's identity matrix, moving forward lowers y, the row index.
	/// </summary>
	public static readonly IntVector2 forward = new IntVector2(0, -1);
	public static readonly IntVector2 forwardJump = new IntVector2(0, -2);
	public static readonly RotationStep North = new RotationStep(IntMatrix2.North), South = new RotationStep(IntMatrix2.South),
										East = new RotationStep(IntMatrix2.East), West = new RotationStep(IntMatrix2.West);
	static Robot() {
		// Links right as North, East, South, West and back to North; left runs the other way, so
		// North.left is West.
		North.PushRight(East).PushRight(South).PushRight(West);
	}

	/// <summary>
	/// The facing changes before the returned animation is run, so grid logic sees the new
	/// direction immediately.
	/// </summary>
	public IEnumerator TurnRight() {
		AudioHandeler.PlaySFX(AudioHandeler.SFX.Rotate);
		rotation = rotation.right;
		return animator.SetImageRotation();
	}
	public IEnumerator TurnLeft() {		
		AudioHandeler.PlaySFX(AudioHandeler.SFX.Rotate);
		rotation = rotation.left;
		return animator.SetImageRotation();
	}

	/// <summary>
	/// Two right steps make a half turn; the animation runs without the caller waiting for it.
	/// </summary>
	public void TurnAround() {
		AudioHandeler.PlaySFX(AudioHandeler.SFX.Rotate);
		rotation = rotation.right.right;
		GameObject.FindObjectOfType<Controller>().StartCoroutine(animator.SetImageRotation());
	}

	public IEnumerator Wave() {
		return animator.Wave();
	}

	public void StartJumpAnimation() {
		animator.StartJumpAnimation();
	}

	public IEnumerator Fall() {
		AudioHandeler.PlaySFX(AudioHandeler.SFX.Hole);
		return animator.Fall();
	}

	public void CoverInSoot() {
		animator.CoverInSoot();
	}



	/// <summary>
	/// Only updates the logical cell and plays a sound; moving the image happens elsewhere.
	/// </summary>
	public void SetGridPosition(IntVector2 position) {
		AudioHandeler.PlaySFX(AudioHandeler.SFX.Movement);
		this.position = position;
	}
	public void SetRotation(RotationStep rotation) {
		this.rotation = rotation;
		animator.SetImageRotationInstant();
	}
	public RotationStep GetRotation() {
		return rotation;
	}
	public void SetColor(Color c) {
		animator.SetColor(c);
	}

	public void DestroyObject() {
		GameObject.Destroy(animator.image.gameObject);
	}

	/// <summary>
	/// Yielding the nested enumerator makes a Unity coroutine run it to completion before
	/// continuing.
	/// </summary>
	public IEnumerator PlayExplodeAnim() {
		yield return animator.PlayExplodeAnim();
	}

	public void SetSpriteHidden(bool hidden) {
		animator.SetSpriteHidden(hidden);
	}

	//Animations for the Robot
	public class RobotAnimator {
		private Robot robot;
		public Transform image;
		private Animator anim;
		private Image colorImage;

		//Animations for the Robot
		public RobotAnimator(Robot robot, Transform image) {
			this.robot = robot;
			this.image = image;
			//Gets the color, image, and animation of the robot
			try {
				colorImage = image.GetChild(1).GetChild(0).GetComponent<Image>();
				anim = image.GetComponentInParent<Animator>();
			} catch {
				colorImage = null;
				anim = null;
			}
		}

		//Wave Animation
		public IEnumerator Wave() {
			// Waits one second before and one after the trigger so the wave has room on both
			// sides.
			yield return new WaitForSeconds(1.0f);
			AudioHandeler.PlaySFX(AudioHandeler.SFX.WaveBack);
			anim.SetTrigger("Wave");
			yield return new WaitForSeconds(1.0f);
		}

		//Jump Animation
		public void StartJumpAnimation() {
			anim.SetTrigger("Jump");
		}

		public void CoverInSoot() { }

		//Falling Animation
		public IEnumerator Fall() {
			anim.SetTrigger("Fall");
			yield return new WaitForSeconds(1.0f);
		}

		//Reset Animation
		public void ResetAnim() {
			if(anim) {
				anim.SetTrigger("Reset");
			}
		}

		//Sets the rotation of the robot when there has been a change 
		public IEnumerator SetImageRotation() {
			//Determines the rotation dependent on which direction the robot is facing
			RotationStep rotation = robot.GetRotation();
			Quaternion targetRotation;
			// Compared by reference against the four shared nodes; an unrotated image represents
			// South, North is a half turn.
			if(rotation == Robot.North) {
				targetRotation = Quaternion.Euler(0, 0, 180);
			} else if(rotation == Robot.East) {
				targetRotation = Quaternion.Euler(0, 0, 90);
			} else if(rotation == Robot.South) {
				targetRotation = Quaternion.Euler(0, 0, 0);
			} else {
				targetRotation = Quaternion.Euler(0, 0, 270);
			}

			//Rotates the robot for 0.3 seconds
			Quaternion startRotation = image.rotation;
			float currentTime = 0;
			while(currentTime < 0.3f) {
				currentTime += Time.deltaTime;
				image.rotation = Quaternion.Lerp(startRotation, targetRotation, currentTime / 0.3f);
				yield return null;
			}
			yield return new WaitForSeconds(0.3f);
		}

		//Sets the image rotation instantly
		public void SetImageRotationInstant() {
			//Determines the rotation dependent on which direction the robot is facing
			IntMatrix2 rotationMatrix = robot.GetRotation().matrix;
			// IntMatrix2 has no equality operator, so these are reference comparisons that work
			// because each RotationStep holds one of these same static instances.
			if(rotationMatrix == IntMatrix2.North) {
				image.rotation = Quaternion.Euler(0, 0, 180);
			} else if(rotationMatrix == IntMatrix2.East) {
				image.rotation = Quaternion.Euler(0, 0, 90);
			} else if(rotationMatrix == IntMatrix2.South) {
				image.rotation = Quaternion.Euler(0, 0, 0);
			} else {
				image.rotation = Quaternion.Euler(0, 0, 270);
			}
		}

		//Sets the color of the robot 
		public void SetColor(Color color) {
			colorImage.color = color;
		}


		//Explode animation
		public IEnumerator PlayExplodeAnim() {
			anim.SetTrigger("Die");
			AudioHandeler.PlaySFX(AudioHandeler.SFX.Explosion);
			yield return new WaitForSeconds(1.0f);
		}

		public void SetSpriteHidden(bool hidden) {
			// Toggles the Image on the image transform itself, not the coloured child used by
			// SetColor.
			image.GetComponent<Image>().enabled = !hidden;
		}
	}
}
