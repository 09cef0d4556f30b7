using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sits on the root of every track piece prefab. It holds the piece's data (type, connection points,
/// obstacle boxes, bridge, track and breakable objects, obstacle flags), the links GameWorld makes to
/// the neighbouring pieces, the pool it was spawned from, and the power-up, decorations and distance
/// markers GameWorld attaches to it.
/// </summary>
public class PlatformPiece : MonoBehaviour
{
	public enum PlatformType
	{
		Straight,
		StraightNoCoins,
		Intersection,
		CornerRight,
		CornerLeft,
		Jump,
		Gap,
		Stampede,
		SlideAndJump,
		LedgeLeft,
		LedgeRight,
		Incline,
		InclineLedgeLeft,
		InclineLedgeRight,
		Divider,
		BaseJumpStraight,
	}
	
	public PlatformType PieceType;
	
	public Transform PlatformTransform;
	
	/// <summary>
	/// [0] is the entry, where the piece joins the one before it. The others are the exits: a
	/// straight has [1]; an intersection has [1] to the left and [2] to the right.
	/// </summary>
	public Transform[] ConnectionTransforms;
	
	/// <summary>
	/// The piece's obstacle boxes; [0] is the gap or bridge kill box. An empty array marks a piece
	/// with no obstacle, where a golden grub may be placed.
	/// </summary>
	public BoxCollider[] BoxColliders;
	
	// Links to the neighbouring pieces
	public PlatformPiece PreviousPiece;
	public PlatformPiece NextPiece;
	public PlatformPiece LeftPiece;
	public PlatformPiece RightPiece;
	
	public PrefabCache ParentCache;
	
	public PowerUp AttachedPowerUp;
	
	public List<CachedItem> CachedItems = new List<CachedItem>();
	public List<GameObject> DistanceMarkers = new List<GameObject>();
	
	// Bridges (broken unless a boost or gear keeps them)
	public GameObject BridgeGameObject;
	public Animation BridgeAnimation;
	public bool HasTobboganBridge;
	
	// Mining-cart track
	public GameObject TrackGameObject;
	
	// Obstacles that a hatchet or Hercules can break
	public GameObject UnbrokenObject;
	public GameObject BrokenObject;
	public GameObject ExplodingObject;
	
	public bool IsInclineStart;
	public bool IsTunnelTower;
	public bool CanHaveEagleCoin;
	public bool IsTreeObstacle;
	public bool IsRockArchObstacle;
	
	// Every trigger box of the piece that starts enabled. The adventurer switches a box off when it
	// hits it, so they are switched on again each time the pool hands the piece out.
	private BoxCollider[] initialColliders;
	
	void Awake()
	{
		if(PlatformTransform == null)
		{
			PlatformTransform = transform;
		}
		
		if(BoxColliders == null)
		{
			BoxColliders = new BoxCollider[0];
		}
		
		List<BoxCollider> enabledColliders = new List<BoxCollider>();
		foreach(BoxCollider boxCollider in GetComponentsInChildren<BoxCollider>())
		{
			if(boxCollider.enabled)
			{
				enabledColliders.Add(boxCollider);
			}
		}
		initialColliders = enabledColliders.ToArray();
	}
	
	void OnEnable()
	{
		if(initialColliders == null)
		{
			return;
		}
		
		foreach(BoxCollider boxCollider in initialColliders)
		{
			if(boxCollider != null)
			{
				boxCollider.enabled = true;
			}
		}
	}
	
	public void AddCachedItem(CachedItem item)
	{
		if(CachedItems == null)
		{
			CachedItems = new List<CachedItem>();
		}
		CachedItems.Add(item);
	}
	
	public void AddDistanceMarker(GameObject marker)
	{
		if(DistanceMarkers == null)
		{
			DistanceMarkers = new List<GameObject>();
		}
		DistanceMarkers.Add(marker);
	}
}
