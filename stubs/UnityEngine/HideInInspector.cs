// Stand-in for the Unity engine's HideInInspector attribute: an editor hint; no effect here.
namespace UnityEngine
{
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public sealed class HideInInspector : System.Attribute
	{
	}
}
