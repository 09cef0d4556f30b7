// Stand-in for the Unity engine's ParticleSystem: keeps its settings; emits nothing.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float duration { get; internal set; } = 5f;
		public Color startColor { get; set; } = Color.white;
		public float startSize { get; set; } = 1f;
		public void Play()
		{
		}

		public void Stop()
		{
		}
	}
}
