/*
 * Decides whether a code element appears in the navigation list. The full Accept overload first
 * checks location, visibility and element kind against the caller's filter flags, then runs the
 * name filter. The name filter also writes match results and highlighting flags back onto the
 * wrapper. The name-only overload skips the first three checks. The element's own kind and
 * visibility are translated into the filter enums before a bitwise subset test.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using System.Text.RegularExpressions;

namespace CR_QuickNav
{
    public class ElementFilter
    {
        /// <summary>
        /// Private constructor; the class holds only static members and is not instantiated.
        /// </summary>
        private ElementFilter()
        {
        }

        private static AccessFilters GetElementAccess(ElementWrapper element)
        {
            // workaround: no visibility keyword in javascript
            if (element.IsJsClassAssignment || element.IsJsMemberAssignment)
            {
                return AccessFilters.Public;
            }

            // Any visibility not listed maps to Invalid, which AccessIsAllowed rejects whatever
            // the mask holds.
            switch (element.Visibility)
            {
                case MemberVisibility.Private: return AccessFilters.Private;
                case MemberVisibility.Protected: return AccessFilters.Protected;
                case MemberVisibility.ProtectedInternal: return AccessFilters.ProtectedInternal;
                case MemberVisibility.Internal: return AccessFilters.Internal;
                case MemberVisibility.Public: return AccessFilters.Public;
                default: return AccessFilters.Invalid;
            }
        }

        /// <summary>
        /// Maps the parser's element kind onto a filter category; kinds not listed become Invalid
        /// and are filtered out by TypeIsAllowed.
        /// </summary>
        private static ElementTypes GetElementType(ElementWrapper element)
        {
            switch (element.ElementType)
            {
                // take into account javascript methods and anonymous functions
                case LanguageElementType.Method:
                case LanguageElementType.AnonymousMethod: return ElementTypes.Method;
                case LanguageElementType.Property: return ElementTypes.Property;
                // handle locals
                // IsLocal covers js local variables
                case LanguageElementType.Variable:
                case LanguageElementType.InitializedVariable:
                case LanguageElementType.Const:
                    // The same variable kinds count as locals or as fields depending only on
                    // IsLocal, so a field filter never lets local variables through.
                    if (element.IsLocal)
                    {
                        return ElementTypes.LocalVariablesAndParameters;
                    }
                    else
                    {
                        return ElementTypes.Field;
                    }
                case LanguageElementType.Event: return ElementTypes.Event;
                case LanguageElementType.Parameter: return ElementTypes.LocalVariablesAndParameters;

                // handle javascript classes
                // handle javascript object literals
                case LanguageElementType.Class:
                case LanguageElementType.ClassAssignment:
                case LanguageElementType.AnonymousClass: return ElementTypes.Class;
                case LanguageElementType.Module: return ElementTypes.Module;
                case LanguageElementType.Interface: return ElementTypes.Interface;

                // handle javascript objects
                case LanguageElementType.Struct:
                case LanguageElementType.StructAssignment:
                case LanguageElementType.AnonymousStruct: return ElementTypes.Struct;
                case LanguageElementType.Enum: return ElementTypes.Enum;
                case LanguageElementType.DelegateType: return ElementTypes.Delegate;
                case LanguageElementType.Namespace:
                case LanguageElementType.ProjectNamespace: return ElementTypes.NameSpace;
                case LanguageElementType.SourceFile: return ElementTypes.SourceFile;
                default: return ElementTypes.Invalid;
            }
        }

        /// <summary>
        /// Subset test: the element's category flag must be fully contained in the mask, e.g. mask
        /// Method|Property passes Method but not Field; the explicit Invalid check keeps unmapped
        /// elements out whatever the mask holds.
        /// </summary>
        private static bool TypeIsAllowed(ElementTypes typeFilters, ElementTypes elementType)
        {
            return elementType != ElementTypes.Invalid && (typeFilters & elementType) == elementType;
        }

        private static bool AccessIsAllowed(AccessFilters accessFilters, AccessFilters elementAccess)
        {
            return elementAccess != AccessFilters.Invalid && (accessFilters & elementAccess) == elementAccess;
        }

        private static bool ElementTypeIsSupported(ElementTypes typeFilters, ElementWrapper element)
        {
            return TypeIsAllowed(typeFilters, GetElementType(element));
        }

        private static bool ElementVisibilityIsSupported(AccessFilters accessFilters, ElementWrapper element) 
        {
            return AccessIsAllowed(accessFilters, GetElementAccess(element));
        }

        /// <summary>
        /// Local elements pass whatever the location filter. Otherwise the switch compares for
        /// equality, so a value combining several locations reaches default and rejects the
        /// element.
        /// </summary>
        private static bool ElementLocationIsSupported(LocationFilters locationFilters, ElementWrapper wrapper)
        {
            if (wrapper.IsLocal)
                return true;

            switch (locationFilters)
            {
                case LocationFilters.AllFiles: return true;
                case LocationFilters.CurrentFile: return wrapper.InActiveFile;
                case LocationFilters.CurrentNamespace: return wrapper.InActiveNamespace;
                case LocationFilters.CurrentSolution: return wrapper.InActiveSolution;
                case LocationFilters.CurrentProject: return wrapper.InActiveProject;
                default: return false;
            }
        }

        /// <summary>
        /// Location, then visibility, then kind; the first failing check ends the test. Local
        /// elements skip the visibility check, so an access mask never hides them.
        /// </summary>
        private static bool ApplyFilters(LocationFilters location, AccessFilters access, ElementTypes types, ElementWrapper element)
        {
            if (!ElementLocationIsSupported(location, element))
                return false;

            if (!element.IsLocal && !ElementVisibilityIsSupported(access, element))
                return false;

            if (!ElementTypeIsSupported(types, element))
                return false;

            return true;
        }

        /// <summary>
        /// An element without a name is always rejected, even with name filtering off; with
        /// filtering off it is accepted without touching its match state.
        /// </summary>
        private static bool ApplyNameFilter(bool filterName, string filterText, CStringFilter stringFilter, ElementWrapper element)
        {
            if (string.IsNullOrEmpty(element.Name))
                return false;

            if (!filterName)
                return true;

            MatchCollection matches = null;
            bool itemNameIsEqual = false;
            bool itemHasEqualCharacters = false;
            bool itemTextMatch = false;
            bool itemUpperCaseTextIsEqual = false;
            bool itemFirstUpperCaseLetterIsEqual = false;
            bool upperCaseTextMatch = false;

            // With empty filter text IsFiltered is not called, so the element is accepted and its
            // match collection and flags below are reset from the initial null and false values.
            bool result = CodeRush.StrUtil.IsNullOrEmpty(filterText) || stringFilter.IsFiltered(element.Name, element.UpperCaseLetters, out matches, out itemNameIsEqual, out itemHasEqualCharacters, out itemTextMatch, out itemUpperCaseTextIsEqual, out itemFirstUpperCaseLetterIsEqual, out upperCaseTextMatch);
            element.MatchColl = matches;

            // Constructors and destructors keep whatever match flags they already had; only their
            // match collection is updated.
            if (!element.IsConstructorOrDestructor)
            {
                element.HasEqualName = itemNameIsEqual;
                element.NameStartsWithSameText = itemHasEqualCharacters;
                element.HasNameMatch = itemTextMatch;
                element.HasEqualUpperCase = itemUpperCaseTextIsEqual;
                element.HasEqualFirstLetterInUpperCase = itemFirstUpperCaseLetterIsEqual;
                element.HasUpperCaseMatch = upperCaseTextMatch;
                element.DrawUpperCaseLetters = upperCaseTextMatch;

                bool upperCaseOnlyFilter = stringFilter.CamelCaseFilter.HasUppserCaseLettersOnly;

                // Upper-case highlighting is switched off when the name is reported equal, or,
                // unless the filter holds only capitals, when the name shares the filter's leading
                // characters.
                if (itemNameIsEqual || (!upperCaseOnlyFilter && itemHasEqualCharacters))
                    element.DrawUpperCaseLetters = false;
            }

            return result;
        }

        /// <summary>
        /// Null elements are rejected, and the name filter runs only after the location, visibility
        /// and kind checks pass, so rejected elements keep their previous match state.
        /// </summary>
        public static bool Accept(LocationFilters location, AccessFilters access, ElementTypes types, bool filterName, string filterText, CStringFilter stringFilter, ElementWrapper element)
        {
            if (element == null) return false;
            return ApplyFilters(location, access, types, element) && ApplyNameFilter(filterName, filterText, stringFilter, element);
        }

        /// <summary>
        /// Name-only test that ignores location, visibility and kind.
        /// </summary>
        public static bool Accept(bool filterName, string filterText, CStringFilter stringFilter, ElementWrapper element)
        {
            if (element == null) return false;
            return ApplyNameFilter(filterName, filterText, stringFilter, element);
        }
    }
}
