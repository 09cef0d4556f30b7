/*
 * Holds the title text, description text and icon set for one objective row.
 */
using UnityEngine;

public class ObjectiveItem : MonoBehaviour
{
	public SpriteText TitleText;
	public SpriteText DescriptionText;
	public GameObject[] Icons;
}
