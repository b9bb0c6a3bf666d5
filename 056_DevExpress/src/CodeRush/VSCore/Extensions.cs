/*
 * Reads Visual Studio extension-manager objects through reflection, so their types are never
 * referenced at compile time. VsExtensionManagerImpl invokes methods on the wrapped manager by
 * name and turns each returned object into a VsInstalledExtension. That object copies the header
 * fields, install path, state and content list when it is constructed, and
 * VsInstalledExtensionContent does the same for each content entry. Property and method lookups
 * that fail are logged and yield default or null values.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Diagnostics.General;
using System.Reflection;
using Microsoft.VisualStudio.Shell.Interop;
using System.Collections;
using Microsoft;

namespace DevExpress.CodeRush.VSCore {
  public class VsInstalledExtensionContent {
    private string _ContentTypeName;
    private string _RelativePath;

    /// <summary>
    /// Any failure, such as a null object, a missing property or a value of another type, is logged
    /// and yields default(T); the extension class's helper behaves the same way.
    /// </summary>
    private T GetPropertyValue<T>(object obj, string propertyName) {
      try {
        Type type = obj.GetType();
        PropertyInfo info = type.GetProperty(propertyName);
        object result = info.GetValue(obj, null);
        return (T)result;
      }
      catch (Exception e) {
        Log.SendException(e);
        return default(T);
      }
    }
    public VsInstalledExtensionContent(object obj) {
      _ContentTypeName = GetPropertyValue<string>(obj, "ContentTypeName");
      _RelativePath = GetPropertyValue<string>(obj, "RelativePath");
    }
    public string ContentTypeName { get { return _ContentTypeName; } }
    public string RelativePath { get { return _RelativePath; } }
  }

  public class VsInstalledExtension {

    private object _Object;
    private string _Name;
    private string _Identifier;
    private string _Author;
    private Version _Version;
    private string _InstallPath;
    private VsInstalledExtensionState _State;
    private List<VsInstalledExtensionContent> _Content;

    public VsInstalledExtension(object obj) {
      _Object = obj;
      // If Header cannot be read it is null, and each of the four header reads below then logs and
      // falls back to its default.
      object header = GetPropertyValue<object>(_Object, "Header");
      _Name = GetPropertyValue<string>(header, "Name");
      _Identifier = GetPropertyValue<string>(header, "Identifier");
      _Author = GetPropertyValue<string>(header, "Author");
      _Version = GetPropertyValue<Version>(header, "Version");
      _InstallPath = GetPropertyValue<string>(_Object, "InstallPath");
      object state = GetPropertyValue<object>(_Object, "State");
      // The state's text must name a VsInstalledExtensionState member. A null state or an unknown
      // name throws out of the constructor, since neither is caught.
      _State = (VsInstalledExtensionState)Enum.Parse(typeof(VsInstalledExtensionState), state.ToString());
      _Content = GetContent(_Object);
    }

    private List<VsInstalledExtensionContent> GetContent(object obj) {
      List<VsInstalledExtensionContent> result = new List<VsInstalledExtensionContent>();
      // A missing Content property gives an empty list rather than null.
      IEnumerable content = GetPropertyValue<IEnumerable>(obj, "Content");
      if (content == null)
        return result;

      foreach (object item in content) {
        result.Add(new VsInstalledExtensionContent(item));
      }
      return result;
    }

    private T GetPropertyValue<T>(object obj, string propertyName) {
      try {
        Type type = obj.GetType();
        PropertyInfo info = type.GetProperty(propertyName);
        object result = info.GetValue(obj, null);
        return (T)result;
      } catch (Exception e) {
        Log.SendException(e);
        return default(T);
      }
    }

    public string Name { get { return _Name; } }
    public string Identifier { get { return _Identifier; } }
    public string Author { get { return _Author; } }
    public Version Version { get { return _Version; } }
    public string InstallPath { get { return _InstallPath; } }
    public VsInstalledExtensionState State { get { return _State; } }
    public IEnumerable<VsInstalledExtensionContent> Content { get { return _Content; } }
  }

  public class VsExtensionManagerImpl {
    object _Object;

    public VsExtensionManagerImpl(object obj) {
      _Object = obj;
    }

    /// <summary>
    /// A null sequence gives an empty list; null elements stay in it as null entries.
    /// </summary>
    private static IEnumerable<VsInstalledExtension> GetVsInstalledExtensions(IEnumerable extensions) {
      List<VsInstalledExtension> result = new List<VsInstalledExtension>();
      if (extensions == null)
        return result;

      foreach (object extensionObj in extensions) {
        result.Add(GetVsInstalledExtension(extensionObj));
      }

      return result;
    }

    private static VsInstalledExtension GetVsInstalledExtension(object extensionObj) {
      if (extensionObj == null)
        return null;

      return new VsInstalledExtension(extensionObj);
    }

    /// <summary>
    /// The method is looked up on obj's type and invoked on the wrapped object; a missing method or
    /// a failing call is logged and yields null.
    /// </summary>
    private object CallParameterLessMethod(object obj, string methodName) {
      try {
        Type type = obj.GetType();
        MethodInfo method = type.GetMethod(methodName, new Type[] { });

        object result = method.Invoke(_Object, null);
        return result;
      }
      catch (Exception e) {
        Log.SendException(e);
        return null;
      }
    }

    /// <summary>
    /// Parameter types come from the arguments' runtime types, so overloads are matched on those. A
    /// null argument leaves a null entry in the type array, which GetMethod rejects, so the call
    /// logs and returns null.
    /// </summary>
    private object CallMethod(object obj, string methodName, params object[] args) {
      try {
        Type type = obj.GetType();
        Type[] argsTypes = new Type[args.Length];
        for (int i = 0; i < args.Length; i++) {
          object arg = args[i];
          if (arg != null)
            argsTypes[i] = arg.GetType();
        }
        MethodInfo method = type.GetMethod(methodName, argsTypes);
        object result = method.Invoke(_Object, args);
        return result;
      }
      catch (Exception e) {
        Log.SendException(e);
        return null;
      }
    }

    /// <summary>
    /// Each of these lists is empty when the call fails or returns something that is not
    /// enumerable.
    /// </summary>
    public IEnumerable<VsInstalledExtension> GetInstalledExtensions() {
      IEnumerable result = CallParameterLessMethod(_Object, "GetInstalledExtensions") as IEnumerable;
      return GetVsInstalledExtensions(result);
    }

    public IEnumerable<VsInstalledExtension> GetEnabledExtensions() {
      IEnumerable result = CallParameterLessMethod(_Object, "GetEnabledExtensions") as IEnumerable;
      return GetVsInstalledExtensions(result);
    }

    /// <summary>
    /// Returns null when the lookup or the call fails, or when no extension is returned.
    /// </summary>
    public VsInstalledExtension GetInstalledExtension(string identifier) {
      object result = CallMethod(_Object, "GetInstalledExtension", identifier);
      return GetVsInstalledExtension(result);
      
    }
  }
}
