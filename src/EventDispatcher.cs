/*
 * Routes events by EventID to one delegate chain per ID. registerListener appends a callback with
 * +, removeListener takes it out with -, and postEvent calls the whole chain with the sender and a
 * parameter. The single instance is created on first access of Instance as a new GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lives in the current scene and is created on first use, so loading a scene drops every listener.
/// </summary>
public class EventDispatcher : MonoBehaviour
{
    private static EventDispatcher instance;
    private Dictionary<EventID, Action<Component, object>> listeners = new Dictionary<EventID, Action<Component, object>>();

    public static EventDispatcher Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("EventDispatcher").AddComponent<EventDispatcher>();
            }
            return instance;
        }
    }

    public void registerListener(EventID eventId, Action<Component, object> callback)
    {
        listeners.TryGetValue(eventId, out var current);
        // A missing ID yields null, and null + callback is just callback, so the first listener
        // needs no special case.
        listeners[eventId] = current + callback;
    }

    public void postEvent(EventID eventId, Component sender, object param)
    {
        if (listeners.TryGetValue(eventId, out var callback) && callback != null)
        {
            callback(sender, param);
        }
    }

    public void removeListener(EventID eventId, Action<Component, object> callback)
    {
        if (listeners.TryGetValue(eventId, out var current))
        {
            // Removing the last callback leaves null, which postEvent skips.
            listeners[eventId] = current - callback;
        }
    }
}
