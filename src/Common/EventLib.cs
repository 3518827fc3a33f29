/*
 * Keeps one static dictionary that maps each event name to an IEvent. The AddListener overloads go
 * through GetEvent, which creates the typed ActionEvent on the first use of a name, and then add
 * the handler to it. RemoveListener and Broadcast only look a name up and never create an entry.
 * Nothing here removes an entry, so once a name's event object exists it stays for the rest of the
 * run.
 */
using System;
using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// String-keyed events. A name keeps the argument form of its first listener; Broadcast with
    /// no listener does nothing.
    /// </summary>
    public static class EventLib
    {
        private static readonly Dictionary<string, IEvent> m_kEventDict = new Dictionary<string, IEvent>();

        /// <summary>
        /// Suppose a name was first used with Action&lt;int&gt;, so it holds an
        /// ActionEvent&lt;int&gt;. A later AddListener&lt;string&gt; on that name fails the is-T
        /// test unless the stored object is also an ActionEvent&lt;string&gt;; it then logs the
        /// error and returns null, and the handler is not added.
        /// </summary>
        private static T GetEvent<T>(string kEventName) where T : class, IEvent, new()
        {
            if (!m_kEventDict.TryGetValue(kEventName, out IEvent kEvent))
            {
                kEvent = new T();
                m_kEventDict.Add(kEventName, kEvent);
            }
            if (!(kEvent is T kTyped))
            {
                LoggerLib.Error("事件参数类型错误 " + kEventName);
                return null;
            }
            return kTyped;
        }

        public static void AddListener(string kEventName, Action kHandler)
        {
            ActionEvent kEvent = GetEvent<ActionEvent>(kEventName);
            if (kEvent != null)
                kEvent += kHandler;
        }

        public static void AddListener<T>(string kEventName, Action<T> kHandler)
        {
            ActionEvent<T> kEvent = GetEvent<ActionEvent<T>>(kEventName);
            if (kEvent != null)
                kEvent += kHandler;
        }

        public static void AddListener<T1, T2>(string kEventName, Action<T1, T2> kHandler)
        {
            ActionEvent<T1, T2> kEvent = GetEvent<ActionEvent<T1, T2>>(kEventName);
            if (kEvent != null)
                kEvent += kHandler;
        }

        public static void AddListener<T1, T2, T3>(string kEventName, Action<T1, T2, T3> kHandler)
        {
            ActionEvent<T1, T2, T3> kEvent = GetEvent<ActionEvent<T1, T2, T3>>(kEventName);
            if (kEvent != null)
                kEvent += kHandler;
        }

        public static void AddListener<T1, T2, T3, T4, T5, T6>(string kEventName, Action<T1, T2, T3, T4, T5, T6> kHandler)
        {
            ActionEvent<T1, T2, T3, T4, T5, T6> kEvent = GetEvent<ActionEvent<T1, T2, T3, T4, T5, T6>>(kEventName);
            if (kEvent != null)
                kEvent += kHandler;
        }

        public static void RemoveListener(string kEventName, Action kHandler)
        {
            // The handler is passed to IEvent.Dispose as a plain object, with no type check at
            // this level; an unknown name does nothing.
            if (m_kEventDict.TryGetValue(kEventName, out IEvent kEvent))
                kEvent.Dispose(kHandler);
        }

        public static void RemoveListener<T>(string kEventName, Action<T> kHandler)
        {
            if (m_kEventDict.TryGetValue(kEventName, out IEvent kEvent))
                kEvent.Dispose(kHandler);
        }

        public static void RemoveListener<T1, T2>(string kEventName, Action<T1, T2> kHandler)
        {
            if (m_kEventDict.TryGetValue(kEventName, out IEvent kEvent))
                kEvent.Dispose(kHandler);
        }

        public static void RemoveListener<T1, T2, T3, T4, T5, T6>(string kEventName, Action<T1, T2, T3, T4, T5, T6> kHandler)
        {
            if (m_kEventDict.TryGetValue(kEventName, out IEvent kEvent))
                kEvent.Dispose(kHandler);
        }

        public static void Broadcast(string kEventName, params object[] kParams)
        {
            // kParams is the params array, so Broadcast(name, msg) passes a one-element array;
            // calling the listeners is left to IEvent.Invoke.
            if (m_kEventDict.TryGetValue(kEventName, out IEvent kEvent))
                kEvent.Invoke(kParams);
        }
    }
}
