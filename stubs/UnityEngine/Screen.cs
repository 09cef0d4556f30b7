// Stand-in for the Unity engine's Screen: a fixed 1280 x 720 landscape screen.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; internal set; } = 1280;
		public static int height { get; internal set; } = 720;
	}
}
