/*
 * Holds a global threat budget, draining 0.33 per second, that gates enemy attacks, and collects
 * its child transforms into the hint list.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIManager : MonoBehaviour {
	public static AIManager Instance;

	public List<Transform> hints;

	float threatLevel;
	float threatThreshold = 2.0f;

	void Awake() {
		Instance = this;

		for (int i = 0; i < transform.childCount; i++) {
			hints.Add(transform.GetChild(i));
		}
	}

	void Update() {
		threatLevel -= Time.deltaTime * 0.33f;
		if (threatLevel < 0) {
			threatLevel = 0;
		}
	}

	public bool AllowAttack(float attackThreat) {
		// Only the current level is checked, so one attack may push it past the threshold.
		if (threatLevel < threatThreshold) {
			threatLevel += attackThreat;
			return true;
		}
		return false;
	}
}
