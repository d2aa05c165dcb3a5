using System;
using System.Collections.Generic;

namespace AlnoLor
{
    /// <summary>
    /// Delivers a notification at once to the handlers registered for its id, in the order they
    /// were registered. Handlers are registered through LTEventContainer.
    /// </summary>
    public static class LTEventCenter
    {
        private static readonly Dictionary<string, List<Action<object>>> _handlers = new Dictionary<string, List<Action<object>>>();

        public static void SendNotify(string id, object param = null)
        {
            List<Action<object>> handlers;
            if (!_handlers.TryGetValue(id, out handlers))
            {
                return;
            }
            // A copy, so a handler may register or unregister others while this send runs; one
            // unregistered meanwhile is not called.
            foreach (var handler in handlers.ToArray())
            {
                if (handlers.Contains(handler))
                {
                    handler(param);
                }
            }
        }

        internal static void Regist(string id, Action<object> handler)
        {
            List<Action<object>> handlers;
            if (!_handlers.TryGetValue(id, out handlers))
            {
                handlers = new List<Action<object>>();
                _handlers.Add(id, handlers);
            }
            handlers.Add(handler);
        }

        internal static void UnRegist(string id, Action<object> handler)
        {
            List<Action<object>> handlers;
            if (_handlers.TryGetValue(id, out handlers))
            {
                handlers.Remove(handler);
            }
        }
    }
}
