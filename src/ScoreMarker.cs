/*
 * MonoBehaviour whose only content is a public SpriteText reference.
 */
using UnityEngine;

public class ScoreMarker : MonoBehaviour {
	
	public SpriteText ScoreText;
}
