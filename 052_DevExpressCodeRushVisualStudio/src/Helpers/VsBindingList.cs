/*
 * A list of VsShortcut entries, with static tests that decide whether a Visual Studio binding
 * clashes with a shortcut given as IShortcut values. Conflicts compares one parsed chord against
 * one IShortcut, by modifier flags and by key name after bringing both names into the same
 * spelling. HasConflicts applies that test to one or two chords. The instance helpers look for a
 * matching first chord and add entries without duplicates.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Win32;

namespace DevExpress.CodeRush.VisualStudio.Helpers
{
    public class VsBindingList : List<VsShortcut>
    {
        #region Static methods
        public static bool HasConflicts(VsShortcut key, IShortcut firstKey, IShortcut secondKey)
        {
            // A one-chord binding conflicts if its chord matches firstKey, whatever secondKey is;
            // a two-chord binding needs both chords to match.
            if (key.SecondKey == null)
            {
                return (key.FirstKey != null) && Conflicts(key.FirstKey, firstKey);
            }
            else
            {
                return (key.FirstKey != null) && Conflicts(key.FirstKey, firstKey) && (key.SecondKey != null) && Conflicts(key.SecondKey, secondKey);
            }
        }

        public static bool Conflicts(VsBindingKey vsKey, IShortcut key)
        {
            // A null shortcut, or one with key code 0 and ModifierState.None, never conflicts.
            if ((key == null) || ((key.KeyCode == 0) && (key.KeyState == ModifierState.None)))
            {
                return false;
            }
            // The name from KeyboardUtils.GetName is compared, ignoring case, with the Visual
            // Studio name passed through FromVSName; for example, PgUp becomes Page Up before the
            // comparison.
            string strKey = KeyboardUtils.GetName((int)key.KeyState, key.KeyCode, false, false, false);
            return (key.Ctrl == vsKey.Ctrl) && (key.Alt == vsKey.Alt) && (key.Shift == vsKey.Shift) && 
                (string.Compare(strKey, VsShortcutKeyTranslator.FromVSName(vsKey.Key), true) == 0);
        }
        #endregion

        #region Methods
        /// <summary>
        /// True when some two-chord binding whose command is currently available has a first chord
        /// matching firstKey. One-chord bindings are never counted.
        /// </summary>
        public bool HasFirstKey(IShortcut firstKey)
        {
            if (firstKey == null)
            {
                return false;
            }

            foreach (VsShortcut b in this)
            {
                if ((b.FirstKey != null) && Conflicts(b.FirstKey, firstKey) && (b.SecondKey != null) && (b.IsAvailable))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A linear search using VsShortcut.Equals, so adding n items this way costs on the order
        /// of n squared comparisons.
        /// </summary>
        public void AddIfNeeded(VsShortcut binding)
        {
            foreach (VsShortcut existing in this)
            {
                if (existing.Equals(binding))
                {
                    return;
                }
            }

            Add(binding);
        }
        #endregion

        #region Overrides
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (VsShortcut binding in this)
            {
                // Output looks like "Edit.Find : Ctrl+F" with ", <second>" added for two-chord
                // bindings.
                sb.AppendFormat("{0} : {1}", binding.CommandName, binding.FirstKey);
                if (binding.SecondKey != null)
                {
                    sb.AppendFormat(", {0}", binding.SecondKey);
                }
                sb.Append("\r\n");
            }
            return sb.ToString();
        }
        #endregion
    }
}
