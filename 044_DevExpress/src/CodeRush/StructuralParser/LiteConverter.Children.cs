/*
 * Builds lightweight Lite elements from the parsed language-element tree, one piece at a time.
 * GetChildren flattens an element's detail nodes and then its ordinary nodes, splicing in the
 * contents of member lists. ConvertChildren then routes each child of a namespace or type to the
 * matching Lite container. Smaller helpers copy type arguments, ancestors, type parameters and
 * constraints, handles and implements clauses, modifier flags, name qualifiers and source
 * locations. Location conversion shares a one-entry source-file proxy cache with the rest of the
 * class. ElementCanBeConverted and ElementIsStatementToConvert decide which element kinds qualify,
 * and ExcludeConvertedElements drops elements already represented among a Lite element's children.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.StructuralParser
{
    public partial class LiteConverter
    {
        #region element children

        /// <summary>
        /// Builds a flat list of an element's children, with detail nodes first and then ordinary
        /// nodes, so callers see them in that order. Either collection may be null and is then
        /// skipped; an element with neither yields an empty list, not null.
        /// </summary>
        private NodeList GetChildren(LanguageElement element)
        {
            NodeList nodeList = new NodeList();
                if (element.DetailNodes != null)
                AddChildren(nodeList, element.DetailNodes);
            if (element.Nodes != null)
                AddChildren(nodeList, element.Nodes);
            return nodeList;
        }

        /// <summary>
        /// Appends each node to children. A node whose ElementType is MemberList is not added
        /// itself; its own flattened children from GetChildren take its place, so nested member
        /// lists unfold to any depth. For example, a list holding fields a and b contributes a and
        /// b instead of the list.
        /// </summary>
        private void AddChildren(NodeList children, NodeList nodes)
        {
            LanguageElement member;
            int nodesCount = nodes.Count;
            for (int i = 0; i < nodesCount; i++)
            {
                member = nodes[i] as LanguageElement;
                if (member.ElementType == LanguageElementType.MemberList)
                {
                    NodeList childListChildren = GetChildren(member);
                    children.AddRange(childListChildren);
                }
                else
                    children.Add(member);
            }
        }

        /// <summary>
        /// Tries each child of a namespace in a fixed order: namespace reference, extern alias,
        /// type, nested namespace, then member. The first attempt that yields a non-null Lite
        /// object wins and the rest are skipped. References, aliases and members go to the global
        /// list, while types and namespaces go to their own lists. Children that are not
        /// LanguageElement are skipped.
        /// </summary>
        private void ConvertChildren(LiteNamespaceElement lite, Namespace le)
        {
            NodeList children = GetChildren(le);
            LanguageElement lElement;
            LiteTypeElement liteType;
            LiteNamespaceElement liteNamespace;
            LiteMemberElement liteMember;
            LiteNamespaceReference liteNR;
            LiteExternAlias liteExternAlias;
            int childrenCount = children.Count;
            for (int i = 0; i < childrenCount; i++)
            {
                lElement = children[i] as LanguageElement;
                if (lElement != null)
                {
                    // The as-cast to NamespaceReference is null for any other element kind, and
                    // the result is cast again, so only a LiteNamespaceReference passes this test.
                    liteNR = Convert(lElement as NamespaceReference) as LiteNamespaceReference;
                    if (liteNR != null)
                        lite.AddGlobal(liteNR);
                    else
                    {
                        liteExternAlias = Convert(lElement as ExternAlias) as LiteExternAlias;
                        if (liteExternAlias != null)
                            lite.AddGlobal(liteExternAlias);
                        else
                        {
                            liteType = ConvertType(lElement);
                            if (liteType != null)
                                lite.AddType(liteType);
                            else
                            {
                                // Nested namespaces go through RequestNamespace rather than
                                // Convert, and the result is added only when it is a
                                // LiteNamespaceElement.
                                liteNamespace = RequestNamespace(lElement as Namespace) as LiteNamespaceElement;
                                if (liteNamespace != null)
                                    lite.AddNamespace(liteNamespace);
                                else
                                {
                                    liteMember = ConvertMember(lElement);
                                    if (liteMember != null)
                                        lite.AddGlobal(liteMember);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds every child of a type declaration that ConvertMember turns into a non-null
        /// LiteMemberElement. Children it yields null for are dropped, and member lists were
        /// already flattened by GetChildren.
        /// </summary>
        private void ConvertChildren(LiteTypeElement lite, TypeDeclaration le)
        {
            NodeList children = GetChildren(le);
            LanguageElement member;
            LiteMemberElement liteMember;
            int childrenCount = children.Count;
            for (int i = 0; i < childrenCount; i++)
            {
                member = children[i] as LanguageElement;
                liteMember = ConvertMember(member);
                if (liteMember != null)
                    lite.AddMember(liteMember);
            }
        }
        #endregion

        #region typeArgumnets
        /// <summary>
        /// Converts each type argument and adds it to the reference expression. A null or empty
        /// collection leaves lite unchanged, and arguments whose conversion is not a
        /// LiteTypeReferenceExpression are skipped.
        /// </summary>
        private void ConvertTypeArguments(LiteReferenceExpression lite, TypeReferenceExpressionCollection args)
        {
            if (args == null || args.Count == 0) 
                return;

            LiteTypeReferenceExpression typeArg; 
            int argsCount = args.Count;
            for (int i = 0; i < argsCount; i++) 
            {
                typeArg = ConvertExpression(args[i]) as LiteTypeReferenceExpression;
                if (typeArg != null) 
                    lite.AddTypeArgument(typeArg);
            }
        }

        /// <summary>
        /// Copies TypeArity before the early return, so a reference keeps its arity even when it
        /// carries no type-argument list. Converted arguments are added only when lite is a simple
        /// or qualified generic type reference; for any other kind they are converted and dropped.
        /// </summary>
        private void ConvertTypeArguments(LiteTypeReferenceExpression lite, TypeReferenceExpression le)
        {
            TypeReferenceExpressionCollection args = le.TypeArguments;
            lite.TypeArity = le.TypeArity;
            if (args == null || args.Count == 0) 
                return;
            
            LiteTypeReferenceExpression typeArg; 
            int argsCount = args.Count;
            for (int i = 0; i < argsCount; i++) 
            {
                typeArg = ConvertExpression(args[i]) as LiteTypeReferenceExpression;
                if (typeArg != null) 
                {
                    LiteSimpleGenericTypeReferenceExpression simpleGenericTypeRef = lite as LiteSimpleGenericTypeReferenceExpression;
                    if (simpleGenericTypeRef != null) 
                        simpleGenericTypeRef.AddTypeArgument(typeArg);
                    else 
                    {
                        LiteQualifiedGenericTypeReferenceExpression qualiGenericTypeRef = lite as LiteQualifiedGenericTypeReferenceExpression;
                        if (qualiGenericTypeRef != null) 
                            qualiGenericTypeRef.AddTypeArgument(typeArg);
                    }
                }
            }
        }
        #endregion

        #region type
        /// <summary>
        /// Adds each secondary ancestor whose conversion is a LiteTypeReferenceExpression. A null
        /// or empty collection is a no-op.
        /// </summary>
        private void ConvertSecondaryAncestorTypes(LiteTypeElement lite, TypeDeclaration le)
        {
            TypeReferenceExpressionCollection secondaryAncestors = le.SecondaryAncestorTypes;
            if (secondaryAncestors == null || secondaryAncestors.Count == 0) 
                return;
            
            LiteTypeReferenceExpression ancestorType; 
            int secondaryAncestorsCount = secondaryAncestors.Count;
            for (int i = 0; i < secondaryAncestorsCount; i++) 
            {
                ancestorType = ConvertExpression(secondaryAncestors[i]) as LiteTypeReferenceExpression;
                if (ancestorType != null) 
                    lite.AddSecondaryAncestor(ancestorType);
            }
        }

        /// <summary>
        /// The primary ancestor is set only when it converts to a LiteTypeReferenceExpression;
        /// secondary ancestors are processed afterwards either way.
        /// </summary>
        private void ConvertAncestorTypes(LiteTypeElement lite, TypeDeclaration le)
        {
            LiteTypeReferenceExpression liteType = Convert(le.PrimaryAncestorType) as LiteTypeReferenceExpression;
            if (liteType != null)
                lite.SetPrimaryAncestor(liteType);
            ConvertSecondaryAncestorTypes(lite, le);
        }
        #endregion

        #region type parameter
        /// <summary>
        /// Returns null when the element or its generic modifier is missing, which
        /// ConvertTypeParameters treats as having no type parameters.
        /// </summary>
        private TypeParameterCollection GetTypeParameters(AccessSpecifiedElement le)
        {
            if (le == null || le.GenericModifier == null)
                return null;
            return le.GenericModifier.TypeParameters;
        }

        /// <summary>
        /// Type parameters attach only to methods or types, with the method check first. Any other
        /// Lite element, or a null argument, is ignored.
        /// </summary>
        private void AddTypeParameter(LiteElement lite, LiteTypeParameterElement param)
        {
            if (lite == null || param == null)
                return;

            LiteMethodElement liteMethod = lite as LiteMethodElement;
            if (liteMethod != null)
            {
                liteMethod.AddTypeParameter(param);
                return;
            }
            LiteTypeElement liteType = lite as LiteTypeElement;
            if (liteType != null)
                liteType.AddTypeParameter(param);
        }

        /// <summary>
        /// Adds each expression as a plain child in array order; a null array does nothing.
        /// </summary>
        private void AddChildrenExpressions(LiteElement lite, LiteExpression[] expressions)
        {
            if (lite == null || expressions == null)
                return;
            int expressionsLen = expressions.Length;
            for (int i = 0; i < expressionsLen; i++)
                lite.AddChild(expressions[i]);
        }

        /// <summary>
        /// Overload for declared members: it looks up the generic modifier's parameters and
        /// delegates; null means there is nothing to do.
        /// </summary>
        private void ConvertTypeParameters(LiteElement lite, AccessSpecifiedElement le)
        {
            TypeParameterCollection typeParameters = GetTypeParameters(le);
            ConvertTypeParameters(lite, typeParameters);
        }

        private void ConvertTypeParameters(LiteElement lite, TypeParameterCollection typeParameters)
        {
            if (typeParameters == null || typeParameters.Count == 0)
                return;

            LiteTypeParameterElement liteParam;
            int typeParametersCount = typeParameters.Count;
            for (int i = 0; i < typeParametersCount; i++)
            {
                // A conversion that isn't a LiteTypeParameterElement gives null here, which
                // AddTypeParameter ignores.
                liteParam = Convert(typeParameters[i]) as LiteTypeParameterElement;
                AddTypeParameter(lite, liteParam);
            }
        }

        /// <summary>
        /// Dispatches on the runtime kind: TypeParameter and TemplateParameter each go through
        /// their own Convert overload. Any other element, or null, yields null.
        /// </summary>
        private LiteTypeParameterElement ConvertTypeOrTemplateParameter(LanguageElement param)
        {
            if (param == null)
                return null;

            if (param is TypeParameter)
                return Convert(param as TypeParameter) as LiteTypeParameterElement;

            if (param is TemplateParameter)
                return Convert(param as TemplateParameter) as LiteTypeParameterElement;

            return null;
        }

        /// <summary>
        /// Works like ConvertTypeParameters, but for a mixed collection that can contain template
        /// parameters; entries that don't convert are skipped.
        /// </summary>
        private void ConvertTypeOrTemplateParameters(LiteElement lite, LanguageElementCollection parameters)
        {
            if (parameters == null || parameters.Count == 0)
                return;
            int parametersCount = parameters.Count;
            LiteTypeParameterElement liteParam;
            for (int i = 0; i < parametersCount; i++)
            {
                liteParam = ConvertTypeOrTemplateParameter(parameters[i]);
                if (liteParam != null)
                    AddTypeParameter(lite, liteParam);
            }
        }
        #endregion

        #region handles & implements

        /// <summary>
        /// Handles expressions are copied only when lite is a LiteMethodElement; for other kinds
        /// they are not converted at all. Implements expressions are converted for every kind.
        /// Members receive them through AddImplements, while any non-member Lite element gets them
        /// as ordinary children.
        /// </summary>
        private void ConvertImplementsAndHandles(LiteElement lite, Member le)
        {
            LiteMemberElement liteMember = lite as LiteMemberElement;
            if (le.HandlesExpressions != null)
            {
                LiteMethodElement liteMethod = liteMember as LiteMethodElement;
                if (liteMethod != null)
                {
                    LiteExpression[] liteHandles = ConvertExpressions(le.HandlesExpressions);
                    if (liteHandles != null)
                    {
                        for (int i = 0; i < liteHandles.Length; i++)
                            liteMethod.AddHandlesExpression(liteHandles[i]);
                    }
                }
            }
            
            if (le.ImplementsExpressions != null)
            {
                LiteExpression[] liteExpression = ConvertExpressions(le.ImplementsExpressions);
                
                if (liteMember != null)
                    liteMember.AddImplements(liteExpression);
                else
                    AddChildrenExpressions(lite, liteExpression);
            }


        }
        #endregion

        #region type parameter constraint

        /// <summary>
        /// Copies each constraint of a type parameter that converts to a
        /// LiteTypeParameterConstraintElement; the others are skipped.
        /// </summary>
        private void ConvertTypeParameterConstraints(LiteTypeParameterElement lite, TypeParameter le)
        {
            TypeParameterConstraintCollection constraints = le.Constraints;
            if (constraints == null || constraints.Count == 0)
                return;
            LiteTypeParameterConstraintElement constraint;
            int constraintsCount = constraints.Count;
            for (int i = 0; i < constraintsCount; i++)
            {
                constraint = Convert(constraints[i]) as LiteTypeParameterConstraintElement;
                if (constraint != null)
                    lite.AddConstraint(constraint);
            }
        }
        #endregion

        #region expression
        /// <summary>
        /// Converts an expression collection to an array and leaves out entries that convert to
        /// null, so the result can be shorter than the input. For example, three bounds where one
        /// fails give a two-element array. A null collection gives null, and an empty one gives an
        /// empty array.
        /// </summary>
        private LiteExpression[] ConvertExpressions(ExpressionCollection arrayBounds)
        {
            if (arrayBounds == null)
                return null;

            ArrayList liteExpressions = new ArrayList();
            for (int i = 0; i < arrayBounds.Count; i++)
            {
                LiteExpression liteBound = ConvertExpression(arrayBounds[i]);
                if (liteBound != null)
                    liteExpressions.Add(liteBound);
            }

            return (LiteExpression[])liteExpressions.ToArray(typeof(LiteExpression));
        }
        #endregion

        #region parameter
        /// <summary>
        /// Null in gives null out. Otherwise there is one entry per input element, in order, each
        /// converted after an as-cast to Param.
        /// </summary>
        private LiteParameterElementCollection ConvertParameters(LanguageElementCollection parameters)
        {
            if (parameters == null)
                return null;

            LiteParameterElementCollection paramCollection = new LiteParameterElementCollection();
            int parametersCount = parameters.Count;
            for (int i = 0; i < parametersCount; i++)
                paramCollection.Add(Convert(parameters[i] as Param));
            return paramCollection;
        }
        #endregion

        #region member flags

        /// <summary>
        /// Copies visibility, the modifier flags and HasDelimitedBlock one to one; nothing is
        /// computed. If either argument is null it is a no-op.
        /// </summary>
        private void ConvertMemberFlags(LiteMemberElement lite, AccessSpecifiedElement le)
        {
            if (lite == null || le == null)
                return;

            lite.Visibility = le.Visibility;
            lite.IsAbstract = le.IsAbstract;
            lite.IsNew = le.IsNew;
            lite.IsOverride = le.IsOverride;
            lite.IsSealed = le.IsSealed;
            lite.IsExtern = le.IsExtern;
            lite.IsExplicitInterfaceMember = le.IsExplicitInterfaceMember;
            lite.IsReadOnly = le.IsReadOnly;
            lite.IsPartial = le.IsPartial;
            lite.IsStatic = le.IsStatic;
            lite.IsIterator = le.IsIterator;
            lite.IsVirtual = le.IsVirtual;
            lite.IsConstVolatile = le.IsConstVolatile;
            lite.IsVolatile = le.IsVolatile;
            lite.IsWithEvents = le.IsWithEvents;

            lite.IsConst = le.IsConst;
            lite.IsDefaultVisibility = le.IsDefaultVisibility;

            lite.HasDelimitedBlock = le.HasDelimitedBlock;
        }

        /// <summary>
        /// Accessors carry only visibility and the delimited-block flag, so the other flags on lite
        /// keep whatever they held.
        /// </summary>
        private void ConvertMemberFlags(LiteMemberElement lite, Accessor le)
        {
            if (lite == null || le == null)
                return;

            lite.Visibility = le.Visibility;

            lite.HasDelimitedBlock = le.HasDelimitedBlock;
        }

        /// <summary>
        /// Copies method-specific extras, applied in addition to ConvertMemberFlags; null arguments
        /// are ignored.
        /// </summary>
        private void ConvertMethodFlags(LiteMethodElement lite, Method le)
        {
            if (lite == null || le == null)
                return;

            lite.IsMemberFunctionConst = le.IsMemberFunctionConst;
            lite.Lib = le.Lib;
            lite.Alias = le.Alias;
            lite.IsClassOperator = le.IsClassOperator;
            lite.IsImplicitCast = le.IsImplicitCast;
            lite.IsExplicitCast = le.IsExplicitCast;
        }

        /// <summary>
        /// Sets the member's name qualifier only when the source has one; otherwise lite's
        /// NameQualifier is left untouched.
        /// </summary>
        private void ConvertMemberQualifier(LiteMemberElement element, AccessSpecifiedElement member)
        {
            if (element == null || member == null)
                return;
            if (member.NameQualifier == null)
                return;
            
            LiteExpression nameQualifier = ConvertExpression(member.NameQualifier);
            element.NameQualifier = nameQualifier;
        }

        private void ConvertNameQualifier(LiteReferenceExpression element, ReferenceExpressionBase reference)
        {
            if (element == null || reference == null)
                return;
            if (reference.NameQualifier == null)
                return;
            // When the name qualifier is the same as the ordinary Qualifier, it is not converted a
            // second time and NameQualifier stays unset.
            if (reference.NameQualifier == reference.Qualifier)
                return;
            
            LiteExpression nameQualifier = ConvertExpression(reference.NameQualifier);
            element.NameQualifier = nameQualifier;
        }

        private void ConvertNameQualifier(LiteVariableDeclarationStatement element, AccessSpecifiedElement member)
        {
            if (element == null || member == null)
                return;
            if (member.NameQualifier == null)
                return;

            LiteExpression nameQualifier = ConvertExpression(member.NameQualifier);
            element.NameQualifier = nameQualifier;
        }
        #endregion

        #region location

        /// <summary>
        /// Attaches a location with empty full and name ranges. It prefers the source-file proxy
        /// and falls back to the element's own FileNode; with neither, no location is added. This
        /// path calls SourceModelUtils directly and bypasses the cached proxy.
        /// </summary>
        private void ConvertEmptyLocation(LiteElement lite, LanguageElement le)
        {
            if (lite == null || le == null)
                return;
            SourceFile fileNode = SourceModelUtils.GetSourceFileProxy(le.FileNode);
            if (fileNode == null) 
                fileNode = le.FileNode;
            if (fileNode == null) 
                return;
            lite.AddLocation(fileNode, SourceRange.Empty, SourceRange.Empty);
        }
        
        private void ConvertHasBlock(LiteStatement lite, DelimiterCapableBlock le)
        {
            if (lite == null || le == null)
                return;
            lite.HasDelimitedBlock = le.HasDelimitedBlock;
        }

        /// <summary>
        /// Uses the element's NameRange as the name range.
        /// </summary>
        private void ConvertLocation(LiteElement lite, LanguageElement le)
        {
            ConvertLocation(lite, le, ((LanguageElement)le).NameRange);
        }

        /// <summary>
        /// One-entry cache: consecutive elements from the same file reuse the proxy without asking
        /// SourceModelUtils again. A different file replaces the cached pair. The cached proxy is
        /// returned as it is, including when it is null.
        /// </summary>
        private SourceFile GetSourceFileProxy(SourceFile fileNode)
        {
            if (_CachedFileNode == fileNode)
                return _CachedFileNodeProxy;
            _CachedFileNode = fileNode;
            _CachedFileNodeProxy = SourceModelUtils.GetSourceFileProxy(fileNode);
            return _CachedFileNodeProxy;
        }

        /// <summary>
        /// Records the element's full range together with the given name range, using the cached
        /// proxy lookup.
        /// </summary>
        private void ConvertLocation(LiteElement lite, LanguageElement le, SourceRange nameRange)
        {
            if (lite == null || le == null)
                return;
            
            SourceFile fileNode = GetSourceFileProxy(le.FileNode);
            lite.AddLocation(fileNode, le.Range, nameRange);
        }

        /// <summary>
        /// Unlike ConvertLocation, this skips the element entirely when no proxy exists. An empty
        /// Range is replaced by NameRange, and the same range serves as both the full range and the
        /// name range.
        /// </summary>
        private void ConvertFakeStatementLocation(LiteElement lite, LanguageElement le)
        {
            if (lite == null || le == null)
                return;
            SourceFile fileNode = SourceModelUtils.GetSourceFileProxy(le.FileNode);
            if (fileNode == null) 
                return;
            SourceRange range = le.Range;
            if (range.IsEmpty)
                range = ((LanguageElement)le).NameRange;
            lite.AddLocation(fileNode, range, range);
        }

        private void ConvertFakeFlag(LiteElement lite, LanguageElement le)
        {
            if (lite == null || le == null)
                return;
            lite.SetFakeFlag(le.IsFakeNode);
        }
        #endregion

        /// <summary>
        /// True for namespaces, type, delegate and member declarations, HTML script definitions,
        /// expressions, and the statement kinds accepted by ElementIsStatementToConvert; null gives
        /// false.
        /// </summary>
        private bool ElementCanBeConverted(LanguageElement le)
        {
            return le != null &&
                        ((le is Namespace) || 
                        (le is TypeDeclaration) || 
                        (le is DelegateDefinition) || 
                        (le is Member) ||
                        (le is HtmlScriptDefinition) || 
                        (ElementIsStatementToConvert(le)) ||
                        (le is Expression));
        }

        /// <summary>
        /// Accepts a fixed set of statement and declaration kinds. The checks use is, so subclasses
        /// of these kinds match too. The empty statement is recognised by IsEmptyStatement rather
        /// than by type.
        /// </summary>
        private bool ElementIsStatementToConvert(LanguageElement le)
        {
            return le != null
                && ((le is InitializedVariable) 
                || (le is InitializedVolatile) 
                || (le is Volatile) 
                || (le is Const) 
                || (le is ConstVolatile) 
                || (le is Variable) 
                || (le is MethodCall) 
                || (le is AddHandler) 
                || (le is RemoveHandler) 
                || (le is Continue) 
                || (le is ReDim) 
                || (le is Stop) 
                || (le is Break) 
                || (le is Exit) 
                || (le is UsingStatement) 
                || (le is Fixed) 
                || (le is With) 
                || (le is Lock) 
                || (le is ForEach) 
                || (le is For) 
                || (le is Do) 
                || (le is While) 
                || (le is Try) 
                || (le is Catch) 
                || (le is Finally) 
                || (le is CaseClause) 
                || (le is Case) 
                || (le is Switch) 
                || (le is ElseIf) 
                || (le is If) 
                || (le is Else) 
                || (le is NestedMethod) 
                || (le is YieldReturn) 
                || (le is YieldBreak) 
                || (le is Return) 
                || (le is Throw) 
                || (le is Assignment) 
                || (le is NamespaceReference) 
                || (le is OptionStatement) 
                || (le is Unchecked) 
                || (le is Checked)
                || (le is UnsafeStatement)
                || (le is Block) 
                || (le is Label) 
                || (le is Goto)
                || (IsEmptyStatement(le)));
        }

        /// <summary>
        /// Matches only a bare ";" empty statement with no nodes or detail nodes; an EmptyStatement
        /// holding any child is rejected.
        /// </summary>
        private bool IsEmptyStatement(LanguageElement element)
        {
            return element != null
                && element.ElementType == LanguageElementType.EmptyStatement
                && element.Name == ";"
                && element.NodeCount == 0
                && element.DetailNodeCount == 0;
        }

        /// <summary>
        /// True when some child has the same Name as element and that child's name ranges,
        /// nameRanges[i], contain element's NameRange; nameRanges must run parallel to children.
        /// Children with null or empty range sets never match, and null or empty children gives
        /// false.
        /// </summary>
        private bool ElementsContains(
            IElementCollection children, 
            ITextRangeCollection[] nameRanges, 
            LiteElement lite, 
            LanguageElement element)
        {
            IElementCollection otherChildren = children;
            if (otherChildren == null || otherChildren.Count == 0)
                return false;
            int otherChildrenLen = otherChildren.Count;
            IElement otherElement;
            ITextRangeCollection otherNameRanges;
            for (int i = 0; i < otherChildrenLen; i++)
            {
                otherElement = otherChildren[i];
                otherNameRanges = nameRanges[i];
                if (otherNameRanges != null 
                    && otherNameRanges.Count > 0 
                    && otherElement.Name == element.Name 
                    && otherNameRanges.IndexOf(element.NameRange) >= 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Removes from elements, in place, every entry already represented among lite's children
        /// (matched by name and name range) and every ConstructorInitializer.
        /// </summary>
        private void ExcludeConvertedElements(LiteElement lite, NodeList elements)
        {
            if (elements == null || elements.Count == 0)
                return;

            IElementCollection otherChildren = lite.Children;
            if (otherChildren == null || otherChildren.Count == 0)
                return;

            int otherChildrenLen = otherChildren.Count;
            // Reads the name ranges once per child up front, so each lookup in ElementsContains
            // indexes this array instead of querying Children again.
            ITextRangeCollection[] nameRanges = new ITextRangeCollection[otherChildrenLen];
            for (int i = 0; i < otherChildrenLen; i++)
                nameRanges[i] = otherChildren[i].NameRanges;
            
            otherChildrenLen = elements.Count;
            LanguageElement element;
            // Walks backwards so that RemoveAt shifts only entries already visited. For example,
            // removing index 3 of 5 still leaves index 2 as the next one checked.
            for (int i = otherChildrenLen - 1; i >= 0; i--)
            {
                element = elements[i] as LanguageElement;
                if (element != null)
                {
                    if (ElementsContains(otherChildren, nameRanges, lite, element))
                        elements.RemoveAt(i);
                    else if (element is ConstructorInitializer)
                        elements.RemoveAt(i);
                }
            }
        }
    }
}
