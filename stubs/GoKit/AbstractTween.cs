// Stand-in for the GoKit tween kit's AbstractTween: base of Tween and TweenChain. play() hands
// the tween to Go, which advances it once a frame until it finishes or is killed.
public abstract class AbstractTween
{
	internal bool isKilled;

	public void play()
	{
		isKilled = false;
		Go.addTween(this);
	}

	// Advances by one frame (scaled and real seconds); returns true when the tween is finished.
	internal abstract bool advance(float scaledDeltaTime, float realDeltaTime);

	internal abstract bool hasTarget(object target);
}
