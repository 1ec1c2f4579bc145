/*
 * Extension methods on MonoBehaviour that forward listener registration, listener removal and
 * event posting to EventDispatcher.Instance. Only posting passes the calling behaviour on, as the
 * event's sender.
 */
using UnityEngine;

public static class EventDispatcherExtendsion {
	/// <summary>
	/// The sender argument is not used; it only lets any MonoBehaviour call this as if it were its
	/// own method.
	/// </summary>
	public static void registerListener(this MonoBehaviour sender, EventID eventId, System.Action<Component, object> callback) {
		EventDispatcher.Instance.registerListener (eventId, callback);
	}

	public static void postEvent(this MonoBehaviour sender, EventID eventId, object param) {
		EventDispatcher.Instance.postEvent (eventId, sender, param);
	}

	/// <summary>
	/// Same as the overload above, with null passed as the event parameter.
	/// </summary>
	public static void postEvent(this MonoBehaviour sender, EventID eventID) {
		EventDispatcher.Instance.postEvent (eventID, sender, null);
	}

	public static void removeListener(this MonoBehaviour sender, EventID eventID, System.Action<Component, object> callback) {
		EventDispatcher.Instance.removeListener (eventID, callback);
	}
}
