/*
 * Builds Predicate<CodeIssue> filters that match code issues by their type, and turns a text
 * filter into one combined predicate. The named filters are the public static properties. FromName
 * finds one of them by a case-insensitive reflection lookup and reads its value. FromFilterString
 * splits the text on " and " and joins the recognized names with Predicates.OrElse. Every
 * predicate built here returns false for a null issue.
 */
using System;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using System.Reflection;
using DevExpress.ZenmeRix.Utils;

namespace CR_CodeIssueUI
{
    public sealed class CodeIssuePredicates
    {
        /// <summary>
        /// Matched after the filter text is lowercased, so "Errors AND Warnings" splits into
        /// "errors" and "warnings".
        /// </summary>
        private const string StrAndOperator = " and ";

        /// <summary>
        /// A private constructor means no instances can be made; every member is static.
        /// </summary>
        private CodeIssuePredicates()
        {
        }

        static PropertyInfo FindProperty(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;

            // Only public static properties are searched, with a case-insensitive compare, so
            // "deadcode" finds DeadCode.
            PropertyInfo[] properties = typeof(CodeIssuePredicates).GetProperties(BindingFlags.Static | BindingFlags.Public);
            foreach (PropertyInfo prop in properties)
                if (string.Compare(name, prop.Name, true) == 0)
                    return prop;

            return null;
        }

        private static Predicate<T> NotNull<T>()
            where T: class
        {
            return delegate(T obj)
            {
                return obj != null;
            };
        }

        public static Predicate<CodeIssue> Get(CodeIssueType type)
        {
            return delegate(CodeIssue issue)
            {
                return (issue != null && issue.Type == type);
            };
        }

        /// <summary>
        /// True when the issue's type equals any listed type; an empty list matches nothing.
        /// </summary>
        public static Predicate<CodeIssue> Get(params CodeIssueType[] types)
        {
            return delegate(CodeIssue issue)
            {
                if (issue == null)
                    return false;

                foreach (CodeIssueType type in types)
                    if (type == issue.Type)
                        return true;

                return false;
            };
        }

        public static Predicate<CodeIssue> FromFilterString(string filterString)
        {
            Predicate<CodeIssue> result = null;
            // RemoveEmptyEntries drops empty pieces, for example the text before a leading " and
            // ".
            string[] predicateNames = filterString.ToLower().Split(new string[] { StrAndOperator }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string strName in predicateNames)
            {
                Predicate<CodeIssue> predicate = FromName(strName.Trim());

                // Names that find no property are skipped silently; if none is recognized, the
                // method returns null instead of a predicate.
                if (predicate != null)
                {
                    if (result == null)
                        result = predicate;
                    else
                        result = Predicates.OrElse(result, predicate);
                }
            }

            return result;
        }


        /// <summary>
        /// Gets a Predicate <CodeIssue> predicate from string predicate name
        /// </summary>
        public static Predicate<CodeIssue> FromName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;

            PropertyInfo prop = FindProperty(name);

            if (prop == null)
                return null;

            // GetValue runs the property getter, so each call yields a new delegate; "as" gives
            // null for a property that is not a Predicate<CodeIssue>.
            return prop.GetValue(null, new object[0]) as Predicate<CodeIssue> ;
        }

        public static Predicate<CodeIssue> AllIssues
        {
            // Matches every non-null issue, whatever its type.
            get { return NotNull<CodeIssue>(); }
        }

        public static Predicate<CodeIssue> Errors
        {
            get { return Get(CodeIssueType.Error); }
        }

        public static Predicate<CodeIssue> Hints
        {
            get { return Get(CodeIssueType.Hint); }
        }

        public static Predicate<CodeIssue> Warnings
        {
            get { return Get(CodeIssueType.Warning); }
        }

        public static Predicate<CodeIssue> DeadCode
        {
            get { return Get(CodeIssueType.DeadCode); }
        }

        public static Predicate<CodeIssue> DuplicateCode
        {
            get { return Get(CodeIssueType.DuplicateCode); }
        }

        public static Predicate<CodeIssue> CodeSmells
        {
            get { return Get(CodeIssueType.CodeSmell); }
        }
    }
}
