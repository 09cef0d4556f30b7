// Stand-in for the Unity engine's Space: whether a rotation is about world or local axes.
namespace UnityEngine
{
	public enum Space
	{
		World,
		Self,
	}
}
