// Stand-in for the Unity engine's WaitForSeconds: a coroutine that yields it resumes once that many
// seconds of scaled game time have passed.
namespace UnityEngine
{
	public sealed class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}
}
