// Stand-in for the Unity engine's AnimationState: the playback state of one named clip of an
// Animation (time, speed, weight, layer). Time advances with the scaled game time while the state
// is enabled; a clip plays once and stops at its end.
namespace UnityEngine
{
	public class AnimationState
	{
		private bool stateEnabled;
		private float stateTime;
		private float stateSpeed = 1f;
		private float lastSync;

		internal AnimationState(string name, float length)
		{
			this.name = name;
			this.length = length;
			lastSync = Time.time;
		}

		public string name { get; private set; }
		public float length { get; private set; }
		public float weight { get; set; }
		public int layer { get; set; }

		public bool enabled
		{
			get { Sync(); return stateEnabled; }
			set { Sync(); stateEnabled = value; }
		}

		public float time
		{
			get { Sync(); return stateTime; }
			set { Sync(); stateTime = value; }
		}

		public float normalizedTime
		{
			get { return time / length; }
			set { time = value * length; }
		}

		public float speed
		{
			get { return stateSpeed; }
			set { Sync(); stateSpeed = value; }
		}

		public float normalizedSpeed
		{
			get { return stateSpeed / length; }
			set { speed = value * length; }
		}

		// Brings the time up to Time.time.
		private void Sync()
		{
			float now = Time.time;
			float delta = now - lastSync;
			lastSync = now;
			if (!stateEnabled || delta <= 0f)
				return;
			stateTime += delta * stateSpeed;
			if ((stateSpeed > 0f && stateTime >= length) || (stateSpeed < 0f && stateTime <= 0f))
			{
				stateEnabled = false;
				stateTime = 0f;
			}
		}
	}
}
