// Stand-in for the sprite UI kit's SpriteRoot: the base of the kit's sprites (a button's layers).
// It draws nothing; it keeps its hidden flag and the index of its shown state.
using UnityEngine;

public class SpriteRoot : MonoBehaviour
{
	protected bool m_hidden;
	protected int m_stateIndex;

	public void Hide(bool tf)
	{
		m_hidden = tf;
	}

	public bool IsHidden()
	{
		return m_hidden;
	}

	public void SetState(int index)
	{
		m_stateIndex = index;
	}
}
