/*
 * Blinks a renderer by toggling it every 0.1 seconds over six steps; calling Play again stops any
 * running blink and starts over.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HurtEffect : MonoBehaviour {
	public Renderer renderer;

	public void Play() {
		StopAllCoroutines();
		StartCoroutine("HurtAnim");
	}

	IEnumerator HurtAnim() {
		renderer.enabled = false;
		for (int i = 0; i < 6; i++) {
			renderer.enabled = !renderer.enabled;
			yield return new WaitForSeconds(0.1f);
		}
	}
}
