// Stand-in for the Unity engine's MeshRenderer: a Renderer of a plain mesh.
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
