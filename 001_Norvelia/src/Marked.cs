/*
 * On each enable, sets this object's yaw from MathUtils.GetRandomFloat(0, 360). It then sets the
 * speed of one clip on each of the three claws from GetRandomFloat(0.4, 1).
 */
using UnityEngine;

public class Marked : MonoBehaviour {

	public Transform claw1;
	public Transform claw2;
	public Transform claw3;

	string anim;
	void OnEnable () {
		transform.localRotation = Quaternion.Euler(0,MathUtils.GetRandomFloat(0,360),0);
		// The clip name comes from claw1's default clip, and claw2 and claw3 are indexed by that
		// same name.
		anim = claw1.GetComponent<Animation>().clip.name;
		claw1.GetComponent<Animation>()[anim].speed = MathUtils.GetRandomFloat(0.4F, 1F);
		claw2.GetComponent<Animation>()[anim].speed = MathUtils.GetRandomFloat(0.4F, 1F);
		claw3.GetComponent<Animation>()[anim].speed = MathUtils.GetRandomFloat(0.4F, 1F);
	}
}
