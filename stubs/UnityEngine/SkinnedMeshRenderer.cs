// Stand-in for the Unity engine's SkinnedMeshRenderer: a Renderer of a skinned mesh.
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
	}
}
