// Stand-in for the Unity UI (uGUI) Text: keeps its string; draws nothing.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		private string content = "";

		public virtual string text
		{
			get { return content; }
			set { content = value; }
		}
	}
}
