// Stand-in for the Unity engine's AudioListener: keeps the global volume; no sound is output.
namespace UnityEngine
{
	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}
}
