using System;
using System.IO;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Files
{
    /// <summary>
    /// Provides methods for the manipulation of type information.
    /// </summary>
    public sealed class TypeUtils
    {
        private TypeUtils()
        {
            // This type cannot be instantiated
        }

        /// <summary>
        /// Determines if a file with the specified file name exists in the given project (disregarding a path and a file extension).
        /// </summary>
        /// <param name="project">A project to search the file.</param>
        /// <param name="fileName">A file name to find. Should not contain a path or an extension.</param>
        /// <returns><true/> if a file is found, <false/> otherwise.</returns>
        private static bool FileExistsInProject(ProjectElement project, string fileName)
        {
            if (project == null || CodeRush.StrUtil.IsNullOrEmpty(fileName))
                return false;

            // Compares base names only, so "Foo.cs" and "Foo.vb" both match "Foo".
            foreach (LanguageElement childElement in project.AllFiles)
            {
                bool isFileExistsInProject = (childElement != null) && (childElement.Name != null) && (childElement.Name.Length > 0)
                    && (Path.GetFileNameWithoutExtension(childElement.Name) == fileName);
                if (isFileExistsInProject)
                {
                    //found a file with the specified name
                    return true;
                }
            }

            //no file with the supplied name exists in the project
            return false;
        }

        /// <summary>
        /// Determines whether the given type declaration is nested.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the type is nested; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsNestedType(LanguageElement typeDeclaration)
        {
            if (!(typeDeclaration is ITypeElement))
                return false;

            return ((ITypeElement)typeDeclaration).IsNestedType;
        }

        /// <summary>
        /// Determines whether the given selection is valid.
        /// </summary>
        /// <param name="typeDeclaration">The type declaration.</param>
        /// <param name="selectionRange">The selection range.</param>
        /// <param name="caretPos">The caret position.</param>
        /// <returns>
        /// <c>true</c> if the selection is valid; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsValidSelection(AccessSpecifiedElement typeDeclaration, SourceRange selectionRange, SourcePoint caretPos)
        {
            if (typeDeclaration == null || caretPos == SourcePoint.Empty)
                return false;

            SourceRange nameRange = typeDeclaration.NameRange;
            // With a real selection, only the exact type name counts; a caret needs only touch the
            // name, modifier or first word.
            if (!selectionRange.IsPoint && !selectionRange.IsEmpty)
                // a type name is selected
                return selectionRange == nameRange;

            SourceRange visibilityRange = typeDeclaration.VisibilityRange;
            //double check that caret is actually at a type signature. Just being within the type's scope is no good
            SourceRange startWordRange = CodeRush.Source.GetStartWordRange(typeDeclaration);

            if (nameRange.Contains(caretPos) || visibilityRange.Contains(caretPos)
                || startWordRange.Contains(caretPos))
                return true;

            return false;
        }

        /// <summary>
        /// Determines whether the source file of the given type can be renamed.
        /// </summary>
        public static bool FileCanBeRenamed(LanguageElement typeDeclaration)
        {
            if (typeDeclaration == null)
                return false;

            // file cannot be renamed if the type is nested
            if (IsNestedType(typeDeclaration))
                return false;

            // file cannot be renamed if a new file name conflicts with a file name in the project
            ProjectElement project = typeDeclaration.Project as ProjectElement;
            // Uses the suggested file name as the intended file name.
            ITypeElement typeElement = typeDeclaration as ITypeElement;
            string suggestedFileName = typeElement != null ? GetSuggestedFileName(typeElement) : typeDeclaration.Name;
            if (FileExistsInProject(project, suggestedFileName))
                return false;

            return true;
        }

        /// <summary>
        /// Gets the names of the projects that hold the specified element's file as a "Linked file" (linked projects have the same file on disk).
        /// </summary>
        /// <returns>A list of names of the projects that link the file; the project that holds the original file is returned in originalProjectName.</returns>
        public static List<string> GetAssignedProjectNamesForLinkedFile(LanguageElement element, out string originalProjectName)
        {
            originalProjectName = null;
            List<string> assignedProjectNames = new List<string>();
            if (element == null)
                return assignedProjectNames;

            SourceFile sourceFile = element.GetSourceFile();
            if (sourceFile == null)
                return assignedProjectNames;

            string sourceFilePath = sourceFile.FilePath;
            IProjectElement projectElement = sourceFile.Project;
            ISolutionElement solutionElement = sourceFile.Solution;
            if (projectElement == null || solutionElement == null)
                return assignedProjectNames;

            // A lone project cannot link a file from another.
            if (solutionElement.Projects == null || solutionElement.Projects.Count <= 1) // one project can't have "linked project" links
                return assignedProjectNames;

            foreach (IProjectElement projElement in solutionElement.Projects)
            {
                IElement consElement = projElement.FindDiskFile(sourceFilePath);
                SourceFile currentSourceFile = consElement as SourceFile;
                // Every project containing the path counts; the one holding it as a non-link is
                // reported as the original, and if several do the last wins.
                if (currentSourceFile != null) //Have project with the same file on disk
                {
                    if (currentSourceFile.IsLink) //Project has "Linked file"
                    {
                        assignedProjectNames.Add(projElement.Name);
                    }
                    else
                    {
                        originalProjectName = projElement.Name;
                    }
                }
            }

            return assignedProjectNames;
        }

        /// <summary>
        /// Checks if a specified element file is a "Linked file" or has links (linked projects have the same file on disk).
        /// </summary>
        /// <returns><true/> if current project has or is a "Linked file" false if not</returns>
        public static bool IsSourceFileLinkOrHasLinked(LanguageElement element)
        {
            if (element == null)
                return false;

            SourceFile sourceFile = element.GetSourceFile();
            if (sourceFile == null)
                return false;

            if (sourceFile.IsLink)
                return true;

            string sourceFilePath = sourceFile.FilePath;
            IProjectElement projectElement = sourceFile.Project;
            ISolutionElement solutionElement = sourceFile.Solution;
            if (projectElement == null || solutionElement == null)
                return false;

            if (solutionElement.Projects == null || solutionElement.Projects.Count <= 1) // one project can't have "linked project" links
                return false;

            foreach (IProjectElement projElement in solutionElement.Projects)
            {
                IElement consElement = projElement.FindDiskFile(sourceFilePath);
                // Another project holding the same disk file means the file is shared even when
                // this copy is not the link.
                if (consElement != null && projElement != projectElement) //Have project with the same file on disk
                    return true;
            }

            return false;
        }


        /// <summary>
        /// Returns the base name of the supplied file, without extension
        /// </summary>
        public static string GetBaseFileNameOfType(LanguageElement type)
        {
            if (type == null)
            {
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Could not get base file name because \"type\" is null.");
                return string.Empty;
            }
            if (type.FileNode == null)
            {
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Could not get base file name because \"type.FileNode\" is null.");
                return string.Empty;
            }
            if (CodeRush.StrUtil.IsNullOrEmpty(type.FileNode.Name))
            {
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Could not get base file name because \"type.FileNode.Name\" is null or empty.");
                return string.Empty;
            }

            // Empty results from the checks above make callers such as ApplyRefactoring stop
            // without editing.
            return Path.GetFileNameWithoutExtension(type.FileNode.Name);
        }

        /// <summary>
        /// Gets a suggested file name for the given type.
        /// </summary>
        /// <param name="type">The type to examine.</param>
        /// <returns>A string containing a suggested file name.</returns>
        public static string GetSuggestedFileName(ITypeElement type)
        {
            string fileName = string.Empty;
            if (type == null)
                return fileName;

            fileName = type.Name;
            // Drops escaping brackets: "[Foo]" becomes "Foo".
            if (fileName.StartsWith("[") && fileName.EndsWith("]"))
                fileName = fileName.Substring(1, fileName.Length - 2);
            if (type.IsGeneric)
                fileName += ("`" + type.TypeParameters.Count.ToString());

            return fileName;
        }

        /// <summary>
        /// Gets a suggested file name for the given type.
        /// </summary>
        /// <param name="type">The type to examine.</param>
        /// <returns>A string containing a suggested file name.</returns>
        public static string GetSuggestedFileName(AccessSpecifiedElement type)
        {
            string fileName = string.Empty;
            if (type == null)
                return fileName;

            fileName = type.Name;
            if (fileName.StartsWith("[") && fileName.EndsWith("]"))
                fileName = fileName.Substring(1, fileName.Length - 2);

            IGenericElement genericType = type as IGenericElement;
            if (genericType != null && genericType.IsGeneric)
                fileName += ("`" + genericType.TypeParameters.Count.ToString());

            return fileName;
        }
    }
}
