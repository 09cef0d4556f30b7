using UnityEngine;
using System;

public class ObjectivesPanel : MonoBehaviour
{
	public UIScrollList ScrollList;
	public GameObject ItemPrefab;
	
	private bool isInitialized;
	
	void OnEnable()
	{
		// don't do anything if we haven't been initialized yet. OnDisable will always fire
		// when the scene is loaded no matter what, so this is a check to see if this is the
		// initial load or not
		if(!isInitialized)
			return;
	
		// Lists 23 objectives whose save keys run consecutively from FirstObjectiveIndex. For
		// example, i = 2 gives key FirstObjectiveIndex + 2.
		for(int i = 0; i < 23; i++)
		{
			GameObject obj = (GameObject)Instantiate(ItemPrefab);
			ObjectiveItem item = obj.GetComponent<ObjectiveItem>();
			
			GameState.SaveKey saveKey = (GameState.SaveKey)(GameState.FirstObjectiveIndex + i);
			
			item.TitleText.Text			= GameState.Instance.GetObjectiveTitle(saveKey);
			item.DescriptionText.Text	= GameState.Instance.GetObjectiveDescription(saveKey);
			
			// display the victory icon if we've already earned this achievement, otherwise display nothing
			int iconIndex = 0;
			// An unearned objective keeps index 0, so icon 0 keeps its prefab scale and the rest
			// are hidden.
			if(GameState.Instance.GetIsObjectiveEarned(saveKey))
			{
				iconIndex = GameState.Instance.GetObjectiveIconIndex(saveKey);
			}
			
			for(int j = 0; j < item.Icons.Length; j++)
			{
				if(j != iconIndex)
					item.Icons[j].transform.localScale = Vector3.zero;
			}
			
			ScrollList.AddItem(obj);
			
			item.BroadcastMessage("OnLocalized", SendMessageOptions.DontRequireReceiver);
		}

		SessionStats.Instance.UpdateGameFlow(name);

		// Collect GC after instantiating
		GC.Collect();
	}
	
	void OnDisable()
	{
		// Rows are cleared only after the load-time disable, so the next enable starts from an
		// empty list.
		if(isInitialized)
			ScrollList.ClearList(true);
		
		isInitialized = true;
	}
	
	void OnBackPressed()
	{
		UIPanelManager.instance.BringIn("LevelSelectPanel");
	}
}
