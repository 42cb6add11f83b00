// Stand-in for the headset's controller (Google VR's GvrControllerInput): one device that the host feeds once a frame.
using UnityEngine;

public enum GvrControllerHand { Dominant }

public enum GvrControllerButton { TouchPadButton = 1, App = 2 }

public static class GvrControllerInput {
	static GvrControllerInputDevice device = new GvrControllerInputDevice();

	public static GvrControllerInputDevice GetDevice(GvrControllerHand hand) => device;
}

public class GvrControllerInputDevice {
	GvrControllerButton held, down;
	public Vector2 TouchPos { get; private set; }

	public bool GetButton(GvrControllerButton button) => (held & button) != 0;
	public bool GetButtonDown(GvrControllerButton button) => (down & button) != 0;

	// The buttons held and the touch position this frame; a button is down on the frame it is first held.
	public void Feed(GvrControllerButton buttons, Vector2 touchPos) {
		down = buttons & ~held;
		held = buttons;
		TouchPos = touchPos;
	}
}
