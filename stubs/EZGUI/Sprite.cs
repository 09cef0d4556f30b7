// Stand-in for the sprite UI kit's Sprite: a plain sprite component; it only keeps its size.
using UnityEngine;

public class Sprite : SpriteRoot
{
	private float m_width;
	private float m_height;

	public void SetSize(float width, float height)
	{
		m_width = width;
		m_height = height;
	}
}
