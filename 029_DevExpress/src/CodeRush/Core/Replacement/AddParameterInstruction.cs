/*
 * Builds the text edits that add a new parameter to a method declaration and a matching argument
 * to each call of it. CollectChangesForTarget takes one target at a time. A target that is itself
 * a method goes through GetChangesForDeclaration, which inserts the parameter and rewrites the XML
 * doc comment. A valid method reference goes through GetChangesForReference, which inserts an
 * argument at an adjusted position. Both paths turn an index and an existing element count into an
 * ElementPosition that decides comma placement, and both read the settings stored by Initialize.
 * Outside preview, inserted names and values are wrapped in linked-text tags grouped by kind.
 */
using System;
using System.Diagnostics;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;

namespace DevExpress.CodeRush.Core.Replacement {
    public class AddParameterInstruction : FormatInstruction {
        #region Inner Types

        /// <summary>
        /// Where a new item lands relative to an existing list. Single means the list is empty,
        /// Left means it goes before an existing item, and Right means it goes after the last item.
        /// </summary>
        private enum ElementPosition {
            Single,
            Left,
            Right
        }

        #endregion

        #region Static Consts

        /// <summary>
        /// Group names passed to GenerateMultiLinkTag. All inserted argument values share one group
        /// and all inserted parameter names share the other.
        /// </summary>
        protected const string STR_ArgumentsGroup = "arguments";
        protected const string STR_ParametersGroup = "parameters";

        #endregion

        /// <summary>
        /// Zero-based position of the new parameter in the declaration. Call sites may shift it for
        /// extension methods and named arguments.
        /// </summary>
        private int _ParamIndex;
        private ArgumentDirection _Direction;
        private TypeReferenceExpression _ParamType;
        private string _ParamName;
        /// <summary>
        /// Optional value placed at call sites. It is used only if every name in it resolves at
        /// that call site; otherwise a default for the parameter type is used.
        /// </summary>
        private Expression _DefaultArgumentExpression;
        /// <summary>
        /// Optional default for the declaration. When set, the new parameter is marked optional and
        /// always receives a default value.
        /// </summary>
        private Expression _DefaultParameterExpression;
        private bool _ExcludeActiveElement;

        /// <summary>
        /// Called by every constructor except the preview-only one. Because it is protected, a
        /// subclass using that constructor can set the fields afterwards. A null type is rejected
        /// because many members read _ParamType.Name.
        /// </summary>
        protected void Initialize(int paramIndex, ArgumentDirection direction, TypeReferenceExpression paramType, string paramName, Expression defaultParameterExpression, Expression defaultArgumentExpression) {
            if (paramType == null)
                throw new NullReferenceException("The value of paramType is null.");

            _ParamIndex = paramIndex;
            _Direction = direction;
            _ParamType = paramType;
            _ParamName = paramName;
            _DefaultParameterExpression = defaultParameterExpression;
            _DefaultArgumentExpression = defaultArgumentExpression;
        }

        /// <summary>
        /// Leaves every parameter field at its default value.
        /// </summary>
        public AddParameterInstruction(bool forPreview)
            : base(forPreview) {
        }

        /// <summary>
        /// Adds a plain parameter with no ref/out direction and no default values.
        /// </summary>
        public AddParameterInstruction(int paramIndex, string paramType, string paramName, bool forPreview)
            : this(paramIndex, ArgumentDirection.None, paramType, paramName, forPreview) {
        }

        public AddParameterInstruction(int paramIndex, ArgumentDirection direction, string paramType, string paramName, bool forPreview)
            : this(paramIndex, direction, paramType, paramName, null, null, forPreview) {
        }

        /// <summary>
        /// Wraps the type name in a TypeReferenceExpression and enables reference processing, so
        /// call sites are collected along with the declaration.
        /// </summary>
        public AddParameterInstruction(int paramIndex, ArgumentDirection direction, string paramType, string paramName, Expression defaultParameterExpression, Expression defaultArgumentExpression, bool forPreview)
            : base(forPreview) {
            ProcessReferences = true;
            Initialize(paramIndex, direction, new TypeReferenceExpression(paramType), paramName, defaultParameterExpression, defaultArgumentExpression);
        }

        public AddParameterInstruction(int paramIndex, ArgumentDirection direction, TypeReferenceExpression paramType, string paramName, Expression defaultParameterExpression, Expression defaultArgumentExpression, bool forPreview)
            : base(forPreview) {
            ProcessReferences = true;
            Initialize(paramIndex, direction, paramType, paramName, defaultParameterExpression, defaultArgumentExpression);
        }

        /// <summary>
        /// Example: with 3 existing items, index 1 gives Left (insert before item 1) and index 3 or
        /// more gives Right (append). With 0 items, any index gives Single.
        /// </summary>
        private ElementPosition GetElementPosition(int elementsCount, int index) {
            if (elementsCount == 0)
                return ElementPosition.Single;
            if (index >= elementsCount)
                return ElementPosition.Right;
            return ElementPosition.Left;
        }

        /// <summary>
        /// An explicit default always yields true. Otherwise the preceding parameters are scanned
        /// and the result is true if any of them already has a default value, so the new parameter
        /// placed after an optional one gets a default too. A first-position parameter (index 0 or
        /// less) or an empty list yields false.
        /// </summary>
        private bool ShouldBeDefaultParameter(LanguageElementCollection parameters, int paramIndex, ElementPosition paramPos) {
            if (_DefaultParameterExpression != null)
                return true;

            if (parameters == null || parameters.Count == 0)
                return false;

            if (paramIndex <= 0)
                return false;

            for (int i = 0; i < parameters.Count; i++) {
                if ((i < paramIndex) || (i == paramIndex && paramPos == ElementPosition.Right)) {
                    Param param = parameters[i] as Param;
                    if (param != null && !CodeRush.StrUtil.IsNullOrEmpty(param.DefaultValue))
                        return true;
                } else
                    break;
            }

            return false;
        }

        private string GetDefaultValue(IMethodElement method, SourceTreeResolver resolver, out ITypeParameter typeParameter) {
            typeParameter = resolver.ResolveFirst(method, _ParamType.Name) as ITypeParameter;
            return DefaultValueGenerator.GenerateDefaultValueForType(method, _ParamType.Name);
        }

        /// <summary>
        /// Overload with no scope, so an empty list never receives parentheses.
        /// </summary>
        private string AddCommaIfNeeded(string expansion, ElementPosition pos) {
            return AddCommaIfNeeded(null, expansion, pos);

        }

        /// <summary>
        /// Left gives "value, " to sit before an existing item, and Right gives ", value" to follow
        /// the last one. For Single, a reference expression or an element whose parens range is a
        /// point (no written parentheses) gets the value wrapped as "(value)", so the call gains
        /// its parentheses.
        /// </summary>
        private string AddCommaIfNeeded(IElement scope, string expansion, ElementPosition pos) {
            if (pos == ElementPosition.Single) {
                if (scope != null) {
                    IHasParens hasParens = (scope.ToLanguageElement( )) as IHasParens;
                    if (scope is ElementReferenceExpression || (hasParens != null && hasParens.ParensRange.IsPoint))
                        return String.Format("({0})", expansion);
                }

                return expansion;
            }

            if (pos == ElementPosition.Left)
                return String.Format("{0}{1} ", expansion, ",");
            
            return String.Format("{0} {1}", ",", expansion);
        }

        /// <summary>
        /// Builds the argument text in a fixed order. The value is tagged first so the link covers
        /// only the value. It is then wrapped as a name-to-value initializer when the argument must
        /// be named, then given the ref/out direction in the reference's language, and finally
        /// given commas or parentheses by position.
        /// </summary>
        private string GetNewArgumentExpansion(IElement reference, string defaultValue, bool useLinksTag, ElementPosition pos, string name, bool isNamed, Propagation propagation) {
            if (defaultValue == null)
                defaultValue = String.Empty;

            if (useLinksTag)
                defaultValue = GenerateMultiLinkTag(STR_ArgumentsGroup, defaultValue, propagation);

            if (isNamed && !CodeRush.StrUtil.IsNullOrEmpty(name))
                 defaultValue = GenerateInitializer(name, defaultValue);

            if (_Direction != ArgumentDirection.None) {
                ArgumentDirectionExpression argDirExpr = new ArgumentDirectionExpression(_Direction, new ElementReferenceExpression(defaultValue));
                string langId = CodeRush.Language.GetLanguageID(reference);
                defaultValue = CodeRush.Language.GenerateElement(argDirExpr, langId);
            }
            
            return AddCommaIfNeeded(reference, defaultValue, pos);
        }

        /// <summary>
        /// Generates a named-argument initializer through the language service. The zero token
        /// coordinates only carry the operator text.
        /// </summary>
        private string GenerateInitializer(string name, string defaultValue) {
            Token var_OpEquals = new Token(0, 0, 0, 0, 0, ":=");
            Expression var_Target = new ElementReferenceExpression(name);
            Expression var_Source = new SnippetExpression(defaultValue);
            AttributeVariableInitializer avi = new AttributeVariableInitializer(var_Target,var_OpEquals,var_Source);
            return CodeRush.Language.GenerateElement(avi);
        }

        /// <summary>
        /// If the index hits an existing parameter, returns that parameter's start so the text is
        /// inserted before it. Otherwise returns the point one column before the end of the parens
        /// range, i.e. just inside the closing parenthesis. Example: for Foo(int a) with index 1,
        /// the text goes right after "a".
        /// </summary>
        private SourcePoint GetParameterLocation(Method method, int paramIndex) {
            if (method == null)
                return SourcePoint.Empty;

            if ( method.Parameters.Count > 0 && paramIndex >= 0 && paramIndex <= method.Parameters.Count - 1) {
                Param param = method.GetParameter(paramIndex);
                return param.Range.Start;
            }

            SourcePoint paramEnd = method.ParensRange.End;
            return paramEnd.OffsetPoint(0, -1);
        }

        /// <summary>
        /// Collects arguments from each kind of argument-bearing element, including a
        /// short-initialized variable whose expression carries them. Returns an empty collection
        /// instead of null for anything else.
        /// </summary>
        private IExpressionCollection GetArguments(IElement element) {
            if (element is IWithArguments)
                return ((IWithArguments)element).Args;
            
            if (element is IHasArguments)
                return ((IHasArguments)element).Arguments;
            
            if (element is IObjectCreationExpression)
                return ((IObjectCreationExpression)element).Arguments;
            
            if (element is IConstructorInitializerElement)
                return (element as IConstructorInitializerElement).Arguments;

            if ((element is InitializedVariable) && (element as InitializedVariable).IsShortInitialize) {
                Expression exp = (element as InitializedVariable).Expression;
                if (exp is IHasArguments)
                    return ((IHasArguments)exp).Arguments;
            }

            return new ExpressionCollection();
        }

        /// <summary>
        /// Maps the declaration index to an argument index. For an extension method whose argument
        /// count differs from its parameter count, the receiver is not among the arguments, so the
        /// index drops by one. Example: Ext(this string s, int a) called as s.Ext(1) with index 2
        /// becomes 1. The index is then capped at the argument count.
        /// </summary>
        private int GetArgumentPosition(IExpressionCollection arguments, int paramIndex, IMethodElement method, out bool isNamed) {
            isNamed = false;
            if (arguments == null || (arguments.Count == 0))
                return 0;

            if (method == null)
                return 0;
            
            bool isExtension = method.IsExtensionMethod();
            int paramCount = method.Parameters.Count;
            int argsCount = arguments.Count;
            bool updateParamIndex = (isExtension && paramCount != argsCount && paramIndex > 0);
            if (updateParamIndex)
                paramIndex--;
            if (paramIndex > argsCount)
                paramIndex = argsCount;

            // Positional arguments cannot follow named ones. An index past the first named
            // argument is therefore moved onto that argument and flagged as named. Example: for
            // (1, b: 2) with index 2, the result is 1 with isNamed set. Index 1 itself stays
            // positional.
            int firstNamedIndex = GetFirstNamedArgumentNumber(arguments);
            if ((firstNamedIndex < 0) || (paramIndex <= firstNamedIndex))
                return paramIndex;

            isNamed = true;
            return firstNamedIndex;
        }

        /// <summary>
        /// Returns the index of the first named argument, or -1 when none exist or the collection
        /// is empty.
        /// </summary>
        private int GetFirstNamedArgumentNumber(IExpressionCollection arguments) {
            if (arguments == null || (arguments.Count == 0))
                return -1;

            int count = arguments.Count;
            for (int i = 0; i < count; i++) {
                if (ArgumentIsNamed(arguments[i]))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// For a named argument, returns the start of its name rather than its value, so inserted
        /// text lands before the whole "name: value" pair.
        /// </summary>
        private SourcePoint GetArgumentLocation(IElement arg) {
            if (arg == null)
                return SourcePoint.Empty;

            IExpression argExpr = (arg as IExpression);
            if (argExpr == null)
                return SourcePoint.Empty;

            Expression expr = (arg.ToLanguageElement( ) as Expression);
            if (expr == null)
                return SourcePoint.Empty;

            if (expr is AttributeVariableInitializer) {
                var avi = (AttributeVariableInitializer)expr;
                if (avi.LeftSide != null)
                    return avi.LeftSide.Range.Start;
            }

            return expr.Range.Start;
        }

        /// <summary>
        /// An existing argument index gives that argument's start, matching Left placement.
        /// Otherwise a fallback point is chosen from the element's shape.
        /// </summary>
        private SourcePoint GetArgumentLocation(IElement reference, int argIndex) {
            IExpressionCollection arguments = GetArguments(reference);
            int argumentsCount = (arguments != null) ? arguments.Count : 0;
            if ((arguments != null) && (argumentsCount > 0) && (argIndex >= 0) && argIndex <= argumentsCount - 1) {
                IElement arg = arguments[argIndex];
                return GetArgumentLocation(arg);
            }
            
            IHasParens hasParens = reference.ToLanguageElement() as IHasParens;
            // Without a parens element, new text goes after the first range of the last argument.
            // With no arguments, it goes after a reference expression's own range. Anything else
            // yields Empty, and the caller then adds no change.
            if (hasParens == null) {
                if (argumentsCount > 0) {
                    IExpression lastArg = arguments[argumentsCount - 1];
                    if (lastArg != null)
                        return (SourcePoint)lastArg.FirstRange.End;
                }
                else if (reference is IElementReferenceExpression) {
                    IElementReferenceExpression refReference = (IElementReferenceExpression)reference;
                    return refReference.ToLanguageElement().Range.End;
                }
                return SourcePoint.Empty;
            }           

            // A point-sized parens range means no parentheses are written. AddCommaIfNeeded
            // supplies them for this Single case.
            if (hasParens.ParensRange.IsPoint)
                return hasParens.ParensRange.Start;

            SourcePoint end = hasParens.ParensRange.End;
            if (end.IsEmpty)
                return SourcePoint.Empty;

            return end.OffsetPoint(0, -1);
        }

        /// <summary>
        /// Used when the new parameter's type is a type parameter of the method. Takes the concrete
        /// type the call resolves to and generates a default for its short name: the language's
        /// simple name for built-in types, or the namespace-stripped signature otherwise. Returns
        /// empty when no type can be inferred.
        /// </summary>
        private string GetDefaultValueViaInferring(SourceTreeResolver resolver, IMethodElement method, IElement reference, ITypeParameter typeParameter) {
            ITypeReferenceExpression paramType = GetTypeParameterType(resolver, method, reference, typeParameter);
            if (paramType == null)
                return string.Empty;

            string typeSignature = paramType.FullSignature;
            if(CodeRush.Language.IsBuiltInType(typeSignature))
                typeSignature = CodeRush.Language.GetSimpleTypeName(typeSignature);
            else
                typeSignature = CodeRush.Source.StripNamespace(typeSignature);

            return DefaultValueGenerator.GenerateDefaultValueForType(reference, typeSignature);
        }

        /// <summary>
        /// Compares the generic method with the declaration resolved from the reference. If the
        /// return type or a parameter of the generic method is that type parameter, the same slot
        /// in the resolved declaration gives the concrete type. The return type is checked first,
        /// then parameters in order. The search gives up if the resolved declaration has fewer
        /// parameters.
        /// </summary>
        private ITypeReferenceExpression GetTypeParameterType(SourceTreeResolver resolver, IMethodElement method, IElement reference, ITypeParameter typeParameter) {
            if (method == null || reference == null || typeParameter == null)
                return null;

            IMethodElement declaration = CodeRush.Source.GetDeclaration(reference, false) as IMethodElement;
            if (declaration == null)
                return null;

            if (method.MethodType == MethodTypeEnum.Function) {
                ITypeParameter resultType = resolver.FindFirstDeclaration(method.Type) as ITypeParameter;
                if (SourceModelUtils.DeclarationsMatch(resolver, resultType, typeParameter))
                    return declaration.Type;
            }

            if (method.Parameters.Count == 0)
                return null;

            int count = method.Parameters.Count;
            for (int i = 0 ; i < count ;i++) {
                if (i >= declaration.Parameters.Count)
                    return null;
                Param param = method.Parameters[i] as Param;
                ITypeParameter resultType = resolver.FindFirstDeclaration(param.MemberTypeReference) as ITypeParameter;
                if (SourceModelUtils.DeclarationsMatch(resolver, resultType, typeParameter)) {
                    IParameterElement declParam = declaration.Parameters[i];
                    return declParam.Type;
                }
            }

            return null;
        }

        /// <summary>
        /// Uses the language of the element the text will go into, falling back to the active
        /// language when the element has none.
        /// </summary>
        private string GenerateElement(Expression element, IElement elementInTree) {
            if (element == null || elementInTree == null)
                return string.Empty;

            string langId = CodeRush.Language.GetLanguageID(elementInTree);
            if (string.IsNullOrEmpty(langId))
                langId = CodeRush.Language.Active;

            return CodeRush.Language.GenerateElement(element, langId);
        }

        private Expression GetDefaultValueForParameter(SourceTreeResolver resolver, IElement start) {
            return GetDefaultValue(resolver, start, _DefaultParameterExpression);
        }

        private Expression GetDefaultValueForArgument(SourceTreeResolver resolver, IElement start) {
            return GetDefaultValue(resolver, start, _DefaultArgumentExpression);
        }

        /// <summary>
        /// The supplied expression is cloned because one template serves every call site and the
        /// declaration. If it cannot be used, a default initializer for the parameter type is
        /// tried, then one for System.Object.
        /// </summary>
        private Expression GetDefaultValue(SourceTreeResolver resolver, IElement start, Expression defaultExpression) {
            if (defaultExpression != null && CanUseAsDefaultValue(resolver, start, defaultExpression))
                return defaultExpression.Clone() as Expression;

            Expression defValue = DefaultValueGenerator.GetDefaultInitializerForType(start, _ParamType.Name);
            if (defValue != null)
                return defValue;

            return DefaultValueGenerator.GetDefaultInitializerForType("System.Object");
        }

        /// <summary>
        /// Literals always qualify. Otherwise the expression is attached for a while under the
        /// start element, or under its enclosing argument or variable, so names resolve in that
        /// scope. A lone reference passes if it resolves to a declaration or a method. A compound
        /// expression passes only if each reference inside it resolves.
        /// </summary>
        private bool CanUseAsDefaultValue(SourceTreeResolver resolver, IElement start, Expression expression) {
            if (expression is IPrimitiveExpression)
                return true;

            if (start is IExpression) {
                IElement parent = start.GetParent(LanguageElementType.ArgumentExpression, LanguageElementType.Variable, LanguageElementType.InitializedVariable);
                if (parent != null)
                    start = parent;
            }

            LanguageElement startElement = start.ToLanguageElement();
            expression.SetParent(startElement);
            try {
                if (expression is IElementReferenceExpression) {
                    IElement var_Declaration = resolver.GetDeclaration(expression);
                    if (var_Declaration != null)
                        return true;

                    IElementCollection var_MethodDeclarations = resolver.FindMethodDeclarations(expression, true);
                    return (var_MethodDeclarations != null) && (var_MethodDeclarations.Count > 0) && (var_MethodDeclarations[0] != null);
                }

                foreach (IExpression expr in ((CodeElement)expression).AllExpressions) {
                    IElementReferenceExpression refExpr = expr as IElementReferenceExpression;
                    if (refExpr != null) {
                        Expression e = expr as Expression;
                        if (e != null) {
                            IElement var_Declaration = resolver.GetDeclaration(e);
                            if (var_Declaration == null)
                                return false;
                        }
                    }

                }
                return true;
            }
            finally {
                // Detaches the template again, even when resolution throws, so it stays free for
                // the next site.
                expression.SetParent(null);
            }
        }

        private bool ArgumentIsNamed(IExpression arg) {
            if (arg == null)
                return false;
            // A ref/out wrapper is unwrapped first, so a named ref argument still counts as named.
            if (arg is IArgumentDirectionExpression)
                arg = ((IArgumentDirectionExpression)arg).Expression;
            return (arg is IAttributeVariableInitializer);
        }

        /// <summary>
        /// Returns false without adding a change when an input is missing or no insertion point is
        /// found. GetChangesForDeclaration then skips the doc comment.
        /// </summary>
        private bool IntroduceParameter(SourceTreeResolver resolver, FileChangeCollection changes, Method method, string paramName) {
            if (resolver == null || changes == null || method == null || method.FileNode == null)
                return false;

            if (!ForPreview)
                paramName = GenerateMultiLinkTag(STR_ParametersGroup, paramName, Propagation.Weak);

            Param param = new Param(paramName);
            TypeReferenceExpression typeRef = _ParamType.Clone() as TypeReferenceExpression;
            // Clones the type before simplifying it against the method's file, so the stored type
            // stays unchanged for later targets.
            typeRef = SourceModelUtils.SimplifyTypeReference(method.FileNode, typeRef);
            param.MemberTypeReference = typeRef;
            param.Direction = _Direction;

            if (_DefaultParameterExpression != null)
                param.IsOptional = true;

            // The declaration uses the same position as the call sites and the doc entry.
            int methodParamIndex = _ParamIndex;
            string langId = CodeRush.Language.GetLanguageID(method);
            // In C++ a sole parameter without a name is replaced by the new parameter instead of
            // being joined to it with a comma.
            bool isBrokenCppVarArgs = (CodeRush.Language.IsCPlusPlusLanguage(langId)) && (method.Parameters.Count == 1) && (method.Parameters[0] != null) &&
                                      (String.IsNullOrEmpty(method.Parameters[0].Name));

            ElementPosition pos = GetElementPosition(method.Parameters.Count, methodParamIndex);
            if (ShouldBeDefaultParameter(method.Parameters, methodParamIndex, pos))
                param.DefaultValueExpression = GetDefaultValueForParameter(resolver, method);

            string expansion = CodeRush.Language.GenerateElement(param);
            if (isBrokenCppVarArgs) {
                changes.Add(new FileChange(method.FileNode.Name, method.Parameters[0].Range, expansion));
                return true;
            }

            expansion = AddCommaIfNeeded(expansion, pos);

            SourcePoint paramLocation = GetParameterLocation(method, methodParamIndex);
            if (paramLocation.IsEmpty)
                return false;

            SourceRange range = new SourceRange(paramLocation, paramLocation);
            changes.Add(new FileChange(method.FileNode.Name, range, expansion));

            return true;
        }

        /// <summary>
        /// Returns a clone so the tree's own doc comment is not modified while nodes are inserted.
        /// </summary>
        private static XmlDocComment GetMemberDocComment(Member member) {
            if (member == null)
                return null;

            if (member.DocComment == null)
                return null;

            return (XmlDocComment)member.DocComment.Clone();
        }

        /// <summary>
        /// Builds a param element carrying the given name text, which may include link tags.
        /// </summary>
        private static XmlElement GetNewXmlElement(string paramName) {
			XmlElement element = new XmlElement("param");
            XmlAttribute attr = new XmlAttribute("name");
            attr.Value = paramName;
            element.AddDetailNode(attr);
            return element;
        }

        /// <summary>
        /// Counts param elements in order. An existing entry with the same name leaves the comment
        /// unchanged. Reaching the paramIndex-th entry inserts the new one before it, and otherwise
        /// the new one is appended. Example: entries a, b with index 1 and name c give a, c, b.
        /// </summary>
        private static void GetNewXmlDocComment(XmlDocComment memberDocComment, XmlElement element, int paramIndex, string paramName) {
            bool updated = false;
            int paramCounter = -1;
            for (int i = 0; i < memberDocComment.NodeCount; i++) {
                XmlElement elem = memberDocComment.Nodes[i] as XmlElement;
                if (elem != null && elem.Name == "param") {
                    paramCounter++;
                    XmlAttribute nameAttr = elem.GetAttribute("name");
                    if (nameAttr != null && nameAttr.Value == paramName) {
                        updated = true;
                        break;
                    } else if (paramIndex == paramCounter) {
                        updated = true;
                        memberDocComment.InsertNode(i, element);
                        break;
                    }

                }
            }

            if (updated == false)
                memberDocComment.AddNode(element);
        }

        private static string GetXmlCommentCode(XmlDocComment memberDocComment) {
            // Generate XML comment, remove new line ending
            string xmlCommentElement = CodeRush.Language.GenerateElement(memberDocComment);
            return CodeRush.StrUtil.RemoveTrailingLineTerminator(xmlCommentElement);
        }

        /// <summary>
        /// Replaces the whole existing doc comment range with the regenerated text and marks that
        /// range for formatting. Methods without a doc comment get no change.
        /// </summary>
        private void InsertXmlDocComment(FileChangeCollection changes, Method method, string paramName) {
            if (method == null || changes == null || method.FileNode == null || string.IsNullOrEmpty(paramName))
                return;

            String expansionText = !ForPreview ? GenerateMultiLinkTag(STR_ParametersGroup, paramName, Propagation.Weak) : paramName;

            SourceRange insertionRange;
            string commentCode = GetNewXmlDocCommentExpansion(method, paramName, expansionText, _ParamIndex, out insertionRange);
            if (insertionRange.IsEmpty || commentCode == null)
                return;

            string fileName = method.FileNode.Name;
            FileChange change = new FileChange(fileName, insertionRange, commentCode);

            changes.Add(change);
            AddFormatRange(fileName, insertionRange);
        }

        /// <summary>
        /// Empty values are returned untagged. Otherwise the tag lists the propagation kind and the
        /// group, so equal groups are linked for editing together.
        /// </summary>
        protected virtual string GenerateMultiLinkTag(string propagationGroup, string value, Propagation propagation) {
            string resultValue = string.Empty;
            if (string.IsNullOrEmpty(value))
                return resultValue;

            return CodeRush.StrUtil.AddMultiLinkTagsToText(value, new string[] { propagation.ToString(), propagationGroup });
        }

        /// <summary>
        /// Produces changes only when the target is the method declaration itself. The doc comment
        /// is updated only after the parameter was introduced.
        /// </summary>
        protected virtual FileChangeCollection GetChangesForDeclaration(SourceTreeResolver resolver, IMethodElement declaration, IElement target) {
            FileChangeCollection changes = new FileChangeCollection();

            IMethodElement method = target as IMethodElement;
            if (method == null)
                return changes;

            Method methodCE = method.ToLanguageElement() as Method;
            if (methodCE == null)
                return changes;

            string paramName = _ParamName;
            // Virtual, so a subclass can change how name collisions inside the method are avoided.
            paramName = GetUniqueParamName(methodCE, paramName);
            if (!IntroduceParameter(resolver, changes, methodCE, paramName))
                return changes;

            // Update docComment <param>
            InsertXmlDocComment(changes, methodCE, paramName);

            return changes;
        }

        protected virtual FileChangeCollection GetChangesForReference(SourceTreeResolver resolver, IMethodElement method, IElement reference) {
            FileChangeCollection changes = new FileChangeCollection();

            // Declarations are handled by GetChangesForDeclaration, so they are skipped here, as
            // are references that are not valid calls.
            if (reference is IMethodElement || !IsValidMethodReference(reference))
                return changes;

            IExpressionCollection arguments = GetArguments(reference);

            int argumentsCount = (arguments != null) ? arguments.Count : 0;
            bool isNamed;
            int position = GetArgumentPosition(arguments, _ParamIndex, method, out isNamed);
            SourceFile file = SourceModelUtils.GetSourceFileProxy(reference);

            SourcePoint argumentLocation = GetArgumentLocation(reference, position);
            if (argumentLocation.IsEmpty)
                return changes;

            // Placement uses the real argument count with the adjusted position. Example: for
            // Foo(1, 2) with index 2, the result is Right and the text ", value" lands before the
            // closing parenthesis.
            ElementPosition elementPosition = GetElementPosition(argumentsCount, position);
            ITypeParameter typeParameter = resolver.ResolveFirst(method, _ParamType.Name) as ITypeParameter;
            Expression defaultValue = GetDefaultValueForArgument(resolver, reference);
            bool isInvariantTypeArgument = typeParameter != null;
            string expansion = GenerateElement(defaultValue, reference);
            // A value inferred from the call's concrete type overrides the general default
            // whenever inference yields any text.
            if (typeParameter != null) {
                string defValueViaInferring = GetDefaultValueViaInferring(resolver, method, reference, typeParameter);
                if (!CodeRush.StrUtil.IsNullOrEmpty(defValueViaInferring))
                    expansion = defValueViaInferring;
            }

            // Values whose type is a type parameter are linked with Strong propagation and all
            // others with Weak.
            Propagation propagation = isInvariantTypeArgument ? Propagation.Strong : Propagation.Weak;

            string paramName = _ParamName;
            // The name only matters for a named argument. It is made unique in the same way as on
            // the declaration side, so the two match.
            paramName = NameCollision.GetUniqueNameInsideScope(method, paramName);
            if (!ForPreview && !isNamed)
                paramName = GenerateMultiLinkTag(STR_ParametersGroup, paramName, Propagation.Weak);

            string argExpansion = GetNewArgumentExpansion(reference, expansion, !ForPreview, elementPosition, paramName, isNamed, propagation);
            changes.Add(new FileChange(file.Name, new SourceRange(argumentLocation, argumentLocation), argExpansion));

            return changes;
        }

        protected virtual string GetUniqueParamName(Method method, string paramName) {
            return NameCollision.GetUniqueNameInsideScope(method, paramName);
        }

        /// <summary>
        /// Every target is checked against the method declaration. Only one of the two helpers can
        /// yield changes for a given target, and the combined list is recorded under that target.
        /// </summary>
        public override void CollectChangesForTarget(SourceTreeResolver resolver, ReplacementsInfo list, IElement declaration, IElement target) {
            if ((resolver == null) || (target == null) || (declaration == null))
                return;

            IMethodElement method = declaration as IMethodElement;
            if (method == null)
                return;

            // When ExcludeActiveElement is set, the element at the caret position is left out.
            if (ExcludeActiveElement && IsActiveElement(target))
                return;

            FileChangeCollection changes = new FileChangeCollection();

            // Process references
            changes.AddRange(GetChangesForReference(resolver, method, target));

            // Process declaration
            changes.AddRange(GetChangesForDeclaration(resolver, method, target));

            // Add to list
            list.AddReplacements(target, changes);
        }

        /// <summary>
        /// Returns empty with an empty range when the member has no doc comment or the name is
        /// missing. The range is set to the old comment's range only when text was generated, and
        /// the caller replaces that whole range.
        /// </summary>
        public static string GetNewXmlDocCommentExpansion(Member method, string paramName, string paramNameExpansion, int paramIndex, out SourceRange insertionRange) {
            insertionRange = SourceRange.Empty;
            if (method == null || string.IsNullOrEmpty(paramName))
                return string.Empty;

            // When no separate expansion is given, the raw name is written into the new entry.
            if (string.IsNullOrEmpty(paramNameExpansion))
                paramNameExpansion = paramName;

            XmlDocComment memberDocComment = GetMemberDocComment(method);
            if (memberDocComment == null)
                return string.Empty;

            SourceRange docCommentRange = memberDocComment.Range;

            XmlElement element = GetNewXmlElement(paramNameExpansion);
            GetNewXmlDocComment(memberDocComment, element, paramIndex, paramName);

            string commentCode = GetXmlCommentCode(memberDocComment);
            if (!string.IsNullOrEmpty(commentCode))
                insertionRange = docCommentRange;

            return commentCode;
        }

        public int ParamIndex { get { return _ParamIndex; } }
        public TypeReferenceExpression ParamType { get { return _ParamType; } }
        public string ParamTypeName { get { return _ParamType.Name; } }
        public string ParamName { get { return _ParamName; } }
        public ArgumentDirection ParamDirection { get { return _Direction; } }
        public Expression DefaultParameterExpression { get { return _DefaultParameterExpression; } }
        public Expression DefaultArgumentExpression { get { return _DefaultArgumentExpression; } }
        /// <summary>
        /// When true, CollectChangesForTarget skips the active element.
        /// </summary>
        public bool ExcludeActiveElement { get { return _ExcludeActiveElement; } set { _ExcludeActiveElement = value; } }
    }
}
