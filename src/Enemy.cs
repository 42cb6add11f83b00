/*
 * Drives an enemy that moves between hint waypoints and shoots at the player. Awake builds its gun
 * under gunParent, and Start aims its IK bones at the player and launches AIRoutine. Every 0.3 to
 * 0.4 seconds that routine reserves a hint by tagging it HintTaken, fires when the gun and the
 * threat budget allow, and picks a facing. Update steers the agent and the animation toward these,
 * and Hit frees the reserved hint on death.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class Enemy : MonoBehaviour {
	public int hp;
	public GameObject gun;
	Gun gunScript;
	public Transform gunParent;
	public Animator anim;

	NavMeshAgent agent;
	Vector3 target; // the goal waypoint
	/// <summary>
	/// Index into AIManager.Instance.hints of the waypoint this enemy has reserved, or -1 when it
	/// holds none.
	/// </summary>
	int targetHint = -1;
	int ignoredHint = -1;
	Quaternion targetRot;
	Vector3 lastFacing;

	const float speedMultiplier = 1.0f;
	const float turnSpeed = 2.0f;

	IKControl[] iks;

	RaycastHit hit;
	const float shootDistance = 20;

	const float updateDistance = 50;
	const float snapTurnAngle = 30;

	public float gunScale = 3f;

	void Awake() {
		agent = GetComponent<NavMeshAgent>();

		GameObject tempGun = Instantiate(gun);
		tempGun.transform.parent = gunParent;
		tempGun.transform.localPosition = Vector3.zero;
		tempGun.transform.localRotation = Quaternion.identity;
		tempGun.transform.localScale = Vector3.one * gunScale;
		gunScript = tempGun.GetComponent<Gun>();
	}

	void Start() {
		iks = GetComponentsInChildren<IKControl>();
		for (int i = 0; i < iks.Length; i++) {
			iks[i].target = Player.Instance.transform;
		}

		StartCoroutine("AIRoutine");
	}

	void Update() {
		agent.SetDestination(target);

		// updateDistance is how close we need to be before we adjust the rotations/animation
		if (Vector3.Distance(transform.position, Player.Instance.transform.position) < updateDistance) {
			// Available boost based on facing change
			Vector3 facing = transform.forward;
			float angle = Vector3.Angle(facing, lastFacing);
			float turnRate = angle / Time.deltaTime;
			lastFacing = facing;

			// Squared speed normalized by 4 squared: 2 units per second gives 4/16 = 0.25.
			float anim_Speed = (agent.velocity.sqrMagnitude / (4.0f * 4.0f)) * speedMultiplier;
			// Turning in place also drives the walk animation, as a fraction of the agent's
			// maximum angular speed.
			float speedTrans = Mathf.Max(anim_Speed, turnRate / agent.angularSpeed);

			anim.SetFloat("Speed", speedTrans);
			// Playback rate follows speed but never drops below half rate while moving; when idle
			// it plays at the normal rate.
			anim.speed = (speedTrans > 0.01f) ? Mathf.Max(0.5f, speedTrans) : 1.0f;
			// Manual turning only happens when nearly stopped, leaving the agent to steer while
			// walking.
			if (anim_Speed < 0.2f) {
				transform.rotation = Quaternion.Slerp(transform.rotation, targetRot, turnSpeed * Time.smoothDeltaTime);
			}
		}
	}

	void LateUpdate() {
		gunParent.LookAt(Player.Instance.transform.position + Vector3.down * 0.3f);
	}

	void Hit(int dmg) {
		hp -= dmg;
		if (hp <= 0) {
			anim.SetTrigger("Dead");

			StopAllCoroutines();
			agent.enabled = false;
			enabled = false;
			GetComponent<Collider>().enabled = false;
			// Releases the reserved hint so other enemies can take it.
			if (targetHint >= 0) {
				AIManager.Instance.hints[targetHint].tag = "Hint";
			}
		}
	}

	IEnumerator AIRoutine() {
		while (true) {
			// Pick a hint node to go to
			if (targetHint < 0 || targetHint == Player.Instance.GetClosestHint()) {
				if (targetHint >= 0) {
					AIManager.Instance.hints[targetHint].tag = "Hint";
					targetHint = -1;
				}

				float bestDist = 999999.9f;
				for (int i = 0; i < AIManager.Instance.hints.Count; i++) {
					// Skip the hint closest to the player
					if (i == Player.Instance.GetClosestHint()) {
						continue;
					}

					float distance = Vector3.Distance(transform.position, AIManager.Instance.hints[i].position);
					// Hints tagged HintTaken belong to other enemies; the strict less-than keeps
					// the first of equally close hints.
					if (distance < bestDist && AIManager.Instance.hints[i].tag != "HintTaken") {
						bestDist = distance;
						targetHint = i;
					}
				}

				// Found a suitable hint to go to
				if (targetHint >= 0) {
					target = AIManager.Instance.hints[targetHint].position;
					AIManager.Instance.hints[targetHint].tag = "HintTaken";
				} else {
					// All of the hints are taken, we will just wait here
					target = transform.position;
				}
			}

			// Raycast from our gun to our target for shooting
			float distanceToPlayer = Vector3.Distance(transform.position, Player.Instance.transform.position);
			if (distanceToPlayer < shootDistance &&
			 Physics.Linecast(gunScript.transform.position, Player.Instance.transform.position, out hit)) {
				// The linecast reports the first collider, so anything between gun and player
				// blocks the shot.
				if (hit.transform.tag == "Player") {
					// A shot waits for the gun's fire rate, then spends from the shared threat budget.
					if (gunScript.CanShoot() && AIManager.Instance.AllowAttack(gunScript.threat)) {
						Debug.DrawLine(gunScript.transform.position, Player.Instance.transform.position, Color.red, 3f);
						gunScript.Shoot();
					}
				}
			}

			// Rotation
			Vector3 lookPos = Player.Instance.transform.position - transform.position;
			Quaternion newTargetRot = Quaternion.LookRotation(lookPos);

			// Small changes keep the old facing, so the enemy only turns once the player has moved
			// more than 30 degrees around it.
			if (Quaternion.Angle(transform.rotation, newTargetRot) > snapTurnAngle) {
				targetRot = newTargetRot;
			}

			yield return new WaitForSeconds(Random.Range(0.3f, 0.4f));
		}
	}
}
