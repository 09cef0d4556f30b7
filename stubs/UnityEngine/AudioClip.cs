// Stand-in for the Unity engine's AudioClip: a named sound asset with a length; it holds no samples.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		// Seconds; a placeholder clip lasts one second.
		public float length { get; internal set; } = 1f;
	}
}
