// Engine stand-in (replaces UnityEngine.Component, Behaviour and MonoBehaviour): components, enabled state, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Component : Object
	{
		internal GameObject m_GameObject;
		internal bool m_PlaceholderFilled;

		public GameObject gameObject { get { return m_GameObject; } }

		public Transform transform { get { return ReferenceEquals(m_GameObject, null) ? null : m_GameObject.transform; } }

		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }

		internal override string GetName() { return ReferenceEquals(m_GameObject, null) ? base.GetName() : m_GameObject.name; }

		internal override void SetName(string value)
		{
			if (ReferenceEquals(m_GameObject, null)) { base.SetName(value); }
			else
			{
				m_GameObject.name = value;
			}
		}

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }

		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }

		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }

		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
	}

	public partial class Behaviour : Component
	{
		internal bool m_Enabled = true;
		internal bool m_EnableCalled;

		// OnEnable / OnDisable run when this changes on an object active in the hierarchy.
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) { return; }
				m_Enabled = value;
				if (m_Destroyed || ReferenceEquals(m_GameObject, null) || !m_Awoken || !m_GameObject.activeInHierarchy) { return; }
				if (value) { Engine.Activate(this); }
				else if (m_EnableCalled)
				{
					m_EnableCalled = false;
					Engine.Call(this, "OnDisable");
				}
			}
		}

		public bool isActiveAndEnabled { get { return m_EnableCalled && !m_Destroyed; } }
	}

	public partial class MonoBehaviour : Behaviour
	{
		internal bool m_Started;
		internal bool m_DestroyCalled;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) { throw new NullReferenceException("routine is null"); }
			if (m_Destroyed || ReferenceEquals(m_GameObject, null) || !m_GameObject.activeInHierarchy || m_GameObject.m_IsAsset)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return Coroutines.Start(this, routine);
		}

		public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, routine); }

		public void Invoke(string methodName, float time) { Invokes.Add(this, methodName, time); }

		public static void print(object message) { Debug.Log(message); }
	}
}
