// Stand-in for Unity's Java bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaException): the
// plumbing of the device stand-in. Calls on a class go to the handler a device registered for that
// class name with AndroidJavaClass.RegisterDevice(className, (member, args) => result) — the member is
// the method name, or the field name for GetStatic. A class nobody registered throws
// AndroidJavaException (java.lang.ClassNotFoundException) at the call, so a missing device shows.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public class AndroidJavaObject
    {
        private readonly string _className;

        internal AndroidJavaObject(string className) { _className = className; }

        private object Dispatch(string member, object[] args)
        {
            Func<string, object[], object> device = AndroidJavaClass.DeviceFor(_className);
            if (device == null) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + _className + " (no device stand-in registered; member " + member + ")");
            return device(member, args ?? new object[0]);
        }

        private static T Cast<T>(object value)
        {
            if (value == null) return default(T);
            if (value is T t) return t;
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        public void CallStatic(string methodName, params object[] args) { Dispatch(methodName, args); }

        public T CallStatic<T>(string methodName, params object[] args) { return Cast<T>(Dispatch(methodName, args)); }

        public T GetStatic<T>(string fieldName) { return Cast<T>(Dispatch(fieldName, new object[0])); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        private static readonly Dictionary<string, Func<string, object[], object>> _devices = new Dictionary<string, Func<string, object[], object>>();

        public AndroidJavaClass(string className) : base(className) { }

        /// <summary>The device stand-in answers calls on className: (method or field name, args) → result. Null removes it.</summary>
        public static void RegisterDevice(string className, Func<string, object[], object> handler)
        {
            lock (_devices)
            {
                if (handler == null) _devices.Remove(className);
                else _devices[className] = handler;
            }
        }

        internal static Func<string, object[], object> DeviceFor(string className)
        {
            lock (_devices) return _devices.TryGetValue(className, out var h) ? h : null;
        }
    }
}
