// Stand-in for UnityEngine.Events: persistent-less UnityEvents that call their listeners in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> m_kCalls = new List<Delegate>();

        public void RemoveAllListeners() => m_kCalls.Clear();

        protected void InvokeAll(params object[] kArgs)
        {
            // A listener's exception comes out wrapped in TargetInvocationException here, because
            // DynamicInvoke wraps it; Unity's event passes the original exception on.
            foreach (Delegate kCall in m_kCalls.ToArray())
                kCall.DynamicInvoke(kArgs);
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => m_kCalls.Add(call);
        public void RemoveListener(UnityAction call) => m_kCalls.Remove(call);
        public void Invoke() => InvokeAll();
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => m_kCalls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => m_kCalls.Remove(call);
        public void Invoke(T0 arg0) => InvokeAll(arg0);
    }

    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => m_kCalls.Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => m_kCalls.Remove(call);
        public void Invoke(T0 arg0, T1 arg1) => InvokeAll(arg0, arg1);
    }
}
