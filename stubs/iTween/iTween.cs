// Stand-in for iTween: each call adds an iTween component to the target GameObject that tweens it
// (MoveTo, MoveBy, ScaleTo, ScaleFrom) or tweens a number (ValueTo) frame by frame, then removes
// itself. Arguments come in a Hashtable made by Hash("key", value, ...); the keys read are time,
// speed, delay, easetype, ignoretimescale (real time instead of scaled time), name, from, to,
// position, y (MoveTo of that axis only), islocal, amount, scale, onupdate, oncomplete and
// oncompletetarget. ValueTo sends onupdate with the current value to the tweened object;
// oncomplete is sent by SendMessage name to oncompletetarget, or else to the tweened object.
// As a component, a tween runs from the frame after it is made, waits while its object is
// inactive and ends with the object. With no easetype a tween is linear; with neither time nor
// speed it lasts 1 s.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInCubic,
		easeOutCubic,
		linear
	}

	private enum Kind { ValueTo, MoveTo, MoveBy, ScaleTo, ScaleFrom }

	private static readonly List<iTween> running = new List<iTween>();

	private Kind kind;
	private Hashtable args;
	private string tweenName;
	private float time;
	private float delay;
	private EaseType easeType;
	private bool ignoreTimeScale;
	private bool isLocal;
	private string onUpdate;
	private string onComplete;
	private GameObject onCompleteTarget;
	private float fromValue;
	private float toValue;
	private Vector3 fromVector;
	private Vector3 toVector;
	private bool isStarted;
	private bool isStopped;
	private float elapsed;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hashtable = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			hashtable[args[i]] = args[i + 1];
		}
		return hashtable;
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		launch(target, args, Kind.ValueTo);
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		launch(target, args, Kind.MoveTo);
	}

	public static void MoveBy(GameObject target, Hashtable args)
	{
		launch(target, args, Kind.MoveBy);
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		launch(target, args, Kind.ScaleTo);
	}

	public static void ScaleFrom(GameObject target, Hashtable args)
	{
		launch(target, args, Kind.ScaleFrom);
	}

	// Stops every running tween; no oncomplete is sent.
	public static void Stop()
	{
		foreach (iTween tween in liveTweens())
		{
			tween.stop();
		}
	}

	public static void StopByName(string name)
	{
		foreach (iTween tween in liveTweens())
		{
			if (tween.tweenName == name)
			{
				tween.stop();
			}
		}
	}

	public static void StopByName(GameObject target, string name)
	{
		foreach (iTween tween in liveTweens())
		{
			if (tween.tweenName == name && tween.gameObject == target)
			{
				tween.stop();
			}
		}
	}

	// The point at `percent` (0..1, spread evenly over the segments) of a smooth curve (Catmull-Rom)
	// through all the nodes of the path.
	public static Vector3 PointOnPath(Vector3[] path, float percent)
	{
		if (path.Length == 1)
		{
			return path[0];
		}
		int segments = path.Length - 1;
		float position = Math.Max(0f, Math.Min(1f, percent)) * segments;
		int i = Math.Min((int)position, segments - 1);
		float u = position - i;
		Vector3 p0 = i > 0 ? path[i - 1] : path[0] + (path[0] - path[1]);
		Vector3 p1 = path[i];
		Vector3 p2 = path[i + 1];
		Vector3 p3 = i + 2 < path.Length ? path[i + 2] : path[i + 1] + (path[i + 1] - path[i]);
		return 0.5f * ((-p0 + 3f * p1 - 3f * p2 + p3) * (u * u * u)
			+ (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u)
			+ (p2 - p0) * u
			+ 2f * p1);
	}

	private static void launch(GameObject target, Hashtable args, Kind kind)
	{
		if (target == null)
		{
			return;
		}
		iTween tween = target.AddComponent<iTween>();
		tween.setup(kind, args);
		running.Add(tween);
	}

	// Running tweens, without those whose object has been destroyed.
	private static iTween[] liveTweens()
	{
		running.RemoveAll(tween => tween == null || tween.isStopped);
		return running.ToArray();
	}

	private void setup(Kind kind, Hashtable args)
	{
		this.kind = kind;
		this.args = args;
		tweenName = args["name"] as string;
		time = getFloat("time", 1f);
		delay = getFloat("delay", 0f);
		easeType = args.Contains("easetype") ? (EaseType)args["easetype"] : EaseType.linear;
		ignoreTimeScale = args.Contains("ignoretimescale") && (bool)args["ignoretimescale"];
		isLocal = args.Contains("islocal") && (bool)args["islocal"];
		onUpdate = args["onupdate"] as string;
		onComplete = args["oncomplete"] as string;
		onCompleteTarget = args.Contains("oncompletetarget") ? (GameObject)args["oncompletetarget"] : gameObject;
		fromValue = getFloat("from", 0f);
		toValue = getFloat("to", 0f);
		if (kind == Kind.ScaleFrom)
		{
			// The object jumps to the given scale at once and grows back to the scale it has now.
			toVector = transform.localScale;
			fromVector = (Vector3)args["scale"];
			transform.localScale = fromVector;
			isStarted = true;
		}
	}

	private float getFloat(string key, float defaultValue)
	{
		return args.Contains(key) ? Convert.ToSingle(args[key]) : defaultValue;
	}

	private void Update()
	{
		if (isStopped)
		{
			return;
		}
		float deltaTime = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (delay > 0f)
		{
			delay -= deltaTime;
			if (delay > 0f)
			{
				return;
			}
			deltaTime = -delay;
			delay = 0f;
		}
		if (!isStarted)
		{
			begin();
			isStarted = true;
		}
		elapsed += deltaTime;
		float t = time <= 0f ? 1f : Math.Min(elapsed / time, 1f);
		apply(ease(t));
		if (t < 1f)
		{
			return;
		}
		stop();
		if (onComplete != null && onCompleteTarget != null)
		{
			onCompleteTarget.SendMessage(onComplete, SendMessageOptions.DontRequireReceiver);
		}
	}

	// Takes the start and end values when the tween starts (after its delay); "speed" (units a
	// second) gives the time from the distance to cover.
	private void begin()
	{
		float distance = 0f;
		switch (kind)
		{
			case Kind.ValueTo:
				distance = Math.Abs(toValue - fromValue);
				break;
			case Kind.MoveTo:
				fromVector = isLocal ? transform.localPosition : transform.position;
				toVector = args.Contains("position") ? (Vector3)args["position"] : fromVector;
				toVector.y = getFloat("y", toVector.y);
				distance = (toVector - fromVector).magnitude;
				break;
			case Kind.MoveBy:
				// The amount is along the object's own axes, in world units.
				fromVector = transform.position;
				toVector = fromVector + transform.rotation * (Vector3)args["amount"];
				distance = (toVector - fromVector).magnitude;
				break;
			case Kind.ScaleTo:
				fromVector = transform.localScale;
				toVector = (Vector3)args["scale"];
				distance = (toVector - fromVector).magnitude;
				break;
		}
		if (args.Contains("speed"))
		{
			time = distance / getFloat("speed", 1f);
		}
	}

	private void apply(float easedTime)
	{
		Vector3 vector = fromVector + (toVector - fromVector) * easedTime;
		switch (kind)
		{
			case Kind.ValueTo:
				if (onUpdate != null)
				{
					gameObject.SendMessage(onUpdate, fromValue + (toValue - fromValue) * easedTime, SendMessageOptions.DontRequireReceiver);
				}
				return;
			case Kind.MoveTo:
				if (isLocal)
				{
					transform.localPosition = vector;
				}
				else
				{
					transform.position = vector;
				}
				break;
			case Kind.MoveBy:
				transform.position = vector;
				break;
			case Kind.ScaleTo:
			case Kind.ScaleFrom:
				transform.localScale = vector;
				break;
		}
	}

	private float ease(float t)
	{
		switch (easeType)
		{
			case EaseType.easeInCubic:
				return t * t * t;
			case EaseType.easeOutCubic:
				t -= 1f;
				return t * t * t + 1f;
			default:
				return t;
		}
	}

	private void stop()
	{
		isStopped = true;
		running.Remove(this);
		Destroy(this);
	}
}
