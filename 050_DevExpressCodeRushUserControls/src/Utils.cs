/*
 * Caches the upper-case letter extraction per name, declares the element and font-settings
 * contracts, lists the tree node kinds, and turns member scopes into display names.
 * VSFontSettingsProvider reads CodeRush.VSSettings on each property get and falls back to
 * DefaultFontSettingsProvider while those settings are null. In Utils, GetMemberScopeDisplayName
 * maps a scope to a visibility, then asks CodeRush.Language for a language-specific word, using a
 * fixed English name when it cannot get one.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Common;
using System.Drawing;

namespace DevExpress.CodeRush.UserControls {
    using CodeRush = DevExpress.CodeRush.Core.CodeRush;

    public class UpperCaseLettersCache
    {
        /// <summary>
        /// Keyed by the exact name under the dictionary's default case-sensitive comparison, so
        /// "getValue" and "GetValue" get separate entries. Entries are never removed.
        /// </summary>
        private Dictionary<string, UpperCaseCharInfo> _Names;
        public UpperCaseLettersCache()
        {
            _Names = new Dictionary<string, UpperCaseCharInfo>();
        }
        /// <summary>
        /// Computes the letters at most once per name. The index list handed out is the cached
        /// UpperCaseCharInfo's own list, so a caller that changes it also changes what later calls
        /// for that name return.
        /// </summary>
        public string GetUpperCaseLetters(string name, out List<int> upperCaseCharIndexes)
        {
            // Unlike UpperCaseCharInfo, a null or empty name leaves the indexes null rather than
            // giving an empty list.
            upperCaseCharIndexes = null;
            if (string.IsNullOrEmpty(name))
                return string.Empty;
            UpperCaseCharInfo info = null;
            if (!_Names.TryGetValue(name, out info))
            {
                info = new UpperCaseCharInfo(name);
                _Names.Add(name, info);
            }
            upperCaseCharIndexes = info.Indexes;
            return info.Letters;
        }
    }
    /// <summary>
    /// The shape that UpperCaseElementComparer sorts: it checks HasUpperCaseMatch first and then
    /// compares UpperCaseLetters with the typed letters.
    /// </summary>
    public interface IUpperCaseLettersElement
    {
        string Name { get; }
        bool HasUpperCaseMatch { get; }
        string UpperCaseLetters { get; }
    }
    public interface IInvariantCaseLettersElement
    {
        string Name { get; }
        bool InActiveFile { get; }
        bool InActiveType { get; }
        bool HasEqualName { get; }
        bool NameStartsWithSameText { get; }
        bool HasNameMatch { get; }
        bool HasEqualUpperCase { get; }
        bool HasEqualFirstLetterInUpperCase { get; }
        bool HasUpperCaseMatch { get; }
    }
    public interface IFontSettingsProvider
    {
        Color ForegroundColor { get; }
        Color BackgroundColor { get; }
        string FontName { get; }
        float FontSize { get; }
        Font Font { get; }
    }
    /// <summary>
    /// Each getter reads the settings again, so its value follows the current settings object and
    /// switches to the defaults whenever that object is null.
    /// </summary>
    public class VSFontSettingsProvider : IFontSettingsProvider
    {
        public Color ForegroundColor
        {
            get
            {
                if (CodeRush.VSSettings == null)
                    return DefaultFontSettingsProvider.GetDefaultForegroundColor();
                else
                    return CodeRush.VSSettings.PlainText.ForegroundColor;
            }
        }

        public Color BackgroundColor
        {
            get
            {
                if (CodeRush.VSSettings == null)
                    return DefaultFontSettingsProvider.GetDefaultBackgroundColor();
                else
                    return CodeRush.VSSettings.BackgroundColor;
            }
        }

        public string FontName
        {
            get
            {
				if (CodeRush.VSSettings == null)
					return DefaultFontSettingsProvider.GetDefaultFontName();
				else
                    return CodeRush.VSSettings.FontName;
            }
        }

        public float FontSize
        {
            get
            {
				if (CodeRush.VSSettings == null)
					return DefaultFontSettingsProvider.GetDefaultFontSize();
				else
                    return CodeRush.VSSettings.FontSize;
            }
        }

        public Font Font
        {
            get
            {
				if (CodeRush.VSSettings == null)
					return DefaultFontSettingsProvider.GetDefaultFont();
				else
                    return CodeRush.VSSettings.Font;
            }
        }
    }

    /// <summary>
    /// Several names share a value, such as File, SourceFile and Files, so a switch can hold a case
    /// for only one of them, and ToString on such a value may print any of its names.
    /// </summary>
    public enum NodeType
    {
        Project = 0,
        File = 1,
        Namespace = 2,
        Type = 3,
        Member = 4,
        Reference = 5,
        ReferenceType = 6,
        Unknown = 7,
        // An element under a member: one duplicate of the duplicate-code window.
        Element = 8,
        /// <summary>A code issue, and the kind of issue that groups them.</summary>
        Issue = 9,
        IssueType = 10,
        /// <summary>A node that shows a named icon and a text.</summary>
        NamedIconAndText = 11,
        SourceFile = File,
        Files = File,
        Class = Type,
        ReferenceData = Reference,
        CodeIssue = Issue,
        IssueTypes = IssueType,
        // The Code Issues window's (019) name for an issue's node.
        Message = Issue
    }
    public class Utils
    {
        #region Visibility Layer

        // The following methods are related to the concept of visibility for languages.
        static string GetVisibilityDefaultDisplayName(MemberVisibility visibility)
        {
            switch (visibility)
            {
                case MemberVisibility.Private:
                    return "Private";
                case MemberVisibility.Internal:
                    return "Internal";
                case MemberVisibility.Protected:
                    return "Protected";
                case MemberVisibility.ProtectedInternal:
                    return "Protected Internal";
                case MemberVisibility.Public:
                    return "Public";
                default:
                    return "Default";
            }
        }

        /// <summary>
        /// Maps runtime-style scope names onto visibilities: Assembly to Internal, Family to
        /// Protected and FamilyOrAssembly to ProtectedInternal. Any unlisted scope, such as
        /// MatchParentScope, gives Default.
        /// </summary>
        public static MemberVisibility GetVisibilityFromScope(MemberScope scope)
        {
            switch (scope)
            {
                case MemberScope.Default:
                    return MemberVisibility.Default;
                case MemberScope.Private:
                    return MemberVisibility.Private;
                case MemberScope.Assembly:
                    return MemberVisibility.Internal;
                case MemberScope.Family:
                    return MemberVisibility.Protected;
                case MemberScope.FamilyOrAssembly:
                    return MemberVisibility.ProtectedInternal;
                case MemberScope.Public:
                    return MemberVisibility.Public;
                default:
                    return MemberVisibility.Default;
            }
        }
        /// <summary>
        /// Default and MatchParentScope have fixed text, and every other scope goes through its
        /// visibility. For MemberScope.Assembly with an empty language, the result is the English
        /// "Internal".
        /// </summary>
        public static string GetMemberScopeDisplayName(MemberScope scope, string language)
        {
            switch (scope)
            {
                case MemberScope.Default:
                    return "Default";
                case MemberScope.MatchParentScope:
                    return "Match Parent Scope";
                default:
                    MemberVisibility visibility = GetVisibilityFromScope(scope);
                    string defaultDisplayName = GetVisibilityDefaultDisplayName(visibility);
                    // Falls back to the English name when there is no language service or no
                    // language is given, and again when the service returns an empty string.
                    if (CodeRush.Language == null || CodeRush.StrUtil.IsNullOrEmpty(language))
                        return defaultDisplayName;
                    CodeRush.Language.GetVisibility(visibility, language, out var visibilityString);
                    if (CodeRush.StrUtil.IsNullOrEmpty(visibilityString))
                        return defaultDisplayName;
                    return visibilityString;
            }
        }

        #endregion Visibility Layer
    }
}
