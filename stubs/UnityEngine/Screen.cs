// Stand-in for the Unity engine's Screen: a fixed 640 x 960 portrait phone screen (the 2:3 the
// game is laid out for).
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; internal set; } = 640;
		public static int height { get; internal set; } = 960;
	}
}
