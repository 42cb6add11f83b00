/*
 * Drives a singleton player: per-frame movement and turning built up from input calls, tracking of
 * the nearest AI hint, and a six-slot inventory that also serves as health. Input code calls Walk
 * and AddTurn, and Update applies the summed motion through the CharacterController and then
 * zeroes it, doing nothing while the inventory is open. Each accepted hit destroys the last
 * inventory item, and removing slot 0 reloads the first scene. A pickup either fills a free slot
 * or opens the inventory so the player can choose a slot to replace. A gun can be equipped only
 * when its typeId is among the collected ammo types.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

public class Player : MonoBehaviour {

    /// <summary>
    /// Set in Awake so other scripts can reach the player from their own Update or Start.
    /// </summary>
    public static Player Instance;

	// Components
	public Transform head;
	public PlayerGun playerGun;
	public HurtEffect hurtEffect;
	private CharacterController charController;

	// Resources
	public float speed		= 0.1f;
	public float turnAmount	= 90f;
	private float turn;
	private Vector3 movement = Vector3.zero;

	// Inventory
	public bool inventoryOpen;
	private bool newItemInventory;
	public GameObject inventory;
	public GoogleVR.HelloVR.ObjectController[] objectControllers;
	public GameObject defaultGun;
	public GameObject[] emptyInventorySlots;
	public Transform[] inventorySlotTransforms;
	public SpriteRenderer[] inventorySlotRenderers;
	public GameObject inventoryPreview;
	public SpriteRenderer inventoryPreviewRenderer;
	public TextMeshProUGUI itemDescriptionText;
	/// <summary>
	/// Index i matches UI slot i, and slot 0 holds the default gun; RemoveAt shifts later entries
	/// down.
	/// </summary>
	List<GameObject>inventoryObjects = new List<GameObject>();
	int maxInventorySpace = 6;
	/// <summary>
	/// Seeded with 0 in Start and given one entry per ammo item held, so duplicates are kept and
	/// Remove drops only one of them.
	/// </summary>
	List<int> ammoTypes = new List<int>();
	GameObject newItem;

	int closestHint;
	public bool canDie = true;
	/// <summary>
	/// Time.time before which hits are ignored; with damageTakeRate 1.0, a hit at t=5.2 blocks
	/// further hits until after t=6.2.
	/// </summary>
	float damageTimer;
	float damageTakeRate = 1.0f;

	public TextMeshProUGUI qualityText;
	bool highQuality = true;

	void Awake(){
		Instance = this;
	}

	void Start () {
		ammoTypes.Add(0);
		// Fills the list first because AddToInventory writes by index and needs the entries to
		// exist.
		for(int i = 0; i < maxInventorySpace; i++){
			inventoryObjects.Add(emptyInventorySlots[i]);
			AddToInventory(i, emptyInventorySlots[i]);
		}
		// The default gun overwrites the slot 0 placeholder; SetCurrentGun equips it only if its
		// typeId is in ammoTypes.
		AddToInventory(0, defaultGun);
		SetCurrentGun(defaultGun);
		charController = GetComponent<CharacterController>();
		inventory.SetActive(inventoryOpen);
	}


	void Update () {
		MovementUpdate();
		AIUpdate();	
	}
	void DebugUpdate(){
		if(Input.GetKeyDown(KeyCode.D)){
			TakeDamage();
		}
	}
	/// <summary>
	/// Linear scan that keeps the index of the nearest hint; for distances 4, 2 and 3, closestHint
	/// ends as 1. With no hints it keeps its old value.
	/// </summary>
	void AIUpdate(){
		float closestDistance = 999999.9f;
        for (int i = 0; i < AIManager.Instance.hints.Count; i++)
        {
            float distance = Vector3.Distance(transform.position, AIManager.Instance.hints[i].position);
            if (distance < closestDistance) {
				closestDistance = distance;
				closestHint = i;
			}
        }
	}

	void MovementUpdate(){
		if(!inventoryOpen){
			if(!charController.isGrounded){
				// A fixed 0.1 units per frame of fall while airborne, not scaled by deltaTime.
				movement += Vector3.down * 0.1f;
			}
			ApplyMovement();
			// Reset after applying so each Walk or AddTurn contribution lasts only one movement
			// update.
			ResetMovement();
		}
	}
	void ApplyMovement(){
		charController.Move(movement);
		transform.Rotate(Vector3.up*turn);
	}
	void ResetMovement(){
		movement = Vector3.zero;
		turn = 0;
	}
	public void Walk(Vector3 dir){
		AddMovement(dir * speed);
	}
	public void AddMovement(Vector3 mov){
		movement += mov;
	}

	public void TurnLeft(){
		AddTurn(-1);	
	}
	public void TurnRight(){
		AddTurn(1);
	}
	public void AddTurn(float t){
		// With turnAmount 90, one TurnRight rotates the player 90 degrees about Y on the next
		// movement update.
		turn += t*turnAmount;
	}

	public void Hit(int dmg){
		if(canDie && Time.time > damageTimer){
			damageTimer = Time.time + damageTakeRate;
			// Closing the inventory clears any pending swap choice.
			if(inventoryOpen){
				ToggleInventory();
			}
			AudioManager.Instance.PlaySound("Hurt", transform.position);
			hurtEffect.Play();
			// Drops the last item; when only slot 0 remains, the index is 0 and
			// RemoveFromInventory reloads the scene.
			RemoveFromInventory(inventoryObjects.Count-1);
		}
	}

	/// <summary>
	/// Causes the same item loss as Hit but with no cooldown, sound or effect.
	/// </summary>
	public void TakeDamage(){
		Debug.Log("Take damage");
		RemoveFromInventory(inventoryObjects.Count-1);
	}

	public void ToggleInventory(){

		AudioManager.Instance.PlaySound("UIClick", inventory.transform.position);

		// Closing discards the pending new item without moving it.
		if(inventoryOpen){
			newItem = null;
			newItemInventory = false;
		}
		inventoryOpen = !inventoryOpen;

		for(int i = 0; i < objectControllers.Length; i++){
			objectControllers[i].SetGazedAt(false);
		}
		for(int i = 0; i < maxInventorySpace;i++){
			// Hides the renderers of slots past the end of the list.
			inventorySlotRenderers[i].enabled = i < inventoryObjects.Count;
		}
		// Places the panel half a unit ahead along the horizontal gaze, so looking up or down
		// doesn't tilt it.
		Vector3 dir = Vector3.ProjectOnPlane(head.forward, Vector3.up).normalized;
		inventory.transform.position = head.position + dir*0.5f;
		inventory.transform.forward = dir;
		inventory.SetActive(inventoryOpen);
		// Drops movement queued this frame so it isn't applied once the panel closes.
		ResetMovement();
	}

	public void OpenNewItemInventory(GameObject go){
		// Ignored while a swap is pending.
		if(newItem == null){
			// With a free slot the item is appended and the panel opens to show it. When the
			// inventory is full, the item is held in newItem and the panel opens in swap mode for
			// PressInventorySlot.
			if(inventoryObjects.Count < maxInventorySpace){
				GameObject lootBox = null;
	            // The loot box is found before AddToInventory reparents the item, and is destroyed
	            // after a short delay.
	            if (go.transform.parent != null && go.transform.parent.GetComponent<LootBox>())
	            {
	                lootBox = go.transform.parent.gameObject;
	            }
				AddToPreview(go.GetComponent<Item>());
				inventoryObjects.Add(go);
				AddToInventory(inventoryObjects.Count-1, go);
				ToggleInventory();
				if(lootBox != null){
					Destroy(lootBox, 0.1f);
				}
			} else {
				newItemInventory = true;
				newItem = go;
				AddToPreview(newItem.GetComponent<Item>());
				ToggleInventory();
			}
		}

	}
	/// <summary>
	/// The slot must already exist in the list. The item is parented under the slot transform and
	/// hidden, and its sprite and colour are copied to the slot renderer and gaze controller.
	/// </summary>
	void AddToInventory(int slot, GameObject go){
		Item script = go.GetComponent<Item>();
		if(script != null){
			Debug.Log("Adding to inventory slot" + slot + ": " + go);
			inventoryObjects[slot] = go;
			switch(script.type){
				case Item.ItemType.ammo:
					ammoTypes.Add(script.typeId);
				break;
			}
			go.transform.parent = inventorySlotTransforms[slot];
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.SetActive(false);
			inventorySlotRenderers[slot].sprite = script.image;
			inventorySlotRenderers[slot].color = script.color;
			objectControllers[slot].originalColor = script.color;
			inventorySlotTransforms[slot].gameObject.SetActive(true);
		} else {
			Debug.LogError("Can't add items without Item script to inventory.");
		}
	}
	/// <summary>
	/// With removeFromList false the object is destroyed but its list entry stays, so a swap can
	/// overwrite that index.
	/// </summary>
	void RemoveFromInventory(int slot, bool removeFromList = true){
		if(slot == 0){
			UnityEngine.SceneManagement.SceneManager.LoadScene(0);
		}
		if(inventoryObjects[slot] == null){
			Debug.Log("Can't remove item from slot " + slot + ": Slot is emoty.");
			return;
		}
		Item script = inventoryObjects[slot].GetComponent<Item>();
		switch(script.type){
			case Item.ItemType.gun:
				// Falls back to the default gun when the removed gun is the one equipped.
				if(playerGun.currentGun == script.GetComponent<Gun>()){
					SetCurrentGun(defaultGun);
				}
			break;
			case Item.ItemType.ammo:
				ammoTypes.Remove(script.typeId);
			break;
		}
		GameObject go = inventoryObjects[slot];
		if(removeFromList){
			inventoryObjects.RemoveAt(slot);
			inventorySlotTransforms[slot].gameObject.SetActive(false);
		}
		Destroy(go);
	}
	public void PressInventorySlot(int slot){
		if(newItemInventory){
			// Slot 0 cannot be replaced; it gets a different click and nothing changes.
			if(slot == 0){
				AudioManager.Instance.PlaySound("UIClick", inventory.transform.position, 1, 0.5f);
				return;
			}
			AudioManager.Instance.PlaySound("UIClick", inventory.transform.position);
			GameObject lootBox = null;
            if (newItem.transform.parent != null && newItem.transform.parent.GetComponent<LootBox>())
            {
                lootBox = newItem.transform.parent.gameObject;
            }
 			// Destroys the old item but keeps its entry, so newItem takes the same index.
 			RemoveFromInventory(slot, false);
			newItem.transform.parent = null;
			newItem.SetActive(false);
			AddToInventory(slot, newItem);
			newItem = null;
			ToggleInventory();
			if(lootBox != null){
				Destroy(lootBox, 0.1f);
			}
		} else {
			// Outside swap mode only guns respond, by being equipped.
			switch(inventoryObjects[slot].GetComponent<Item>().type){
				case Item.ItemType.gun:
					AudioManager.Instance.PlaySound("UIClick", inventory.transform.position);
					SetCurrentGun(inventoryObjects[slot]);
				break;
				default:
					AudioManager.Instance.PlaySound("UIClick", inventory.transform.position, 1, 0.5f);
				break;
			}
		}
	}
	public void HoverInventortSlot(int slot){
		// While a swap is pending, the preview stays on the new item.
		if(!newItemInventory){
			if(inventoryObjects[slot] != null){
				AddToPreview(inventoryObjects[slot].GetComponent<Item>());
			}
		}
	}

	public void AddToPreview(Item item){
		inventoryPreviewRenderer.sprite = item.image;
		inventoryPreviewRenderer.color = item.color;
		itemDescriptionText.text = item.descriptiveName + "\n" + item.description;
	}

	public void SetCurrentGun(GameObject gun){
		// Does nothing unless a matching ammo type has been collected. Otherwise it hides the
		// previous gun and puts the new one at PlayerGun's origin.
		if(ammoTypes.Contains(gun.GetComponent<Item>().typeId)){
			if(playerGun.currentGun != null){
				playerGun.currentGun.gameObject.SetActive(false);
			}
			playerGun.currentGun = gun.GetComponent<Gun>();
			gun.transform.parent = playerGun.transform;
			gun.transform.localPosition = Vector3.zero;
			gun.transform.localRotation = Quaternion.identity;
			gun.SetActive(true);
		}
	}

	public void ChangeQuality(){
		highQuality = !highQuality;
		// Toggles MSAA between 2 samples and off.
		QualitySettings.antiAliasing = highQuality ? 2 : 0;
		qualityText.text = "Quality\n" + (highQuality ? "High" : "Low");
		Debug.Log("AA: " + QualitySettings.antiAliasing);
	}

	public int GetClosestHint(){
		return closestHint;
	}
}
