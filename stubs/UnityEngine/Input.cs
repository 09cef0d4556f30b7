// Stand-in for the Unity engine's Input: keys, mouse and accelerometer as fed by the host
// (Host.SetKey/SetMouse/SetAcceleration). GetKeyDown/Up and GetMouseButtonDown/Up are derived by
// comparing this frame's held state with the previous frame's.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> heldLastFrame = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> released = new HashSet<KeyCode>();
		internal static bool mouseHeld;
		private static bool mouseHeldLastFrame;
		private static bool mousePressed;
		private static bool mouseReleased;

		public static Vector3 mousePosition { get; internal set; }

		public static Vector3 acceleration { get; internal set; }

		/// <summary>
		/// In this stub the orientation is always LandscapeLeft, whatever the host feeds through
		/// SetAcceleration; Unity reports the device's current orientation.
		/// </summary>
		public static DeviceOrientation deviceOrientation
		{
			get { return DeviceOrientation.LandscapeLeft; }
		}

		public static bool GetKey(KeyCode key)
		{
			return held.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return pressed.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return released.Contains(key);
		}

		/// <summary>
		/// In this stub, this method, GetMouseButtonDown and GetMouseButtonUp give false for any
		/// button but 0; Unity also tracks buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButton(int button)
		{
			return button == 0 && mouseHeld;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && mousePressed;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && mouseReleased;
		}

		// Called by the engine at the start of each frame.
		internal static void BeginFrame()
		{
			pressed.Clear();
			released.Clear();
			foreach (KeyCode k in held)
				if (!heldLastFrame.Contains(k))
					pressed.Add(k);
			foreach (KeyCode k in heldLastFrame)
				if (!held.Contains(k))
					released.Add(k);
			heldLastFrame.Clear();
			heldLastFrame.UnionWith(held);
			mousePressed = mouseHeld && !mouseHeldLastFrame;
			mouseReleased = !mouseHeld && mouseHeldLastFrame;
			mouseHeldLastFrame = mouseHeld;
		}

		internal static void Reset()
		{
			held.Clear();
			heldLastFrame.Clear();
			pressed.Clear();
			released.Clear();
			mouseHeld = mouseHeldLastFrame = mousePressed = mouseReleased = false;
			mousePosition = Vector3.zero;
			acceleration = Vector3.zero;
		}
	}
}
