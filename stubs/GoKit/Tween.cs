// Stand-in for the GoKit tween kit's Tween: tweens the configured properties of one target (a
// Transform, or a Material for materialColor) from their values when the tween starts (after its
// delay) to the config's end values over `duration` seconds, eased, then calls the config's
// onComplete with itself. A tween whose target has been destroyed just stops (no callback).
using System;
using UnityEngine;

/// <summary>
/// Go calls advance once a frame; advance first uses up the delay, carrying any time left over into
/// that same frame, then takes the start values on the first frame past the delay. Each property is
/// then set to start plus (end minus start) times the eased fraction of elapsed over duration, and
/// returning true lets Go drop the tween. A from-tween swaps start and end when it is made, writes
/// the config's values at once and skips the delay. Non-relative angles take the short way, so
/// going from 350 to 10 degrees turns through 20 degrees, not 340.
/// </summary>
public class Tween : AbstractTween
{
	private readonly float duration;
	private readonly TweenConfig.Property[] properties;
	private readonly EaseType easeType;
	private readonly bool isTimeScaleIndependent;
	private readonly Action<AbstractTween> onCompleteHandler;
	private readonly Vector3[] startVectors;
	private readonly Vector3[] endVectors;
	private readonly Color[] startColors;
	private readonly Color[] endColors;
	private float delayLeft;
	private float elapsed;
	private bool isStarted;

	public object target { get; private set; }

	public Tween(object target, float duration, TweenConfig config) : this(target, duration, config, false)
	{
	}

	// isFrom (Go.from): the target jumps to the config's values at once and tweens back to the
	// values it has now.
	internal Tween(object target, float duration, TweenConfig config, bool isFrom)
	{
		this.target = target;
		this.duration = duration;
		properties = config.properties.ToArray();
		easeType = config.easeType;
		isTimeScaleIndependent = config.updateType == UpdateType.TimeScaleIndependentUpdate;
		onCompleteHandler = config.onCompleteHandler;
		delayLeft = config.delay;
		startVectors = new Vector3[properties.Length];
		endVectors = new Vector3[properties.Length];
		startColors = new Color[properties.Length];
		endColors = new Color[properties.Length];
		if (isFrom && !isTargetDestroyed())
		{
			captureStartValues();
			for (int i = 0; i < properties.Length; i++)
			{
				Vector3 vector = startVectors[i];
				startVectors[i] = endVectors[i];
				endVectors[i] = vector;
				Color color = startColors[i];
				startColors[i] = endColors[i];
				endColors[i] = color;
			}
			apply(0f);
			isStarted = true;
			delayLeft = 0f;
		}
	}

	internal override bool hasTarget(object target)
	{
		return ReferenceEquals(this.target, target);
	}

	internal override bool advance(float scaledDeltaTime, float realDeltaTime)
	{
		if (isTargetDestroyed())
		{
			return true;
		}
		float deltaTime = isTimeScaleIndependent ? realDeltaTime : scaledDeltaTime;
		if (delayLeft > 0f)
		{
			delayLeft -= deltaTime;
			if (delayLeft > 0f)
			{
				return false;
			}
			deltaTime = -delayLeft;
			delayLeft = 0f;
		}
		if (!isStarted)
		{
			captureStartValues();
			isStarted = true;
		}
		elapsed += deltaTime;
		float t = duration <= 0f ? 1f : Math.Min(elapsed / duration, 1f);
		apply(ease(easeType, t));
		if (t < 1f)
		{
			return false;
		}
		if (onCompleteHandler != null)
		{
			onCompleteHandler(this);
		}
		return true;
	}

	private bool isTargetDestroyed()
	{
		UnityEngine.Object engineObject = target as UnityEngine.Object;
		return target == null || (!ReferenceEquals(engineObject, null) && engineObject == null);
	}

	private void captureStartValues()
	{
		for (int i = 0; i < properties.Length; i++)
		{
			TweenConfig.Property property = properties[i];
			Vector3 start = Vector3.zero;
			Vector3 end = property.vector;
			switch (property.kind)
			{
				case TweenConfig.Kind.Position:
					start = ((Transform)target).position;
					end = masked(start, property);
					break;
				case TweenConfig.Kind.LocalPosition:
					start = ((Transform)target).localPosition;
					end = masked(start, property);
					break;
				case TweenConfig.Kind.EulerAngles:
				case TweenConfig.Kind.Rotation:
					// Non-relative angles turn the short way round from the current angles.
					start = ((Transform)target).eulerAngles;
					end = property.isRelative ? start + property.vector : new Vector3(
						start.x + deltaAngle(start.x, property.vector.x),
						start.y + deltaAngle(start.y, property.vector.y),
						start.z + deltaAngle(start.z, property.vector.z));
					break;
				case TweenConfig.Kind.Scale:
					start = ((Transform)target).localScale;
					end = property.isRelative ? start + property.vector : property.vector;
					break;
				case TweenConfig.Kind.MaterialColor:
					Color startColor = ((Material)target).color;
					Color endColor = property.color;
					if (property.isRelative)
					{
						endColor = new Color(startColor.r + endColor.r, startColor.g + endColor.g, startColor.b + endColor.b, startColor.a + endColor.a);
					}
					startColors[i] = startColor;
					endColors[i] = endColor;
					break;
			}
			startVectors[i] = start;
			endVectors[i] = end;
		}
	}

	private static Vector3 masked(Vector3 start, TweenConfig.Property property)
	{
		return new Vector3(
			property.maskX ? property.vector.x : start.x,
			property.maskY ? property.vector.y : start.y,
			property.maskZ ? property.vector.z : start.z);
	}

	private static float deltaAngle(float current, float target)
	{
		float delta = (target - current) % 360f;
		if (delta > 180f)
		{
			delta -= 360f;
		}
		else if (delta < -180f)
		{
			delta += 360f;
		}
		return delta;
	}

	// Writes the eased value; masked position tweens write only their own axes.
	private void apply(float easedTime)
	{
		for (int i = 0; i < properties.Length; i++)
		{
			TweenConfig.Property property = properties[i];
			Vector3 value = startVectors[i] + (endVectors[i] - startVectors[i]) * easedTime;
			switch (property.kind)
			{
				case TweenConfig.Kind.Position:
					((Transform)target).position = mergeAxes(((Transform)target).position, value, property);
					break;
				case TweenConfig.Kind.LocalPosition:
					((Transform)target).localPosition = mergeAxes(((Transform)target).localPosition, value, property);
					break;
				case TweenConfig.Kind.EulerAngles:
				case TweenConfig.Kind.Rotation:
					((Transform)target).rotation = Quaternion.Euler(value);
					break;
				case TweenConfig.Kind.Scale:
					((Transform)target).localScale = value;
					break;
				case TweenConfig.Kind.MaterialColor:
					Color a = startColors[i];
					Color b = endColors[i];
					((Material)target).color = new Color(
						a.r + (b.r - a.r) * easedTime,
						a.g + (b.g - a.g) * easedTime,
						a.b + (b.b - a.b) * easedTime,
						a.a + (b.a - a.a) * easedTime);
					break;
			}
		}
	}

	private static Vector3 mergeAxes(Vector3 current, Vector3 value, TweenConfig.Property property)
	{
		return new Vector3(
			property.maskX ? value.x : current.x,
			property.maskY ? value.y : current.y,
			property.maskZ ? value.z : current.z);
	}

	private static float ease(EaseType easeType, float t)
	{
		switch (easeType)
		{
			case EaseType.SineOut:
				return (float)Math.Sin(t * Math.PI / 2.0);
			case EaseType.CircOut:
				return (float)Math.Sqrt(1.0 - (t - 1.0) * (t - 1.0));
			case EaseType.CubicOut:
				t -= 1f;
				return t * t * t + 1f;
			case EaseType.BackOut:
				const float overshoot = 1.70158f;
				t -= 1f;
				return t * t * ((overshoot + 1f) * t + overshoot) + 1f;
			default:
				return t;
		}
	}
}
