/*
 * Read access to shortcut bindings. Action and command names map to key names. Bindings can be
 * fetched as name/value pairs per command, or as ICommandKeyBinding objects filtered by a
 * predicate, by context or by command name. They can also be fetched all at once. Updated is a
 * plain EventHandler event that subscribers attach to.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Interface that enables working with CodeRush shortcuts programmatically.
  /// </summary>
  public interface IShortcutEngine {
    /// <summary>
    /// Returns all shortcuts bound to the particular action.
    /// </summary>
    string[] ActionToKeyNames(string actionName);

    /// <summary>
    /// Obsolete!
    /// </summary>
    [Obsolete("Use IShortcutEngine.ActionToKeyNames")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    StringCollection CommandToKeyNames(string commandName);
    NameValueCollection GetAllBindings(string command);
    /// <summary>
    /// The predicate overload selects bindings by any test the caller supplies rather than by a
    /// command name.
    /// </summary>
    IEnumerable<ICommandKeyBinding> GetAllBindings(Predicate<ICommandKeyBinding> check);
    NameValueCollection GetAllContextMatchBindings(string command);
    IEnumerable<ICommandKeyBinding> GetAllContextAvailableBindings(string command);
    [EditorBrowsable(EditorBrowsableState.Never)]
    List<ICommandKeyBinding> GetByCommandName(string name);
    [EditorBrowsable(EditorBrowsableState.Never)]
    List<ICommandKeyBinding> GetByDisplayCommandName(string name);
    [EditorBrowsable(EditorBrowsableState.Never)]
    List<ICommandKeyBinding> GetAllBindingsInContext();
    ICommandKeyBinding[] GetAllBindings();
    /// <summary>
    /// The ignoreCase flag governs how the command and parameters strings are compared.
    /// </summary>
    bool HasEnabledShortcut(string command, string parameters, bool ignoreCase);
    event EventHandler Updated;
  }
}
