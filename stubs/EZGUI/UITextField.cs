// Stand-in for the sprite UI kit's UITextField: a text entry field. The host puts text into it with UITap.Type.
using UnityEngine;

public class UITextField : MonoBehaviour
{
	public string Text { get; set; } = "";
}
