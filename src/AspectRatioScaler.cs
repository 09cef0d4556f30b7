using UnityEngine;

/// <summary>
/// Adapts an object laid out for a 2:3 portrait screen to the actual screen's aspect ratio. The
/// local x position is stretched by (screen aspect / design aspect), as Scrollbar does. Callers
/// that move the object set its position first and then call ApplyModifications again.
/// </summary>
public class AspectRatioScaler : MonoBehaviour
{
	// Width / height of the screen the layout was made for.
	public float DesignAspectRatio = 0.6666667f;
	
	public bool ScalePositionX = true;
	
	public void ApplyModifications()
	{
		float factor = ((float)Screen.width / (float)Screen.height) / DesignAspectRatio;
		
		if (ScalePositionX)
		{
			Vector3 position = transform.localPosition;
			position.x *= factor;
			transform.localPosition = position;
		}
	}
}
