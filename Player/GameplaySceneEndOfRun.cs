using UnityEngine;

/// <summary>
/// The end of a run in GameplayScene: the content of ObjectivesEarnedPanel, its scroll list, the
/// slide bar beside it and the item prefab it fills the list with (an ObjectiveItem with title,
/// description and one icon per objective icon index, 0 being "not earned").
/// </summary>
public static partial class GameplayScene
{
	// Icon indices the objectives use (GameState.InitializeObjectives: 1..3) plus 0.
	public const int ObjectiveIconCount = 4;

	static void BuildObjectivesEarned(ObjectivesEarnedPanel panel)
	{
		panel.ScrollList = Child(panel.gameObject, "ScrollList", Vector3.zero).AddComponent<UIScrollList>();
		panel.ItemPrefab = ObjectiveItemPrefab("ObjectiveEarnedItem");

		// The slide bar moves on a track (its parent), which SetIsEnabled parks off screen.
		GameObject track = Child(panel.gameObject, "SlidebarTrack", new Vector3(7f, 0f, 0f));
		GameObject bar = Child(track, "Slidebar", Vector3.zero);
		panel.Slidebar = bar.AddComponent<Scrollbar>();
		panel.Slidebar.ScrollList = panel.ScrollList;
	}

	static GameObject ObjectiveItemPrefab(string name)
	{
		GameObject go = Host.CreatePrefab(name);
		go.AddComponent<UIListItemContainer>();
		ObjectiveItem item = go.AddComponent<ObjectiveItem>();
		item.TitleText = Child(go, "TitleText", new Vector3(0f, 0.5f, 0f)).AddComponent<SpriteText>();
		item.DescriptionText = Child(go, "DescriptionText", new Vector3(0f, -0.5f, 0f)).AddComponent<SpriteText>();
		item.Icons = new GameObject[ObjectiveIconCount];
		for (int i = 0; i < ObjectiveIconCount; i++)
			item.Icons[i] = Child(go, "Icon" + i, new Vector3(-4f, 0f, 0f));
		return go;
	}
}
