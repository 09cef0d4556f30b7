// Stand-in for the sprite UI kit's UIListItemContainer: the object that makes a GameObject an item of a scroll list.
using UnityEngine;

public class UIListItemContainer : MonoBehaviour, IUIListObject
{
}
