// Stand-in for the sprite UI kit's SpriteText: a text label. It draws nothing; its width is the number of
// characters times characterSize. The `text` field and the `Text` property are the same string.
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	public string text = "";
	public float characterSize = 1f;

	public string Text
	{
		get { return text; }
		set { text = value; }
	}

	public float TotalWidth
	{
		get { return GetWidth(text); }
	}

	public float GetWidth(string str)
	{
		if (str == null)
			return 0f;
		return str.Length * characterSize;
	}

	public void SetCharacterSize(float size)
	{
		characterSize = size;
	}
}
