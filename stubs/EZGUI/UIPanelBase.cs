// Stand-in for the sprite UI kit's UIPanelBase and UIPanel: a menu panel of the UIPanelManager.
// `index` is its place among the manager's panels. Bringing it in activates it with all its children;
// dismissing it deactivates them. There are no slide-in effects: both happen at once.
using UnityEngine;

public class UIPanelBase : MonoBehaviour
{
	public int index;

	public virtual void BringIn()
	{
		gameObject.SetActiveRecursively(true);
	}

	public virtual void Dismiss()
	{
		gameObject.SetActiveRecursively(false);
	}
}

public class UIPanel : UIPanelBase
{
}
