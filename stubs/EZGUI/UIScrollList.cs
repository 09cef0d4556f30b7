// Stand-in for the sprite UI kit's UIScrollList: a list of items kept in order. The `sceneItems` set up in the
// scene become its first items. An item in the list is active; an item taken out without being destroyed is
// deactivated and unparented, so bringing its panel in again does not show it. Scrolling is a position from
// 0 (top) to 1 (bottom); nothing moves on screen.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : MonoBehaviour
{
	public GameObject[] sceneItems = new GameObject[0];
	public bool repositionOnEnable = true;

	private List<IUIListObject> items;
	private float scrollPosition;

	public int Count
	{
		get { Setup(); return items.Count; }
	}

	public float ScrollPosition
	{
		get { return scrollPosition; }
		set { scrollPosition = value; }
	}

	private void Start()
	{
		Setup();
	}

	// The scene items are taken in on the list's first use (or Start), after the scene has set them.
	private void Setup()
	{
		if (items != null)
			return;
		items = new List<IUIListObject>();
		if (sceneItems == null)
			return;
		for (int i = 0; i < sceneItems.Length; i++)
		{
			if (sceneItems[i] != null)
				items.Add(ListObjectOf(sceneItems[i]));
		}
	}

	private static IUIListObject ListObjectOf(GameObject go)
	{
		UIListItemContainer c = go.GetComponent<UIListItemContainer>();
		if (c == null)
			c = go.AddComponent<UIListItemContainer>();
		return c;
	}

	private void TakeIn(IUIListObject item)
	{
		if (item.gameObject.transform.parent == null)
			item.gameObject.transform.parent = transform;
		item.gameObject.SetActive(true);
	}

	private void TakeOut(IUIListObject item, bool destroy)
	{
		if (destroy)
		{
			Destroy(item.gameObject);
			return;
		}
		item.gameObject.SetActive(false);
		item.gameObject.transform.parent = null;
	}

	public void AddItem(GameObject itemGO)
	{
		Setup();
		IUIListObject item = ListObjectOf(itemGO);
		items.Add(item);
		TakeIn(item);
	}

	public void InsertItem(IUIListObject item, int position)
	{
		Setup();
		if (position < 0)
			position = 0;
		if (position > items.Count)
			position = items.Count;
		items.Insert(position, item);
		TakeIn(item);
	}

	public void RemoveItem(int index)
	{
		RemoveItem(index, false);
	}

	public void RemoveItem(int index, bool destroy)
	{
		Setup();
		if (index < 0 || index >= items.Count)
			return;
		IUIListObject item = items[index];
		items.RemoveAt(index);
		TakeOut(item, destroy);
	}

	public void RemoveItem(IUIListObject item, bool destroy)
	{
		Setup();
		int index = items.IndexOf(item);
		if (index >= 0)
			RemoveItem(index, destroy);
	}

	public IUIListObject GetItem(int index)
	{
		Setup();
		if (index < 0 || index >= items.Count)
			return null;
		return items[index];
	}

	public void ClearList(bool destroy)
	{
		Setup();
		List<IUIListObject> old = new List<IUIListObject>(items);
		items.Clear();
		for (int i = 0; i < old.Count; i++)
			TakeOut(old[i], destroy);
	}

	public void ScrollListTo(float pos)
	{
		ScrollPosition = pos;
	}

	public void ScrollToItem(IUIListObject item, float scrollTime)
	{
		Setup();
		int index = items.IndexOf(item);
		if (index < 0)
			return;
		ScrollPosition = items.Count > 1 ? (float)index / (items.Count - 1) : 0f;
	}
}
