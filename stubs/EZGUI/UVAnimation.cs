// Stand-in for the sprite UI kit's UVAnimation: a state's frame animation. The stand-in holds no art,
// so no animation has frames.
public class UVAnimation
{
	public int GetFrameCount()
	{
		return 0;
	}
}
