/*
 * Routes each event to the listeners registered for its exact runtime type. Listeners are stored
 * as plain delegates and called through reflection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Syvovo.Events
{
    /// <summary>
    /// Keeps the listeners per event type and calls them in the order they were added. A
    /// listener that throws is logged and does not stop the others.
    /// </summary>
    public class EventDispatcher : IEventDispatcher
    {
        private readonly Dictionary<Type, List<Delegate>> listeners = new Dictionary<Type, List<Delegate>>();

        public void Destroy()
        {
            listeners.Clear();
        }

        public bool AddEventListener<T>(Action<T> evtListener) where T : AbstractEvent
        {
            if (evtListener == null) return false;
            if (!listeners.TryGetValue(typeof(T), out var list))
            {
                listeners[typeof(T)] = list = new List<Delegate>();
            }
            // Adding the same delegate twice returns false and keeps one entry.
            if (list.Contains(evtListener)) return false;
            list.Add(evtListener);
            return true;
        }

        public bool RemoveEventListener<T>(Action<T> evtListener) where T : AbstractEvent
        {
            return listeners.TryGetValue(typeof(T), out var list) && list.Remove(evtListener);
        }

        public bool RemoveAllEventListeners<T>() where T : AbstractEvent
        {
            return listeners.Remove(typeof(T));
        }

        public void DispatchEvent<T>(T evt) where T : AbstractEvent
        {
            // Lookup uses the event's runtime type, not T. A listener added for a base event type
            // gets no subclass events, and a subclass event passed as the base type still reaches
            // the subclass's listeners.
            if (evt == null || !listeners.TryGetValue(evt.GetType(), out var list)) return;
            // A copy is walked, so handlers may add or remove listeners; a listener removed during
            // this pass is still called in it.
            foreach (var listener in list.ToArray())
            {
                try
                {
                    listener.DynamicInvoke(evt);
                }
                catch (System.Reflection.TargetInvocationException e)
                {
                    // DynamicInvoke wraps a listener's exception, so the inner one is logged.
                    Debug.LogException(e.InnerException ?? e);
                }
            }
        }

        public bool HasEventListener<T>() where T : AbstractEvent
        {
            return listeners.TryGetValue(typeof(T), out var list) && list.Count > 0;
        }
    }
}
