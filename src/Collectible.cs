using UnityEngine;

/// <summary>
/// A coin. When the adventurer's box touches it, it fires collected (GameWorld returns it to the
/// CollectibleSpawner and flies it to the coin meter; GameplayPanel counts it). When the coin
/// magnet's trigger (the Magnet marker) touches it, the coin is drawn to the adventurer until it is
/// collected. Its hover Animation bobs it; GameWorld sets each coin's phase.
/// </summary>
public class Collectible : MonoBehaviour
{
	public delegate void CollectibleEventHandler(GameObject collectibleGameObject);
	public static event CollectibleEventHandler collected;
	public static void FireEventCollected(GameObject collectibleGameObject)
	{
		if(collected != null)
		{
			collected(collectibleGameObject);
		}
	}
	
	private const string HoverClipName = "hover";
	
	/// <summary>
	/// Share of the remaining distance to the adventurer covered per second while attracted (on top
	/// of the course moving toward the adventurer).
	/// </summary>
	private const float AttractRate = 12f;
	
	public Animation HoverAnimation;
	public AnimationState HoverAnimationState;
	
	private bool isCollected;
	private bool isAttracted;
	
	void Awake()
	{
		if(HoverAnimation == null)
		{
			HoverAnimation = GetComponentInChildren<Animation>();
		}
		if(HoverAnimation != null)
		{
			HoverAnimationState = HoverAnimation[HoverClipName];
		}
	}
	
	/// <summary>
	/// Called by the CollectibleSpawner when it hands the coin out again.
	/// </summary>
	public void ResetCollectible()
	{
		isCollected = false;
		isAttracted = false;
	}
	
	void OnTriggerEnter(Collider otherCollider)
	{
		if(isCollected)
		{
			return;
		}
		
		if(otherCollider.GetComponent<Adventurer>() != null)
		{
			isCollected = true;
			isAttracted = false;
			FireEventCollected(gameObject);
		}
		else if(otherCollider.GetComponent<Magnet>() != null)
		{
			isAttracted = true;
		}
	}
	
	void Update()
	{
		if(isAttracted && !isCollected && Adventurer.AdventurerTransform != null)
		{
			float t = AttractRate * Time.deltaTime;
			if(t > 1f)
			{
				t = 1f;
			}
			transform.position = Vector3.Lerp(transform.position, Adventurer.AdventurerTransform.position, t);
		}
	}
}
