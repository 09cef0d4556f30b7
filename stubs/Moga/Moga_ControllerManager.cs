// Stand-in for the MOGA gamepad SDK's controller manager (a MonoBehaviour on the scene object
// named "MogaControllerManager"). No controller is connected unless the host or a test calls
// ConnectController, which raises onMogaControllerConnected; DisconnectController raises
// onMogaControllerDisconnected. The p1Button* fields are the keys Moga_Input reports the
// controller's buttons as (fed through the engine's Input by the host).
using System;
using UnityEngine;

public class Moga_ControllerManager : MonoBehaviour
{
	public static event Action onMogaControllerConnected;
	public static event Action onMogaControllerDisconnected;

	public KeyCode p1ButtonA = KeyCode.JoystickButton0;
	public KeyCode p1ButtonB = KeyCode.JoystickButton1;
	public KeyCode p1ButtonX = KeyCode.JoystickButton2;
	public KeyCode p1ButtonY = KeyCode.JoystickButton3;
	public KeyCode p1ButtonL1 = KeyCode.JoystickButton4;
	public KeyCode p1ButtonR1 = KeyCode.JoystickButton5;
	public KeyCode p1ButtonL2 = KeyCode.JoystickButton6;
	public KeyCode p1ButtonR2 = KeyCode.JoystickButton7;
	public KeyCode p1ButtonStart = KeyCode.JoystickButton9;

	static bool controllerIsPro;

	public bool isControllerMogaPro()
	{
		return controllerIsPro;
	}

	// Host/test hook: a controller (a Pro model or not) connects.
	public static void ConnectController(bool mogaPro)
	{
		controllerIsPro = mogaPro;
		if (onMogaControllerConnected != null)
		{
			onMogaControllerConnected();
		}
	}

	// Host/test hook: the controller disconnects.
	public static void DisconnectController()
	{
		controllerIsPro = false;
		if (onMogaControllerDisconnected != null)
		{
			onMogaControllerDisconnected();
		}
	}
}
