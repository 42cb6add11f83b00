/*
 * Moves a pooled bullet in a straight line each physics step and, on a collision while active,
 * sends Hit with its damage and returns itself to the pool.
 */
using PathologicalGames;
using UnityEngine;

public class DefaultBullet : MonoBehaviour {
	public int damage = 1;
	public float speed = 10;

	Vector3 direction;
	Rigidbody rb;

	void Awake() {
		rb = GetComponent<Rigidbody>();
	}

	void FixedUpdate() {
		rb.MovePosition(transform.position + direction * speed * Time.fixedDeltaTime);
	}

	public void Init(Vector3 pos, Vector3 dir) {
		// Clears leftover physics motion from the bullet's previous use.
		rb.velocity = Vector3.zero;
		rb.angularVelocity = Vector3.zero;

		transform.position = pos;
		direction = dir;
	}

	void OnCollisionEnter(Collision collision) {
		if (gameObject.activeInHierarchy) {
			collision.transform.SendMessage("Hit", damage, SendMessageOptions.DontRequireReceiver);
			PoolManager.Pools["BulletPool"].Despawn(transform);
		}
	}
}
