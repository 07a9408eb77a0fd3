// Stand-in for the Locomotion helper of the outside character-animation code: hands speed and
// direction to the animator's Speed and Direction floats.
using UnityEngine;

public class Locomotion {
	readonly Animator animator;

	public Locomotion(Animator animator) { this.animator = animator; }

	public void Do(float speed, float direction) {
		animator.SetFloat("Speed", speed);
		animator.SetFloat("Direction", direction);
	}
}
