/*
 * Event wrappers that keep handlers in a list, so one handler may be added twice and each removal
 * drops one copy.
 */
using System;
using System.Collections.Generic;

public class CustomEventList
{
	public event Action Event
	{
		add
		{
			m_Callbacks.Add(value);
		}
		remove
		{
			m_Callbacks.Remove(value);
		}
	}

	private List<Action> m_Callbacks = new List<Action>();

	public void InvokeEvent()
	{
		// Iterates a copy so handlers can subscribe or unsubscribe during the call without
		// breaking the loop.
		var list = new List<Action>(m_Callbacks);
		foreach(var item in list)
		{
			if (item != null)
				item();
		}
	}
}

public class CustomEventList<T>
{
	public event Action<T> Event
	{
		add
		{
			m_Callbacks.Add(value);
		}
		remove
		{
			m_Callbacks.Remove(value);
		}
	}

	private List<Action<T>> m_Callbacks = new List<Action<T>>();

	public void InvokeEvent(T _Object)
	{
		var list = new List<Action<T>>(m_Callbacks);
		foreach(var item in list)
		{
			if (item != null)
				item(_Object);
		}
	}
}
