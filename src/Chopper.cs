using UnityEngine;

/// <summary>
/// The rescue helicopter. Each run it refuels until GameplayPanel reports the intro (or the
/// tutorial) over with OnRefuelComplete; it is then ReadyForCall if the player owns a chopper (a
/// super chopper is used first). RequestChopper spends one and has it fly over the course for a
/// while: a death in that window, in zen mode or on a flare roll is rescued. The adventurer hangs
/// from HangTransform while the chopper lifts it off and sets it down, then RefuelingAfterRescue
/// lets the run go on, and the chopper is ready again after refuelling.
/// </summary>
public class Chopper : MonoBehaviour
{
	public delegate void ChopperStateEventHandler(Chopper.ChopperState newState);
	public static event ChopperStateEventHandler StateChange;
	public static void FireEventStateChange(Chopper.ChopperState newState)
	{
		if(StateChange != null)
		{
			StateChange(newState);
		}
	}
	
	public enum ChopperState
	{
		Unavailable,			// no chopper owned
		Refueling,				// at the start of a run, after a fly-over or a continue
		ReadyForCall,
		FlyingOver,				// a death now is rescued
		Rescuing,				// carrying the adventurer
		RefuelingAfterRescue,	// the adventurer runs on
	}
	
	// Seconds
	private const float FlyOverTime = 10f;
	private const float SuperFlyOverTime = 20f;
	private const float RescueTime = 3f;
	private const float RefuelTime = 30f;
	// After a paid continue the chopper is ready as long after as at the start of a run
	// (GameplayPanel's intro).
	private const float ContinueRefuelTime = 4.25f;
	
	// Height the adventurer is lifted to, halfway through the rescue
	private const float RescueLiftHeight = 4f;
	
	public Transform HangTransform;
	
	private ChopperState currentChopperState = ChopperState.Refueling;
	public ChopperState CurrentChopperState
	{
		get { return currentChopperState; }
	}
	
	private bool isSuperChopper;
	public bool IsSuperChopper
	{
		get { return isSuperChopper; }
	}
	
	private Transform chopperTransform;
	private Vector3 rescuePosition;
	private float rescueTimer;
	
	void Awake()
	{
		chopperTransform = transform;
	}
	
	void OnEnable()
	{
		GameState.StartNewGame += OnStartNewGame;
	}
	
	void OnDisable()
	{
		GameState.StartNewGame -= OnStartNewGame;
	}
	
	private void SetState(ChopperState newState)
	{
		currentChopperState = newState;
		FireEventStateChange(newState);
	}
	
	/// <summary>
	/// A new run: refuelling until GameplayPanel calls OnRefuelComplete.
	/// </summary>
	private void OnStartNewGame()
	{
		CancelInvoke();
		SetState(ChopperState.Refueling);
	}
	
	/// <summary>
	/// Ready for a call if the player owns a chopper; the super chopper is used first. A fly-over
	/// or rescue under way finishes first (it refuels after).
	/// </summary>
	public void OnRefuelComplete()
	{
		if(currentChopperState == ChopperState.FlyingOver || currentChopperState == ChopperState.Rescuing)
		{
			return;
		}
		CancelInvoke("OnRefuelComplete");
		
		GameState gameState = GameState.Instance;
		if(gameState.SuperChopperCount > 0)
		{
			isSuperChopper = true;
			SetState(ChopperState.ReadyForCall);
		}
		else if(gameState.ResurrectCount > 0)
		{
			isSuperChopper = false;
			SetState(ChopperState.ReadyForCall);
		}
		else
		{
			isSuperChopper = false;
			SetState(ChopperState.Unavailable);
		}
	}
	
	/// <summary>
	/// Calls the ready chopper: one is spent and it flies over for a while. Ignored unless ready,
	/// in zen mode (where every death is rescued anyway) or once the adventurer is dead.
	/// </summary>
	public void RequestChopper()
	{
		if(currentChopperState != ChopperState.ReadyForCall ||
				GameState.Instance.ZenModeActive ||
				Adventurer.Instance.movementState == Adventurer.MovementState.Dead)
		{
			return;
		}
		
		GameState gameState = GameState.Instance;
		if(isSuperChopper)
		{
			gameState.SuperChopperCount--;
		}
		else
		{
			gameState.ResurrectCount--;
		}
		
		SetState(ChopperState.FlyingOver);
		Invoke("OnFlyOverComplete", isSuperChopper ? SuperFlyOverTime : FlyOverTime);
	}
	
	private void OnFlyOverComplete()
	{
		SetState(ChopperState.Refueling);
		Invoke("OnRefuelComplete", RefuelTime);
	}
	
	/// <summary>
	/// The adventurer, already hanging from HangTransform, is lifted off the course and set down
	/// again over RescueTime; then the run goes on. A rescue the player did not call (zen mode, the
	/// flare) is an ordinary one.
	/// </summary>
	public void BeginRescue()
	{
		CancelInvoke();
		if(currentChopperState != ChopperState.FlyingOver)
		{
			isSuperChopper = false;
		}
		
		// The hang point comes over the spot where the run restarts (the origin)
		chopperTransform.rotation = Quaternion.identity;
		rescuePosition = -HangTransform.localPosition;
		chopperTransform.position = rescuePosition;
		rescueTimer = 0f;
		
		SetState(ChopperState.Rescuing);
	}
	
	void Update()
	{
		if(currentChopperState != ChopperState.Rescuing)
		{
			return;
		}
		
		rescueTimer += Time.deltaTime;
		if(rescueTimer >= RescueTime)
		{
			chopperTransform.position = rescuePosition;
			SetState(ChopperState.RefuelingAfterRescue);
			Invoke("OnRefuelComplete", RefuelTime);
			return;
		}
		
		Vector3 position = rescuePosition;
		position.y += RescueLiftHeight * Mathf.Sin(Mathf.PI * rescueTimer / RescueTime);
		chopperTransform.position = position;
	}
	
	/// <summary>
	/// After a paid continue the adventurer sprints off on foot; the chopper breaks off and is
	/// ready again a little later.
	/// </summary>
	public void BeginSprint()
	{
		CancelInvoke();
		SetState(ChopperState.Refueling);
		Invoke("OnRefuelComplete", ContinueRefuelTime);
	}
}
