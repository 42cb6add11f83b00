/*
 * Reads the dominant Google VR controller. A touchpad double click within 0.2 s turns the player
 * when made on the left or right edge, holding the touchpad walks toward the touch direction
 * relative to the hand, and the App button toggles the inventory.
 */
using UnityEngine;

public class PlayerInput : MonoBehaviour {

	public Player player;
	public Transform hand;
	float lastClickTimer;
	int clicks;
	float doubleClickRate = 0.2f;
	
	void Update () {
		GvrControllerInputDevice controller = GvrControllerInput.GetDevice(GvrControllerHand.Dominant);

		if(controller.GetButtonDown(GvrControllerButton.TouchPadButton)){
			clicks++;
			// On a second click inside the window, touch x below -0.5 turns left and above 0.5
			// turns right. A click in the middle resets the count without turning.
			if(clicks > 1){
				if(controller.TouchPos.x < -0.5f){
					player.TurnLeft();
				} else if(controller.TouchPos.x > 0.5f){
					player.TurnRight();
				}
				clicks = 0;
			}
			lastClickTimer = Time.time + doubleClickRate;
		} 
		if(Time.time > lastClickTimer){
			clicks = 0;
		}

		if(controller.GetButton(GvrControllerButton.TouchPadButton)){
			Vector3 movement = new Vector3(controller.TouchPos.x, 0, controller.TouchPos.y);
			Vector3 dir = hand.TransformDirection(movement);
			// Flattening and normalizing gives full speed for any touch off centre; a zero vector
			// stays zero.
			dir = Vector3.ProjectOnPlane(dir, Vector3.up);
			dir.Normalize();
			player.Walk(dir);
		}

		if(controller.GetButtonDown(GvrControllerButton.App)){
			player.ToggleInventory();
		}
	}
}
