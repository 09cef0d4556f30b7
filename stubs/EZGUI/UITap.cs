// Stand-in for the phone's finger on the sprite UI kit's controls (the host's entry, used by the Player and tests).
// Tap: if the object carries a UIButton (UIActionBtn...) or UITextField, is active (itself and its parents) and the
// control is enabled, the button gets press, release and tap (input delegates, then its methodToInvoke), the
// pointer at a given point of it; returns whether a control was hit. Type: puts text into the UITextField on the object.
using UnityEngine;

public static class UITap
{
	// A tap at a world point of the control (the pointer ray's origin), e.g. one side of a wide buy bar.
	public static bool Tap(GameObject control, Vector3 point)
	{
		if (control == null || !IsActive(control))
			return false;
		UIButton button = control.GetComponent<UIButton>();
		if (button != null)
		{
			if (!button.enabled || !button.controlIsEnabled)
				return false;
			button.Tap(point);
			return true;
		}
		UITextField field = control.GetComponent<UITextField>();
		return field != null && field.enabled;
	}

	public static bool Type(GameObject field, string text)
	{
		if (field == null || !IsActive(field))
			return false;
		UITextField textField = field.GetComponent<UITextField>();
		if (textField == null || !textField.enabled)
			return false;
		textField.Text = text;
		return true;
	}

	private static bool IsActive(GameObject go)
	{
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			if (!t.gameObject.activeSelf)
				return false;
		}
		return true;
	}
}
