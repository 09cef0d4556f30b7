using UnityEngine;

/// <summary>
/// A power-up on the course (mega coin, coin magnet, boost, golden grub). When the adventurer runs
/// into it, it goes back to its pool and fires Collected with its type; Adventurer, GameWorld and
/// GameplayPanel act on the type.
/// </summary>
public class PowerUp : MonoBehaviour
{
	public delegate void PowerUpEventHandler(PowerUp.Type type);
	public static event PowerUpEventHandler Collected;
	public static void FireEventCollected(PowerUp.Type type)
	{
		if(Collected != null)
		{
			Collected(type);
		}
	}
	
	public enum Type
	{
		MegaCoin,
		CoinMagnet,
		Boost,
		GoldenGrub,
	}
	
	public Type PowerUpType;
	
	// Set by GameWorld when it spawns the power-up from a pool onto a platform. Golden grubs are
	// instantiated and have neither.
	public PrefabCache ParentCache;
	public PlatformPiece ParentPlatform;
	
	private bool isRecycled;
	
	void OnEnable()
	{
		// Handed out (again) by the pool
		isRecycled = false;
	}
	
	void OnTriggerEnter(Collider otherCollider)
	{
		if(isRecycled || otherCollider.GetComponent<Adventurer>() == null)
		{
			return;
		}
		
		// Recycled before the event, so a handler that recycles power-ups (GameWorld on the golden
		// grub) finds this one already gone.
		Recycle();
		FireEventCollected(PowerUpType);
	}
	
	/// <summary>
	/// Detaches the power-up from its platform and returns it to its pool, or destroys it when it
	/// has none. A second call does nothing.
	/// </summary>
	public void Recycle()
	{
		PlatformPiece platform = ParentPlatform;
		if(platform == null)
		{
			platform = GetComponentInParent<PlatformPiece>();
		}
		if(platform != null && platform.AttachedPowerUp == this)
		{
			platform.AttachedPowerUp = null;
		}
		ParentPlatform = null;
		
		if(isRecycled)
		{
			return;
		}
		isRecycled = true;
		
		if(ParentCache != null)
		{
			transform.parent = ParentCache.CacheTransform;
			ParentCache.Recycle(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}
}
