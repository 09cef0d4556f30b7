// Stand-in for the Unity engine's Component: something attached to a GameObject; reaches its
// object's transform, tag and components, and sends messages to its object's behaviours.
namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject owner;

		public Transform transform
		{
			get { return owner.transform; }
		}

		public GameObject gameObject
		{
			get { return owner; }
		}

		public string tag
		{
			get { return owner.tag; }
			set { owner.tag = value; }
		}

		internal override string GetName()
		{
			return owner != null ? owner.name : base.GetName();
		}

		internal override void SetName(string value)
		{
			if (owner != null)
				owner.name = value;
			else
				base.SetName(value);
		}

		public T GetComponent<T>()
		{
			return owner.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return owner.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return owner.GetComponentsInChildren<T>();
		}

		public T GetComponentInParent<T>()
		{
			return owner.GetComponentInParent<T>();
		}

		public void SendMessage(string methodName)
		{
			owner.SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			owner.SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			owner.SendMessage(methodName, null, options);
		}

		/// <summary>
		/// Unity also offers BroadcastMessage by name alone and with a value; this stub has only
		/// this overload.
		/// </summary>
		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			owner.BroadcastMessage(methodName, null, options);
		}
	}
}
