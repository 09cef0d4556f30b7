/*
 * Shows a sale's text and takes ownership of its icon: each new icon destroys the previous one, is
 * parented under iconBG at unit scale one unit nearer on z, and is switched on.
 */
using UnityEngine;

public class FlashSalePopup : MonoBehaviour {
	public SpriteText	header;
	public SpriteText	bodyText;
	
	private	GameObject	_icon;
	public GameObject	iconBG;

	public Sprite		sprite;

	public Material[]   thumbnailMaterials;

	public GameObject icon {
		set {
			if(_icon)
				Destroy(_icon);
			
			_icon									= value;
			_icon.transform.parent					= iconBG.transform;
			_icon.transform.localScale				= Vector3.one;
			_icon.transform.position				= new Vector3(iconBG.transform.position.x, iconBG.transform.position.y, iconBG.transform.position.z - 1f);
			_icon.gameObject.GetComponent<MeshRenderer>().enabled= true;
			_icon.gameObject.SetActive(true);
		}
	}
}
