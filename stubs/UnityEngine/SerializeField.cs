// Stand-in for the Unity engine's SerializeField attribute: marks a field the editor would save; no effect here.
namespace UnityEngine
{
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public sealed class SerializeField : System.Attribute
	{
	}
}
