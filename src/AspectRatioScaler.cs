using UnityEngine;

/// <summary>
/// Adapts an object laid out for a 2:3 portrait screen to the actual screen's aspect ratio. The
/// local x position is stretched by (screen aspect / design aspect), as Scrollbar does; the local
/// scale can be stretched from its starting value too. Callers that move the object set its
/// position first and then call ApplyModifications again.
/// </summary>
public class AspectRatioScaler : MonoBehaviour
{
	// Width / height of the screen the layout was made for.
	public float DesignAspectRatio = 0.6666667f;
	
	public bool ScalePositionX = true;
	
	public bool ScaleSize = false;
	
	private Vector3 initialScale;
	
	private bool hasInitialScale = false;
	
	void Awake()
	{
		StoreInitialScale();
	}
	
	public void ApplyModifications()
	{
		float factor = ((float)Screen.width / (float)Screen.height) / DesignAspectRatio;
		
		if (ScalePositionX)
		{
			Vector3 position = transform.localPosition;
			position.x *= factor;
			transform.localPosition = position;
		}
		
		if (ScaleSize)
		{
			// Scaled from the starting scale, so repeated calls do not grow the object.
			StoreInitialScale();
			transform.localScale = new Vector3(initialScale.x * factor, initialScale.y * factor, initialScale.z);
		}
	}
	
	private void StoreInitialScale()
	{
		if (!hasInitialScale)
		{
			initialScale = transform.localScale;
			hasInitialScale = true;
		}
	}
}
