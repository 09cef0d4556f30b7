// Stand-in for the sprite UI kit's IUIObject and IUIListObject: the interfaces of kit controls and of scroll-list items.
using UnityEngine;

public interface IUIObject
{
	GameObject gameObject { get; }
	string name { get; set; }
}

public interface IUIListObject : IUIObject
{
}
