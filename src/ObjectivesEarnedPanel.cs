using UnityEngine;
using System;
using System.Collections.Generic;

public class ObjectivesEarnedPanel : MonoBehaviour
{
	public UIScrollList ScrollList;
	public GameObject ItemPrefab;
	public Scrollbar Slidebar;

	private bool isInitialized;
	
	
	/// <summary>
	/// Builds one row per objective in ObjectivesLastEarned. OnDisable destroys the rows, so each
	/// showing rebuilds them from scratch.
	/// </summary>
	void OnEnable()
	{
		// don't do anything if we haven't been initialized yet. OnDisable will always fire
		// when the scene is loaded no matter what, so this is a check to see if this is the
		// initial load or not
		if(!isInitialized)
			return;
		
		List<GameState.SaveKey> lastEarnedObjectives = GameState.Instance.ObjectivesLastEarned;
		
		for(int i = 0; i < lastEarnedObjectives.Count; i++)
		{
			GameObject obj = (GameObject)Instantiate(ItemPrefab);
			ObjectiveItem item = obj.GetComponent<ObjectiveItem>();
			
			item.TitleText.Text			= GameState.Instance.GetObjectiveTitle(lastEarnedObjectives[i]);
			item.DescriptionText.Text	= GameState.Instance.GetObjectiveDescription(lastEarnedObjectives[i]);
			item.BroadcastMessage("OnLocalized", SendMessageOptions.DontRequireReceiver);

			int iconIndex = GameState.Instance.GetObjectiveIconIndex(lastEarnedObjectives[i]);
			
			for(int j = 0; j < item.Icons.Length; j++)
			{
				// Every icon except the one at iconIndex is hidden by scaling it to zero. An index
				// outside the array hides them all.
				if(j != iconIndex)
					item.Icons[j].transform.localScale = Vector3.zero;
			}
			
			ScrollList.AddItem(obj);
		}
		// The scrollbar is enabled only when there are more than five rows.
		Slidebar.SetIsEnabled((ScrollList.Count > 5) ? true : false);
		SessionStats.Instance.UpdateGameFlow(name);

		// Collect GC after instantiating
		GC.Collect();
	}
	
	void OnDisable()
	{
		// Rows are cleared only after the load-time disable, matching OnEnable skipping its first
		// call.
		if(isInitialized)
			ScrollList.ClearList(true);
		
		isInitialized = true;
	}
	
	void OnNextPressed()
	{
		UIPanelManager.instance.BringIn("GameOverPanel");
	}
}
