/*
 * Fires pooled bullets from its tip along its forward direction, with a cooldown of fireRate
 * seconds and a threat cost that callers read.
 */
using UnityEngine;

public class Gun : MonoBehaviour {
	public Transform tip;
	float fireTimer;
	public float fireRate = 1;
	public string bulletName;
	public float threat = 0.3f;

	public bool CanShoot() {
		return (Time.time > fireTimer);
	}

	public virtual void Shoot() {
		AudioManager.Instance.PlaySound(bulletName, tip.position);
		fireTimer = Time.time + fireRate;
		GameObject bullet = PathologicalGames.PoolManager.Pools["BulletPool"].Spawn(bulletName).gameObject;
		bullet.GetComponent<DefaultBullet>().Init(tip.position, transform.forward);
	}
}
