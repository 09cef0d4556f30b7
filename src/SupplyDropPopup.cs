/*
 * Publishes the last started popup through a static accessor and forwards cancel presses as a
 * "requestStop" message.
 */
using UnityEngine;

public class SupplyDropPopup : MonoBehaviour
{
	
	static SupplyDropPopup instance;
	
	public static SupplyDropPopup Instance
	{
		get
		{
			return instance;
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		instance = this;
	}
	
	public void OnCancelSupplyDropPopupPressed()
	{
		gameObject.SendMessage("requestStop");
	}
}
