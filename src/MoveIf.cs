using UnityEngine;

public class MoveIf : MonoBehaviour 
{
	public bool iOS;
	public bool Android;
	public bool Nook;
	
	private bool debugiOS = false;
	private bool debugAndroid = false;//enable for debugging Android and NOOK
	private bool debugNook = false;
	
	public Vector3 moveBy = new Vector3(0,0,0);

	private void Start()
	{
		ApplyModifications();
	}
	
	public void ApplyModifications()//public because it can be called from other scripts
	{
		// Applies on the matching device, or anywhere when a platform flag and its debug flag are
		// both set.
		if((Application.platform == RuntimePlatform.Android && Android) ||
			(Android && debugAndroid) || //for debugging Android GUI
		(Application.platform == RuntimePlatform.IPhonePlayer && iOS) || 
		(iOS && debugiOS) || //for debugging iOS GUI
			((GameState.NOOK && Nook) ||
			(Nook && debugNook) ))						//for debugging Nook
  		{
			// Adds to the current local position, so every extra call from another script shifts
			// the object by moveBy again.
			gameObject.transform.localPosition += moveBy;
		}
	}
}
