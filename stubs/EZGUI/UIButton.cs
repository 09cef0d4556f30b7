// Stand-in for the sprite UI kit's UIButton: a button control with states (enabled, over, pushed, disabled),
// state layers, transitions, input delegates and a method it invokes by name on a script.
// A tap comes from the host (UITap): press, release and tap events go to the input delegates, and
// `methodToInvoke` is called on `scriptWithMethodToInvoke` at the event named by `whenToInvoke`.
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class UIButton : SpriteRoot, IUIObject
{
	public enum CONTROL_STATE
	{
		CONTROL_STATE_ENABLED = 0,
		CONTROL_STATE_OVER = 1,
		CONTROL_STATE_PUSHED = 2,
		CONTROL_STATE_DISABLED = 3
	}

	private const int STATE_COUNT = 4;

	public SpriteRoot[] layers = new SpriteRoot[0];
	public UVAnimation[] animations = NewAnimations();
	public EZTransitionList[] transitions = NewTransitions();
	public bool alwaysFinishActiveTransition;

	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public POINTER_INFO.INPUT_EVENT whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;
	public object data;

	protected CONTROL_STATE m_ctrlState = CONTROL_STATE.CONTROL_STATE_ENABLED;
	protected bool m_controlIsEnabled = true;
	protected int[,] stateIndices = new int[0, STATE_COUNT];	// [layer, state]: the layer's frame for that state, -1 = none
	protected EZTransition prevTransition;

	private EZInputDelegate inputDelegate;

	public bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
	}

	private static UVAnimation[] NewAnimations()
	{
		UVAnimation[] a = new UVAnimation[STATE_COUNT];
		for (int i = 0; i < STATE_COUNT; i++)
			a[i] = new UVAnimation();
		return a;
	}

	// transitions[from].list[k]: from that state to each other state, in state order.
	private static EZTransitionList[] NewTransitions()
	{
		EZTransitionList[] t = new EZTransitionList[STATE_COUNT];
		for (int i = 0; i < STATE_COUNT; i++)
			t[i] = new EZTransitionList(STATE_COUNT - 1);
		return t;
	}

	protected void Start()
	{
		// Each layer shows a frame in every state unless it was told otherwise.
		if (stateIndices.GetLength(0) != layers.Length)
		{
			stateIndices = new int[layers.Length, STATE_COUNT];
			for (int i = 0; i < layers.Length; i++)
				for (int s = 0; s < STATE_COUNT; s++)
					stateIndices[i, s] = s;
		}
	}

	protected virtual void OnEnable()
	{
	}

	protected virtual void OnDisable()
	{
	}

	public virtual void SetControlState(CONTROL_STATE s, bool suppressTransitions)
	{
		if (m_ctrlState == s)
			return;
		int prevState = (int)m_ctrlState;
		m_ctrlState = s;
		if (animations[(int)s].GetFrameCount() > 0)
			SetState((int)s);
		UseStateLabel((int)s);
		m_controlIsEnabled = s != CONTROL_STATE.CONTROL_STATE_DISABLED;
		UpdateCollider();
		for (int i = 0; i < layers.Length; i++)
		{
			if (stateIndices[i, (int)s] != -1)
			{
				layers[i].Hide(IsHidden());
				layers[i].SetState(stateIndices[i, (int)s]);
			}
			else
			{
				layers[i].Hide(true);
			}
		}
		if (prevTransition != null)
			prevTransition.StopSafe();
		StartTransition((int)s, prevState, suppressTransitions);
	}

	// The button has no state labels of its own text here.
	protected void UseStateLabel(int index)
	{
	}

	// There is no physics shape to fit to the state's frame.
	protected void UpdateCollider()
	{
	}

	protected void StartTransition(int newState, int prevState, bool suppressTransition)
	{
		if (prevState == newState)
			return;
		prevTransition = transitions[prevState].list[newState < prevState ? newState : newState - 1];
	}

	// Transitions here end as soon as they start, so a queued one starts at once.
	protected void QueueTransition(int newState, int prevState, bool suppressTransition)
	{
		StartTransition(newState, prevState, suppressTransition);
	}

	public void AddInputDelegate(EZInputDelegate del)
	{
		inputDelegate += del;
	}

	public void RemoveInputDelegate(EZInputDelegate del)
	{
		inputDelegate -= del;
	}

	// The host's tap (UITap) at a world point of the control: press, release, tap.
	internal void Tap(Vector3 point)
	{
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.targetObj = this;
		ptr.activeTime = Time.realtimeSinceStartup;
		ptr.ray.origin = point;

		SetControlState(CONTROL_STATE.CONTROL_STATE_PUSHED, false);
		Deliver(ref ptr, POINTER_INFO.INPUT_EVENT.PRESS);
		if (m_ctrlState == CONTROL_STATE.CONTROL_STATE_PUSHED)
			SetControlState(CONTROL_STATE.CONTROL_STATE_ENABLED, false);
		Deliver(ref ptr, POINTER_INFO.INPUT_EVENT.RELEASE);
		Deliver(ref ptr, POINTER_INFO.INPUT_EVENT.TAP);
	}

	private void Deliver(ref POINTER_INFO ptr, POINTER_INFO.INPUT_EVENT evt)
	{
		ptr.evt = evt;
		if (inputDelegate != null)
			inputDelegate(ref ptr);
		if (whenToInvoke == evt && scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
			InvokeByName(scriptWithMethodToInvoke, methodToInvoke);
	}

	// Calls the named parameterless method on that script itself, any visibility, base classes included.
	private static void InvokeByName(MonoBehaviour script, string method)
	{
		for (System.Type t = script.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
				null, System.Type.EmptyTypes, null);
			if (m == null)
				continue;
			try
			{
				m.Invoke(script, null);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
			return;
		}
	}
}
