// Stand-in for the Unity engine's WaitForEndOfFrame: a coroutine that yields it resumes at the end
// of the frame, after LateUpdate.
namespace UnityEngine
{
	public sealed class WaitForEndOfFrame
	{
	}
}
