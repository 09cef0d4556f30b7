// Stand-in for the sprite UI kit's POINTER_INFO (the pointer event a control hands to its input delegates)
// and EZInputDelegate (the shape of those delegates).
using UnityEngine;

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public struct POINTER_INFO
{
	public enum INPUT_EVENT
	{
		NO_CHANGE,
		PRESS,
		RELEASE,
		TAP,
		DRAG
	}

	public INPUT_EVENT evt;
	public float activeTime;	// real time of the event
	public Ray ray;				// origin = where the finger touched
	public IUIObject targetObj;	// the control that got the event
}
