// Stand-in for the Unity engine's immediate-mode GUI: nothing is drawn; a button is clicked when
// the host's mouse button is released inside it (GUI space: y down from the screen's top).
namespace UnityEngine
{
	public static class GUI
	{
		public static bool Button(Rect position, string text)
		{
			Vector3 mouse = Input.mousePosition;
			float guiY = Screen.height - mouse.y;
			return Input.GetMouseButtonUp(0)
				&& mouse.x >= position.x && mouse.x <= position.x + position.width
				&& guiY >= position.y && guiY <= position.y + position.height;
		}
	}
}
