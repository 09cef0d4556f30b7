using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Simple class to manage navigation between multiple menus and submenus
/// through gamepad input.
/// </summary>
public class PanelGamepadController : MonoBehaviour 
{
	#region SubClasses
	/// <summary>
	/// Determines when the controller will release and claim control.
	/// The OnMoveWithFrameDelay is used by popup panels, where control is released when they
	/// are moved off the screen. The controller must wait for an update to complete before
	/// checking their position against their onscreen position, which won't get updated till
	/// the next frame.
	/// </summary>
	public enum InputClaimType
	{
		OnEnable,
		OnMove,
		OnMoveWithFrameDelay,
		ZPosition
	}
	
	/// <summary>
	/// Determines the priority of claimed input. Input priority should correspond to
	/// the relative display level of a panel. For instance, a modal panel will have a higher
	/// priority than the base game UI.
	/// </summary>
	public enum InputPriority
	{
		Low,
		Medium,
		High
	}
	
	/// <summary>
	/// Panel button stores the MenuBtn and any relevant data pertenent to that button, including any
	/// special graphics that need to be displayed, or any functionality that is unique to it.
	/// </summary>
	[System.Serializable]
	public class PanelButton 
	{
		public UIActionBtn button;
		public GameObject highlightObject;
		[HideInInspector]
		public Vector3 defaultScale = Vector3.zero;
	}
	
	[System.Serializable]
	public class ScrollPanelButton : PanelButton
	{
		public UIScrollList scrollList;
		public UIListItemContainer listItemContainer;
	}
	
	[System.Serializable]
	public class PanelButtonGroup
	{
		public List<PanelButton> buttons = new List<PanelButton>();
		
		public virtual void updateGroup()
		{
			//override to provide group functionality i.e. upgrade grid
		}
	}
	#endregion
	
	public List<PanelButtonGroup> buttonGroups = new List<PanelButtonGroup>();
	public int initialGroupIndex;
	public bool allowInput = true;
	public float scaleHighlightAmount = 0.1f;
	protected float minTimeBetweenAdvances = 0.3f;
	
	protected PanelButton _selectedButton;
	protected int _currIndex;
	protected int _currGroupIndex;	
	
	public PanelButton selectedButton
	{
		get
		{
			return _selectedButton;
		}
	}
	
	//determines when control is released
	public InputClaimType inputClaimType;
	
	//stack of controllers that have claimed input; the last one holds control
	public static List<PanelGamepadController> inputStack = new List<PanelGamepadController>();
	
	//transform and position are cached to detect movement
	//for OnMove and ZPosition input types
	private Transform cachedTransform;
	private Vector3 cachedPosition;
	bool delayedPositionCached = false;
	
	//determines behavior for claiming input e.g. whether other gamepadController objects
	//should be disabled or not
	public InputPriority inputPriority;
	
	//used to limit rate at which left nub sends input
	protected float lastAdvanceTime = 0;
	
	//when an object is called for highlight it stores its current
	//scale so the object doesn't become oversize
	protected Vector3 prevScale;
	
	protected virtual void Awake()
	{
		_currGroupIndex = initialGroupIndex;
		
		if(inputClaimType != InputClaimType.OnEnable)
			allowInput = false;
	}
	
	protected virtual void Start () 
	{
		
	}
	
	private void AddListenersTo(PanelGamepadController pgc){
		Moga_ControllerManager.onMogaControllerConnected += pgc.onMogaControllerConnected;
		Moga_ControllerManager.onMogaControllerDisconnected += pgc.onMogaControllerDisconnected;
		InputManager.advanceButtonPressed += pgc.OnAdvanceButtonPressed;
	}
	
	private void RemoveListenersFrom(PanelGamepadController pgc){
		Moga_ControllerManager.onMogaControllerConnected -= pgc.onMogaControllerConnected;
		Moga_ControllerManager.onMogaControllerDisconnected -= pgc.onMogaControllerDisconnected;
		InputManager.advanceButtonPressed -= pgc.OnAdvanceButtonPressed;
	}
	
	/// <summary>
	/// Keeps inputStack ordered by priority, lowest first, so the last entry is the only controller
	/// with allowInput set and listeners attached. A claim of equal or higher priority than the top
	/// displaces it; for example, a Medium claim over a Low top disables the Low one and goes on
	/// top. A lower claim waits below it with input off.
	/// </summary>
	public void ClaimInput()
	{
		if(inputStack.Count > 0)
		{
			PanelGamepadController claimer = inputStack[inputStack.Count - 1];
				
			//new prioritized inputs can overlap existing input claims
			if(claimer.inputPriority > inputPriority)
			{
				allowInput = false;
				for(int i = inputStack.Count - 1; i >= 0; i--)
				{
					if(inputStack[i].inputPriority <= inputPriority)
					{
						inputStack.Insert(i + 1, this);
						return;
					}
				}
								
				inputStack.Insert(0, this);
				return;
			}
			
			//disable currently claiming controller
			inputStack[inputStack.Count - 1].allowInput = false;
			RemoveListenersFrom(inputStack[inputStack.Count - 1]);
		}
		
		inputStack.Add(this);
		
		allowInput = true;
		AddListenersTo(this);
	}
	
	/// <summary>
	/// Removes every copy, since a controller that claims twice appears twice in the stack. When
	/// this controller was the top, control passes to the new top by re-enabling it and
	/// re-subscribing its listeners; a lower entry leaves the top as it is.
	/// </summary>
	public void DeclaimInput()
	{
		bool wasTop = inputStack.Count > 0 && inputStack[inputStack.Count - 1] == this;
		while(inputStack.IndexOf(this) != -1)
		{
			inputStack.Remove(this);
		}
		
		if(wasTop && inputStack.Count > 0)
		{
			PanelGamepadController curInput = inputStack[inputStack.Count - 1];
			curInput.allowInput = true;
			AddListenersTo(curInput);
		}
		
		allowInput = false;
		RemoveListenersFrom(this);
	}
	
	private void DebugInputStack()
	{
		string inputs = string.Empty;
		
		foreach(PanelGamepadController pgc in inputStack)
		{
			inputs += pgc.gameObject.name + ", ";
		}
	}
	
#region Event Handlers
	private void onMogaControllerConnected()
	{
		if(_selectedButton != null)
		{
			// Passes true because this may run while the connection flag is still changing, and
			// the old highlight must be reset either way.
			dehighlightButtonImmediate(_selectedButton, true);
		}
		
		// Reselects after a one-frame delay, using the same path as enabling.
		StartCoroutine(SetSelectedButtonToInitialIndex());
	}
	
	private void onMogaControllerDisconnected()
	{
		dehighlightSelectedButton(true);
	}
#endregion
	
	/// <summary>
	/// For OnEnable types the claim happens before the position is cached. The other types start
	/// with allowInput false (see Awake) and claim on their first movement instead.
	/// </summary>
	protected virtual void OnEnable()
	{
		if(inputClaimType == InputClaimType.OnEnable)
		{
			ClaimInput();
		}
		
		cachedTransform = transform;
		cachedPosition = cachedTransform.localPosition;
		
		//sometimes the position is set to its onscreen position AFTER
		//gamepad controllers are activated. Give another frame before
		//caching position for OnMove types
		if(inputClaimType == InputClaimType.OnMoveWithFrameDelay)
		{
			StartCoroutine(CacheDelayedPosition());
		}
		
		StartCoroutine(SetSelectedButtonToInitialIndex());
	}
	
	//selection is applied one frame after enabling
	IEnumerator SetSelectedButtonToInitialIndex()
	{
		// Waits one frame so the groups and the panel layout are settled before the first
		// highlight is applied.
		yield return null;
		
		// The bounds check skips selection when initialGroupIndex is past the end or the group is
		// empty, rather than throwing.
		if(buttonGroups.Count > _currGroupIndex && buttonGroups[_currGroupIndex].buttons.Count > _currIndex)
		{		
			updateSelectedButton(buttonGroups[_currGroupIndex].buttons[_currIndex]);
		}
	}
	
	IEnumerator CacheDelayedPosition()
	{
		delayedPositionCached = false;
		// The onscreen position is only valid one frame later, so movement checks in Update stay
		// off until delayedPositionCached is set.
		yield return null;
		
		cachedPosition = cachedTransform.localPosition;
		delayedPositionCached = true;
	}
	
	protected virtual void OnDisable()
	{
		// The advance handler is unsubscribed directly so this panel never reacts after being
		// disabled, even when it holds no claim.
		InputManager.advanceButtonPressed -= OnAdvanceButtonPressed;
		
		if(_selectedButton != null)
		{		
			dehighlightButtonImmediate(_selectedButton);
			_selectedButton = null;
		}
		
		_currIndex = 0;
		_currGroupIndex = initialGroupIndex;
		
		// DeclaimInput runs only while this controller holds control. A lower-priority entry still
		// waiting in the stack is removed below.
		if(allowInput)
		{			
			DeclaimInput();
		}
		
		while(inputStack.IndexOf(this) != -1)
		{
			inputStack.Remove(this);
		}
		
		delayedPositionCached = false;
	}
	
	protected virtual void OnAdvanceButtonPressed()
	{
		//invoke selected button function	
		Action();
	}
	
	protected virtual void Update()
	{
		// A panel that moves to positive z has closed and gives up control, while negative z means
		// open and reclaims it. The check runs only on frames where the position changed.
		if(inputClaimType == InputClaimType.ZPosition)
		{
			if(cachedTransform.localPosition != cachedPosition)
			{
				cachedPosition = cachedTransform.localPosition;
				
				//while open, panel moves backwards in z-axis
				if(allowInput && cachedPosition.z > 0)
				{
					DeclaimInput();
				}
				else if(!allowInput && cachedPosition.z < 0)
				{
					ClaimInput();
				}
			}
		}
		
		// Each movement toggles the claim, so one slide onscreen claims and the next slide off
		// declaims. Slide animations must therefore settle before the next toggle, or the state
		// flips every frame.
		if(inputClaimType == InputClaimType.OnMove 
			|| (inputClaimType == InputClaimType.OnMoveWithFrameDelay) && delayedPositionCached)
		{
			if(cachedTransform.localPosition != cachedPosition)
			{
				cachedPosition = cachedTransform.localPosition;
				
				if(!allowInput)
				{
					ClaimInput();
				}
				else
				{
					DeclaimInput();
				}
			}
		}
		
		if(allowInput)
		{
			// Uses real time so menu navigation keeps working while the game is paused through
			// timeScale. One step happens at most every 0.3s, with vertical input taking
			// precedence.
			if(Time.realtimeSinceStartup > lastAdvanceTime + minTimeBetweenAdvances)
			{
				//advance group happens before button check so only one advance happens
				if(InputManager.MogaLeftNubAxisY > 0.75f)
				{
					NextGroup();
					lastAdvanceTime = Time.realtimeSinceStartup;	
				}
				else if(InputManager.MogaLeftNubAxisY < -0.75f)
				{
					PreviousGroup();
					lastAdvanceTime = Time.realtimeSinceStartup;	
				}
				else if(InputManager.MogaLeftNubAxisX > 0.75f)
				{
					NextButton();
					lastAdvanceTime = Time.realtimeSinceStartup;	
				}
				else if(InputManager.MogaLeftNubAxisX < -0.75f)
				{
					PreviousButton();
					lastAdvanceTime = Time.realtimeSinceStartup;	
				}
			}
		}
	}
	
	//following two functions advance as appropriate, and include extra logic
	//for wrap around
	protected virtual void NextButton()
	{
		//if we're on a draggable button, send drag event for right direction
		if(_selectedButton != null)
		{
			// Drag buttons also move the selection after the drag nudge, unless the group holds
			// only one button.
			MoveDragButton(_selectedButton, 0.25f);
		}
		
		//no need to do anything on a group with only one element
		if(buttonGroups[_currGroupIndex].buttons.Count <= 1)
			return;
		
		//advance to the next button
		_currIndex++;
		
		//if the next button doesn't exist, wrap around to the first button in the group
		if(_currIndex > buttonGroups[_currGroupIndex].buttons.Count - 1)
		{
			_currIndex = 0;
		}
		
		updateSelectedButtonUsingCurrentIndexes();	
	}
	
	protected virtual void PreviousButton()
	{
		//if we're on a draggable button, send drag event for left direction
		if(_selectedButton != null)
		{
			MoveDragButton(_selectedButton, -0.25f);
		}	
		
		//no need to do anything on a group with only one element
		if(buttonGroups[_currGroupIndex].buttons.Count <= 1)
			return;
		
		//move back to the previous button
		_currIndex--;
		
		//if the previous button doesn't exist, wrap around to the last button in the group
		if(_currIndex < 0)
		{
			_currIndex = buttonGroups[_currGroupIndex].buttons.Count - 1;
		}
		
		updateSelectedButtonUsingCurrentIndexes();
	}
	
	protected virtual void NextGroup()
	{
		//no need to do anything on a list with only one group
		if(buttonGroups.Count <= 1)
			return;
		
		// The index is reset and the old button dehighlighted before wrapping, because _currIndex
		// 0 is valid in any non-empty group.
		_currGroupIndex++;
		_currIndex = 0;
		
		dehighlightSelectedButton();
		
		//if the next group doesn't exist, wrap around to the first group in the list
		if(_currGroupIndex > buttonGroups.Count - 1)
		{
			_currGroupIndex = 0;
		}
		
		updateSelectedButtonUsingCurrentIndexes();
	}
	
	protected virtual void PreviousGroup()
	{
		//no need to do anything on a list with only one group
		if(buttonGroups.Count <= 1)
			return;
		
		_currGroupIndex--;
		_currIndex = 0;
	
		dehighlightSelectedButton();
		
		//if the previous group doesn't exist, wrap around to the last group in the list
		if(_currGroupIndex < 0)
		{
			_currGroupIndex = buttonGroups.Count - 1;
		}
	
		updateSelectedButtonUsingCurrentIndexes();
	}
	
	private void updateSelectedButtonUsingCurrentIndexes()
	{
		if(buttonGroups.Count > _currGroupIndex && buttonGroups[_currGroupIndex].buttons.Count > _currIndex)
		{		
			updateSelectedButton(buttonGroups[_currGroupIndex].buttons[_currIndex]);
		}
	}
	
	protected virtual void Action()
	{
		//invoke the button's callback function
		if(_selectedButton != null && _selectedButton.button != null && _selectedButton.button.scriptWithMethodToInvoke != null)
		{
			_selectedButton.button.scriptWithMethodToInvoke.Invoke(_selectedButton.button.methodToInvoke, 0);
		}
		
		//checks if group size has changed due to button action, and alters
		//controller state accordingly.
		buttonGroups[_currGroupIndex].updateGroup();
		
		/*If the current index could not have selected a button because
		 * the previous button interaction removed/added a button, reset the
		 * state and start highlighting from the beginning.
		 */
		if(_currIndex > buttonGroups[_currGroupIndex].buttons.Count - 1)
		{
			dehighlightButtonImmediate(_selectedButton);
			_currIndex = 0;
			// This assumes the group still has at least one button; an emptied group would throw
			// here.
			updateSelectedButton(buttonGroups[_currGroupIndex].buttons[_currIndex]);
		}
	}
	
	protected virtual void updateSelectedButton(PanelButton pButton)
	{
		//dehighlight old button
		if(_selectedButton != null)
		{
			dehighlightButton(_selectedButton);
		}

		//highlight new button
		_selectedButton = pButton;
		highlightButton(_selectedButton);
		
		//scroll list to button if it's a scroll list button
		if(_selectedButton is ScrollPanelButton)
		{
			scrollToButton(_selectedButton as ScrollPanelButton);
		}
	}
	
	protected virtual void highlightButton(PanelButton pButton)
	{
		//don't highlight buttons when controller isn't connected
		if(!InputManager.isMogaControllerConnected)
			return;
		
		//the highlighted object is highlightObject if it is set,
		//otherwise the button itself
		GameObject tempButton = pButton.highlightObject == null ? pButton.button.gameObject : pButton.highlightObject;
		
		// With no highlightObject set, a missing button makes this throw before the null check is
		// reached.
		if(tempButton == null)
			return;
		
		//scale up default amount
		if(pButton.defaultScale == Vector3.zero)
		{
			pButton.defaultScale = tempButton.transform.localScale;
		}
		
		iTween.ScaleTo(tempButton, iTween.Hash("name", "GamepadButtonHighlight", "scale", new Vector3(pButton.defaultScale.x + scaleHighlightAmount, pButton.defaultScale.y + scaleHighlightAmount, pButton.defaultScale.z + scaleHighlightAmount), "time", 0.25f, "ignoretimescale", true));	
	}
	
	protected virtual void dehighlightButton(PanelButton pButton, bool ignoreConnectionStatus = false)
	{
		//don't highlight buttons when controller isn't connected
		if(!InputManager.isMogaControllerConnected && !ignoreConnectionStatus)
			return;
	
		// Stops the running grow tween by name so it cannot fight the shrink back to the default
		// scale.
		iTween.StopByName("GamepadButtonHighlight");
		
		GameObject tempButton = pButton.highlightObject == null ? pButton.button.gameObject : pButton.highlightObject;
		
		if(tempButton == null)
			return;
		
		// Falls back to unit scale when the button was never highlighted and so never recorded its
		// default.
		prevScale = (pButton.defaultScale != Vector3.zero) ? pButton.defaultScale : Vector3.one;
		iTween.ScaleTo(tempButton, iTween.Hash("name", "GamepadButtonDehighlight", "scale", prevScale, "time", 0.0625f, "ignoretimescale", true));	
	}
	
	protected void dehighlightSelectedButton(bool ignoreConnectionStatus = false)
	{
		//don't highlight buttons when controller isn't connected
		if(!InputManager.isMogaControllerConnected && !ignoreConnectionStatus)
			return;
		
		if(_selectedButton != null)
		{
			dehighlightButton(_selectedButton, ignoreConnectionStatus);
		}
	}
	
	protected void dehighlightButtonImmediate(PanelButton pButton, bool ignoreConnectionStatus = false)
	{
		//don't highlight buttons when controller isn't connected
		if(!InputManager.isMogaControllerConnected && !ignoreConnectionStatus)
			return;
		
		GameObject tempButton = getObjectToChange(pButton);
		if(tempButton != null)
		{
			prevScale = (pButton.defaultScale != Vector3.zero) ? pButton.defaultScale : Vector3.one;
			// Sets the scale directly with no tween, for cases where no animation frame will run,
			// such as disable or reconnect.
			tempButton.transform.localScale = prevScale;
		}
	}
	
	/// <summary>
	/// Gets the object that changes its highlight state.
	/// If the highlight object isn't set, retrieves the button's game object, null if neither or button is null
	/// </summary>
	/// <returns>
	/// The game object to change.
	/// </returns>
	/// <param name='pButton'>
	/// P button.
	/// </param>
	public GameObject getObjectToChange(PanelButton pButton)
	{
		if(pButton == null)
			return null;
		
		if(pButton.highlightObject != null)
		{
			return pButton.highlightObject;
		}
		
		if(pButton.button != null)
		{
			return pButton.button.gameObject;
		}
		
		return null;
	}
	
	protected virtual void scrollToButton(ScrollPanelButton pButton)
	{
		if(pButton.listItemContainer != null)
		{
			pButton.scrollList.ScrollToItem(pButton.listItemContainer, 0.3f);
		}
	}
	
	protected virtual void removeButtonGroup(PanelButtonGroup pbGroup)
	{
		int pIndex = buttonGroups.IndexOf(pbGroup);
		// The selection moves off the group before it is removed, so _currGroupIndex still points
		// inside the list. Group 0 steps forward, while any other group steps back. Removing a
		// group before the current one shifts the current one down by one.
		if(pIndex == _currGroupIndex && _selectedButton != null)
		{
			if(pIndex == 0)
			{
				NextGroup();
			}
			else
			{
				PreviousGroup();
			}
		}
		
		if(buttonGroups.Remove(pbGroup) && pIndex < _currGroupIndex)
			_currGroupIndex--;
	}	
	
	protected virtual void MoveDragButton(PanelButton pButton, float amount)
	{
		if(pButton != null && pButton.button != null && pButton.button.scriptWithMethodToInvoke != null
			&& pButton.button.whenToInvoke == POINTER_INFO.INPUT_EVENT.DRAG)
		{
			// Moves the button's parent by the same amount sent to the handler, so the visual
			// slide and the callback stay in step.
			Vector3 pos = pButton.button.transform.parent.gameObject.transform.localPosition;
			pos.x += amount;
			pButton.button.transform.parent.gameObject.transform.localPosition = pos;

			
			pButton.button.scriptWithMethodToInvoke.SendMessage(pButton.button.methodToInvoke, amount);
		}
	}
}
