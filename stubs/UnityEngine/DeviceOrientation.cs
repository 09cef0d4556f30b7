// Stand-in for the Unity engine's DeviceOrientation: the orientations named here, with Unity's values; the device is held landscape.
namespace UnityEngine
{
	public enum DeviceOrientation
	{
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
	}
}
