/*
 * Shows a count in countText when the object is enabled, skipping the first enable unless
 * updateOnFirstRun is set, and skipping any update while the coin and grub totals are unchanged.
 */
using UnityEngine;

public class MoreCoinsCounter : MonoBehaviour
{
	public SpriteText countText;
	public bool updateOnFirstRun;
	
	/// <summary>
	/// Starting at -1 lets the first updateCounter call pass the unchanged check, unless a total is
	/// itself -1.
	/// </summary>
	long 		lastCoinCheckValue		= -1;
	long 		lastPremiumCheckValue	= -1;
	bool 		firstRun			= true;
	
	void OnEnable()
	{
		if(!firstRun || updateOnFirstRun) 
			updateCounter();
		
		if(firstRun)
			firstRun = false;
	}
	
	public void updateCounter()
	{
		if(lastCoinCheckValue == GameState.Instance.Coins && lastPremiumCheckValue == GameState.Instance.GrubCount) return;
			
		lastCoinCheckValue 		= GameState.Instance.Coins;
		lastPremiumCheckValue	= GameState.Instance.GrubCount;
			
		int spawnedCount = 0;
			
		countText.Text = spawnedCount.ToString();
			
		Vector3 localPos = gameObject.transform.localPosition;
		// A zero count pushes the object to z 1000; any other count puts it at -0.5.
		localPos.z = spawnedCount == 0 ? 1000f : -0.5f;
		gameObject.transform.localPosition = localPos;
	}
}
