using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The pool of coins. Coins stay active while pooled: a returned coin is put under the spawner and
/// parked far from the course, the way GameWorld parks a coin once it reaches the meter. A coin
/// still flying to the meter (its mesh on the Movement layer) is never handed out.
/// CurrentColorCount (1 to 3) follows the coin value multiplier and picks the colour of new coins.
/// </summary>
public class CollectibleSpawner : MonoBehaviour
{
	public static int CurrentColorCount = 1;
	
	public GameObject CollectiblePrefab;
	public int InitialSize = 60;
	
	// One material per coin colour; index CurrentColorCount - 1
	public Material[] ColorMaterials;
	
	private const float ParkDistance = 1000f;
	
	private Transform spawnerTransform;
	private List<GameObject> collectibles = new List<GameObject>();
	private Queue<GameObject> queue = new Queue<GameObject>();
	private HashSet<GameObject> pooled = new HashSet<GameObject>();
	
	void Awake()
	{
		spawnerTransform = transform;
		
		if(CollectiblePrefab == null)
		{
			return;
		}
		for(int i = 0; i < InitialSize; i++)
		{
			Recycle(CreateCollectible());
		}
	}
	
	private GameObject CreateCollectible()
	{
		GameObject go = (GameObject)Instantiate(CollectiblePrefab);
		collectibles.Add(go);
		return go;
	}
	
	public GameObject Spawn()
	{
		GameObject go = null;
		
		// Coins in flight to the meter wait at the back of the queue
		int count = queue.Count;
		for(int i = 0; i < count; i++)
		{
			GameObject candidate = queue.Dequeue();
			if(candidate == null)
			{
				pooled.Remove(candidate);
				continue;
			}
			if(candidate.transform.GetChildCount() > 0 &&
					candidate.transform.GetChild(0).gameObject.layer == (int)GameLayer.Movement)
			{
				queue.Enqueue(candidate);
				continue;
			}
			go = candidate;
			pooled.Remove(go);
			break;
		}
		
		if(go == null)
		{
			go = CreateCollectible();
		}
		
		go.SetActiveRecursively(true);
		
		Collectible collectible = go.GetComponent<Collectible>();
		if(collectible != null)
		{
			collectible.ResetCollectible();
		}
		
		int colorIndex = CurrentColorCount - 1;
		if(ColorMaterials != null && colorIndex >= 0 && colorIndex < ColorMaterials.Length &&
				ColorMaterials[colorIndex] != null && go.transform.GetChildCount() > 0)
		{
			Renderer meshRenderer = go.transform.GetChild(0).GetComponent<Renderer>();
			if(meshRenderer != null)
			{
				meshRenderer.material = ColorMaterials[colorIndex];
			}
		}
		
		return go;
	}
	
	/// <summary>
	/// Returns a coin to the pool; a coin already in the pool is left alone. GameWorld places a
	/// collected coin itself right after this call.
	/// </summary>
	public void Recycle(GameObject collectible)
	{
		if(collectible == null || pooled.Contains(collectible))
		{
			return;
		}
		if(!collectibles.Contains(collectible))
		{
			collectibles.Add(collectible);
		}
		
		Transform collectibleTransform = collectible.transform;
		collectibleTransform.parent = spawnerTransform;
		float distance = Random.Range(ParkDistance, 2f * ParkDistance);
		collectibleTransform.position = new Vector3(distance, distance, -distance);
		
		pooled.Add(collectible);
		queue.Enqueue(collectible);
	}
	
	/// <summary>
	/// At a new game: every coin still out is returned, and coins that were destroyed are
	/// forgotten.
	/// </summary>
	public void ForceCleanup()
	{
		collectibles.RemoveAll(delegate(GameObject go) { return go == null; });
		foreach(GameObject go in collectibles.ToArray())
		{
			Recycle(go);
		}
	}
}
