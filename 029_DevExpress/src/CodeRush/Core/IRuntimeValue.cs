using System;

namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Interface that enables access to runtime values exposed by debugger information.
  /// </summary>
  public interface IRuntimeValue {
    /// <summary>
    /// Variable name.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Fully qualified name.
    /// </summary>
    string FullName { get; }

    /// <summary>
    /// Variable type.
    /// </summary>
    string Type { get; }

    /// <summary>
    /// Variable type in clr format.
    /// </summary>
    string ClrType { get; }

    /// <summary>
    /// Declared variable type.
    /// </summary>
    string DeclaredType { get; }

    /// <summary>
    /// Declared variable type.
    /// </summary>
    string DeclaredClrType { get; }

    /// <summary>
    /// Primitive types (int, string, bool, etc) and other types supported by debugger hover tips.
    /// For example, if value is DateTime, the value will return UTC time in string format.
    /// </summary>
    string Value { get; }

    /// <summary>
    /// True if value is null.
    /// </summary>
    bool IsNull { get; }

    /// <summary>
    /// True if value is bool, and value is true.
    /// </summary>
    bool IsBooleanTrue { get; }

    /// <summary>
    /// True if value is bool, and value is false.
    /// </summary>
    bool IsBooleanFalse { get; }

    /// <summary>
    /// True if value is one of the supported types.
    /// </summary>
    bool IsMeaningful { get; }

    /// <summary>
    /// Finds a child variable with the given relative name.
    /// </summary>
    /// <param name="name">Name of the variable</param>
    /// <returns>IRuntimeValue object with the name of the given variable or null if such variable doesn't exisit.</returns>
    IRuntimeValue GetChildValue(string name);
  }
}
