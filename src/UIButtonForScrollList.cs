using UnityEngine;

/// <summary>
/// This class exists so that the given UIActionBtn will not display the
/// over or down state while it's sitting being hidden on the main panel.
/// We don't want the user to see the text sitting around on the main screen.
/// </summary>
public class UIButtonForScrollList : UIActionBtn
{
	private float[] baseZList;
	
	protected override void OnEnable()
	{
		base.OnEnable();
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
		
		// Base Z values exist only after the first state change, so a button that never changed
		// state has nothing to restore.
		if (baseZList == null) { return; }
		
		for (int i = 0; i < layers.Length; i++)
		{
			layers[i].transform.localPosition = new Vector3(layers[i].transform.localPosition.x, layers[i].transform.localPosition.y, baseZList[i]);
		}
	}
	
	/// <summary>Updates the control state.  We just overrid it so
	/// that we could push the sub-layers out of the way to the back.</summary>
	public override void SetControlState(UIButton.CONTROL_STATE s, bool suppressTransitions)
    {
        // Repeating the current state is a no-op, so the transition isn't restarted.
        if (m_ctrlState == s)
            return;
		
		if (baseZList == null)
		{
			// Original layer depths are captured once, before any layer is pushed back to Z 2000,
			// so they can be restored later.
			baseZList = new float[layers.Length];
			for (int i = 0; i < layers.Length; i++)
			{
				baseZList[i] = layers[i].transform.localPosition.z;
			}	
		}
		
        // Canceling the transition here means that transitions that are in a middle of transitioning will not cancel 
        // to the next state unless the control was re-enabled.
        // If high priority controls start getting added, state update ordering needs to be considered and condition
        // can be updated to (s != CONTROL_STATE_DISABLED || m_ctrlState == CONTROL_STATE_ENABLED)
        if (!alwaysFinishActiveTransition ||
            (prevTransition != transitions[(int)CONTROL_STATE.CONTROL_STATE_PUSHED].list[0] && // CONTROL_STATE_PUSHED = 2 -> CONTROL_STATE_ENABLED
            (prevTransition != transitions[(int)CONTROL_STATE.CONTROL_STATE_PUSHED].list[1] || !prevTransition.IsRunning()))) // CONTROL_STATE_PUSHED = 2 -> CONTROL_STATE_OVER
        {
			// save prior state for use with transitions, etc...
			int prevState = (int)m_ctrlState;

			// to allow play to begin, the current updated state needs to be set here
			m_ctrlState = s;

	        // The button sprite's frame is changed only if the new state has frames of its own.
	        if (animations[(int)s].GetFrameCount() > 0)
	        {
	            SetState((int)s);
	        }

			UseStateLabel((int)s);
		
	        if (s == CONTROL_STATE.CONTROL_STATE_DISABLED)
	        {
	            m_controlIsEnabled = false;
	        }
	        else
	        {
	            m_controlIsEnabled = true;
	        }
		
	        // *******************weird bug. This call is necessary for pushes to register correctly on mobile
	        // even though there does not seem to be much in here.
	        // ** UpdateCollider() depends on m_CtrlState being already updated **		
	        UpdateCollider();
			
			for (int i = 0; i < layers.Length; i++)
			{
				if (stateIndices[i, (int)s] != -1)
				{
					// Move the sub-layer of this button to 2000 while it's hidden in the other panel, so that we can't see Over/Down when
					// we go back to the panel.
					layers[i].transform.localPosition = new Vector3(layers[i].transform.localPosition.x, layers[i].transform.localPosition.y,
						IsHidden() ? 2000 : baseZList[i]);
					layers[i].Hide(IsHidden());
					layers[i].SetState(stateIndices[i, (int)s]);
				}
				else
				{
					// Layers with no frame for this state are hidden and pushed back as well.
					layers[i].transform.localPosition = new Vector3(layers[i].transform.localPosition.x, layers[i].transform.localPosition.y,
						2000);
					layers[i].Hide(true);
				}
			}

            // let the base starttransition do the rest of the calcs
			if (prevTransition != null)
            {
                prevTransition.StopSafe();
            }

            StartTransition((int)s, prevState, suppressTransitions);
			
        }
        else
        {
            // can't transition now, so queue it up
            QueueTransition((int)s, (int)CONTROL_STATE.CONTROL_STATE_PUSHED, suppressTransitions);
        }
    }
}
