/*
 * Calls a public parameterless method, or reads a public property, by name through reflection. On
 * any exception it logs the error and returns null or the default value.
 */
namespace DevExpress.Notifications {
    using System;
    using System.Reflection;

    public static class ReflectionUtils {
        public static TResult CallMethod<TResult>(object instance, string method) where TResult : class {
            try {
                Type t = instance.GetType();
                // An overloaded name makes GetMethod throw AmbiguousMatchException, which is
                // logged and gives null; a method that needs arguments throws on Invoke and is
                // handled the same way.
                MethodInfo mi = t.GetMethod(method);
                if(mi == null)
                    return null;
                object result = mi.Invoke(instance, null);
                // A result of the wrong type gives null without being logged.
                return result as TResult;
            } catch(Exception e) {
                Log.SendException(e);
                return null;
            }
        }
        public static TResult GetPropertyValue<TResult>(object instance, string propertyName) {
            try {
                Type t = instance.GetType();
                PropertyInfo pi = t.GetProperty(propertyName);
                if(pi == null)
                    return default(TResult);
                object result = pi.GetValue(instance, null);
                if(result == null)
                    return default(TResult);
                // Unboxing needs the exact type: an int property read as long throws
                // InvalidCastException, which is logged, and the default value is returned.
                return (TResult)result;
            }
            catch(Exception e) {
                Log.SendException(e);
                return default(TResult);
            }
        }
    }
}
