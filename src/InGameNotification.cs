/*
 * Displays one modal notification panel by moving it into and out of view rather than activating
 * it. Setting Type fills the header and body from localization keys and broadcasts Localize and
 * OnLocalized. ShowNotification then moves the panel in, and DismissNotification moves it away and
 * tells PopupQueue that a popup was removed. The static _showing flag is shared by every instance
 * and gates the Escape-key and new-game dismissals. A Moga controller disconnect also freezes
 * Time.timeScale until the panel is dismissed.
 */
using UnityEngine;

public class InGameNotification : MonoBehaviour 
{
	public 	SpriteText		headerText;
	
	public 	SpriteText		bodyText;

	public	Transform		normalButtonSet;
	
	private GameState.GameNotification  _Type;

	/// <summary>
	/// Static, so it reflects the last Show or Dismiss on any instance.
	/// </summary>
	private static bool					_showing;
	
	public static bool showing
	{
		get { return _showing; }
	}
	
	public GameState.GameNotification Type
	{
		set 
		{
			_Type = value;
			
			switch (_Type)
			{
				case GameState.GameNotification.CharacterNote:
					headerText.Text = Localization.instance.Get("Notification.CharacterNote.Title");
					bodyText.Text = Localization.instance.Get("Notification.CharacterNote.Description");
					break;
				
				case GameState.GameNotification.GearNote:
					headerText.Text = Localization.instance.Get("Notification.GearNote.Title");
					bodyText.Text = Localization.instance.Get("Notification.GearNote.Description");
					break;
				
				case GameState.GameNotification.SherpaNote:
					headerText.Text = Localization.instance.Get("Notiification.Gear.SherpaNote.Title");
					bodyText.Text = Localization.instance.Get("Notiification.Gear.SherpaNote.Description");
					break;
				
				case GameState.GameNotification.SupplyDropNote:
					headerText.Text = Localization.instance.Get("Notification.SupplyDropNote.Title");
					bodyText.Text = Localization.instance.Get("Notification.SupplyDropNote.Description");
					break;
				
				case GameState.GameNotification.UpdateNote:
					headerText.Text = Localization.instance.Get("Notification.UpdateNote.Title");
					// Defaults to the iOS text. Nook is checked before Amazon, and both before the
					// generic Android check, so Nook and Amazon builds get their own store text.
					string key = "Notification.UpdateNote.Description.IOS";
					if (GameState.NOOK)
					{
						key = "Notification.UpdateNote.Description.Nook";	
					}
					else if (GameState.AMAZON)
					{
						key = "Notification.UpdateNote.Description.Amazon";	
					}
					else if (Application.platform == RuntimePlatform.Android)
					{
						key = "Notification.UpdateNote.Description.Google";	
					}
					bodyText.Text = Localization.instance.Get(key);
					break;
				
				case GameState.GameNotification.IAPErrorNote:
					headerText.Text = Localization.instance.Get("Notification.IAPErrorNote.Title");
					bodyText.Text = Localization.instance.Get("Notification.IAPErrorNote.Description");
					break;
				
				case GameState.GameNotification.IAPPurchaseSuccessNote:
					headerText.Text = Localization.instance.Get("Notification.IAPPurchaseSuccessNote.Title");
					bodyText.Text = Localization.instance.Get("Notification.IAPPurchaseSuccessNote.Description");
					break;
				
				case GameState.GameNotification.IAPPurchaseFailNote:
					headerText.Text = Localization.instance.Get("Notification.IAPPurchaseFailNote.Title");
					bodyText.Text = Localization.instance.Get("Notification.IAPPurchaseFailNote.Description");
					break;
				
				case GameState.GameNotification.MaxVideosWatchedNote:
					headerText.Text = Localization.instance.Get("Notification.MaxVideosWatchedNote.Title");
					bodyText.Text = Localization.instance.Get("Notification.MaxVideosWatchedNote.Description");
					break;
				
				case GameState.GameNotification.VideoUnavailableNote:
					headerText.Text = Localization.instance.Get("Notification.VideoUnavailableNote.Title");
					bodyText.Text = Localization.instance.Get("Notification.VideoUnavailableNote.Description");
					break;
				
				case GameState.GameNotification.MogaControllerDisconnected:
					headerText.Text = Localization.instance.Get("Notification.MogaDisconnected.Title");
					bodyText.Text = Localization.instance.Get("Notification.MogaDisconnected.Description");
					break;
			}
			
					
			normalButtonSet.localPosition = Vector3.zero;
			
			// Sent to this object and its children; DontRequireReceiver keeps it from logging an
			// error when no component handles the message.
			gameObject.BroadcastMessage("Localize", SendMessageOptions.DontRequireReceiver);
			gameObject.BroadcastMessage("OnLocalized", SendMessageOptions.DontRequireReceiver);
		}
		
		get
		{
			return _Type;
		}
	}
	
	public GameplayPanel	GameplayPanel;
	
	private float prevTimeScale;
	
	public void ShowNotification(GameState.GameNotification param = GameState.GameNotification.None)
	{
		// None keeps the previously set Type, so a panel prepared earlier can be shown without
		// setting it again.
		if (param != GameState.GameNotification.None)
		{
			Type = param;
		}
		
		switch (Type)
		{
			case GameState.GameNotification.MogaControllerDisconnected:
				// The old scale is saved so DismissNotification can tell whether gameplay was
				// running when the pause began.
				prevTimeScale = Time.timeScale;
				Time.timeScale = 0f;
				break;
		}
		
		gameObject.transform.localPosition = new Vector3(0f, 7f, -16f);
		
		_showing = true;
	}
	
	public void DismissNotification()
	{
		switch (Type)
		{
			case GameState.GameNotification.MogaControllerDisconnected:
				// Only a scale of exactly 1 counts as running. If the game was already paused, the
				// countdown resume is skipped and the scale stays at 0.
				if(prevTimeScale == 1f)
				{
					GameplayPanel.ResumeGameplayWithCountdown();
				}
				break;
		}
		
		// Parked using world position, while ShowNotification uses localPosition; Start unparents
		// the object, so the two coincide.
		gameObject.transform.position = new Vector3(1000f, 1000f, 1000f);
		
		_showing = false;
		
		PopupQueue.FireEventPopupRemoved();
	}
	
	// Use this for initialization
	void Start() 
	{		
		gameObject.transform.parent = null;
	}
	
	void OnEnable()
	{
		Localization.onLanguageChanged += onLanguageChanged;
		
		GameState.StartNewGame += OnStartNewGame;
	}
	
	void OnDisable()
	{
		Localization.onLanguageChanged -= onLanguageChanged;	
		
		GameState.StartNewGame -= OnStartNewGame;
	}
	
	void onLanguageChanged()
	{
		// Reassigning the same value reruns the setter, which reloads both texts in the new
		// language.
		Type = _Type;
	}
	
	// Update is called once per frame
	void Update() 
	{
		if (!_showing)
		{
			return;		
		}
		
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			DismissNotification();
		}
	}
	
	
	
	void OnStartNewGame()
	{
		// Guarded so a new game does not fire a PopupQueue removal when nothing is shown.
		if (_showing)
		{
			DismissNotification();
		}
	}
}
