/*
 * Static helpers for the organize-members rule. They supply built-in factories of criteria and
 * sorting rules, which OrganizeMembersProviderHelper falls back on, and convert between enum
 * values and display text. They also list the C# criteria scopes and find an element's last code
 * child. No method keeps state, and the iterators build new instances on every enumeration.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core.CodeCleanup.OrganizeMembers;
using CR_CodeCleanup.Rules.OrganizeMembers.Criteries;
using CR_CodeCleanup.Rules.OrganizeMembers.Sorting;

namespace CR_CodeCleanup.Rules.OrganizeMembers {
    internal static class OrganizeMembersHelper {
        /// <summary>
        /// Yields fifteen criteria: member type for six scopes, visibility for four and specifier
        /// for five.
        /// </summary>
        internal static IEnumerable<Criteria> CreateCriteries() {
            yield return new MemberTypeCriteriaFile();
            yield return new MemberTypeCriteriaNamespace();
            yield return new MemberTypeCriteriaClass();
            yield return new MemberTypeCriteriaStruct();
            yield return new MemberTypeCriteriaInterface();
            yield return new MemberTypeCriteriaEnum();

            yield return new VisibilityCriteriaFile();
            yield return new VisibilityCriteriaNamespace();
            yield return new VisibilityCriteriaClass();
            yield return new VisibilityCriteriaStruct();

            yield return new SpecifierCriteriaFile();
            yield return new SpecifierCriteriaNamespace();
            yield return new SpecifierCriteriaClass();
            yield return new SpecifierCriteriaStruct();
            yield return new SpecifierCriteriaInterface();
        }

        internal static IEnumerable<SortingRule> CreateSortingRules() {
            yield return new SortingByName();
            yield return new SortingByParametersCount();
            yield return new SortingByGenericParametersCount();
            yield return new SortingByReturnType();
            yield return new SortingEnumElementsByInitializerValue();
        }

        /// <summary>
        /// Splits the ToString text at each capital after the first character and lowercases it:
        /// InsideNamespace becomes "Inside namespace", and consecutive capitals split separately,
        /// so AB becomes "A b". Null gives an empty string.
        /// </summary>
        internal static string GetNameByValue(object value) {
            string result = string.Empty;
            if (value == null) return result;

            string str = value.ToString();
            for (int i = 0; i < str.Length; i++) {
                char c = str[i];
                if (char.IsUpper(c) && !string.IsNullOrEmpty(result)) {
                    result = result + " " + char.ToLower(c);
                }
                else {
                    result = result + c;
                }
            }
            return result;
        }

        /// <summary>
        /// Parses with Enum.Parse, case-sensitively; null, an unknown name or a T that is not an
        /// enum all give default(T) rather than throwing.
        /// </summary>
        internal static T GetValueByName<T>(object name) {
            T result;
            if (name == null) return default(T);

            try {
                result = (T)Enum.Parse(typeof(T), name.ToString());
            } catch {
                return default(T);
            }
            return result;
        }

        internal static IEnumerable<CriteriaScope> GetScopesForCSharp() {
            yield return CriteriaScope.FileInternal;
            yield return CriteriaScope.InsideNamespace;
            yield return CriteriaScope.InsideClass;
            yield return CriteriaScope.InsideStruct;
            yield return CriteriaScope.InsideInterface;
            yield return CriteriaScope.InsideEnum;
        }

        /// <summary>
        /// Walks back from the last child over support elements; returns null for null input or
        /// when no code child is found.
        /// </summary>
        internal static LanguageElement GetLastCodeChild(LanguageElement element) {
            if (element == null) return element;

            var result = element.LastChild;
            while (result is SupportElement)
                result = result.PreviousCodeSibling;

            return result;
        }
    }
}
