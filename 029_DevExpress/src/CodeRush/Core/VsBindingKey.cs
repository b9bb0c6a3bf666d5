/*
 * Parses one key of a binding, such as "Ctrl+Shift+K", into Alt, Ctrl and Shift flags plus the
 * remaining key name. It can print the key back out and check it against a ShortcutBase, using
 * VsBindingKeyTranslator to convert between Visual Studio key names and the names used elsewhere.
 */
#region Using Directives

using System;

#endregion

namespace DevExpress.CodeRush.Core
{
    public class VsBindingKey
    {
        private const string STR_KeySeparator = ",";
        private const string STR_Alt = "alt";
        private const string STR_Ctrl = "ctrl";
        private const string STR_Shift = "shift";
        private const string STR_ModifierSeparator = "+";

        private bool _Alt;
        private bool _Ctrl;
        private bool _Shift;
        private string _Key;

        public VsBindingKey(string keyString)
        {
            Initialize(keyString);
        }

        private void Initialize(string keyString)
        {
            // keyString must not be null; leading spaces, such as the one after a binding's comma,
            // are dropped.
            keyString = keyString.TrimStart();

            string lowerKeyString = keyString.ToLower();

            // Matching runs on the lowercased copy and removes text from both copies at the same
            // place, so the key keeps its original case. For "Ctrl+Shift+K", Ctrl removes "Ctrl+"
            // to leave "Shift+K", and Shift then leaves "K".
            _Alt = HasModifier(STR_Alt + STR_ModifierSeparator, ref keyString, ref lowerKeyString);
            _Ctrl = HasModifier(STR_Ctrl + STR_ModifierSeparator, ref keyString, ref lowerKeyString);
            _Shift = HasModifier(STR_Shift + STR_ModifierSeparator, ref keyString, ref lowerKeyString);

            _Key = keyString;
        }

        private bool HasModifier(string modifier, ref string keyString, ref string lowerKeyString)
        {
            bool hasModifier = false;
            // The modifier is found anywhere in the string, and only its first occurrence is
            // removed.
            int modifierPos = lowerKeyString.IndexOf(modifier);

            hasModifier = (modifierPos >= 0);
            if (hasModifier)
            {
                keyString = keyString.Remove(modifierPos, modifier.Length);
                lowerKeyString = lowerKeyString.Remove(modifierPos, modifier.Length);
            }

            return hasModifier;
        }

        public override string ToString()
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            // The output order is always Ctrl, Alt, Shift, whatever order the input had.
            if(Ctrl)
                result.Append("Ctrl+");
            if(Alt)
                result.Append("Alt+");
            if(Shift)
                result.Append("Shift+");
            result.Append(VsBindingKeyTranslator.FromVSName(this.Key));
            return result.ToString();
        }

        public override bool Equals(object obj)
        {
            VsBindingKey key = obj as VsBindingKey;
            if(key == null)
                return base.Equals(obj);

            return (this.Alt == key.Alt) && (this.Ctrl == key.Ctrl) &&
                (this.Shift == key.Shift) && (this.Key == key.Key);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public bool Conflicts(ShortcutBase key)
        {
            // A null key, or one with both code and state zero, never conflicts.
            if (key == null || (key.KeyCode == 0 && key.KeyState == 0))
                return false;
            string name = CodeRush.Key.GetName(key.KeyState, key.KeyCode, false, false, false);
            // All three modifier flags must match exactly. The key names are compared ignoring
            // case after translating the Visual Studio name, so "PgUp" matches "page up".
            return (key.Ctrl == Ctrl) && (key.Alt == Alt) && (key.Shift == Shift) &&
                (string.Compare(name, VsBindingKeyTranslator.FromVSName(this.Key), true) == 0);
        }

        public bool Alt { get { return _Alt; } }
        public bool Ctrl { get { return _Ctrl; } }
        public bool Shift { get { return _Shift; } }
        public string Key { get { return _Key; } }
    }
}
