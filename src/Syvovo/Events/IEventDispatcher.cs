/*
 * Typed event dispatcher. Every method is generic over an AbstractEvent subtype, and adding,
 * removing, removing all and checking for listeners each return a bool.
 */
using System;

namespace Syvovo.Events
{
    public interface IEventDispatcher
    {
        void Destroy();
        bool AddEventListener<T>(Action<T> evtListener) where T : AbstractEvent;
        bool RemoveEventListener<T>(Action<T> evtListener) where T : AbstractEvent;
        bool RemoveAllEventListeners<T>() where T : AbstractEvent;
        void DispatchEvent<T>(T evt) where T : AbstractEvent;
        bool HasEventListener<T>() where T : AbstractEvent;
    }
}
