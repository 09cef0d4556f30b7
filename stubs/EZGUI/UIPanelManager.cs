// Stand-in for the sprite UI kit's UIPanelManager: shows one menu panel at a time. Its panels are its child
// objects carrying a UIPanelBase (UIPanel); each panel's `index` is its order among them. Every panel is active
// at load, so it wakes and starts; at the end of that first frame all but the first panel (MainMenuPanel, or
// else the first child) are dismissed. BringIn(name) dismisses the shown panel(s) and brings in the named one,
// which is CurrentPanel at once. BringIn(name, flag) brings the named panel in over the current one, which
// stays active beneath it (the save-me and game-over panels come in this way while the gameplay panel still
// listens to the run's events); the flag (the game's isHaveUsePrpo) changes nothing here.
using System.Collections.Generic;
using UnityEngine;

public class UIPanelManager : MonoBehaviour
{
	public static UIPanelManager instance;

	private List<UIPanelBase> panels;
	private readonly List<UIPanelBase> shown = new List<UIPanelBase>();	// bottom to top; the top one is current
	private bool startDismissDone;

	public UIPanelBase CurrentPanel
	{
		get
		{
			FindPanels();
			return shown.Count > 0 ? shown[shown.Count - 1] : null;
		}
	}

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		FindPanels();
	}

	// The panels are looked up on first use (the scene may add them after the manager).
	private void FindPanels()
	{
		if (panels != null)
			return;
		panels = new List<UIPanelBase>();
		for (int i = 0; i < transform.GetChildCount(); i++)
		{
			UIPanelBase panel = transform.GetChild(i).GetComponent<UIPanelBase>();
			if (panel == null)
				continue;
			panel.index = panels.Count;
			panels.Add(panel);
		}
		UIPanelBase first = FindPanel("MainMenuPanel");
		if (first == null && panels.Count > 0)
			first = panels[0];
		if (first != null)
			shown.Add(first);
	}

	private void LateUpdate()
	{
		if (startDismissDone)
			return;
		startDismissDone = true;
		FindPanels();
		for (int i = 0; i < panels.Count; i++)
		{
			if (!shown.Contains(panels[i]))
				panels[i].Dismiss();
		}
	}

	private UIPanelBase FindPanel(string panelName)
	{
		for (int i = 0; i < panels.Count; i++)
		{
			if (panels[i].name == panelName)
				return panels[i];
		}
		return null;
	}

	public void BringIn(string panelName)
	{
		FindPanels();
		UIPanelBase panel = FindPanel(panelName);
		if (panel == null)
		{
			Debug.Log("UIPanelManager: no panel named " + panelName);
			return;
		}
		bool wasShown = shown.Contains(panel);
		for (int i = shown.Count - 1; i >= 0; i--)
		{
			if (shown[i] != panel)
				shown[i].Dismiss();
		}
		shown.Clear();
		shown.Add(panel);
		if (!wasShown || !panel.gameObject.activeSelf)
			panel.BringIn();
	}

	public void BringIn(string panelName, bool flag)
	{
		FindPanels();
		UIPanelBase panel = FindPanel(panelName);
		if (panel == null)
		{
			Debug.Log("UIPanelManager: no panel named " + panelName);
			return;
		}
		bool wasShown = shown.Remove(panel);
		shown.Add(panel);
		if (!wasShown || !panel.gameObject.activeSelf)
			panel.BringIn();
	}

	// Dismisses the current panel; the one beneath it, if any, becomes current.
	public void DismissImmediate()
	{
		FindPanels();
		UIPanelBase panel = CurrentPanel;
		if (panel == null)
			return;
		shown.RemoveAt(shown.Count - 1);
		panel.Dismiss();
	}
}
