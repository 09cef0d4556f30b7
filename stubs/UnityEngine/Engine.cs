// Engine stand-in plumbing (no Unity counterpart by this name): the object registry, the frame
// loop (lifecycle messages, fixed steps with trigger tests, coroutines, Invoke, end-of-frame
// destroys and scene loads), messages by method name, and Instantiate's cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		private sealed class InvokeEntry
		{
			public MonoBehaviour owner;
			public string methodName;
			public double due;
			public float repeatRate;   // negative: once
			public long order;
		}

		private sealed class PendingDestroy
		{
			public Object target;
			public double due;
		}

		private sealed class LoadRequest
		{
			public int index;
			public bool additive;
			public AsyncOperation op;
		}

		private const double Epsilon = 1e-6;
		private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private static readonly List<GameObject> objects = new List<GameObject>();
		private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		private static readonly List<Collider> colliders = new List<Collider>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		private static readonly List<PendingDestroy> destroys = new List<PendingDestroy>();
		private static readonly List<LoadRequest> loads = new List<LoadRequest>();
		internal static readonly List<string> sceneNames = new List<string>();
		internal static readonly List<Action> sceneBuilders = new List<Action>();
		internal static readonly List<Exception> exceptions = new List<Exception>();
		private static List<KeyValuePair<Collider, Collider>> overlaps = new List<KeyValuePair<Collider, Collider>>();
		private static readonly Dictionary<(Type, string, int, bool), MethodInfo> methodCache = new Dictionary<(Type, string, int, bool), MethodInfo>();
		private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		private static long invokeCounter;
		private static double fixedAccumulator;
		private static int deferDepth;

		// ---- registry ----

		internal static void Register(GameObject go)
		{
			objects.Add(go);
		}

		internal static void RegisterComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
				behaviours.Add(mb);
			Collider col = c as Collider;
			if (col != null)
				colliders.Add(col);
		}

		// A snapshot of the objects in the scene (not prefabs, not destroyed), in creation order.
		internal static List<GameObject> SceneObjects()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in objects)
				if (!go.destroyed && go.InScene)
					list.Add(go);
			return list;
		}

		internal static void Reset()
		{
			foreach (GameObject go in objects)
			{
				foreach (Component c in go.components)
					c.destroyed = true;
				go.destroyed = true;
			}
			objects.Clear();
			behaviours.Clear();
			colliders.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroys.Clear();
			loads.Clear();
			sceneNames.Clear();
			sceneBuilders.Clear();
			exceptions.Clear();
			overlaps.Clear();
			fixedAccumulator = 0;
			deferDepth = 0;
		}

		// ---- lifecycle state ----

		internal static void Refresh(GameObject go)
		{
			if (deferDepth > 0 || go.destroyed)
				return;
			RefreshTree(go);
		}

		private static void RefreshTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
					UpdateState(mb, IsLive(go));
			}
			foreach (Transform child in go.transform.children.ToArray())
				RefreshTree(child.owner);
		}

		private static bool IsLive(GameObject go)
		{
			return !go.destroyed && go.InScene && go.activeInHierarchy;
		}

		internal static void RefreshBehaviour(MonoBehaviour mb)
		{
			if (deferDepth > 0 || mb.destroyed)
				return;
			UpdateState(mb, IsLive(mb.owner));
		}

		private static void UpdateState(MonoBehaviour mb, bool active)
		{
			if (mb.destroyed)
				return;
			if (active)
			{
				if (!mb.awoken)
				{
					mb.awoken = true;
					CallLifecycle(mb, "Awake");
					if (mb.destroyed || !IsLive(mb.owner))
						return;
				}
				if (mb.isEnabled && !mb.live)
				{
					mb.live = true;
					CallLifecycle(mb, "OnEnable");
				}
				else if (!mb.isEnabled && mb.live)
				{
					mb.live = false;
					CallLifecycle(mb, "OnDisable");
				}
			}
			else
			{
				if (mb.live)
				{
					mb.live = false;
					CallLifecycle(mb, "OnDisable");
				}
				if (!IsLive(mb.owner))
					StopCoroutines(mb);
			}
		}

		// ---- calling methods by name ----

		// exact: the method must take argc parameters; otherwise (messages) one taking 0 or 1
		// parameters, preferring argc.
		private static MethodInfo FindMethod(Type type, string name, int argc, bool exact)
		{
			(Type, string, int, bool) key = (type, name, argc, exact);
			MethodInfo found;
			if (methodCache.TryGetValue(key, out found))
				return found;
			MethodInfo fallback = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(AnyInstance))
				{
					if (m.Name != name || m.IsGenericMethodDefinition)
						continue;
					int n = m.GetParameters().Length;
					if (n == argc)
					{
						found = m;
						break;
					}
					if (!exact && n <= 1 && fallback == null)
						fallback = m;
				}
				if (found != null)
					break;
			}
			if (found == null)
				found = fallback;
			methodCache[key] = found;
			return found;
		}

		private static object Call(MonoBehaviour mb, MethodInfo m, object value)
		{
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
			object result = null;
			try
			{
				result = m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException ?? e);
				return null;
			}
			catch (ArgumentException e)
			{
				Report(e);
				return null;
			}
			IEnumerator routine = result as IEnumerator;
			if (routine != null)
				StartCoroutine(mb, routine);
			return result;
		}

		internal static bool CallLifecycle(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, 0, true);
			if (m == null)
				return false;
			Call(mb, m, null);
			return true;
		}

		private static void CallLifecycle(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, 1, true);
			if (m != null)
				Call(mb, m, arg);
		}

		internal static void Report(Exception e)
		{
			exceptions.Add(e);
			Console.Error.WriteLine(e);
		}

		internal static void SendToObject(GameObject go, string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed)
					continue;
				MethodInfo m = FindMethod(mb.GetType(), methodName, value == null ? 0 : 1, false);
				if (m == null)
					continue;
				received = true;
				Call(mb, m, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Console.Error.WriteLine("SendMessage " + methodName + " has no receiver!");
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float repeatRate)
		{
			InvokeEntry e = new InvokeEntry();
			e.owner = owner;
			e.methodName = methodName;
			e.due = Time.gameTime + time;
			e.repeatRate = repeatRate;
			e.order = ++invokeCounter;
			invokes.Add(e);
		}

		internal static void CancelInvokes(MonoBehaviour owner, string methodName)
		{
			invokes.RemoveAll(e => ReferenceEquals(e.owner, owner) && (methodName == null || e.methodName == methodName));
		}

		private static void RunInvokes()
		{
			List<InvokeEntry> due = new List<InvokeEntry>();
			foreach (InvokeEntry e in invokes)
				if (e.due <= Time.gameTime + Epsilon)
					due.Add(e);
			due.Sort((a, b) => a.due != b.due ? a.due.CompareTo(b.due) : a.order.CompareTo(b.order));
			foreach (InvokeEntry e in due)
			{
				if (!invokes.Contains(e))
					continue;
				if (e.owner.destroyed)
				{
					invokes.Remove(e);
					continue;
				}
				if (e.repeatRate < 0f)
					invokes.Remove(e);
				else
					e.due += Math.Max(e.repeatRate, Time.FrameLength * 0.5f);
				MethodInfo m = FindMethod(e.owner.GetType(), e.methodName, 0, true);
				if (m == null)
					Console.Error.WriteLine("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.methodName + " couldn't be called.");
				else
					Call(e.owner, m, null);
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
				return null;
			if (!IsLive(owner.owner))
			{
				Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(owner, routine);
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, string methodName)
		{
			MethodInfo m = FindMethod(owner.GetType(), methodName, 0, true);
			if (m == null)
			{
				Console.Error.WriteLine("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object result;
			try
			{
				result = m.Invoke(owner, null);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException ?? e);
				return null;
			}
			return StartCoroutine(owner, result as IEnumerator);
		}

		private static void Advance(Coroutine c)
		{
			c.lastFrame = Time.frameCount;
			bool more;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				Report(e);
				more = false;
			}
			if (!more || c.done)
			{
				c.done = true;
				return;
			}
			object y = c.routine.Current;
			IEnumerator nested = y as IEnumerator;
			if (nested != null)
				y = StartCoroutine(c.owner, nested);
			c.waitFor = y;
			WaitForSeconds w = y as WaitForSeconds;
			if (w != null)
				c.resumeAt = Time.gameTime + w.seconds;
		}

		private static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in coroutines)
				if (ReferenceEquals(c.owner, owner))
					c.done = true;
		}

		private static bool IsDue(Coroutine c)
		{
			if (c.done || c.lastFrame == Time.frameCount)
				return false;
			object w = c.waitFor;
			if (w == null)
				return true;
			if (w is WaitForEndOfFrame)
				return false;
			if (w is WaitForSeconds)
				return Time.gameTime + Epsilon >= c.resumeAt;
			IYieldWait yw = w as IYieldWait;
			if (yw != null)
				return !yw.keepWaiting;
			Coroutine other = w as Coroutine;
			if (other != null)
				return other.done;
			return true;
		}

		private static void RunCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.owner.destroyed)
					c.done = true;
				if (IsDue(c))
					Advance(c);
			}
		}

		private static void RunEndOfFrame()
		{
			List<Coroutine> waiting = new List<Coroutine>();
			foreach (Coroutine c in coroutines)
				if (!c.done && c.waitFor is WaitForEndOfFrame)
					waiting.Add(c);
			foreach (Coroutine c in waiting)
			{
				if (c.owner.destroyed)
					c.done = true;
				if (!c.done)
					Advance(c);
			}
		}

		// ---- destroy ----

		internal static void DestroyLater(Object obj, float t)
		{
			if (Object.IsNull(obj) || obj is Transform)
				return;
			PendingDestroy d = new PendingDestroy();
			d.target = obj;
			d.due = Time.gameTime + t;
			destroys.Add(d);
		}

		private static void ProcessDestroys()
		{
			foreach (PendingDestroy d in destroys.ToArray())
			{
				if (d.due > Time.gameTime + Epsilon)
					continue;
				destroys.Remove(d);
				DestroyNow(d.target);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj))
				return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				List<GameObject> tree = new List<GameObject>();
				CollectTree(go, tree);
				foreach (GameObject g in tree)
					foreach (Component c in g.components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null && mb.live)
						{
							mb.live = false;
							CallLifecycle(mb, "OnDisable");
						}
					}
				foreach (GameObject g in tree)
					foreach (Component c in g.components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null && mb.awoken && !mb.destroyed)
							CallLifecycle(mb, "OnDestroy");
					}
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.components)
						MarkDestroyed(c);
					g.destroyed = true;
				}
				Transform parent = go.transform.parentTransform;
				if (parent != null)
					parent.children.Remove(go.transform);
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				// Destroying a Transform is ignored here without any message, whereas Unity
				// reports an error and leaves it in place.
				if (comp is Transform)
					return;
				MonoBehaviour mb = comp as MonoBehaviour;
				if (mb != null && mb.live)
				{
					mb.live = false;
					CallLifecycle(mb, "OnDisable");
				}
				if (mb != null && mb.awoken)
					CallLifecycle(mb, "OnDestroy");
				comp.owner.components.Remove(comp);
				MarkDestroyed(comp);
				return;
			}
			obj.destroyed = true;
		}

		private static void MarkDestroyed(Component c)
		{
			c.destroyed = true;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				StopCoroutines(mb);
				CancelInvokes(mb, null);
			}
		}

		private static void CollectTree(GameObject go, List<GameObject> tree)
		{
			tree.Add(go);
			foreach (Transform child in go.transform.children)
				CollectTree(child.owner, tree);
		}

		private static void Compact()
		{
			objects.RemoveAll(o => o.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			colliders.RemoveAll(c => c.destroyed);
			coroutines.RemoveAll(c => c.done);
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original)
		{
			if (Object.IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp == null)
			{
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject source = go ?? comp.owner;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root;
			deferDepth++;
			try
			{
				root = CloneTree(source, null, map, pairs);
				root.name = source.name + "(Clone)";
				// The clone is a root placed where the original is in the world.
				root.transform.localPosition = source.transform.position;
				root.transform.localRotation = source.transform.rotation;
				root.transform.localScale = source.transform.lossyScale;
				foreach (KeyValuePair<Component, Component> p in pairs)
					CopyFields(p.Key, p.Value, map);
			}
			finally
			{
				deferDepth--;
			}
			Refresh(root);
			return go != null ? (Object)root : (Object)map[comp];
		}

		private static GameObject CloneTree(GameObject src, GameObject parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject dst = new GameObject(src.name);
			dst.isActive = src.isActive;
			dst.layer = src.layer;
			dst.tag = src.tag;
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localRotation = src.transform.localRotation;
			dst.transform.localScale = src.transform.localScale;
			if (parent != null)
			{
				dst.transform.parentTransform = parent.transform;
				parent.transform.children.Add(dst.transform);
			}
			foreach (Component c in src.components)
			{
				if (c is Transform)
					continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				Behaviour b = c as Behaviour;
				if (b != null)
					((Behaviour)copy).isEnabled = b.isEnabled;
				dst.Attach(copy);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in src.transform.children)
				CloneTree(child.owner, dst, map, pairs);
			return dst;
		}

		private static bool IsEngineBase(Type t)
		{
			return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
				|| t == typeof(MonoBehaviour) || t == typeof(Transform);
		}

		private static FieldInfo[] CopiedFields(Type type)
		{
			FieldInfo[] fields;
			if (fieldCache.TryGetValue(type, out fields))
				return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
				list.AddRange(t.GetFields(AnyInstance));
			fields = list.ToArray();
			fieldCache[type] = fields;
			return fields;
		}

		/// <summary>
		/// Every instance field declared below the engine base types is copied here, private and
		/// non-serialized ones included, whereas Unity's Instantiate carries over only serialized
		/// fields and leaves the others at their initial values.
		/// </summary>
		private static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in CopiedFields(src.GetType()))
				f.SetValue(dst, Remap(f.GetValue(src), map, true));
		}

		// A reference into the cloned hierarchy becomes its counterpart; arrays and List<T> are copied
		// (their elements remapped); engine data objects that are not engine Objects (such as an
		// AnimationState) are copied; anything else is shared.
		private static object Remap(object value, Dictionary<object, object> map, bool copyCollections)
		{
			if (value == null)
				return null;
			object mapped;
			if (value is Object)
				return map.TryGetValue(value, out mapped) ? mapped : value;
			if (!copyCollections)
				return IsEngineData(value) ? CloneData(value) : value;
			Array array = value as Array;
			if (array != null)
			{
				Array copy = (Array)array.Clone();
				if (array.Rank == 1 && !array.GetType().GetElementType().IsPrimitive)
					for (int i = 0; i < array.Length; i++)
						copy.SetValue(Remap(array.GetValue(i), map, false), i);
				return copy;
			}
			Type type = value.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
					list.Add(Remap(item, map, false));
				return list;
			}
			// A reference to a plain user class is shared by the original and the clone here,
			// whereas Unity gives the clone its own copy of a serializable class held in a
			// serialized field.
			return IsEngineData(value) ? CloneData(value) : value;
		}

		private static bool IsEngineData(object value)
		{
			Type type = value.GetType();
			return type.IsClass && type.Namespace == "UnityEngine" && !(value is Delegate)
				&& !(value is IYieldWait) && !(value is Coroutine) && !(value is IEnumerable);
		}

		private static readonly MethodInfo memberwiseClone =
			typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		private static object CloneData(object value)
		{
			return memberwiseClone.Invoke(value, null);
		}

		// ---- scenes ----

		internal static int SceneIndex(string name)
		{
			return sceneNames.IndexOf(name);
		}

		internal static void QueueLoad(int index, bool additive, AsyncOperation op)
		{
			if (index < 0 || index >= sceneBuilders.Count)
			{
				Console.Error.WriteLine("Level " + index + " couldn't be loaded because it has not been registered.");
				if (op != null)
				{
					op.progress = 1f;
					op.isDone = true;
				}
				return;
			}
			LoadRequest r = new LoadRequest();
			r.index = index;
			r.additive = additive;
			r.op = op;
			loads.Add(r);
		}

		internal static void LoadNow(int index, bool additive)
		{
			if (!additive)
				UnloadScene();
			deferDepth++;
			try
			{
				sceneBuilders[index]();
			}
			catch (Exception e)
			{
				Report(e);
			}
			finally
			{
				deferDepth--;
			}
			foreach (GameObject go in SceneObjects())
				if (go.transform.parentTransform == null)
					Refresh(go);
		}

		private static void ProcessLoads()
		{
			foreach (LoadRequest r in loads.ToArray())
			{
				if (r.op != null)
				{
					if (r.op.framesLoaded < 3)
					{
						r.op.framesLoaded++;
						r.op.progress = r.op.framesLoaded == 3 ? 0.9f : r.op.framesLoaded * 0.3f;
					}
					if (r.op.framesLoaded < 3 || !r.op.allowSceneActivation)
						continue;
				}
				loads.Remove(r);
				LoadNow(r.index, r.additive);
				if (r.op != null)
				{
					r.op.progress = 1f;
					r.op.isDone = true;
				}
			}
		}

		// ---- the frame ----

		internal static void Step()
		{
			Time.frameCount++;
			// Each frame adds exactly one sixtieth of a second of real time, unlike Unity, where a
			// frame's time is its measured duration.
			Time.realTime += 1.0 / 60.0;
			Time.frameDelta = Time.FrameLength * Time.timeScale;
			Time.gameTime += Time.timeScale / 60.0;
			Input.BeginFrame();

			StartPass();
			fixedAccumulator += Time.timeScale / 60.0;
			float step = Time.fixedDeltaTime;
			while (step > 0f && fixedAccumulator >= step - Epsilon)
			{
				fixedAccumulator -= step;
				Time.inFixedStep = true;
				try
				{
					CallAll("FixedUpdate");
					Triggers();
				}
				finally
				{
					Time.inFixedStep = false;
				}
			}
			StartPass();
			CallAll("Update");
			RunCoroutines();
			RunInvokes();
			Host.RaiseFrameUpdate();
			CallAll("LateUpdate");
			CallAll("OnGUI");
			RunEndOfFrame();
			ProcessDestroys();
			ProcessLoads();
			Compact();
		}

		private static void StartPass()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.live && !mb.started && !mb.destroyed)
				{
					mb.started = true;
					CallLifecycle(mb, "Start");
				}
			}
		}

		// As Unity: a behaviour enabled during the pass gets its first call the next frame.
		private static void CallAll(string name)
		{
			List<MonoBehaviour> due = behaviours.FindAll(mb => mb.live && mb.started && !mb.destroyed);
			foreach (MonoBehaviour mb in due)
				if (mb.live && !mb.destroyed)
					CallLifecycle(mb, name);
		}

		// Every live behaviour gets OnApplicationPause(paused).
		internal static void SendPause(bool paused)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.live && !mb.destroyed)
					CallLifecycle(mb, "OnApplicationPause", paused);
		}

		// OnApplicationQuit to every live behaviour, then, as the engine unloads on quit, every
		// object in the scene disabled and destroyed (OnDisable, OnDestroy).
		internal static void SendQuit()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.live && !mb.destroyed)
					CallLifecycle(mb, "OnApplicationQuit");
			UnloadScene();
		}

		// Every object in the scene disabled and destroyed, as a non-additive load or a quit does.
		private static void UnloadScene()
		{
			foreach (GameObject go in SceneObjects())
				if (go.transform.parentTransform == null)
					DestroyNow(go);
			overlaps.Clear();
		}

		// ---- trigger physics ----

		private static bool ColliderLive(Collider c)
		{
			return !c.destroyed && c.enabled && IsLive(c.owner);
		}

		/// <summary>
		/// Every pair of overlapping live box colliders, at least one with a Rigidbody, gets
		/// trigger messages here, because no trigger flag is checked, whereas Unity sends OnTrigger
		/// messages only when one of the two colliders is a trigger.
		/// </summary>
		private static void Triggers()
		{
			List<BoxCollider> boxes = new List<BoxCollider>();
			List<Rigidbody> bodies = new List<Rigidbody>();
			List<Vector3> mins = new List<Vector3>();
			List<Vector3> maxs = new List<Vector3>();
			foreach (Collider c in colliders)
			{
				BoxCollider box = c as BoxCollider;
				if (box == null || !ColliderLive(box))
					continue;
				Vector3 min, max;
				box.GetWorldBounds(out min, out max);
				boxes.Add(box);
				bodies.Add(box.attachedRigidbody);
				mins.Add(min);
				maxs.Add(max);
			}
			List<KeyValuePair<Collider, Collider>> now = new List<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < boxes.Count; i++)
			{
				if (bodies[i] == null)
					continue;
				for (int j = 0; j < boxes.Count; j++)
				{
					if (i == j || ReferenceEquals(bodies[i], bodies[j]))
						continue;
					if (bodies[j] != null && j < i)
						continue;   // a pair of two bodies is tested once, from the lower index
					if (mins[i].x < maxs[j].x && maxs[i].x > mins[j].x
						&& mins[i].y < maxs[j].y && maxs[i].y > mins[j].y
						&& mins[i].z < maxs[j].z && maxs[i].z > mins[j].z)
						now.Add(new KeyValuePair<Collider, Collider>(boxes[i], boxes[j]));
				}
			}
			List<KeyValuePair<Collider, Collider>> before = overlaps;
			overlaps = now;
			foreach (KeyValuePair<Collider, Collider> p in now)
			{
				bool stayed = IndexOfPair(before, p) >= 0;
				string message = stayed ? "OnTriggerStay" : "OnTriggerEnter";
				SendTrigger(p.Key, p.Value, message);
				SendTrigger(p.Value, p.Key, message);
			}
			foreach (KeyValuePair<Collider, Collider> p in before)
			{
				if (IndexOfPair(now, p) >= 0 || !ColliderLive(p.Key) || !ColliderLive(p.Value))
					continue;
				SendTrigger(p.Key, p.Value, "OnTriggerExit");
				SendTrigger(p.Value, p.Key, "OnTriggerExit");
			}
		}

		private static int IndexOfPair(List<KeyValuePair<Collider, Collider>> list, KeyValuePair<Collider, Collider> p)
		{
			for (int i = 0; i < list.Count; i++)
			{
				KeyValuePair<Collider, Collider> q = list[i];
				if ((ReferenceEquals(q.Key, p.Key) && ReferenceEquals(q.Value, p.Value))
					|| (ReferenceEquals(q.Key, p.Value) && ReferenceEquals(q.Value, p.Key)))
					return i;
			}
			return -1;
		}

		// The message goes to every behaviour (enabled or not, as in Unity) of the collider's object.
		private static void SendTrigger(Collider self, Collider other, string message)
		{
			if (self.destroyed || !IsLive(self.owner))
				return;
			foreach (Component c in self.owner.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.destroyed)
					CallLifecycle(mb, message, other);
			}
		}
	}
}
