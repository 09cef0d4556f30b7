// Stand-in for the Unity engine's ThreadPriority (background loading priority), with Unity's values.
namespace UnityEngine
{
	public enum ThreadPriority
	{
		BelowNormal = 1,
		Normal = 2,
	}
}
