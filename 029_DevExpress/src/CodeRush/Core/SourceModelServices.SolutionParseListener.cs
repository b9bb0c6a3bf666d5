/*
 * Part of a service class that forwards source-model queries to SourceModelUtils, relays parser
 * callbacks as EventNexus events, and keeps project elements in step with files added to, removed
 * from or renamed in the solution. When the whole solution finishes parsing, it clears the
 * resolving cache and the global string storage before raising its event, then parses every open
 * C++ text document again. It also builds display text for a type's name and its namespace from a
 * full type name. A private cache holds element lists keyed by the arguments of an iteration.
 */
namespace DevExpress.CodeRush.Core {
    public sealed partial class SourceModelServices : Service, DevExpress.CodeRush.StructuralParser.ISourceModelService, DevExpress.CodeRush.StructuralParser.ISolutionParseControllerListener {
        /// <summary>
        /// Static, so one setting is shared by every instance and any caller can change it; it
        /// starts as ParseTriggers.Default.
        /// </summary>
        public static ParseTriggers ParseTrigger = ParseTriggers.Default;
        /// <summary>
        /// Each hidden lookup here forwards directly to SourceModelUtils. Overloads without a
        /// recursive flag pass false, and FindTypeOrNamespace with a flag, FindElementByLocation
        /// and FindTypeOrNamespaceByLocation add a fixed true as the last argument, whose meaning
        /// is set inside SourceModelUtils.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public DevExpress.CodeRush.StructuralParser.LanguageElementCollection FindMembers(DevExpress.CodeRush.StructuralParser.LanguageElement element, string name) {
            return DevExpress.CodeRush.StructuralParser.SourceModelUtils.FindMembers(element, name);
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public DevExpress.CodeRush.StructuralParser.LanguageElement FindTypeOrNamespace(DevExpress.CodeRush.StructuralParser.LanguageElement element, string name) {
            return DevExpress.CodeRush.StructuralParser.SourceModelUtils.FindTypeOrNamespace(element, name);
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public DevExpress.CodeRush.StructuralParser.LanguageElement FindTypeOrNamespace(DevExpress.CodeRush.StructuralParser.LanguageElement element, string name, bool recursive) {
            return DevExpress.CodeRush.StructuralParser.SourceModelUtils.FindTypeOrNamespace(element, name, recursive, true);
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public DevExpress.CodeRush.StructuralParser.LanguageElement FindElementByLocation(DevExpress.CodeRush.StructuralParser.LanguageElementCollection elements, string location) {
            return DevExpress.CodeRush.StructuralParser.SourceModelUtils.FindElementByLocation(elements, location, true);
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public DevExpress.CodeRush.StructuralParser.Namespace FindNamespaceByLocation(DevExpress.CodeRush.StructuralParser.LanguageElement element, string location) {
            return DevExpress.CodeRush.StructuralParser.SourceModelUtils.FindNamespaceByLocation(element, location);
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public DevExpress.CodeRush.StructuralParser.LanguageElement FindTypeOrNamespaceByLocation(DevExpress.CodeRush.StructuralParser.LanguageElement element, string location) {
            return DevExpress.CodeRush.StructuralParser.SourceModelUtils.FindTypeOrNamespaceByLocation(element, location, true);
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public DevExpress.CodeRush.StructuralParser.LanguageElementCollection GetTypes(DevExpress.CodeRush.StructuralParser.LanguageElement element) {
            return DevExpress.CodeRush.StructuralParser.SourceModelUtils.GetTypes(element, false);
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public DevExpress.CodeRush.StructuralParser.LanguageElementCollection GetTypes(DevExpress.CodeRush.StructuralParser.LanguageElement element, bool findRecursive) {
            return DevExpress.CodeRush.StructuralParser.SourceModelUtils.GetTypes(element, findRecursive);
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public DevExpress.CodeRush.StructuralParser.LanguageElementCollection GetNamespaces(DevExpress.CodeRush.StructuralParser.LanguageElement element) {
            return DevExpress.CodeRush.StructuralParser.SourceModelUtils.GetNamespaces(element, false);
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public DevExpress.CodeRush.StructuralParser.LanguageElementCollection GetNamespaces(DevExpress.CodeRush.StructuralParser.LanguageElement element, bool findRecursive) {
            return DevExpress.CodeRush.StructuralParser.SourceModelUtils.GetNamespaces(element, findRecursive);
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public DevExpress.CodeRush.StructuralParser.LanguageElementCollection GetTypesOrNamespaces(DevExpress.CodeRush.StructuralParser.LanguageElement element) {
            return DevExpress.CodeRush.StructuralParser.SourceModelUtils.GetTypesOrNamespaces(element, false);
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public DevExpress.CodeRush.StructuralParser.LanguageElementCollection GetTypesOrNamespaces(DevExpress.CodeRush.StructuralParser.LanguageElement element, bool findRecursive) {
            return DevExpress.CodeRush.StructuralParser.SourceModelUtils.GetTypesOrNamespaces(element, findRecursive);
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public DevExpress.CodeRush.StructuralParser.LanguageElementCollection GetMembers(DevExpress.CodeRush.StructuralParser.LanguageElement element) {
            return DevExpress.CodeRush.StructuralParser.SourceModelUtils.GetMembers(element, false);
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public DevExpress.CodeRush.StructuralParser.LanguageElementCollection GetMembers(DevExpress.CodeRush.StructuralParser.LanguageElement element, bool findRecursive) {
            return DevExpress.CodeRush.StructuralParser.SourceModelUtils.GetMembers(element, findRecursive);
        }
        /// <summary>
        /// The caches are cleared before EventNexus.OnSolutionParsed is raised, so its handlers see
        /// the cleared state. The global string storage is cleared even when no solution is active.
        /// </summary>
        public void OnSolutionParsed() {
            DevExpress.CodeRush.StructuralParser.SolutionElement solution = ActiveSolution;
            if (solution != null) {
                solution.ClearResolvingCache();
                solution.IsParsed = true;
            }
            DevExpress.CodeRush.StructuralParser.GlobalStringStorage.Clear();
            EventNexus.OnSolutionParsed();
            // Open C++ documents are parsed only after listeners have been told the solution is
            // parsed.
            ParseOpenedCppDocuments();
        }
        /// <summary>
        /// A missing documents service, document list or language service ends the method without
        /// doing anything. An exception from any document is logged to the parser log and not
        /// passed on, and because the catch sits outside the loop, the documents after the failing
        /// one are not parsed.
        /// </summary>
        private void ParseOpenedCppDocuments() {
            try {
                DocumentServices documents = CodeRush.Documents;
                if (documents == null)
                    return;
                ReadOnlyDocumentCollection textDocuments = documents.AllTextDocuments;
                if (textDocuments == null)
                    return;
                LanguageServices language = CodeRush.Language;
                if (language == null)
                    return;
                foreach (Document document in textDocuments) {
                    TextDocument textDocument = document as TextDocument;
                    // Only text documents whose language id is non-empty and that the language
                    // service reports as C++ are parsed; all others are skipped.
                    if (textDocument != null && !string.IsNullOrEmpty(textDocument.Language) && language.IsCPlusPlusLanguage(textDocument.Language))
                        language.Parse(textDocument);
                }
            }
            catch (System.Exception ex) {
                DevExpress.CodeRush.Diagnostics.Parser.Log.SendException(ex);
            }
        }
        /// <summary>
        /// A null project raises no event.
        /// </summary>
        public void OnProjectParsed(DevExpress.CodeRush.StructuralParser.ProjectElement project) {
            if (project == null)
                return;
            EventNexus.OnProjectParsed(new ProjectParsedEventArgs(project));
        }
        /// <summary>
        /// change.Name selects the project. Changes whose project can't be found are ignored, and
        /// each item path of a found project is added through AddProjectItem.
        /// </summary>
        private void ehAfterAddSolutionFiles(SolutionItemsChangedEventArgs ea) {
            ChangedSolutionItem[] changes = ea.Changes;
            if (changes == null)
                return;
            foreach (ChangedSolutionItem change in changes) {
                DevExpress.CodeRush.StructuralParser.ProjectElement project = GetProject(change.Name);
                if (project != null) {
                    foreach (string item in change.Items)
                        AddProjectItem(project, item);
                }
            }
        }
        /// <summary>
        /// Unlike adding, removal calls RemoveDiskFile on the project itself for each item path;
        /// changes with no matching project are skipped.
        /// </summary>
        private void ehAfterRemoveSolutionFiles(SolutionItemsChangedEventArgs ea) {
            ChangedSolutionItem[] changes = ea.Changes;
            if (changes == null)
                return;
            foreach (ChangedSolutionItem change in changes) {
                DevExpress.CodeRush.StructuralParser.ProjectElement project = GetProject(change.Name);
                if (project != null) {
                    foreach (string item in change.Items)
                        project.RemoveDiskFile(item);
                }
            }
        }
        /// <summary>
        /// Items and NewNames are paired by index, so item i is renamed to NewNames[i], and
        /// NewNames must hold at least as many entries as Items.
        /// </summary>
        private void ehAfterRenameSolutionFiles(SolutionItemsRenamedEventArgs ea) {
            RenamedSolutionItem[] changes = ea.Changes;
            if (changes == null)
                return;
            foreach (RenamedSolutionItem change in changes) {
                DevExpress.CodeRush.StructuralParser.ProjectElement project = GetProject(change.Name);
                if (project != null) {
                    string[] items = change.Items;
                    for (int i = 0; i < items.Length; i++)
                        RenameProjectItem(project, items[i], change.NewNames[i]);
                }
            }
        }
        /// <summary>
        /// Each of these four callbacks wraps the project and file name in a new
        /// CacheElementUpdateEventArgs and raises the EventNexus event of the same name.
        /// </summary>
        public void OnAfterCacheElementUpdate(DevExpress.CodeRush.StructuralParser.ProjectElement project, string fileName) {
            CacheElementUpdateEventArgs ea = new CacheElementUpdateEventArgs(project, fileName);
            EventNexus.OnAfterCacheElementUpdate(ea);
        }
        public void OnBeforeCacheElementUpdate(DevExpress.CodeRush.StructuralParser.ProjectElement project, string fileName) {
            CacheElementUpdateEventArgs ea = new CacheElementUpdateEventArgs(project, fileName);
            EventNexus.OnBeforeCacheElementUpdate(ea);
        }
        public void OnProjectItemParsed(DevExpress.CodeRush.StructuralParser.ProjectElement project, string fileName) {
            CacheElementUpdateEventArgs ea = new CacheElementUpdateEventArgs(project, fileName);
            EventNexus.OnProjectItemParsed(ea);
        }
        public void OnProjectItemLoaded(DevExpress.CodeRush.StructuralParser.ProjectElement project, string fileName) {
            CacheElementUpdateEventArgs ea = new CacheElementUpdateEventArgs(project, fileName);
            EventNexus.OnProjectItemLoaded(ea);
        }
        public void OnFileChanged(string filePath) {
            EventNexus.OnFileChanged(filePath);
        }
        /// <summary>
        /// Each type parameter becomes its activated type when it has one that converts to a
        /// TypeReferenceExpression; otherwise it becomes a reference named after the parameter. The
        /// reference is built with an empty source range and rendered by GenerateElement, so the
        /// bracket syntax follows the active language. For example, List with T activated as int
        /// gives that language's form of List&lt;int&gt;, and with T unactivated gives
        /// List&lt;T&gt;.
        /// </summary>
        private string GetGenericTypePart(DevExpress.CodeRush.StructuralParser.ITypeElement genericType, string typeName) {
            if (genericType == null)
                return typeName;
            DevExpress.CodeRush.StructuralParser.ITypeParameterCollection typeParameters = genericType.TypeParameters;
            if (typeParameters == null || typeParameters.Count == 0)
                return typeName;
            // Text is produced only for a generic with at least one type parameter;
            // otherwise typeName comes back unchanged.
            DevExpress.CodeRush.StructuralParser.TypeReferenceExpressionCollection typeArguments = new DevExpress.CodeRush.StructuralParser.TypeReferenceExpressionCollection();
            foreach (DevExpress.CodeRush.StructuralParser.ITypeParameter typeParameter in typeParameters) {
                // Null entries in the parameter collection add no argument.
                if (typeParameter != null) {
                    DevExpress.CodeRush.StructuralParser.TypeReferenceExpression typeArgument = null;
                    if (typeParameter.IsActivated) {
                        DevExpress.CodeRush.StructuralParser.ITypeReferenceExpression activatedType = typeParameter.ActivatedType;
                        if (activatedType != null)
                            typeArgument = activatedType.ToLanguageElement() as DevExpress.CodeRush.StructuralParser.TypeReferenceExpression;
                    }
                    if (typeArgument == null)
                        typeArgument = new DevExpress.CodeRush.StructuralParser.TypeReferenceExpression(typeParameter.Name);
                    typeArguments.Add(typeArgument);
                }
            }
            DevExpress.CodeRush.StructuralParser.TypeReferenceExpression genericReference = new DevExpress.CodeRush.StructuralParser.TypeReferenceExpression(typeName, typeArguments, DevExpress.CodeRush.StructuralParser.SourceRange.Empty);
            return CodeRush.Language.GenerateElement((DevExpress.CodeRush.StructuralParser.LanguageElement)genericReference);
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        internal string GetTypePart(string fullTypeName) {
            if (string.IsNullOrEmpty(fullTypeName))
                return null;
            if (DevExpress.CodeRush.StructuralParser.PrimitiveTypeUtils.IsPrimitiveType(fullTypeName))
                return CodeRush.Language.GetSimpleTypeName(fullTypeName);
            DevExpress.CodeRush.StructuralParser.ITypeElement type = CodeRush.Source.FindType(fullTypeName);
            if (type == null)
                return null;
            if (type.IsTypeParameter)
                return type.Name;
            string typePart = string.Empty;
            // The loop climbs Parent only while it is a type, prepending each name, and stops at
            // the first parent that is not a type. With "." as the operator, Inner nested in Outer
            // yields "Outer.Inner".
            for (DevExpress.CodeRush.StructuralParser.ITypeElement current = type; current != null; current = current.Parent as DevExpress.CodeRush.StructuralParser.ITypeElement) {
                // The operator is only placed in front of names already collected, so it never
                // leads the result.
                if (typePart != string.Empty)
                    typePart = CodeRush.Language.TypeAccessOperator + typePart;
                typePart = current.Name + typePart;
            }
            // Only the innermost type's parameters are rendered, and they are appended after the
            // whole nested name.
            if (!type.IsGeneric)
                return typePart;
            return GetGenericTypePart(type, typePart);
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        internal string GetNamespacePart(string fullTypeName) {
            if (string.IsNullOrEmpty(fullTypeName))
                return null;
            if (DevExpress.CodeRush.StructuralParser.PrimitiveTypeUtils.IsPrimitiveType(fullTypeName))
                return null;
            DevExpress.CodeRush.StructuralParser.ITypeElement type = CodeRush.Source.FindType(fullTypeName);
            if (type == null)
                return null;
            for (DevExpress.CodeRush.StructuralParser.IElement parent = type.Parent; parent != null; parent = parent.Parent) {
                DevExpress.CodeRush.StructuralParser.INamespaceElement namespaceElement = parent as DevExpress.CodeRush.StructuralParser.INamespaceElement;
                if (namespaceElement != null)
                    return namespaceElement.FullName;
            }
            return null;
        }
        /// <summary>
        /// Holds the arguments of one iteration (start node, start and stop positions, left and
        /// right columns, skip regions) with the elements found for it, so
        /// IterationInfoProvider.Find can hand back that list for a matching request.
        /// </summary>
        private class IterationInfo {
            internal DevExpress.CodeRush.StructuralParser.LanguageElement StartNode;
            internal int StartLine;
            internal int StartColumn;
            internal int StopLine;
            internal int StopColumn;
            internal int LeftColumn;
            internal int RightColumn;
            internal CollapsibleRegion[] SkipRegions;
            internal System.Collections.Generic.List<DevExpress.CodeRush.StructuralParser.LanguageElement> Elements;
            internal IterationInfo(DevExpress.CodeRush.StructuralParser.LanguageElement startNode, int startLine, int startColumn, int stopLine, int stopColumn, int leftColumn, int rightColumn, CollapsibleRegion[] skipRegions) {
                StartNode = startNode;
                StartLine = startLine;
                StartColumn = startColumn;
                StopLine = stopLine;
                StopColumn = stopColumn;
                LeftColumn = leftColumn;
                RightColumn = rightColumn;
                SkipRegions = skipRegions;
                Elements = new System.Collections.Generic.List<DevExpress.CodeRush.StructuralParser.LanguageElement>();
            }
            /// <summary>
            /// The start node and the skip-region array are compared by reference, so an equal but
            /// separately built array does not match. The six numbers must all be equal.
            /// </summary>
            internal bool InfoMatches(DevExpress.CodeRush.StructuralParser.LanguageElement startNode, int startLine, int startColumn, int stopLine, int stopColumn, int leftColumn, int rightColumn, CollapsibleRegion[] skipRegions) {
                return object.ReferenceEquals(StartNode, startNode)
                    && StartLine == startLine
                    && StartColumn == startColumn
                    && StopLine == stopLine
                    && StopColumn == stopColumn
                    && LeftColumn == leftColumn
                    && RightColumn == rightColumn
                    && SkipRegions == skipRegions;
            }
            internal void AddElement(DevExpress.CodeRush.StructuralParser.LanguageElement element) {
                Elements.Add(element);
            }
            internal void AddElements(System.Collections.Generic.List<DevExpress.CodeRush.StructuralParser.LanguageElement> elements) {
                Elements.AddRange(elements);
            }
            /// <summary>
            /// An index outside the list, including a negative one, returns null instead of
            /// throwing.
            /// </summary>
            internal DevExpress.CodeRush.StructuralParser.LanguageElement GetElement(int index) {
                if (index < 0 || index >= Elements.Count)
                    return null;
                return Elements[index];
            }
        }
        /// <summary>
        /// Entries stay in insertion order, and Find scans them in turn and returns the first
        /// match. If the same arguments are added twice, the later entry is never found until
        /// Clear.
        /// </summary>
        private class IterationInfoProvider {
            internal void Add(DevExpress.CodeRush.StructuralParser.LanguageElement startNode, int startLine, int startColumn, int stopLine, int stopColumn, int leftColumn, int rightColumn, CollapsibleRegion[] skipRegions, System.Collections.Generic.List<DevExpress.CodeRush.StructuralParser.LanguageElement> elements) {
                SourceModelServices.IterationInfo info = new SourceModelServices.IterationInfo(startNode, startLine, startColumn, stopLine, stopColumn, leftColumn, rightColumn, skipRegions);
                // The elements are copied into the entry's own list, so later changes to the
                // caller's list leave the stored one unchanged.
                info.AddElements(elements);
                _StoredInfo.Add(info);
            }
            internal void Clear() {
                _StoredInfo.Clear();
            }
            internal SourceModelServices.IterationInfo Find(DevExpress.CodeRush.StructuralParser.LanguageElement startNode, int startLine, int startColumn, int stopLine, int stopColumn, int leftColumn, int rightColumn, CollapsibleRegion[] skipRegions) {
                for (int i = 0; i < _StoredInfo.Count; i++) {
                    SourceModelServices.IterationInfo info = _StoredInfo[i];
                    if (info.InfoMatches(startNode, startLine, startColumn, stopLine, stopColumn, leftColumn, rightColumn, skipRegions))
                        return info;
                }
                return null;
            }
            private System.Collections.Generic.List<SourceModelServices.IterationInfo> _StoredInfo = new System.Collections.Generic.List<SourceModelServices.IterationInfo>();
        }
    }
}
