// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEventBase, UnityEvent, UnityEvent<T0>):
// listener lists that Invoke calls in the order they were added.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		internal readonly List<System.Delegate> m_Listeners = new List<System.Delegate>();

		public void RemoveAllListeners()
		{
			m_Listeners.Clear();
		}

		internal void AddDelegate(System.Delegate call)
		{
			if (call != null)
				m_Listeners.Add(call);
		}

		internal void RemoveDelegate(System.Delegate call)
		{
			m_Listeners.RemoveAll(d => d.Equals(call));
		}

		// A copy, so that a listener may add or remove listeners while the event runs.
		internal System.Delegate[] Listeners()
		{
			return m_Listeners.ToArray();
		}
	}

	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			AddDelegate(call);
		}

		public void RemoveListener(UnityAction call)
		{
			RemoveDelegate(call);
		}

		public void Invoke()
		{
			foreach (UnityAction call in Listeners())
				call();
		}
	}

	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call)
		{
			AddDelegate(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			RemoveDelegate(call);
		}

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in Listeners())
				call(arg0);
		}
	}
}
