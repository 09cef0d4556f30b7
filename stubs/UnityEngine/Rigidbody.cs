// Stand-in for the Unity engine's Rigidbody: marks an object whose BoxColliders are tested for
// trigger overlaps each fixed step. Nothing is simulated: velocity and useGravity are kept values.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		private bool sleeping;

		public bool useGravity { get; set; } = true;

		public Vector3 velocity { get; set; }

		public bool IsSleeping()
		{
			return sleeping;
		}

		public void WakeUp()
		{
			sleeping = false;
		}
	}
}
