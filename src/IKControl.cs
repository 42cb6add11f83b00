/*
 * Turns a bone toward a target after animation each frame, either aiming straight at a point just
 * below it or blending toward it when the target is roughly in front.
 */
using UnityEngine;

public class IKControl : MonoBehaviour {
	public Vector3 rotVector;
	public Transform target;
	public bool lookAt;

	public float strenght = 1f;

	void LateUpdate() {
		if (lookAt) {
			transform.LookAt(target.position + Vector3.down * 0.5f);
		} else {
			Vector3 vectorToTarget = target.position - transform.position;

			// Only if we are not facing away enough
			const float rotThreshold = 0.25f;
			// The target vector is not normalized, so the dot product is distance times cosine and
			// the threshold loosens with distance.
			if (Vector3.Dot(vectorToTarget, transform.forward) > rotThreshold) {
				// rotVector is converted from local to world space and used as the up direction
				// for the look.
				Quaternion targetRotation = Quaternion.LookRotation(vectorToTarget, transform.TransformVector(rotVector));
				transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, strenght);
			}
		}
	}
}
