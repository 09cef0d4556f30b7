// Stand-in for the GoKit tween kit's TweenChain: runs its appended tweens and delays one after
// the other once play() is called; each tween takes its start values when its turn comes.
using System.Collections.Generic;

public class TweenChain : AbstractTween
{
	private readonly List<AbstractTween> items = new List<AbstractTween>();
	private int current;

	public TweenChain append(AbstractTween tween)
	{
		items.Add(tween);
		return this;
	}

	public TweenChain appendDelay(float delay)
	{
		items.Add(new Delay(delay));
		return this;
	}

	internal override bool hasTarget(object target)
	{
		foreach (AbstractTween item in items)
		{
			if (item.hasTarget(target))
			{
				return true;
			}
		}
		return false;
	}

	// The next item starts on the frame after the one before it finishes.
	internal override bool advance(float scaledDeltaTime, float realDeltaTime)
	{
		if (current < items.Count && items[current].advance(scaledDeltaTime, realDeltaTime))
		{
			current++;
		}
		return current >= items.Count;
	}

	// A pause in a chain, counted in scaled time.
	private class Delay : AbstractTween
	{
		private float timeLeft;

		public Delay(float delay)
		{
			timeLeft = delay;
		}

		internal override bool hasTarget(object target)
		{
			return false;
		}

		internal override bool advance(float scaledDeltaTime, float realDeltaTime)
		{
			timeLeft -= scaledDeltaTime;
			return timeLeft <= 0f;
		}
	}
}
