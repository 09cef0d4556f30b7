// Stand-in for the Unity engine's immediate-mode GUI: nothing is drawn and no one clicks its buttons.
namespace UnityEngine
{
	public static class GUI
	{
		public static bool Button(Rect position, string text)
		{
			return false;
		}
	}
}
