/*
 * Flags namespace declarations whose full name differs from the name the file's folder path would
 * give. For each namespace in the checked file, IsAvailable filters out cases it cannot handle,
 * then compares the namespace's FullName with the name built from the project's root or default
 * namespace plus the folders between the project file and the source file. GetNamespaceFullRange
 * then joins the name ranges of the namespace and all its parents in that file, and
 * CheckCodeIssues turns each resulting range into a hint.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Visibilities {
    public class NamespaceNameDoesNotCorrespondToFolderStructureSearcher : BaseCodeIssueSearcher {
        const char CHAR_Dot = '.';

        #region Public static interface

        /// <summary>
        /// Returns an empty string whenever any step fails: no project, no project or file path,
        /// the file is not found among the project's disk files, or the file lies outside the
        /// project folder.
        /// </summary>
        public static string GetNamespaceNameFromFolderStructure(INamespaceElement namespaceElement, SourceFile file, bool addRootNamespace) {
            if(namespaceElement == null || file == null)
                return string.Empty;
            ProjectElement project = namespaceElement.Project as ProjectElement;
            if(project == null)
                return string.Empty;
            string projectFileFolder = project.FilePath;
            if(String.IsNullOrEmpty(projectFileFolder))
                return string.Empty;
            string projectFolder = Path.GetDirectoryName(projectFileFolder);
            if(String.IsNullOrEmpty(projectFolder))
                return string.Empty;
            SourceFile diskFile = project.FindDiskFile(file);
            if(diskFile == null)
                return string.Empty;
            string diskFilePath = diskFile.FilePath;
            if(String.IsNullOrEmpty(diskFilePath))
                return string.Empty;
            string fileFolder = Path.GetDirectoryName(diskFilePath);
            if(String.IsNullOrEmpty(fileFolder))
                return string.Empty;
            string folderStructure = GetFolderStructure(projectFolder, fileFolder);
            if(folderStructure == null)
                return string.Empty;
            // Projects that support a root namespace use RootNamespace only when addRootNamespace
            // is true, otherwise nothing; other projects always use DefaultNamespace. With root
            // "Root" and folder part "A.B" the result is "Root.A.B"; a file in the project folder
            // itself gets just "Root".
            string rootNamespace = (project.SupportsRootNamespace) ? (addRootNamespace) ? project.RootNamespace : null : project.DefaultNamespace;
            if(String.IsNullOrEmpty(rootNamespace))
                return folderStructure;
            if(folderStructure == string.Empty)
                return rootNamespace;
            return rootNamespace + CHAR_Dot + folderStructure;
        }
        /// <summary>
        /// True only when a nonempty expected name differs from the namespace's FullName.
        /// Namespaces with a nested namespace in the same file, or with a partial type that shares
        /// its namespace block with other nodes, are never reported.
        /// </summary>
        public static bool IsAvailable(INamespaceElement namespaceElement, SourceFile sourceFile) {
            if(namespaceElement == null || sourceFile == null)
                return false;
            if(HasChildNamespace(namespaceElement, sourceFile))
                return false;
            if(HasUnsupportedPartialType(namespaceElement))
                return false;
            string namespaceNameFromFolderStructure = GetNamespaceNameFromFolderStructure(namespaceElement, sourceFile, true);
            if(String.IsNullOrEmpty(namespaceNameFromFolderStructure))
                return false;
            string namespaceName = GetNamespaceName(namespaceElement);
            if(namespaceNameFromFolderStructure == namespaceName)
                return false;
            // A folder name containing a space cannot become a namespace identifier, so such paths
            // are not reported.
            if(namespaceNameFromFolderStructure.IndexOf(" ") >= 0)
                return false;
            else
                return true;
        }

        #endregion
        #region Private instance methods

        /// <summary>
        /// NameRanges is indexed in step with Files, so the position of the file in Files selects
        /// its name range. The file is matched by its path: the namespace's file is the parsed
        /// tree, which is another object than the project's disk file that the engine checks.
        /// </summary>
        SourceRange GetNamespaceRange(INamespaceElement namespaceElement, SourceFile file) {
            if(namespaceElement == null || namespaceElement.Files == null || file == null)
                return SourceRange.Empty;
            for(int i = 0; i < namespaceElement.Files.Count; i++)
                if(namespaceElement.Files[i] != null && namespaceElement.Files[i].FilePath == file.FilePath)
                    return namespaceElement.NameRanges[i];
            return SourceRange.Empty;
        }
        /// <summary>
        /// Recurses up the Parent chain until it reaches a non-namespace, whose result is Empty.
        /// Each level is unioned in, so a dotted or nested declaration such as "A" containing "B"
        /// gives one range covering both names in this file.
        /// </summary>
        SourceRange GetNamespaceFullRange(INamespaceElement namespaceElement, SourceFile file) {
            if(namespaceElement == null || file == null)
                return SourceRange.Empty;
            SourceRange nameRange = GetNamespaceRange(namespaceElement, file);
            SourceRange parentNameRange = GetNamespaceFullRange(namespaceElement.Parent as INamespaceElement, file);
            return SourceRange.Union(nameRange, parentNameRange);
        }
        /// <summary>
        /// Only runs when the scope is a single source file; otherwise it returns an empty list.
        /// Namespaces whose name range cannot be found in the file are dropped.
        /// </summary>
        List<TextRange> GetIssueElements(CheckCodeIssuesEventArgs ea) {
            var result = new List<TextRange>();
            SourceFile currentSourceFile = ea.Scope as SourceFile;
            if(currentSourceFile == null)
                return result;
            foreach(IElement member in ea.GetEnumerable(currentSourceFile, new ElementTypeFilter(typeof(INamespaceElement)))) {
                INamespaceElement namespaceElement = member as INamespaceElement;
                if(namespaceElement == null)
                    continue;
                if(!IsAvailable(namespaceElement, currentSourceFile))
                    continue;
                SourceRange nameRange = GetNamespaceFullRange(namespaceElement, currentSourceFile);
                if(nameRange.IsEmpty)
                    continue;
                result.Add(nameRange);
            }
            return result;
        }

        #endregion
        #region Private static methods

        /// <summary>
        /// A type with two or more files is partial. For each part it finds the declaration at that
        /// part's name start, using NameRanges in step with Files. If the namespace holding that
        /// part contains anything besides it (NodeCount other than 1), the namespace is treated as
        /// unsupported.
        /// </summary>
        static bool HasUnsupportedPartialType(INamespaceElement namespaceElement) {
            if(namespaceElement == null)
                return false;
            ITypeElementCollection types = namespaceElement.Types;
            if(types == null)
                return false;
            foreach(ITypeElement originalType in types) {
                // The type is mapped through LiteModelUtils.FindElementInSnapshotStructure before
                // its files are read; types that do not map are skipped.
                ITypeElement type = LiteModelUtils.FindElementInSnapshotStructure(originalType) as ITypeElement;
                if(type == null)
                    continue;
                ISourceFileCollection typeFiles = type.Files;
                if(typeFiles == null || typeFiles.Count < 2)
                    continue;
                for(int i = 0; i < typeFiles.Count; i++) {
                    SourceFile file = typeFiles[i] as SourceFile;
                    if(file == null)
                        continue;
                    TypeDeclaration typeDeclaration = file.GetNodeAt(type.NameRanges[i].Start) as TypeDeclaration;
                    if(typeDeclaration == null)
                        continue;
                    Namespace parentNamespace = typeDeclaration.Parent as Namespace;
                    if(parentNamespace == null)
                        continue;
                    if(parentNamespace.NodeCount != 1)
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True when any child namespace of this namespace is declared in the same file.
        /// </summary>
        static bool HasChildNamespace(INamespaceElement namespaceElement, SourceFile sourceFile) {
            if(namespaceElement == null || sourceFile == null)
                return false;
            INamespaceElementCollection childNamespaces = namespaceElement.Namespaces;
            if(childNamespaces == null)
                return false;
            foreach(INamespaceElement childNamespace in childNamespaces) {
                if(childNamespace == null)
                    continue;
                ISourceFileCollection childNamespaceFiles = childNamespace.Files;
                if(childNamespaceFiles == null)
                    continue;
                // By path, as in GetNamespaceRange.
                foreach(ISourceFile file in childNamespaceFiles)
                    if(file != null && file.FilePath == sourceFile.FilePath)
                        return true;
            }
            return false;
        }
        static string GetNamespaceName(INamespaceElement namespaceElement) {
            return (namespaceElement == null) ? string.Empty : namespaceElement.FullName;
        }
        /// <summary>
        /// Returns "" when both folders match ignoring case, and null when the file folder is not
        /// below the project folder. For example, project "C:\Proj" and file folder
        /// "C:\Proj\Sub\Deep" give "Sub.Deep", while "C:\Project2" gives null because the character
        /// after the prefix is '2', not a separator.
        /// </summary>
        static string GetFolderStructure(string projectFolder, string fileFolder) {
            if(String.Compare(projectFolder, fileFolder, ignoreCase: true) == 0)
                return string.Empty;
            // The length test comes before the indexing, so fileFolder[projectFolder.Length] is
            // only read when that index exists.
            if(!fileFolder.ToLower().StartsWith(projectFolder.ToLower()) || fileFolder.Length <= projectFolder.Length
                || (fileFolder[projectFolder.Length] != Path.DirectorySeparatorChar && fileFolder[projectFolder.Length] != Path.AltDirectorySeparatorChar))
                return null;
            // Skips the separator after the project folder, then turns both separator kinds into
            // dots.
            return fileFolder.Substring(projectFolder.Length + 1).Replace(Path.DirectorySeparatorChar, CHAR_Dot).Replace(Path.AltDirectorySeparatorChar, CHAR_Dot);
        }

        #endregion
        #region Public instance methods

        /// <summary>
        /// Adds one hint per range that GetIssueElements collects, all with the same fixed message.
        /// </summary>
        public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
            foreach(TextRange item in GetIssueElements(ea)) {
                ea.AddHint(item, "Namespace name does not correspond to folder structure");
            }
        }

        #endregion
    }
}
