/*
 * Replaces a SpriteText's text with newText when the running platform matches an enabled flag; if
 * textIsLocKey is set, it uses the localized string that newText keys instead. It applies once in
 * Start. For localization keys only, it applies again on enable and on OnLocalize, then sends
 * OnLocalized to this object's components.
 */
using UnityEngine;

public class ModifyTextIf : MonoBehaviour 
{
	public 	SpriteText 		spriteText;
	
	public 	bool 			Android;
	public 	bool 			iOS;
	public 	bool			Nook;
	
	private	bool 			debugAndroid = false;
	private bool 			debugiOS = false;
	private	bool			debugNook = false;
	
	public	string 			newText;
	
	public bool				textIsLocKey;
	
	void Start () 
	{
		setText();
	}
	
	void setText()
	{
			 // The checks run in sequence and each match writes the same text, so several matching
			 // flags give the same result as one.
			 if (Application.platform == RuntimePlatform.Android && Android ||
	        Android && debugAndroid)
	    {
			spriteText.Text = textIsLocKey == true ? Localization.instance.Get(newText) : newText;
		}
		
		if (Application.platform == RuntimePlatform.IPhonePlayer && iOS ||
			iOS && debugiOS)
		{
			spriteText.Text = textIsLocKey == true ? Localization.instance.Get(newText) : newText;
		}
		
		if (GameState.NOOK && Nook ||
			Nook && debugNook)
		{
			spriteText.Text = textIsLocKey == true ? Localization.instance.Get(newText) : newText;
		}
	}
	
	void OnEnable()
	{
		if (textIsLocKey)
		{
			setText();	
			
			gameObject.SendMessage("OnLocalized", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void OnLocalize()
	{
		if (textIsLocKey)
		{
			setText();	
			
			gameObject.SendMessage("OnLocalized", SendMessageOptions.DontRequireReceiver);
		}	
	}
}
