/*
 * Turns touch or mouse drags, arrow and space keys, and Moga_Input controller buttons into static
 * events and static key flags, so other code can react without holding a reference to this
 * component. Update polls once per frame in a fixed order: the back key, then controller buttons
 * when a controller was found in Start and is connected, then keys and drag swipes only while
 * Time.timeScale is at least 0.5. Double taps come through a separate path, OnInput, which
 * DoubleTapButton calls. Controller connection state arrives through the handlers registered in
 * OnEnable and is read through the static properties.
 */
using UnityEngine;

public class InputManager : MonoBehaviour {
	public delegate void SwipeEventHandler(SwipeDirection direction, bool isUsingController);
	public delegate void InputEventHandler();
	
	public static event SwipeEventHandler swipeDetected;
	public static event InputEventHandler doubleTapDetected;
	public static event InputEventHandler spaceKeyPressed;
	public static event InputEventHandler leftTriggerPressed;
	public static event InputEventHandler rightTriggerPressed;
	public static event InputEventHandler advanceButtonPressed;
	public static event InputEventHandler startButtonPressed;
	
	public enum SwipeDirection {
		None,
		Up,
		Down,
		Left,
		Right
	}
	
	/// <summary>
	/// Each Fire method checks for subscribers first, because raising an event that has none
	/// attached throws a NullReferenceException.
	/// </summary>
	public static void FireEventSwipeDetected(SwipeDirection direction, bool isUsingController) {
		if (swipeDetected != null) {
			swipeDetected(direction, isUsingController);
		}
	}
	
	public static void FireEventDoubleTapDetected() {
		if (doubleTapDetected != null) {
			doubleTapDetected();
		}
	}
	
	public static void FireEventSpaceKeyDown() {
		if (spaceKeyPressed != null) {
			spaceKeyPressed();
		}
	}
	
	public static void FireEventLeftTriggerDown() {
		if (leftTriggerPressed != null) {
			leftTriggerPressed();
		}
	}
	
	public static void FireEventRightTriggerPressed() {
		if (rightTriggerPressed != null) {
			rightTriggerPressed();
		}
	}
	
	public static void FireEventAdvanceButtonPressed() {
		if (advanceButtonPressed != null) {
			advanceButtonPressed();
		}
	}
	
	public static void FireEventStartButtonPressed() {
		if (startButtonPressed != null) {
			startButtonPressed();
		}
	}
	
	/// <summary>
	/// Screen position where the current press began; Update measures each swipe from this point.
	/// </summary>
	public Vector2 startPos;
	public float comfortZoneVerticalSwipe = 50.0f;
	public float comfortZoneHorizontalSwipe = 50.0f;
	public float minSwipeDistance = 30.0f;
	/// <summary>
	/// Held-key flags that Update rewrites every frame, except on frames where Time.timeScale is
	/// below 0.5, when they keep their last values.
	/// </summary>
	public static bool IsLeftKeyPressed;
	public static bool IsRightKeyPressed;
	public static bool IsUpKeyPressed;
	public static bool IsDownKeyPressed;
	public static bool IsSpaceKeyPressed;
	public static bool isMogaControllerConnected { get { return _isMogaControllerConnected; }}
	public static bool isMogaControllerPro { get { return _isMogaControllerPro; }}
	
	public UIActionBtn DoubleTapButton;
	private float lastClickTime;
	private const float DoubleClickThreshold = 0.3f;
	/// <summary>
	/// True from a press until a swipe fires, the button is released, or Time.timeScale drops below
	/// 0.5, so each press yields at most one swipe.
	/// </summary>
	private bool isInputValid;
	/// <summary>
	/// Set once the exit call is made so that repeated back presses do not call it again;
	/// OnApplicationPause clears it on resume.
	/// </summary>
	private bool requestedQuit = false;
	AndroidJavaClass cls_ExitActivity;
	
	static Moga_ControllerManager mogaManagerScript;
	bool mogaFound;
	static bool _isMogaControllerConnected = false;
	public static float MogaLeftNubAxisX = 0.0f;
	public static float MogaLeftNubAxisY = 0.0f;
	static bool _isMogaControllerPro;

	void OnEnable() {
        Moga_ControllerManager.onMogaControllerConnected += onMogaControllerConnected;
        Moga_ControllerManager.onMogaControllerDisconnected += onMogaControllerDisconnected;
	}
	
	void OnDisable(){
        Moga_ControllerManager.onMogaControllerConnected -= onMogaControllerConnected;
        Moga_ControllerManager.onMogaControllerDisconnected -= onMogaControllerDisconnected;
	}
	
	void Start() {
		// Routes DoubleTapButton's pointer events to OnInput, which drives double-tap detection.
		DoubleTapButton.AddInputDelegate(OnInput);
		
		cls_ExitActivity = new AndroidJavaClass("com.lanvadex.android.ExitActivity");
		
		// Update polls the controller only if a MogaControllerManager object carrying a
		// Moga_ControllerManager component exists at start.
		GameObject MogaControllerManager = GameObject.Find ("MogaControllerManager");
		if (MogaControllerManager != null) {
			mogaManagerScript = MogaControllerManager.GetComponent<Moga_ControllerManager>();
			if (mogaManagerScript != null) {
				Moga_Input.RegisterMogaController();
				mogaFound = true;
			}
		}
	}

    void onMogaControllerConnected()
    {
        _isMogaControllerConnected = true;
        // Reads the Pro flag from the manager that Start stored, so that field must already be set
        // when this runs.
        _isMogaControllerPro = mogaManagerScript.isControllerMogaPro();
    }

    void onMogaControllerDisconnected()
    {
        _isMogaControllerConnected = false;
        GameState.Instance.DisplayInGameNotification(GameState.GameNotification.MogaControllerDisconnected);
    }
	
	void OnApplicationPause(bool pause) {
		if (!pause) {
			// Resuming clears requestedQuit so that the back key can request the exit again.
			requestedQuit = false;
		}
	}
	
	void Update() {
		if (Moga_Input.GetKeyDown(KeyCode.Escape))
		{
			// Android back button
			// Only one popup active at a time

			if (!GameState.NOOK)
			{
				if (!PopupQueue.showingPopup)
				{
					// Panels that lack an OnBackPressed method ignore this message, because of
					// DontRequireReceiver.
					UIPanelManager.instance.CurrentPanel.SendMessage("OnBackPressed", SendMessageOptions.DontRequireReceiver);
				}
			}
			else
			{
				// In this branch the back key does not go to the panel; it passes the current
				// Unity activity to the Java exit class's static close method, at most once per
				// resume.
				if (!requestedQuit) 
				{
					if (cls_ExitActivity == null) {
						return;
					}
					
					
					using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
					{
					   using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
					   {
					      cls_ExitActivity.CallStatic("close", obj_Activity);
					   }
					}
					
					requestedQuit = true;
				}
			}
		}
		if (mogaFound && _isMogaControllerConnected)
		{
			// Controller buttons are read before the Time.timeScale check further down, so face
			// buttons and triggers work at any scale; only B as back and A-release as advance are
			// limited to scales below 0.5.
			if (Time.timeScale < 0.5f)
			{
				if (Moga_Input.GetKeyDown(mogaManagerScript.p1ButtonB))
				{
					// Only one popup allowed at a time
					if (!PopupQueue.showingPopup) 
					{
						UIPanelManager.instance.CurrentPanel.SendMessage("OnBackPressed", SendMessageOptions.DontRequireReceiver);
					}
				}
				
				if (Moga_Input.GetKeyUp(mogaManagerScript.p1ButtonA))
				{
					FireEventAdvanceButtonPressed();
				}
			}
            MogaLeftNubAxisX = Moga_Input.GetAxis("Horizontal");
            MogaLeftNubAxisY = Moga_Input.GetAxis("Vertical");

			if (Moga_Input.GetKeyUp(mogaManagerScript.p1ButtonStart))
			{
				FireEventStartButtonPressed();
			}
			
			// Face buttons map to swipe directions (Y up, A down, X left, B right) and pass
			// isUsingController as false, so subscribers see them as ordinary swipes.
			if (Moga_Input.GetKeyDown(mogaManagerScript.p1ButtonY))
			{
				FireEventSwipeDetected(SwipeDirection.Up, false);
			}
			
			if (Moga_Input.GetKeyDown(mogaManagerScript.p1ButtonA))
			{
				FireEventSwipeDetected(SwipeDirection.Down, false);
			}
			
			if (Moga_Input.GetKeyDown(mogaManagerScript.p1ButtonX))
			{
				FireEventSwipeDetected(SwipeDirection.Left, false);
			}
			
			if (Moga_Input.GetKeyDown(mogaManagerScript.p1ButtonB))
			{
				FireEventSwipeDetected(SwipeDirection.Right, false);
			}
			
			if (Moga_Input.GetKeyDown(mogaManagerScript.p1ButtonL1) || Moga_Input.GetKeyDown(mogaManagerScript.p1ButtonL2))
			{
				FireEventLeftTriggerDown();
			}
			
			if (Moga_Input.GetKeyDown(mogaManagerScript.p1ButtonR1) || Moga_Input.GetKeyDown(mogaManagerScript.p1ButtonR2))
			{
				FireEventRightTriggerPressed();
			}
		}

		// Clearing isInputValid here drops any half-made swipe, so it cannot fire after the scale
		// rises again.
		if (Time.timeScale < 0.5f) {
			isInputValid = false;
			return;
		}
		
		IsLeftKeyPressed = Moga_Input.GetKey(KeyCode.LeftArrow);
		IsRightKeyPressed = Moga_Input.GetKey(KeyCode.RightArrow);
		IsUpKeyPressed = Moga_Input.GetKey(KeyCode.UpArrow);
		IsDownKeyPressed = Moga_Input.GetKey(KeyCode.DownArrow);
		IsSpaceKeyPressed = Moga_Input.GetKey(KeyCode.Space);

        if (Moga_Input.GetMouseButtonDown(0))
        {
            startPos = Moga_Input.mousePosition;
            isInputValid = true;
        }
        else if (isInputValid)
        {
            // The swipe is tested while the button is held as well as on release, so it fires as
            // soon as the drag passes minSwipeDistance; a release short of that distance ends the
            // press without firing.
            if (Moga_Input.GetMouseButton(0) || Moga_Input.GetMouseButtonUp(0))
			{
				if (Moga_Input.GetMouseButtonUp(0))
				{
					isInputValid = false;
				}
				
	            // Example: a start of (100,100) and a pointer at (140,110) give (40,10), length
	            // about 41.2, which is over 30; |x| 40 beats |y| 10 and x is positive, so Right
	            // fires. Equal magnitudes fall to the horizontal branch.
	            Vector3 swipeVector = Moga_Input.mousePosition - new Vector3(startPos.x, startPos.y);
	            float distance = swipeVector.magnitude; // distance between start and held position
	            if (distance > minSwipeDistance) {
	                float horizontalMagnitude = Mathf.Abs(swipeVector.x);
	                float verticalMagnitude   = Mathf.Abs(swipeVector.y);
	                if (verticalMagnitude > horizontalMagnitude) {
	                    if (swipeVector.y > 0.0f) {
	                        // vertical swipe up
	                        isInputValid = false;
							FireEventSwipeDetected(SwipeDirection.Up, false);
	                    } else {
	                        // vertical swipe down
	                        isInputValid = false;
							FireEventSwipeDetected(SwipeDirection.Down, false);
	                    }
	                } else {
	                    if (swipeVector.x > 0.0f) {
	                        // horizontal swipe to right
	                        isInputValid = false;
							FireEventSwipeDetected(SwipeDirection.Right, false);
	                    } else {
	                        // horizontal swipe to left
	                        isInputValid = false;
							FireEventSwipeDetected(SwipeDirection.Left, false);
	                    }
	                }				
	            }
			}
		}
	}
	
	/// <summary>
	/// Two PRESS events whose activeTime values are at most 0.3 apart fire a double tap; presses at
	/// 1.00 and 1.25, for example, differ by 0.25. Each press becomes the new reference, so three
	/// quick presses fire twice. A DRAG resets the reference to 0, so the next press only pairs
	/// with a press that comes after the drag.
	/// </summary>
	public void OnInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
			if ((ptr.activeTime - lastClickTime) <= DoubleClickThreshold)
			{
				FireEventDoubleTapDetected();
			}
			lastClickTime = ptr.activeTime;
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG)
		{
			lastClickTime = 0;
		}
	}
}
