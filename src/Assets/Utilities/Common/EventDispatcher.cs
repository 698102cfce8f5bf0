/*
 * A static event bus keyed by exact event type: listeners are combined into one delegate per type,
 * and raising an event calls every listener added for that type in the order they were added.
 * Listeners of a base type don't receive subtypes.
 */
using System;
using System.Collections.Generic;

namespace Utilities.Common
{
    public abstract class BaseEvent
    {
    }

    public static class EventDispatcher
    {
        private static Dictionary<Type, Delegate> mListeners = new Dictionary<Type, Delegate>();

        public static void JustAdd<T>(Action<T> pListener) where T : BaseEvent
        {
            mListeners.TryGetValue(typeof(T), out Delegate current);
            // Adding the same listener twice makes it run twice per raise.
            mListeners[typeof(T)] = Delegate.Combine(current, pListener);
        }

        public static void JustRemove<T>(Action<T> pListener) where T : BaseEvent
        {
            if (mListeners.TryGetValue(typeof(T), out Delegate current))
            {
                // Removing the last listener leaves a null entry, which JustRaise skips.
                mListeners[typeof(T)] = Delegate.Remove(current, pListener);
            }
        }

        public static void JustRaise<T>(T pEvent) where T : BaseEvent
        {
            if (mListeners.TryGetValue(typeof(T), out Delegate current))
            {
                (current as Action<T>)?.Invoke(pEvent);
            }
        }
    }
}
