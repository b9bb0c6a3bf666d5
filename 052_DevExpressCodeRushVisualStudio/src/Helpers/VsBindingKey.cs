/*
 * Parses one chord of a Visual Studio binding string into three modifier flags and the remaining
 * key name, and formats it back. Initialize strips each modifier prefix in turn with HasModifier.
 * It keeps an original-case and a lower-case copy of the text in step, so matching ignores case
 * while the key name keeps its case. ToString emits the modifiers in the fixed order Ctrl, Alt,
 * Shift and maps the key through VsShortcutKeyTranslator.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DevExpress.CodeRush.VisualStudio.Helpers
{
    public class VsBindingKey
    {
        #region Fields
        private const string STR_Alt = "alt";
        private const string STR_Ctrl = "ctrl";
        private const string STR_Shift = "shift";
        private const string STR_ModifierSeparator = "+";

        private bool _Alt;
        private bool _Ctrl;
        private bool _Shift;
        private string _Key;
        #endregion

        #region Ctor
        public VsBindingKey(string keyString)
        {
            Initialize(keyString);
        }
        #endregion

        #region Initialize
        private void Initialize(string keyString)
        {
            // Leading blanks are trimmed; any trailing text stays part of the key.
            keyString = keyString.TrimStart();
            string lowerString = keyString.ToLower();
            // Example: for "Ctrl+Shift+F", alt+ is absent; ctrl+ is removed, leaving "Shift+F";
            // then shift+ is removed, leaving "F". So Ctrl and Shift are true and Key is "F".
            _Alt = HasModifier(VsBindingKey.STR_Alt + STR_ModifierSeparator, ref keyString, ref lowerString);
            _Ctrl = HasModifier(VsBindingKey.STR_Ctrl + STR_ModifierSeparator, ref keyString, ref lowerString);
            _Shift = HasModifier(VsBindingKey.STR_Shift + STR_ModifierSeparator, ref keyString, ref lowerString);
            _Key = keyString;
        }

        /// <summary>
        /// The modifier is searched for anywhere in the text, not only at the start, and only its
        /// first occurrence is removed. Both strings are cut at the same index, which relies on
        /// lower-casing keeping their lengths equal.
        /// </summary>
        private bool HasModifier(string modifier, ref string keyString, ref string lowerKeyString)
        {
            int index = lowerKeyString.IndexOf(modifier);
            bool result = index >= 0;
            if (result)
            {
                keyString = keyString.Remove(index, modifier.Length);
                lowerKeyString = lowerKeyString.Remove(index, modifier.Length);
            }
            return result;
        }
        #endregion

        #region Overrides
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // The output order is fixed, so "Shift+Ctrl+F" parses and prints back as
            // "Ctrl+Shift+F".
            if (Ctrl)
                sb.Append("Ctrl" + VsBindingKey.STR_ModifierSeparator);
            if (Alt)
                sb.Append("Alt" + VsBindingKey.STR_ModifierSeparator);
            if (Shift)
                sb.Append("Shift" + VsBindingKey.STR_ModifierSeparator);
            sb.Append(VsShortcutKeyTranslator.Translate(Key));
            return sb.ToString();
        }
        #endregion

        #region Public properties
        public bool Alt
        {
            get { return _Alt; }
        }

        public bool Ctrl
        {
            get { return _Ctrl; }
        }

        public bool Shift
        {
            get { return _Shift; }
        }

        public string Key
        {
            get { return _Key; }
        }
        #endregion
    }
}
