/*
 * Aims the gun from the hand toward a target each frame. When autoshoot is on, it fires at enemies
 * and opens crates by gaze. A thin sphere cast on the enemy layers fires whenever the current gun
 * can shoot. While the inventory is closed, a short cast on the item layers makes the hit loot box
 * rumble and builds up gaze time. At 1.5 s it passes the box's first child to
 * Player.OpenNewItemInventory.
 */
using UnityEngine;

public class PlayerGun : MonoBehaviour {

	public Transform hand;
	public Transform target;
	public Gun currentGun;
	public bool autoshoot = false;
	RaycastHit hit;
	public LayerMask enemyLayers, itemLayers;
	
	/// <summary>
	/// A 0.01 radius makes each cast almost a plain ray.
	/// </summary>
	float autoshootRadius = 0.01f;
	float autoshootDistance = 20f;
	float autoPickupDistance = 1.2f;
	float itemPickupTime = 1.5f;

	Ray ray;
	float itemPickupTimer;
	LootBox lastLootBox;

	void Awake(){
		ray = new Ray();
	}

	void Update () {
		transform.position = hand.position;
		transform.forward = target.position - hand.position;
		if(autoshoot && currentGun.CanShoot()){
			ray.origin = transform.position;
			ray.direction = transform.forward;
			if(Physics.SphereCast(ray, autoshootRadius, autoshootDistance, enemyLayers)){
				Shoot();
			}
		}
		if(autoshoot && !Player.Instance.inventoryOpen){
			ray.origin = transform.position;
			ray.direction = transform.forward;
			if(Physics.SphereCast(ray, autoshootRadius, out hit, autoPickupDistance, itemLayers)){
				// Anything on the item layers must carry a LootBox and hold its item as first
				// child.
				lastLootBox = hit.transform.GetComponent<LootBox>();
				lastLootBox.Rumble();
				itemPickupTimer += Time.deltaTime;
				// Aiming at a crate within 1.2 units adds time until 1.5 s is reached. Looking
				// away or picking up resets the timer and stops the rumble.
				if(itemPickupTimer >= itemPickupTime){
					// Zeroed first so that one pickup fires per 1.5 s of steady gaze.
					itemPickupTimer = 0;
					AudioManager.Instance.PlaySound("OpenLoot", hit.transform.position);
					hit.transform.GetComponent<LootBox>().StopRumble();
					PickUp(hit.transform.GetChild(0).gameObject);
				}
			} else {
				if(lastLootBox != null){
					lastLootBox.StopRumble();
				}
				itemPickupTimer = 0;
			}
		}		
	}

	public void Shoot(){
		currentGun.Shoot();
	}
	public void PickUp(GameObject go){
		Player.Instance.OpenNewItemInventory(go);
	}

}
