// Stands in for the Unity engine (UnityEngine): MonoBehaviour, coroutines and the yield instructions
// they wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Headless.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName)
		{
			// A method that is missing or takes parameters makes GetMethod return null, so this
			// line throws; Unity instead logs an error and starts nothing.
			var routine = (IEnumerator)GetType().GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null).Invoke(this, null);
			Coroutine co = Headless.StartCoroutine(this, routine);
			co.methodName = methodName;
			return co;
		}
		public void StopCoroutine(IEnumerator routine) { Headless.StopCoroutine(this, c => c.routine == routine); }
		public void StopCoroutine(string methodName) { Headless.StopCoroutine(this, c => c.methodName == methodName); }
		public void StopAllCoroutines() { Headless.StopCoroutine(this, c => true); }

		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal string methodName;
		internal bool done;
		object m_wait;
		int m_frame;
		float m_until;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
			stack.Push(routine);
		}

		internal void Wait(object y)
		{
			m_wait = y;
			m_frame = Time.frameCount;
			var w = y as WaitForSeconds;
			if (w != null) m_until = Time.time + w.m_seconds;
		}

		internal bool Ready(bool endOfFrame)
		{
			if (m_wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (m_wait is WaitForSeconds) return Time.time >= m_until - 1e-5f;
			var co = m_wait as Coroutine;
			if (co != null) return co.done;
			var op = m_wait as AsyncOperation;
			if (op != null) return op.isDone;
			var custom = m_wait as CustomYieldInstruction;
			if (custom != null) return !custom.keepWaiting;
			return Time.frameCount > m_frame;
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_predicate;
		public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }
		public override bool keepWaiting { get { return !m_predicate(); } }
	}

	public class AsyncOperation : YieldInstruction
	{
		bool m_done;
		public bool isDone { get { return m_done; } }
		/// <summary>
		/// Progress is fixed at 0.9 until Finish is called, whereas Unity reports it rising from 0
		/// as the load proceeds.
		/// </summary>
		public float progress { get { return m_done ? 1 : 0.9f; } }
		internal void Finish()
		{
			m_done = true;
		}
	}
}
