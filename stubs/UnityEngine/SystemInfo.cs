// Stand-in for the Unity engine's SystemInfo: a fixed device identifier.
namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get { return "0f1e2d3c4b5a69788796a5b4c3d2e1f0"; }
		}
	}
}
