/*
 * Helper queries and commands for the source model service. They find the element at the editor
 * caret, and check the active file, project and type for namespaces, assembly references, locals,
 * members and ancestors. They also resolve type names given as text into type elements, gather
 * comments and XML doc comments from element trees, and trigger reparses when defines or
 * configurations change. Caret lookups go through the document's SourceModelCache, which holds the
 * last node found together with the line and column where it was found. Configuration changes flow
 * from the event handlers into ReloadProjectDefines, which marks the affected files for reload,
 * hands them to the solution controller, and then raises the invalidation event. Several queries
 * fall back to the active file, namespace, document or element when the caller passes none.
 */
namespace DevExpress.CodeRush.Core
{
    using System.Collections;
    using System.Collections.Generic;
    using System;
    using System.ComponentModel;
    using System.IO;
    using DevExpress.CodeRush.Diagnostics.Parser;
    using DevExpress.CodeRush.StructuralParser;

    public sealed partial class SourceModelServices : Service, ISourceModelService, ISolutionParseControllerListener
    {
        #region Private members ...
        /// <summary>
        /// Counts the run of letters at the start of the text and stops at the first non-letter, so
        /// digits and underscores end the run too. For example, "abc1def" gives 3 and "1abc" gives
        /// 0, while null or empty text gives 0.
        /// </summary>
        private int GetWordRightCharCount(string right)
        {
            if (right == null || right.Length == 0)
                return 0;
            int result = 0;
            for (int i = 0; i < right.Length; i++)
            {
                if (!char.IsLetter(right[i]))
                    break;
                result++;
            }
            return result;
        }
        /// <summary>
        /// Tells whether the file, or the active file when none is passed, already has a using
        /// entry for the namespace. Each entry goes through SourceModelUtils.ReplaceAccessOperators
        /// and is then compared exactly and case-sensitively with the name. An empty name, no
        /// available file or an empty using list gives false.
        /// </summary>
        private bool NamespaceReferenceExists(SourceFile targetFile, string namespaceName)
        {
            if (string.IsNullOrEmpty(namespaceName))
                return false;
            if (targetFile == null)
                targetFile = ActiveSourceFile;
            if (targetFile == null)
                return false;
            // Only the values of the sorted list are read, by index, and each is cast to a string.
            // The keys play no part in the match.
            SortedList usings = targetFile.UsingList;
            if (usings == null || usings.Count == 0)
                return false;
            int count = usings.Count;
            for (int index = 0; index < count; index++)
            {
                string usingName = (string)usings.GetByIndex(index);
                if (SourceModelUtils.ReplaceAccessOperators(usingName) == namespaceName)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Treats any name containing '&lt;' or '(' as generic, so both "List&lt;int&gt;" and
        /// "List(Of Integer)" qualify. The test is purely textual and does not check that the
        /// brackets are balanced.
        /// </summary>
        private bool IsGenericTypeName(string identifier)
        {
            if (identifier == null || identifier.Length == 0)
                return false;
            return identifier.IndexOfAny(new char[] { '<', '(' }) >= 0;
        }
        /// <summary>
        /// Resolves an element's declared type through the shared source tree resolver. A type
        /// element is returned as it is. A type reference is followed one step further only when
        /// its TypeReferenceType is Variable, by resolving its BaseType. Any other kind of result
        /// gives null.
        /// </summary>
        private ITypeElement GetDeclarationType(IElement declaration)
        { 
            IElement type = ParserServices.SourceTreeResolver.ResolveElementType(declaration);
            if (type == null)
                return null;
            ITypeElement typeElement = type as ITypeElement;
            if (typeElement != null)
                return typeElement;
            ITypeReferenceExpression reference = type as ITypeReferenceExpression;
            if (reference != null)
            {
                if (reference.TypeReferenceType == TypeReferenceType.Variable)
                    return ParserServices.SourceTreeResolver.ResolveExpression(reference.BaseType) as ITypeElement;
            }
            return null;
        }
        /// <summary>
        /// Returns the namespace an expression names. It gives null when the expression is not a
        /// ReferenceExpressionBase, when QualifiedExpressionHelper.HasCleanReferences is false, or
        /// when the expression resolves to something that is not a namespace.
        /// </summary>
        private INamespaceElement GetNamespace(Expression expr)
        {
            if (expr == null || !(expr is ReferenceExpressionBase))
                return null;
            if (!QualifiedExpressionHelper.HasCleanReferences(expr))
                return null;
            return expr.Resolve(Resolver) as INamespaceElement;
        }
        /// <summary>
        /// Tests whether the given namespace, or the active one when none is passed, equals the
        /// named namespace or is nested in it. Nesting is a prefix test with the language's type
        /// access operator appended. With ".", an active "A.B.C" matches "A.B" and "A", but "A.Bx"
        /// does not match "A.B".
        /// </summary>
        private bool TypeInsideActiveNamespace(Namespace targetNamespace, string namespaceName)
        {
            if (string.IsNullOrEmpty(namespaceName))
                return false;
            string activeNamespaceName = targetNamespace == null ? ActiveNamespaceName : targetNamespace.FullName;
            if (string.IsNullOrEmpty(activeNamespaceName))
                return false;
            if (activeNamespaceName == namespaceName)
                return true;
            if (activeNamespaceName.StartsWith(namespaceName + (ParserServices.LanguageService.TypeAccessOperator)))
                return true;
            return false;
        }
        /// <summary>
        /// Shortens the type arguments inside a full generic name. For each activated type
        /// parameter, it resolves the argument and asks StripNamespace for the form suited to the
        /// target file and namespace. It then replaces the first occurrence of the argument's full
        /// name in fullName with that form. With no file, no generic element or no type parameters,
        /// fullName comes back unchanged.
        /// </summary>
        private string StripNamespacesInTypeParameters(SourceFile targetFile, Namespace targetNamespace, IGenericElement genericElement, string fullName, bool checkForBuiltInType)
        {
            if (targetFile == null || genericElement == null)
                return fullName;
            ITypeParameterCollection typeParams = genericElement.TypeParameters;
            if (typeParams == null || typeParams.Count == 0)
                return fullName;
            foreach (ITypeParameter param in typeParams)
            {
                if (param == null || !param.IsActivated)
                    continue;
                ITypeReferenceExpression activeType = param.ActivatedType;
                if (activeType == null)
                    continue;
                IElement resolvedType = activeType.Resolve(ParserServices.SourceTreeResolver);
                if (resolvedType == null)
                    continue;
                string name = resolvedType.FullName;
                string strippedName = StripNamespace(targetFile, targetNamespace, resolvedType as ITypeElement, name, checkForBuiltInType);
                // A parameter whose name StripNamespace leaves as it is needs no edit, and
                // skipping it keeps the search below from touching a later occurrence.
                if (name == strippedName)
                    continue;
                // Each pass edits the first remaining occurrence. With two arguments that are both
                // System.String, the first pass rewrites one occurrence and the second pass then
                // finds and rewrites the other, so both end up shortened.
                int index = fullName.IndexOf(name);
                if (index >= 0)
                {
                    fullName = fullName.Remove(index, name.Length);
                    fullName = fullName.Insert(index, strippedName);
                }
            }
            return fullName;
        }
        /// <summary>
        /// Finds the source file an element belongs to through FirstFile. When that is not a
        /// SourceFile, the element itself is used if it is one, so passing a SourceFile returns it
        /// directly.
        /// </summary>
        private SourceFile GetFileNode(IElement element)
        {
            if (element == null)
                return null;
            SourceFile file = element.FirstFile as SourceFile;
            if (file == null)
                file = element as SourceFile;
            return file;
        }
        /// <summary>
        /// Looks up the file at filePath for an element. The element's own file is returned when
        /// its name matches the path, ignoring case. Otherwise the element's project is searched
        /// with FindDiskFile. A null or empty path, or an element with no project, gives null.
        /// </summary>
        private SourceFile GetFileNode(IElement element, string filePath)
        {
            if (element == null || filePath == null || filePath.Length == 0)
                return null;
            SourceFile file = GetFileNode(element);
            if (file != null && string.Compare(file.Name, filePath, true) == 0)
                return file;
            IProjectElement project = element.Project;
            if (project == null)
                return null;
            return project.FindDiskFile(filePath) as SourceFile;
        }
        /// <summary>
        /// Locates the define directive behind a macro, using the file path and name range stored
        /// in the MacroInfo. The file is found through the element's project, and the directive
        /// returned is the one whose range contains the start of that name range.
        /// </summary>
        private DefineDirective GetMacroDefinition(IElement element, MacroInfo macroInfo)
        {
            if (element == null || macroInfo == null || element.Project == null)
                return null;
            string sourceFile = macroInfo.MacroDefinitionFilePath;
            SourceRange nameRange = macroInfo.MacroDefinitionNameRange;
            SourceFile fileNode = GetFileNode(element, sourceFile);
            if (fileNode == null)
                return null;
            return GetDefineDirective(fileNode, nameRange.Start);
        }
        /// <summary>
        /// Walks the file's compiler directive tree rather than its code tree, and returns the
        /// first DefineDirective whose range contains the point. Nodes of other kinds are skipped,
        /// and an empty point gives null without a walk.
        /// </summary>
        private DefineDirective GetDefineDirective(SourceFile fileNode, SourcePoint point)
        {
            if (fileNode == null || point.IsEmpty)
                return null;
            SourceTreeEnumerator enumerator = new SourceTreeEnumerator(fileNode.CompilerDirectiveRootNode);
            while (enumerator.MoveNext())
            {
                LanguageElement current = enumerator.Current as LanguageElement;
                if (current is DefineDirective)
                    if (current.Range.Contains(point))
                        return current as DefineDirective;
            }
            return null;
        }
        /// <summary>
        /// Finds the language element at the caret of the active text view, after parsing the
        /// document first when canParse is set. A cache hit at the same caret position returns the
        /// stored node at once. Otherwise the node is searched for, adjusted, and stored back in
        /// the cache with the caret's line and column.
        /// </summary>
        private LanguageElement GetActive(bool canParse)
        {
            TextView view = CodeRush.TextViews.Active;
            if (view == null)
                return null;
            TextDocument doc = view.TextDocument;
            if (doc == null)
                return null;
            if (canParse)
                ParseIfNeeded(doc);
            LanguageElement oldNode = null;
            TextViewCaret caret = view.Caret;
            int line = caret.Line;
            int offset = caret.Offset;
            SourceModelCache cache = doc.SourceModelCache;
            if (cache.CurrentNode != null)
            {
                if (cache.PositionMatches(line, offset))
                    return cache.CurrentNode;
                // After the caret has moved, the search for the new position starts from the
                // previously cached node's GetNodeAt instead of the document.
                oldNode = cache.CurrentNode.GetNodeAt(line, offset);
            }
            else
                oldNode = doc.GetNodeAt(line, offset, canParse);
            // The node passes through GetNextSiblingIfStartMatches with the caret point before it
            // is cached, so both the cache and the caller get the adjusted node.
            oldNode = GetNextSiblingIfStartMatches(oldNode, caret.SourcePoint);
            // The position is saved with the node so the next call can compare the caret against
            // it through PositionMatches.
            cache.LastColumnChecked = offset;
            cache.LastLineChecked = line;
            cache.CurrentNode = oldNode;
            return oldNode;
        }
        /// <summary>
        /// The solution is opened first, and only then are project elements assigned to the
        /// documents that are already open.
        /// </summary>
        internal void HandleCodeRushLoaded()
        {
            OpenSolution();
            AssignProjectElementsToOpenDocuments();
        }
        internal void StartSolutionParseOnCodeRushLoaded()
        {
            StartSolutionParse();
        }
        /// <summary>
        /// Each visibility call creates its own VisibilityChanger, and the service keeps no changer
        /// between calls.
        /// </summary>
        public bool CanChangeVisibility(AccessSpecifiedElement element)
        {
            VisibilityChanger changer = new VisibilityChanger();
            return changer.CanChangeVisibility(element);
        }
        public MemberVisibility[] GetSupportedVisibilities(AccessSpecifiedElement element)
        {
            VisibilityChanger changer = new VisibilityChanger();
            return changer.GetSupportedVisibilities(element);
        }
        /// <summary>
        /// A single element is wrapped in a one-element array and handled by the list overload.
        /// </summary>
        public void ChangeVisibility(AccessSpecifiedElement element, MemberVisibility newVisibility)
        {
            ChangeVisibility(new AccessSpecifiedElement[] { element }, newVisibility);
        }
        public void ChangeVisibility(AccessSpecifiedElement[] elementList, MemberVisibility newVisibility)
        {
            VisibilityChanger changer = new VisibilityChanger();
            changer.ChangeVisibility(elementList, newVisibility);
        }
        /// <summary>
        /// On a solution configuration change, defines are reloaded for each project of the active
        /// solution. Any files the loader reports are then reparsed.
        /// </summary>
        private void ehSolutionConfigurationChanged(SolutionConfigurationChangedEventArgs ea)
        {
            SolutionElement solution = CodeRush.Source.ActiveSolution;
            if (solution == null)
                return;
            foreach (ProjectElement project in solution.AllProjects)
                ReloadProjectDefines(project);
        }
        /// <summary>
        /// Returns the project's automation Object when it is a VSLangProj.VSProject, and null
        /// otherwise. An exception thrown while reading Object is logged, and null is returned.
        /// </summary>
        private VSLangProj.VSProject GetVSLangProject(EnvDTE.Project project)
        {
            if (project == null)
                return null;
            VSLangProj.VSProject vsProject = null;
            try
            {
                if (!(project.Object is VSLangProj.VSProject))
                    return null;
                vsProject = (VSLangProj.VSProject)project.Object;
            }
            catch (Exception ex)
            {
                DevExpress.CodeRush.Diagnostics.LogBase<Log>.SendException(ex);
            } 
            return vsProject;
        }
        /// <summary>
        /// Handles a configuration change for one named project. Each project in the active
        /// solution whose name matches exactly, case included, has its assembly references synced
        /// against its VSProject and its defines reloaded. A project with no VSProject object keeps
        /// both its references and its defines as they are.
        /// </summary>
        private void ehProjectConfigurationChanged(DevExpress.CodeRush.Common.EventsArgs.ProjectConfigurationChangedEventArgs ea)
        {
            string projName = ea.ProjectName;
            if (string.IsNullOrEmpty(projName))
                return;

            SolutionElement solution = CodeRush.Source.ActiveSolution;
            if (solution == null)
                return;

            foreach (ProjectElement project in solution.AllProjects)
            {
                if (projName != project.Name)
                    continue;

                // The EnvDTE project is found by the project's full name and then unwrapped to its
                // VSProject.
                EnvDTE.Project dteProject = CodeRush.Solution.FindEnvDTEProject(project.FullName);
                VSLangProj.VSProject vsProject = GetVSLangProject(dteProject); 
                if (vsProject != null)
                {
                    // Update all Reference\Resolved files
                    if (project.AssemblyReferences != null)
                        for (int i = 0; i < project.AssemblyReferences.Count; ++i)
                        {
                            AssemblyReference reference = project.AssemblyReferences[i] as AssemblyReference;
                            if (reference != null) 
                                reference.SyncIfNeeded(vsProject);
                        }
                    // Load new defines
                    ReloadProjectDefines(project); 
                }
            }
        }
        #endregion

        #region Publics

        /// <summary>
        /// Marks each non-null file as needing a reload with its symbols not built. All the files
        /// are then sent in one ParseFiles call to the solution controller, and the invalidation
        /// event is raised with the same list. Null entries are skipped, and a null or empty
        /// sequence does nothing.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ReparseFiles(IEnumerable<SourceFile> files)
        {
            if (files == null)
                return;
            NodeList parseTargets = new NodeList();
            List<SourceFile> changedFiles = new List<SourceFile>();
            foreach (SourceFile file in files)
                if (file != null)
                {
                    file.SymbolsBuilt = false;
                    file.NeedReload = true;
                    parseTargets.Add(file);
                    changedFiles.Add(file);
                }
            if (parseTargets != null && parseTargets.Count > 0)
            {
                _SolutionController.ParseFiles(parseTargets);
                EventNexus.OnFilesInvalidatedAfterConfigurationChange(changedFiles);
            }
        }
        /// <summary>
        /// Asks the project's language loader to reload its defines; the loader returns an array of
        /// source file paths. Each path is matched to a project file with FindDiskFile, and the
        /// matches go through the same mark, parse and notify steps as ReparseFiles. Paths with no
        /// matching file are dropped. Nothing happens when the project, its EnvDTE project or a
        /// loader is missing, or when no paths come back.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ReloadProjectDefines(ProjectElement project)
        {
            if (project == null)
                return;
            EnvDTE.Project envDTEProject = LanguageServices.GetActiveEnvDTEProject(project);
            if (envDTEProject == null)
                return;
            ProjectLoaderBase projectLoader = CodeRush.Language.GetProjectLoader(envDTEProject);
            if (projectLoader == null)
                return;
            string[] sourceFiles = projectLoader.ReloadDefines(project, envDTEProject);
            if ((sourceFiles == null) || (sourceFiles.Length == 0))
                return;
            NodeList parseTargets = new NodeList();
            List<SourceFile> changedFiles = new List<SourceFile>();
            for (int i = 0; i < sourceFiles.Length; i++)
            {
                SourceFile file = project.FindDiskFile(sourceFiles[i]);
                if (file != null)
                {
                    file.SymbolsBuilt = false;
                    file.NeedReload = true;
                    parseTargets.Add(file);
                    changedFiles.Add(file);
                }
            }
            if (parseTargets != null && parseTargets.Count > 0)
            {
                _SolutionController.ParseFiles(parseTargets);
                EventNexus.OnFilesInvalidatedAfterConfigurationChange(changedFiles);
            }
        }
        /// <summary>Obsolete. Use DeclareNamespaceReference instead.</summary>
        [Obsolete("Use DeclareNamespaceReference instead."), EditorBrowsable(EditorBrowsableState.Never)]
        public void DeclareReference(string aNamespace)
        {
            DeclareNamespaceReference(aNamespace);
        }
        /// <summary>
        /// Parses text such as "List&lt;int&gt;" into a type reference expression, using the
        /// expression parser of the active language. Null or empty text, or a missing parser or
        /// expression parser, gives null.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TypeReferenceExpression GetTypeRefExpression(string identifier)
        {
            if (identifier == null || identifier.Length == 0)
                return null;
            ParserBase p = ParserServices.LanguageService.GetParserFromLanguageID(ParserServices.LanguageService.Active);
            if (p == null)
                return null;
            ExpressionParserBase ep = p.ExpressionParser;
            if (ep == null)
                return null;
            TypeReferenceExpression result = ep.ParseTypeReferenceExpression(identifier);
            if (result == null)
                return null;
            return result;
        }
        /// <summary>
        /// Returns the element type of a reference that has one, and null for a null reference or
        /// one without an element type.
        /// </summary>
        private ITypeReferenceExpression GetBaseType(ITypeReferenceExpression element)
        {
            if (element == null)
                return null;
            if (!element.HasElementType)
                return null;
            return element.GetElementType();
        }

        /// <summary>
        /// Tells whether an element lies fully inside one of its file's macro ranges. Languages
        /// without macro support and TextLine elements are ruled out first. The test uses
        /// ContainsFullRange, so an element that only partly overlaps a macro range gives false.
        /// </summary>
        public bool InMacroCall(LanguageElement element)
        {
            if (element == null)
                return false;
            string language = ParserServices.LanguageService.GetLanguageID(element);
            if (!ParserServices.LanguageService.SupportsMacroses(language))
                return false;
            if (element.ElementType == LanguageElementType.TextLine)
                return false;
            SourceFile sourceFile = element.FileNode;
            if (sourceFile == null)
                return false;
            MacroInfoCollection macros = sourceFile.MacroRanges;
            return macros != null && macros.ContainsFullRange(element.Range);
        }

        /// <summary>
        /// Checks the active project's assembly references for a name, ignoring case. A trailing
        /// '*' makes this a prefix match against the whole identity. Without it, an identity
        /// containing a backslash is treated as a file path and reduced to its file name without
        /// extension before an exact comparison.
        /// </summary>
        public bool AssemblyReferenced(string assemblyName)
        {
            if (assemblyName == null || assemblyName == string.Empty)
                return false;
            ProjectElement project = ActiveProject;
            if (project == null || project.AssemblyReferences == null)
                return false;
            // For example, "System.Xml*" matches the identity "System.Xml.Linq". The name "mylib"
            // matches the identity "lib\MyLib.dll" once that identity is reduced to "mylib".
            bool wildcardSpecified = assemblyName.EndsWith("*");
            if (wildcardSpecified)
                assemblyName = assemblyName.Substring(0, assemblyName.Length - 1);
            // Lower-casing both the name and each identity makes the prefix match
            // case-insensitive. The exact branch also compares while ignoring case.
            assemblyName = assemblyName.ToLower();
            for (int i = 0; i < project.AssemblyReferences.Count; ++i)
            {
                AssemblyReference ar = project.AssemblyReferences[i] as AssemblyReference;
                if (ar == null)
                    continue;
                if (ar.Identity == null)
                    continue;
                string witness = ar.Identity.ToLower();
                if (wildcardSpecified)
                {
                    if (witness.StartsWith(assemblyName))
                        return true;
                    else
                        continue;
                }
                else
                {
                    string identityToCompare = witness;
                    // Strip file extension to compare "file reference"
                    if (identityToCompare.Contains(@"\"))
                        identityToCompare = Path.GetFileNameWithoutExtension(identityToCompare);
                    if (string.Compare(identityToCompare, assemblyName, true) == 0)
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// The work is done by NamespaceReferenceHelper, and the obsolete DeclareReference forwards
        /// here as well.
        /// </summary>
        public void DeclareNamespaceReference(string namespaceName)
        {
            NamespaceReferenceHelper.DeclareReference(namespaceName);
        }
        /// <summary>
        /// Searches for a local declaration of the identifier, starting from the active element.
        /// </summary>
        public bool DeclaresLocal(string identifier)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(identifier))
                return false;
            LanguageElement declaration = CodeRush.Refactoring.FindLocalDeclaration(Active, identifier);
            return declaration != null;
        }
        /// <summary>
        /// Goes through each local declared in the active method or property and resolves its
        /// declared type. It returns true for the first local whose type element gives true for
        /// Is(fullName). Locals with no type reference, or whose type does not resolve to a type
        /// element, are skipped.
        /// </summary>
        public bool DeclaresLocalOfType(string fullName)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(fullName))
                return false;
            LanguageElement methodOrProperty = ActiveMethodOrProperty;
            LanguageElementCollection decls = CodeRush.Refactoring.FindAllLocalDeclarations(methodOrProperty);
            foreach (BaseVariable var in decls)
            {
                TypeReferenceExpression type = var.MemberTypeReference;
                if (type == null)
                    continue;
                ITypeElement te = type.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
                if (te == null)
                    continue;
                if (te.Is(fullName))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Searches only the active type, and only when that type is a TypeDeclaration. Passing
        /// false keeps base types out of the member search.
        /// </summary>
        public bool DeclaresMember(string memberName)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(memberName))
                return false;
            TypeDeclaration type = ActiveType as TypeDeclaration;
            if (type == null)
                return false;
            return GetMember(type, memberName, false) != null;
        }
        /// <summary>
        /// Starts from the type that GetStartTypeDeclaration returns and uses its DescendsFrom, so
        /// the answer covers that type rather than every type in the file.
        /// </summary>
        public bool DescendsFrom(string ancestorClassName)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(ancestorClassName))
                return false;
            ITypeElement td = GetStartTypeDeclaration();
            if (td == null)
                return false;
            return td.DescendsFrom(ancestorClassName);
        }
        /// <summary>
        /// Parses the active text document; when there is no active document, nothing happens.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void DoParse()
        {
            DoParse((TextDocument)null);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void DoParse(TextDocument textDocument)
        {
            if (textDocument == null)
            {
                textDocument = CodeRush.Documents.ActiveTextDocument;
                if (textDocument == null)
                    return;
            }
            textDocument.DoParse();
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public LanguageElement ElementFromLocation(string location)
        { 
            return null;
        }
        /// <summary>
        /// Resolves a type name in the scope of the active element. Null or empty names give null.
        /// </summary>
        public ITypeElement FindType(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
                return null;
            return FindType(typeName, Active);
        }
        /// <summary>
        /// Resolves a type name as seen from startNode. The text is parsed into a type reference
        /// and given startNode as its parent before resolution. If that fails, ResolveType is tried
        /// by name on startNode. A result that is itself a type reference is resolved once more
        /// through its element type. The shared resolver is used when it is a SourceTreeResolver;
        /// otherwise a new one with default options is built.
        /// </summary>
        public ITypeElement FindType(string typeToFind, LanguageElement startNode)
        {
            SourceTreeResolver sourceTreeResolver = ParserServices.SourceTreeResolver as SourceTreeResolver;
            if (sourceTreeResolver == null)
            {
                SourceTreeResolverOptions options = new SourceTreeResolverOptions();
                sourceTreeResolver = new SourceTreeResolver(options);
            }
            TypeReferenceExpression typeref = GetTypeRefExpression(typeToFind);
            if (typeref == null)
                return null;
            typeref.SetParent(startNode);
            IElement result = sourceTreeResolver.ResolveType(typeref);
            // The fallback works from the raw text, so a name still resolves when its parsed
            // reference does not.
            if (result == null)
                result = sourceTreeResolver.ResolveType(startNode, typeToFind);
            if (result == null)
                return null;
            if (result is ITypeElement)
                return (ITypeElement)result;
            else if (result is ITypeReferenceExpression)
            {
                // Only a reference that has an element type is followed; one without an element
                // type gives null.
                ITypeReferenceExpression baseType = GetBaseType((ITypeReferenceExpression)result);
                if (baseType == null)
                    return null;
                return sourceTreeResolver.ResolveType(baseType) as ITypeElement;
            }
            return null;
        }
        public IElementCollection FindTypes(string typeToFind)
        {
            return FindTypes(typeToFind, Active);
        }
        /// <summary>
        /// Unlike FindType, this always builds a new resolver with default options and returns the
        /// collection that ResolveTypes gives for the name.
        /// </summary>
        public IElementCollection FindTypes(string typeToFind, LanguageElement startNode)
        {
            SourceTreeResolverOptions options = new SourceTreeResolverOptions();
            SourceTreeResolver resolver = new SourceTreeResolver(options);
            return resolver.ResolveTypes(startNode, typeToFind, false);
        }
        /// <summary>
        /// The plain comment getters forward to SourceModelUtils, while the XML doc variants below
        /// do their tree walk in this class.
        /// </summary>
        public CommentCollection GetCommentsFromNodes(NodeList nodes)
        {
            return SourceModelUtils.GetCommentsFromNodes(nodes);
        }
        public void GetCommentsFromNodes(CommentCollection comments, NodeList nodes)
        {
            SourceModelUtils.GetCommentsFromNodes(comments, nodes);
        }
        public CommentCollection GetComments(SourceFile file)
        {
            return SourceModelUtils.GetComments(file);
        }
        public void GetComments(CommentCollection comments, CodeElement element)
        {
            SourceModelUtils.GetComments(comments, element);
        }
        public CommentCollection GetComments(CodeElement element)
        {
            return SourceModelUtils.GetComments(element);
        }
        /// <summary>
        /// The GetProperty, GetMethod and GetMember overloads all end in the four-argument
        /// GetMember. The shorter forms search base types by default and pick the property, method
        /// or member filter.
        /// </summary>
        public IPropertyElement GetProperty(ITypeElement type, string propertyName)
        {
            return GetProperty(type, propertyName, true);
        }
        public IPropertyElement GetProperty(ITypeElement type, string propertyName, bool searchInBaseTypes)
        {
            return GetMember(type, propertyName, ElementFilters.Property, searchInBaseTypes) as IPropertyElement;
        }
        public IMethodElement GetMethod(ITypeElement type, string methodName)
        {
            return GetMethod(type, methodName, true);
        }
        public IMethodElement GetMethod(ITypeElement type, string methodName, bool searchInBaseTypes)
        {
            return GetMember(type, methodName, ElementFilters.Method, searchInBaseTypes) as IMethodElement;
        }
        public IMemberElement GetMember(ITypeElement type, string name)
        {
            return GetMember(type, name, true);
        }
        public IMemberElement GetMember(ITypeElement type, string name, bool searchInBaseTypes)
        {
            return GetMember(type, name, ElementFilters.Member, searchInBaseTypes);
        }
        /// <summary>
        /// A null type or null name gives null. Otherwise the lookup is done by the type's
        /// FindMember with the given filter and base-type flag.
        /// </summary>
        public IMemberElement GetMember(ITypeElement type, string name, IElementFilter filter, bool searchInBaseTypes)
        {
            if (type == null || name == null)
                return null;
            return type.FindMember(name, filter, searchInBaseTypes);
        }
        /// <summary>
        /// Builds a new collection from the XML doc comments of each node. A node that is not a
        /// CodeElement adds nothing, because GetXmlDocComments returns an empty collection for
        /// null.
        /// </summary>
        public CommentCollection GetXmlDocCommentsFromNodes(NodeList nodes)
        {
            CommentCollection comments = new CommentCollection();
            for (int i = 0; i < nodes.Count; i++)
            {
                CodeElement element = nodes[i] as CodeElement;
                comments.AddRange(GetXmlDocComments(element));
            }
            return comments;
        }

        /// <summary>
        /// Appends into the caller's collection instead of building one per node. A null collection
        /// or a null node list does nothing.
        /// </summary>
        public void GetXmlDocCommentsFromNodes(CommentCollection comments, NodeList nodes)
        {
            if (comments == null || nodes == null)
                return;
            for (int i = 0; i < nodes.Count; i++)
            {
                CodeElement element = nodes[i] as CodeElement;
                GetXmlDocComments(comments, element);
            }
        }
        /// <summary>
        /// Reads the file's AllXmlDocComments directly, without walking its elements.
        /// </summary>
        public CommentCollection GetXmlDocComments(SourceFile file)
        {
            return file.AllXmlDocComments;
        }

        /// <summary>
        /// Collects the element's own doc comment, then those of its detail nodes, then those of
        /// its child nodes, in that order. The recursion with GetXmlDocCommentsFromNodes stops at
        /// nodes that have no detail or child nodes.
        /// </summary>
        public CommentCollection GetXmlDocComments(CodeElement element)
        {
            CommentCollection comments = new CommentCollection();
            if (element != null)
            {
                if (element.DocComment != null)
                    comments.Add(element.DocComment);
                comments.AddRange(GetXmlDocCommentsFromNodes(element.DetailNodes));
                comments.AddRange(GetXmlDocCommentsFromNodes(element.Nodes));
            }
            return comments;
        }

        /// <summary>
        /// Walks in the same order as the returning overload, but adds every comment straight into
        /// the given collection, so no intermediate collections are built.
        /// </summary>
        public void GetXmlDocComments(CommentCollection comments, CodeElement element)
        {
            if (comments == null || element == null)
                return;
            if (element.DocComment != null)
                comments.Add(element.DocComment);
            GetXmlDocCommentsFromNodes(comments, element.DetailNodes);
            GetXmlDocCommentsFromNodes(comments, element.Nodes);
        }
        #endregion

    }
}
