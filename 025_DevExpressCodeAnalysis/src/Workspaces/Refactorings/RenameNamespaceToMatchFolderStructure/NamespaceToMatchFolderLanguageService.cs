/*
 * Maps a language name to one of two helper instances, created once in the static constructor and
 * shared by every caller. The overloads for a context, document or project all reduce to the
 * string overload. A null input, or any language other than C# or Visual Basic, yields null.
 */
using System;
using Microsoft.CodeAnalysis;
using DevExpress.CodeRush.Platform;

namespace DevExpress.CodeAnalysis.Workspaces.Refactorings.RenameNamespaceToMatchFolderStructure
{
    public static class NamespaceToMatchFolderLanguageService
    {
        private static INamespaceToMatchFolderLanguageService CSharpLanguageHelper;
        private static INamespaceToMatchFolderLanguageService VBLanguageHelper;
        static NamespaceToMatchFolderLanguageService()
        {
            CSharpLanguageHelper = new RenameNamespaceToMatchFolderCSharpHelper();
            VBLanguageHelper = new RenameNamespaceToMatchFolderVisualBasicHelper();
        }


        public static INamespaceToMatchFolderLanguageService GetLanguageHelper(RefactoringContext context) => GetLanguageHelper(context?.Document?.GetLanguage().WaitForResult());
        public static INamespaceToMatchFolderLanguageService GetLanguageHelper(Document document) => GetLanguageHelper(document?.GetLanguage().WaitForResult());
        public static INamespaceToMatchFolderLanguageService GetLanguageHelper(Project project) => GetLanguageHelper(project?.Language);
        /// <summary>
        /// Plain string equality against the Roslyn LanguageNames constants.
        /// </summary>
        public static INamespaceToMatchFolderLanguageService GetLanguageHelper(String language)
        {
            if (language == LanguageNames.CSharp)
                return CSharpLanguageHelper;
            if (language == LanguageNames.VisualBasic)
                return VBLanguageHelper;
            return null;
        }

    }
}
