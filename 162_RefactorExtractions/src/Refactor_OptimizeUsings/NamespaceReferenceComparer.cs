/*
 * Orders CodeRush NamespaceReference objects so that using directives can be sorted. Compare puts
 * nulls first and plain references before aliases. It orders aliases by alias name and orders
 * plain references by name once a leading "global" qualifier is stripped. Names compare
 * alphabetically or by length according to SortMode, and when SortSystemReferences is on, System
 * names go ahead of all others. The three properties can be changed after construction and affect
 * every later comparison.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace Refactor_OptimizeUsings
{
    public class NamespaceReferenceComparer : IComparer
    {
        private const string STR_System = "System";
        private const string STR_Global = "global";
        private NamespaceReferencesSortMode _SortMode;
        private bool _SortSystemReferences;
        private bool _IgnoreCase;

        /// <summary>
        /// Uses case-insensitive comparison and leaves System references unpromoted.
        /// </summary>
        public NamespaceReferenceComparer(NamespaceReferencesSortMode sortMode)
            : this(sortMode, true) { }

        /// <summary>
        /// Leaves System references unpromoted, so they are ordered like any other name.
        /// </summary>
        public NamespaceReferenceComparer(NamespaceReferencesSortMode sortMode, bool ignoreCase)
            : this(sortMode, false, ignoreCase) { }

        public NamespaceReferenceComparer(NamespaceReferencesSortMode sortMode, bool sortSystemReferences, bool ignoreCase)
            : base()
        {
            _SortMode = sortMode;
            _SortSystemReferences = sortSystemReferences;
            _IgnoreCase = ignoreCase;
        }

        private int CompareByAlphabet(string first, string second)
        {
            return string.Compare(first, second, this.IgnoreCase);
        }

        /// <summary>
        /// Shorter names sort first, and names of equal length compare as equal whatever their
        /// text, so a sort keeps no defined order between them.
        /// </summary>
        private int CompareByLength(string first, string second)
        {
            int length1 = first.Length;
            int length2 = second.Length;

            if (length1 == length2)
                return 0;
            if (length1 < length2)
                return -1;
            return 1;
        }

        /// <summary>
        /// Matches "System" exactly or "System" followed by the type access operator, so a name
        /// such as "SystemX" is not a System reference.
        /// </summary>
        private bool IsSystemReference(string name)
        {
            return (name == STR_System) || name.StartsWith(STR_System + CodeRush.Language.TypeAccessOperator);
        }

        private int CompareNames(string first, string second, NamespaceReferencesSortMode sortMode)
        {
            switch (sortMode)
            {
                case NamespaceReferencesSortMode.ByAlphabet:
                    return CompareByAlphabet(first, second);
                case NamespaceReferencesSortMode.ByLength:
                    return CompareByLength(first, second);
            }
            // Any other sort mode makes every pair of names compare as equal.
            return 0;
        }

        private int CompareNames(string x, string y)
        {
            if (x == y)
                return 0;
            // Null or empty names sort before non-empty ones.
            if (CodeRush.StrUtil.IsNullOrEmpty(x))
                return -1;
            if (CodeRush.StrUtil.IsNullOrEmpty(y))
                return 1;
            bool systemReference1 = IsSystemReference(x);
            bool systemReference2 = IsSystemReference(y);
            // The sort mode decides when promotion is off or both names are on the same side. With
            // promotion on, "System.Text" against "Alpha" gives -1, so the System name comes
            // first.
            if (!this.SortSystemReferences || systemReference1 == systemReference2)
                return CompareNames(x, y, this.SortMode);
            if (!systemReference1)
                return 1;
            return -1;
        }

        private string CleanUpName(string name)
        {
            if (String.IsNullOrEmpty(name))
                return name;

            // For a name beginning with "global", everything up to and including the first member
            // access operator is dropped. A name with no such operator is kept unchanged.
            if (name.StartsWith(STR_Global))
            {
                int index = name.IndexOf(CodeRush.Language.MemberAccessOperator);
                if (index >= 0)
                    name = name.Substring(index + 1);
            }
            return name;
        }

        #region IComparer Members

        public int Compare(object x, object y)
        {
            NamespaceReference lhs = x as NamespaceReference;
            NamespaceReference rhs = y as NamespaceReference;
            if (lhs == rhs)
                return 0;
            if (lhs == null)
                return -1;
            if (rhs == null)
                return 1;
            // References of the same kind compare by their own key, and alias names are not
            // cleaned up.
            if (lhs.IsAlias == rhs.IsAlias)
            {
                if (lhs.IsAlias)
                    return string.Compare(lhs.AliasName, rhs.AliasName, this.IgnoreCase);
                else
                {
                    string l = CleanUpName(lhs.Name);
                    string r = CleanUpName(rhs.Name);
                    return CompareNames(l, r);
                }
            }
            // Mixed kinds place an alias after a plain namespace reference.
            if (lhs.IsAlias)
                return 1;
            return -1;
        }

        #endregion

        public bool IgnoreCase
        {
            get { return _IgnoreCase; }
            set { _IgnoreCase = value; }
        }

        public bool SortSystemReferences
        {
            get { return _SortSystemReferences; }
            set { _SortSystemReferences = value; }
        }

        public NamespaceReferencesSortMode SortMode
        {
            get { return _SortMode; }
            set { _SortMode = value; }
        }
    }
}
