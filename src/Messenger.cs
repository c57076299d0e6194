/*
 * Routes named events to listeners held in one static table that outlives scenes; a listener stays
 * until RemoveListener is given an equal delegate or until Cleanup empties everything.
 */
using System;
using System.Collections.Generic;

namespace JALVETRO
{
	/// <summary>
	/// Event bus by name: listeners without an argument hear DispatchEvent(name), listeners of
	/// Action&lt;T&gt; hear DispatchEvent(name, T).
	/// </summary>
	public static class Messenger
	{
		/// <summary>
		/// A name may hold listeners of several delegate types; each dispatch calls only those of
		/// its own type and skips the rest silently.
		/// </summary>
		private static Dictionary<string, List<Delegate>> m_listeners = new Dictionary<string, List<Delegate>>();

		public static void AddListener(string eventName, Action handler)
		{
			Add(eventName, handler);
		}

		public static void AddListener<T>(string eventName, Action<T> handler)
		{
			Add(eventName, handler);
		}

		public static void RemoveListener(string eventName, Action handler)
		{
			Remove(eventName, handler);
		}

		public static void RemoveListener<T>(string eventName, Action<T> handler)
		{
			Remove(eventName, handler);
		}

		public static void DispatchEvent(string eventName)
		{
			foreach (Delegate d in Listeners(eventName))
			{
				Action action = d as Action;
				if (action != null)
				{
					action();
				}
			}
		}

		public static void DispatchEvent<T>(string eventName, T arg)
		{
			foreach (Delegate d in Listeners(eventName))
			{
				Action<T> action = d as Action<T>;
				if (action != null)
				{
					action(arg);
				}
			}
		}

		public static void Cleanup()
		{
			m_listeners.Clear();
		}

		private static void Add(string eventName, Delegate handler)
		{
			if (!m_listeners.ContainsKey(eventName))
			{
				m_listeners[eventName] = new List<Delegate>();
			}
			// Duplicates are allowed: a handler added twice is called twice, and each
			// RemoveListener takes out one copy.
			m_listeners[eventName].Add(handler);
		}

		private static void Remove(string eventName, Delegate handler)
		{
			if (m_listeners.ContainsKey(eventName))
			{
				m_listeners[eventName].Remove(handler);
			}
		}

		private static Delegate[] Listeners(string eventName)
		{
			// A copy, so a listener that adds or removes listeners during a dispatch changes only
			// later dispatches; an unknown name yields an empty array.
			return m_listeners.ContainsKey(eventName) ? m_listeners[eventName].ToArray() : new Delegate[0];
		}
	}
}
