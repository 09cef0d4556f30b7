using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Player's command handling, one command a line (tap, type, swipe, touch, tilt, key, pad, app,
/// net, show, wait, quit), as the console program and the tests feed it. Each command returns one
/// status line: current panel, coins (banked, and this run's), grubs, score, distance and the
/// adventurer's movement state, and during a run what is ahead and the environment; `show` puts
/// its lines above it.
/// </summary>
public class PlayerConsole
{
	// Length of a swipe in pixels (the input manager needs more than 30).
	public const float SwipeLength = 200f;

	// The GUI camera sees what lies inside its pixel rectangle, in front of it and nearer than its
	// far plane (1000, a Unity camera's default).
	public const float FarPlane = 1000f;

	public bool QuitRequested { get; private set; }

	/// <summary>
	/// Starts the program as a phone would: data folder, a fresh engine, the scenes, scene 0.
	/// dataDir null: GAME_DATA_DIR, else ./PlayerData.
	/// </summary>
	public static PlayerConsole Boot(string dataDir = null)
	{
		if (string.IsNullOrEmpty(dataDir))
			dataDir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
		if (string.IsNullOrEmpty(dataDir))
			dataDir = Path.Combine(Directory.GetCurrentDirectory(), "PlayerData");
		Directory.CreateDirectory(dataDir);
		Host.Reset();
		Host.PersistentDataPath = dataDir;
		string carrier = Environment.GetEnvironmentVariable("GAME_CARRIER");
		if (!string.IsNullOrEmpty(carrier) && !Enum.TryParse(carrier, true, out CarrierBilling.Carrier))
			Console.Error.WriteLine("GAME_CARRIER: not a carrier: " + carrier + " (" + string.Join(", ", Enum.GetNames(typeof(Platform))) + ")");
		Scenes.Register();
		Host.Start();
		return new PlayerConsole();
	}

	/// <summary>
	/// Runs one command line and returns the status line, after an error or refusal on the same
	/// line, or after lines of its own (a reply that ends with a line break, as `show`'s).
	/// </summary>
	public string Execute(string line)
	{
		string reply = Run(line == null ? "quit" : line.Trim());
		string status = Status();
		if (reply == null)
			return status;
		return reply.EndsWith("\n") ? reply + status : reply + " | " + status;
	}

	private string Run(string line)
	{
		if (line.Length == 0 || line.StartsWith("#"))
			return null;
		string[] parts = line.Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
		string command = parts[0].ToLowerInvariant();
		string argument = parts.Length > 1 ? parts[1].Trim() : "";
		switch (command)
		{
		case "tap":
			return Tap(argument);
		case "type":
			return TypeText(argument);
		case "swipe":
			return Swipe(argument);
		case "touch":
			return Touch(argument);
		case "tilt":
			float x;
			if (!Number(argument, out x) || x < -1f || x > 1f)
				return "error: tilt needs x from -1 to 1";
			Host.SetAcceleration(new Vector3(x, 0f, 0f));
			return null;
		case "key":
			return Key(argument);
		case "pad":
			if (argument == "disconnect")
				Moga_ControllerManager.DisconnectController();
			else if (argument == "connect" || argument == "connect pro")
				Moga_ControllerManager.ConnectController(argument == "connect pro");
			else
				return "error: pad connect [pro]|disconnect";
			return null;
		case "app":
			if (argument != "pause" && argument != "resume")
				return "error: app pause|resume";
			Host.Pause(argument == "pause");
			return null;
		case "net":
			if (argument != "on" && argument != "off")
				return "error: net on|off";
			Host.InternetReachability = argument == "on" ? NetworkReachability.ReachableViaCarrierDataNetwork : NetworkReachability.NotReachable;
			return null;
		case "show":
			return Show(argument);
		case "wait":
			float seconds;
			if (!Number(argument, out seconds) || seconds < 0f)
				return "error: wait needs seconds";
			Host.Run(seconds);
			return null;
		case "quit":
			Quit();
			return null;
		default:
			return "error: unknown command " + command;
		}
	}

	public void Quit()
	{
		if (!QuitRequested)
			Host.Quit();
		QuitRequested = true;
	}

	/// <summary>
	/// Taps the kit control on the active object of that name (`tap NAME X`: with the finger at
	/// world x X, e.g. on one side of a buy bar), or else the control under the current panel wired
	/// to call the panel's handler of that name; a control off screen does not take the tap. Only
	/// when no control is wired to the handler is the name sent as a message to the current panel,
	/// as the button wired to it would.
	/// </summary>
	private string Tap(string name)
	{
		if (name.Length == 0)
			return "error: tap needs a name";
		GameObject control = GameObject.Find(name);
		float x = float.NaN;
		int space = name.LastIndexOf(' ');
		if (control == null && space > 0 && Number(name.Substring(space + 1), out x))
			control = GameObject.Find(name.Substring(0, space).TrimEnd());
		UIPanelBase panel = UIPanelManager.instance != null ? UIPanelManager.instance.CurrentPanel : null;
		if (control == null || (control.GetComponent<UIButton>() == null && control.GetComponent<UITextField>() == null))
		{
			List<GameObject> wired = new List<GameObject>();
			if (panel != null)
				WiredControls(panel.transform, panel.gameObject, name, wired);
			control = wired.Find(OnScreen) ?? (wired.Count > 0 ? wired[0] : null);
		}
		if (control != null)
		{
			if (!OnScreen(control))
				return "tap: " + name + " is not on screen";
			Vector3 point = control.transform.position;
			if (!float.IsNaN(x))
				point.x = x;
			if (!UITap.Tap(control, point))
				return "tap: " + name + " did not take the tap";
			return null;
		}
		if (panel == null)
			return "error: no control or panel for " + name;
		panel.gameObject.SendMessage(name, SendMessageOptions.DontRequireReceiver);
		return null;
	}

	// The buttons under t, active or not, that call the handler on the panel.
	private static void WiredControls(Transform t, GameObject panel, string handler, List<GameObject> found)
	{
		UIButton button = t.GetComponent<UIButton>();
		if (button != null && button.methodToInvoke == handler && button.scriptWithMethodToInvoke != null && button.scriptWithMethodToInvoke.gameObject == panel)
			found.Add(t.gameObject);
		for (int i = 0; i < t.GetChildCount(); i++)
			WiredControls(t.GetChild(i), panel, handler, found);
	}

	/// <summary>Active, and inside the GUI camera's view (everything active, in a scene without one).</summary>
	private static bool OnScreen(GameObject go)
	{
		if (!go.active)
			return false;
		GameObject cameraObject = GameObject.Find("GUICamera");
		Camera camera = cameraObject != null ? cameraObject.GetComponent<Camera>() : null;
		if (camera == null)
			return true;
		Vector3 point = camera.WorldToScreenPoint(go.transform.position);
		Rect view = camera.pixelRect;
		return point.x >= view.x && point.x <= view.x + view.width && point.y >= view.y && point.y <= view.y + view.height
			&& point.z > 0f && point.z < FarPlane;
	}

	/// <summary>
	/// Each non-empty text (SpriteText, UI Text, text field) on screen under the object of that
	/// name, or anywhere, one a line as `object: text`.
	/// </summary>
	private string Show(string name)
	{
		GameObject under = name.Length > 0 ? GameObject.Find(name) : null;
		if (name.Length > 0 && under == null)
			return "error: no active object " + name;
		StringBuilder lines = new StringBuilder();
		foreach (UnityEngine.Object found in UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)))
		{
			string text = found is SpriteText ? ((SpriteText)found).Text
				: found is Text ? ((Text)found).text
				: found is UITextField ? ((UITextField)found).Text : null;
			GameObject go = ((Component)found).gameObject;
			if (!string.IsNullOrEmpty(text) && (under == null || IsUnder(go.transform, under.transform)) && OnScreen(go))
				lines.Append(go.name).Append(": ").Append(text.Replace("\n", " ")).Append('\n');
		}
		return lines.Length > 0 ? lines.ToString() : "show: no text on screen";
	}

	private static bool IsUnder(Transform t, Transform parent)
	{
		for (; t != null; t = t.parent)
			if (t == parent)
				return true;
		return false;
	}

	private string TypeText(string argument)
	{
		string[] parts = argument.Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0)
			return "error: type needs a name";
		GameObject field = GameObject.Find(parts[0]);
		if (!UITap.Type(field, parts.Length > 1 ? parts[1] : ""))
			return "error: no text field " + parts[0];
		return null;
	}

	/// <summary>
	/// Button down at the screen centre for a frame, moved 200 px that way the next frame with
	/// the button held, released the frame after.
	/// </summary>
	private string Swipe(string direction)
	{
		Vector3 delta;
		switch (direction.ToLowerInvariant())
		{
		case "up": delta = new Vector3(0f, SwipeLength, 0f); break;
		case "down": delta = new Vector3(0f, -SwipeLength, 0f); break;
		case "left": delta = new Vector3(-SwipeLength, 0f, 0f); break;
		case "right": delta = new Vector3(SwipeLength, 0f, 0f); break;
		default: return "error: swipe up|down|left|right";
		}
		Vector3 centre = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
		Host.SetMouse(centre, true);
		Host.Step();
		Press(centre + delta);
		return null;
	}

	/// <summary>`touch X Y`: the finger down then up at that screen point (pixels), staying there after.</summary>
	private string Touch(string argument)
	{
		string[] parts = argument.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		float x, y;
		if (parts.Length != 2 || !Number(parts[0], out x) || !Number(parts[1], out y))
			return "error: touch needs X Y";
		Press(new Vector3(x, y, 0f));
		return null;
	}

	// The finger at that point, held for a frame, released the frame after.
	private static void Press(Vector3 point)
	{
		Host.SetMouse(point, true);
		Host.Step();
		Host.SetMouse(point, false);
		Host.Step();
	}

	/// <summary>`key KEYCODE [SECONDS]`: pressed for a frame, or held while the game runs that long; then released.</summary>
	private string Key(string argument)
	{
		string[] parts = argument.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		KeyCode key;
		float seconds = 0f;
		if (parts.Length == 0 || !Enum.TryParse(parts[0], true, out key))
			return "error: unknown key " + argument;
		if (parts.Length > 1 && (!Number(parts[1], out seconds) || seconds < 0f))
			return "error: key needs seconds";
		Host.SetKey(key, true);
		if (seconds > 0f)
			Host.Run(seconds);
		else
			Host.Step();
		Host.SetKey(key, false);
		Host.Step();
		return null;
	}

	private static bool Number(string text, out float value)
	{
		return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
	}

	public string Status()
	{
		string panel = "-";
		if (UIPanelManager.instance != null && UIPanelManager.instance.CurrentPanel != null)
			panel = UIPanelManager.instance.CurrentPanel.name;
		if (panel == "-")
			return QuitRequested ? "panel=- (quit)" : "panel=- (loading)";
		GameState state = GameState.Instance;
		string movement = Adventurer.Instance != null ? Adventurer.Instance.movementState.ToString() : "-";
		string line = string.Format(CultureInfo.InvariantCulture,
			"panel={0} coins={1} runCoins={2} grubs={3} score={4} distance={5} state={6}",
			panel, state.Coins, state.CurrentCoins, state.GrubCount, state.CurrentScore, state.CurrentDistance, movement);
		if (panel == "GameplayPanel" && Adventurer.Instance != null && GameWorld.Instance != null)
			line += " ahead=" + Ahead(Adventurer.Instance.transform) + " env=" + GameWorld.Instance.EnvironmentBeingDisplayed;
		return line;
	}

	// How far to either side of the hero a thing still lies on its way: the width of a piece. What
	// lies past a turn is farther off to the side.
	public const float WayHalfWidth = 4f;

	/// <summary>
	/// The nearest thing in front of the hero on its way, as NAME@Nm, or "-": an active piece where
	/// the way turns, splits or changes (its type, measured to where it begins or turns), or an enabled
	/// obstacle trigger of another piece (its tag, measured to its near face).
	/// </summary>
	private static string Ahead(Transform hero)
	{
		Vector3 forward = hero.rotation * Vector3.forward;
		Vector3 side = hero.rotation * Vector3.right;
		string nearest = "-";
		float best = float.MaxValue;
		foreach (UnityEngine.Object found in UnityEngine.Object.FindObjectsOfType(typeof(PlatformPiece)))
		{
			PlatformPiece piece = (PlatformPiece)found;
			switch (piece.PieceType)
			{
			case PlatformPiece.PlatformType.Straight:
			case PlatformPiece.PlatformType.StraightNoCoins:
			case PlatformPiece.PlatformType.Jump:
			case PlatformPiece.PlatformType.Gap:
			case PlatformPiece.PlatformType.SlideAndJump:
				// A gator over its pit comes after the pit in the piece's boxes and names it.
				foreach (BoxCollider box in piece.BoxColliders)
				{
					string tag = box.tag;
					if (!box.enabled || (tag != "Gap" && tag != "Trip" && tag != "Slide" && tag != "Deadly" && tag != "Gator"))
						continue;
					Vector3 centre = box.transform.localToWorldMatrix.MultiplyPoint3x4(box.center) - hero.position;
					Quaternion turn = box.transform.rotation;
					float half = (Mathf.Abs(Vector3.Dot(turn * Vector3.right, forward)) * box.size.x
						+ Mathf.Abs(Vector3.Dot(turn * Vector3.up, forward)) * box.size.y
						+ Mathf.Abs(Vector3.Dot(turn * Vector3.forward, forward)) * box.size.z) / 2f;
					Nearer(Vector3.Dot(centre, forward) - half, Vector3.Dot(centre, side), tag, ref best, ref nearest);
				}
				break;
			default:
				// A turn is where its trigger stands: the game turns the hero there.
				Vector3 at = piece.ConnectionTransforms[0].position;
				foreach (BoxCollider box in piece.BoxColliders)
					if (box.tag == "Untagged" || box.tag == "Gully")
						at = box.transform.position;
				at -= hero.position;
				Nearer(Vector3.Dot(at, forward), Vector3.Dot(at, side), piece.PieceType.ToString(), ref best, ref nearest);
				break;
			}
		}
		return nearest;
	}

	private static void Nearer(float ahead, float aside, string name, ref float best, ref string nearest)
	{
		if (ahead > 0f && ahead <= best && Mathf.Abs(aside) < WayHalfWidth)
		{
			best = ahead;
			nearest = name + "@" + Mathf.FloorToInt(ahead) + "m";
		}
	}
}
