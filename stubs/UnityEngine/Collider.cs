// Stand-in for the Unity engine's Collider: an enabled collider takes part in the trigger tests of
// the fixed step (see BoxCollider and Rigidbody).
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		// The Rigidbody on this object or its nearest parent that has one; colliders of the same body
		// do not trigger each other.
		internal Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = owner.transform; t != null; t = t.parentTransform)
				{
					Rigidbody rb = t.owner.GetComponent<Rigidbody>();
					if (rb != null)
						return rb;
				}
				return null;
			}
		}
	}
}
