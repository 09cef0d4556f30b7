// Stand-in for the Unity engine's Texture: a named image asset without pixels.
namespace UnityEngine
{
	public class Texture : Object
	{
	}
}
