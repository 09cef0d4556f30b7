// Stand-in for the Unity engine's Behaviour: a component that can be enabled and disabled. For a
// MonoBehaviour, changing enabled calls OnEnable/OnDisable when its object is active.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value)
					return;
				isEnabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && owner != null)
					Engine.RefreshBehaviour(mb);
			}
		}
	}
}
