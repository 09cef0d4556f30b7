// Stand-in for the Unity engine's GameObject: a named, tagged, layered object in the scene with a
// Transform and a list of components. Activation changes run the behaviours' Awake/OnEnable/
// OnDisable; messages reach its behaviours by method name. An object whose root is a prefab
// (Host.CreatePrefab) is outside the scene: it gets no lifecycle calls and is not found by Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isActive = true;
		internal bool isPrefab;
		private string objectTag = "Untagged";
		private Transform objectTransform;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			objectTransform = new Transform();
			objectTransform.owner = this;
			components.Add(objectTransform);
			Engine.Register(this);
		}

		public Transform transform
		{
			get { return objectTransform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		/// <summary>
		/// Any int is kept as the layer in this stub; Unity reports an error for a layer outside 0
		/// to 31 and does not apply it.
		/// </summary>
		public int layer { get; set; }

		public string tag
		{
			get { return objectTag; }
			// Any string is taken as the tag in this stub; Unity throws when the tag is not
			// defined in its tag manager.
			set { objectTag = value; }
		}

		public bool activeSelf
		{
			get { return isActive; }
		}

		internal bool activeInHierarchy
		{
			get
			{
				for (Transform t = objectTransform; t != null; t = t.parentTransform)
					if (!t.owner.isActive)
						return false;
				return true;
			}
		}

		// Unity 4's property: reads whether the object is active in the hierarchy, sets activeSelf.
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		// Inside the scene (its root is not a prefab) and not destroyed.
		internal bool InScene
		{
			get
			{
				Transform t = objectTransform;
				while (t.parentTransform != null)
					t = t.parentTransform;
				return !t.owner.isPrefab && !destroyed;
			}
		}

		public void SetActive(bool value)
		{
			if (isActive == value)
				return;
			isActive = value;
			Engine.Refresh(this);
		}

		public void SetActiveRecursively(bool state)
		{
			SetActiveTree(this, state);
			Engine.Refresh(this);
		}

		private static void SetActiveTree(GameObject go, bool state)
		{
			go.isActive = state;
			foreach (Transform child in go.objectTransform.children)
				SetActiveTree(child.owner, state);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (req.requiredType != null && GetComponent(req.requiredType) == null)
					AddComponent(req.requiredType);
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
				Engine.RefreshBehaviour(mb);
			return c;
		}

		internal void Attach(Component c)
		{
			c.owner = this;
			components.Add(c);
			Engine.RegisterComponent(c);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T)
					return (T)(object)c;
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in components)
				if (c is T)
					found.Add((T)(object)c);
			return found.ToArray();
		}

		// Depth first, this object first; only objects active in the hierarchy, as in Unity.
		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy)
				return default(T);
			T found = GetComponent<T>();
			if (found != null)
				return found;
			foreach (Transform child in objectTransform.children)
			{
				found = child.owner.GetComponentInChildren<T>();
				if (found != null)
					return found;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			List<T> found = new List<T>();
			CollectInChildren(found);
			return found.ToArray();
		}

		private void CollectInChildren<T>(List<T> found)
		{
			if (!activeInHierarchy)
				return;
			found.AddRange(GetComponents<T>());
			foreach (Transform child in objectTransform.children)
				child.owner.CollectInChildren(found);
		}

		internal T GetComponentInParent<T>()
		{
			for (Transform t = objectTransform; t != null; t = t.parentTransform)
			{
				if (!t.owner.activeInHierarchy)
					continue;
				T found = t.owner.GetComponent<T>();
				if (found != null)
					return found;
			}
			return default(T);
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (activeInHierarchy)
				Engine.SendToObject(this, methodName, value, options);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		/// <summary>
		/// The options argument is handed down to the children but never checked, because each
		/// object is sent the message with DontRequireReceiver. So in this stub a broadcast that no
		/// script receives reports nothing; Unity reports an error under RequireReceiver.
		/// </summary>
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy)
				return;
			Engine.SendToObject(this, methodName, value, SendMessageOptions.DontRequireReceiver);
			foreach (Transform child in objectTransform.children.ToArray())
				child.owner.BroadcastMessage(methodName, value, options);
		}

		// Active objects in the scene whose name is the given one (or, with '/', the path from a root).
		public static GameObject Find(string name)
		{
			if (name.IndexOf('/') >= 0)
			{
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string rootName = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject go in Engine.SceneObjects())
				{
					if (go.transform.parent != null || go.name != rootName || !go.activeInHierarchy)
						continue;
					if (slash < 0)
						return go;
					Transform t = go.transform.Find(path.Substring(slash + 1));
					if (t != null && t.gameObject.activeInHierarchy)
						return t.gameObject;
				}
				return null;
			}
			foreach (GameObject go in Engine.SceneObjects())
				if (go.name == name && go.activeInHierarchy)
					return go;
			return null;
		}

		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Engine.SceneObjects())
				if (go.objectTag == tag && go.activeInHierarchy)
					return go;
			return null;
		}

		/// <summary>
		/// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in Engine.SceneObjects())
				if (go.objectTag == tag && go.activeInHierarchy)
					found.Add(go);
			return found.ToArray();
		}
	}
}
