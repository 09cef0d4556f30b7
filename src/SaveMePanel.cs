/*
 * Runs a timed continue offer. Enabling it freezes game time, starts a five-second countdown tween
 * on unscaled time, and shows how far the player is from the next level. Tapping save starts a
 * paid continue through PaySdk: success resumes time and fires the save-me event, while failure
 * restarts the countdown and shows an error note. Tapping back or letting the countdown run out
 * cancels the offer, and the prop button resumes play and hides the panel. The PaySdk callbacks
 * are added in OnEnable and removed in OnDisable, so they act only while the panel is active.
 */
using UnityEngine;

public class SaveMePanel : MonoBehaviour 
{
    public EnumPay PayCode { get; set; }
	public UIActionBtn SaveMeButton;
	public UIActionBtn BackButton;
	public SpriteText  NextLevelDistanceText;
	public SpriteText CurrentCoinsText;
	public GameObject NextLevelDistance;
	public GameObject MaxLevel;
	public SpriteText Countdown;
    public UIActionBtn UsePrpo;

    #region Hook up delegates.
	public void OnSaveMeInput(ref POINTER_INFO ptr)
	{
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SaveMe();
		}
	}
	public void OnBackInput(ref POINTER_INFO ptr)
	{
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			Hide();
		}
	}

    public void OnUseProp(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        { 
            UsePrpos();
        }   
    }
	#endregion
	
	private void Awake()
	{
		SaveMeButton.AddInputDelegate(OnSaveMeInput);
		BackButton.AddInputDelegate(OnBackInput);
        UsePrpo.AddInputDelegate(OnUseProp);
		// These shown positions are saved because OnEnable moves one of the two objects off screen
		// and later restores it from them.
		nextLevelDistancePosition = NextLevelDistance.transform.localPosition;
		maxLevelPosition = MaxLevel.transform.localPosition;		
	}
	private void OnEnable()
	{
		Time.timeScale = 0.0f;
		Countdown.Text = "5";
		currentCountDown = 5;
		// Runs from 5.1 to 0.1 over 5.75 seconds and ignores timeScale so it keeps going while
		// time is frozen. OnCountdownUpdate truncates each value to a whole digit.
		iTween.ValueTo(gameObject,iTween.Hash("name","countdown","from",5.1,"to",0.1,"time",5.75,"ignoretimescale",true,"onupdate","OnCountdownUpdate","oncomplete","OnCountdownComplete","easetype",iTween.EaseType.linear));
		// Level L needs L cubed plus 500 times L metres; for example, level 2 needs 8 + 1000 =
		// 1008 m.
		long requiredDistance = GameState.Instance.CurrentLevel * GameState.Instance.CurrentLevel * GameState.Instance.CurrentLevel + 500 * GameState.Instance.CurrentLevel;
		int nextMultiplier = GameState.Instance.CurrentLevel;
		long currentDistance = GameState.Instance.DistanceInCurrentLevel + GameState.Instance.CurrentDistance;
		// Carries the run's distance forward across each level it would complete, stopping at
		// MaxLevel. For example, at level 2 with 1208 m, 1008 m is used up, the level becomes 3
		// needing 27 + 1500 = 1527 m, and 1327 m is shown as remaining.
		while(currentDistance >= requiredDistance && nextMultiplier < GameState.MaxLevel)
		{
			currentDistance -= requiredDistance;
			nextMultiplier++;
			requiredDistance = nextMultiplier*nextMultiplier*nextMultiplier + 500*nextMultiplier;
		}
		if(nextMultiplier == GameState.MaxLevel)
		{
			// Setting 1000 on each axis hides the object off screen rather than deactivating it.
			NextLevelDistance.transform.localPosition = new Vector3(1000f,1000f,1000f);
			MaxLevel.transform.localPosition = maxLevelPosition;
		}
		else
		{
			NextLevelDistance.transform.localPosition = nextLevelDistancePosition;
			MaxLevel.transform.localPosition = new Vector3(1000f,1000f,1000f);
			NextLevelDistanceText.Text = ((int)(requiredDistance - currentDistance)).ToString()+" m";
		}
		
        CurrentCoinsText.Text = GameState.Instance.CurrentCoins.ToString("n0");
        // Each subscription is paired with its removal in OnDisable, so repeated enables do not
        // stack handlers.
        PaySdk.Instance.callGoOnBackSuccessFunDelegate += Instance_callGoOnBackSuccessFunDelegate;
        PaySdk.Instance.callGoOnBackFailFunDelegate += Instance_callGoOnBackFailFunDelegate;
    }

    private void Instance_callGoOnBackFailFunDelegate()
    {
		AnewTime();
		GameState.Instance.DisplayInGameNotification(GameState.GameNotification.IAPErrorNote);
        
    }

    private void Instance_callGoOnBackSuccessFunDelegate()
    {
        float  money = 2f;
        
        if (PaySdk.Instance.GetPlatform == Platform.Telecom)
        {
            money = money > 20f ? 20f : money;
         
       
        }
        // The analytics report goes out one frame later through the coroutine, while time resumes
        // and the countdown tweens stop at once.
        StartCoroutine(PayAdd(money));
        Time.timeScale = 1f;
        iTween.StopByName(gameObject, "countdown");
        iTween.StopByName(Countdown.gameObject, "countdown2");		
		GameState.FireEventSaveMe();
    }
  
    System.Collections.IEnumerator PayAdd(float money)
    {
        yield return null;
        UmengGameAnalytics.Instance.PayApp((double)money, PaySdk.Instance.GetPrpoName(PayCode), 1, (double)money);
    }
	void OnDisable()
	{
        PaySdk.Instance.callGoOnBackSuccessFunDelegate -= Instance_callGoOnBackSuccessFunDelegate;
        PaySdk.Instance.callGoOnBackFailFunDelegate -= Instance_callGoOnBackFailFunDelegate;
	}

    void SaveMe()
    {
        iTween.StopByName(gameObject, "countdown");
        iTween.StopByName(Countdown.gameObject, "countdown2");
        PayCode = EnumPay.Continue;
        if (PayCode != EnumPay.None)
        {
            // The result arrives later through the PaySdk delegates subscribed in OnEnable. They
            // either fire the save-me event or restart the countdown.
            PaySdk.Instance.GetFee(PayCode, "RecvAndroidMessageGoOn");
        }
       
    }

    /// <summary>
    /// Restarts the countdown from 5 with the same tween settings as OnEnable and pulses the
    /// number. Time stays frozen.
    /// </summary>
    void AnewTime()
    {       
        Countdown.Text = "5";
        currentCountDown = 5;
        iTween.ValueTo(gameObject, iTween.Hash("name", "countdown", "from", 5.1, "to", 0.1, "time", 5.75, "ignoretimescale", true, "onupdate", "OnCountdownUpdate", "oncomplete", "OnCountdownComplete", "easetype", iTween.EaseType.linear));

        Countdown.transform.localScale = new Vector3(1f, 1f, 1f);
        iTween.ScaleTo(Countdown.gameObject, iTween.Hash("name", "countdown2", "scale", new Vector3(2f, 2f, 1f), "time", .3f, "ignoretimescale", true));
        
    }
	/// <summary>
	/// Unfreezes time, stops both named tweens and raises the cancel event; the panel itself is not
	/// deactivated here.
	/// </summary>
	void Hide()
	{
		Time.timeScale = 1.0f;
		iTween.StopByName(gameObject, "countdown");
		iTween.StopByName(Countdown.gameObject, "countdown2");
		
		GameState.FireEventSaveMeCanceled();
	}
    void UsePrpos()
    {
        Time.timeScale = 1.0f;
        iTween.StopByName(gameObject, "countdown");
        iTween.StopByName(Countdown.gameObject, "countdown2");
        // Unlike Hide, this deactivates the panel, which runs OnDisable and unsubscribes the
        // payment callbacks.
        gameObject.SetActive(false);
        GameState.FireEventUseProp();
    }
	private int currentCountDown;
	/// <summary>
	/// Acts only when the integer part of the tween value changes. The text takes the value being
	/// left, so the shown digit trails by one: the drop from 5.x to 4.x pulses 5, and the final
	/// drop to 0.x shows 1 before completion calls Hide.
	/// </summary>
	void OnCountdownUpdate(float newValue)
	{
		int newCountdown = (int)newValue;
		if(newCountdown != currentCountDown)
		{
			// Keeps the count from climbing back above 1 once it has reached 1.
			if(currentCountDown == 1 && newCountdown > 1)
			{
				newCountdown = 1;
			}
			Countdown.Text = currentCountDown.ToString();
			currentCountDown = newCountdown;
			Countdown.transform.localScale = new Vector3(1f,1f,1f);
			iTween.ScaleTo(Countdown.gameObject, iTween.Hash("name","countdown2","scale",new Vector3(2f,2f,1f),"time",.3f,"ignoretimescale",true));
		}
	}
	void OnCountdownComplete()
	{
		Hide ();
	}
	
	private Vector3 nextLevelDistancePosition;
	private Vector3 maxLevelPosition;
}
