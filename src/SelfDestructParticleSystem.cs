using UnityEngine;

public class SelfDestructParticleSystem : MonoBehaviour
{
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start ()
    {
        var particleSystem = GetComponent<ParticleSystem>();
        // Needs a ParticleSystem on this object. The object is removed after one duration of that
        // system.
        Destroy(gameObject, particleSystem.duration);
    }
}
