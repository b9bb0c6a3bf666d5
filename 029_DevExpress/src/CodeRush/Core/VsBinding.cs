/*
 * Parses a Visual Studio binding string into an optional scope name and one or two keys, using the
 * "::" and "," separators. It also compares bindings and asks the environment whether the bound
 * command is available. HasConflicts checks shortcuts against the parsed keys; equality and hash
 * code center on the command name.
 */
#region Using Directives

using System;
using System.Collections.Generic;

#endregion using Directives

namespace DevExpress.CodeRush.Core
{
    public class VsBinding
    {
        private const string STR_ScopeSeparator = "::";
        private const string STR_KeySeparator = ",";

        private string _Binding;
        private string _CommandName;
        private string _ScopeName;
        private VsBindingKey _FirstKey;
        private VsBindingKey _SecondKey;

        public VsBinding(string binding, string commandName)
        {
            _Binding = binding;
            _CommandName = commandName;
            Initialize();
        }

        private void Initialize()
        {
            // A null or empty binding leaves the scope and both keys null.
            if (string.IsNullOrEmpty(_Binding))
                return;

            string keysPortion = _Binding;

            int scopeSeparatorPos = keysPortion.IndexOf(STR_ScopeSeparator);
            // Only a separator after at least one character counts as a scope. For example, "Text
            // Editor::Ctrl+K, Ctrl+C" gives scope "Text Editor" and keys "Ctrl+K, Ctrl+C".
            if (scopeSeparatorPos > 0)
            {
                _ScopeName = keysPortion.Substring(0, scopeSeparatorPos);
                keysPortion = keysPortion.Remove(0, scopeSeparatorPos + STR_ScopeSeparator.Length);
            }

            string keyAsString1 = string.Empty;
            string keyAsString2 = string.Empty;
            int keySeparatorPos = keysPortion.IndexOf(STR_KeySeparator);
            // The first comma splits the two keys. The text after it keeps its leading space,
            // which VsBindingKey trims. A comma at position 0 is not a separator, so a binding of
            // just "," becomes a first key of ",".
            if (keySeparatorPos > 0)
            {
                keyAsString1 = keysPortion.Substring(0, keySeparatorPos);
                keyAsString2 = keysPortion.Substring(keySeparatorPos + STR_KeySeparator.Length);
            }
            else
                keyAsString1 = keysPortion;

            if (!string.IsNullOrEmpty(keyAsString1))
                _FirstKey = new VsBindingKey(keyAsString1);
            if (!string.IsNullOrEmpty(keyAsString2))
                _SecondKey = new VsBindingKey(keyAsString2);
        }

        public bool HasConflicts(ShortcutBase firstKey, ShortcutBase secondKey)
        {
            // A one-key binding conflicts when its key matches firstKey. A two-key binding also
            // needs its second key to match secondKey.
            if (SecondKey == null)
                return (FirstKey != null) && FirstKey.Conflicts(firstKey);
            else
                return (FirstKey != null) && FirstKey.Conflicts(firstKey) &&
                    (SecondKey != null) && SecondKey.Conflicts(secondKey);
        }

        public override bool Equals(object obj)
        {
            VsBinding binding = obj as VsBinding;
            if(binding == null)
                return base.Equals(obj);

            // The command name must match. Keys are compared only when both sides have them, so a
            // binding missing a key still equals one that has it.
            if(CommandName != binding.CommandName)
                return false;
            if(FirstKey != null && binding.FirstKey != null && !FirstKey.Equals(binding.FirstKey))
                return false;
            if(SecondKey != null && binding.SecondKey != null && !SecondKey.Equals(binding.SecondKey))
                return false;

            return true;
        }

        public override string ToString()
        {
            return CommandName;
        }

        public override int GetHashCode()
        {
            // Hashing only the command name stays consistent with Equals, which always requires
            // equal command names.
            return CommandName == null ? 0 : CommandName.GetHashCode();
        }

        public string Binding { get { return _Binding; } }
        public string CommandName { get { return _CommandName; } }
        public string ScopeName { get { return _ScopeName; } }
        public VsBindingKey FirstKey { get { return _FirstKey; } }
        public VsBindingKey SecondKey { get { return _SecondKey; } }
        public bool IsAvailable
        {
            get
            {
                // Any failure, including an unknown command name, is reported as not available.
                try
                {
                    EnvDTE.DTE appObj = CodeRush.ApplicationObject;
                    EnvDTE.Command command = appObj.Commands.Item(CommandName, -1);
                    return command.IsAvailable;
                }
                catch { return false; }
            }
        }
    }
}
