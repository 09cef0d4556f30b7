// Stand-in for the sprite UI kit's EZTransition and EZTransitionList: a control's state-change effects.
// Nothing is animated here, so a transition is over as soon as it starts.
public class EZTransition
{
	public bool IsRunning()
	{
		return false;
	}

	public void StopSafe()
	{
	}
}

public class EZTransitionList
{
	public EZTransition[] list;

	public EZTransitionList(int count)
	{
		list = new EZTransition[count];
		for (int i = 0; i < count; i++)
			list[i] = new EZTransition();
	}
}
