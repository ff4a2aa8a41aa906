using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Named game events: each name's handlers are called in the order they registered. A handler
/// added or removed while an event is raised leaves that raise as it started.
/// </summary>
public class EventController : MonoBehaviour
{
	public delegate void EventHandler(object o);

	Dictionary<string, List<EventHandler>> handlers = new Dictionary<string, List<EventHandler>>();

	public void registerDelegate(string name, EventHandler handler)
	{
		if (!handlers.ContainsKey(name)) {
			handlers[name] = new List<EventHandler>();
		}
		handlers[name].Add(handler);
	}

	public void deregisterDelegate(string name, EventHandler handler)
	{
		if (handlers.ContainsKey(name)) {
			handlers[name].Remove(handler);
		}
	}

	public void eventOccured(string name, object o)
	{
		if (!handlers.ContainsKey(name)) {
			return;
		}
		foreach (EventHandler handler in handlers[name].ToArray()) {
			handler(o);
		}
	}
}
