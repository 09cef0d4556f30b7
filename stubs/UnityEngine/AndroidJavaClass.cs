// Stand-in for the Unity engine's AndroidJavaClass: a Java class handle; there is no Java here,
// so its calls do nothing.
namespace UnityEngine
{
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className)
			: base(className)
		{
		}
	}
}
