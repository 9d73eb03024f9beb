// Stand-in for the Unity engine's native core: the object registry, the life cycle of components, the player loop,
// scenes built by the host, Destroy and Instantiate. The host program drives it (RegisterScene, LoadScene, Frame).
using System;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		static readonly List<string> sceneOrder = new List<string>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly List<KeyValuePair<float, Object>> delayedDestroy = new List<KeyValuePair<float, Object>>();
		static readonly List<Component> pendingActivation = new List<Component>();
		static int batchDepth;
		static string pendingScene;
		static AsyncOperation pendingOperation;
		static float fixedAccumulator;

		/// <summary>While true, new GameObjects are assets (prefabs): outside the scene and never awoken.</summary>
		public static bool buildingAsset;

		/// <summary>Called once a fixed step, after FixedUpdate: the plain physics.</summary>
		public static Action physicsStep;

		/// <summary>Called at the start of each frame, before Start and Update: the host's input.</summary>
		public static Action beforeFrame;

		public static string loadedSceneName = "";
		public static int loadedSceneIndex = -1;

		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				DestroyNow(go);
			objects.Clear();
			sceneBuilders.Clear();
			sceneOrder.Clear();
			pendingDestroy.Clear();
			delayedDestroy.Clear();
			pendingActivation.Clear();
			batchDepth = 0;
			pendingScene = null;
			pendingOperation = null;
			loadedSceneName = "";
			loadedSceneIndex = -1;
			Coroutines.Clear();
			Time.Reset();
		}

		// ---- registry ----

		internal static void Register(GameObject go)
		{
			if (go.isAsset)
				return;
			go.registered = true;
			objects.Add(go);
		}

		internal static IEnumerable<GameObject> LiveObjects()
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.destroyed)
					yield return go;
			}
		}

		public static GameObject[] RootObjects()
		{
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject go in LiveObjects())
			{
				if (go.transform.parent == null)
					roots.Add(go);
			}
			return roots.ToArray();
		}

		internal static List<Object> FindObjects(Type type, bool includeInactive)
		{
			List<Object> found = new List<Object>();
			bool wantsGameObject = type == typeof(GameObject);
			foreach (GameObject go in LiveObjects())
			{
				if (!includeInactive && !go.activeInHierarchy)
					continue;
				if (wantsGameObject)
				{
					found.Add(go);
					continue;
				}
				foreach (Component c in go.components)
				{
					if (!c.destroyed && type.IsInstanceOfType(c))
						found.Add(c);
				}
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object))
			{
				foreach (ScriptableObject so in ScriptableObject.live)
				{
					if (!so.destroyed && type.IsInstanceOfType(so))
						found.Add(so);
				}
			}
			return found;
		}

		internal static GameObject FindGameObject(string path)
		{
			bool rooted = path.StartsWith("/");
			string[] parts = path.Trim('/').Split('/');
			foreach (GameObject go in LiveObjects())
			{
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1])
					continue;
				Transform t = go.transform;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0; i--)
				{
					t = t.parent;
					if (t == null || t.name != parts[i])
					{
						match = false;
						break;
					}
				}
				if (match && rooted && t.parent != null)
					match = false;
				if (match)
					return go;
			}
			return null;
		}

		static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();

		internal static Type FindType(string name)
		{
			Type found;
			if (typesByName.TryGetValue(name, out found))
				return found;
			foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = a.GetTypes();
				}
				catch (System.Reflection.ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type t in types)
				{
					if (t != null && (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t))
						found = t;
				}
				if (found != null)
					break;
			}
			typesByName[name] = found;
			return found;
		}

		// ---- life cycle ----

		/// <summary>Defers Awake and OnEnable until EndBatch, so that a whole tree is wired before it wakes.</summary>
		public static void BeginBatch()
		{
			batchDepth++;
		}

		public static void EndBatch()
		{
			batchDepth--;
			if (batchDepth > 0)
				return;
			while (pendingActivation.Count > 0)
			{
				Component[] pending = pendingActivation.ToArray();
				pendingActivation.Clear();
				foreach (Component c in pending)
				{
					if (!c.destroyed && c.gameObject.activeInHierarchy)
						Activate(c);
				}
			}
		}

		internal static void ComponentAdded(Component c)
		{
			GameObject go = c.gameObject;
			if (go.isAsset)
				return;
			if (batchDepth > 0)
				pendingActivation.Add(c);
			else if (go.activeInHierarchy)
				Activate(c);
		}

		static void Activate(Component c)
		{
			if (!(c is MonoBehaviour))
			{
				c.awoken = true;
				Behaviour eb = c as Behaviour;
				if (eb != null && eb.enabledFlag)
					eb.onEnableCalled = true;
				return;
			}
			if (!c.awoken)
			{
				c.awoken = true;
				Messages.Call(c, "Awake", null, false);
			}
			Behaviour b = (Behaviour)c;
			if (!c.destroyed && b.enabledFlag && !b.onEnableCalled && c.gameObject.activeInHierarchy)
			{
				b.onEnableCalled = true;
				Messages.Call(c, "OnEnable", null, false);
			}
		}

		static void Deactivate(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b != null && b.onEnableCalled)
			{
				b.onEnableCalled = false;
				if (c is MonoBehaviour)
					Messages.Call(c, "OnDisable", null, false);
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
				Coroutines.StopAll(mb);
		}

		internal static void SetActive(GameObject go, bool value)
		{
			bool was = go.activeInHierarchy;
			go.selfActive = value;
			if (go.isAsset || !go.registered)
				return;
			ActivationChanged(go, was);
		}

		internal static void HierarchyChanged(GameObject go, bool wasActive)
		{
			if (go.isAsset || !go.registered)
				return;
			ActivationChanged(go, wasActive);
		}

		static void ActivationChanged(GameObject go, bool was)
		{
			bool now = go.activeInHierarchy;
			if (was == now)
				return;
			foreach (Transform t in go.transform.SelfAndDescendants())
			{
				if (!SelfActiveDownFrom(t, go.transform))
					continue;
				foreach (Component c in t.gameObject.components.ToArray())
				{
					if (c.destroyed)
						continue;
					if (now)
					{
						if (batchDepth > 0)
							pendingActivation.Add(c);
						else
							Activate(c);
					}
					else
					{
						Deactivate(c);
					}
				}
			}
		}

		static bool SelfActiveDownFrom(Transform t, Transform top)
		{
			for (; t != null && t != top; t = t.parentRef)
			{
				if (!t.gameObject.selfActive)
					return false;
			}
			return true;
		}

		internal static void SetEnabled(Behaviour b, bool value)
		{
			b.enabledFlag = value;
			if (b.gameObject == null || b.gameObject.isAsset || !b.gameObject.registered || !b.awoken)
				return;
			if (!b.gameObject.activeInHierarchy)
				return;
			if (value && !b.onEnableCalled)
			{
				b.onEnableCalled = true;
				if (b is MonoBehaviour)
					Messages.Call(b, "OnEnable", null, false);
			}
			else if (!value && b.onEnableCalled)
			{
				b.onEnableCalled = false;
				if (b is MonoBehaviour)
					Messages.Call(b, "OnDisable", null, false);
			}
		}

		// ---- destroy ----

		internal static void Destroy(Object obj, float delay)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed)
				return;
			if (delay > 0f)
				delayedDestroy.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
			else if (!pendingDestroy.Contains(obj))
				pendingDestroy.Add(obj);
		}

		public static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed)
				return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				List<Transform> tree = new List<Transform>(go.transform.SelfAndDescendants());
				bool wasActive = go.activeInHierarchy;
				foreach (Transform t in tree)
				{
					foreach (Component c in t.gameObject.components.ToArray())
					{
						if (wasActive)
							Deactivate(c);
						if (c is MonoBehaviour)
						{
							Coroutines.StopAll((MonoBehaviour)c);
							if (c.awoken)
								Messages.Call(c, "OnDestroy", null, false);
						}
					}
				}
				if (go.transform.parentRef != null)
					go.transform.parentRef.children.Remove(go.transform);
				foreach (Transform t in tree)
				{
					foreach (Component c in t.gameObject.components)
						c.destroyed = true;
					t.gameObject.destroyed = true;
					objects.Remove(t.gameObject);
				}
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				// In this stub, destroying a Transform destroys its whole GameObject. Unity
				// refuses, and logs an error telling the caller to destroy the GameObject instead.
				if (comp is Transform)
				{
					DestroyNow(comp.gameObject);
					return;
				}
				if (comp.gameObject.activeInHierarchy)
					Deactivate(comp);
				if (comp is MonoBehaviour)
				{
					Coroutines.StopAll((MonoBehaviour)comp);
					if (comp.awoken)
						Messages.Call(comp, "OnDestroy", null, false);
				}
				comp.gameObject.components.Remove(comp);
				comp.destroyed = true;
				return;
			}
			// Other objects, such as a ScriptableObject, are only marked destroyed here; Unity
			// also calls their OnDisable and OnDestroy.
			obj.destroyed = true;
		}

		static void FlushDestroys()
		{
			for (int i = delayedDestroy.Count - 1; i >= 0; i--)
			{
				if (delayedDestroy[i].Key <= Time.time)
				{
					pendingDestroy.Add(delayedDestroy[i].Value);
					delayedDestroy.RemoveAt(i);
				}
			}
			while (pendingDestroy.Count > 0)
			{
				Object[] batch = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in batch)
					DestroyNow(o);
			}
		}

		// ---- instantiate ----

		internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Pose pose)
		{
			if (ReferenceEquals(original, null) || original.destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceGo = original as GameObject;
			Component sourceComponent = original as Component;
			if (sourceComponent != null)
				sourceGo = sourceComponent.gameObject;
			if (sourceGo == null)
			{
				Object copy = Serialization.CloneAsset(original);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>();
			BeginBatch();
			GameObject clone;
			try
			{
				bool wasAsset = buildingAsset;
				buildingAsset = false;
				clone = CloneTree(sourceGo, map);
				buildingAsset = wasAsset;
				clone.name = sourceGo.name + "(Clone)";
				if (parent != null)
					clone.transform.SetParent(parent, worldSpace);
				if (pose != null)
				{
					clone.transform.position = pose.position;
					clone.transform.rotation = pose.rotation;
				}
				foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
				{
					Component from = pair.Key as Component;
					if (from != null)
						Serialization.CopyFields(from, (Component)pair.Value, map);
				}
				foreach (Transform t in clone.transform.SelfAndDescendants())
				{
					foreach (Component c in t.gameObject.components.ToArray())
						ComponentAdded(c);
				}
			}
			finally
			{
				EndBatch();
			}
			return sourceComponent != null ? (Object)map[sourceComponent] : clone;
		}

		static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(source.name);
			go.tag = source.tag;
			go.layer = source.layer;
			go.selfActive = source.selfActive;
			map[source] = go;
			if (source.transform.GetType() != typeof(Transform))
				go.ReplaceTransform((Transform)CreateComponent(source.transform.GetType(), go));
			map[source.transform] = go.transform;
			Transform st = source.transform;
			go.transform.localPosition = st.localPosition;
			go.transform.localRotation = st.localRotation;
			go.transform.localScale = st.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed)
					continue;
				Component copy = CreateComponent(c.GetType(), go);
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in st.children.ToArray())
			{
				GameObject childCopy = CloneTree(child.gameObject, map);
				childCopy.transform.parentRef = go.transform;
				go.transform.children.Add(childCopy.transform);
			}
			return go;
		}

		static Component CreateComponent(Type type, GameObject go)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObjectRef = go;
			return c;
		}

		// ---- scenes ----

		/// <summary>Registers a scene under a name; its build index is the order of registration.</summary>
		public static void RegisterScene(string name, Action build)
		{
			if (!sceneBuilders.ContainsKey(name))
				sceneOrder.Add(name);
			sceneBuilders[name] = build;
		}

		public static string SceneName(int index)
		{
			return index >= 0 && index < sceneOrder.Count ? sceneOrder[index] : null;
		}

		public static bool HasScene(string name)
		{
			return sceneBuilders.ContainsKey(name);
		}

		internal static AsyncOperation RequestLoad(string name)
		{
			if (name == null || !sceneBuilders.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			Debug.Log("[engine] LoadLevel " + name);
			pendingScene = name;
			pendingOperation = new AsyncOperation();
			return pendingOperation;
		}

		/// <summary>Unloads the scene (all roots not kept on load) and builds the named one.</summary>
		public static void LoadScene(string name)
		{
			Action build;
			if (!sceneBuilders.TryGetValue(name, out build))
				throw new ArgumentException("no scene " + name);
			AsyncOperation op = pendingOperation;
			pendingScene = null;
			pendingOperation = null;
			FlushDestroys();
			foreach (GameObject go in RootObjects())
			{
				if (!go.keptOnLoad)
					DestroyNow(go);
			}
			loadedSceneName = name;
			loadedSceneIndex = sceneOrder.IndexOf(name);
			BeginBatch();
			try
			{
				build();
			}
			finally
			{
				EndBatch();
			}
			if (op != null)
				op.Complete();
			foreach (MonoBehaviour mb in ActiveBehaviours())
				Messages.Call(mb, "OnLevelWasLoaded", loadedSceneIndex, false);
		}

		// ---- player loop ----

		static List<MonoBehaviour> ActiveBehaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in LiveObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (Component c in go.components)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.destroyed && mb.enabledFlag && mb.awoken)
						list.Add(mb);
				}
			}
			return list;
		}

		static void CallAll(List<MonoBehaviour> list, string message)
		{
			foreach (MonoBehaviour mb in list)
			{
				if (!mb.destroyed && mb.started && mb.isActiveAndEnabled)
					Messages.Call(mb, message, null, false);
			}
		}

		/// <summary>Runs one frame of 1/60 s.</summary>
		public static void Frame()
		{
			if (pendingScene != null)
				LoadScene(pendingScene);
			Time.BeginFrame();
			if (beforeFrame != null)
				beforeFrame();

			foreach (MonoBehaviour mb in ActiveBehaviours())
			{
				if (!mb.started && !mb.destroyed && mb.isActiveAndEnabled)
				{
					mb.started = true;
					Messages.Call(mb, "Start", null, false);
				}
			}

			fixedAccumulator += Time.deltaTime;
			while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.BeginFixed();
				CallAll(ActiveBehaviours(), "FixedUpdate");
				if (physicsStep != null)
					physicsStep();
				Coroutines.Resume(Coroutines.Phase.Fixed);
				Time.EndFixed();
			}

			CallAll(ActiveBehaviours(), "Update");
			Coroutines.Resume(Coroutines.Phase.Update);
			RunInvokes();
			CallAll(ActiveBehaviours(), "LateUpdate");
			Coroutines.Resume(Coroutines.Phase.EndOfFrame);
			FlushDestroys();
		}

		static void RunInvokes()
		{
			foreach (GameObject go in LiveObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.destroyed || mb.invocations.Count == 0)
						continue;
					foreach (Invocation inv in mb.invocations.ToArray())
					{
						if (inv.dueTime > Time.time || !mb.invocations.Contains(inv))
							continue;
						if (inv.repeatRate > 0f)
							inv.dueTime += inv.repeatRate;
						else
							mb.invocations.Remove(inv);
						Messages.Call(mb, inv.methodName, null, false);
						if (mb.destroyed)
							break;
					}
				}
			}
		}

		/// <summary>Sends an application message (OnApplicationPause, OnApplicationQuit, ...) to every active behaviour.</summary>
		public static void Broadcast(string message, object value)
		{
			foreach (MonoBehaviour mb in ActiveBehaviours())
				Messages.Call(mb, message, value, false);
		}
	}
}
