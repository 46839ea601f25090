// Stand-in for the Unity engine: what a coroutine may yield (Coroutine, WaitForSeconds, WaitForEndOfFrame, AsyncOperation, ResourceRequest, CustomYieldInstruction).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitFor;
		internal float resumeAt;
		internal int lastStepFrame;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
			stack.Push(routine);
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }

		public bool MoveNext() { return keepWaiting; }

		public virtual void Reset() { }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;

		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }

		public override bool keepWaiting { get { return !predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;

		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }

		public override bool keepWaiting { get { return predicate(); } }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal volatile bool done;

		public bool isDone { get { return done; } }
		/// <summary>
		/// In this stub progress jumps from 0 to 1 on completion, unlike Unity, which also reports
		/// values in between.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }
		public bool allowSceneActivation { get; set; } = true;
	}

	public sealed class ResourceRequest : AsyncOperation
	{
		internal Object loaded;

		public Object asset { get { return loaded; } }
	}
}
