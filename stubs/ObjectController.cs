// Stand-in for Google VR's HelloVR ObjectController as the author changed it: an inventory slot's gaze highlight.
using UnityEngine;

namespace GoogleVR.HelloVR {
	public class ObjectController : MonoBehaviour {
		public Color originalColor;
		public Color gazedAtColor = new Color(1, 1, 0);

		public void SetGazedAt(bool gazedAt) {
			GetComponent<SpriteRenderer>().color = gazedAt ? gazedAtColor : originalColor;
		}
	}
}
