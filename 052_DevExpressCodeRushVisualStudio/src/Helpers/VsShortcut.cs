/*
 * Represents one Visual Studio key binding for a command, parsed from a binding string such as
 * scope::chord or scope::chord, chord. The constructor keeps the raw string with the command's
 * name, GUID and ID. It splits the string into an optional scope name and one or two VsBindingKey
 * chords. Equality and hashing are based on the command name and the parsed chords, which lets
 * VsBindingList skip duplicates. The Keys property converts the chords into a flat array of
 * Windows Forms key values, and IsAvailable asks the running DTE whether the command can be used
 * now.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System.Windows.Forms;

namespace DevExpress.CodeRush.VisualStudio.Helpers
{
    public class VsShortcut
    {
        #region Fields
        private const string STR_ScopeSeparator = "::";
        private const string STR_KeySeparator = ",";

        private string _Binding;
        private string _CommandName;
        private string _ScopeName;
        private VsBindingKey _FirstKey;
        private VsBindingKey _SecondKey;
        private string _CommandGuid;
        private int _CommandId;
        #endregion

        #region Ctor
        public VsShortcut(string binding, string commandName, string commandGuid, int commandId)
        {
            _Binding = binding;
            _CommandName = commandName;
            _CommandGuid = commandGuid;
            _CommandId = commandId;
            // Parsing happens once, here; Binding keeps the unparsed text and the chords are never
            // reparsed.
            Initialize(binding);
        }
        #endregion

        #region Initialize
        private void Initialize(string binding)
        {
            // An empty or null binding leaves the scope and both chords null.
            if (string.IsNullOrEmpty(binding))
            {
                return;
            }

            int scopeSeparatorIndex = binding.IndexOf(VsShortcut.STR_ScopeSeparator);
            // The scope is taken only when :: appears after at least one character; a string
            // starting with :: keeps it as part of the chord text.
            if (scopeSeparatorIndex > 0)
            {
                _ScopeName = binding.Substring(0, scopeSeparatorIndex);
                // Example: "Text Editor::Ctrl+K, Ctrl+C" gives the scope "Text Editor" and leaves
                // "Ctrl+K, Ctrl+C".
                binding = binding.Remove(0, scopeSeparatorIndex + VsShortcut.STR_ScopeSeparator.Length);
            }

            string firstKey = "";
            string secondKey = "";
            // The split is at the first comma, and the second part keeps its leading space, which
            // VsBindingKey trims. Continuing the example, the chords are "Ctrl+K" and " Ctrl+C".
            int keySeparatorIndex = binding.IndexOf(VsShortcut.STR_KeySeparator);
            // A comma at index 0 is not treated as a separator, so the whole string becomes the
            // first chord.
            if (keySeparatorIndex > 0)
            {
                firstKey = binding.Substring(0, keySeparatorIndex);
                secondKey = binding.Substring(keySeparatorIndex + VsShortcut.STR_KeySeparator.Length);
            }
            else
            {
                firstKey = binding;
            }
            if (!string.IsNullOrEmpty(firstKey))
            {   
                _FirstKey = new VsBindingKey(firstKey);
            }
            if (!string.IsNullOrEmpty(secondKey))
            {
                _SecondKey = new VsBindingKey(secondKey);
            }
        }
        #endregion

        #region Overrides
        public override string ToString()
        {
            if (_SecondKey == null)
            {
                return _FirstKey.ToString();
            }
            else
            {
                // Two-chord output joins the chords with a comma and a space, as in Ctrl+K,
                // Ctrl+C.
                return _FirstKey + VsShortcut.STR_KeySeparator + " " + _SecondKey;
            }
        }

        /// <summary>
        /// Arguments that are not VsShortcut fall back to the base reference equality. Otherwise
        /// the command names must be equal, and each chord is compared only when both sides have
        /// it. So a one-chord and a two-chord binding of the same command with the same first chord
        /// count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            VsShortcut shortcut = obj as VsShortcut;
            if (shortcut == null)
            {
                return base.Equals(obj);
            }

            if (this.CommandName != shortcut.CommandName)
            {
                return false;
            }
            // Keys are compared by their modifiers and key value, so separately parsed keys match.
            if ((this.FirstKey != null) && (shortcut.FirstKey != null) && !KeysMatch(this.FirstKey, shortcut.FirstKey))
            {
                return false;
            }
            if ((this.SecondKey != null) && (shortcut.SecondKey != null) && !KeysMatch(this.SecondKey, shortcut.SecondKey))
            {
                return false;
            }
            return true;
        }
        
        private static bool KeysMatch(VsBindingKey a, VsBindingKey b)
        {
            // Key names are compared exactly, including case.
            return a.Ctrl == b.Ctrl && a.Shift == b.Shift && a.Alt == b.Alt && object.Equals(a.Key, b.Key);
        }

        /// <summary>
        /// Hashing on the command name alone stays consistent with Equals, which requires equal
        /// names.
        /// </summary>
        public override int GetHashCode()
        {
            return this.CommandName == null ? 0 : this.CommandName.GetHashCode();
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Each chord contributes its modifiers, in the order Control, Shift, Alt, followed by its
        /// key, all in one flat array; for example, Ctrl+K, Ctrl+C gives Control, K, Control, C.
        /// The key name first passes through VsShortcutKeyTranslator, so Left Arrow is parsed as
        /// Left.
        /// </summary>
        public Keys[] Keys
        {
            get
            {
                List<Keys> result = new List<Keys>();
                foreach (VsBindingKey key in new VsBindingKey[] { _FirstKey, _SecondKey })
                {
                    if (key != null)
                    {
                        #region Convert key to Keys's enumeration value
                        if (key.Ctrl)
                        {
                            result.Add(System.Windows.Forms.Keys.Control);
                        }
                        if (key.Shift)
                        {
                            result.Add(System.Windows.Forms.Keys.Shift);
                        }
                        if (key.Alt)
                        {
                            result.Add(System.Windows.Forms.Keys.Alt);
                        }

                        object objKeyValue = System.Enum.Parse(typeof(System.Windows.Forms.Keys), VsShortcutKeyTranslator.Translate(key.Key));
                        if (objKeyValue is System.Windows.Forms.Keys)
                        {
                            result.Add((System.Windows.Forms.Keys)objKeyValue);
                        }
                        #endregion
                    }
                }
                return result.ToArray();
            }
        }

        public string Binding
        {
            get { return _Binding; }
        }

        public string CommandName
        {
            get { return _CommandName; }
        }

        public string ScopeName
        {
            get { return _ScopeName; }
        }

        public VsBindingKey FirstKey
        {
            get { return _FirstKey; }
        }

        public VsBindingKey SecondKey
        {
            get { return _SecondKey; }
        }

        public string CommandGuid
        {
            get { return _CommandGuid; }
        }

        public int CommandId
        {
            get { return _CommandId; }
        }

        public bool IsAvailable
        {
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(this.CommandName))
                    {
                        return false;
                    }
                    // Looks up the global DTE on every read. Any failure, including a missing DTE
                    // or an unknown command, yields false, because the catch swallows every
                    // exception.
                    EnvDTE.DTE dte = ServiceProvider.GlobalProvider.GetService(typeof(SDTE)) as EnvDTE.DTE;
                    return dte.Commands.Item(this.CommandName, -1).IsAvailable;
                }
                catch
                {
                    return false;
                }
            }
        }
        #endregion

    }
}
