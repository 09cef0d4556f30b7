// Stand-in for the Unity UI (uGUI) MaskableGraphic: a Graphic that a mask can clip; draws nothing.
namespace UnityEngine.UI
{
	public class MaskableGraphic : Graphic
	{
	}
}
