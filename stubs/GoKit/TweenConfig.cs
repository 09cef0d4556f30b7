// Stand-in for the GoKit tween kit's TweenConfig: a fluent list of the properties to tween (with
// their end values), the ease, the update type, a delay and the completion callback. A config can
// be shared by many tweens; each Tween copies what it needs when it is made.
//
// The extra bools of position/localPosition (as the game calls them) are an axis mask: each true
// bool marks an axis to tween - localPosition(v, x, y, z), position(v, x, y) - and the other axes
// are left alone, so code that moves those axes each frame (the camera following the player
// sideways) is not overridden. With no bool set, all three axes are tweened. Every caller passes
// exactly the axes its end value changes, e.g. localPosition((0, 0, -8), false, false, true).
using System;
using System.Collections.Generic;
using UnityEngine;

public class TweenConfig
{
	internal enum Kind { Position, LocalPosition, EulerAngles, Rotation, Scale, MaterialColor }

	internal class Property
	{
		public Kind kind;
		public Vector3 vector;
		public Color color;
		public bool isRelative;
		public bool maskX = true, maskY = true, maskZ = true;
	}

	internal readonly List<Property> properties = new List<Property>();
	internal EaseType easeType = EaseType.Linear;
	internal UpdateType updateType = UpdateType.Update;
	internal float delay;
	internal Action<AbstractTween> onCompleteHandler;

	private TweenConfig add(Kind kind, Vector3 vector, bool isRelative)
	{
		properties.Add(new Property { kind = kind, vector = vector, isRelative = isRelative });
		return this;
	}

	private TweenConfig addMasked(Kind kind, Vector3 vector, bool x, bool y, bool z)
	{
		Property property = new Property { kind = kind, vector = vector };
		if (x || y || z)
		{
			property.maskX = x;
			property.maskY = y;
			property.maskZ = z;
		}
		properties.Add(property);
		return this;
	}

	public TweenConfig position(Vector3 endValue, bool b1 = false, bool b2 = false)
	{
		return addMasked(Kind.Position, endValue, b1, b2, false);
	}

	public TweenConfig localPosition(Vector3 endValue, bool b1 = false, bool b2 = false, bool b3 = false)
	{
		return addMasked(Kind.LocalPosition, endValue, b1, b2, b3);
	}

	public TweenConfig eulerAngles(Vector3 endValue, bool isRelative = false)
	{
		return add(Kind.EulerAngles, endValue, isRelative);
	}

	public TweenConfig rotation(Vector3 endValue, bool isRelative = false)
	{
		return add(Kind.Rotation, endValue, isRelative);
	}

	public TweenConfig scale(float endValue, bool isRelative = false)
	{
		return add(Kind.Scale, new Vector3(endValue, endValue, endValue), isRelative);
	}

	public TweenConfig scale(Vector3 endValue, bool isRelative = false)
	{
		return add(Kind.Scale, endValue, isRelative);
	}

	public TweenConfig materialColor(Color endValue, MaterialColorType colorName, bool isRelative = false)
	{
		properties.Add(new Property { kind = Kind.MaterialColor, color = endValue, isRelative = isRelative });
		return this;
	}

	public TweenConfig setEaseType(EaseType easeType)
	{
		this.easeType = easeType;
		return this;
	}

	public TweenConfig setUpdateType(UpdateType setUpdateType)
	{
		updateType = setUpdateType;
		return this;
	}

	public TweenConfig setDelay(float seconds)
	{
		delay = seconds;
		return this;
	}

	// Replaces any earlier callback (the game re-sets the callbacks of shared configs).
	public TweenConfig onComplete(Action<AbstractTween> onComplete)
	{
		onCompleteHandler = onComplete;
		return this;
	}
}
