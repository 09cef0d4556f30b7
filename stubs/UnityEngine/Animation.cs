// Stand-in for the Unity engine's (legacy) Animation: keeps one AnimationState per clip name, made
// on first use by the indexer, Play, Blend or AddClip; nothing is animated. Fades take effect at once.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour
	{
		private readonly List<AnimationState> states = new List<AnimationState>();

		// The state of the named clip (made on first use, one second long).
		public AnimationState this[string name]
		{
			get { return GetState(name); }
		}

		// For the host's placeholders: a clip with its length. The first clip is the default one Play() plays.
		public void AddClip(string name, float length)
		{
			if (Find(name) == null)
				states.Add(new AnimationState(name, length));
		}

		// Plays the default clip, the first one this animation knows.
		public bool Play()
		{
			if (states.Count == 0)
				return false;
			return Play(states[0].name, PlayMode.StopSameLayer);
		}

		public bool Play(string animation)
		{
			return Play(animation, PlayMode.StopSameLayer);
		}

		public bool Play(string animation, PlayMode mode)
		{
			AnimationState state = GetState(animation);
			foreach (AnimationState s in states)
			{
				if (s != state && (mode == PlayMode.StopAll || s.layer == state.layer))
					StopState(s);
			}
			// A state that is still playing goes on from where it is; a stopped one starts from 0.
			state.enabled = true;
			state.weight = 1f;
			return true;
		}

		public void CrossFade(string animation, float fadeLength, PlayMode mode)
		{
			Play(animation, mode);
		}

		public void Blend(string animation, float targetWeight)
		{
			Blend(animation, targetWeight, 0.3f);
		}

		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			AnimationState state = GetState(animation);
			if (targetWeight > 0f)
				state.enabled = true;
			state.weight = targetWeight;
		}

		public void Stop()
		{
			foreach (AnimationState s in states)
				StopState(s);
		}

		public void Stop(string name)
		{
			AnimationState s = Find(name);
			if (s != null)
				StopState(s);
		}

		private static void StopState(AnimationState s)
		{
			s.enabled = false;
			s.time = 0f;
			s.weight = 0f;
		}

		private AnimationState Find(string name)
		{
			foreach (AnimationState s in states)
				if (s.name == name)
					return s;
			return null;
		}

		private AnimationState GetState(string name)
		{
			AnimationState s = Find(name);
			if (s == null)
			{
				s = new AnimationState(name, 1f);
				states.Add(s);
			}
			return s;
		}
	}
}
