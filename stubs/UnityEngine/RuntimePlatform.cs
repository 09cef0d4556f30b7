// Stand-in for the Unity engine's RuntimePlatform: the platforms the code tests for, with Unity's values.
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		IPhonePlayer = 8,
		Android = 11,
	}
}
