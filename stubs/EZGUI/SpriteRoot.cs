// Stand-in for the sprite UI kit's SpriteRoot: the base of the kit's sprites (a button's layers).
// It draws nothing; it keeps its hidden flag.
using UnityEngine;

public class SpriteRoot : MonoBehaviour
{
	protected bool m_hidden;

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
	}
}
