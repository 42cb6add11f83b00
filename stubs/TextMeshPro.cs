// Stand-in for TextMesh Pro's UI text (TMPro.TextMeshProUGUI) and its base in UnityEngine.UI.
namespace UnityEngine.UI {
	public class Graphic : MonoBehaviour {
	}
}

namespace TMPro {
	public class TextMeshProUGUI : UnityEngine.UI.Graphic {
		public string text = "";
	}
}
