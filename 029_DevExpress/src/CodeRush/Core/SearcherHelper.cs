/*
 * Collects source ranges for declarations and their references so they can be shown or edited
 * together, and finds the element and declaration under the caret. The element-based AddRange
 * turns an element's name ranges into FileSourceRanges, skips empty, multi-line and duplicate
 * ones, and can attach a LinkedIdentifierAffix to a range. AddTypeDeclarationReferences and
 * AddReferenceRanges feed their results through AddRange and AddRanges: the type itself, then its
 * constructors, destructors and finalizers, then the references returned by ReferenceSearcher.
 * GetActiveElement walks the parse tree down to the deepest leaf under the caret. It then steps up
 * to a generic modifier's parent, or to the enclosing method when the selection lies in that
 * method's name. GetDeclarationForActiveNode briefly overrides the shared resolver's
 * ResolveAliases option and restores it in a finally block.
 */
namespace DevExpress.CodeRush.Core {
    using DevExpress.CodeRush.Common.Processing;
    using DevExpress.CodeRush.StructuralParser;
    using System;

    /// <summary>
    /// The class has no fields of its own; the only outside state it changes is the resolver's
    /// ResolveAliases option in GetDeclarationForActiveNode, which it puts back before returning.
    /// </summary>
    public static class SearcherHelper {
        #region private
        /// <summary>
        /// A null element gives false instead of throwing, so callers can pass a parent or a
        /// parameter that may be missing.
        /// </summary>
        static bool NameRangeContainsCaretPosition(SourcePoint caretPosition, LanguageElement element) {
            return element == null ? false : element.NameRange.Contains(caretPosition);
        }
        /// <summary>
        /// Depth-first search over a node list that returns the first leaf found containing the
        /// caret, so list order decides between overlapping siblings. A null or empty list, or an
        /// empty caret, gives null without descending.
        /// </summary>
        static LanguageElement GetChildAtRecursiveInNodes(NodeList nodes, SourcePoint caret) {
            if (nodes == null || nodes.Count == 0 || caret.IsEmpty) return null;
            foreach (LanguageElement childNode in nodes) {
                if (childNode != null) {
                    LanguageElement result = GetChildAtRecursive(childNode, caret);
                    if (result != null)
                        return result;
                }
            }
            return null;
        }
        /// <summary>
        /// Regular Nodes are searched before DetailNodes, so a matching leaf among the ordinary
        /// children wins over one in the detail nodes.
        /// </summary>
        static LanguageElement GetChildAtRecursiveInNodes(LanguageElement active, SourcePoint caret) {
            if (active == null) return null;
            LanguageElement result = GetChildAtRecursiveInNodes(active.Nodes, caret);
            if (result != null)
                return result;
            result = GetChildAtRecursiveInNodes(active.DetailNodes, caret);
            if (result != null)
                return result;
            return null;
        }
        static LanguageElement GetChildAtRecursive(LanguageElement active, SourcePoint caret) {
            if (active == null) return null;
            // A match is reported only on a leaf node: one with no child nodes and no detail nodes
            // that contains the caret. Child nodes are searched further first, then DetailNodes.
            if (active.Contains(caret) && active.NodeCount == 0 && active.DetailNodeCount == 0)
                return active;
            // The descent is not cut off by this node's own range: children are searched whether
            // or not active contains the caret, and only a leaf's own Contains test decides a
            // match.
            LanguageElement result = GetChildAtRecursiveInNodes(active, caret);
            if (result != null)
                return result;
            return null;
        }
        /// <summary>
        /// Falls back to active itself when no leaf under it contains the point, so the result is
        /// null only for a null input.
        /// </summary>
        static LanguageElement GetActiveChildNode(LanguageElement active, SourcePoint point) {
            if (active == null) return null;
            LanguageElement result = GetChildAtRecursive(active, point);
            if (result != null)
                return result;
            return active;
        }
        /// <summary>
        /// Swaps active for its enclosing method when the selection range lies inside the method's
        /// selectable name range and active does not already span that name range. If there is no
        /// parent method, or the range falls outside the method's name, active is returned
        /// unchanged.
        /// </summary>
        static LanguageElement GetParentMethodIfNeeded(LanguageElement active, SourceRange range) {
            if (active == null) return active;
            Method parentMethod = active.GetParentMethod();
            if (parentMethod == null) return active;
            if (!ActiveNodeContainsRange(parentMethod, range)) return active;
            // An active element that contains the whole method name range is at least as wide as
            // the name, so it is kept instead of the method.
            if (active.Contains(parentMethod.NameRange)) return active;
            return parentMethod;
        }
        /// <summary>
        /// Both MethodTypeEnum.Destructor and MethodTypeEnum.Finalizer count as destructors here.
        /// Any element that is not an IMethodElement gives false.
        /// </summary>
        static bool IsDestructor(IElement element) {
            if(element == null) return false;
            IMethodElement method = element as IMethodElement;
            if(method == null) return false;
            return method.MethodType == MethodTypeEnum.Destructor || method.MethodType == MethodTypeEnum.Finalizer;
        }
        static FileSourceRange CorrectDestructorRange(FileSourceRange range){
            if(range == null) return null;
            SourceRange sourceRange = range.Range;
            sourceRange = new SourceRange(sourceRange.Start.Line, sourceRange.Start.Offset + 1, sourceRange.End.Line, sourceRange.End.Offset);
            return new FileSourceRange(range.File, sourceRange);
        }
        /// <summary>
        /// Destructors take the corrected range from their first file and first name range; every
        /// other element uses its NameRange as is.
        /// </summary>
        static SourceRange GetSelectionNameRange(LanguageElement element) {
            if(IsDestructor(element)) {
                FileSourceRange fileRange = GetFileSourceRange(element);
                if(fileRange != null)
                    fileRange = CorrectDestructorRange(fileRange);
                return fileRange.Range;
            }
            return element.NameRange;
        }
        /// <summary>
        /// Linear duplicate check: a match needs the same File and a Range that Equals the given
        /// one. Adding n ranges one by one therefore costs on the order of n squared comparisons.
        /// </summary>
        static bool FileRangesContainsRange(FileSourceRangeCollection ranges, FileSourceRange range) {
            if (ranges == null || range == null) return false;
            foreach (FileSourceRange fileRange in ranges) {
                if (fileRange.File == range.File) {
                    if (fileRange.Range.Equals(range.Range)) return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Stores a LinkedIdentifierAffix in range.Data in only two cases. The first is an
        /// attribute element. The second is a reference expression whose parent is an object
        /// initializer whose own parent is an object creation with no ObjectType. In every other
        /// case range.Data is left untouched.
        /// </summary>
        static void SetRangeAffix(IElement element, FileSourceRange range) {
            if (element == null) return;
            IAttributeElement attributeElement = element as IAttributeElement;
            if (attributeElement != null) {
                // The attribute's name is captured once, so both lambdas test the name as it was
                // when the range was added.
                string attributeElementName = attributeElement.Name;
                LinkedIdentifierAffix affixAttribute = new LinkedIdentifierAffix(string.Empty, string.Empty); //Don't add a show affix, because it's inserted at the active attribute instead of the selections.
                // Link-in strips the suffix only when the declared attribute name lacks it.
                // Example: declared "Obsolete", text "ObsoleteAttribute" gives "Obsolete". With
                // the declared name "ObsoleteAttribute", or the text "Obsolete", the text is
                // returned unchanged.
                affixAttribute.LinkInTextFunc = (string text) => {
                    if(attributeElementName.EndsWith("Attribute") || !text.EndsWith("Attribute"))
                        return text;
                    return text.Substring(0, text.Length - "Attribute".Length);
                };
                // Link-out adds the suffix back under the same condition. Example: declared
                // "Obsolete", text "Foo" gives "FooAttribute". Text that already ends with
                // "Attribute" is kept as is.
                affixAttribute.LinkOutTextFunc = (string text) => {
                    if(attributeElementName.EndsWith("Attribute") || text.EndsWith("Attribute"))
                        return text;
                    return text + "Attribute";
                };
                range.Data = affixAttribute;
                return;
            }
            IReferenceExpression referenceExpression = element as IReferenceExpression;
            if (referenceExpression == null) return;
            IObjectInitializerExpression objectInitalizer = element.Parent as IObjectInitializerExpression;
            if (objectInitalizer == null) return;
            IObjectCreationExpression objectCreationExpression = objectInitalizer.Parent as IObjectCreationExpression;
            if (objectCreationExpression == null) return;
            if (objectCreationExpression.ObjectType != null) return;
            // Generates the active language's code for assigning an empty snippet to the element's
            // name, and uses that text as the affix prefix with an empty suffix.
            ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
            SnippetExpression snippetStatement = builder.BuildSnippetExpression(string.Empty);
            AssignmentExpression assignmentExpression = builder.BuildAssignmentExpression(element.Name, snippetStatement, AssignmentOperatorType.Assignment);
            string result = CodeRush.Language.GenerateExpressionCode(assignmentExpression);
            LinkedIdentifierAffix affix = new LinkedIdentifierAffix(result, string.Empty);
            IElement startElement = GetStartElement(element);
            // PrefixOffset is the column distance from the start of the leftmost part of a
            // qualified chain to this range. Example: a.b where a starts at offset 10 and the
            // range of b starts at 12 gives 2. A plain reference gives 0 when its range is its
            // first name range.
            affix.PrefixOffset = range.Range.Start.Offset - startElement.FirstNameRange.Start.Offset;
            range.Data = affix;
        }
        /// <summary>
        /// A null element gives null, and an element that is not a qualified reference is returned
        /// as is. Otherwise the leftmost Source in the chain is returned.
        /// </summary>
        static IElement GetStartElement(IElement element) {
            if (element == null) return null;
            IQualifiedElementReferenceExpression qualified = element as IQualifiedElementReferenceExpression;
            if (qualified == null) return element;
            IElement start = qualified;
            // Walks Source links down to the leftmost part of a chain like a.b.c. The loop ends
            // when the current start is no longer a qualified reference or has no Source.
            while(qualified != null) {
                if(qualified.Source == null)
                    break;
                start = qualified.Source;
                qualified = start as IQualifiedElementReferenceExpression;
            }
            return start;
        }
        #endregion
        /// <summary>
        /// Two paths, chosen by file count. With exactly one file, GetNameRange supplies the range,
        /// which covers method calls, destructors and ranges inside macros. The range is added only
        /// if it is single-line and not already present. With any other count, including zero where
        /// the loop simply does nothing, the raw NameRanges are paired with Files by index. That
        /// path skips empty, multi-line and duplicate ranges, but not ranges inside macros.
        /// </summary>
        public static void AddRange(FileSourceRangeCollection coll, IElement element) {
            if (coll == null || element == null) return;
            if (element.Files == null) return;
            
            FileSourceRange fileSourceRange = null;
            int fileCount = element.Files.Count;
            if(fileCount == 1) {
                fileSourceRange = GetNameRange(element);
                if(fileSourceRange != null) {
                    if(fileSourceRange.Range.LineCount == 1 && !FileRangesContainsRange(coll, fileSourceRange)) {
                        SetRangeAffix(element, fileSourceRange);
                        coll.Add(fileSourceRange);
                        return;
                    }
                }
            }
            else {
                for(int i = 0; i < fileCount; i++) {
                    // NameRanges is read in step with Files, so entry i is paired with file i; the
                    // entry is cast to SourceRange.
                    SourceRange range = (SourceRange)element.NameRanges[i];
                    if(range.IsEmpty) continue;
                    if(range.LineCount > 1) continue;
                    fileSourceRange = new FileSourceRange((SourceFile)element.Files[i], range);
                    if(FileRangesContainsRange(coll, fileSourceRange)) continue;
                    SetRangeAffix(element, fileSourceRange);
                    coll.Add(fileSourceRange);
                }
            }
        }
        /// <summary>
        /// Adds a ready-made range only when no equal range for the same file is already in the
        /// collection. A null collection or null range does nothing.
        /// </summary>
        public static void AddRange(FileSourceRangeCollection coll, FileSourceRange fileSourceRange) {
            if (coll == null || fileSourceRange == null) return;
            if (FileRangesContainsRange(coll, fileSourceRange))
                return;
            coll.Add(fileSourceRange);
        }
        /// <summary>
        /// A null coll is tolerated here because AddRange checks it for each element.
        /// </summary>
        public static void AddRanges(FileSourceRangeCollection coll, IElementCollection elements) {
            if (elements == null || elements.Count == 0) return;
            foreach (IElement element in elements)
                AddRange(coll, element);
        }
        public static void AddRanges(FileSourceRangeCollection source, FileSourceRangeCollection newRanges) {
            if (newRanges == null || newRanges.Count == 0) return;
            foreach (FileSourceRange element in newRanges)
                AddRange(source, element);
        }
        /// <summary>
        /// Same as the next overload, with no list to collect the found reference elements.
        /// </summary>
        public static void AddReferenceRanges(FileSourceRangeCollection coll, IElement declaration, IElement scope, bool isPreview) {
            AddReferenceRanges(coll, null, declaration, scope, isPreview);
        }
        public static void AddReferenceRanges(FileSourceRangeCollection coll, IElementCollection references, IElement declaration, IElement scope, bool isPreview) {
            bool isAborted; // unused
            AddReferenceRanges(coll, references, declaration, scope, isPreview, out isAborted);
        }
        /// <summary>
        /// isAborted is true only when a progress visualizer exists and reports ProcessingAborted.
        /// In preview mode there is no visualizer, so it stays false. A null declaration or scope
        /// returns early with nothing added.
        /// </summary>
        public static void AddReferenceRanges(FileSourceRangeCollection coll, IElementCollection references, IElement declaration, IElement scope, bool isPreview, out bool isAborted) {
            isAborted = false;
            if (declaration == null || scope == null)
                return;
            ReferenceSearcher referenceSearcher = new ReferenceSearcher();
            IProgressVisualizer visualizer = GetVisualizer(isPreview);
            IElementCollection refs = referenceSearcher.FindLiteReferences(scope, declaration, 0, visualizer);
            if(visualizer != null && visualizer.ProcessingAborted)
                isAborted = true;
            // Whatever the search returned is still appended to references and added as ranges
            // below, even when the search was aborted.
            if(references != null && refs != null)
                references.AddRange(refs);
            AddRanges(coll, refs);
        }
        /// <summary>
        /// The default target includes both Declaration and References.
        /// </summary>
        public static void AddTypeDeclarationReferences(FileSourceRangeCollection coll, IElementCollection references, ITypeElement type, IElement scope, bool isPreview) {
            AddTypeDeclarationReferences(coll, references, type, scope, SearchTarget.Declaration | SearchTarget.References, isPreview);
        }
        /// <summary>
        /// Order of additions: the type's own name range, then constructors, destructors and
        /// finalizers, then references found in scope. AddRange drops duplicates, so a reference
        /// whose range equals a declaration range is added once. The type itself is added to
        /// references whenever that list is given.
        /// </summary>
        public static void AddTypeDeclarationReferences(FileSourceRangeCollection coll, IElementCollection references, ITypeElement type, IElement scope, SearchTarget target, bool isPreview) {
            if (type == null || scope == null)
                return;
            AddRange(coll, type);
            if(references != null)
                references.Add(type);
            AddConstructorRanges(coll, references, type, scope, target);
            AddDestructorRanges(coll, references, type, scope, target);
            AddFinalizerRanges(coll, references, type, scope, target);
            bool isAborted; // unused
            AddReferenceRanges(coll, references, type, scope, isPreview, out isAborted); 
        }
        /// <summary>
        /// Finalizers are looked up by the name "!" plus the type name, as opposed to "~" for
        /// destructors below.
        /// </summary>
        static void AddFinalizerRanges(FileSourceRangeCollection coll, IElementCollection references, ITypeElement type, IElement scope, SearchTarget target) {
            if (coll == null || type == null)
                return;
            IMemberElementCollection finalizers = type.FindMembers("!" + type.Name, false);
            if(finalizers == null || finalizers.Count == 0)
                return;
            for(int i = 0; i < finalizers.Count; i++){
                AddDeclarationNameRange(coll, finalizers[i], scope);
                // Only the References flag matters here: the declaration ranges are added whether
                // or not it is set, and the flag only decides whether the member is also appended
                // to references.
                if (((int)target & (int)SearchTarget.References) != 0 && references != null){
                    references.Add(finalizers[i]);
                }
            }
        }
        static void AddDestructorRanges(FileSourceRangeCollection coll, IElementCollection references, ITypeElement type, IElement scope, SearchTarget target) {
            if(coll == null || type == null) return;
            IMemberElementCollection destructors = type.FindMembers("~" + type.Name, false);
            if(destructors == null || destructors.Count == 0) return;
            foreach(IMemberElement destructor in destructors) {
                AddDeclarationNameRange(coll, destructor, scope);
                if (((int)target & (int)SearchTarget.References) != 0 && references != null)
                    references.Add(destructor);
            }
        }
        /// <summary>
        /// Constructors are the members named like the type that pass ElementFilters.Constructor.
        /// Each one goes through AddDeclarationNameRange, so prototypes and implementations are
        /// handled as well.
        /// </summary>
        static void AddConstructorRanges(FileSourceRangeCollection coll, IElementCollection references, ITypeElement type, IElement scope, SearchTarget target) {
            if (coll == null || type == null) return;
            IMemberElementCollection constructors = type.FindMembers(type.Name, ElementFilters.Constructor, false);
            if (constructors == null || constructors.Count == 0) return;
            for (int i = 0; i < constructors.Count; i++) {
                IElement constructor = constructors[i];
                AddDeclarationNameRange(coll, constructor, scope);
                if (((int)target & (int)SearchTarget.References) != 0 && references != null)
                    references.Add(constructor);
            }
        }
        /// <summary>
        /// Preview searches get no visualizer, so they show no progress and cannot report an abort.
        /// Other searches take the shared progress visualizer from CodeRush.Searchers.
        /// </summary>
        public static IProgressVisualizer GetVisualizer(bool isPreview) {
            if (isPreview)
                return null;
            return CodeRush.Searchers.GetProgressVisualizer();
        }
        /// <summary>
        /// Creates a fresh resolver and searcher on each call and always asks for a progress
        /// visualizer, whether or not the caller is in preview mode.
        /// </summary>
        public static IElementCollection GetImplementations(IElement scope, IMethodElement declaration) {
            SourceTreeResolver resolver = new SourceTreeResolver();
            MethodImplementationSearcher searcher = new MethodImplementationSearcher(resolver);
            searcher.Viewer = GetVisualizer(false);
            return searcher.Search(scope, declaration);
        }
        /// <summary>
        /// A null declaration gives null; otherwise the prototypes come from a fresh
        /// SourceTreeResolver.
        /// </summary>
        public static IMethodPrototypeElement[] GetPrototypes(IMethodElement declaration) {
            if (declaration == null) return null;
            SourceTreeResolver resolver = new SourceTreeResolver();
            return resolver.FindPrototypes(declaration);
        }
        /// <summary>
        /// Implementations are looked up only when the declaration is itself a prototype, and
        /// prototypes are then appended for any declaration. The result lists implementations
        /// first, skips null prototypes, and is non-null unless declaration is null.
        /// </summary>
        public static IElementCollection GetAllMethods(IElement scope, IMethodElement declaration) {
            if (declaration == null) return null;
            IElementCollection elements = new IElementCollection();
            if (declaration is IMethodPrototypeElement) {
                IElementCollection implementations = GetImplementations(scope, declaration);
                if (implementations != null)
                    elements.AddRange(implementations);
            }
            IMethodPrototypeElement[] prototypes = GetPrototypes(declaration);
            if (prototypes != null) {
                foreach (IMethodPrototypeElement method in prototypes)
                    if (method != null)
                        elements.Add(method);
            }
            return elements;
        }
        public static LanguageElement GetSearchScope(LanguageElement active, bool isPreview) {
            if (active == null) return null;
            //for preview searches, such as for rename, use only the files in the current source file
            //for other searches, get current source file context and perform a full searches in all files
            if (isPreview)
                return active.FileNode;
            else
                return active.Solution as LanguageElement;
        }
        /// <summary>
        /// Returns the first macro whose name range equals or intersects the given range, so the
        /// order of Values decides when several overlap. A null file, an empty range or no macros
        /// give null.
        /// </summary>
        public static MacroInfo GetMacroInfo(SourceFile fileNode, SourceRange range) {
            if (fileNode == null || range.IsEmpty) return null;
            MacroInfoCollection macroInfos = fileNode.MacroRanges;
            if (macroInfos == null || macroInfos.Count == 0) return null;
            foreach (MacroInfo mi in macroInfos.Values) {
                SourceRange miRange = mi.MacroNameRange;
                if (miRange == range) return mi;
                if (miRange.IntersectsWith(range)) return mi;
            }
            return null;
        }
        /// <summary>
        /// Same as the range overload, but a macro matches when its name range contains the point.
        /// </summary>
        public static MacroInfo GetMacroInfo(SourceFile fileNode, SourcePoint point) {
            if (fileNode == null || point.IsEmpty) return null;
            MacroInfoCollection macroInfos = fileNode.MacroRanges;
            if (macroInfos == null || macroInfos.Count == 0) return null;
            foreach (MacroInfo mi in macroInfos.Values) {
                if (mi.MacroNameRange.Contains(point)) return mi;
            }
            return null;
        }
        /// <summary>
        /// GetNameRange uses this to drop name ranges that fall inside a macro name range. A null
        /// range counts as not in a macro.
        /// </summary>
        public static bool IsRangeInMacro(FileSourceRange range) {
            if (range == null) return false;
            MacroInfo mi = GetMacroInfo(range.File, range.Range);
            return mi != null;
        }
        /// <summary>
        /// Method call expressions and statements use the first name range of their Source element
        /// instead of their own, and give null when Source is null. Destructors get the range with
        /// its first character dropped. Any result that falls inside a macro name range is replaced
        /// by null.
        /// </summary>
        public static FileSourceRange GetNameRange(IElement element) {
            FileSourceRange fileRange = null;
            if(element is IMethodCallExpression) {
                IMethodCallExpression methodCall = (IMethodCallExpression)element;
                if (methodCall.Source != null)
                    fileRange = GetFileSourceRange(methodCall.Source);
            }
            else if(element is IMethodCallStatement) {
                IMethodCallStatement methodCall = (IMethodCallStatement)element;
                if(methodCall.Source != null)
                    fileRange = GetFileSourceRange(methodCall.Source);
            }
            else if(IsDestructor(element)) {
                FileSourceRange tempRange = GetFileSourceRange(element);
                if(tempRange != null)
                    fileRange = CorrectDestructorRange(tempRange);
            }
            else {
                fileRange = GetFileSourceRange(element);
            }
            if (IsRangeInMacro(fileRange))
                return null;
            return fileRange;
        }
        /// <summary>
        /// Uses only the element's first file and first name range. The result is null when the
        /// first file is not a SourceFile or the range is empty.
        /// </summary>
        public static FileSourceRange GetFileSourceRange(IElement element) {
            if (element == null) return null;
            SourceFile file = element.FirstFile as SourceFile;
            SourceRange range = (SourceRange)element.FirstNameRange;
            if (file == null || range.IsEmpty)
                return null;
            return new FileSourceRange(file, range);
        }
        /// <summary>
        /// HTML attributes select the first linked identifier found over their value range in the
        /// active text document, or the value range itself when there is none. Object creations
        /// with an ObjectType select that type's name. Everything else, including object creations
        /// without a type, goes through GetSelectionNameRange.
        /// </summary>
        public static SourceRange GetRangeToSelectForActiveNode(LanguageElement active) {
            if(active == null) return SourceRange.Empty;
            if (active is HtmlAttribute) {
                HtmlAttribute htmlAttribute = (HtmlAttribute)active;
                ILinkedIdentifier[] linkedIdentifiers = CodeRush.LinkedIdentifiers.Find(CodeRush.Documents.ActiveTextDocument, htmlAttribute.ValueRange);
                if (linkedIdentifiers == null || linkedIdentifiers.Length == 0)
                    return htmlAttribute.ValueRange;
                else
                    return linkedIdentifiers[0].Range;
            }
            else if(active is ObjectCreationExpression) {
                ObjectCreationExpression objCreateExpression = active as ObjectCreationExpression;
                if (objCreateExpression.ObjectType != null)
                    return objCreateExpression.ObjectType.NameRange;
            }
            return GetSelectionNameRange(active);
        }
        /// <summary>
        /// True only when the active node's selectable range is non-empty and fully contains range.
        /// A null node or an empty range gives false.
        /// </summary>
        public static bool ActiveNodeContainsRange(LanguageElement active, SourceRange range) {
            if (active == null || range.IsEmpty) return false;
            SourceRange activeRange = GetRangeToSelectForActiveNode(active);
            return !activeRange.IsEmpty && activeRange.Contains(range);
        }
        /// <summary>
        /// A GenericModifier is replaced by its parent; any other element is returned unchanged.
        /// </summary>
        public static LanguageElement GetGenericParentIfNeeded(LanguageElement element) {
            if (element == null) return null;
            if (element is GenericModifier) return element.Parent;
            return element;
        }
        /// <summary>
        /// Tried in order: for a type reference, the parent when the caret is on the parent's name.
        /// Then, for a function pointer type reference inside something with parameters, the first
        /// parameter whose name holds the caret. Otherwise the deepest leaf under the caret is
        /// taken, a generic modifier is lifted to its parent, and a non-method may be widened to
        /// its enclosing method.
        /// </summary>
        public static LanguageElement GetActiveElement(LanguageElement element, SourcePoint caret, SourceRange selectionRange) {
            if (element == null) return null;
            if (element is TypeReferenceExpression) {
                LanguageElement parent = element.Parent;
                if (NameRangeContainsCaretPosition(caret, parent))
                    return parent;
                if (element is FunctionPointerTypeReference && parent is IHasParameters) {
                    IHasParameters iHasParameters = parent as IHasParameters;
                    for (int i = 0; i < iHasParameters.ParameterCount; i++) {
                        LanguageElement parameter = iHasParameters.Parameters[i];
                        if (NameRangeContainsCaretPosition(caret, parameter))
                            return parameter;
                    }
                }
            }
            element = GetActiveChildNode(element, caret);
            element = GetGenericParentIfNeeded(element);
            // An element that is already a Method is not widened, so GetParentMethodIfNeeded never
            // looks past it to an outer method.
            if (!(element is Method))
                element = GetParentMethodIfNeeded(element, selectionRange);
            return element;
        }
        /// <summary>
        /// Same as the next overload, without collecting the matching attribute elements.
        /// </summary>
        public static SourceRangeCollection GetXmlParamSourceRanges(XmlDocComment xmlNode, string[] tagNames, string name) {
            return GetXmlParamSourceRanges(xmlNode, null, tagNames, name);
        }
        /// <summary>
        /// Walks every node under the doc comment and returns a new collection even when xmlNode is
        /// null. Example: tagNames { "param" } and name "x" match a param tag whose name attribute
        /// is "x" and add the range of "x". The value must equal name exactly, case included.
        /// </summary>
        public static SourceRangeCollection GetXmlParamSourceRanges(XmlDocComment xmlNode, IElementCollection references, string[] tagNames, string name) {
            SourceRangeCollection ranges = new SourceRangeCollection();
            if (xmlNode == null) return ranges;
            SourceTreeEnumerator enumerator = new SourceTreeEnumerator(xmlNode);
            while (enumerator.MoveNext()) {
                XmlElement element = enumerator.Current as XmlElement;
                if (element != null) {
                    // Tag names are compared in lower case, so tagNames must be given in lower
                    // case. Only the first detail node is checked as the name attribute, and an
                    // element with no detail nodes is skipped.
                    if (Array.IndexOf(tagNames, element.Name.ToLower()) >= 0 && element.DetailNodeCount > 0) {
                        XmlAttribute attribute = element.DetailNodes[0] as XmlAttribute;
                        if (attribute != null && attribute.Value == name) {
                            ranges.Add(attribute.ValueRange);
                            // Every match adds its value range, empty or not, but the attribute
                            // goes into references only when that range is non-empty.
                            if (references != null) {
                                if (!attribute.ValueRange.IsEmpty)
                                    references.Add(attribute);
                            }
                        }
                    }
                }
            }
            return ranges;
        }
        /// <summary>
        /// Adds the name range of every prototype and returns the first one, or null when there are
        /// none. AddDeclarationNameRange treats null as having no prototype.
        /// </summary>
        public static IMethodPrototypeElement AddPrototypeNameRange(FileSourceRangeCollection coll, IMethodElement declaration) {
            if (coll == null) return null;
            IMethodPrototypeElement[] prototypes = GetPrototypes(declaration);
            if (prototypes == null || prototypes.Length == 0)
                return null;
            foreach (IMethodPrototypeElement prototype in prototypes)
                AddRange(coll, prototype);
            return prototypes[0];
        }
        /// <summary>
        /// GetImplementations asks for a progress visualizer, so this step can show progress even
        /// inside a preview search.
        /// </summary>
        public static void AddImplementationNameRange(FileSourceRangeCollection coll, IMethodPrototypeElement declaration, IElement scope) {
            IElementCollection methods = GetImplementations(scope, declaration);
            AddRanges(coll, methods);
        }
        /// <summary>
        /// In languages with prototypes and implementations, a prototype adds its prototypes and
        /// implementations. A method adds its prototypes, or its own range when there are none,
        /// then the implementations of the first prototype. In other languages only the
        /// declaration's own range is added.
        /// </summary>
        public static void AddDeclarationNameRange(FileSourceRangeCollection coll, IElement declaration, IElement scope) {
            if (coll == null || declaration == null) return;
            if (CodeRush.Language.SupportsPrototypesAndImplementations()) {
                if (declaration is IMethodPrototypeElement) {
                    AddPrototypeNameRange(coll, (IMethodElement)declaration);
                    AddImplementationNameRange(coll, (IMethodPrototypeElement)declaration, scope);
                    return;
                }
                if (declaration is IMethodElement) {
                    IMethodPrototypeElement prototype = AddPrototypeNameRange(coll, (IMethodElement)declaration);
                    if (prototype == null)
                        AddRange(coll, declaration);
                    AddImplementationNameRange(coll, prototype, scope);
                    return;
                }
            }
            else {
                AddRange(coll, declaration);
            }
        }
        /// <summary>
        /// A declaration that is not an IMemberElement gives false.
        /// </summary>
        public static bool IsExplicitInterfaceMember(IElement declaration) {
            IMemberElement member = declaration as IMemberElement;
            return member != null && member.IsExplicitInterfaceMember;
        }
        /// <summary>
        /// Aliases are not resolved by default.
        /// </summary>
        public static IElement GetDeclarationForActiveNode(LanguageElement active) {
            return GetDeclarationForActiveNode(active, false);
        }
        /// <summary>
        /// The ASPX server control lookup by id is tried first, then the XAML lookup by name.
        /// </summary>
        static IElement GetMarkupAttributeDeclaration(LanguageElement active) {
            if (active == null) return null;
            IElement result = GetAspxServerControlDeclaration(active);
            if (result != null)
                return result;
            result = GetXamlAttributeDeclaration(active);
            return result;
        }
        /// <summary>
        /// Returns the value of the first HTML attribute in the file whose name equals the
        /// XAML-qualified "Class" name built from the file's qualifier. The name comparison is
        /// exact, and a null file or no match gives an empty string.
        /// </summary>
        static string GetXamlBaseClassFullName(SourceFile file) {
            if (file == null)
                return string.Empty;
            string qualifier = SourceModelUtils.GetXamlNamesQualifier(file);
            ElementEnumerable attributes = new ElementEnumerable(file, LanguageElementType.HtmlAttribute, true);
            string name = SourceModelUtils.GetXamlQualifiedName("Class", qualifier);
            foreach (HtmlAttribute element in attributes) {
                if (element.Name == name)
                    return element.Value;
            }
            return string.Empty;
        }
        /// <summary>
        /// Only attributes named x:name or name, compared in lower case, with a non-empty value are
        /// handled. The class named by the file's Class attribute is looked up in the attribute's
        /// project, and the field of that type whose name equals the value is returned. Example: a
        /// value of "okButton" in a file whose class is "App.MainWindow" gives the okButton field
        /// of App.MainWindow, if it exists.
        /// </summary>
        static IElement GetXamlAttributeDeclaration(LanguageElement active) {
            HtmlAttribute htmlAttribute = active as HtmlAttribute;
            if (htmlAttribute == null || htmlAttribute.FileNode == null || htmlAttribute.Project == null)
                return null;
            string name = htmlAttribute.Name;
            if(string.IsNullOrEmpty(name))
                return null;
            string value = htmlAttribute.Value;
            if(string.IsNullOrEmpty(value))
                return null;
            name = name.ToLower();
            if(name != "x:name" && name != "name")
                return null;
            string baseClassName = GetXamlBaseClassFullName(htmlAttribute.FileNode);
            if (string.IsNullOrEmpty(baseClassName))
                return null;
            ITypeElement baseClassType = htmlAttribute.Project.FindElementByFullName(baseClassName) as ITypeElement;
            return FindFieldElementInType(baseClassType, value);
        }
        /// <summary>
        /// Same pattern as the XAML lookup, but only for an attribute named id. The type searched
        /// is the ASPX page class named by the file.
        /// </summary>
        static IElement GetAspxServerControlDeclaration(LanguageElement active) {
            HtmlAttribute htmlAttribute = active as HtmlAttribute;
            if (htmlAttribute == null || htmlAttribute.FileNode == null || htmlAttribute.Project == null)
                return null;
            string name = htmlAttribute.Name;
            if(string.IsNullOrEmpty(name))
                return null;
            string value = htmlAttribute.Value;
            if(string.IsNullOrEmpty(value))
                return null;
            name = name.ToLower();
            if(name != "id")
                return null;
            string pageClassName = SourceModelUtils.GetAspxPageClassName(htmlAttribute.FileNode);
            if (string.IsNullOrEmpty(pageClassName))
                return null;
            ITypeElement pageType = htmlAttribute.Project.FindElementByFullName(pageClassName) as ITypeElement;
            return FindFieldElementInType(pageType, value);
        }
        /// <summary>
        /// Scans only the type's direct children and returns the first field whose name equals name
        /// exactly. A null type or null children give null.
        /// </summary>
        static IElement FindFieldElementInType(ITypeElement type, string name) {
            if (type == null || type.Children == null)
                return null;
            int count = type.Children.Count;
            for (int i = 0; i < count; i++){
                IFieldElement field = type.Children[i] as IFieldElement;
                if(field != null && field.Name == name)
                    return field;
            }
            return null;
        }
        /// <summary>
        /// Uses the start of the active node's range as the caret position.
        /// </summary>
        public static IElement GetDeclarationForActiveNode(LanguageElement active, bool resolveAliases) {
            if (active == null) return null;
            return GetDeclarationForActiveNode(active, active.Range.Start, resolveAliases);
        }
        /// <summary>
        /// In XAML files, an element found by XamlResolvingHelper is mapped to its declaration; if
        /// none is found, general resolution below is used instead. In other files, an HTML
        /// attribute resolves first to a markup field, else through its value text. An HTML element
        /// resolves to a type or namespace when one is found.
        /// </summary>
        public static IElement GetDeclarationForActiveNode(LanguageElement active, SourcePoint caret, bool resolveAliases) {
            if(active == null) return null;
            if (SourceModelUtils.IsXamlFile(active.FileNode)) {
                IElement element = XamlResolvingHelper.FindXamlElement(active, caret);
                if (element != null)
                    return LiteModelUtils.GetDeclaration(element);
            }
            else {
                if(active is HtmlAttribute) {
                    IElement markupDeclaration = GetMarkupAttributeDeclaration(active);
                    if (markupDeclaration != null)
                        return markupDeclaration;
                    else
                        return CodeRush.Source.GetDeclaration(active, ((HtmlAttribute)active).Value);
                }
                IElement htmlDeclaration = null;
                if(active is HtmlElement)
                    htmlDeclaration = ParserServices.SourceTreeResolver.FindTypeOrNamespace(active);
                if (htmlDeclaration != null)
                    return htmlDeclaration;
            }
            if(active == null) return null;
            ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
            bool resolveAliasesVal = resolver.Options.ResolveAliases;
            // The shared resolver option is set only for this call. The finally block puts the old
            // value back even when GetDeclaration throws.
            resolver.Options.ResolveAliases = resolveAliases;
            try {
                return CodeRush.Source.GetDeclaration(active);
            }
            finally {
                resolver.Options.ResolveAliases = resolveAliasesVal;
            }
        }
        /// <summary>
        /// Looks the declaration up again by its full name in its project. A declaration that is
        /// not a LanguageElement, or whose project is not a ProjectElement, is returned unchanged.
        /// The element argument is only checked for null.
        /// </summary>
        public static IElement GetDeclarationFromProjectCache(LanguageElement element, IElement declaration) {
            if (element == null) return null;
            if (declaration is LanguageElement) {
                ProjectElement project = declaration.Project as ProjectElement;
                if (project == null)
                    return declaration;
                return project.FindElementByFullName(declaration.FullName);
            }
            return declaration;
        }
        /// <summary>
        /// A null or empty path gives null, and so does a document that is not a TextDocument.
        /// </summary>
        public static TextDocument GetTextDocument(string path) {
            if (path == null || path.Length == 0)
                return null;
            TextDocument document = CodeRush.Documents.Get(path) as TextDocument;
            if(document != null) return document;
            return null;
        }
        /// <summary>
        /// Uses the document already attached to the file node when there is one; otherwise looks
        /// it up by the file's name.
        /// </summary>
        public static TextDocument GetTextDocument(SourceFile fileNode) {
            if (fileNode == null) return null;
            IDocument doc = fileNode.Document;
            if (doc == null)
                return GetTextDocument(fileNode.Name);
            return doc as TextDocument;
        }
        /// <summary>
        /// range must not be null, since its File is read without a check.
        /// </summary>
        public static TextDocument GetTextDocument(FileSourceRange range) {
            return GetTextDocument(range.File);
        }
        public static SourceRangeCollection GetDocumentRanges(TextDocument document, FileSourceRangeCollection ranges) {
            FileSourceRangeCollection nonDocumentRanges;
            return GetDocumentRanges(document, ranges, out nonDocumentRanges);
        }
        /// <summary>
        /// Sorts ranges by document. Those whose file resolves to the same document, compared with
        /// !=, go into the result as plain SourceRanges. All others, including files with no
        /// document, go into nonDocumentRanges. A null document or null ranges give two empty
        /// collections.
        /// </summary>
        public static SourceRangeCollection GetDocumentRanges(TextDocument document, FileSourceRangeCollection ranges, out FileSourceRangeCollection nonDocumentRanges) {
            nonDocumentRanges = new FileSourceRangeCollection();
            SourceRangeCollection result = new SourceRangeCollection(document);
            if (document == null || ranges == null)
                return result;
            foreach (FileSourceRange range in ranges) {
                TextDocument fileDocument = GetTextDocument(range);
                if (fileDocument == null || fileDocument != document) {
                    nonDocumentRanges.Add(range);
                    continue;
                }
                result.Add(range.Range);
            }
            return result;
        }
        public static SourceRange GetRangeToSelect(LanguageElement element) {
            return GetRangeToSelect(element, false);
        }
        /// <summary>
        /// By default the selection is the element's name range, with a destructor's first
        /// character dropped. When checkXmlAttribute is set, an XmlAttribute selects its value
        /// range instead, so for name="x" only x is selected.
        /// </summary>
        public static SourceRange GetRangeToSelect(LanguageElement element, bool checkXmlAttribute) {
            if(element == null) return SourceRange.Empty;
            SourceRange result = GetSelectionNameRange(element);
            if (!checkXmlAttribute)
                return result;
            if(element is XmlAttribute) {
                XmlAttribute xmlAttribute = (XmlAttribute)element;
                result = xmlAttribute.ValueRange;
            }
            return result;
        }
    }
}
