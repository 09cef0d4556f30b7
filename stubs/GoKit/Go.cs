// Stand-in for the GoKit tween kit's Go: starts tweens (to/from) and kills them. The running
// tweens are advanced once a frame from the engine host's FrameUpdate (after the behaviours'
// Update), by the frame's scaled time, or by real time for time-scale independent tweens.
using System.Collections.Generic;
using UnityEngine;

public class Go : MonoBehaviour
{
	private static readonly List<AbstractTween> tweens = new List<AbstractTween>();

	public static Tween to(object target, float duration, TweenConfig config)
	{
		Tween tween = new Tween(target, duration, config);
		tween.play();
		return tween;
	}

	public static Tween from(object target, float duration, TweenConfig config)
	{
		Tween tween = new Tween(target, duration, config, true);
		tween.play();
		return tween;
	}

	public static void killAllTweens()
	{
		foreach (AbstractTween tween in tweens)
		{
			tween.isKilled = true;
		}
		tweens.Clear();
	}

	// Also kills chains that contain a tween of the target.
	public static void killAllTweensWithTarget(object target)
	{
		foreach (AbstractTween tween in tweens)
		{
			if (tween.hasTarget(target))
			{
				tween.isKilled = true;
			}
		}
		tweens.RemoveAll(tween => tween.isKilled);
	}

	internal static void addTween(AbstractTween tween)
	{
		if (!tweens.Contains(tween))
		{
			tweens.Add(tween);
		}
		// Subscribing again is harmless and survives a host that clears its subscribers.
		Host.FrameUpdate -= frameUpdate;
		Host.FrameUpdate += frameUpdate;
	}

	private static void frameUpdate()
	{
		float scaledDeltaTime = Time.deltaTime;
		float realDeltaTime = Time.unscaledDeltaTime;
		// Callbacks may start or kill tweens; new ones first advance on the next frame.
		foreach (AbstractTween tween in tweens.ToArray())
		{
			if (!tween.isKilled && tween.advance(scaledDeltaTime, realDeltaTime))
			{
				tweens.Remove(tween);
			}
		}
	}
}
