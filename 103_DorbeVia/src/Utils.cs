/*
 * Turns a configured MemberScope into the visibility keyword text placed before a generated member
 * in a given language. GetMemberScopeExpansion maps the scope to a MemberVisibility in one of two
 * ways. For Parent it inspects the active source element and the caret through
 * GetParentVisibility; for any other scope it uses GetVisibilityFromScope. It then asks
 * CodeRush.Language for that language's keyword and returns it with a trailing space, or an empty
 * string when there is no keyword.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DorbeVia
{
    public class Utils
    {
        /// <summary>
        /// The search starts at the element's parent, not the element itself, and stops at the
        /// first access-specified ancestor; it returns null once it passes the root.
        /// </summary>
        private static AccessSpecifiedElement GetParentAccessSpecifiedElement(LanguageElement parent)
        {
            LanguageElement parentNode;
            for (parentNode = parent.Parent; parentNode != null; parentNode = parentNode.Parent)
                if (parentNode is AccessSpecifiedElement)
                    return parentNode as AccessSpecifiedElement;
            return null;
        }
        private static MemberVisibility GetParentVisibility()
        {
            LanguageElement activeElement = CodeRush.Source.Active;
            if (activeElement == null)
                return MemberVisibility.None;
            if (activeElement is AccessSpecifiedElement)
            {
                TextView textView = CodeRush.TextViews.Active;
                if (textView != null)
                {
                    SourcePoint caretPoint = textView.Caret.SourcePoint;
                    SourceRange elementRange = activeElement.Range;
                    // The active element supplies the visibility itself unless the caret sits
                    // exactly on its start or end point; in those positions, or without an active
                    // text view, the code falls through to its ancestors.
                    if (caretPoint != elementRange.Start && caretPoint != elementRange.End)
                        return (activeElement as AccessSpecifiedElement).Visibility;
                }
            }
            AccessSpecifiedElement accessElement = GetParentAccessSpecifiedElement(activeElement);
            if (accessElement != null)
                return accessElement.Visibility;
            return MemberVisibility.None;
        }
        /// <summary>
        /// Parent has no case here and, like any unlisted value, yields None, so Parent scopes must
        /// be resolved through GetMemberScopeExpansion.
        /// </summary>
        public static MemberVisibility GetVisibilityFromScope(MemberScope scope)
        {  
            switch (scope)
            {
                case MemberScope.None:
                    return MemberVisibility.None;
                case MemberScope.Private:
                    return MemberVisibility.Private;
                case MemberScope.ProtectedInternal:
                    return MemberVisibility.ProtectedInternal;
                case MemberScope.Protected:
                    return MemberVisibility.Protected;
                case MemberScope.Internal:
                    return MemberVisibility.Internal;
                case MemberScope.Public:
                    return MemberVisibility.Public;
            }
            return MemberVisibility.None;
        }
        public static string GetMemberScopeExpansion(MemberScope scope, string language)
        {
            return GetMemberScopeExpansion(scope, language, false);
        }
        public static string GetMemberScopeExpansion(MemberScope scope, string language, bool isAbstract)
        {
            MemberVisibility visibility;
            if (scope == MemberScope.Parent)
                visibility = GetParentVisibility();
            else
                visibility = GetVisibilityFromScope(scope);
            // Abstract members cannot be private, so Private or None is raised to Public; for
            // example, scope Private with isAbstract true produces the public keyword.
            if (isAbstract)
            {
                if (visibility == MemberVisibility.Private || visibility == MemberVisibility.None)
                    visibility = MemberVisibility.Public;
            }
            string visibilityText;
            // The result is empty when there is no language service, the lookup fails or the
            // keyword is empty; otherwise the trailing space lets the text be placed directly in
            // front of the declaration.
            if (CodeRush.Language != null && CodeRush.Language.GetVisibility(visibility, language, out visibilityText) && !CodeRush.StrUtil.IsNullOrEmpty(visibilityText))
                return visibilityText + " ";
            return string.Empty;
        }
    }
}
