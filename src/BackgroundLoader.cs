using UnityEngine;
using System.Collections;

/// <summary>
/// Lives in "BackgroundLoadingScene", which GameWorld loads additively once it has built its Forest
/// caches. It holds the prefabs of the other environments (index = GameWorld.Environment) and of the
/// gully, incline, base-jump and stage pieces, and builds their pools into GameWorld's cache arrays
/// over a few frames, filling only the slots that are still empty. Then IsLoadingComplete is set and
/// loadingComplete fires: GameWorld starts generating gullies and the later stages, and Adventurer
/// applies the parachute textures.
/// </summary>
public class BackgroundLoader : MonoBehaviour
{
	public delegate void BackgroundLoaderEventHandler();
	/// <summary>
	/// Static, so handlers outlive this scene; one added after the event has fired never hears it
	/// and should check IsLoadingComplete first.
	/// </summary>
	public static event BackgroundLoaderEventHandler loadingComplete;
	public static void FireEventLoadingComplete()
	{
		if(loadingComplete != null)
		{
			loadingComplete();
		}
	}
	
	/// <summary>
	/// Also static: Awake and OnDestroy reset it, so it is true only while this scene's pools exist
	/// and are all built.
	/// </summary>
	public static bool IsLoadingComplete;
	
	// Platforms
	public GameObject[] StraightPrefabs;
	public GameObject[] StraightFirePrefabs;
	public GameObject[] CornerRightPrefabs;
	public GameObject[] CornerLeftPrefabs;
	public GameObject[] IntersectionPrefabs;
	public GameObject[] JumpPrefabs;
	public GameObject[] SlidePrefabs;
	public GameObject[] ForcedSlidePrefabs;
	public GameObject[] GapPrefabs;
	public GameObject[] RunningLogPrefabs;
	public GameObject[] TripPrefabs;
	public GameObject[] TunnelTowerPrefabs;
	public GameObject[] StageChangePrefabs;
	
	// Gully
	public GameObject[] GullyStraightPrefabs;
	public GameObject[] GullyStraight2Prefabs;
	public GameObject[] GullyRightPrefabs;
	public GameObject[] GullyLeftPrefabs;
	public GameObject[] GullyIntersectionPrefabs;
	public GameObject[] GullyJumpAndSlidePrefabs;
	public GameObject[] EdgeLeftPrefabs;
	public GameObject[] EdgeRightPrefabs;
	public GameObject[] GullyExitPrefabs;
	public GameObject JungleWaterfallPrefab;
	public GameObject PatagoniaPillarPrefab;
	
	// Inclines
	public GameObject[] InclineStartPrefabs;
	public GameObject[] InclineEndPrefabs;
	public GameObject[] InclinePrefabs;
	public GameObject[] InclineLeftPrefabs;
	public GameObject[] InclineRightPrefabs;
	
	// Base jumps
	public GameObject[] BaseJumpStartPrefabs;
	public GameObject[] BaseJumpEndPrefabs;
	public GameObject[] BaseJumpStraightPrefabs;
	public GameObject[] BaseJumpWaterfallPrefabs;
	public GameObject[] BaseJumpDoublePrefabs;
	public GameObject[] BaseJumpDouble2Prefabs;
	
	// Scenery
	public GameObject[] TreesPrefabs;
	public GameObject[] GiantRockPrefabs;
	public GameObject[] DunePrefabs;
	
	private Transform cachesTransform;
	
	void Awake()
	{
		IsLoadingComplete = false;
	}
	
	void Start()
	{
		GameObject cachesObject = new GameObject();
		cachesObject.name = "Cache-Background";
		cachesTransform = cachesObject.transform;
		// Parented under this loader, so the pools are destroyed along with this scene's objects.
		cachesTransform.parent = transform;
		
		StartCoroutine(LoadCaches());
	}
	
	void OnDestroy()
	{
		// The pools built here go with this scene
		IsLoadingComplete = false;
	}
	
	private IEnumerator LoadCaches()
	{
		// GameWorld may not have set Instance yet, so this polls one frame at a time and fills
		// nothing before it is there.
		while(GameWorld.Instance == null)
		{
			yield return null;
		}
		GameWorld gameWorld = GameWorld.Instance;
		
		// The sizes are GameWorld's own for its Forest caches
		gameWorld.StraightCaches = Fill(gameWorld.StraightCaches, StraightPrefabs, 50);
		gameWorld.StraightFireCaches = Fill(gameWorld.StraightFireCaches, StraightFirePrefabs, 50);
		// Each yield ends a frame, so the instantiation cost is split across six frames instead of
		// landing in one.
		yield return null;
		
		gameWorld.CornerRightCaches = Fill(gameWorld.CornerRightCaches, CornerRightPrefabs, 4);
		gameWorld.CornerLeftCaches = Fill(gameWorld.CornerLeftCaches, CornerLeftPrefabs, 4);
		gameWorld.IntersectionCaches = Fill(gameWorld.IntersectionCaches, IntersectionPrefabs, 4);
		gameWorld.JumpCaches = Fill(gameWorld.JumpCaches, JumpPrefabs, 4);
		gameWorld.SlideCaches = Fill(gameWorld.SlideCaches, SlidePrefabs, 4);
		gameWorld.ForcedSlideCaches = Fill(gameWorld.ForcedSlideCaches, ForcedSlidePrefabs, 4);
		gameWorld.GapCaches = Fill(gameWorld.GapCaches, GapPrefabs, 8);
		gameWorld.RunningLogCaches = Fill(gameWorld.RunningLogCaches, RunningLogPrefabs, 4);
		gameWorld.TripCaches = Fill(gameWorld.TripCaches, TripPrefabs, 4);
		gameWorld.TunnelTowerCaches = Fill(gameWorld.TunnelTowerCaches, TunnelTowerPrefabs, 8);
		gameWorld.StageChangeCaches = Fill(gameWorld.StageChangeCaches, StageChangePrefabs, 4);
		yield return null;
		
		gameWorld.GullyStraightCaches = Fill(gameWorld.GullyStraightCaches, GullyStraightPrefabs, 8);
		gameWorld.GullyStraight2Caches = Fill(gameWorld.GullyStraight2Caches, GullyStraight2Prefabs, 8);
		gameWorld.GullyRightCaches = Fill(gameWorld.GullyRightCaches, GullyRightPrefabs, 4);
		gameWorld.GullyLeftCaches = Fill(gameWorld.GullyLeftCaches, GullyLeftPrefabs, 4);
		gameWorld.GullyIntersectionCaches = Fill(gameWorld.GullyIntersectionCaches, GullyIntersectionPrefabs, 4);
		gameWorld.GullyJumpAndSlideCaches = Fill(gameWorld.GullyJumpAndSlideCaches, GullyJumpAndSlidePrefabs, 4);
		gameWorld.EdgeLeftCaches = Fill(gameWorld.EdgeLeftCaches, EdgeLeftPrefabs, 4);
		gameWorld.EdgeRightCaches = Fill(gameWorld.EdgeRightCaches, EdgeRightPrefabs, 4);
		gameWorld.GullyExitCaches = Fill(gameWorld.GullyExitCaches, GullyExitPrefabs, 4);
		// Single pools are built only when GameWorld has none, as Fill never replaces a pool
		// already present.
		if(gameWorld.JungleWaterfallCache == null)
		{
			gameWorld.JungleWaterfallCache = CreateCache(JungleWaterfallPrefab, 1);
		}
		if(gameWorld.PatagoniaPillarCache == null)
		{
			gameWorld.PatagoniaPillarCache = CreateCache(PatagoniaPillarPrefab, 4);
		}
		yield return null;
		
		gameWorld.InclineStartCaches = Fill(gameWorld.InclineStartCaches, InclineStartPrefabs, 4);
		gameWorld.InclineEndCaches = Fill(gameWorld.InclineEndCaches, InclineEndPrefabs, 4);
		gameWorld.InclineCaches = Fill(gameWorld.InclineCaches, InclinePrefabs, 4);
		gameWorld.InclineLeftCaches = Fill(gameWorld.InclineLeftCaches, InclineLeftPrefabs, 4);
		gameWorld.InclineRightCaches = Fill(gameWorld.InclineRightCaches, InclineRightPrefabs, 4);
		yield return null;
		
		gameWorld.BaseJumpStartCaches = Fill(gameWorld.BaseJumpStartCaches, BaseJumpStartPrefabs, 8);
		gameWorld.BaseJumpEndCaches = Fill(gameWorld.BaseJumpEndCaches, BaseJumpEndPrefabs, 8);
		gameWorld.BaseJumpStraightCaches = Fill(gameWorld.BaseJumpStraightCaches, BaseJumpStraightPrefabs, 8);
		gameWorld.BaseJumpWaterfallCaches = Fill(gameWorld.BaseJumpWaterfallCaches, BaseJumpWaterfallPrefabs, 8);
		gameWorld.BaseJumpDoubleCaches = Fill(gameWorld.BaseJumpDoubleCaches, BaseJumpDoublePrefabs, 8);
		gameWorld.BaseJumpDouble2Caches = Fill(gameWorld.BaseJumpDouble2Caches, BaseJumpDouble2Prefabs, 8);
		yield return null;
		
		gameWorld.TreesCaches = Fill(gameWorld.TreesCaches, TreesPrefabs, 24);
		gameWorld.GiantRockCaches = Fill(gameWorld.GiantRockCaches, GiantRockPrefabs, 32);
		gameWorld.DuneCaches = Fill(gameWorld.DuneCaches, DunePrefabs, 8);
		yield return null;
		
		// Set before the event so that handlers reading IsLoadingComplete already see true.
		IsLoadingComplete = true;
		FireEventLoadingComplete();
	}
	
	/// <summary>
	/// Builds a pool for every environment whose slot is empty and whose prefab is given. The
	/// array is made (one slot per environment) when GameWorld has none.
	/// </summary>
	private PrefabCache[] Fill(PrefabCache[] caches, GameObject[] prefabs, int cacheInitialSize)
	{
		// A missing or short array grows to one slot per environment, keeping existing pools at
		// their indices. Say EnvironmentCount is 4 and GameWorld holds only slot 0: the new array
		// has 4 slots, slot 0 is kept, and slots 1 to 3 come from prefabs[1..3].
		if(caches == null || caches.Length < GameWorld.EnvironmentCount)
		{
			PrefabCache[] newCaches = new PrefabCache[GameWorld.EnvironmentCount];
			if(caches != null)
			{
				for(int i = 0; i < caches.Length; i++)
				{
					newCaches[i] = caches[i];
				}
			}
			caches = newCaches;
		}
		
		// A null prefabs array leaves every empty slot null; prefabs past the array's length are
		// ignored.
		if(prefabs != null)
		{
			for(int i = 0; i < caches.Length && i < prefabs.Length; i++)
			{
				// A slot that already holds a pool keeps it; a null prefab leaves it null, because
				// CreateCache gives null.
				if(caches[i] == null)
				{
					caches[i] = CreateCache(prefabs[i], cacheInitialSize);
				}
			}
		}
		
		return caches;
	}
	
	private PrefabCache CreateCache(GameObject prefab, int cacheInitialSize)
	{
		// A missing prefab yields no pool at all, so the caller's slot stays null.
		if(prefab == null)
		{
			return null;
		}
		
		GameObject cacheObject = new GameObject();
		cacheObject.transform.parent = cachesTransform;
		// The name comes from the prefab, so two pools of one prefab share a name.
		cacheObject.name = "Cache-" + prefab.name;
		PrefabCache cache = cacheObject.AddComponent<PrefabCache>();
		cache.Initialize(prefab, cacheInitialSize, false);
		return cache;
	}
}
