// Stand-in for the Unity engine: UnityEngine.MonoBehaviour (coroutines, Invoke by name).
using System.Collections;

namespace UnityEngine
{
	/// <summary>
	/// Forwards coroutine and invoke calls, with this component, to Engine; Invoke passes a repeat
	/// rate of -1, and CancelInvoke without a name passes null.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

		public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutine(this, routine); }

		public void StopCoroutine(Coroutine routine) { Engine.StopCoroutine(this, routine); }

		public void StopAllCoroutines() { Engine.StopAllCoroutines(this); }

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }

		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }

		public void CancelInvoke() { Engine.CancelInvoke(this, null); }

		public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }

		public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }

		public static void print(object message) { Debug.Log(message); }
	}
}
