/*
 * Scrolls a set of animal transforms leftwards at a fixed speed between two marker x positions,
 * wrapping each back to the start, while a looping sound plays from this object.
 */
using UnityEngine;

public class Stampede : MonoBehaviour {

    public AudioSource SourceStampede;
    public AudioClip SndSfxStampede;
    public Transform StartTransform;
    public Transform EndTransform;
    public Transform[] AnimalTransforms;
    
    private const float Speed = 10.0f;
    private float startX;
    private float endX;

    void Awake()
    {
        startX = StartTransform.localPosition.x;
        endX = EndTransform.localPosition.x;
        SourceStampede = GetComponent<AudioSource>();
        SourceStampede.clip = SndSfxStampede;
        SourceStampede.loop = true;
        SourceStampede.Play();
        SourceStampede.minDistance = 20;
        SourceStampede.volume = 0.7f;
    }
	
	void FixedUpdate ()
    {
        foreach (Transform animalTransform in AnimalTransforms)
        {
            float offsetX = -Speed * Time.deltaTime;
            Vector3 currentPosition = animalTransform.localPosition;
            currentPosition.x += offsetX;
            if (currentPosition.x <= endX)
            {
                // Carries the overshoot past endX over to the start, keeping the spacing even;
                // e.g. startX 50, endX -50 and a move from -49.9 to -50.1 lands at 49.9.
                currentPosition.x = startX + (currentPosition.x - endX);
            }

            animalTransform.localPosition = currentPosition;
        }
	}
}
