using UnityEngine;

/// <summary>
/// A pooled decoration (tree, rock, dune) placed on a platform. GameWorld sets ParentCache when it
/// spawns the item and, when the platform is destroyed, puts ItemTransform back under the cache and
/// recycles the item there.
/// </summary>
public class CachedItem : MonoBehaviour
{
	public Transform ItemTransform;
	public PrefabCache ParentCache;
	
	void Awake()
	{
		if(ItemTransform == null)
		{
			ItemTransform = transform;
		}
	}
}
