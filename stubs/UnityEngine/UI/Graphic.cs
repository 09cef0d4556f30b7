// Stand-in for the Unity UI (uGUI) Graphic: base of the drawable UI elements; draws nothing.
namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
	}
}
