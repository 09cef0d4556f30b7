// Stand-in for the Unity UI (uGUI) Image: keeps its fill amount; draws nothing.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		private float fill = 1f;

		// 0..1
		public float fillAmount
		{
			get { return fill; }
			set { fill = Mathf.Clamp01(value); }
		}
	}
}
