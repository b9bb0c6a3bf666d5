/*
 * Decides whether a piece of text matches a camel-case abbreviation mask such as "GUS" for
 * "GetUserSettings". The constructor checks the mask and stores it, optionally upper-cased, or
 * stores an empty mask if it is invalid. Accept reduces the text to its upper-case letters and
 * digits. It then checks that the mask characters appear in that reduced text in the same order,
 * not necessarily next to each other. Through out parameters, Accept also reports whether the
 * reduced text starts with the whole mask and whether the first characters agree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using System.Windows.Forms;
using DevExpress.CodeRush.VSCore;

namespace DevExpress.CodeRush.Core {
    public class CamelCaseFilter {
        /// <summary>
        /// Holds the mask only when it passed MaskIsValid, and is empty otherwise; Accept indexes
        /// it only after checking _MaskIsValid.
        /// </summary>
        private string _UpperCaseMask;
        private bool _MaskIsValid;
        private bool _HasUppserCaseLettersOnly;
        public CamelCaseFilter(string filterMask) : this(filterMask, false) { }
        public CamelCaseFilter(string filterMask, bool ignoreCase) {
            if (filterMask == null)
                filterMask = string.Empty;
            // Computed on the mask before any ignoreCase upper-casing, so "gus" with ignoreCase
            // gives false here even though the stored mask becomes "GUS".
            _HasUppserCaseLettersOnly = TextHasUppserCaseLettersOnly(filterMask);
            if (ignoreCase)
                filterMask = filterMask.ToUpperInvariant();
            _MaskIsValid = MaskIsValid(filterMask);
            if (_MaskIsValid)
                _UpperCaseMask = filterMask;
            else
                _UpperCaseMask = string.Empty;
        }
        static bool CharIsValid(Char ch) {
            return char.IsDigit(ch) || (char.IsLetter(ch) && char.IsUpper(ch));
        }
        string GetUpperCaseLetters(string text) {
            string result = string.Empty;
            if (string.IsNullOrEmpty(text))
                return result;
            for (int i = 0; i < text.Length; i++) {
                char ch = text[i];
                if (CharIsValid(ch))
                    result += ch.ToString();
            }
            return result;
        }
        bool TextHasUppserCaseLettersOnly(string text) {
            if (string.IsNullOrEmpty(text))
                return false;
            for (int i = 0; i < text.Length; i++) {
                char ch = text[i];
                if (!char.IsUpper(ch) && !char.IsDigit(ch))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Consumes text from the front up to and including the first occurrence of ch; on a miss
        /// text ends up empty. Successive calls therefore test the mask as an ordered subsequence:
        /// mask "SG" against "GUS" finds S only after removing G and U, leaving nothing to find G
        /// in.
        /// </summary>
        bool ContainsLetter(char ch, ref string text) {
            int charCount = text.Length;
            for (int i = 0; i < charCount; i++) {
                char letter = text[0];
                text = text.Remove(0, 1);
                if (letter == ch)
                    return true;
            }
            return false;
        }
        public static bool MaskIsValid(string mask) {
            if (string.IsNullOrEmpty(mask))
                return false;
            for (int i = 0; i < mask.Length; i++) {
                char ch = mask[i];
                if (!CharIsValid(ch))
                    return false;
            }
            return true;
        }
        public bool Accept(string text) {
            return Accept(text, false);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool Accept(string text, bool containsOnlyUpperCaseLetters) {
            bool hasEqualUpperCase;
            bool hasEqualFirstLetterInUpperCase;
            return Accept(text, containsOnlyUpperCaseLetters, out hasEqualUpperCase, out hasEqualFirstLetterInUpperCase);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool Accept(string text, bool containsOnlyUpperCaseLetters, out bool hasEqualUpperCase, out bool hasEqualFirstLetterInUpperCase) {
            hasEqualUpperCase = false;
            hasEqualFirstLetterInUpperCase = false;
            if (!_MaskIsValid || string.IsNullOrEmpty(text))
                return false;
            if (!containsOnlyUpperCaseLetters) {
                text = GetUpperCaseLetters(text);
                if (string.IsNullOrEmpty(text))
                    return false;
            }
            // The first characters and hasEqualUpperCase are taken before the loop because
            // ContainsLetter shortens text as it searches.
            char firstMaskChar = _UpperCaseMask[0];
            char firstTextChar = text[0];
            hasEqualUpperCase = text.StartsWith(_UpperCaseMask, StringComparison.InvariantCultureIgnoreCase);
            int charCount = _UpperCaseMask.Length;
            // Example: mask "GS", text "GetUserSettings" reduces to "GUS"; G matches leaving "US",
            // then U is dropped and S matches, so the result is true.
            for (int i = 0; i < charCount; i++) {
                if (!ContainsLetter(_UpperCaseMask[i], ref text))
                    return false;
            }
            // Compared case-insensitively, so with a valid mask this only reports whether the
            // reduced text begins with the mask's first character.
            hasEqualFirstLetterInUpperCase = char.ToLower(firstMaskChar) == char.ToLower(firstTextChar);
            return true;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsValid { get { return _MaskIsValid; } }
        public string UpperCaseMask {
            get { return _UpperCaseMask; }
        }
        public bool HasUppserCaseLettersOnly {
            get { return _HasUppserCaseLettersOnly; }
        }
    }
}
