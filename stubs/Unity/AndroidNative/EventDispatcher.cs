// Stands in for Stan's Assets "Android Native Plugin" (older API): its EventDispatcher, CEvent and Singletone<T>.
using System.Collections.Generic;
using UnityEngine;

public delegate void EventHandlerFunction();
public delegate void DataEventHandlerFunction(CEvent e);

public class CEvent {
	public readonly string name;
	public readonly object data;
	public CEvent(string name, object data) { this.name = name; this.data = data; }
}

// A MonoBehaviour that calls the handlers registered for an event name, in the order they were added.
public class EventDispatcher : MonoBehaviour {
	readonly Dictionary<string, List<EventHandlerFunction>> plain = new Dictionary<string, List<EventHandlerFunction>>();
	readonly Dictionary<string, List<DataEventHandlerFunction>> withData = new Dictionary<string, List<DataEventHandlerFunction>>();

	static List<T> Handlers<T>(Dictionary<string, List<T>> table, string eventName) {
		List<T> list;
		if (!table.TryGetValue(eventName, out list)) { table[eventName] = list = new List<T>(); }
		return list;
	}
	public void addEventListener(string eventName, EventHandlerFunction handler) { Handlers(plain, eventName).Add(handler); }
	public void addEventListener(string eventName, DataEventHandlerFunction handler) { Handlers(withData, eventName).Add(handler); }
	public void removeEventListener(string eventName, EventHandlerFunction handler) { Handlers(plain, eventName).Remove(handler); }
	public void removeEventListener(string eventName, DataEventHandlerFunction handler) { Handlers(withData, eventName).Remove(handler); }

	public void dispatch(string eventName) { dispatch(eventName, null); }
	public void dispatch(string eventName, object data) {
		CEvent e = new CEvent(eventName, data);
		foreach (EventHandlerFunction h in Handlers(plain, eventName).ToArray()) { h(); }
		foreach (DataEventHandlerFunction h in Handlers(withData, eventName).ToArray()) { h(e); }
	}
	// The native side answers through UnitySendMessage, i.e. on a later frame: so do these events.
	protected void dispatchLater(string eventName, object data = null) { Loop.Post(() => { if (this) { dispatch(eventName, data); } }); }
}

// The plug-in's managers are singletons: `instance` finds one or makes it on a GameObject of its own that outlives scene loads.
// Off the loop's thread (a plug-in's finalizer) it hands back the last one: objects are made on the loop's thread only.
public abstract class Singletone<T> : EventDispatcher where T : EventDispatcher {
	static T _instance;
	public static T instance { get {
		if (_instance == null && Loop.IsLoopThread) {
			_instance = Object.FindObjectOfType(typeof(T)) as T;
			if (_instance == null) {
				_instance = new GameObject(typeof(T).Name).AddComponent<T>();
				Object.DontDestroyOnLoad(_instance.gameObject);
			}
		}
		return _instance;
	}}
	public static bool IsDestroyed { get { return _instance == null; } }
}
