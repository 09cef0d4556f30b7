using UnityEngine;

/// <summary>
/// Sits on each character prefab (Resources "AdventurerMesh-N"). It holds the character's mesh, its
/// renderers and their initial materials, and the gear props that Adventurer shows and hides. Props a
/// character does not have are left null (Torch, IceAxes, Surfboard, the jetpack, ExtraItem).
/// </summary>
public class AdventurerMesh : MonoBehaviour
{
	// The animated mesh; its Animation holds the run, jump, slide... clips
	public GameObject GryllsMesh;
	public Renderer GryllsRenderer;
	public Material GryllsInitialMaterial;
	
	// Jetpack (character 6)
	public Renderer JetpackRenderer;
	public Material JetpackInitialMaterial;
	public ParticleSystem[] JetpackParticleSystems;
	
	// Renderer that turns darker inside tunnels
	public Renderer ZennoroRenderer;
	
	public GameObject ExtraItem;
	
	// Gear props
	public GameObject[] IceAxes;
	public GameObject Torch;
	public GameObject Surfboard;
	public GameObject KayakPaddle;
	public GameObject MarathonNumber;
	public GameObject RocketBoots;
	public GameObject RocketBootLeftFlames;
	public GameObject RocketBootRightFlames;
}
