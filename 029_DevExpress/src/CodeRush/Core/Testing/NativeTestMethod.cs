/*
 * Describes a test method by declaring type, name, parameter values and parameter type names, with
 * an optional native key and categories. Equality matches on type and method name, then either the
 * native keys or the parameter lists, while the hash uses type and name only. Static helpers build
 * a display name with an argument list, split argument values back out of one, and find parameter
 * types through reflection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace DevExpress.CodeRush.Core.Testing {
  [Serializable]
  public class NativeTestMethod {
    /// <summary>
    /// Backing list shared by Category and Categories; it stays null until a category is set.
    /// </summary>
    List<string> _Categories;

    public string Name { get; set; }
    public string TypeFullName { get; set; }
    public string Description { get; set; }
    public string[] Parameters { get; set; }
    public string[] ParametersTypes { get; set; }
    public string NativeKey { get; set; }
    public bool Explicit { get; set; }
    public bool ForceDinamic { get; set; }

    public NativeTestMethod(string typeFullName, string name) {
      TypeFullName = typeFullName;
      Name = name;
    }
    public NativeTestMethod(string typeFullName, string name, string[] parameters, string[] paramTypes) : this(typeFullName, name) {
      Parameters = parameters;
      ParametersTypes = paramTypes;
    }

    public static bool operator ==(NativeTestMethod left, NativeTestMethod right) {
      if ((object)left == null)
        return (object)right == null;
      return left.Equals(right);
    }
    public static bool operator !=(NativeTestMethod left, NativeTestMethod right) {
      return !(left == right);
    }
    /// <summary>
    /// Objects that are not a NativeTestMethod fall back to reference equality.
    /// </summary>
    public override bool Equals(object obj) {
      if (obj is NativeTestMethod)
        return this.Equals((NativeTestMethod)obj);
      return base.Equals(obj);
    }
    public bool Equals(NativeTestMethod test) {
      // This goes through the overloaded operator, which casts to object, so it does not recurse.
      if (test == null)
        return false;
      if (string.Compare(TypeFullName, test.TypeFullName) != 0)
        return false;
      if (string.Compare(Name, test.Name) != 0)
        return false;
      // When both sides carry a native key, the key alone decides; parameters are then ignored.
      if (!string.IsNullOrEmpty(this.NativeKey) && !string.IsNullOrEmpty(test.NativeKey)) {
        return string.Compare(this.NativeKey, test.NativeKey) == 0;
      }
      // Parameter types are checked only when this instance has them, so a null here matches any
      // types on the other side.
      if (ParametersTypes != null) {
        if (test.ParametersTypes == null || ParametersTypes.Length != test.ParametersTypes.Length)
          return false;
        for (int i = 0; i < ParametersTypes.Length; i++) {
          if (string.Compare(ParametersTypes[i], test.ParametersTypes[i]) != 0)
            return false;
        }
      }
      if (Parameters != null) {
        if (test.Parameters == null || Parameters.Length != test.Parameters.Length)
          return false;
        for (int i = 0; i < Parameters.Length; i++) {
          if (string.Compare(Parameters[i], test.Parameters[i]) != 0)
            return false;
        }
      }
      else {
        // With no parameters here, the other side must have none: null or an empty array.
        return (test.Parameters == null || test.Parameters.Length == 0);
      }
      return true;
    }
    public override int GetHashCode() {
      // Only type and name feed the hash, which Equals always requires to match. The value is
      // hash(TypeFullName) * 31 + hash(Name), with a null counting as 0 and overflow wrapping.
      int hash = TypeFullName == null ? 0 : StringComparer.CurrentCulture.GetHashCode(TypeFullName);
      return unchecked(hash * 31 + (Name == null ? 0 : StringComparer.CurrentCulture.GetHashCode(Name)));
    }
    public override string ToString() {
      if (string.IsNullOrEmpty(Name))
        return base.ToString();
      if (string.IsNullOrEmpty(TypeFullName))
        return this.Name;
      return GetDisplayedName(string.Format("{0}.{1}", this.TypeFullName, this.Name), ParametersTypes, Parameters);
    }
      
    public static string GetDisplayedName(string name, string[] parametersTypes, string[] parameters) {
      // A name that already holds "(" is taken as already formatted and returned unchanged.
      int lb = name.IndexOf("(");
      if (lb >= 0)
        return name;
      if (parameters == null || parameters.Length == 0) {
        // When there are no values but types exist, no parentheses are added at all.
        if (parametersTypes == null || parametersTypes.Length == 0)
          name += "()";
      }
      else {
        // Example: "Ns.T.M" with values {"1","2"} gives "Ns.T.M(1,2)".
        string pars = string.Join(",", parameters);
        name += "(" + pars + ")";
      }
      return name;
    }
    public static string[] GetParamValues(string testName) {
      int lb = testName.IndexOf('(');
      if (lb < 0)
        return null;
      // Assumes the closing ")" is the last character and drops it. "M(1, 2)" gives "1, 2", which
      // splits and trims to {"1","2"}; "M()" gives a single empty string.
      string parsLine = testName.Substring(lb + 1, testName.Length - lb - 2);
      testName = testName.Remove(lb);
      string[] parts = parsLine.Split(new string[] { "," }, StringSplitOptions.None);
      for (int i = 0; i < parts.Length; i++) {
        parts[i] = parts[i].Trim();
      }
      return parts;
    }
    public static string[] GetParamTypes(Assembly assembly, string typeFullName, string methodName, int paramCount) {
      Type[] types = GetParamTypeObjects(assembly, typeFullName, methodName, paramCount);
      if (types == null)
        return null;
      int len = types.Length;
      List<string> paramNames = new List<string>();
      for (int i = 0; i < len; i++) {
        paramNames.Add(types[i].FullName);
      }
      return paramNames.ToArray();
    }
    public static Type[] GetParamTypeObjects(Assembly assembly, string typeFullName, string methodName, int paramCount) {
      // A count of zero or less yields null, so parameterless methods never produce types.
      if (assembly == null || string.IsNullOrEmpty(typeFullName) || string.IsNullOrEmpty(methodName) || paramCount <= 0)
        return null;
      Type type = assembly.GetType(typeFullName);
      if (type == null)
        return null;
      // GetMethods lists public methods only, and the first one with this name and parameter count
      // wins, so overloads of equal count are not told apart.
      foreach (MethodInfo mi in type.GetMethods()) {
        if (mi.Name == methodName) {
          ParameterInfo[] pars = mi.GetParameters();
          if (pars != null && pars.Length == paramCount) {
            List<Type> result = new List<Type>();
            foreach (ParameterInfo p in pars) {
              result.Add(p.ParameterType);
            }
            return result.ToArray();
          }
        }
      }
      return null;
    }
    [Obsolete("Use Cetegories property.")]
    public string Category { 
      // Reads the first category, or null when there are none.
      get { return _Categories == null || _Categories.Count == 0 ? null : _Categories[0]; } 
      set {
        // Setting null clears every category, not just the first.
        if (value == null) {
          _Categories = null;
          return;
        }
        // Adds the value only if it is not already present, so repeated sets do not create
        // duplicates.
        if (_Categories == null)
          _Categories = new List<string>();
        else if (_Categories.Contains(value))
          return;
        _Categories.Add(value);
      }
    }
    public IEnumerable<string> Categories {
      // Returns the internal list itself, not a copy.
      get { return _Categories; }
      set { 
        if (value == null) {
          _Categories = null;
          return;
        }
        // Copies the given sequence, so later changes to the caller's collection do not affect
        // this list.
        _Categories = new List<string>(value);
      }
    }
  }
}
