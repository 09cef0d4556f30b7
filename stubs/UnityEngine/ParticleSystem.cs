// Stand-in for the Unity engine's ParticleSystem: keeps its settings and whether it is playing; emits nothing.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float duration { get; internal set; } = 5f;
		public Color startColor { get; set; } = Color.white;
		public float startSize { get; set; } = 1f;
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}
}
