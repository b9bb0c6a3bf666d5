using System;
using System.Collections.Generic;
using System.Reflection;

namespace DevExpress.CodeRush.Core.Testing {
  /// <summary>
  /// Provides a set of methods for reflection.
  /// </summary>
  public static class ReflectionHelper {
    /// <summary>
    /// Returns null when no attribute matches by short or full name.
    /// </summary>
    public static Type FindAttributeType(MethodInfo method, string attrName) {
      if (method == null || string.IsNullOrEmpty(attrName))
        return null;
      Attribute attr = FindAttribute(method, attrName);
      if (attr != null)
        return attr.GetType();
      return null;
    }

    /// <summary>
    /// A match on either the short or the full type name counts, e.g. "TestAttribute" or
    /// "Ns.TestAttribute". Inherited attributes are included, and an exception while reading them
    /// gives null.
    /// </summary>
    public static Attribute FindAttribute(MethodInfo method, string attrName) {
      if (method == null || string.IsNullOrEmpty(attrName))
        return null;
      try {
        foreach (Attribute item in method.GetCustomAttributes(true)) {
          if (item == null)
            continue;
          Type type = item.GetType();
          if (type == null)
            continue;
          if (type.Name == attrName || type.FullName == attrName)
            return item;
        }
      } catch { }
      return null;
    }

    /// <summary>
    /// Returns the value of the object's specified property.
    /// </summary>
    /// <typeparam name="T">The property's value expected type.</typeparam>
    /// <param name="obj">An object which has the specified property.</param>
    /// <param name="name">The name of the property whose value is going to be returned.</param>
    /// <returns>The property's value.</returns>
    public static T GetPropertyValue<T>(object obj, string name) {
      // A value of another type gives default(T), not an exception. For value types that default
      // cannot be told apart from a real zero or false.
      object result = GetPropertyValue(obj, name);
      if (result == null)
        return default(T);
      if (result is T)
        return (T)result;
      return default(T);
    }
    /// <summary>
    /// Returns the value of the object's specified property.
    /// </summary>
    /// <param name="obj">An object which has the specified property.</param>
    /// <param name="name">The name of the property whose value is going to be returned.</param>
    /// <returns>The property's value.</returns>
    public static object GetPropertyValue(object obj, string name) {
      if (obj == null || string.IsNullOrEmpty(name))
        return null;
      // A Type argument returns null, so static properties cannot be read this way; only public
      // instance properties are looked up.
      Type type = obj as Type;
      if (type != null)
        return null;
      type = obj.GetType();
      PropertyInfo prop = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
      if (prop == null)
        return null;
      return prop.GetValue(obj, null);
    }

    public static object CreateInstance(string assemlyFullName, string fullTypeName) {
      if (string.IsNullOrEmpty(assemlyFullName) || string.IsNullOrEmpty(fullTypeName))
        return null;
      // Loads the assembly by display name into the current domain and unwraps the object. Load or
      // creation failures propagate to the caller.
      return AppDomain.CurrentDomain.CreateInstanceAndUnwrap(assemlyFullName, fullTypeName);
    }
    public static MethodInfo GetMethodInfo(string typeFullName, string methodName, string[] paramTypes) {
      if (string.IsNullOrEmpty(typeFullName) || string.IsNullOrEmpty(methodName) || paramTypes == null)
        return null;
      // Type.GetType needs an assembly-qualified name unless the type lives in the calling
      // assembly or mscorlib; otherwise it gives null, and so does this method.
      return GetMethodInfo(Type.GetType(typeFullName), methodName, paramTypes);
    }
    /// <summary>
    /// Searches for the method with the specified name and the set of parameters.
    /// </summary>
    /// <param name="instance">An object which may contains the desired method.</param>
    /// <param name="methodName">The name of the method to be searched for.</param>
    /// <param name="paramTypes">The array of parameter type full names.</param>
    /// <returns>The found method, or null.</returns>
    public static MethodInfo GetMethodInfo(object instance, string methodName, string[] paramTypes) {
      if (instance == null || string.IsNullOrEmpty(methodName) || paramTypes == null)
        return null;
      return GetMethodInfo(instance.GetType(), methodName, paramTypes);
    }
    /// <summary>
    /// Searches for the method with the specified name and the set of parameters in the specified type.
    /// </summary>
    /// <param name="type">A Type instance in which the desired method can be found.</param>
    /// <param name="methodName">The name of the method to be searched for.</param>
    /// <param name="paramTypes">The array of parameter type full names.</param>
    /// <returns>The found method, or null.</returns>
    public static MethodInfo GetMethodInfo(Type type, string methodName, string[] paramTypes) {
      if (type == null || string.IsNullOrEmpty(methodName) || paramTypes == null)
        return null;
      // Static and non-public methods are included, but private methods of base types are not.
      // Overloads are told apart by exact parameter type full names, e.g. new[] { "System.String",
      // "System.Int32" }.
      MethodInfo[] methods = type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
      if (methods == null || methods.Length == 0)
        return null;
      foreach (MethodInfo method in methods) {
        if (method.Name != methodName)
          continue;
        ParameterInfo[] paramsInfo = method.GetParameters();
        if (paramsInfo.Length != paramTypes.Length)
          continue;
        if (paramsInfo.Length == 0)
          return method;
        bool comparableSign = true;
        for (int i = 0; i < paramsInfo.Length; i++) {
          // Generic parameter types have a null FullName, so methods using them never match.
          if (paramsInfo[i].ParameterType.FullName != paramTypes[i]) {
            comparableSign = false;
            break;
          }
        }
        if (comparableSign)
          return method;
      }
      return null;
    }
    public static MethodInfo GetMethodWithAttribute(object instance, string attrFullName, bool searchInBaseTypes) {
      if (instance == null || string.IsNullOrEmpty(attrFullName))
        return null;
      return GetMethodWithAttribute(instance.GetType(), attrFullName, searchInBaseTypes);
    }
    /// <summary>
    /// Returns the first matching method in GetMethods order, which is unspecified. Inherited
    /// public and protected methods are already covered, so the base walk adds private ones; it
    /// runs only when nothing matched and stops before System.Object.
    /// </summary>
    public static MethodInfo GetMethodWithAttribute(Type type, string attrFullName, bool searchInBaseTypes) {
      if (type == null || string.IsNullOrEmpty(attrFullName))
        return null;
      MethodInfo[] methods = type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
      if (methods == null || methods.Length == 0)
        return null;
      foreach (MethodInfo method in methods) {
        if (MethodContainsAttribute(method, attrFullName))
          return method;
      }
      if (!searchInBaseTypes)
        return null;
      Type baseType = type.BaseType;
      if (baseType == null || baseType.FullName == "System.Object")
        return null;
      return GetMethodWithAttribute(baseType, attrFullName, searchInBaseTypes);
    }
    public static MethodInfo[] GetAllMethodsWithAttribute(object instance, string attrFullName) {
      if (instance == null || string.IsNullOrEmpty(attrFullName))
        return null;
      return GetAllMethodsWithAttribute(instance.GetType(), attrFullName);
    }
    /// <summary>
    /// Gives an empty array when no method matches, but null when the type has no methods or an
    /// argument is missing.
    /// </summary>
    public static MethodInfo[] GetAllMethodsWithAttribute(Type type, string attrFullName) {
      if (type == null || string.IsNullOrEmpty(attrFullName))
        return null;
      MethodInfo[] methods = type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
      if (methods == null || methods.Length == 0)
        return null;
      List<MethodInfo> res = new List<MethodInfo>();
      foreach (MethodInfo method in methods) {
        if (MethodContainsAttribute(method, attrFullName))
          res.Add(method);
      }
      return res.ToArray();
    }
    public static bool MethodContainsAttribute(MemberInfo member, string attrFullName) {
      return MemberContainsAttribute(member, attrFullName);
    }
    public static bool MemberContainsAttribute(MemberInfo member, string attrFullName) {
      return GetAttribute(member, attrFullName) != null;
    }
    /// <summary>
    /// Unlike FindAttribute, only the full type name matches here. Inherited attributes are
    /// included, and read errors give null.
    /// </summary>
    public static Attribute GetAttribute(ICustomAttributeProvider member, string attrFullName) {
      if (member == null || string.IsNullOrEmpty(attrFullName))
        return null;
      try {
        object[] attributes = member.GetCustomAttributes(true);
        if (attributes == null || attributes.Length == 0)
          return null;
        foreach (Attribute item in attributes) {
          Type type = item.GetType();
          if (type == null)
            continue;
          if (type.FullName == attrFullName)
            return item;
        }
      } catch { }
      return null;
    }
  }
}
