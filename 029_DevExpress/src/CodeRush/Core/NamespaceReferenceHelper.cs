/*
 * Adds a namespace import to a text document unless the name is already available there, using one
 * of two paths. ASP.NET pages get an import directive placed after the last top-level import or
 * before the html tag. Other files get a using directive placed after existing references, below
 * leading option or include directives or a stdafx.h include, and possibly inside the first
 * namespace depending on code style. Before inserting, the code checks the file's references, the
 * project's imported namespaces, the root namespace, class aliases, include directives and the
 * active namespace. ASP.NET imported namespaces are also read from web configuration files.
 */
#region Using Directives
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Xml;
using XmlNode = System.Xml.XmlNode;
using XmlAttribute = System.Xml.XmlAttribute;

using DevExpress.CodeRush.StructuralParser;
#endregion

namespace DevExpress.CodeRush.Core {
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class NamespaceReferenceHelper {
        /// <summary>
        /// Placeholder token that ReplaceRootNamespace swaps for the active project's root
        /// namespace before a reference is declared.
        /// </summary>
        static private string STR_RootNamespace = "«RootNamespace»";

        /// <summary>
        /// The private constructor blocks instances, so every member is used through the type.
        /// </summary>
        private NamespaceReferenceHelper() { }
        /// <summary>
        /// Scans the keys one by one rather than using the sorted lookup, because the comparison
        /// may need to ignore case. A null list, null name or empty name gives false.
        /// </summary>
        static bool ContainsName(SortedList list, string name, bool ignoreCase) {
            if (list == null || name == null || name.Length == 0)
                return false;
            foreach (string key in list.Keys) {
                if (string.Compare(key, name, ignoreCase) == 0)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Keeps only the AspImportDirective instances produced by enumerating scope, in the order
        /// the enumeration yields them.
        /// </summary>
        static AspImportDirective[] GetAspNamespaceReferences(LanguageElement scope) {
            ArrayList list = new ArrayList();
            foreach (LanguageElement element in scope) {
                if (element is AspImportDirective)
                    list.Add(element);
            }
            return (AspImportDirective[])list.ToArray(typeof(AspImportDirective));
        }
        /// <summary>
        /// Compares case-insensitively when the language is not case sensitive. Directives whose
        /// Namespace is null are skipped, and a null or empty array gives false.
        /// </summary>
        static bool ContainsName(AspImportDirective[] directives, string name, bool isCaseSensetiveLanguage) {
            if (directives == null || directives.Length == 0)
                return false;
            int length = directives.Length;
            for (int i = 0; i < length; i++) {
                if (directives[i].Namespace != null && string.Compare(directives[i].Namespace, name, !isCaseSensetiveLanguage) == 0)
                    return true;
            }
            return false;

        }
        /// <summary>
        /// Only the file's direct child nodes are searched, so an html element nested deeper is not
        /// found and null is returned.
        /// </summary>
        static HtmlElement GetHtmlTag(LanguageElement file) {
            for (int i = 0; i < file.NodeCount; i++) {
                HtmlElement htmlElement = file.Nodes[i] as HtmlElement;
                if (htmlElement != null && htmlElement.HtmlElementType == HtmlElementType.Html)
                    return htmlElement;
            }
            return null;
        }
        static SourcePoint GetAspImportDirectiveInsPoint(LanguageElement file, AspImportDirective[] directives) {
            SourcePoint ins = new SourcePoint(1, 1);
            HtmlElement htmlElement = GetHtmlTag(file);
            if (htmlElement != null)
                ins = htmlElement.Range.Start;
            if (directives == null || directives.Length == 0)
                return ins;
            int length = directives.Length;
            int endLine = -1;
            for (int i = 0; i < length; i++) {
                AspImportDirective directive = directives[i];
                if (directive.Parent is SourceFile) {
                    if (directive.EndLine > endLine)
                        endLine = directive.EndLine;
                }
            }
            if (endLine == -1)
                return ins;
            endLine++;
            return new SourcePoint(endLine, 1);
        }
        /// <summary>
        /// Matches the element name "add" case-sensitively and the "namespace" attribute name
        /// case-insensitively. It returns null for any other node or when the attribute is absent.
        /// </summary>
        static string GetNamespaceFromXmlNode(XmlNode node) {
            if (node == null || node.Name != "add")
                return null;
            int attributesCount = node.Attributes.Count;
            for (int i = 0; i < attributesCount; i++) {
                XmlAttribute attr = node.Attributes[i];
                if (string.Compare(attr.Name, "namespace", true) == 0)
                    return attr.Value;
            }
            return null;
        }
        /// <summary>
        /// Depth-first search that checks the node itself before its children and returns the first
        /// node named "namespaces" in any case.
        /// </summary>
        static XmlNode GetNamespaceNode(XmlNode node) {
            if (node == null)
                return null;
            if (string.Compare(node.Name, "namespaces", true) == 0)
                return node;
            return GetNamespaceNode(node.ChildNodes);
        }
        /// <summary>
        /// Tries each node in turn and returns the first subtree that contains a namespaces
        /// element.
        /// </summary>
        static XmlNode GetNamespaceNode(XmlNodeList nodes) {
            if (nodes == null || nodes.Count == 0)
                return null;
            int count = nodes.Count;
            for (int i = 0; i < count; i++) {
                XmlNode node = GetNamespaceNode(nodes[i]);
                if (node != null)
                    return node;
            }
            return null;
        }
        /// <summary>
        /// Adds the non-empty namespace values from the children of the first namespaces element
        /// found anywhere in the document. StringCollection keeps duplicates, so a namespace listed
        /// in several config files is added once per file.
        /// </summary>
        static void CollectNamespacesFromXmlDocument(StringCollection coll, XmlDocument document) {
            if (coll == null || document == null)
                return;
            XmlNodeList nodes = document.ChildNodes;
            if (nodes == null || nodes.Count == 0)
                return;
            XmlNode namespaceNode = GetNamespaceNode(nodes);
            if (namespaceNode == null || namespaceNode.ChildNodes == null)
                return;
            int namespaceNodesCount = namespaceNode.ChildNodes.Count;
            for (int i = 0; i < namespaceNodesCount; i++) {
                XmlNode node = namespaceNode.ChildNodes[i];
                string nameSpace = GetNamespaceFromXmlNode(node);
                if (nameSpace != null && nameSpace.Length > 0)
                    coll.Add(nameSpace);
            }
        }
        /// <summary>
        /// A null, empty or missing path is silently ignored. Setting XmlResolver to null on both
        /// the reader and the document stops external resources from being resolved while loading.
        /// The finally block closes the reader even when Load throws, and parse errors still reach
        /// the caller.
        /// </summary>
        static void CollectNamespacesFromConfig(StringCollection coll, string path) {
            if (path == null || path.Length == 0 || !File.Exists(path))
                return;
            XmlTextReader reader = new XmlTextReader(path);
            reader.XmlResolver = null;
            try {
                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;
                document.Load(reader);
                CollectNamespacesFromXmlDocument(coll, document);

            } finally {
                reader.Close();
            }

        }
        /// <summary>
        /// Resolves the config path for the project, with the global or local choice passed
        /// through, and reads namespaces from it. A null collection does nothing.
        /// </summary>
        static void CollectNamespacesFromConfig(StringCollection coll, ProjectElement project, bool isGlobalConfig) {
            if (coll == null)
                return;
            string path = WebConfigHelper.GetConfigPath(project, isGlobalConfig);
            CollectNamespacesFromConfig(coll, path);
        }
        /// <summary>
        /// Case sensitivity comes from the language extension and is false when there is none. The
        /// directive is skipped if an existing import directive or a project-imported namespace
        /// already matches. The text comes from the language service for this document's extension
        /// and is inserted followed by CRLF.
        /// </summary>
        static void DeclareAspNamespaceReference(TextDocument doc, string namespaceName) {
            if (doc == null)
                return;
            LanguageElement file = doc.FileNode;
            if (file == null)
                return;
            bool isCaseSensetiveLanguage = false;
            if (doc.LanguageExtension != null)
                isCaseSensetiveLanguage = doc.LanguageExtension.IsCaseSensitive;
            AspImportDirective[] directives = GetAspNamespaceReferences(file);
            if (ContainsName(directives, namespaceName, isCaseSensetiveLanguage))
                return;
            if (ContainsInImportedNamespaces(doc, namespaceName, !isCaseSensetiveLanguage))
                return;
            SourcePoint ins = GetAspImportDirectiveInsPoint(file, directives);
            if (ins.IsEmpty)
                return;
            string directive = CodeRush.Language.GetUsingDirective(namespaceName, doc.LanguageExtension);
            if (CodeRush.StrUtil.IsNullOrEmpty(directive))
                return;
            doc.InsertText(ins, directive + "\r\n");
        }
        /// <summary>
        /// Same check with useFileUsingList set to true.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool ContainsInImportedNamespaces(SourceFile file, string namespaceName, bool ignoreCase) {
            return ContainsInImportedNamespaces(file, namespaceName, ignoreCase, true);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool ContainsInImportedNamespaces(SourceFile file, string namespaceName, bool ignoreCase, bool useFileUsingList) {
            if (file == null)
                return false;
            IProjectElement project = file.Project;
            if (project == null)
                return false;
            StringCollection strings = project.GetFileImportedNamespaces(file, useFileUsingList);
            if (strings == null)
                return false;
            foreach (string s in strings) {
                if (string.Compare(namespaceName, s, ignoreCase) == 0)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Returns SourcePoint.Empty to mean "nothing to insert" when the file already has the
        /// reference or the project imports it. ContainsReference always compares without case,
        /// whatever ignoreCase says; only the project check uses it.
        /// </summary>
        public static SourcePoint GetDeclarationPoint(SourceFile file, string namespaceName, bool ignoreCase) {
            if (ContainsReference(file, namespaceName) || ContainsInImportedNamespaces(file, namespaceName, ignoreCase))
                return SourcePoint.Empty;
            return GetDeclarationPoint(file);
        }
        /// <summary>
        /// With a start element, a reference declared inside any namespace enclosing it also
        /// counts, found by walking parents outward. The project check here passes useFileUsingList
        /// as false. A null start falls back to the three-argument overload.
        /// </summary>
        public static SourcePoint GetDeclarationPoint(SourceFile file, LanguageElement start, string namespaceName, bool ignoreCase) {
            if (start == null)
                return GetDeclarationPoint(file, namespaceName, ignoreCase);
            if (ContainsReference(file, namespaceName) || ContainsInImportedNamespaces(file, namespaceName, ignoreCase, false))
                return SourcePoint.Empty;
            Namespace nm = start.GetParent(LanguageElementType.Namespace) as Namespace;
            while (nm != null) {
                if (ContainsReference(nm, namespaceName))
                    return SourcePoint.Empty;
                nm = nm.GetParent(LanguageElementType.Namespace) as Namespace;
            }
            return GetDeclarationPoint(file);
        }
        public static SourcePoint GetDeclarationPoint(SourceFile file) {
            if (file == null)
                return SourcePoint.Empty;
            SourcePoint declarationPoint = GetAppropriateStartPoint(file);
            int namespaceReferenceEndLine = 0;
            LanguageElementType[] filter = GetFileRootFilter();
            ElementEnumerable elements = new ElementEnumerable(file, filter, false);
            foreach (LanguageElement element in elements) {
                if (element.ElementType == LanguageElementType.NamespaceReference)
                    namespaceReferenceEndLine = element.StartLine;
                else {
                    if (namespaceReferenceEndLine != 0) {
                        declarationPoint = new SourcePoint(namespaceReferenceEndLine + 1, 1);
                        break;
                    }
                    SourceRange range = element.GetFullBlockRange();
                    declarationPoint = new SourcePoint(range.Start.Line - 1, 1);
                    if (declarationPoint.Line <= 0)
                        declarationPoint = new SourcePoint(1, 1);
                    break;
                }
            }
            return declarationPoint;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool ContainsInImportedNamespaces(TextDocument doc, string namespaceName, bool ignoreCase) {
            if (doc == null)
                return false;
            ProjectElement project = doc.ProjectElement;
            SourceFile file = doc.FileNode as SourceFile;
            if (project == null || file == null)
                return false;
            StringCollection strings = project.GetFileImportedNamespaces(file);
            if (strings == null)
                return false;
            foreach (string s in strings) {
                if (string.Compare(namespaceName, s, ignoreCase) == 0)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Builds a using directive for the name with the language service and parses it in the
        /// given language. If that yields exactly one node and it is an alias reference, its Name
        /// is returned. Every other outcome gives an empty string.
        /// </summary>
        static string GetNamespaceReferenceNameFromAlias(string namespaceName, string langId) {
            if (string.IsNullOrEmpty(namespaceName))
                return string.Empty;
            string directive = CodeRush.Language.GetUsingDirective(namespaceName);
            if (string.IsNullOrEmpty(directive))
                return string.Empty;
            SourceFile file = CodeRush.Language.ParseString(directive, langId) as SourceFile;
            if (file == null || file.NodeCount != 1)
                return string.Empty;
            NamespaceReference refer = file.Nodes[0] as NamespaceReference;
            if (refer != null) {
                if (!refer.IsAlias)
                    return string.Empty;
                return refer.Name;
            }
            return string.Empty;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool ContainsInClassAliases(TextDocument doc, string namespaceName, bool ignoreCase) {
            if (doc == null || string.IsNullOrEmpty(namespaceName))
                return false;
            string referenceName = GetNamespaceReferenceNameFromAlias(namespaceName, doc.Language);
            if (string.IsNullOrEmpty(referenceName))
                return false;
            SourceFile file = doc.FileNode as SourceFile;
            if (file == null)
                return false;
            ElementEnumerable elements = new ElementEnumerable(file, LanguageElementType.NamespaceReference, false);
            foreach (LanguageElement element in elements) {
                NamespaceReference reference = element as NamespaceReference;
                if (reference != null)
                    if (reference.IsAlias && string.Compare(referenceName, reference.Name, ignoreCase) == 0)
                        return true;
            }
            return false;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool IsRootNamespace(TextDocument doc, string namespaceName, bool ignoreCase) {
            ProjectElement project = doc.ProjectElement;
            if (project == null || project.RootNamespace == null)
                return false;
            return string.Compare(namespaceName, project.RootNamespace, ignoreCase) == 0;
        }
        /// <summary>
        /// Option and include directives must stay above any inserted reference.
        /// </summary>
        static bool DirectiveShouldBeFirst(CompilerDirective directive) {
            return directive is OptionDirective || directive is IncludeDirective;
        }
        /// <summary>
        /// For a DelimiterCapableBlock this returns the start of its code range, which is inside
        /// its delimiters. Any other scope, including null, gives (1,1).
        /// </summary>
        static SourcePoint GetFirstPoint(LanguageElement scope) {
            DelimiterCapableBlock block = scope as DelimiterCapableBlock;
            if (block == null)
                return new SourcePoint(1, 1);
            return block.BlockCodeRange.Start;
        }
        static SourcePoint GetAppropriateStartPoint(LanguageElement scope) {
            SourcePoint start = GetFirstPoint(scope);
            if (scope == null)
                return start;
            int declarationEndLine = 0;
            if (scope.NodeCount > 0) {
                for (int i = 0; i < scope.NodeCount; i++) {
                    CodeElement decl = scope.Nodes[i] as CodeElement;
                    if (decl != null) {
                        SourceRange range = decl.Range;
                        declarationEndLine = range.Start.Line;
                        break;
                    }
                }
            }
            SourceFile file = scope.FileNode;
            if (file != null) {
                CompilerDirective directive = null;
                for (int i = 0; i < file.CompilerDirectives.Count; i++) {
                    CompilerDirective cd = file.CompilerDirectives[i];
                    if (cd != null) {
                        SourceRange range = cd.Range;
                        if (range.Start.Line < declarationEndLine && DirectiveShouldBeFirst(cd))
                            directive = cd;
                    }
                }
                if (directive != null)
                    return new SourcePoint(directive.EndLine + 1, 1);
            }
            return start;
        }
        /// <summary>
        /// Element kinds that may appear at file or namespace root: types, namespaces, references,
        /// comments, XML doc comments and preprocessor directives. A new array is built on each
        /// call.
        /// </summary>
        static LanguageElementType[] GetFileRootFilter() {
            return new LanguageElementType[] {
                LanguageElementType.XmlDocComment,
                LanguageElementType.Namespace,
                LanguageElementType.Interface,
                LanguageElementType.Class,
                LanguageElementType.IfDirective,
                LanguageElementType.Delegate,
                LanguageElementType.ElseDirective,
                LanguageElementType.Comment,
                LanguageElementType.Enum,
                LanguageElementType.Enumeration,
                LanguageElementType.ElifDirective,
                LanguageElementType.EndIfDirective,
                LanguageElementType.Struct,
                LanguageElementType.NamespaceReference,
                LanguageElementType.RegionDirective,
            };
        }
        /// <summary>
        /// Only namespace references reached by the filtered enumeration are checked, and names are
        /// always compared without case. A null file or empty name gives false.
        /// </summary>
        public static bool ContainsReference(LanguageElement file, string referenceName) {
            if (file == null || string.IsNullOrEmpty(referenceName))
                return false;
            LanguageElementType[] filter = GetFileRootFilter();
            ElementEnumerable elements = new ElementEnumerable(file, filter, false);
            foreach (LanguageElement element in elements) {
                if (element.ElementType == LanguageElementType.NamespaceReference)
                    if (string.Compare(element.Name, referenceName, true) == 0)
                        return true;
            }
            return false;
        }
        /// <summary>
        /// Works like GetDeclarationPoint(SourceFile), except that XML doc comments are treated
        /// like references so code goes below them. Also, the fallback is the element's block start
        /// itself, not the line above it.
        /// </summary>
        static SourcePoint GetCodeDeclarationPointInScope(TextDocument doc, LanguageElement scope) {
            SourcePoint declarationPoint = GetAppropriateStartPoint(scope);
            if (scope == null)
                return declarationPoint;
            int namespaceReferenceEndLine = 0;
            LanguageElementType[] filter = GetFileRootFilter();
            ElementEnumerable elements = new ElementEnumerable(scope, filter, false);
            foreach (LanguageElement element in elements) {
                if (element.ElementType == LanguageElementType.NamespaceReference || element.ElementType == LanguageElementType.XmlDocComment)
                    namespaceReferenceEndLine = element.StartLine;
                else {
                    if (namespaceReferenceEndLine != 0) {
                        declarationPoint = new SourcePoint(namespaceReferenceEndLine + 1, 1);
                        break;
                    }
                    SourceRange range = element.GetFullBlockRange();
                    declarationPoint = range.Start;
                    if (declarationPoint.Line <= 0)
                        declarationPoint = new SourcePoint(1, 1);
                    break;
                }
            }

            TextView view = doc.LastActiveView;
            if (view != null) {
                int caretLine = view.Caret.Line;
                if (namespaceReferenceEndLine > declarationPoint.Line && namespaceReferenceEndLine < caretLine)
                    declarationPoint = new SourcePoint(namespaceReferenceEndLine + 1, 1);
            }
            // If a comment sits at the chosen point, insertion moves to the line after the comment
            // ends, so the comment stays attached to what follows it.
            SourceFile file = doc.FileNode as SourceFile;
            Comment comment = file.GetChildAt(declarationPoint) as Comment;
            if (comment != null) {
                SourceRange commentRange = comment.Range;
                declarationPoint = new SourcePoint(commentRange.End.Line + 1, 1);
            }
            return declarationPoint;
        }
        /// <summary>
        /// The file-level point is always computed. It is returned for the FileBeforeNamespace
        /// style; otherwise the loop returns the point inside the first namespace in AllNamespaces.
        /// It also falls back to the file-level point when the file has no namespace.
        /// </summary>
        static SourcePoint GetCodeDeclarationPoint(TextDocument doc) {
            SourceFile file = doc.FileNode as SourceFile;
            SourcePoint fileScopeDeclPoint = GetCodeDeclarationPointInScope(doc, file);
            if (CodeRush.CodeStyle.NamespaceReferencesLocation == NamespaceReferencesLocation.FileBeforeNamespace)
                return fileScopeDeclPoint;
            foreach (LanguageElement namespaceElement in file.AllNamespaces)
                return GetCodeDeclarationPointInScope(doc, namespaceElement);
            return fileScopeDeclPoint;
        }
        /// <summary>
        /// True means the name is already usable and nothing should be inserted; a null
        /// NamespaceReferences list also counts as contained. The checks run in order: references,
        /// project imports, root namespace, class aliases and then includes.
        /// </summary>
        static bool DocumentContainsCodeNamespaceReference(TextDocument doc, string namespaceName, bool isCaseSensetiveLanguage) {
            SortedList namespaces = doc.NamespaceReferences;
            SortedList includes = doc.IncludeDirectives;
            if (namespaces == null || ContainsName(namespaces, namespaceName, !isCaseSensetiveLanguage))
                return true;
            if (ContainsInImportedNamespaces(doc, namespaceName, !isCaseSensetiveLanguage))
                return true;
            if (IsRootNamespace(doc, namespaceName, !isCaseSensetiveLanguage))
                return true;
            if (ContainsInClassAliases(doc, namespaceName, !isCaseSensetiveLanguage))
                return true;
            // A name beginning with "#" is treated as an include. The mark is removed and the rest
            // trimmed, so "# stdafx.h" becomes "stdafx.h" and is compared against the document's
            // include directive keys.
            if (namespaceName.Length != 0 && namespaceName.IndexOf("#") == 0) {
                string include = namespaceName.Remove(0, 1).Trim();
                if (ContainsName(includes, include, !isCaseSensetiveLanguage))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// True only when doc is the active document and the active namespace's full name equals
        /// namespaceName. Code inside that namespace needs no reference to it.
        /// </summary>
        static bool InActiveNamespace(TextDocument doc, string namespaceName, bool isCaseSensetiveLanguage) {
            TextDocument active = CodeRush.Documents.ActiveTextDocument;
            if (active == null || active != doc)
                return false;
            Namespace ns = CodeRush.Source.ActiveNamespace;
            if (ns == null)
                return false;
            return String.Compare(ns.FullName, namespaceName, !isCaseSensetiveLanguage) == 0;
        }
        /// <summary>
        /// Example: "«RootNamespace».Utils" with root namespace "App" becomes "App.Utils". The
        /// active project is used, not the document's project. The name is returned unchanged when
        /// it is empty or there is no project or root namespace.
        /// </summary>
        static string ReplaceRootNamespace(string namespaceName) {
            if (namespaceName == null || namespaceName == string.Empty)
                return namespaceName;
            ProjectElement project = CodeRush.Source.ActiveProject;
            if (project == null)
                return namespaceName;
            string rootNamespace = project.RootNamespace;
            if (rootNamespace == null || rootNamespace == string.Empty)
                return namespaceName;
            return namespaceName.Replace(STR_RootNamespace, rootNamespace);
        }
        /// <summary>
        /// Returns the end line of the first include whose name equals stdafx.h in any case. It
        /// returns -1 for non-C++ languages, a null file or no such include.
        /// </summary>
        static int GetIncludeStdafxLine(SourceFile fileNode) {
            if (!CodeRush.Language.IsCPlusPlus || fileNode == null)
                return -1;

            for (int i = 0; i < fileNode.CompilerDirectives.Count; i++) {
                IncludeDirective include = fileNode.CompilerDirectives[i] as IncludeDirective;
                if (include != null)
                    if (!string.IsNullOrEmpty(include.Name)) {
                        string headerName = include.Name.ToLower();
                        if (string.Compare(headerName, "stdafx.h", true) == 0)
                            return include.EndLine;
                    }
            }
            return -1;
        }
        /// <summary>
        /// Normalizes the name, returns early if it is already available or is the active
        /// namespace, then computes where a using directive belongs and inserts it.
        /// </summary>
        static void DeclareCodeNamespaceReference(TextDocument doc, string namespaceName) {
            if (doc == null)
                return;
            int stdafxIncludeLine = GetIncludeStdafxLine(doc.FileNode as SourceFile);
            LanguageExtensionBase ext = doc.LanguageExtension;
            bool isCaseSensetiveLanguage = ext != null && ext.IsCaseSensitive;
            namespaceName = ReplaceRootNamespace(namespaceName);
            if (DocumentContainsCodeNamespaceReference(doc, namespaceName, isCaseSensetiveLanguage))
                return;
            if (InActiveNamespace(doc, namespaceName, isCaseSensetiveLanguage))
                return;
            SourcePoint declarationPoint = GetCodeDeclarationPoint(doc);
            if (declarationPoint.Line <= stdafxIncludeLine)
                declarationPoint = new SourcePoint(stdafxIncludeLine + 1, 1);
            string directive = CodeRush.Language.GetUsingDirective(namespaceName);
            if (directive == null || directive.Length == 0)
                return;
            // When non-blank text precedes the point on its line, the directive starts on a new
            // line padded to the point's column. " ".PadRight(n) yields n spaces for n of at least
            // 1 and a single space otherwise. Example: offset 5 gives a line break plus 4 spaces.
            string textBefore, textAfter;
            doc.GetSurroundingText(declarationPoint, out textBefore, out textAfter);
            string refine = directive;
            if (!string.IsNullOrEmpty(textBefore)) {
                textBefore = textBefore.Trim();
                if (textBefore.Length > 0)
                    refine = "\r\n" + " ".PadRight(declarationPoint.Offset - 1) + refine;
            }
            refine += "\r\n";
            // When text follows the point past column 1, padding after the closing line break
            // keeps that text at its original column.
            if (!string.IsNullOrEmpty(textAfter) && declarationPoint.Offset > 1)
                refine += " ".PadRight(declarationPoint.Offset - 1);
            // With the FileAfterNamespace style and nothing before the point, one tab width of
            // spaces is prepended. Example: a TabSize of 4 gives 4 spaces.
            if (string.IsNullOrEmpty(textBefore) && CodeRush.CodeStyle.NamespaceReferencesLocation == NamespaceReferencesLocation.FileAfterNamespace)
                refine = new string(' ', (int)CodeRush.VSSettings.TextEditor.ActiveLanguage.TabSize) + refine;
            doc.InsertText(declarationPoint, refine);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static StringCollection GetAspImportedNamespaces() {
            ProjectElement project = CodeRush.Source.ActiveProject;
            return GetAspImportedNamespaces(project);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static StringCollection GetAspImportedNamespaces(ProjectElement project) {
            StringCollection coll = new StringCollection();
            if (project == null)
                return coll;
            CollectNamespacesFromConfig(coll, project, true);
            string[] paths = WebConfigHelper.GetLocalConfigPaths(project);
            if (paths != null) {
                int count = paths.Length;
                for (int i = 0; i < count; i++)
                    CollectNamespacesFromConfig(coll, paths[i]);
            }
            return coll;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void DeclareReference(string namespaceName) {
            TextDocument doc = CodeRush.Documents.ActiveTextDocument;
            DeclareReference(doc, namespaceName);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void DeclareReference(TextDocument document, string namespaceName) {
            if (document == null)
                return;
            if (namespaceName == null)
                return;
            namespaceName = namespaceName.Trim();
            if (namespaceName == "")
                return;
            if (SourceModelUtils.IsAspxFile(document.FileNode as SourceFile))
                DeclareAspNamespaceReference(document, namespaceName);
            else
                DeclareCodeNamespaceReference(document, namespaceName);
        }
    }
}
