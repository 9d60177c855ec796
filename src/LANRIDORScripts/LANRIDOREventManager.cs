/*
 * Keeps one multicast delegate per event. StartListening chains each listener onto the current
 * one, so adding the same listener twice runs it twice. TriggerEvent calls the listeners in the
 * order they were added and does nothing for an event with none.
 */
using System;
using System.Collections.Generic;

namespace LANRIDORScripts
{
    public enum LANRIDOREvent
    {
        CLOUD_LOADED
    }

    public static class LANRIDOREventManager
    {
        static private Dictionary<LANRIDOREvent, Action> listeners = new Dictionary<LANRIDOREvent, Action>();

        static public void StartListening(LANRIDOREvent eventName, Action listener)
        {
            listeners.TryGetValue(eventName, out var current);
            listeners[eventName] = current + listener;
        }

        static public void TriggerEvent(LANRIDOREvent eventName)
        {
            if (listeners.TryGetValue(eventName, out var listener))
            {
                listener();
            }
        }
    }
}
