/*
 * Answers queries about the parsed source tree: which node, region or string lies at a position,
 * which parent two nodes share, which namespaces the active solution declares, what type a name or
 * element has, and which members a type offers. Position queries go through the active text
 * document and give null when none is open, so they depend on editor state. Every StripNamespace
 * overload either returns early or ends in the private five-argument overload, which shortens a
 * full type name by removing a namespace the target file can already see. That overload then
 * checks that the short name still resolves to the same type. The Has, Is and Implements checks
 * return false rather than throwing when a type or name cannot be found.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using EnvDTE;
using DevExpress.CodeRush.StructuralParser;
using Expression = DevExpress.CodeRush.StructuralParser.Expression;

namespace DevExpress.CodeRush.Core
{
    public sealed partial class SourceModelServices : Service, ISourceModelService, ISolutionParseControllerListener
    {
        /// <summary>
        /// Returns true only when the point lies inside a parenting statement that has no block of
        /// its own. When no parenting statement encloses the point, the answer is false.
        /// </summary>
        public bool GetBlockNecessityAt(SourcePoint point)
        {
            ParentingStatement parentingStatement = GetNearestParentingStatement(point);
            if (parentingStatement == null)
                return false;
            return !parentingStatement.HasBlock;            
        }
        public LanguageElement GetCommonParent(LanguageElement firstElement, LanguageElement secondElement, bool checkNodes)
        {
            return SourceModelUtils.GetCommonParent(firstElement, secondElement, checkNodes);                
        }
        public LanguageElement GetCommonParent(LanguageElement firstElement, LanguageElement secondElement)
        {
            return SourceModelUtils.GetCommonParent(firstElement, secondElement);
        }
        public LanguageElement GetFileNode(TextDocument textDocument)
        {
            if (textDocument == null)
                return null;

            return textDocument.FileNode;
        }
        public IdentifierList GetIdentifierList(LanguageElement startNode, int startLine, int startOffset)
        {
            return new IdentifierList(startNode, startLine, startOffset);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public NamespaceCollection GetNamespaces(string namespaceName)
        {
            // Starts with an empty collection, so a missing solution still yields an empty but
            // usable result.
            NamespaceCollection list = new NamespaceCollection(namespaceName);
            SolutionElement sln = ActiveSolution;
            if (sln == null)
                return list;

            // The match is on Location with exact string equality, and one namespace declared in
            // several files adds one entry per declaration.
            foreach (Namespace nameSpace in sln.AllNamespaces)
                if (nameSpace.Location == namespaceName)
                    list.Add(nameSpace);

            return list;
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public System.Collections.Hashtable GetAllNamespacesHashtable()
        {
            // Groups every namespace declaration in the solution by Location, and each value holds
            // all declarations that share that location. The keys use the Hashtable's default
            // string equality, so they are case-sensitive.
            System.Collections.Hashtable nameSpaces = new System.Collections.Hashtable();
            SolutionElement sln = ActiveSolution;            
            if (sln == null)
                return nameSpaces;

            foreach (Namespace nameSpace in sln.AllNamespaces)
            {
                string Location = nameSpace.Location;
                NamespaceCollection nameSpaceCollection;
                // The first declaration seen for a location creates its collection, and later
                // declarations of the same location are appended to it.
                if (nameSpaces.ContainsKey(Location))
                {
                    nameSpaceCollection = (NamespaceCollection)nameSpaces[Location];
                }
                else
                {
                    nameSpaceCollection = new NamespaceCollection(Location);
                    nameSpaces.Add(Location, nameSpaceCollection);
                }
                nameSpaceCollection.Add(nameSpace);
            }
            return nameSpaces;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public StringCollection GetAspImportedNamespaces(ProjectElement project)
        {
            return NamespaceReferenceHelper.GetAspImportedNamespaces(project);
        }

        public LanguageElement GetNodeAt(int line, int column)
        {
            // Like the other position overloads that do not take a file node, this asks the active
            // text document and returns null when no document is active.
            return CodeRush.Documents.ActiveTextDocument != null ? CodeRush.Documents.ActiveTextDocument.GetNodeAt(line, column) : null;
        }
        public LanguageElement GetNodeAt(LanguageElement fileNode, int line, int column)
        {
            if (fileNode == null)
                return null;

            // GetChildAt finds the deepest child at the position. If no child covers it but the
            // file node's own range does, the file node itself is returned, and a position outside
            // the file gives null.
            LanguageElement node = fileNode.GetChildAt(line, column);
            if (node == null && fileNode.Contains(line, column))
                node = fileNode;

            return node;
        }
        public LanguageElement GetNodeAt(EnvDTE.TextPoint textPoint)
        {
            return CodeRush.Documents.ActiveTextDocument != null ? CodeRush.Documents.ActiveTextDocument.GetNodeAt(textPoint) : null;
        }
        public LanguageElement GetNodeAt(EditPoint editPoint)
        {
            return CodeRush.Documents.ActiveTextDocument != null ? CodeRush.Documents.ActiveTextDocument.GetNodeAt(editPoint) : null;
        }
        public LanguageElement GetNodeAt(SourcePoint sourcePoint)
        {
            return CodeRush.Documents.ActiveTextDocument != null ? CodeRush.Documents.ActiveTextDocument.GetNodeAt(sourcePoint) : null;
        }
        public LanguageElement GetNodeBefore(SourcePoint point, LanguageElement topNode)
        {            
           return CodeRush.Documents.ActiveTextDocument != null ? CodeRush.Documents.ActiveTextDocument.GetNodeBefore(point, topNode) : null; 
        }
        public LanguageElement GetNodeBefore(SourcePoint point)
        {
            // Passes no top node, so the search is not bounded by any ancestor.
            return GetNodeBefore (point, null);
        }
        public LanguageElement GetNonBorderingParent(SourceRange range)
        {
            return CodeRush.Documents.ActiveTextDocument != null ? CodeRush.Documents.ActiveTextDocument.GetNonBorderingParent(range) : null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public LanguageElement GetActiveOrNodeBeforeCaret()
        {
            SourcePoint caretPoint = CodeRush.Caret.SourcePoint;
            return GetActiveOrNodeBefore(caretPoint);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public LanguageElement GetActiveOrNodeBefore(SourcePoint point)
        {
            // When nothing comes before the point, the active element is used instead, so a result
            // is still returned at the very start of a scope.
            LanguageElement node = GetNodeBefore(point);
            if (node == null)
                node = Active;

            return node;
        }

        /// <summary>
        /// Finds the direct children of the two nodes' common parent that contain, or are,
        /// startNode and aEndNode. For example, with a start inside statement A's expression and an
        /// end in statement C of the same block, the outputs are A and C. Both outputs stay null
        /// unless both children are found.
        /// </summary>
        public void GetParentsThatAreSiblings(LanguageElement startNode, LanguageElement aEndNode, out LanguageElement aParentStartNode, out LanguageElement aParentEndNode)
        {
            aParentStartNode = null; 
            aParentEndNode = null; 

            LanguageElement commonParent = GetCommonParent(startNode, aEndNode); 
            if (commonParent != null)
            { 
                LanguageElement xStartNode = null;
                LanguageElement xEndNode = null;

                for (int i = 0; i < commonParent .NodeCount; i++)
                { 
                    LanguageElement node = (LanguageElement)commonParent.Nodes[i];
                    // Because && binds tighter than ||, a child equal to startNode is taken even
                    // after an earlier child has already matched.
                    if (xStartNode == null && node.Parents(startNode)
                        || node == startNode)
                        xStartNode = node; 
                    if (xEndNode == null && node.Parents(aEndNode) 
                        || node == aEndNode)
                        xEndNode = node; 
                    // The scan stops as soon as both sides are found, so the children after the
                    // later one are never visited.
                    if (xStartNode != null && xEndNode != null)
                        break; 
                } 
                if (xStartNode != null
                    && xEndNode != null)
                { 
                    aParentStartNode = xStartNode; 
                    aParentEndNode = xEndNode; 
                } 
            }
        }
        internal LanguageElement GetRegionChildNodeAt(int line, int column)
        {
            return GetRegionChildNodeAt(CodeRush.Documents.ActiveTextDocument, line, column);
        }
        internal LanguageElement GetRegionChildNodeAt(TextDocument textDocument, int line, int column)
        {
            // With no document there is no tree to search, so the lookup gives null.
            if (textDocument == null)
                return null;

            return textDocument.GetRegionChildNodeAt(line, column);
        }
        public RegionDirective GetRegionAt(int line, int column)
        {
            LanguageElement node = GetRegionChildNodeAt(line, column);

            // Climbs only through comments, so a position inside a comment within a region still
            // reports that region. Any other node that is not a region directive gives null.
            while (node != null && node is Comment)
                node = node.Parent;

            if (node is RegionDirective)
                return (RegionDirective)node;
            return null;
        }
        public RegionDirective GetRegionAt(SourcePoint sourcePoint)
        {
            return GetRegionAt(sourcePoint.Line, sourcePoint.Offset);
        }
        public string GetReturnTypeName()
        {
            // Uses the active method or property and returns its MemberType text. The result is an
            // empty string when nothing is active or the active element is not a Member.
            LanguageElement mostSpecific = CodeRush.Source.ActiveMethodOrProperty;
            if (mostSpecific == null)
                return string.Empty;

            if (mostSpecific is Member == false)
                return string.Empty;

            Member member = (Member)mostSpecific;
            return member.MemberType;
        }
        public TextStringCollection GetStrings(LanguageElement file)
        {
            TextStringCollection strings = new TextStringCollection();
            // An element that carries its own strings returns that collection. Anything else,
            // including null, gets a new empty collection.
            if (file is ITextStrings)
                return (file as ITextStrings).TextStrings;
            else
                return strings;
        }
        public string GetTypeName(LanguageElement element)
        {
            // An element that declares no identifier, such as a plain expression, has no type name
            // here and yields an empty string.
            if (element == null)
                return "";

            if(!element.DeclaresIdentifier)
                return "";

            return element.GetTypeName();
        }
        /// <summary>
        /// The type of what a name stands for, found from the name alone: the declaration of that
        /// name nearest to the active code (its own scope first, then the scopes around it), or the
        /// name itself when it names a type. An empty string when neither is found.
        /// </summary>
        public string GetTypeName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return "";
            // Climbs from the active code element outward, one parent at a time. At each scope the
            // child nodes are searched before the detail nodes, and the first match wins, so an
            // inner declaration hides an outer one with the same name.
            for (LanguageElement scope = CodeActive; scope != null; scope = scope.Parent)
            {
                LanguageElement declaration = FindDeclaration(scope.Nodes, name) ?? FindDeclaration(scope.DetailNodes, name);
                if (declaration != null)
                    return GetTypeName(declaration);
            }
            // The fallback returns the name as written, not the found type's full name.
            return FindType(name) != null ? name : "";
        }
        /// <summary>
        /// Scans the list in order and skips entries that are not language elements. The name
        /// comparison uses ==, so it is exact and case-sensitive.
        /// </summary>
        static LanguageElement FindDeclaration(NodeList nodes, string name)
        {
            foreach (object node in nodes)
            {
                LanguageElement element = node as LanguageElement;
                if (element != null && element.DeclaresIdentifier && element.Name == name)
                    return element;
            }
            return null;
        }
        public TextString GetStringAt(int line, int column)
        {
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            // With no active document there is nothing to search, so the result is null.
            return document != null ? document.GetStringAt(line, column) : null;
        }
        public TextString GetStringAt(EnvDTE.EditPoint editPoint)
        {
            if (editPoint == null)
                return null;

            // LineCharOffset is used as the column, matching the line and column overload above.
            return GetStringAt(editPoint.Line, editPoint.LineCharOffset);
        }
        public TextString GetStringAt(SourcePoint sourcePoint)
        {
            // An empty source point is taken to mean no position, so no lookup is made.
            if (sourcePoint == SourcePoint.Empty)
                return null;

            return GetStringAt(sourcePoint.Line, sourcePoint.Offset);
        }
        /// <summary>
        /// Returns the members reachable through a qualifier. For a type, these are its own
        /// members. For an element that has a type, such as a field or variable, they are the
        /// members of the type its type reference resolves to. Null when no type can be found.
        /// </summary>
        private ICollection GetQualifiedTypesForType(IElement qualifierDeclaration)
        {
            if (qualifierDeclaration == null)
                return null;

            ITypeElement type = qualifierDeclaration as ITypeElement;
            if (type == null)
            {
                IHasType has = qualifierDeclaration as IHasType;
                if (has != null)
                {
                    ITypeReferenceExpression typeReferenceExpression = has.Type;
                    if (typeReferenceExpression != null)
                        type = typeReferenceExpression.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
                }
            }
            if (type == null)
                return null;

            return type.Members;
        }
        private ICollection GetQualifiedTypesForNamespace(IElement qualifierDeclaration)
        {
            if (qualifierDeclaration == null)
                return null;

            // Only namespace declarations have types to offer, and any other qualifier gives null.
            INamespaceElement nameSpace = qualifierDeclaration as INamespaceElement;
            if (nameSpace == null)
                return null;

            return nameSpace.Types;
        }

        [Obsolete("Use StripNamespace instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string GetSimpleTypeName(string typeFullName)
        {
            // Forwards to StripNamespace and behaves exactly like it.
            return StripNamespace(typeFullName);
        }

        [Obsolete("Use StripNamespace instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string GetSimpleTypeName(ITypeElement typeElement)
        {
            return StripNamespace(typeElement);
        }
        public string StripNamespace(string typeFullName)
        {
            // Shortens the name for the active source file, so the result depends on that file's
            // namespace references.
            SourceFile activeFile = ActiveSourceFile;
            return StripNamespace(activeFile, typeFullName);
        }
        public string StripNamespace(string typeFullName, bool checkForBuiltInType)
        {
            SourceFile activeFile = ActiveSourceFile;
            return StripNamespace(activeFile, typeFullName, checkForBuiltInType);
        }
        public string StripNamespace(string typeName, ITypeElement typeElement)
        {
            SourceFile file = CodeRush.Source.ActiveSourceFile;
            return StripNamespace(file, null, typeElement, typeName, true);
        }
        public string StripNamespace(ITypeElement typeElement)
        {
            return StripNamespace(typeElement, true);
        }
        public string StripNamespace(ITypeElement typeElement, bool checkForBuiltInType)
        {
            SourceFile file = CodeRush.Source.ActiveSourceFile;
            return StripNamespace(file, typeElement, checkForBuiltInType);
        }
        public string StripNamespace(SourceFile targetFile, string typeFullName)
        {
            // Built-in type names are returned exactly as given before any lookup. The overload
            // below skips this early exit and passes checkForBuiltInType on to the private
            // overload instead.
            if (ParserServices.LanguageService.IsBuiltInType(typeFullName))
                return typeFullName;

            // A name that does not resolve from the target file cannot be checked, so it is
            // returned unchanged.
            ITypeElement typeElement = FindType(typeFullName, targetFile);
            if (typeElement == null)
                return typeFullName;

            return StripNamespace(targetFile, typeFullName, typeElement);
        }
        public string StripNamespace(SourceFile targetFile, string typeFullName, bool checkForBuiltInType)
        {
            ITypeElement typeElement = FindType(typeFullName, targetFile);
            if (typeElement == null)
                return typeFullName;

            return StripNamespace(targetFile, null, typeElement, typeFullName, checkForBuiltInType);
        }    
        public string StripNamespace(SourceFile targetFile, ITypeElement typeElement)
        {
            return StripNamespace(targetFile, typeElement, true);
        }
        public string StripNamespace(SourceFile targetFile, string typeName, ITypeElement typeElement)
        {
            return StripNamespace(targetFile, null, typeElement, typeName, true);
        }
        public string StripNamespace(SourceFile targetFile, ITypeElement typeElement, bool checkForBuiltInType)
        {
            string typeName = string.Empty;
            // Builds the name by generating a type reference in the target file's language. If no
            // reference can be created, the name stays empty and the private overload falls back
            // to the type's full name.
            TypeReferenceExpression referenceExpression = SourceModelUtils.CreateTypeReferenceExpression(typeElement);
            if (referenceExpression != null)
                typeName = DevExpress.CodeRush.StructuralParser.ParserServices.GenerateElement(referenceExpression, DevExpress.CodeRush.StructuralParser.ParserServices.LanguageService.GetLanguageID(targetFile));

            return StripNamespace(targetFile, null, typeElement, typeName, checkForBuiltInType);
        }

        /// <summary>
        /// Shortening happens in this order: empty when there is no type; otherwise the given name,
        /// or the full name when that is empty. A built-in type returns its simple name. A type
        /// with no parent namespace keeps the name as it is. The namespace is then removed if the
        /// file references it, the type lies in the target namespace, or the file's imported
        /// namespaces include it. Failing all three, the project's root namespace is removed where
        /// the project supports one.
        /// </summary>
        private string StripNamespace(SourceFile targetFile, Namespace targetNamespace, ITypeElement typeElement, string typeName, bool checkForBuiltInType)
        {
            string result = string.Empty;
            if (typeElement == null)
                return result;

            result = typeName;
            if (string.IsNullOrEmpty(result))
                result = typeElement.FullName;

            if (checkForBuiltInType && ParserServices.IsBuiltInType(result))
                return ParserServices.GetSimpleTypeName(result);						

            INamespaceElement parentNamespace = typeElement.ParentNamespace;
            if (parentNamespace == null)
                return result;

            string parentNamespaceFullName = parentNamespace.FullName;
            if (NamespaceReferenceExists(targetFile, parentNamespaceFullName))
                result = CutNamespaceFromFullTypeName(result, parentNamespaceFullName);
            else
                if (TypeInsideActiveNamespace(targetNamespace, parentNamespaceFullName))
                    result = CutNamespaceFromFullTypeName(result, parentNamespaceFullName);
                else
                    if (ContainsInImportedNamespaces(targetFile, parentNamespaceFullName))
                        result = CutNamespaceFromFullTypeName(result, parentNamespaceFullName);
                    else
                    {
                        ProjectElement project = typeElement.Project as ProjectElement;
                        if (project != null)
                            if (project.SupportsRootNamespace && !string.IsNullOrEmpty(project.RootNamespace))
                                result = CutNamespaceFromFullTypeName(result, project.RootNamespace);
                    }

            // Type arguments inside the name are shortened by the same rules. generic is never
            // null here, because typeElement was checked at the top.
            IGenericElement generic = null;
            generic = typeElement;
            if (generic != null)
                result = StripNamespacesInTypeParameters(targetFile, targetNamespace, generic, result, checkForBuiltInType);

            // Guards against ambiguity. With "using System.Text;", "System.Text.StringBuilder"
            // becomes "StringBuilder". If "StringBuilder" then resolves to a type with a different
            // full name, the typeName argument is returned as given. If the short name resolves to
            // nothing, the short name is kept.
            ITypeElement checkType = ParserServices.SourceModelService.FindType(result, targetFile);
            if (checkType != null)
            {
                if (checkType.FullName != typeElement.FullName)
                    return typeName;
            }
            return result;
        }
        public string StripNamespace(SourceFile targetFile, SourcePoint targetPoint, string fullTypeName)
        {
            // Resolves the type from the node at the target point, so the lookup follows that
            // location's scope rather than the active caret.
            LanguageElement element = (targetFile != null) ? targetFile.GetNodeAt(targetPoint) : null;
            ITypeElement typeElement = FindType(fullTypeName, element);
            if (typeElement == null)
                return fullTypeName;

            // Only this overload supplies a target namespace, taken as the node itself or its
            // enclosing namespace. This lets a type from the same namespace lose its prefix even
            // without a namespace reference.
            Namespace targetNamespace = element as Namespace;
            if (targetNamespace == null && element != null)
                targetNamespace = element.GetParentNamespace();

            return StripNamespace(targetFile, targetNamespace, typeElement, fullTypeName, true);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string CutNamespaceFromFullTypeName(string fullTypeName, string namespaceName)
        {
            if (string.IsNullOrEmpty(fullTypeName))
                return string.Empty;
            if (string.IsNullOrEmpty(namespaceName))
                return fullTypeName;

            string typeAccessOperator = ParserServices.LanguageService.TypeAccessOperator;
            // For languages whose type access operator is not ".", the namespace's dots are
            // rewritten so the prefix matches names written in that language.
            if (typeAccessOperator != ".")
                namespaceName = namespaceName.Replace(".", typeAccessOperator);

            // The namespace must be strictly shorter than the full name, since at least a
            // separator and a type name have to follow it.
            if (namespaceName.Length >= fullTypeName.Length)
                return fullTypeName;

            if (fullTypeName.StartsWith(namespaceName) == false)
                return fullTypeName;

            // Rejects partial matches. With namespace "System.Tex", the character after the prefix
            // of "System.Text.StringBuilder" is 't', an identifier character, so the name is
            // returned unchanged.
            if (ParserServices.LanguageService.IsTrailingIdentifierChar(fullTypeName[namespaceName.Length]))
                return fullTypeName;

            // Removes the prefix and one separator character. With a two-character operator such
            // as "::", "A::B" first becomes ":B", and the non-letter check drops the remaining ':'
            // to give "B".
            fullTypeName = fullTypeName.Remove(0, namespaceName.Length + 1);
            if (char.IsLetter(fullTypeName[0]) == false)
                fullTypeName = fullTypeName.Substring(1);

            return fullTypeName;
        }
        private bool ContainsInImportedNamespaces(SourceFile file, string namespaceFullName)
        {
            // The namespace comparison follows the current language's case sensitivity.
            return NamespaceReferenceHelper.ContainsInImportedNamespaces(file, namespaceFullName, ParserServices.LanguageService.IsCaseSensitive);
        }
        public LanguageElement[] GetSelectedNodes()
        {
            TextDocument doc = CodeRush.Documents.ActiveTextDocument;
            // Each missing piece, whether document, view or selection, gives an empty array rather
            // than null.
            if (doc == null)
                return new LanguageElement[0];

            TextView textView = doc.ActiveView;
            if (textView == null)
                return new LanguageElement[0];

            if (!textView.Selection.Exists)
                return new LanguageElement[0];

            return GetSelectedNodes(doc, textView, textView.Selection.Range);
        }
        public LanguageElement[] GetSelectedNodes(TextDocument document, TextView view, SourceRange selectionRange)
        {
            if (document == null || view == null || selectionRange.IsEmpty)
                return new LanguageElement[0];

            // The nodes at the selection's ends may lie at different depths. Their common parent,
            // found with node checking, bounds the search for selected nodes.
            LanguageElement start = document.GetNodeAt(selectionRange.Start);
            LanguageElement end = document.GetNodeAt(selectionRange.End);
            LanguageElement parent = GetCommonParent(start, end, true);
            // A selection that holds the common parent whole selects it too, so the nodes are gathered under its parent.
            if (parent != null && parent.Parent != null && selectionRange.Contains(parent.Range))
                parent = parent.Parent;

            // Copies the nodes into a fresh array, so the array is separate from the collection
            // returned by SourceModelUtils.
            LanguageElementCollection nodes = SourceModelUtils.GetSelectedNodes(parent, selectionRange);
            LanguageElement[] array = new LanguageElement[nodes.Count];
            nodes.CopyTo(array, 0);

            return array;
        }
        public Expression GetExpressionInRange(LanguageElement element, SourceRange range)
        {
            return SourceModelUtils.GetExpressionInRange(element, range);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public IMemberElementCollection GetMemberElements(ITypeElement type)
        {
            // A null type has no members, so the result is null rather than an empty collection.
            if (type == null)
                return null;

            return type.Members;
        }
        public bool HasMember(string memberName)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(memberName))
                return false;
            // The member is looked up on the type declaration given by GetStartTypeDeclaration,
            // and an empty name or missing type gives false.
            ITypeElement type = GetStartTypeDeclaration();
            if (type == null)
                return false;
            return GetMember(type, memberName, true) != null;
        }
        public bool HasMethod(string methodName)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(methodName))
                return false;
            ITypeElement type = GetStartTypeDeclaration();
            if (type == null)
                return false;
            return GetMethod(type, methodName, true) != null;
        }
        public bool HasMethod(string identifier, string methodName)
        {
            // Finds the declaration that the identifier refers to at the caret. The method is then
            // looked up on that declaration's type.
            IElement declaration = CodeRush.Source.GetDeclarationAtCaret(identifier);
            return HasMethod(declaration, methodName);
        }
        public bool HasMethod(IElement declaration, String methodName)
        {
            // The declaration is resolved to its type first, and when no type is found the answer
            // is false.
            ITypeElement declarationType = GetDeclarationType(declaration);
            if (declarationType == null)
                return false;
            IMethodElement methodElement = GetMethod(declarationType, methodName);
            return methodElement != null;
        }
        public bool HasProperty(string identifier, string propertyName)
        {
            IElement declaration = CodeRush.Source.GetDeclarationAtCaret(identifier);
            return HasProperty(declaration, propertyName);
        }
        public bool HasProperty(IElement declaration, string propertyName)
        {
            if (declaration == null)
                return false;
            // The property is searched on the declaration's type, so for a field this means the
            // field's type, not the class that holds the field.
            ITypeElement declarationType = GetDeclarationType(declaration);
            if (declarationType == null)
                return false;
            IPropertyElement property = GetProperty(declarationType, propertyName);
            return property != null;
        }
        public bool HasStaticInitializer(string fullTypeName)
        {
            // Resolves the full name from the active context, then checks that type's members for
            // a static initializer.
            ITypeElement type = FindType(fullTypeName);
            IMemberElementCollection memberElements = GetMemberElements(type);
            return ContainsStaticInitializer(memberElements);
        }
        public bool Implements(string fullTypeName, string interfaceName)
        {
            // Interfaces are checked through the same ancestor test as base classes.
            return Is(fullTypeName, interfaceName);
        }
        public bool Implements(ITypeElement type, string interfaceName)
        {
            return Is(type, interfaceName);
        }
        public bool Is(string fullTypeName, string ancestorName)
        {
            ITypeElement type = FindType(fullTypeName);
            return Is(type, ancestorName);
        }
        public bool Is(ITypeElement type, string ancestorName)
        {
            // A missing type or an empty ancestor name yields false without consulting the type.
            if (type == null || CodeRush.StrUtil.IsNullOrEmpty(ancestorName))
                return false;            
            return type.Is(ancestorName);
        }
        public bool IsLocal(LanguageElement languageElement)
        {
            // Private access-specified elements and parameters count as local. A non-private
            // member, or any other element including null, does not.
            if (languageElement is AccessSpecifiedElement)
            {
                AccessSpecifiedElement specElement = (AccessSpecifiedElement)languageElement;
                if (specElement.Visibility == MemberVisibility.Private)
                    return true;
            }
            else
            if (languageElement is Param)
                return true;
            return false;

        }
        public bool IsStatic(LanguageElement languageElement)
        {
            // Only access-specified elements carry a static flag here, so every other element,
            // including null, returns false.
            if (languageElement is AccessSpecifiedElement)
            {
                AccessSpecifiedElement specElement = (AccessSpecifiedElement)languageElement;
                if (specElement.IsStatic)
                    return true;
            }
            return false;
        }
        public bool IsType(LanguageElement languageElement)
        {
            if (languageElement == null)
                return false;
            // Counts classes, interfaces, structs, delegates and enums, plus the Xml anchor and
            // declaration forms of classes, interfaces and structs.
            return (	languageElement.ElementType == LanguageElementType.Class 
                        || languageElement.ElementType == LanguageElementType.Interface
                        || languageElement.ElementType == LanguageElementType.Struct
                        || languageElement.ElementType == LanguageElementType.XmlClassAnchor
                        || languageElement.ElementType == LanguageElementType.XmlInterfaceAnchor
                        || languageElement.ElementType == LanguageElementType.XmlClassDeclaration
                        || languageElement.ElementType == LanguageElementType.XmlInterfaceDeclaration
                        || languageElement.ElementType == LanguageElementType.XmlStructAnchor
                        || languageElement.ElementType == LanguageElementType.XmlStructDeclaration
                        || languageElement.ElementType == LanguageElementType.Delegate
                        || languageElement.ElementType == LanguageElementType.Enum
                    );
        }
        public bool IsXmlDocNode(LanguageElement element)
        {
            if (element == null)
                return false;

            // Only these three XML element kinds count as doc nodes, and every other element type,
            // including null, returns false.
            switch (element.ElementType)
            {
                case LanguageElementType.XmlProcessingInstructionElement:
                case LanguageElementType.XmlSilentElement:
                case LanguageElementType.XmlWordElement:
                    return true;
                default:
                    return false;
            }
        }
        public bool IsStatement(LanguageElement element)
        {
            // Statements, variable declarations and constants count, except any element whose
            // CompletesPrevious flag is set.
            return element != null && element.CompletesPrevious == false && (element is Statement || element is BaseVariable || element is Const);
        }
    }
}
