// Stand-in for the Unity engine's AudioSource: keeps its clip and settings and whether it is playing;
// no sound is output. A clip that does not loop stops playing once its length has passed (real time).
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		private bool playing;
		private float playStart;   // Time.realtimeSinceStartup when the clip (re)started, minus time already played
		private float pausedAt = -1f;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool ignoreListenerVolume { get; set; }
		public float minDistance { get; set; } = 1f;

		public bool isPlaying
		{
			get
			{
				if (playing && !loop && clip != null && Time.realtimeSinceStartup - playStart >= clip.length)
					playing = false;
				return playing;
			}
		}

		public void Play()
		{
			if (clip == null)
				return;
			float now = Time.realtimeSinceStartup;
			// After Pause, play on from where it was paused.
			playStart = pausedAt >= 0f ? now - pausedAt : now;
			pausedAt = -1f;
			playing = true;
		}

		public void Stop()
		{
			playing = false;
			pausedAt = -1f;
		}

		public void Pause()
		{
			if (isPlaying)
				pausedAt = Time.realtimeSinceStartup - playStart;
			playing = false;
		}
	}
}
