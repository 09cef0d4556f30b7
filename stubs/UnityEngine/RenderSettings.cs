// Stand-in for the Unity engine's RenderSettings: keeps the scene's fog color; renders nothing.
namespace UnityEngine
{
	public class RenderSettings : Object
	{
		public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
	}
}
