/*
 * Removes this object's own entry from a scroll list when the running platform matches an enabled
 * platform flag, or when the NOOK game state matches the Nook flag. OnEnable retries until a
 * removal has succeeded, then the done flag stops further attempts.
 */
using UnityEngine;

public class RemoveScrollItemIf : MonoBehaviour 
{
	public UIScrollList scrollList;
	
	public bool shouldDestroy = true;
	
	public bool iOS;
	public bool Android;
	public bool Nook;
	
	private bool debugiOS;
	private bool debugAndroid;
	private bool debugNook;
	
	private bool done;
	
	private void OnEnable() {
		if (!done) { ApplyModifications(); }
	}
	
	public void ApplyModifications() 
	{
        if ((Application.platform == RuntimePlatform.Android && this.Android) || (this.Android && this.debugAndroid) || (Application.platform == RuntimePlatform.IPhonePlayer && this.iOS) || (this.iOS && this.debugiOS) || (GameState.NOOK && this.Nook)
|| (this.Nook && this.debugNook))
		{
			// Scans every scene item by index and removes the entry whose object is this one,
			// honouring shouldDestroy.
			for (int i=0; i < scrollList.sceneItems.Length; i++)
			{
				IUIListObject item = scrollList.GetItem(i);
				if (item != null)
				{
					if (item.gameObject == this.gameObject)
					{
						scrollList.RemoveItem(item, this.shouldDestroy);
						done = true;
					}
				}
			}
		}
	}
}
