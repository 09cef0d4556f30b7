// Stand-in for the MOGA gamepad SDK's Moga_Input, a drop-in for UnityEngine.Input: every query
// reads the engine's Input (keys, buttons and mouse as the host feeds them); the controller's
// buttons arrive there as the keys named by Moga_ControllerManager.p1Button*, and its left nub
// as the arrow keys ("Horizontal": right minus left, "Vertical": up minus down).
using UnityEngine;

public static class Moga_Input
{
	// Binds the controller service to the manager; with no controller hardware there is nothing
	// to bind.
	public static void RegisterMogaController()
	{
	}

	public static bool GetKey(KeyCode key)
	{
		return Input.GetKey(key);
	}

	public static bool GetKeyDown(KeyCode key)
	{
		return Input.GetKeyDown(key);
	}

	public static bool GetKeyUp(KeyCode key)
	{
		return Input.GetKeyUp(key);
	}

	public static float GetAxis(string axisName)
	{
		if (axisName == "Horizontal")
		{
			return (Input.GetKey(KeyCode.RightArrow) ? 1f : 0f) - (Input.GetKey(KeyCode.LeftArrow) ? 1f : 0f);
		}
		if (axisName == "Vertical")
		{
			return (Input.GetKey(KeyCode.UpArrow) ? 1f : 0f) - (Input.GetKey(KeyCode.DownArrow) ? 1f : 0f);
		}
		return 0f;
	}

	public static bool GetMouseButton(int button)
	{
		return Input.GetMouseButton(button);
	}

	public static bool GetMouseButtonDown(int button)
	{
		return Input.GetMouseButtonDown(button);
	}

	public static bool GetMouseButtonUp(int button)
	{
		return Input.GetMouseButtonUp(button);
	}

	public static Vector3 mousePosition
	{
		get { return Input.mousePosition; }
	}
}
