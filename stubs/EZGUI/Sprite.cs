// Stand-in for the sprite UI kit's Sprite: a plain sprite component; it draws nothing, so its size is not kept.
using UnityEngine;

public class Sprite : SpriteRoot
{
	public void SetSize(float width, float height)
	{
	}
}
