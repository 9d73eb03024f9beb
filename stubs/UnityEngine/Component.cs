// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity engine): the script base with its coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject gameObjectRef;
		internal bool awoken;
		internal bool started;
		internal bool onEnableCalled;

		public GameObject gameObject
		{
			get { return gameObjectRef; }
		}

		public Transform transform
		{
			get { return gameObjectRef.transform; }
		}

		public override string name
		{
			get { return gameObjectRef == null ? "" : gameObjectRef.name; }
			set { gameObjectRef.name = value; }
		}

		public string tag
		{
			get { return gameObjectRef.tag; }
			set { gameObjectRef.tag = value; }
		}

		public bool CompareTag(string tag)
		{
			return gameObjectRef.CompareTag(tag);
		}

		public Component GetComponent(Type type) { return gameObjectRef.GetComponent(type); }
		public T GetComponent<T>() { return gameObjectRef.GetComponent<T>(); }
		public Component GetComponent(string type) { return gameObjectRef.GetComponent(type); }
		public Component[] GetComponents(Type type) { return gameObjectRef.GetComponents(type); }
		public T[] GetComponents<T>() { return gameObjectRef.GetComponents<T>(); }
		public void GetComponents<T>(List<T> results) { gameObjectRef.GetComponents(results); }
		public Component GetComponentInChildren(Type type) { return gameObjectRef.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() { return gameObjectRef.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return gameObjectRef.GetComponentInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type) { return gameObjectRef.GetComponentsInChildren(type); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return gameObjectRef.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return gameObjectRef.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObjectRef.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { gameObjectRef.GetComponentsInChildren(includeInactive, results); }
		public Component GetComponentInParent(Type type) { return gameObjectRef.GetComponentInParent(type); }
		public T GetComponentInParent<T>() { return gameObjectRef.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { gameObjectRef.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObjectRef.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { gameObjectRef.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObjectRef.SendMessage(methodName, value, options); }

		// Unity 4 component shortcuts.
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value)
					return;
				Engine.SetEnabled(this, value);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return enabledFlag && gameObjectRef != null && gameObjectRef.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal readonly List<Invocation> invocations = new List<Invocation>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Coroutines.Start(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = Messages.Call(this, methodName, value, true) as IEnumerator;
			if (routine == null)
			{
				Debug.LogError("StartCoroutine: no coroutine " + methodName + " on " + GetType().Name);
				return null;
			}
			return Coroutines.Start(this, routine, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.methodName == methodName)
					Coroutines.Stop(c);
			}
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.routine == routine)
					Coroutines.Stop(c);
			}
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
				Coroutines.Stop(routine);
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
				Coroutines.Stop(c);
		}

		public void Invoke(string methodName, float time)
		{
			invocations.Add(new Invocation(methodName, Time.time + time, -1f));
		}

		public void CancelInvoke()
		{
			invocations.Clear();
		}

		public void CancelInvoke(string methodName)
		{
			invocations.RemoveAll(i => i.methodName == methodName);
		}

		public bool IsInvoking()
		{
			return invocations.Count > 0;
		}

		public bool IsInvoking(string methodName)
		{
			return invocations.Exists(i => i.methodName == methodName);
		}
	}
}

namespace UnityEngine.StandIn
{
	/// <summary>One pending Invoke or InvokeRepeating call.</summary>
	public class Invocation
	{
		public readonly string methodName;
		public float dueTime;
		public readonly float repeatRate;

		public Invocation(string methodName, float dueTime, float repeatRate)
		{
			this.methodName = methodName;
			this.dueTime = dueTime;
			this.repeatRate = repeatRate;
		}
	}
}
