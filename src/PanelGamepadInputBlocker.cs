using UnityEngine;

public class PanelGamepadInputBlocker : PanelGamepadController 
{
	/// <summary>
	/// Stays in the input stack so it absorbs navigation focus, but ignores the advance button.
	/// </summary>
	protected override void OnAdvanceButtonPressed ()
	{
		//override empty function to prevent this class from doing
		//anything with the advance button pressed event
	}
}
