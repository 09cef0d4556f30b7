/*
 * Pools deactivated copies of one prefab: Initialize fills a queue under this object's transform,
 * Spawn reactivates a queued copy, and Recycle reparents, queues and deactivates it again. A baked
 * pool survives loading through the serialized InitialObjects list, which Awake turns back into
 * the queue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PrefabCache : MonoBehaviour 
{
	public GameObject Prefab;
	public int InitialSize;
	
	public Transform CacheTransform;
	
	
	public List<GameObject> InitialObjects;
	
	private Queue<GameObject> queue;
	public Queue<GameObject> PrefabQueue 
	{
		get { return queue; }
	}
	
	public void Initialize(GameObject prefab, int initialSize, bool isBeingBaked = false)
	{
		Prefab = prefab;
		CacheTransform = transform;
		
		queue = new Queue<GameObject>(initialSize);
	
		for(int i = 0; i < initialSize; ++i)
		{
			GameObject go = (GameObject)Instantiate(Prefab);
			
			go.transform.parent = CacheTransform;
			go.SetActiveRecursively(false);
			queue.Enqueue(go);
		}
		
		if(isBeingBaked)
		{
			InitialObjects = new List<GameObject>(queue);
		}
	}
	
	void Awake()
	{
		if(InitialObjects != null)
		{
			queue = new Queue<GameObject>(InitialObjects);
		}
	}
	
	public GameObject Spawn()
	{
		GameObject go;
		
		// An empty pool never blocks: it instantiates a fresh copy with no parent, which joins the
		// pool only once it is passed to Recycle.
		if(queue.Count == 0)
		{
			go = (GameObject)Instantiate(Prefab);
		}
		else
		{
			// Dequeued copies stay parented under CacheTransform; callers reparent them if needed.
			go = queue.Dequeue();
			go.SetActiveRecursively(true);
		}
		
		return go;
	}
	
	public void Recycle(GameObject recycledObject)
	{
		recycledObject.transform.parent = CacheTransform;
		queue.Enqueue(recycledObject);
		recycledObject.SetActiveRecursively(false);
	}
}
