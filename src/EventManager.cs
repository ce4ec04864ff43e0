/*
 * Routes named events to handlers. The lazily made single instance is a plain object that no scene
 * change removes. Each handler added under a name runs on its trigger in the order added, with
 * duplicates running again, until DetachListeners drops the whole name.
 */
using System.Collections.Generic;

namespace GMATools.Common
{
	public class EventManager
	{
		public delegate void EventHandler(object data);

		private static EventManager instance;
		private Dictionary<string, List<EventHandler>> listeners = new Dictionary<string, List<EventHandler>>();

		public static EventManager Instance()
		{
			if(instance == null)
			{
				instance = new EventManager();
			}
			return instance;
		}

		public void AddListener(EventHandler handler, string eventName)
		{
			if(!listeners.ContainsKey(eventName))
			{
				listeners[eventName] = new List<EventHandler>();
			}
			listeners[eventName].Add(handler);
		}

		public void DetachListeners(string eventName)
		{
			listeners.Remove(eventName);
		}

		public void TriggerEvent(string eventName, object data = null)
		{
			List<EventHandler> handlers;
			if(!listeners.TryGetValue(eventName, out handlers))
				return;
			// Running over a copy lets a handler add listeners mid-call; those run only from the
			// next trigger.
			foreach(EventHandler handler in handlers.ToArray())
			{
				handler(data);
			}
		}
	}
}
