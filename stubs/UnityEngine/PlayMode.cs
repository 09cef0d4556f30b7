// Stand-in for the Unity engine's PlayMode: which other animations Animation.Play/CrossFade stop.
namespace UnityEngine
{
	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}
}
