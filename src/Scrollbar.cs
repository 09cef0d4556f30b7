/*
 * Slides a scrollbar thumb along a fixed vertical track to follow a UIScrollList's scroll
 * position. In Awake it first shifts the parent horizontally to suit the screen's aspect ratio.
 */
using UnityEngine;

public class Scrollbar : MonoBehaviour
{
    private void Awake() {
        scrollbarTransform = base.transform;		
        float _aspect = (float)Screen.width / (float)Screen.height;
        Vector3 _position = scrollbarTransform.parent.localPosition;
        // Scales the parent's x by the screen aspect over the 2:3 design aspect; a 9:16 screen
        // gives 0.5625 / 0.6667, about 0.84 of the original x.
        _position.x *= _aspect / designAspectRatio;
        initialPosition = _position;
        scrollbarTransform.parent.localPosition = _position;
    }

    public void SetIsEnabled(bool isEnabled) {
        base.enabled = isEnabled;
        Vector3 position = initialPosition;
        if (!isEnabled) {
            position = scrollbarTransform.parent.localPosition;
            // Disabling parks the parent at x 1000, off screen. Enabling restores the
            // aspect-adjusted position saved in Awake.
            position.x = 1000.0f;
        }
        scrollbarTransform.parent.localPosition = position;
    }

    private void Update() {
        float scrollPosition = ScrollList.ScrollPosition;
        Vector3 localPosition = scrollbarTransform.localPosition;
        // Scroll position 0 puts the thumb at y 3.67 and 1 puts it at -4.1, linear in between, so
        // 0.5 gives about -0.215.
        localPosition.y = start + (scrollPosition * (end - start));
        scrollbarTransform.localPosition = localPosition;
    }

    private const float end = -4.1f;

    private const float designAspectRatio = 0.6666667f;
	
    private const float start = 3.67f;

    private Vector3 initialPosition;

    public UIScrollList ScrollList;

    private Transform scrollbarTransform;
}
