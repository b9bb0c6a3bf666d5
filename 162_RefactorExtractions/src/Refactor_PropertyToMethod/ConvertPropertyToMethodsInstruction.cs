/*
 * Converts a property into getter and setter methods and rewrites its uses into method calls, as a
 * format instruction that collects text changes per target. CollectChangesForTarget sends each
 * property declaration to GetChangesForDeclaration, which replaces or removes the property text
 * and inserts the generated methods. Every other target goes to GetChangesForReference, which
 * turns a read into a getter call and a write into a setter call. Method and call names get
 * linked-edit tags unless a preview is being built. State is shared across targets:
 * _ReferencesRanges stops a reference from being rewritten twice, and _SetterMethodNames gives
 * every implementation of one interface property the same setter name.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using System.Collections.Generic;

namespace Refactor_PropertyToMethod
{
    internal partial class ConvertPropertyToMethodsInstruction : FormatInstruction
    {
        /// <summary>
        /// Labels passed to GenerateMultiLinkTag. Every tagged getter name shares one label and
        /// every tagged setter name shares the other, so the occurrences of each name form one
        /// linked group.
        /// </summary>
        const string STR_GetterMethodName = "Getter Method Name";
        const string STR_SetterMethodName = "Setter Method Name";

        /// <summary>
        /// The property the command started from. GetMethodPoint compares against it to decide
        /// whether _PickerLocation applies.
        /// </summary>
        Property _ActiveProperty;
        PropertyToMethodOptions _Options;
        /// <summary>
        /// Chooses whether both accessors, only the getter or only the setter become methods. It
        /// decides which methods are generated, what remains of the property and how each reference
        /// is rewritten.
        /// </summary>
        PropertyOperation _PropertyOperation;
        /// <summary>
        /// Visibility handed in by the caller. GetMethodVisibility uses it for UseSourceVisibility
        /// unless it is Illegal or Unknown.
        /// </summary>
        MemberVisibility _SourceVisibility;
        /// <summary>
        /// Insertion point picked by the user. It is used only for _ActiveProperty under
        /// InsertBeforeCurrentMember; when empty, insertion falls back to the property start.
        /// </summary>
        SourcePoint _PickerLocation;
        /// <summary>
        /// Getter name read by GetGetterMethodCall, so it must be assigned before any getter call
        /// is built. GetReplaceText sets it and clears it again in its finally block.
        /// ReplaceNestedReferences sets it for each nested property it rewrites and does not clear
        /// it.
        /// </summary>
        string _GetterMethodName;
        /// <summary>
        /// File and name range of each reference already rewritten, searched linearly by
        /// IsProcessedReference.
        /// </summary>
        List<FileSourceRange> _ReferencesRanges = new List<FileSourceRange>();
        /// <summary>
        /// Setter names keyed by interface property declaration. The first name saved for a key is
        /// kept, so every implementation of that interface property gets the same setter name.
        /// </summary>
        Dictionary<IElement, string> _SetterMethodNames;
        /// <summary>
        /// Computed once in the constructor from the language of the active property.
        /// GetSetterMethodNameFromCache reads it when handling explicit interface members.
        /// </summary>
        bool _SupportsImplicitImplementationRename;
        /// <summary>
        /// All references of the property. ReplaceNestedReferences searches it for uses of
        /// properties inside the accessor bodies that are copied into the new methods.
        /// </summary>
        IElementCollection _References;
        public ConvertPropertyToMethodsInstruction(Property property, PropertyToMethodOptions options,
            PropertyOperation propertyOperation, MemberVisibility sourceVisibility, SourcePoint pickerLocation, IElementCollection references, bool forPreview)
            : base(forPreview)
        {
            // forPreview goes to the base class and comes back as ForPreview. When ForPreview is
            // set, names are emitted as plain text without link tags.
            _ActiveProperty = property;
            _Options = options;
            _PropertyOperation = propertyOperation;
            _SourceVisibility = sourceVisibility;
            _PickerLocation = pickerLocation;
            _SetterMethodNames = new Dictionary<IElement, string>();
            _References = references;
            _SupportsImplicitImplementationRename = SupportsImplicitImplementationRename(property);
        }
        /// <summary>
        /// Reads the declared type as raw text from the open buffer over TypeRange, so the
        /// generated methods spell the type exactly as the source does. It returns an empty string
        /// when there is no file name, the type range is empty or the buffer cannot be opened. That
        /// result is not null, so the method generators still run with an empty type.
        /// </summary>
        string GetPropertyType(Property property)
        {
            if (property == null)
                return string.Empty;
            string file = property.FileNode == null ? null : property.FileNode.Name;
            if (string.IsNullOrEmpty(file))
                return string.Empty;
            SourceRange range = property.TypeRange;
            if (range == SourceRange.Empty)
                return string.Empty;
            var buffer = CodeRush.TextBuffers.Open(file);
            if (buffer == null)
                return string.Empty;
            return buffer.GetText(range);
        }
        /// <summary>
        /// Gives the setter method the parameter name its copied body expects. The default is
        /// "value", the implicit setter parameter. When the setter declares parameters explicitly,
        /// the first one's name is kept, so statements moved from the setter still refer to a
        /// declared name.
        /// </summary>
        string GetParamName(Property property)
        {
            string name = "value";
            if (property == null)
                return name;
            Set setter = property.Setter;
            if (setter != null && setter.ParameterCount > 0)
                name = setter.Parameters[0].Name;

            return name;
        }
        /// <summary>
        /// Maps the option enum onto MemberVisibility. UseSourceVisibility prefers the visibility
        /// passed to the constructor, unless that is Illegal or Unknown (the whole property), and otherwise falls back to the
        /// property's own visibility.
        /// </summary>
        MemberVisibility GetMethodVisibility(Property property, MethodVisibility visibility)
        {
            // A null property, like any enum value not listed, maps to Public.
            if (property == null)
                return MemberVisibility.Public;
            switch (visibility)
            {
                case MethodVisibility.Private:
                    return MemberVisibility.Private;
                case MethodVisibility.Public:
                    return MemberVisibility.Public;
                case MethodVisibility.Internal:
                    return MemberVisibility.Internal;
                case MethodVisibility.Protected:
                    return MemberVisibility.Protected;
                case MethodVisibility.ProtectedInternal:
                    return MemberVisibility.ProtectedInternal;
                case MethodVisibility.UseSourceVisibility:
                    if (_SourceVisibility != MemberVisibility.Illegal && _SourceVisibility != MemberVisibility.Unknown)
                        return _SourceVisibility;
                    else
                        return property == null ? MemberVisibility.Public : property.Visibility;
                default:
                    return MemberVisibility.Public;
            }
        }

        /// <summary>
        /// Clones the accessor so the live syntax tree stays untouched, and rewrites property uses
        /// inside the clone to method calls. It then returns the clone's direct child nodes, which
        /// become the body of the new method. A null accessor gives an empty collection and so an
        /// empty method body.
        /// </summary>
        LanguageElementCollectionBase GetElementNodes(LanguageElement element)
        {
            var nodes = new LanguageElementCollectionBase();
            if (element == null)
                return nodes;
            LanguageElement clone = element.Clone() as LanguageElement;
            ReplaceNestedReferences(clone, element);
            for (int i = 0; i < clone.NodeCount; i++)
            {
                var snippetElement = clone.Nodes[i] as LanguageElement;
                if (snippetElement != null)
                    nodes.Add(snippetElement);
            }
            return nodes;
        }

        /// <summary>
        /// For each known reference in the same file, case-insensitively, whose name range lies
        /// inside the source element's range, resolves its declaration. When that declaration is a
        /// Property, the matching node in the clone is swapped for the call built by
        /// GetMethodCallForReference. Containment is tested against the source element because that
        /// is the one whose ranges match the references in _References.
        /// </summary>
        private void ReplaceNestedReferences(LanguageElement clone, LanguageElement element)
        {
            if (clone == null || element == null)
                return;
            // With no references there is nothing to rewrite, and the clone is returned unchanged.
            if (_References == null || _References.Count == 0)
                return;
            // A file name and a non-empty range are both needed for the same-file and containment
            // tests below.
            if (element.FileNode == null || element.Range.IsEmpty)
                return;
            string fileName = element.FileNode.Name;
            var elementBuilder = ElementBuilderFactory.CreateElementBuilder();
            foreach (IElement reference in _References)
            {
                if ((reference.FirstFile != null) && (string.Compare(fileName, reference.FirstFile.Name, true) == 0))
                {
                    if (element.Range.Contains(reference.FirstNameRange))
                    {
                        IElement declaration = reference.GetDeclaration();
                        if (declaration != null)
                        {
                            Property property = declaration.ToLanguageElement() as Property;
                            if (property != null)
                            {
                                LanguageElement lnode = reference.ToLanguageElement() as LanguageElement;
                                if (lnode != null)
                                {
                                    // Each nested property gets its own getter name here, which
                                    // can differ from the active property's, because
                                    // GetGetterMethodCall reads this field while the replacement
                                    // is built.
                                    _GetterMethodName = DeclarationsHelper.GetMethodName(property, _Options.GetterMethodPrefix);
                                    SourceRange replaced;
                                    LanguageElement replacedNode = lnode;
                                    // A fresh FileChangeCollection is passed and not kept, so any
                                    // extra change produced while building the call is dropped.
                                    // Only the returned node is used inside the clone.
                                    LanguageElement replacement = GetMethodCallForReference(new FileChangeCollection(), property, lnode, out replaced, out replacedNode);
                                    // replacedNode can be wider than the reference, for example a
                                    // whole assignment. The node with that node's name range is
                                    // what gets replaced within the clone.
                                    ReplaceNodesInElement(clone, clone.Nodes, replacedNode, replacement, lnode, lnode.FileNode);
                                }

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A null property gives an empty body rather than a null collection.
        /// </summary>
        LanguageElementCollectionBase GetSetterNodes(Property property)
        {
            LanguageElementCollectionBase nodes = new LanguageElementCollectionBase();
            if (property == null)
                return nodes;
            return GetElementNodes(property.Setter);
        }

        /// <summary>
        /// Visibility stays Illegal when the property is in an interface, so no modifier is written;
        /// else it is the option's (UseSourceVisibility: the property's). Interface members also get no body. IsWriteOnly is
        /// cleared because it only applies to properties.
        /// </summary>
        void SetSetterMethodParameters(Property property, string paramType, string paramName, Method method)
        {
            // The setter becomes a void method with one parameter of the property type and the
            // setter statements as its body.
            method.MethodType = MethodTypeEnum.Void;
            method.Visibility = MemberVisibility.Illegal;
            bool inInterface = property.Parent is IInterfaceElement;
            if (!inInterface)
                method.Visibility = GetMethodVisibility(property, _Options.SetterMethodVisibility);
            method.GenerateCodeBlock = !inInterface;
            // The property's modifiers are copied so the method keeps them. Only IsWriteOnly is
            // reset below.
            method.AccessSpecifiers = property.AccessSpecifiers.Clone();
            method.AccessSpecifiers.IsWriteOnly = false;
            method.Parameters.Add(new Param(paramType, paramName));
            method.AddNodes(GetSetterNodes(property));
        }

        /// <summary>
        /// Builds the Method, adds the implements clauses and generates its text. The doc comment
        /// and attribute text from GetSupportElementsCode goes in front. Any null argument yields
        /// an empty string; propertyType from GetPropertyType is never null.
        /// </summary>
        string GetSetterMethod(SourceTreeResolver resolver, Property property, string methodName, string paramType, string paramName)
        {
            if (property == null || methodName == null || paramType == null || paramName == null)
                return string.Empty;
            Method method = new Method(methodName);
            SetSetterMethodParameters(property, paramType, paramName, method);
            AddImplements(resolver, property, methodName, method, true);
            return GetSupportElementsCode(property) + CodeRush.Language.GenerateElement(method);
        }

        /// <summary>
        /// Copies each implements clause of the property onto the method, renamed. A clause with
        /// the same name as the property, compared case-sensitively, takes methodName, which is
        /// already tagged when not previewing. Any other clause is resolved to the interface member
        /// it names, and the method name is derived from that member and the matching prefix. A
        /// clause that cannot be resolved is skipped, so the method can end up with fewer clauses
        /// than the property.
        /// </summary>
        void AddImplements(SourceTreeResolver resolver, Property property, string methodName, Method lMethod, bool isSetter)
        {
            if (property.ImplementsExpressions != null)
            {
                for (int i = 0; i < property.ImplementsExpressions.Count; i++)
                {
                    Expression expression = property.ImplementsExpressions[i];
                    if (expression != null)
                    {
                        // The clause is cloned so that renaming it leaves the property's own
                        // clause intact.
                        Expression newExpression = (expression.Clone() as Expression);
                        string inheritedMemberName = newExpression.Name;
                        if (string.Compare(inheritedMemberName, property.Name, false) == 0)
                        {
                            inheritedMemberName = methodName;
                        }
                        else
                        {
                            IElementCollection declarations = resolver.FindDeclarationForExpression(expression);
                            if (declarations == null || declarations.Count == 0)
                                continue;
                            if (declarations[0] == null)
                                continue;
                            IElement declaration = declarations[0];
                            if (isSetter)
                            {
                                inheritedMemberName = DeclarationsHelper.GetMethodName(declaration, _Options.SetterMethodPrefix);
                                if (!ForPreview)
                                    inheritedMemberName = Utils.GenerateMultiLinkTag(inheritedMemberName, Propagation.WholeBlock, STR_SetterMethodName);
                            }
                            else
                            {
                                inheritedMemberName = DeclarationsHelper.GetMethodName(declaration, _Options.GetterMethodPrefix);
                                if (!ForPreview)
                                    inheritedMemberName = Utils.GenerateMultiLinkTag(inheritedMemberName, Propagation.WholeBlock, STR_GetterMethodName);
                            }
                        }
                        newExpression.Name = inheritedMemberName;
                        lMethod.AddImplementsExpression(newExpression);
                    }
                }
            }
        }

        /// <summary>
        /// Turns the property's doc comment and attribute sections, cloned, into text placed before
        /// the generated method. Each part gets a trailing line terminator so the method
        /// declaration starts on its own line. With neither part present the result is empty; with
        /// only attributes it is just the attribute text.
        /// </summary>
        string GetSupportElementsCode(Property property)
        {
            if (property == null)
                return string.Empty;
            LanguageElement lNewChild = null;
            ElementList supportElements = new ElementList();
            if (property.DocComment != null)
            {
                lNewChild = property.DocComment.Clone() as LanguageElement;
                supportElements.AddNode(lNewChild);
            }
            string docText = CodeRush.Language.GenerateElement(supportElements);
            if (!string.IsNullOrEmpty(docText))
            {
                docText = CodeRush.StrUtil.AddLineTerminatorIfNecessery(docText);
            }
            supportElements = new ElementList();
            for (int i = 0; i < property.AttributeSectionsCount; i++)
            {
                LanguageElement lSupportElement = property.AttributeSections[i] as LanguageElement;
                if (lSupportElement != null)
                {
                    lNewChild = lSupportElement.Clone() as LanguageElement;
                    supportElements.AddNode(lNewChild);
                }
            }
            string supportText = CodeRush.Language.GenerateElement(supportElements);
            if (string.IsNullOrEmpty(supportText))
                return docText;
            return docText + CodeRush.StrUtil.AddLineTerminatorIfNecessery(supportText);
        }

        /// <summary>
        /// Attaches clones of the property's doc comment and attribute sections straight to the
        /// Method as support elements, instead of generating them as text. A null property or
        /// method leaves everything unchanged.
        /// </summary>
        void AddSupportElements(Method lMethod, Property property)
        {
            if ((property == null) || (lMethod == null))
                return;
            SupportElement lNewChild = null;
            if (property.DocComment != null)
            {
                lNewChild = property.DocComment.Clone() as SupportElement;
                lMethod.AddSupportElement(lNewChild);
            }
            for (int i = 0; i < property.AttributeSectionsCount; i++)
            {
                LanguageElement lSupportElement = property.AttributeSections[i] as LanguageElement;
                if (lSupportElement != null)
                {
                    lNewChild = lSupportElement.Clone() as SupportElement;
                    lMethod.AddSupportElement(lNewChild);
                }
            }
        }

        /// <summary>
        /// Resolves an element to its declarations, lets the resolver filter explicit-interface
        /// declarations for it (the element may not be an IExpression), and returns the first
        /// remaining one. It returns null when nothing resolves.
        /// </summary>
        IElement FindFirstDeclaration(SourceTreeResolver resolver, LanguageElement element)
        {
            if (element == null || resolver == null)
                return null;
            IElementCollection declarations = resolver.FindElementDeclarations(element);
            if (declarations == null)
                return null;
            declarations = resolver.FilterExplicitDeclarationsIfNeeded(declarations, element as IExpression);
            if (declarations == null || declarations.Count == 0)
                return null;
            return declarations[0];
        }

        /// <summary>
        /// Asks the language service of the element's language whether implicit interface
        /// implementations follow a rename. A null element gives false.
        /// </summary>
        bool SupportsImplicitImplementationRename(IElement element)
        {
            if (element == null)
                return false;
            string languageID = ParserServices.LanguageService.GetLanguageID(element);
            return ParserServices.LanguageService.SupportsImplicitImplementationRename(languageID);
        }

        /// <summary>
        /// Finds the interface property that keys the setter name cache. For an explicit interface
        /// member in a language that supports implicit implementation rename, the key is the member
        /// named by the first implements clause, and only if it sits in an interface. Otherwise the
        /// key is the declaration itself when it sits in an interface. keyDeclaration is returned
        /// even on a cache miss, so the caller can save the name it derives.
        /// </summary>
        string GetSetterMethodNameFromCache(SourceTreeResolver resolver, IPropertyElement declaration, Property property, out IPropertyElement keyDeclaration)
        {
            keyDeclaration = null;
            if (declaration == null)
                return null;
            if (_SupportsImplicitImplementationRename && property.IsExplicitInterfaceMember && property.ImplementsExpressions.Count > 0)
            {
                keyDeclaration = FindFirstDeclaration(resolver, property.ImplementsExpressions[0]) as IPropertyElement;
                keyDeclaration = keyDeclaration != null && keyDeclaration.Parent is IInterfaceElement ? keyDeclaration : null;
            }
            else if (declaration.Parent is IInterfaceElement)
            {
                keyDeclaration = declaration;
            }
            if (keyDeclaration == null)
                return null;
            // An empty cache still reports the key through keyDeclaration, so the first
            // implementation seen can store its name.
            if (_SetterMethodNames == null || _SetterMethodNames.Count == 0)
                return null;
            if (_SetterMethodNames.ContainsKey(keyDeclaration))
                return _SetterMethodNames[keyDeclaration];

            return null;
        }

        /// <summary>
        /// Stores a name only for a non-null key and a non-empty name, and never overwrites: the
        /// first name saved for an interface property wins.
        /// </summary>
        void SaveSetterMethodNameToCache(IPropertyElement interfaceMember, string methodName)
        {
            if (interfaceMember == null)
                return;
            if (string.IsNullOrEmpty(methodName))
                return;
            if (_SetterMethodNames.ContainsKey(interfaceMember))
                return;
            _SetterMethodNames[interfaceMember] = methodName;
        }

        /// <summary>
        /// Decides the setter name: first from the cache, then derived. Worked case: classes A and
        /// B both implement interface property I.P. Converting A finds no cached name, derives the
        /// name from I.P because the key is a Property, and saves it. Converting B then gets the
        /// same name from the cache. A property with no interface key derives its name from itself.
        /// </summary>
        string GenerateSetterMethod(SourceTreeResolver resolver, IPropertyElement declaration, Property property, string propertyType)
        {
            if (property == null)
                return string.Empty;
            // The declaration is swapped for its element in the snapshot structure. If that
            // element is not a property element, the declaration becomes null and the cache is
            // skipped.
            if (declaration != null)
                declaration = LiteModelUtils.FindElementInSnapshotStructure(declaration) as IPropertyElement;
            IPropertyElement key = null;
            string setterMethodName = GetSetterMethodNameFromCache(resolver, declaration, property, out key);
            if (string.IsNullOrEmpty(setterMethodName))
            {
                setterMethodName = DeclarationsHelper.GetMethodName(property, _Options.SetterMethodPrefix);
                if (key != null && key.ToLanguageElement() is Property)
                {
                    setterMethodName = DeclarationsHelper.GetMethodName(key, _Options.SetterMethodPrefix);
                }
            }
            // The plain name is cached before tagging, so every later lookup gets an untagged name
            // and tags it again itself.
            if (key != null)
                SaveSetterMethodNameToCache(key, setterMethodName);
            if (!ForPreview)
                setterMethodName = Utils.GenerateMultiLinkTag(setterMethodName, Propagation.WholeBlock, STR_SetterMethodName);
            string paramName = GetParamName(property);
            return GetSetterMethod(resolver, property, setterMethodName, propertyType, paramName);
        }

        /// <summary>
        /// A null property gives an empty body rather than a null collection.
        /// </summary>
        LanguageElementCollectionBase GetGetterNodes(Property active)
        {
            var nodes = new LanguageElementCollectionBase();
            if (active == null)
                return nodes;
            return GetElementNodes(active.Getter);
        }

        void SetGetterMethodParameters(Property property, Method method)
        {
            // The getter becomes a function whose return type is the property type passed to the
            // Method constructor. Its body is made from the getter statements.
            method.MethodType = MethodTypeEnum.Function;
            method.Visibility = MemberVisibility.Illegal;
            bool inInterface = property.Parent is IInterfaceElement;
            if (!inInterface)
                method.Visibility = GetMethodVisibility(property, _Options.GetterMethodVisibility);
            method.GenerateCodeBlock = !inInterface;
            method.AccessSpecifiers = property.AccessSpecifiers.Clone();
            // IsReadOnly is cleared because that modifier belongs to the property, not to a
            // method.
            method.AccessSpecifiers.IsReadOnly = false;
            method.AddNodes(GetGetterNodes(property));
        }

        /// <summary>
        /// Builds the getter method with the same modifiers, interface handling and doc or
        /// attribute prefix as the setter. It takes no parameters. Any null argument yields an
        /// empty string.
        /// </summary>
        string GetGetterMethod(SourceTreeResolver resolver, Property property, string name, string type)
        {
            if (property == null || name == null || type == null)
                return string.Empty;
            Method method = new Method(type, name);
            SetGetterMethodParameters(property, method);
            string documentation = GetSupportElementsCode(property);
            AddImplements(resolver, property, name, method, false);
            return documentation + CodeRush.Language.GenerateElement(method);
        }

        /// <summary>
        /// Unlike the setter, the getter name is always derived from the property itself, with no
        /// interface-keyed cache.
        /// </summary>
        string GenerateGetterMethod(SourceTreeResolver resolver, Property property, string propertyType)
        {
            if (property == null)
                return string.Empty;
            string methodName = DeclarationsHelper.GetMethodName(property, _Options.GetterMethodPrefix);
            if (!ForPreview)
                methodName = Utils.GenerateMultiLinkTag(methodName, Propagation.WholeBlock, STR_GetterMethodName);
            return GetGetterMethod(resolver, property, methodName, propertyType);
        }

        /// <summary>
        /// ConvertProperty generates the setter text and then the getter text. A line terminator is
        /// put between them so the getter starts on a new line. An unknown operation yields empty
        /// text, which InsertMethod treats as nothing to insert.
        /// </summary>
        string GetReplacementCode(SourceTreeResolver resolver, IPropertyElement declaration, Property property, PropertyOperation propertyOperation)
        {
            string propertyType = GetPropertyType(property);
            switch (propertyOperation)
            {
                case PropertyOperation.ConvertProperty:
                    {
                        string setterText = GenerateSetterMethod(resolver, declaration, property, propertyType);
                        string getterText = GenerateGetterMethod(resolver, property, propertyType);
                        return CodeRush.StrUtil.AddLineTerminatorIfNecessery(setterText) + getterText;
                    }
                case PropertyOperation.ConvertSetter:
                    return GenerateSetterMethod(resolver, declaration, property, propertyType);
                case PropertyOperation.ConvertGetter:
                    return GenerateGetterMethod(resolver, property, propertyType);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Moves the insertion point out of the range being deleted. If the point chosen by the
        /// options lies inside that range, for example a property end point covered by a deleted
        /// full block range that also takes in a trailing comment, the start of the deleted range
        /// is used instead. That way the inserted text is not placed inside text that is being
        /// removed.
        /// </summary>
        SourcePoint GetMethodPoint(Property property, SourceRange deletedRange)
        {
            SourcePoint p = GetMethodPoint(property);
            if (deletedRange.IsEmpty || !deletedRange.Contains(p))
                return p;
            return deletedRange.Start;
        }

        /// <summary>
        /// InsertBeforeEndOfSource gives the property start and InsertAfterEndOfSource gives its
        /// end. InsertBeforeCurrentMember gives the picker location, but only for the active
        /// property and only when a location was picked. Every other case, other properties
        /// included, falls back to the property start.
        /// </summary>
        SourcePoint GetMethodPoint(Property property)
        {
            if (property == null)
                return SourcePoint.Empty;
            switch (_Options.MethodsPosition)
            {
                case MemberPosition.InsertBeforeEndOfSource:
                    return property.Range.Start;
                case MemberPosition.InsertAfterEndOfSource:
                    return property.Range.End;
                case MemberPosition.InsertBeforeCurrentMember:
                    if (property == _ActiveProperty)
                    {
                        if (!_PickerLocation.IsEmpty)
                            return _PickerLocation;
                    }
                    break;
            }
            return property.Range.Start;
        }

        /// <summary>
        /// Adds one insertion change and registers an empty format range at the insertion point. A
        /// missing file name or an empty insertion point adds nothing, silently.
        /// </summary>
        void InsertMethodCode(FileChangeCollection changes, Property property, string methodCode, SourceRange deletedRange)
        {
            if ((changes == null) || (property == null) || (methodCode == null))
                return;
            string fileName = property.FileNode == null ? null : property.FileNode.Name;
            if (string.IsNullOrEmpty(fileName))
                return;
            SourcePoint methodPoint = GetMethodPoint(property, deletedRange);
            if (methodPoint.IsEmpty)
                return;
            methodCode = AddLineTerminatorsIfNeeded(fileName, methodPoint, methodCode);
            // When the code lands exactly where the removed property began, its final line
            // terminator is dropped. The inserted text then joins what followed the removed range
            // without adding a line break.
            if (!deletedRange.IsEmpty && (methodPoint == deletedRange.Start))
                methodCode = CodeRush.StrUtil.RemoveLastLineTerminator(methodCode);
            FileChange change = new FileChange(fileName, methodPoint, methodCode);
            changes.Add(change);
            AddFormatRange(fileName, new SourceRange(methodPoint));
        }

        /// <summary>
        /// Looks at the whole current buffer text around the paste point. It prepends a CRLF when a
        /// line break is needed before the text and the text does not already start with one, and
        /// appends a terminator when one is needed after. If the buffer cannot be opened, the text
        /// is returned unchanged.
        /// </summary>
        static string AddLineTerminatorsIfNeeded(string fileName, SourcePoint pastePoint, string text)
        {
            if (string.IsNullOrEmpty(fileName))
                return text;
            var buffer = CodeRush.TextBuffers.Open(fileName);
            if (buffer == null)
                return text;
            string currentText = buffer.Text;
            if (CodeRush.StrUtil.IsStartLineTerminatorNeeded(currentText, pastePoint))
            {
                if (!text.StartsWith("\r\n"))
                    text = "\r\n" + text;
            }
            if (CodeRush.StrUtil.IsEndLineTerminatorNeeded(currentText, pastePoint))
                text = CodeRush.StrUtil.AddLineTerminatorIfNecessery(text);
            return text;
        }

        /// <summary>
        /// The generated text loses its final terminator here. InsertMethodCode then decides the
        /// line breaks from the surrounding buffer text.
        /// </summary>
        void InsertMethod(FileChangeCollection changes, SourceTreeResolver resolver, IPropertyElement declaration, Property property, SourceRange deletedRange)
        {
            if (property == null)
                return;
            string methodCodeText = GetReplacementCode(resolver, declaration, property, _PropertyOperation);
            if (string.IsNullOrEmpty(methodCodeText))
                return;
            methodCodeText = CodeRush.StrUtil.RemoveLastLineTerminator(methodCodeText);
            InsertMethodCode(changes, property, methodCodeText, deletedRange);
        }

        /// <summary>
        /// Picks the range treated as active. When the property has more than one node, such as two
        /// accessors, it is the active element's range; otherwise it is the property range. A
        /// result equal to the property range is widened to the full block range. Example: a
        /// property with only a getter has one node, so the result becomes its full block range.
        /// </summary>
        public SourceRange GetActiveElementRange(LanguageElement active, Property property)
        {
            SourceRange result = SourceRange.Empty;
            if (active == null || property == null)
                return result;

            SourceRange activeElementRange = active.Range.Clone();
            SourceRange propertyRange = property.Range.Clone();
            if (property.NodeCount > 1)
                result = activeElementRange;
            else
                result = propertyRange;
            if (result == property.Range)
                result = property.GetFullBlockRange();
            return result;
        }

        /// <summary>
        /// Builds what remains of the property after conversion. ConvertProperty leaves nothing.
        /// ConvertGetter keeps only the setter, or nothing if there is no setter; ConvertSetter
        /// keeps only the getter, or nothing if there is no getter. In Visual Basic the remaining
        /// single-accessor property is marked WriteOnly or ReadOnly, as that language requires.
        /// </summary>
        string GetNewPropertyCode(Property property)
        {
            if (property == null)
                return string.Empty;
            Property prop = (Property)property.Clone();
            if (_PropertyOperation == PropertyOperation.ConvertProperty)
            {
                prop = null;
            }
            else if (_PropertyOperation == PropertyOperation.ConvertGetter)
            {
                if (CodeRush.Language.IsBasic)
                    prop.IsWriteOnly = true;
                if (prop.Setter == null)
                    prop = null;
                else
                {
                    Get getter = prop.Getter;
                    if (getter != null)
                        prop.RemoveNode(getter);
                }
            }
            else if (_PropertyOperation == PropertyOperation.ConvertSetter)
            {
                Set setter = prop.Setter;
                if (CodeRush.Language.IsBasic)
                    prop.IsReadOnly = true;
                if (prop.Getter == null)
                    prop = null;
                else if (setter != null)
                    prop.RemoveNode(setter);
            }
            if (prop == null)
                return string.Empty;
            // The clone gets an Interface parent so the generator treats it as an interface
            // member.
            if (property.InsideInterface)
                prop.SetParent(new Interface());
            return CodeRush.Language.GenerateElement(prop);
        }

        /// <summary>
        /// Works out the text and range that replace the property in its file. A null result means
        /// no change; that happens when the whole property is converted but RemoveSourceProperty is
        /// off. An empty string means deletion.
        /// </summary>
        string GetSourcePropertyChanges(IPropertyElement declaration, Property property, out SourceRange targetRange)
        {
            targetRange = SourceRange.Empty;
            if (property == null)
                return null;
            if ((_PropertyOperation == PropertyOperation.ConvertProperty) && !_Options.RemoveSourceProperty)
                return null;
            string newPropertyCode = GetNewPropertyCode(property);
            newPropertyCode = (newPropertyCode == null) ? string.Empty : newPropertyCode;
            BlockElements blockElements = BlockElements.EntireBlock;
            targetRange = property.GetFullBlockRange(blockElements);
            // A comment node that follows the property and ends on the same line, as in "int P {
            // get; } // note", is added to the replaced range so it does not stay behind on its
            // own.
            Comment comment = property.NextSibling as Comment;
            if (comment != null && comment.EndLine == targetRange.End.Line)
                targetRange = new SourceRange(targetRange.Start, comment.Range.End);
            return CodeRush.StrUtil.RemoveLastLineTerminator(newPropertyCode);
        }

        /// <summary>
        /// Adds the replacement change for the property and registers its range for formatting. An
        /// empty string still produces a change that deletes the range. Null code, an empty range
        /// or a missing file adds nothing.
        /// </summary>
        void ReplaceSourceProperty(FileChangeCollection changes, Property property, string newPropertyCode, SourceRange range)
        {
            if (property == null)
                return;
            if (newPropertyCode == null)
                return;
            if (range.IsEmpty)
                return;
            if (property.FileNode == null)
                return;
            string fileName = property.FileNode.Name;
            var change = new FileChange(fileName, range, newPropertyCode);
            changes.Add(change);
            AddFormatRange(fileName, range);
        }

        /// <summary>
        /// Replaces or removes the property, then inserts the methods. The deleted range is passed
        /// on only when the property text is removed entirely, so GetMethodPoint can move the
        /// insertion point out of it. When part of the property stays, or it is left untouched
        /// (null code and an empty range), insertion uses the options' position unchanged.
        /// </summary>
        FileChangeCollection GetChangesForDeclaration(IPropertyElement declaration, SourceTreeResolver resolver)
        {
            FileChangeCollection changes = new FileChangeCollection();
            if (declaration == null)
                return changes;
            var property = declaration.ToLanguageElement() as Property;
            if (property == null)
                return changes;
            SourceRange propertyRange;
            string newPropertyCode = GetSourcePropertyChanges(declaration, property, out propertyRange);
            ReplaceSourceProperty(changes, property, newPropertyCode, propertyRange);
            if (!propertyRange.IsEmpty && string.IsNullOrEmpty(newPropertyCode))
            {
                InsertMethod(changes, resolver, declaration, property, propertyRange);
            }
            else
            {
                InsertMethod(changes, resolver, declaration, property, SourceRange.Empty);
            }
            return changes;
        }

        /// <summary>
        /// Identifies a reference by its file plus name range rather than by object, so the same
        /// spot reached through different element objects counts once. With no file given, the
        /// reference's first file is used. A reference with an empty name range is never treated as
        /// processed.
        /// </summary>
        bool IsProcessedReference(IElement reference, SourceFile file)
        {
            if (reference == null)
                return false;
            if (_ReferencesRanges == null)
                return false;
            if (file == null)
                file = reference.FirstFile as SourceFile;
            if (file == null)
                return false;
            if (reference.FirstNameRange.IsEmpty)
                return false;
            FileSourceRange range = new FileSourceRange(file, reference.FirstNameRange.ToSourceRange());
            foreach (FileSourceRange r in _ReferencesRanges)
            {
                if ((r.Range == range.Range) && (r.File == range.File))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Records a reference at most once. References with an empty name range are not recorded.
        /// </summary>
        void MarkAsProcessed(IElement reference, SourceFile file)
        {
            if (reference == null)
                return;
            if (_ReferencesRanges == null)
                return;
            if (IsProcessedReference(reference, file))
                return;
            if (reference.FirstNameRange.IsEmpty)
                return;
            if (file == null)
                file = reference.FirstFile as SourceFile;
            FileSourceRange range = new FileSourceRange(file, reference.FirstNameRange.ToSourceRange());
            _ReferencesRanges.Add(range);
        }

        /// <summary>
        /// Decides whether the reference is written to. For a statement Assignment, it is true when
        /// the left side has the reference's name and its range contains the reference, as in "P =
        /// x" or "P += 1"; a use on the right side counts as a read. An AssignmentExpression, an
        /// assignment used as a value, always gives false but sets
        /// referenceInsideAssignmentExpression, so callers can take their separate path.
        /// </summary>
        bool ReferenceIsAssigned(LanguageElement assignment, LanguageElement reference, out bool referenceInsideAssignmentExpression)
        {
            referenceInsideAssignmentExpression = false;
            if (assignment == null || reference == null)
                return false;
            if (assignment is AssignmentExpression)
            {
                referenceInsideAssignmentExpression = true;
                return false;
            }
            Expression leftSide = null;
            if (assignment is Assignment)
                leftSide = (assignment as Assignment).LeftSide;
            if (leftSide != null && leftSide.Name == reference.Name)
                return leftSide.Range.Contains(reference.Range);
            return false;
        }

        /// <summary>
        /// Returns a clone of the assigned value for either assignment kind, so it can be rewritten
        /// without touching the tree. Any other element gives null.
        /// </summary>
        Expression GetAssignmentExpressionClone(LanguageElement assignment)
        {
            if (assignment == null)
                return null;
            if (assignment is Assignment)
            {
                return (assignment as Assignment).Expression.Clone() as Expression;
            }
            if (assignment is AssignmentExpression)
            {
                return ((AssignmentExpression)(assignment as AssignmentExpression)).RightSide.Clone() as Expression;
            }
            return null;
        }

        /// <summary>
        /// Gives the operator as written, such as "=" or "+=", or an empty string for any other
        /// element.
        /// </summary>
        string GetAssignmentOperatorText(LanguageElement assignment)
        {
            if (assignment == null)
                return string.Empty;
            if (assignment is Assignment)
                return (assignment as Assignment).Operator.Text;
            if (assignment is AssignmentExpression)
                return ((assignment as AssignmentExpression)).OperatorText;
            return string.Empty;
        }

        /// <summary>
        /// Builds the getter call for the node and swaps it into the parent.
        /// </summary>
        private void ReplaceReferenceNode(LanguageElement parent, ElementBuilder elementBuilder, LanguageElement lNode, bool referenceInsideAssignmentExpression)
        {
            LanguageElement call = GetGetterMethodCall(elementBuilder, lNode, referenceInsideAssignmentExpression);
            ReplaceReferenceNode(parent, lNode, call);
        }

        /// <summary>
        /// Detail nodes and ordinary nodes sit in separate lists of the parent, so each needs its
        /// own replace call.
        /// </summary>
        void ReplaceReferenceNode(LanguageElement parent, LanguageElement lNode, LanguageElement call)
        {
            if (parent == null || lNode == null || call == null)
                return;
            if (lNode.IsDetailNode)
                parent.ReplaceDetailNode(lNode, call);
            else
                parent.ReplaceNode(lNode, call);
        }

        /// <summary>
        /// Searches nodes and detail nodes depth-first and replaces each node whose name range
        /// equals that of the replaced node, then marks the reference processed. Matching by range
        /// leaves other uses of the same name alone. A node that is replaced is not searched
        /// further.
        /// </summary>
        private void ReplaceNodesInElement(LanguageElement parent, NodeList nodes, LanguageElement replaced, LanguageElement replacement, LanguageElement reference, SourceFile file)
        {
            if (parent == null || nodes == null)
                return;

            SourceRange range = replaced.FirstNameRange;
            for (int i = 0; i < nodes.Count; i++)
            {
                LanguageElement lNode = nodes[i] as LanguageElement;
                if (lNode != null)
                {
                    if (lNode.FirstNameRange == range)
                    {
                        ReplaceReferenceNode(parent, lNode, replacement);
                        MarkAsProcessed(reference, file);
                    }
                    else
                    {
                        ReplaceNodesInElement(lNode, lNode.Nodes, replaced, replacement, reference, file);
                        ReplaceNodesInElement(lNode, lNode.DetailNodes, replaced, replacement, reference, file);
                    }
                }
            }
        }
        /// <summary>
        /// Replaces every ElementReferenceExpression with the given name anywhere in the subtree
        /// with a getter call, marking each one processed. It is used on a cloned assigned value,
        /// so in "P = P + 1" the inner P becomes a getter call.
        /// </summary>
        private void ReplaceNodesInElement(LanguageElement parent, NodeList nodes, ElementBuilder elementBuilder, string referenceName, SourceFile file, bool referenceInsideAssignmentExpression)
        {
            if (parent == null || nodes == null || elementBuilder == null || referenceName == null)
                return;

            for (int i = 0; i < nodes.Count; i++)
            {
                LanguageElement lNode = nodes[i] as LanguageElement;
                if (lNode != null)
                {
                    if (lNode is ElementReferenceExpression && lNode.Name == referenceName)
                    {
                        ReplaceReferenceNode(parent, elementBuilder, lNode, referenceInsideAssignmentExpression);
                        MarkAsProcessed(lNode, file);
                    }
                    else
                    {
                        ReplaceNodesInElement(lNode, lNode.Nodes, elementBuilder, referenceName, file, referenceInsideAssignmentExpression);
                        ReplaceNodesInElement(lNode, lNode.DetailNodes, elementBuilder, referenceName, file, referenceInsideAssignmentExpression);
                    }
                }
            }
        }

        /// <summary>
        /// Maps a compound assignment to its binary operator, so "+=" gives Add and "&amp;=" style
        /// ConcatenateAssign gives Concatenate. Plain "=" and unlisted operators give None. An
        /// element of neither assignment kind is treated as a plain "=".
        /// </summary>
        BinaryOperatorType GetBinaryOperatorType(LanguageElement assignment)
        {
            if (assignment == null)
                return BinaryOperatorType.None;
            AssignmentOperatorType assignmentOperatorType = AssignmentOperatorType.Assign;
            if (assignment is Assignment)
                assignmentOperatorType = ((Assignment)assignment).AssignmentOperator;
            if (assignment is AssignmentExpression)
                assignmentOperatorType = ((AssignmentExpression)assignment).AssignmentOperator;
            switch (assignmentOperatorType)
            {
                case AssignmentOperatorType.AddAssign:
                    return BinaryOperatorType.Add;
                case AssignmentOperatorType.SubtractAssign:
                    return BinaryOperatorType.Subtract;
                case AssignmentOperatorType.Assign:
                    return BinaryOperatorType.None;
                case AssignmentOperatorType.DivideAssign:
                    return BinaryOperatorType.Divide;
                case AssignmentOperatorType.MultiplyAssign:
                    return BinaryOperatorType.Multiply;
                case AssignmentOperatorType.ModAssign:
                    return BinaryOperatorType.Mod;
                case AssignmentOperatorType.ModulusAssign:
                    return BinaryOperatorType.Modulus;
                case AssignmentOperatorType.ConcatenateAssign:
                    return BinaryOperatorType.Concatenate;
                case AssignmentOperatorType.BitwiseAndAssign:
                    return BinaryOperatorType.BitwiseAnd;
                case AssignmentOperatorType.BitwiseOrAssign:
                    return BinaryOperatorType.BitwiseOr;
                case AssignmentOperatorType.BitwiseExclusiveOrAssign:
                    return BinaryOperatorType.BitwiseXor;
                default:
                    return BinaryOperatorType.None;
            }
        }

        /// <summary>
        /// Builds the value passed to the setter. Property reads inside the cloned value become
        /// getter calls; the flag is true so that under ConvertSetter they stay as the bare name.
        /// For a compound operator, detected by operator text longer than one character, the value
        /// becomes getter-call OP value, using the operator's first character. Example: "P += 2"
        /// gives getterCall + 2 with BinaryOperator Add, while "P = 2" gives just 2.
        /// </summary>
        Expression GetAssignmentExpression(ElementBuilder elementBuilder, LanguageElement assignment, LanguageElement reference, bool referenceInsideAssignmentExpression)
        {
            if (elementBuilder == null || assignment == null || reference == null)
                return null;
            Expression exp = GetAssignmentExpressionClone(assignment);
            ReplaceNodesInElement(exp, exp.Nodes, elementBuilder, reference.Name, assignment.FileNode, true);
            ReplaceNodesInElement(exp, exp.DetailNodes, elementBuilder, reference.Name, assignment.FileNode, true);
            string operatorText = GetAssignmentOperatorText(assignment);
            if (operatorText.Length > 1)
                return new BinaryOperatorExpression(GetGetterMethodCall(elementBuilder, reference, referenceInsideAssignmentExpression) as Expression, operatorText.Substring(0, 1), exp) { BinaryOperator = GetBinaryOperatorType(assignment) };
            return exp;
        }

        /// <summary>
        /// Builds the setter call target from an assignment, qualified by whatever qualifies its
        /// left side. A null assignment or a missing left side gives the bare setter name.
        /// </summary>
        Expression GetCallSourceFromAssignment(LanguageElement assignment, string setterMethodName)
        {
            Expression callSource = new SnippetExpression(setterMethodName);
            if (assignment == null)
                return callSource;
            Expression leftSide = null;
            if (assignment is Assignment)
                leftSide = (assignment as Assignment).LeftSide;
            else if (assignment is AssignmentExpression)
                leftSide = (assignment as AssignmentExpression).LeftSide;
            if (leftSide == null)
                return callSource;
            return GetElementCallSource(leftSide, setterMethodName);
        }

        /// <summary>
        /// Under ConvertGetter the setter stays a property. Only an AssignmentExpression is
        /// rebuilt, as a plain assignment to the property name whose value has its reads rewritten;
        /// a statement Assignment gives null and stays unchanged. Otherwise a method call on
        /// GetCallSource's target is built with the rewritten value as its single argument.
        /// Example: "P += 2" becomes a setter call whose argument is getterCall + 2.
        /// </summary>
        LanguageElement GetSetterMethodCall(ElementBuilder elementBuilder, Property declaration, LanguageElement reference, LanguageElement assignment, bool referenceInsideAssignmentExpression)
        {
            if (elementBuilder == null || reference == null || assignment == null)
                return null;
            if (_PropertyOperation == PropertyOperation.ConvertGetter)
            {
                if (assignment is AssignmentExpression)
                    return elementBuilder.BuildAssignment(reference.Name, GetAssignmentExpression(elementBuilder, assignment, reference, referenceInsideAssignmentExpression));
                else
                    return null;
            }
            Expression callSource = GetCallSource(declaration, reference, assignment);
            MethodCall mc = elementBuilder.BuildMethodCall(callSource);
            Expression exp = GetAssignmentExpression(elementBuilder, assignment, reference, referenceInsideAssignmentExpression);
            mc.Arguments.Add(exp);
            return mc;
        }

        /// <summary>
        /// Keeps the qualifier of a member access. When the element has a first child node, such as
        /// "obj" in "obj.P", its generated text is joined to the method name with the language's
        /// TypeAccessOperator, giving "obj" plus operator plus name. With no child, the bare method
        /// name is used.
        /// </summary>
        Expression GetElementCallSource(LanguageElement element, string methodName)
        {
            Expression callSource = new SnippetExpression(methodName);
            if (element == null || methodName == null)
                return callSource;
            if (element.NodeCount < 1)
                return callSource;
            LanguageElement elementClone = element.Nodes[0] as LanguageElement;
            if (elementClone == null)
                return callSource;

            string leftElementString = CodeRush.Language.GenerateElement(elementClone);
            leftElementString = CodeRush.StrUtil.RemoveLastLineTerminator(leftElementString);
            return new SnippetExpression(string.Format("{0}{2}{1}", leftElementString, methodName, CodeRush.Language.TypeAccessOperator));
        }

        /// <summary>
        /// A null reference gives the bare getter name.
        /// </summary>
        Expression GetCallSourceFromReference(LanguageElement reference, string getterMethodName)
        {
            Expression callSource = new SnippetExpression(getterMethodName);
            if (reference == null)
                return callSource;
            return GetElementCallSource(reference, getterMethodName);
        }

        /// <summary>
        /// Under ConvertSetter the getter stays a property. A read inside an assignment expression
        /// keeps the bare name, and any other read gives null, meaning no change. Otherwise it
        /// builds a call to _GetterMethodName, tagged when not previewing and qualified like the
        /// reference.
        /// </summary>
        LanguageElement GetGetterMethodCall(ElementBuilder elementBuilder, LanguageElement reference, bool referenceInsideAssignmentExpression)
        {
            if (elementBuilder == null || reference == null)
                return null;
            if (_PropertyOperation == PropertyOperation.ConvertSetter)
            {
                if (referenceInsideAssignmentExpression)
                    return new SnippetExpression(reference.Name);
                else
                    return null;
            }
            string getterMethodName = _GetterMethodName;
            if (!ForPreview)
                getterMethodName = Utils.GenerateMultiLinkTag(getterMethodName, Propagation.WholeBlock, STR_GetterMethodName);
            Expression callSource = GetCallSourceFromReference(reference, getterMethodName);
            return elementBuilder.BuildMethodCallExpression(callSource);
        }

        /// <summary>
        /// Turns "P = value" into "Return value". Inside a Visual Basic Get, assigning to the
        /// property name sets the return value, so a getter method needs a Return instead.
        /// </summary>
        LanguageElement GetReturnStatement(Assignment assignment)
        {
            if (assignment == null || assignment.Expression == null)
                return assignment;
            return new Return(assignment.Expression.Clone() as Expression);
        }

        /// <summary>
        /// True only when the reference lies within the declaration's getter in the same file,
        /// compared case-insensitively.
        /// </summary>
        private bool IsInsideGetter(Property declaration, LanguageElement reference)
        {
            if (declaration == null || declaration.Getter == null || reference == null)
                return false;
            if (declaration.FileNode == null || reference.FileNode == null)
                return false;
            if (string.Compare(declaration.FileNode.Name, reference.FileNode.Name, true) != 0)
                return false;
            return declaration.Getter.Range.Contains(reference.Range);
        }

        /// <summary>
        /// Chooses what replaces a reference. A write through an Assignment replaces the span from
        /// the reference start to the assignment end with a setter call, or with a Return statement
        /// when it sits inside a Visual Basic getter. A reference in an AssignmentExpression has
        /// the whole expression replaced by a getter call. The setter call text is also pasted at
        /// the start of the enclosing statement, so the value is set before the statement reads it.
        /// A plain read has only its own range replaced by a getter call.
        /// </summary>
        void GetMethodCallCode(FileChangeCollection changeCollection, Property declaration, LanguageElement reference,
            out SourceRange replaceRange, out LanguageElement methodCall, ElementBuilder elementBuilder, LanguageElement assignment, out LanguageElement replaced)
        {
            methodCall = null;
            replaced = reference;
            replaceRange = SourceRange.Empty;
            bool referenceInsideAssignmentExpression;
            if (ReferenceIsAssigned(assignment, reference, out referenceInsideAssignmentExpression))
            {
                if (CodeRush.Language.IsInVisualBasic(reference) && assignment is Assignment && IsInsideGetter(declaration, reference))
                {
                    replaceRange = assignment.Range;

                    methodCall = GetReturnStatement(assignment as Assignment);
                    replaced = assignment;
                    return;
                }
                replaceRange = new SourceRange(reference.Range.Start, assignment.Range.End);
                methodCall = GetSetterMethodCall(elementBuilder, declaration, reference, assignment, referenceInsideAssignmentExpression);
                replaced = assignment;
            }
            else
            {
                if (assignment is AssignmentExpression)
                {
                    replaceRange = assignment.Range;
                    replaced = assignment;
                    LanguageElement methodCallForExtraReplacement = GetSetterMethodCall(elementBuilder, declaration, reference, assignment, referenceInsideAssignmentExpression);
                    LanguageElement statement = reference.GetParentStatementOrVariable();
                    if (reference.FileNode != null && statement != null)
                    {
                        SourcePoint pastePoint = statement.Range.Start;
                        string methodCallCode = CodeRush.Language.GenerateElement(methodCallForExtraReplacement);
                        // The pasted setter call goes into the caller's collection as a separate
                        // change placed before the main replacement.
                        changeCollection.Add(new FileChange(reference.FileNode.Name, new SourceRange(pastePoint, pastePoint), methodCallCode));
                    }
                }
                else
                    replaceRange = reference.Range;
                methodCall = GetGetterMethodCall(elementBuilder, reference, referenceInsideAssignmentExpression);
            }
        }

        /// <summary>
        /// Sets _GetterMethodName for this declaration, builds the call through
        /// GetMethodCallForReference and returns its text without a final terminator. A null call
        /// gives an empty string. The finally block clears the name so no later call can reuse a
        /// stale one.
        /// </summary>
        string GetReplaceText(FileChangeCollection changeCollection, Property declaration, LanguageElement reference, out SourceRange replaceRange)
        {
            replaceRange = SourceRange.Empty;
            string result = string.Empty;
            if (reference == null)
                return result;
            _GetterMethodName = DeclarationsHelper.GetMethodName(declaration, _Options.GetterMethodPrefix);

            try
            {
                LanguageElement replacedNode = null;
                LanguageElement methodCall = GetMethodCallForReference(changeCollection, declaration, reference, out replaceRange, out replacedNode);
                if (methodCall == null)
                    return result;
                result = CodeRush.Language.GenerateElement(methodCall);
                return CodeRush.StrUtil.RemoveLastLineTerminator(result);
            }
            finally
            {
                _GetterMethodName = string.Empty;
            }
        }

        /// <summary>
        /// Gives no change when the range is empty or the text is empty, for example when the call
        /// builders leave a reference unchanged. Otherwise it registers the range for formatting.
        /// </summary>
        FileChange GetFileChange(FileChangeCollection changeCollection, Property declaration, LanguageElement reference)
        {
            if (reference == null)
                return null;
            ISourceFile file = reference.FileNode;
            if (file == null)
                return null;
            SourceRange replaceRange;
            string replaceText = GetReplaceText(changeCollection, declaration, reference, out replaceRange);
            if (replaceRange == SourceRange.Empty || string.IsNullOrEmpty(replaceText))
                return null;
            string fileName = file.Name;
            AddFormatRange(fileName, replaceRange);
            return new FileChange(fileName, replaceRange, replaceText);
        }

        /// <summary>
        /// Marks the reference processed before building its change, so reaching the same reference
        /// again, through another target or a rewritten accessor body, changes nothing. Any pasted
        /// setter call precedes the main change in the returned collection.
        /// </summary>
        FileChangeCollection GetChangesForReference(IPropertyElement declarationElement, IElement target)
        {
            FileChangeCollection changes = new FileChangeCollection();
            if (declarationElement == null || target == null)
                return changes;
            var declaration = declarationElement.ToLanguageElement() as Property;
            if (declaration == null)
                return changes;
            LanguageElement reference = target.ToLanguageElement();
            if (reference == null || IsProcessedReference(reference, null))
                return changes;
            MarkAsProcessed(reference, null);
            FileChange change = GetFileChange(changes, declaration, reference);
            if (change != null)
                changes.Add(change);
            return changes;
        }

        /// <summary>
        /// Entry point for each target. A target that is itself a property element is handled as a
        /// declaration to convert, even when it is not the declaration argument; anything else is a
        /// reference of that declaration. The collection is always registered for the target, even
        /// when empty.
        /// </summary>
        public override void CollectChangesForTarget(SourceTreeResolver resolver, ReplacementsInfo list, IElement declaration, IElement target)
        {
            FileChangeCollection changes = null;
            if (target is IPropertyElement)
            {
                changes = GetChangesForDeclaration(target as IPropertyElement, resolver);
            }
            else
            {
                changes = GetChangesForReference(declaration as IPropertyElement, target);
            }
            list.AddReplacements(target, changes);
        }

        /// <summary>
        /// The property passed to the constructor, which GetMethodPoint treats as the active one.
        /// </summary>
        public Property ActiveProperty
        {
            get { return _ActiveProperty; }
        }
    }
}
