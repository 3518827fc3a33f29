/*
 * Typed multicast events that can also be raised through IEvent with a loose object array. Each
 * class holds one delegate field. The + operator subscribes a handler, and Dispose(object)
 * unsubscribes it; the five, six and seven argument forms also offer a - operator for that. Invoke
 * checks the argument count, casts each element to its type parameter and calls every subscribed
 * handler. The classes cover zero to three and five to seven arguments.
 */
using System;

namespace Common
{
    public class ActionEvent<T1, T2, T3, T4, T5> : IEvent
    {
        /// <summary>
        /// Null until the first handler is added and null again after the last is removed, which is
        /// why Invoke uses ?.; handlers run in the order they were added.
        /// </summary>
        private Action<T1, T2, T3, T4, T5> action;


        /// <summary>
        /// The handler arrives as object so IEvent callers need no type arguments; any object that
        /// is not this exact Action type is ignored without error.
        /// </summary>
        public void Dispose(object obj)
        {
            if (obj is Action<T1, T2, T3, T4, T5> kDispose)
            {
                action -= kDispose;
            }
        }

        public void Invoke(params object[] kPara)
        {
            // Example: an event with five type parameters raised with four values logs the error
            // and calls no handler.
            if (kPara.Length != 5)
            {
                LoggerLib.Error("事件参数长度错误");
                return;
            }

            // Each cast throws InvalidCastException on a mismatched element, and a null element
            // cast to a value-type parameter throws NullReferenceException; an exception thrown by
            // one handler stops the handlers after it.
            action?.Invoke((T1) kPara[0], (T2) kPara[1], (T3) kPara[2], (T4) kPara[3], (T5) kPara[4]);
        }
        public static ActionEvent<T1, T2, T3, T4, T5> operator +(ActionEvent<T1, T2, T3, T4, T5> a, Action<T1, T2, T3, T4, T5> b)
        {
            // Removing before adding keeps a handler listed at most once: adding the same method
            // twice leaves one entry, so Invoke calls it once. The operator changes and returns
            // the same instance, so a += b keeps a, and a null a throws.
            a.action -= b;
            a.action += b;
            return a;
        }
        
        public static ActionEvent<T1, T2, T3, T4, T5> operator -(ActionEvent<T1, T2, T3, T4, T5> a, Action<T1, T2, T3, T4, T5> b)
        {
            // Removing a handler that was never added leaves the list unchanged.
            a.action -= b;
            return a;
        }

    }


    /// <summary>
    /// Same rules as the five-argument form, with six values.
    /// </summary>
    public class ActionEvent<T1, T2, T3, T4, T5, T6> : IEvent
    {
        private Action<T1, T2, T3, T4, T5, T6> action;


        public void Dispose(object obj)
        {
            if (obj is Action<T1, T2, T3, T4, T5, T6> kDispose)
            {
                action -= kDispose;
            }
        }

        public void Invoke(params object[] kPara)
        {
            if (kPara.Length != 6)
            {
                LoggerLib.Error("事件参数长度错误");
                return;
            }

            action?.Invoke((T1) kPara[0], (T2) kPara[1], (T3) kPara[2], (T4) kPara[3], (T5) kPara[4], (T6) kPara[5]);
        }
        public static ActionEvent<T1, T2, T3, T4, T5, T6> operator +(ActionEvent<T1, T2, T3, T4, T5, T6> a, Action<T1, T2, T3, T4, T5, T6> b)
        {
            a.action -= b;
            a.action += b;
            return a;
        }
        
        public static ActionEvent<T1, T2, T3, T4, T5, T6> operator -(ActionEvent<T1, T2, T3, T4, T5, T6> a, Action<T1, T2, T3, T4, T5, T6> b)
        {
            a.action -= b;
            return a;
        }

    }
    
    
    
    /// <summary>
    /// Same rules as the five-argument form, with seven values.
    /// </summary>
    public class ActionEvent<T1, T2, T3, T4, T5, T6, T7> : IEvent
    {
        private Action<T1, T2, T3, T4, T5, T6, T7> action;


        public void Dispose(object obj)
        {
            if (obj is Action<T1, T2, T3, T4, T5, T6, T7> kDispose)
            {
                action -= kDispose;
            }
        }

        public void Invoke(params object[] kPara)
        {
            if (kPara.Length != 7)
            {
                LoggerLib.Error("事件参数长度错误");
                return;
            }

            action?.Invoke((T1) kPara[0], (T2) kPara[1], (T3) kPara[2], (T4) kPara[3], (T5) kPara[4], (T6) kPara[5],
                (T7)kPara[6]);
        }
        public static ActionEvent<T1, T2, T3, T4, T5, T6, T7> operator +(ActionEvent<T1, T2, T3, T4, T5, T6, T7> a, Action<T1, T2, T3, T4, T5, T6, T7> b)
        {
            a.action -= b;
            a.action += b;
            return a;
        }
        
        public static ActionEvent<T1, T2, T3, T4, T5, T6, T7> operator -(ActionEvent<T1, T2, T3, T4, T5, T6, T7> a, Action<T1, T2, T3, T4, T5, T6, T7> b)
        {
            a.action -= b;
            return a;
        }

    }

    /// <summary>
    /// No-argument form; same rules as the five-argument event.
    /// </summary>
    public class ActionEvent : IEvent
    {
        private Action action;

        public void Dispose(object obj)
        {
            if (obj is Action kDispose)
            {
                action -= kDispose;
            }
        }

        public void Invoke(params object[] kPara)
        {
            // Invoke() with no arguments passes an empty array; passing any value at all counts as
            // a length error.
            if (kPara.Length != 0)
            {
                LoggerLib.Error("事件参数长度错误");
                return;
            }

            action?.Invoke();
        }
        public static ActionEvent operator +(ActionEvent a, Action b)
        {
            a.action -= b;
            a.action += b;
            return a;
        }
    }

    /// <summary>
    /// One-argument form; same rules as the five-argument event.
    /// </summary>
    public class ActionEvent<T1> : IEvent
    {
        private Action<T1> action;

        public void Dispose(object obj)
        {
            if (obj is Action<T1> kDispose)
            {
                action -= kDispose;
            }
        }

        public void Invoke(params object[] kPara)
        {
            if (kPara.Length != 1)
            {
                LoggerLib.Error("事件参数长度错误");
                return;
            }

            action?.Invoke((T1) kPara[0]);
        }
        public static ActionEvent<T1> operator +(ActionEvent<T1> a, Action<T1> b)
        {
            a.action -= b;
            a.action += b;
            return a;
        }
    }

    /// <summary>
    /// Two-argument form; same rules as the five-argument event.
    /// </summary>
    public class ActionEvent<T1, T2> : IEvent
    {
        private Action<T1, T2> action;

        public void Dispose(object obj)
        {
            if (obj is Action<T1, T2> kDispose)
            {
                action -= kDispose;
            }
        }

        public void Invoke(params object[] kPara)
        {
            if (kPara.Length != 2)
            {
                LoggerLib.Error("事件参数长度错误");
                return;
            }

            action?.Invoke((T1) kPara[0], (T2) kPara[1]);
        }
        public static ActionEvent<T1, T2> operator +(ActionEvent<T1, T2> a, Action<T1, T2> b)
        {
            a.action -= b;
            a.action += b;
            return a;
        }
    }

    /// <summary>
    /// Three-argument form; same rules as the five-argument event.
    /// </summary>
    public class ActionEvent<T1, T2, T3> : IEvent
    {
        private Action<T1, T2, T3> action;

        public void Dispose(object obj)
        {
            if (obj is Action<T1, T2, T3> kDispose)
            {
                action -= kDispose;
            }
        }

        public void Invoke(params object[] kPara)
        {
            if (kPara.Length != 3)
            {
                LoggerLib.Error("事件参数长度错误");
                return;
            }

            action?.Invoke((T1) kPara[0], (T2) kPara[1], (T3) kPara[2]);
        }
        public static ActionEvent<T1, T2, T3> operator +(ActionEvent<T1, T2, T3> a, Action<T1, T2, T3> b)
        {
            a.action -= b;
            a.action += b;
            return a;
        }
    }
}
