// Stand-in for the Unity engine's RequireComponent attribute: AddComponent first adds the required
// component when the object lacks it.
namespace UnityEngine
{
	[System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : System.Attribute
	{
		internal readonly System.Type requiredType;

		public RequireComponent(System.Type requiredComponent)
		{
			requiredType = requiredComponent;
		}
	}
}
