namespace Refactor_Extractions {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
    using DevExpress.CodeRush.Text;
    using DevExpress.Refactor.Core;
    using DevExpress.ZenmeRix.Constants;
	
    public class ExtractMethodRefactoring {
        /// <summary>
        /// Closing tag added to the calling side by BuildInvokeEndTag when the selection was the
        /// only statement of a one-line Basic If.
        /// </summary>
        private const string STR_EndIf = "End If";
        /// <summary>
        /// Base name for the local that carries the selection's return value; it passes through
        /// FormatLocalName and then MakeUniqueName before it is used.
        /// </summary>
        private const string STR_Result = "result";

        /// <summary>
        /// Keys handed to CodeRush.Strings.Get, which applies the naming rule stored under that key
        /// to the name passed with it.
        /// </summary>
        private const string STR_FormatParamName = "FormatParamName";
        private const string STR_FormatLocalName = "FormatLocalName";

        private ExtractMethodOptions _Options;
        /// <summary>
        /// Static so that the static MakeUniqueName can check collisions against it; every
        /// constructor overwrites it, so it holds the target of the most recently constructed
        /// instance.
        /// </summary>
        private static LanguageElement _Target;
        /// <summary>
        /// Holds the full text of the target; _Method scans it, and BindNullCheckRanges creates
        /// text references in it so those ranges follow later edits.
        /// </summary>
        private SmartTextBuffer _Buffer;
        /// <summary>
        /// The selection as passed to the constructor; flow analysis, naming heuristics and the
        /// calling-side checks use this range against the target element.
        /// </summary>
        private SourceRange _SelectionRange;
        /// <summary>
        /// Scan of the whole target; its declarations and references decide which variables become
        /// parameters and which must be redeclared after the call.
        /// </summary>
        private MethodRange _Method;
        /// <summary>
        /// Scan of just the selection, sharing the target's buffer; edits made through its Buffer
        /// and Reference change the text that becomes the extracted body.
        /// </summary>
        private MethodRange _Selection;
        /// <summary>
        /// True when the target has code after the selection; without it no return flag is needed,
        /// because the call can simply be the target's last step.
        /// </summary>
        private bool _TargetHasCodeAfterSelection;
        /// <summary>
        /// Set when the selection consists only of a return; then no return flag and no trailing
        /// default return are built.
        /// </summary>
        private bool _SelectionContainsOnlyReturn;
        /// <summary>
        /// Set when the selection opens with an if/else chain or switch that returns on every
        /// branch, or flow analysis finds a conditional with breaks; it suppresses the return flag
        /// and the trailing default return.
        /// </summary>
        private bool _SelectionContainsBreakedConditionalStatement;
        /// <summary>
        /// Non-null when the method is being extracted into another type; it switches on the field,
        /// qualifier and null-check handling used by BuildExtractedMethod.
        /// </summary>
        private ExtractMethodToTypeTargetElement _ExtractToTargetType;
        /// <summary>
        /// Collects the ranges that change to "this" or to parameter names when extracting to
        /// another type; created only when such a target is given.
        /// </summary>
        private ExtractionToTypePreview _ExtractionToTypePreview;
        /// <summary>
        /// Scan of the member enclosing an anonymous method or lambda, so that variables of the
        /// outer scope used in the selection also become parameters.
        /// </summary>
        private MethodRange _ScopeRange;

        /// <summary>
        /// The overloads taking code receive the target's text directly, as the smart-paste path
        /// does with its reparsed member; the others read it from the active document.
        /// </summary>
        public ExtractMethodRefactoring(ExtractMethodOptions options, string code, LanguageElement target, SourceRange range, ExtractMethodToTypeTargetElement extractToType) {
            SetupFields(options, target, range, code, extractToType, true);
        }

        public ExtractMethodRefactoring(ExtractMethodOptions options, string code, LanguageElement target, SourceRange range) {
            SetupFields(options, target, range, code, null, true);
        }

        public ExtractMethodRefactoring(ExtractMethodOptions options, LanguageElement target, SourceRange range, ExtractMethodToTypeTargetElement extractToType) {
            SetupFields(options, target, range, String.Empty, extractToType, true);
        }

        public ExtractMethodRefactoring(ExtractMethodOptions options, LanguageElement target, SourceRange range) {
            SetupFields(options, target, range, String.Empty, null, true);
        }

        /// <summary>
        /// The only overload that lets the caller turn off namespace collection during the scan;
        /// all others pass true.
        /// </summary>
        public ExtractMethodRefactoring(ExtractMethodOptions options, LanguageElement target, SourceRange range, bool checkNamespaces) {
            SetupFields(options, target, range, String.Empty, null, checkNamespaces);
        }

        /// <summary>
        /// Initializes all analysis state; it must run before any build method because they all
        /// read the ranges and flags set here.
        /// </summary>
        private void SetupFields(ExtractMethodOptions options, LanguageElement target, SourceRange range, string code, ExtractMethodToTypeTargetElement extractToType, bool checkNamespaces) {
            SourceRange selectionRange = range;
            // With no code given, the text comes from the active document and the selection is
            // re-expressed relative to the target's start, because the buffer holds only the
            // target's text.
            if(String.IsNullOrEmpty(code)) {
                code = GetElementText(target);
                selectionRange = selectionRange.ExtractFromDocument(target.Range.Start);
            }
            _ExtractToTargetType = extractToType;
            if(extractToType != null)
                _ExtractionToTypePreview = new ExtractionToTypePreview();
            _Options = options;
            _Target = target;
            _Buffer = new DevExpress.CodeRush.Core.SmartTextBuffer(code);
            _Method = new MethodRange(_Target, _Buffer, _Buffer.Range);
            // Detection uses the range as passed, and the third argument tells the scan whether an
            // extract-to-type target is present.
            _Method.DetectItems(range, checkNamespaces, _ExtractToTargetType != null);
            _SelectionRange = range;
            _Selection = new MethodRange(target, _Buffer, selectionRange);
            // The selection borrows the elements found by the whole-target scan, so it must follow
            // DetectItems; HasCodeAfter below compares the two scans.
            _Selection.TakeElementsFrom(_Method);
            _TargetHasCodeAfterSelection = _Method.HasCodeAfter(_Selection);
            _SelectionContainsOnlyReturn = SourceUtils.SelectionContainsOnlyReturn(target, _SelectionRange);
            _SelectionContainsBreakedConditionalStatement = IsSelectionContainsBreakedConditionalStatement(target, _SelectionRange);
            // Only anonymous methods and lambdas yield a scope; the enclosing member is scanned
            // with an empty buffer because only its declarations and references are needed, not
            // its text.
            LanguageElement anonymousMethodScope = GetAnonymousMethodScope(target);
            if(anonymousMethodScope != null) {
                SmartTextBuffer buffer = new DevExpress.CodeRush.Core.SmartTextBuffer(String.Empty);
                _ScopeRange = new MethodRange(anonymousMethodScope, buffer, anonymousMethodScope.Range);
                _ScopeRange.DetectItems(anonymousMethodScope.Range);
            }
        }

        /// <summary>
        /// Looks only at the first top-level node of the selection for the if/else and switch
        /// shapes, while the flow-break analysis covers all top-level nodes; any null or empty step
        /// returns false.
        /// </summary>
        private bool IsSelectionContainsBreakedConditionalStatement(LanguageElement target, SourceRange selectionRange) {
            if(target == null || selectionRange.IsEmpty)
                return false;
            LanguageElementCollection selectedNodes = SourceModelUtils.GetSelectedNodes(target, selectionRange);
            if(selectedNodes == null || selectedNodes.Count == 0)
                return false;
            LanguageElement[] statements = (LanguageElement[])selectedNodes.ToArray(typeof(LanguageElement));
            statements = SourceModelUtils.GetTopLevelNodes(statements);
            if(statements == null || statements.Length == 0)
                return false;
            LanguageElement statement = statements[0];
            If ifLe = statement as If;
            if(ifLe != null && IsIfContainsOnlySimpleReturnStatement(ifLe))
                return true;
            Switch switchLe = statement as Switch;
            if(switchLe != null && IsSwitchContainsOnlySimpleReturnStatement(switchLe))
                return true;
            ArrayList branchs = new ArrayList(statements);
            if(FlowBreakAnalysis.Detect(branchs) == FlowBreakAnalysisResult.ConditionalStatementWithBreaksDetected)
                return true;
            return false;
        }

        /// <summary>
        /// True for an if whose body is a single return and whose else is a single return or, when
        /// the else holds two nodes, an else-if checked recursively. For example "if (a) return 1;
        /// else return 2;" passes, while an if without else fails.
        /// </summary>
        private bool IsIfContainsOnlySimpleReturnStatement(If @if) {
            if(@if == null || @if.NodeCount != 1)
                return false;
            if(!(@if.Nodes[0] is Return))
                return false;
            if(@if.ElseStatement == null)
                return false;
            if(@if.ElseStatement.NodeCount == 2)
                return IsIfContainsOnlySimpleReturnStatement(@if.ElseStatement.Nodes[0] as If);
            return @if.ElseStatement.NodeCount == 1 && @if.ElseStatement.Nodes[0] is Return;
        }

        /// <summary>
        /// True only when every case with statements holds exactly one return and a default case
        /// returns. For example "case 1: case 2: return x; default: return y;" passes because empty
        /// labels are skipped; without a default it fails.
        /// </summary>
        private bool IsSwitchContainsOnlySimpleReturnStatement(Switch @switch) {
            if(@switch == null)
                return false;
            ISwitchStatement switchStatement = @switch as ISwitchStatement;
            if(switchStatement == null || switchStatement.CaseStatements == null || switchStatement.CaseStatements.Count == 0)
                return false;
            bool containsDefaultReturn = false;
            for(int i = 0; i < switchStatement.CaseStatements.Count; i++) {
                Case @case = switchStatement.CaseStatements[i] as Case;
                if(@case == null) {
                    return false;
                }
                if(@case.Nodes.Count == 0)
                    continue;
                if(@case.Nodes.Count != 1)
                    return false;
                if(!(@case.Nodes[0] is Return))
                    return false;
                if(@case.IsDefault)
                    containsDefaultReturn = true;
            }
            return containsDefaultReturn;
        }

        /// <summary>
        /// Gives the type the target returns at the selection start, or null when the target
        /// returns nothing there. Accessors use the property or indexer above them, and anonymous
        /// methods use the delegate's type.
        /// </summary>
        private TypeReferenceExpression GetTargetType() {
            if(_Target is AnonymousMethodExpression) {
                return GetTypeForDelegate();
            }
            Member member = _Target as Member;
            if(_Target is Accessor)
                member = _Target.Parent as Member;
            if(SourceUtils.HasReturnValue(member, _SelectionRange.Start)) {
                TypeReferenceExpression memberTypeReference = member.MemberTypeReference;
                // A Basic member may have no declared type; Object is then used. Otherwise the
                // type is cloned so the new method does not share the node with the source tree.
                if(memberTypeReference == null && CodeRush.Language.Active == "Basic") {
                    string type = PrimitiveTypeUtils.GetFullTypeName(PrimitiveType.Object);
                    memberTypeReference = new TypeReferenceExpression(CodeRush.Language.GetSimpleTypeName(type), SourceRange.Empty);
                }
                else
                    memberTypeReference = member.MemberTypeReference.Clone() as TypeReferenceExpression;
                return memberTypeReference;
            }
            return null;
        }

        /// <summary>
        /// Null counts as not void; the reference must resolve to a declaration named System.Void
        /// to count as void.
        /// </summary>
        private bool IsVoidType(ITypeReferenceExpression typeRef) {
            if(typeRef == null)
                return false;
            IElement declaration = typeRef.GetDeclaration();
            return declaration != null && declaration.FullName == "System.Void";
        }

        /// <summary>
        /// Resolves the member that the anonymous method's parent refers to and then that member's
        /// type. For a delegate, its return type is given, or null for void; for any other type,
        /// the member's type itself is returned.
        /// </summary>
        private ITypeReferenceExpression GetTypeRefForDelegate() {
            IMemberElement expressionHandler = _Target.Parent.GetDeclaration(true) as IMemberElement;
            if(expressionHandler == null)
                return null;
            IHasType handlerWithType = expressionHandler as IHasType;
            if(handlerWithType == null || handlerWithType.Type == null)
                return null;
            IHasType delegateElementWithType = handlerWithType.Type.GetDeclaration(true) as IHasType;
            if(delegateElementWithType == null || delegateElementWithType.Type == null)
                return null;
            if(delegateElementWithType is IDelegateElement) {
                if(IsVoidType(delegateElementWithType.Type))
                    return null;
                else
                    return delegateElementWithType.Type;
            }
            return handlerWithType.Type;
        }
        
        /// <summary>
        /// Fallback when the delegate cannot be resolved: the lambda's return type is inferred from
        /// its body, and void is reported as null.
        /// </summary>
        private ITypeReferenceExpression InferLambdaReturnType() {
            IAnonymousMethodExpression anonymousMethod = _Target as IAnonymousMethodExpression;
            if(anonymousMethod == null)
                return null;
            ITypeReferenceExpression result = new LambdaExpressionInference().Resolve(anonymousMethod).LambdaReturnType;
            if(IsVoidType(result))
                return null;
            else
                return result;
        }

        /// <summary>
        /// Prefers the resolved delegate type, then the inferred one; a non-concrete reference is
        /// converted through ElementConverter so callers always get a TypeReferenceExpression or
        /// null.
        /// </summary>
        private TypeReferenceExpression GetTypeForDelegate() {
            ITypeReferenceExpression typeRef = GetTypeRefForDelegate();
            if(typeRef == null)
                typeRef = InferLambdaReturnType();
            TypeReferenceExpression resultTypeRef = typeRef as TypeReferenceExpression;
            if(resultTypeRef != null)
                return resultTypeRef;
            return ElementConverter.Build(typeRef) as TypeReferenceExpression;
        }

        /// <summary>
        /// Turns every range naming the parameter into a link. A non-empty reference makes the
        /// range a qualified link instead, which the JavaScript path uses for ref and out
        /// parameters.
        /// </summary>
        private void SetupParameterLinks(CodeRangeCollection ranges, string name, string reference) {
            if(ranges == null)
                return;
            int count = ranges.Count;
            for(int i = 0; i < count; i++) {
                CodeRange range = ranges[i];
                if(range == null)
                    continue;
                // A qualifier starting with the name also matches, so "p.X" is linked through p. A
                // longer identifier such as "pp" does not match.
                if(range.Name == name || QualifierStartsWithName(range.QualifierName, name)) {
                    if(String.IsNullOrEmpty(reference))
                        range.ToLink();
                    else
                        range.ToLinkAsQualifier(reference);
                }
            }
        }

        /// <summary>
        /// For name "p": "p" and "p.X" match; "pp", "p2" and "p_1" do not, because the character
        /// after the name must not be a letter, digit or underscore.
        /// </summary>
        private static bool QualifierStartsWithName(string qualifier, string name) {
            if(!qualifier.StartsWith(name))
                return false;
            if(qualifier.Length == name.Length)
                return true;
            char next = qualifier[name.Length];
            return !char.IsLetterOrDigit(next) && next != '_';
        }

        /// <summary>
        /// Field references match a parameter by their formatted name; the range is renamed to that
        /// name before linking, so the field use reads as the parameter inside the new method.
        /// </summary>
        private void SetupFieldsLinks(CodeRangeCollection fields, string paramName) {
            if(fields == null)
                return;
            foreach(CodeRange range in fields) {
                if(range.FormatedName != paramName)
                    continue;
                range.Name = range.FormatedName;
                range.ToLink();
            }
        }

        /// <summary>
        /// Copies ranges into a buffer that holds only the selection's text, shifting each to be
        /// relative to the selection start; only the range, name and qualifier carry over. Null or
        /// empty input gives an empty collection.
        /// </summary>
        private CodeRangeCollection TransferCodeRanges(SmartTextBuffer buffer, CodeRangeCollection ranges) {
            CodeRangeCollection result = new CodeRangeCollection();
            if(ranges == null || ranges.Count == 0)
                return result;
            foreach(CodeRange range in ranges) {
                SourceRange newRange = range.Range;
                newRange = newRange.ExtractFromDocument(_Selection.Range.Start);
                CodeRange newCodeRange = new CodeRange(buffer, newRange);
                newCodeRange.Name = range.Name;
                newCodeRange.QualifierName = range.QualifierName;
                result.Add(newCodeRange);
            }
            return result;
        }

        /// <summary>
        /// JavaScript has no ref or out arguments, so those parameters are passed through wrapper
        /// objects instead; see GetForwardInitializationFromArgument.
        /// </summary>
        private bool SupportsDirectionExpressions() {
            return !CodeRush.Language.IsJavaScript;
        }

        /// <summary>
        /// Builds a fresh buffer from the current selection text and links every use of each
        /// parameter in it. It reads _Selection.Text, so every buffer edit to the selection must
        /// come before this call.
        /// </summary>
        private SmartTextBuffer SetupParameterLinks(LanguageElementCollection parameters) {
            SmartTextBuffer buffer = new DevExpress.CodeRush.Core.SmartTextBuffer(_Selection.Text);
            CodeRangeCollection localDeclarations = TransferCodeRanges(buffer, _Selection.LocalDeclarations);
            CodeRangeCollection localReferences = TransferCodeRanges(buffer, _Selection.LocalReferences);
            CodeRangeCollection fieldReferences = TransferCodeRanges(buffer, _Selection.FieldReferences);
            CodeRangeCollection qualifierReferences = TransferCodeRanges(buffer, _Selection.QualifiedReferences);
            if(parameters == null)
                return buffer;
            int count = parameters.Count;
            for(int i = 0; i < count; i++) {
                Param param = parameters[i] as Param;
                if(param == null)
                    continue;
                string reference = String.Empty;
                // In JavaScript a ref or out parameter is reached through its wrapper's "value"
                // member, matching the objects the calling side builds.
                if(param.Direction == ArgumentDirection.Out || param.Direction == ArgumentDirection.Ref) {
                    if(!SupportsDirectionExpressions())
                        reference = "value";
                }
                SetupParameterLinks(localDeclarations, param.Name, reference);
                SetupParameterLinks(localReferences, param.Name, reference);
                SetupParameterLinks(qualifierReferences, param.Name, reference);
                SetupFieldsLinks(fieldReferences, param.Name);
            }
            return buffer;
        }

        /// <summary>
        /// Renames, in the given ranges, every range whose name equals the parameter's name to the
        /// formatted parameter name.
        /// </summary>
        private void FormatParameterNames(CodeRangeCollection ranges, string name) {
            if(ranges == null)
                return;
            int count = ranges.Count;
            for(int i = 0; i < count; i++) {
                CodeRange range = ranges[i];
                if(range == null)
                    continue;
                if(range.Name == name)
                    range.Name = FormatParamName(name);
            }
        }

        /// <summary>
        /// Applies the naming rule to each parameter and to its declarations and references in the
        /// selection, so the body and the signature agree.
        /// </summary>
        private void FormatParameterNames(LanguageElementCollection parameters) {
            if(parameters == null)
                return;
            int count = parameters.Count;
            for(int i = 0; i < count; i++) {
                Param param = parameters[i] as Param;
                if(param == null)
                    continue;
                FormatParameterNames(_Selection.LocalDeclarations, param.Name);
                FormatParameterNames(_Selection.LocalReferences, param.Name);
                parameters[i].Name = FormatParamName(param.Name);
            }
        }

        /// <summary>
        /// Returns an empty string for a null element or when no document is active.
        /// </summary>
        private string GetElementText(LanguageElement element) {
            if(element == null)
                return string.Empty;
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if(document == null)
                return string.Empty;
            return document.GetText(element.Range);
        }

        /// <summary>
        /// Builds the call statement when the selection has no return statements. With a return
        /// parameter the result is stored either in a new variable or in the existing one;
        /// otherwise the call stands alone.
        /// </summary>
        private LanguageElement GetInvokeStatement(ExtractMethodInfo info, Expression invoke) {
            ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
            LanguageElement invokeStatement = null;
            Param returnParam = info.ReturnParameter;
            if(returnParam != null) {
                LocalDeclaration method = (LocalDeclaration)_Method.LocalDeclarations.FindFirst(returnParam.Name);
                if(ShouldAddNewVariableForReturnParameter(method)) {
                    TypeReferenceExpression typeRef = returnParam.MemberTypeReference;
                    // An async extracted method returns Task of the parameter's type, and the
                    // awaited call yields the plain type, so "var" avoids declaring the Task type.
                    if(info.ExtractedMethod.IsAsynchronous) {
                        typeRef = MakeVarTypeReference();
                    }
                    invokeStatement = builder.BuildInitializedVariable(typeRef, returnParam.Name, invoke);
                }
                else {
                    invokeStatement = new DevExpress.CodeRush.StructuralParser.Assignment() {
                        LeftSide = new ElementReferenceExpression(returnParam.Name),
                        Expression = invoke
                    };
                }
            }
            else {
                // A plain method call becomes a call statement; anything else, such as an await
                // expression, is wrapped as an expression statement.
                MethodCallExpression expr = invoke as MethodCallExpression;
                if(expr != null)
                    invokeStatement = MethodCall.FromMethodCallExpression(expr);
                else
                    invokeStatement = Statement.FromExpression(invoke);
            }
            return invokeStatement;
        }

        /// <summary>
        /// Scans children from the last one backward and returns the last code element lying wholly
        /// inside the range, or null.
        /// </summary>
        private LanguageElement GetLastStatement(LanguageElement codeBlock, SourceRange range) {
            if(codeBlock == null)
                return null;
            int count = codeBlock.NodeCount;
            for(int i = count - 1; i >= 0; i--) {
                LanguageElement element = codeBlock.Nodes[i] as LanguageElement;
                if(element == null)
                    continue;
                if(!range.Contains(element.Range))
                    continue;
                if(element is CodeElement)
                    return element;
            }
            return null;
        }

        /// <summary>
        /// CodeRush strips the namespace from the name, so the reference uses the short form of
        /// System.Xml.Linq.XElement.
        /// </summary>
        private TypeReferenceExpression GetXElementTypeReference() {
            string type = "System.Xml.Linq.XElement";
            type = CodeRush.Source.StripNamespace(type);
            TypeReferenceExpression typeRef = new TypeReferenceExpression(type);
            return typeRef;
        }

        /// <summary>
        /// Decides whether a default-value return must close the extracted method. No return is
        /// added when the selection returns on every path (only a return, a fully returning
        /// conditional, or a conditional with breaks).
        /// </summary>
        private bool ExtractedMethodNeedsReturn() {
            if(_SelectionContainsOnlyReturn)
                return false;
            if(_SelectionContainsBreakedConditionalStatement)
                return false;
            LanguageElement[] statements = SourceModelUtils.GetSelectedNodes(_Target, _SelectionRange).ToArray(typeof(LanguageElement)) as LanguageElement[];
            statements = SourceModelUtils.GetTopLevelNodes(statements);
            ArrayList branchs = new ArrayList(statements);
            FlowBreakAnalysisResult result = FlowBreakAnalysis.Detect(branchs);
            if(result == FlowBreakAnalysisResult.ConditionalStatementWithBreaksDetected)
                return false;
            return true;
        }

        private string GenerateDefaultValueForType(string targetType) {
            return DefaultValueGenerator.GenerateDefaultValueForType(_Target, targetType);
        }

        /// <summary>
        /// A ranked type is reduced to its base type and its type tags are removed before the
        /// default value is generated for the type name.
        /// </summary>
        private string GenerateDefaultValueForType(TypeReferenceExpression typeRef) {
            if(typeRef.TypeReferenceType == TypeReferenceType.TypeReferenceWithRank)
                typeRef = typeRef.BaseType;
            string targetType = SourceUtils.GetMemberType(typeRef);
            CodeRush.StrUtil.RemoveTypeTags(ref targetType);
            return GenerateDefaultValueForType(targetType);
        }

        /// <summary>
        /// Wraps only the part after the last "::" in a multi-link, so "Foo::Bar" gives "Foo::"
        /// followed by the linked "Bar", and a plain "Bar" is linked whole.
        /// </summary>
        private string LinkName(string name) {
            int start = name.LastIndexOf("::");
            if(start < 0)
                return TextCommands.MultiLink(name);
            int index = start + "::".Length;
            string signature = name.Substring(0, index);
            string linkStr = name.Substring(index);
            return signature + TextCommands.MultiLink(linkStr);
        }

        /// <summary>
        /// Sets the extracted method's return type and trailing return. A return parameter yields
        /// "return name" with its type; return statements inside the selection take the target's
        /// type; an async method without a result becomes Task-returning.
        /// </summary>
        private void AddReturnStatement(ExtractMethodInfo info) {
            ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
            Method method = info.ExtractedMethod;
            Param returnParam = info.ReturnParameter;
            if(returnParam != null) {
                string returnParamName = returnParam.Name;
                // The returned variable may also be a parameter of the new method; linking it
                // keeps the return tied to the parameter's name.
                if(SourceModelUtils.FindElement(method.Parameters, returnParamName) != null)
                    returnParamName = LinkName(returnParamName);
                Statement returnStatement = builder.BuildReturn(returnParamName);
                method.AddNode(returnStatement);
                TypeReferenceExpression typeRef = null;
                if(returnParam.MemberTypeReference != null)
                    typeRef = returnParam.MemberTypeReference.Clone() as TypeReferenceExpression;
                method.MemberTypeReference = typeRef;
                method.MethodType = MethodTypeEnum.Simple;
            }
            else {
                // With returns inside the selection, a result variable is prepared in
                // info.ReturnedValue for BuildInvoke to reuse. A default-value return is added
                // only when some path may fall through.
                if(_Selection.HasReturnStatemens) {
                    TypeReferenceExpression typeRef = GetTargetType();
                    // When the target returns nothing at the selection, the method stays void and
                    // no result variable is made.
                    if(typeRef == null)
                        return;
                    method.MemberTypeReference = typeRef;
                    method.MethodType = MethodTypeEnum.Simple;
                    string resultName = FormatLocalName(STR_Result);
                    resultName = MakeUniqueName(resultName);
                    Variable result = builder.BuildVariable(String.Empty, resultName);
                    result.MemberTypeReference = typeRef;
                    info.ReturnedValue = result;
                    if(ExtractedMethodNeedsReturn()) {
                        string resultString = GenerateDefaultValueForType(typeRef);
                        Statement statement = builder.BuildReturn(resultString);
                        method.AddNode(statement);
                    }
                }
                else if(method.IsAsynchronous && method.MethodType == MethodTypeEnum.Void) {
                    TypeReferenceExpression taskTypeRef = MakeSimpleTaskTypeRef();
                    method.MemberTypeReference = taskTypeRef;
                    method.MethodType = MethodTypeEnum.Simple;
                }
            }
        }

        /// <summary>
        /// Get list of declaration that should be marked for reconstruction 
        /// if we remove all code above it from the extracted method.
        /// </summary>
        /// <returns>A list of declaration that should be marked for reconstruction</returns>
        private ArrayList GetDeclarationsToRemove(Method method, Param returnParam) {
            // Walks the selection's declarations from last to first and collects those that turned
            // into parameters (the return parameter excepted), plus the declaration of the
            // variable being extracted into when an instance method on its type is created.
            ArrayList declarations = new ArrayList();
            for(int i = _Selection.LocalDeclarations.Count - 1; i >= 0; i--) {
                LocalDeclaration declaration = _Selection.LocalDeclarations[i] as LocalDeclaration;
                if(declaration == null)
                    continue;
                Param param = SourceModelUtils.FindElement(method.Parameters, declaration.Name) as Param;
                if(returnParam != null && declaration.Name == returnParam.Name)
                    continue;
                if(param != null || (_ExtractToTargetType != null && _ExtractToTargetType.Name == declaration.Name && !_ExtractToTargetType.NeedCreateStaticMethod && !(_ExtractToTargetType.Element.Parent is AnonymousMethodExpression)))
                    declarations.Add(declaration);
            }
            return declarations;
        }

        /// <summary>
        /// For a declaration in a list such as "int a, b, c;", given b it walks left to a, then
        /// right and collects a, b and c in order. A declaration outside a list gives an empty
        /// list.
        /// </summary>
        private ArrayList GetListOfDeclarations(LocalDeclaration declaration) {
            ArrayList declarations = new ArrayList();
            if(declaration != null && declaration.IsInDeclarationList) {
                // declaration should not be null
                LocalDeclaration decl = declaration;
                while(decl != null && !decl.IsStart)
                    decl = _Selection.GetLeftDeclaration(decl);
                // decl must be start by now
                if(decl != null) {
                    // add the start to declarations
                    declarations.Add(decl);
                    while(decl != null && !decl.IsEnd) {
                        decl = _Selection.GetRightDeclaration(decl);
                        // add decl to declarations
                        declarations.Add(decl);
                    }
                }
            }
            return declarations;
        }

        /// <summary>
        /// Strips every bracket and parenthesis, so "int[]" gives "int" and "Integer()" gives
        /// "Integer"; null or empty input is returned unchanged.
        /// </summary>
        private string RemoveArrayTypeModifier(string type) {
            if(type == null || type.Length == 0)
                return type;
            type = type.Replace("(", string.Empty);
            type = type.Replace(")", string.Empty);
            type = type.Replace("[", string.Empty);
            type = type.Replace("]", string.Empty);
            return type;
        }

        /// <summary>
        /// Turns a brace-only array initializer into an explicit array creation. For "int[] a = {1,
        /// 2};" the element texts become snippets inside "new int[] {1, 2}", as the language
        /// generates it, which stays valid once the declaration becomes an assignment.
        /// </summary>
        private Expression GetArrayCreateExpression(LocalDeclaration declaration) {
            if(declaration == null)
                return null;
            TextDocument document = declaration.TextDocument;
            if(document == null)
                return null;
            ExpressionCollection expressions = new ExpressionCollection();
            Expression expr = declaration.InitializerExpression;
            for(int i = 0; i < expr.DetailNodeCount; i++) {
                LanguageElement element = expr.DetailNodes[i] as LanguageElement;
                if(element == null)
                    continue;
                string text = document.GetText(element.Range);
                expressions.Add(new SnippetExpression(text));
            }
            TypeReferenceExpression typeRef = new TypeReferenceExpression(RemoveArrayTypeModifier(declaration.Type));
            ExpressionCollection arguments = new ExpressionCollection();
            ArrayInitializerExpression initializer = new ArrayInitializerExpression(expressions);
            ArrayCreateExpression arrayCreate = new ArrayCreateExpression(typeRef, arguments, initializer);
            return arrayCreate;
        }

        private string GetInitializerCode(LocalDeclaration declaration) {
            if(!declaration.IsArrayInitializer)
                return declaration.Initializer;
            else {
                Expression arrayCreateExpression = GetArrayCreateExpression(declaration);
                return CodeRush.Language.GenerateElement(arrayCreateExpression);
            }
        }

        /// <summary>
        /// Builds "name = initializer" text. The initializer is wrapped in expression tags so
        /// RemoveInitializedDeclaration can locate it, and the last line terminator is removed so
        /// the text fits on one inserted line.
        /// </summary>
        private string GetAssignmentCode(Method method, LocalDeclaration declaration) {
            string name = declaration.Name;
            if(SourceModelUtils.FindElement(method.Parameters, declaration.Name) != null)
                name = LinkName(name);
            Assignment assign = new Assignment();
            ElementReferenceExpression refExpr = new ElementReferenceExpression(name);
            string initializer = GetInitializerCode(declaration);
            Expression initExpr = new SnippetExpression(CodeRush.StrUtil.AddExpressionTagsToText(initializer));
            assign.LeftSide = refExpr;
            assign.Expression = initExpr;
            string code = CodeRush.Language.GenerateElement(assign);
            code = DevExpress.CodeRush.Core.CodeRush.StrUtil.RemoveLastLineTerminator(code);
            return code;
        }

        /// <summary>
        /// Handles a declaration leaving the extracted body. For the variable being extracted into,
        /// its references inside its own declaration are dropped. Otherwise its initializer is kept
        /// as an assignment on the declaration's line, and the text references are moved along with
        /// it.
        /// </summary>
        private void RemoveInitializedDeclaration(Method method, LocalDeclaration declaration) {
            if (_ExtractToTargetType != null && _ExtractToTargetType.Name == declaration.Name) {
                bool done = false;
                // Removing an item ends the foreach, because the collection changed; the outer
                // loop restarts the scan until a pass removes nothing.
                while (!done) {
                    done = true;
                    foreach (LocalReference reference in _Selection.LocalReferences) {
                        SourceRange sourceRange = declaration.Range;
                        if (sourceRange.Contains(reference.Range)) {
                            done = false;
                            _Selection.LocalReferences.Remove(reference);
                            break;
                        }
                    }
                }
            } else if (declaration.IsInitialized) {
                string assignCode = GetAssignmentCode(method, declaration);
                int line = declaration.StartLine;
                // The tags are stripped from the text but their positions are kept; the first tag
                // marks the initializer inside the generated assignment.
                var tags = CodeRush.StrUtil.RemoveExpressionTags(ref assignCode);
                TagText tt = ((TagText[])tags.ToArray(typeof(TagText)))[0];
                SourcePoint start = CodeRush.StrUtil.ToSourcePoint(assignCode, tt.StartIndex);
                SourcePoint end = CodeRush.StrUtil.ToSourcePoint(assignCode, tt.EndIndex);
                SourceRange initRange = new SourceRange(start, end);
                // The tag positions count from the assignment text; shifting by the line less one
                // places them on the buffer line where the assignment is inserted.
                initRange = initRange.OffsetRange(line - 1, 0);
                SmartTextBuffer buffer = _Selection.Buffer;
                buffer.InsertLine(line, assignCode);
                string text = _Selection.Text;
                string reftext = _Selection.Reference.Text;
                SourceRange refrange = _Selection.Reference.Range;
                // When the assignment lands on or above the selection start, the selection
                // reference is widened to begin at that line, so the assignment becomes part of
                // the extracted body.
                if (line <= _Selection.StartLine) {
                    refrange = new SourceRange(new SourcePoint(line, 1), _Selection.Reference.Range.End);
                    _Selection.Reference.Range = refrange;
                }
                SourceRange currRange = declaration.InitReference.Range;
                SourceRange headerRange = currRange;
                // The line and column distance from the old initializer to the new one; references
                // that begin on the initializer's first line are moved by it, so links inside the
                // initializer follow the text.
                int lineDelta = initRange.Start.Line - currRange.Start.Line;
                int offsetDelta = initRange.Start.Offset - currRange.Start.Offset;
                ArrayList references = buffer.GetReferencesInRange(ref currRange);
                for (int i = 0; i < references.Count; i++) {
                    TextReference current = references[i] as TextReference;
                    if (current == null)
                        continue;
                    if (!headerRange.Contains(current.Range))
                        continue;
                    if (current.Range.Start.Line != headerRange.Start.Line)
                        continue;
                    TextReference textReference = current;
                    SourceRange range = current.Range;
                    textReference.Range = range.OffsetRange(lineDelta, offsetDelta);
                }
                // From now on the declaration's initializer reference points at the text inside
                // the new assignment.
                declaration.InitReference.Range = initRange;
            }
        }

        /// <summary>
        /// When an instance method is created on the type of a variable, uses of that variable
        /// become "this" or disappear; field, local and qualified references are all processed.
        /// </summary>
        private void ChangeReferencesToThis(string elementName, LanguageElementCollection parameters) {
            if(string.IsNullOrEmpty(elementName) || _Selection.LocalReferences == null)
                return;
            this.ChangeReferencesToThis(elementName, parameters, this._Selection.FieldReferences);
            this.ChangeReferencesToThis(elementName, parameters, this._Selection.LocalReferences);
            this.ChangeReferencesToThis(elementName, parameters, this._Selection.QualifiedReferences);
        }

        /// <summary>
        /// References named after the variable, and not starting from a base reference, are
        /// rewritten. Parameters of an enclosing lambda are skipped unless the target is the lambda
        /// itself. References that do start from a base expression keep their name.
        /// </summary>
        private void ChangeReferencesToThis(string elementName, LanguageElementCollection parameters, CodeRangeCollection references) {
            if(string.IsNullOrEmpty(elementName) || _Selection.LocalReferences == null || references == null)
                return;
            foreach(LocalReference reference in references) {
                LanguageElement element = reference.Element;
                if(element.ElementType == LanguageElementType.ImplicitVariable)
                    continue;
                LanguageElement firstChild = element.FirstChild;
                bool isStartedFromExpression = firstChild != null && firstChild is BaseReferenceExpression;
                if(!isStartedFromExpression) {
                    LanguageElement detail = element.FirstDetail;
                    isStartedFromExpression = detail != null && detail is BaseReferenceExpression;
                }
                if(reference.Name == elementName && !isStartedFromExpression) {
                    LocalDeclaration declaration = reference.Declaration;
                    if(declaration != null) {
                        LanguageElement declKind = declaration.Element;
                        if(declKind != null && declKind is Param && declKind.Parent != null && declKind.Parent is AnonymousMethodExpression && !(_Target is AnonymousMethodExpression))
                            continue;
                    }
                    LanguageElement parent =  element.Parent;
                    // A detail node, or one inside an implicit variable, needs an explicit "this";
                    // otherwise the text becomes empty and the qualifier is cut away.
                    string thisText = element.IsDetailNode || (parent != null && parent.ElementType == LanguageElementType.ImplicitVariable) ? CodeRush.Language.GenerateElement(new ThisReferenceExpression()) : string.Empty;
                    SourceRange range = reference.OriginalRange;
                    SourcePoint propEnd = SourcePoint.Empty;
                    if(parent != null) {
                        propEnd = parent.NameRange.Start;
                        if(!element.IsDetailNode) {
                            // For a member access such as "obj.Prop", the range runs from the
                            // reference to the start of the member name, so cutting it leaves
                            // "Prop". When a parameter is also named Prop, "this.Prop" is kept so
                            // the parameter does not hide the member.
                            range = new SourceRange(reference.OriginalRange.Start, propEnd);
                            foreach(LanguageElement param in parameters) {
                                if(parent.Name == param.Name) {
                                    thisText = CodeRush.Language.GenerateElement(new ThisReferenceExpression());
                                    range = reference.OriginalRange;
                                    break;
                                }
                            }
                        }
                    }
                    _ExtractionToTypePreview.AddFieldRange(thisText, range);
                    if(string.IsNullOrEmpty(thisText) && parent != null) {
                        // Deletes the text between the reference and the member name, such as the
                        // dot, in the selection buffer; the member's position is first
                        // re-expressed relative to the target.
                        SourceRange cutRange = new SourceRange(reference.Range.End, propEnd.ExtractFromDocument(_Target.Range.Start));
                        _Selection.Buffer.SetText(cutRange, string.Empty);
                    }
                    reference.Name = thisText;
                    reference.Text = thisText;
                }
                else if(isStartedFromExpression) {
                    _ExtractionToTypePreview.AddFieldRange(reference.Name, reference.OriginalRange);
                    reference.Text = reference.Name;
                }
            }
        }

        /// <summary>
        /// Removes the declaration's text from the selection buffer, first extending the reference
        /// to the end of its line when needed.
        /// </summary>
        private void DestroyReference(LocalDeclaration declaration) {
            SmartTextBuffer buffer = _Selection.Buffer;
            TextReference reference = declaration.Reference;
            buffer.ExtendToEndOfLineIfNeeded(reference);
            buffer.DestroyReference(reference);
        }

        private string GenerateVariableDeclarationString(string name, string type) {
            Variable variable = new Variable(type, name);
            return CodeRush.Language.GenerateElement(variable);
        }

        private string GenerateVariableDeclarationString(string name, string type, string init) {
            InitializedVariable variable = new InitializedVariable(type, name, new SnippetExpression(init));
            return CodeRush.Language.GenerateElement(variable);
        }

        /// <summary>
        /// Empties the list of declarations that became parameters. A lone declaration is removed,
        /// its initializer first saved as an assignment. For a list such as "int a = 1, b;" where
        /// only a moved, a becomes an assignment, b is re-emitted as its own declaration, and then
        /// the whole list text is removed.
        /// </summary>
        private void RemoveUnneededDeclarations(Method method, Param returnParam) {
            ArrayList list = GetDeclarationsToRemove(method, returnParam);
            while(list.Count > 0) {
                LocalDeclaration declaration = list[0] as LocalDeclaration;
                if(!declaration.IsInDeclarationList) {
                    list.RemoveAt(0);
                    _Selection.LocalDeclarations.Remove(declaration);
                    if(declaration.IsInitialized)
                        RemoveInitializedDeclaration(method, declaration);
                    DestroyReference(declaration);
                    continue;
                }
                ArrayList arrDeclarations = GetListOfDeclarations(declaration);
                for(int i = 0; i < arrDeclarations.Count; i++) {
                    declaration = arrDeclarations[i] as LocalDeclaration;
                    if(list.Contains(declaration)) {
                        list.Remove(declaration);
                        _Selection.LocalDeclarations.Remove(declaration);
                        if(declaration.IsInitialized)
                            RemoveInitializedDeclaration(method, declaration);
                        continue;
                    }
                    string declarationString = String.Empty;
                    if(declaration.IsInitialized)
                        declarationString = GenerateVariableDeclarationString(declaration.Name, declaration.Type, declaration.Initializer);
                    else
                        declarationString = GenerateVariableDeclarationString(declaration.Name, declaration.Type);
                    int line = declaration.StartLine;
                    SmartTextBuffer buffer = _Selection.Buffer;
                    buffer.InsertLine(line, declarationString);
                    // A declaration inserted above the selection start gets a new selection
                    // reference beginning at that line, so the re-emitted declaration stays inside
                    // the extracted body.
                    if(line < _Selection.StartLine)
                        _Selection.Reference = buffer.CreateReference(new SourceRange(new SourcePoint(line, 1), _Selection.End));
                }
                LocalDeclaration startDecl = arrDeclarations[0] as LocalDeclaration;
                LocalDeclaration endDecl = arrDeclarations[arrDeclarations.Count - 1] as LocalDeclaration;
                // The original list from its first to its last declarator is deleted through a
                // temporary reference extended to the end of the line.
                SourceRange range = new SourceRange(startDecl.Start, endDecl.End);
                TextReference reference = _Selection.Buffer.CreateReference(range);
                _Selection.Buffer.ExtendToEndOfLine(reference);
                _Selection.Buffer.DestroyReference(reference);
            }
        }

        /// <summary>
        /// When the return parameter is an out parameter declared inside the selection, it is
        /// dropped from the signature and from the arguments at the same index. The two collections
        /// are kept index-aligned for this.
        /// </summary>
        private void CorrectOutParameterDeclarations(ExtractMethodInfo info) {
            if(info == null)
                return;
            if(info.ReturnParameter == null)
                return;
            LanguageElementCollection parameters = info.ExtractedMethod.Parameters;
            if(parameters == null)
                return;
            Param returnParam = SourceModelUtils.FindElement(parameters, info.ReturnParameter.Name) as Param;
            if(returnParam == null)
                return;
            if(returnParam.Direction != ArgumentDirection.Out)
                return;
            if((LocalDeclaration)_Selection.LocalDeclarations.FindFirst(returnParam.Name) == null)
                return;
            int index = parameters.IndexOf(returnParam);
            if(index >= 0) {
                parameters.RemoveAt(index);
                info.InvokeArguments.RemoveAt(index);
            }
        }

        /// <summary>
        /// Returns the text from the first to the last array modifier written on a variable's name,
        /// such as the "(5)" of a Basic declaration; it returns an empty string when there is none
        /// or no document.
        /// </summary>
        private string GetArrayNameModifier(LocalDeclaration declaration) {
            if(declaration == null)
                return string.Empty;
            string result = string.Empty;
            Variable variable = declaration.AsVariable;
            if(variable == null)
                return result;
            if(variable.HasArrayNameModifiers) {
                TextDocument document = declaration.TextDocument;
                if(document == null)
                    return result;
                int count = variable.ArrayNameModifiers.Count;
                if(count == 0)
                    return result;
                LanguageElement first = variable.ArrayNameModifiers[0];
                LanguageElement last = variable.ArrayNameModifiers[count - 1];
                if(first == null || last == null)
                    return result;
                result += document.GetText(first.Range.Start, last.Range.End);
            }
            return result;
        }

        /// <summary>
        /// Reads the type exactly as written in the document; the declaration is assumed to have a
        /// text document.
        /// </summary>
        private string GetDeclarationType(LocalDeclaration declaration) {
            if(declaration == null)
                return string.Empty;
            return declaration.TextDocument.GetText(declaration.TypeRange);
        }

        /// <summary>
        /// Only the return parameter's own declaration is left off the calling side, because the
        /// call itself declares or assigns it.
        /// </summary>
        private bool DeclarationShouldStay(Param returnParam, LocalDeclaration declaration) {
            if(declaration == null)
                return false;
            if(returnParam == null)
                return true;
            if(returnParam.Name != declaration.Name)
                return true;
            return false;
        }

        /// <summary>
        /// Returns the first reference of the declaration, in collection order, that lies in the
        /// given range, or null.
        /// </summary>
        private LocalReference GetFirstReference(MethodRange range, LocalDeclaration declaration) {
            if(declaration == null)
                return null;
             
            CodeRangeCollection references = declaration.LocalReferences;
            if(references == null)
                return null;
            int count = references.Count;
            for(int i = 0; i < count; i++) {
                LocalReference reference = references[i] as LocalReference;
                if(reference == null)
                    continue;
                if(range.Contains(reference.Range))
                    return reference;
            }
            return null;
        }
        private void AddDeclarationsForUninitializedVariables(ExtractMethodInfo info) {
            int symb;
            AddDeclarationsForUninitializedVariables(info, out symb);
        }
        
        /// <summary>
        /// Gives the extracted method its own declaration of each variable declared without
        /// initializer before the selection and used inside it, unless it is a parameter, the
        /// return parameter or the extract-to-type variable. symbolsAdded counts the pasted
        /// characters so the expression path can split declarations from the expression.
        /// </summary>
        private void AddDeclarationsForUninitializedVariables(ExtractMethodInfo info, out int symbolsAdded) {
            symbolsAdded = 0;
            CodeRangeCollection methodDeclarations = _Method.LocalDeclarations;
            if(methodDeclarations == null)
                return;
            // Declarations are visited from last to first and each is pasted at the selection
            // start, so the first-declared ends up on top and the original order is kept.
            for(int i = methodDeclarations.Count - 1; i >= 0; i--) {
                LocalDeclaration declaration = methodDeclarations[i] as LocalDeclaration;
                if(declaration == null)
                    continue;
                if (_ExtractToTargetType != null && _ExtractToTargetType.Name == declaration.Name)
                    continue;
                if(declaration.IsInitialized)
                    continue;
                if(!declaration.IsBefore(_Selection))
                    continue;
                if(declaration.LocalReferences == null || declaration.LocalReferences.Count == 0)
                    continue;
                LocalReference reference = GetFirstReference(_Selection, declaration);
                if(reference == null)
                    continue;
                if(SourceModelUtils.FindElement(info.ExtractedMethod.Parameters, SourceModelUtils.GetSignaturePart(declaration.Element)) != null)
                    continue;
                if(info.ReturnParameter != null && info.ReturnParameter.Name == declaration.Name)
                    continue;
                if(reference.Element == null)
                    continue;
                LanguageElement refStatement = reference.Element.GetParentStatementOrVariable();
                ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
                string name = declaration.Name;
                TypeReferenceExpression typeRef = null;
                if(declaration.TypeReference != null)
                    typeRef = declaration.TypeReference.Clone() as TypeReferenceExpression;
                Variable variable = declaration.AsVariable;
                if(variable != null && variable.HasArrayNameModifiers) {
                    name += GetArrayNameModifier(declaration);
                    typeRef = new TypeReferenceExpression(GetDeclarationType(declaration));
                }
                Variable placeHolder = builder.BuildVariable(typeRef, name);
                string declarationCode = CodeRush.Language.GenerateElement(placeHolder);
                SourceRange selectionRange = refStatement.Range;
                selectionRange = selectionRange.ExtractFromDocument(_Target.Range.Start);
                // The reference start is saved and restored around the paste, so the pasted text
                // falls inside the selection rather than in front of it.
                int refPos = _Selection.Reference.StartPos;
                _Selection.Buffer.PasteText(declarationCode, _Selection.Start, true);
                symbolsAdded += declarationCode.Length;
                _Selection.Reference.StartPos = refPos;
            }
        }

        /// <summary>
        /// Builds the calling-side declarations for variables declared in the selection and used
        /// after it; they must exist before the call that now fills them. Declarations are visited
        /// from last to first, and the return parameter is left out.
        /// </summary>
        private LanguageElementCollection CorrectElements(Param returnParam) {
            ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
            LanguageElementCollection declarations = new LanguageElementCollection();
            ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
            for(int i = _Selection.LocalDeclarations.Count - 1; i >= 0; i--) {
                LocalDeclaration current = _Selection.LocalDeclarations[i] as LocalDeclaration;
                if(current == null)
                    continue;
                if(!current.IsUsedIn(_Method))
                    continue;
                if(!current.IsUsedAfter(_Selection))
                    continue;
                if(!DeclarationShouldStay(returnParam, current))
                    continue;
                string name = current.Name;
                TypeReferenceExpression typeRef = null;
                if(current.TypeReference != null)
                    typeRef = current.TypeReference.Clone() as TypeReferenceExpression;
                else if(current.InitializerExpression != null) {
                    ITypeElement typeOfExpression = resolver.ResolveExpression(current.InitializerExpression) as ITypeElement;
                    bool isNullable = false;
                    if(typeOfExpression == null) {
                        ITypeReferenceExpression typeReferenceExpression = resolver.ResolveExpression(current.InitializerExpression) as ITypeReferenceExpression;
                        if(typeReferenceExpression != null) {
                        	isNullable = typeReferenceExpression.IsNullable;
                        	isNullable = typeReferenceExpression.IsNullable;
                            typeReferenceExpression = typeReferenceExpression.BaseType;
                            typeOfExpression = typeReferenceExpression.GetDeclaration(false) as ITypeElement;
                        }
                    }
                    if(typeOfExpression != null) {
                        typeRef = new TypeReferenceExpression(CodeRush.Language.GetSimpleTypeName(typeOfExpression.FullName));
                        if(isNullable) {
                            typeRef.IsNullable = true;
                        }
                    }
                }
                if(typeRef != null) {
                    Variable variable = current.AsVariable;
                    if(variable != null && variable.HasArrayNameModifiers) {
                        name += GetArrayNameModifier(current);
                        typeRef = new TypeReferenceExpression(GetDeclarationType(current));
                    }
                    // The variable being extracted into, when it has the target type, is not
                    // redeclared as a placeholder; the target element itself is added instead when
                    // its declaration lies inside the selection and the method is not static.
                    if(!(_ExtractToTargetType != null && _ExtractToTargetType.TargetTypeName == typeRef.Name && _ExtractToTargetType.Name == name)) {
                        Variable placeHolder = builder.BuildVariable(typeRef, name);
                        declarations.Add(placeHolder);
                    }
                }
            }
            if(_ExtractToTargetType != null && _SelectionRange.Contains(_ExtractToTargetType.Element.Range) && !_ExtractToTargetType.NeedCreateStaticMethod) {
                declarations.Add(_ExtractToTargetType.Element);
            }
            return declarations;
        }

        /// <summary>
        /// Returns the first out parameter whose variable's first use in the selection is an
        /// assignment, or null; the variable is looked up among the whole target's declarations.
        /// </summary>
        private Param FindFirstAssignedOutParam(LanguageElementCollection outParams) {
            for(int i = 0; i < outParams.Count; i++) {	
                Param param = outParams[i] as Param;
                if(param != null) {
                    LocalDeclaration decl = (LocalDeclaration)_Method.LocalDeclarations.FindFirst(param.Name);
                    if(decl != null && decl.FirstIsAssignment(_Selection)) {
                        return param;
                    }
                }
            }
            return null;
        }
        
        /// <summary>
        /// The same test as FindFirstAssignedOutParam, but searching from the last out parameter
        /// backward.
        /// </summary>
        private Param FindLastAssignedOutParam(LanguageElementCollection outParams) {
            for(int i = outParams.Count - 1; i >= 0; i--) {	
                Param param = outParams[i] as Param;
                if(param != null) {
                    LocalDeclaration decl = (LocalDeclaration)_Method.LocalDeclarations.FindFirst(param.Name);
                    if(decl != null && decl.FirstIsAssignment(_Selection)) {
                        return param;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Picks which out parameter becomes the return value according to the options. With one
        /// out parameter it is taken only if ReturnIfOneOutParam is set. With several, the
        /// ReturnParam choice decides. For example LastOut with out parameters a and b gives b.
        /// Otherwise null.
        /// </summary>
        private Param ObtainBestOutParam(LanguageElementCollection outParams) {
            if(outParams == null)
                return null;
            Param returnParam = null;
            bool returnIfOneOutParam = Options.ReturnIfOneOutParam;
            if(outParams.Count == 1 & returnIfOneOutParam)
                returnParam = outParams[0] as Param;
            bool returnIfMoreThanOneOutParam = Options.ReturnIfMoreThanOneOutParam;
            if(outParams.Count > 1 & returnIfMoreThanOneOutParam) {
                switch(Options.ReturnParam) {
                    case Refactor_Extractions.ReturnParam.FirstOut: 
                        returnParam = outParams[0] as Param;
                        break;
                    case Refactor_Extractions.ReturnParam.LastOut: 
                        returnParam = outParams[outParams.Count - 1] as Param;
                        break;
                    case Refactor_Extractions.ReturnParam.FirstAssignOut: 
                        returnParam = FindFirstAssignedOutParam(outParams);
                        break;
                    case Refactor_Extractions.ReturnParam.LastAssignOut: 
                        returnParam = FindLastAssignedOutParam(outParams);
                        break;
                }
            }
            return returnParam;
        }

        /// <summary>
        /// Wraps the method name in caret and block-anchor commands and links it and every
        /// parameter name. The names become command strings, so this must follow everything that
        /// reads plain names.
        /// </summary>
        private void AddTextCommands(Method method) {
            if(method == null)
                return;
            string CodeStart = TextCommands.Caret;
            string CodeEnd = TextCommands.BlockAnchor;
            method.Name = CodeStart + LinkName(method.Name) + CodeEnd;
            for(int i = 0; i < method.Parameters.Count; i++)
                method.Parameters[i].Name = LinkName(method.Parameters[i].Name);
        }

        private void SuggestMethodName(ExtractMethodInfo emInfo, LanguageElement node) {
            string name = node == null ? string.Empty : node.Name;
            SuggestMethodName(emInfo, name);
        }

        /// <summary>
        /// The given name seeds the naming heuristics unless the options force a name. The result
        /// is made unique in the target's type and, when extracting to another type, in that type
        /// too.
        /// </summary>
        private void SuggestMethodName(ExtractMethodInfo emInfo, string name) {
            string displayName = string.Empty;
            if(Options.OverrideExtractedMethodName)
                displayName = Options.ExtractedMethodName;
            else {
                displayName = name;
                displayName = NamingHeuristics.SuggestMethodName(_Target, _SelectionRange, displayName, Options.MaxNameLength);
                displayName = NameCollision.GetUniqueNameInsideScope(_Target.GetParentTypeDeclaration(), displayName);
                if(_ExtractToTargetType != null)
                    displayName = NameCollision.GetUniqueNameInsideScope(_ExtractToTargetType.TargetType, displayName);
            }
            emInfo.ExtractedMethod.Name = displayName;
        }

        /// <summary>
        /// The body is trimmed and added as one snippet block; the same trimmed text is kept in
        /// ExtractedCodeBody.
        /// </summary>
        private void SetCodeBody(ExtractMethodInfo info, string text) {
            string normalized = text.Trim();
            info.ExtractedCodeBody = normalized;
            Method method = info.ExtractedMethod;
            SnippetCodeStatementBlock codeBlock = new SnippetCodeStatementBlock(normalized);
            method.AddNode(codeBlock);
        }

        private bool LanguageSupportsBraces() {
            return CodeRush.Language.IsCSharp || CodeRush.Language.IsCPlusPlus || CodeRush.Language.IsVisualJSharp;
        }

        private bool LanguageSupportsEndLineStatementTerminators() {
            return CodeRush.Language.IsBasic;
        }
        
        /// <summary>
        /// Inserts the flag assignment before a return. Basic puts it on the same line with ":".
        /// Brace languages wrap an unbraced return such as "if (c) return;" in braces with the
        /// assignment inside. Other languages get nothing.
        /// </summary>
        private void PlaceAssignBeforeReturn(string assign, FlowBreak flow) {
            if(assign == string.Empty || assign == null || flow == null)
                return;
            LanguageElement parent = flow.Element.Parent;
            if(LanguageSupportsEndLineStatementTerminators()) {
                string code = CodeRush.StrUtil.RemoveLastLineTerminator(assign) + " : ";
                flow.Buffer.PasteText(code, flow.Range.Start, false);
                return;
            }
            if(LanguageSupportsBraces() && parent is ParentingStatement) {
                string openingBrace = "{\r\n";
                string closingBrace = "\r\n}";
                if(!(parent as ParentingStatement).HasBlock) {
                    // When the return sits at the start or end of the selection, the selection
                    // reference is widened so the added braces fall inside the extracted text.
                    if(_Selection.Range.Start == flow.Range.Start)
                        _Selection.Reference.StartPos -= openingBrace.Length;
                    flow.Buffer.PasteText(openingBrace + assign, flow.Range.Start, true);
                    if(_Selection.Range.End == flow.Range.End)
                        _Selection.Reference.EndPos += closingBrace.Length - 1;
                    flow.Buffer.PasteText(closingBrace, flow.Range.End, true);
                } else
                    flow.Buffer.PasteText(assign, flow.Range.Start, false);
            }
            return;
        }

        /// <summary>
        /// Sets the return flag to false at the top of the selection and to true before every
        /// return, so that the caller can tell whether the extracted code returned. It needs the
        /// flag that BuildReturnFlag created.
        /// </summary>
        private void ProcessReturnStatements(ExtractMethodInfo info) {
            ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
            if(_Selection.HasReturnStatemens && Options.AllowReturns && info.ReturnFlag != null) {
                PrimitiveExpression flagFalse = builder.BuildPrimitiveFromObject(false);
                string refName = LinkName(info.ReturnFlag.Name);
                Assignment assignFlagFalse = builder.BuildAssignment(refName, flagFalse);
                string assignCode = CodeRush.Language.GenerateElement(assignFlagFalse);
                // The saved start position keeps the selection reference from moving past the
                // pasted assignment.
                int refPos = _Selection.Reference.StartPos;
                _Selection.Buffer.PasteText(assignCode, _Selection.Range.Start, true);
                _Selection.Reference.StartPos = refPos;
                PrimitiveExpression flagTrue = builder.BuildPrimitiveFromObject(true);
                Assignment assignFlagTrue = builder.BuildAssignment(refName, flagTrue);
                string assignCodeFlagTrue = CodeRush.Language.GenerateElement(assignFlagTrue);
                for(int i = 0; i < _Selection.ReturnStatements.Count; i++) {
                    FlowBreak statement = _Selection.ReturnStatements[i] as FlowBreak;
                    PlaceAssignBeforeReturn(assignCodeFlagTrue, statement);
                }
            }
        }

        /// <summary>
        /// Copies modifiers from the member that owns the target: static, unsafe, const and
        /// const-volatile, plus const-function and async when it is a method. Extraction to another
        /// type makes the method private and static only when a static method is requested.
        /// </summary>
        private void AdjustMethodAttributes(Method method, LanguageElement element) {
            // if element is an Accessor, 
            // then, its parent should be 
            // a property or an indexer;
            // comitt the changes unto 
            // method
            AccessSpecifiedElement target = null;
            // An accessor takes its specifiers from its property or indexer; an anonymous method
            // takes them from the enclosing method, property or event.
            if(element is AccessSpecifiedElement)
                target = (AccessSpecifiedElement)element;
            else if(element is Accessor)
                target = element.Parent as AccessSpecifiedElement;

            if(target == null && element is IAnonymousMethodExpression) {
                target = element.GetParentMethodOrPropertyOrEvent() as AccessSpecifiedElement;
            }

            AccessSpecifiers accessSpecifiers = new AccessSpecifiers();
            if(_ExtractToTargetType != null) {
                method.Visibility = MemberVisibility.Private;
                accessSpecifiers.IsStatic = _ExtractToTargetType.NeedCreateStaticMethod;
                method.AccessSpecifiers = accessSpecifiers;              
            }
            // Without an owning member the method keeps only the settings made above.
            if(target == null)
                return;
            if(method == null)
                return;
            method.MethodType = MethodTypeEnum.Void;
            if(_ExtractToTargetType == null) {
                method.Visibility = MemberVisibility.Internal;
                accessSpecifiers.IsStatic = target.IsStatic;
            }
            accessSpecifiers.IsUnsafe = target.IsUnsafe;
            accessSpecifiers.IsConst = target.IsConst;
            accessSpecifiers.IsConstVolatile = target.IsConstVolatile;
            // A selection inside an unsafe block forces the unsafe modifier even when the member
            // itself is not unsafe.
            if(SourceModelUtils.IsInsideUnsafe(_Selection.Target, _SelectionRange.Start)) {
                accessSpecifiers.IsUnsafe = true;
            }

            method.AccessSpecifiers = accessSpecifiers;
            Method method2 = target as Method;
            if(method2 == null)
                return;
            method.IsMemberFunctionConst = method2.IsMemberFunctionConst;
            SetAsynchronousModifier(method, method2);
            return;
        }

        private Expression GetSelectedExpression() {
            return SourceUtils.GetSelectedExpression(_Target, _SelectionRange);
        }

        /// <summary>
        /// Removes the parameter and the argument at the same index, keeping the signature and the
        /// call aligned; an unknown parameter changes nothing.
        /// </summary>
        private void RemoveParameter(ExtractMethodInfo info, Param parameter) {
            if(info == null || parameter == null)
                return;
            LanguageElementCollection parameters = info.ExtractedMethod.Parameters;
            int index = parameters.IndexOf(parameter);
            if(index < 0)
                return;
            parameters.RemoveAt(index);
            info.InvokeArguments.RemoveAt(index);
        }

        /// <summary>
        /// Copies the owning member's name qualifier, so an out-of-class definition of the new
        /// method is qualified like its source.
        /// </summary>
        private void AddNameQualifierIfNedded(AccessSpecifiedElement target, Method method) {
            if(target == null || target.NameQualifier == null)
                return;
            method.NameQualifier = target.NameQualifier.Clone() as Expression;
        }

        /// <summary>
        /// In C++ an out or ref parameter that is not an array becomes a reference type, so changes
        /// reach the caller.
        /// </summary>
        private void ProcessParam(Param param) {
            if(param == null)
                return;
            if(param.IsOutParam || param.IsReferenceParam) {
                TypeReferenceExpression typeRef = param.MemberTypeReference;
                if(typeRef != null && !typeRef.IsArrayType)
                    param.MemberTypeReference = SourceModelUtils.CreateReferenceType(typeRef);
            }
        }

        private void ProcessParameters(ExtractMethodInfo info) {
            LanguageElementCollection parameters = info.ExtractedMethod.Parameters;
            if(parameters == null || parameters.Count == 0)
                return;
            if(!CodeRush.Language.IsCPlusPlus)
                return;
            int count = parameters.Count;
            for(int i = 0; i < count; i++) {
                Param param = parameters[i] as Param;
                if(param != null)
                    ProcessParam(param);
            }
            if(info.ReturnFlag != null)
                ProcessParam(info.ReturnFlag);
        }

        /// <summary>
        /// Matches by name only, so a field parameter and a local with the same name count as one.
        /// </summary>
        private bool IsContainsParam(LanguageElementCollection parameters, Param parameter) {
            foreach(LanguageElement item in parameters) {
                if(item.Name == parameter.Name)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// For extraction to another type, each non-private field used in the selection is handled.
        /// The variable being extracted into is skipped. Fields of the target type or a base of it
        /// lose their qualifier. Others become parameters, modified fields passed by ref, and their
        /// ranges go to the preview.
        /// </summary>
        private void AddFieldsParams(MethodRange selection, LanguageElementCollection parameters) {
            TypeDeclaration namespaceTheMethodTheType = this._ExtractToTargetType.TargetType;
            foreach(LocalReference reference in selection.FieldReferences) {
                BaseVariable var;
                TypeDeclaration typeDeclarationWithField;
                TypeDeclaration parentTypeDeclaration;
                if(reference != null && reference.Declaration != null) {
                    var = reference.Declaration.Element as BaseVariable;
                    typeDeclarationWithField = reference.DeclarationParentType;
                    if(var != null && typeDeclarationWithField != null && var.Visibility != MemberVisibility.Private && var.MemberTypeReference != null) {
                        TypeDeclaration typeOfField = (var.MemberTypeReference.GetDeclaration() as TypeDeclaration);
                        if(typeOfField != null && typeOfField.FullName == this._ExtractToTargetType.TargetTypeFullName && var.Name == this._ExtractToTargetType.Name) {
                            continue;
                        }
                        Param param = new Param(var.MemberType, reference.FormatedName);
                        param.Direction = GetFieldArgumentDirection(selection, var, reference.Declaration);
                        parentTypeDeclaration = _Target.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
                        if(parentTypeDeclaration != null && parentTypeDeclaration.DescendsFrom(typeDeclarationWithField) && var.Visibility == MemberVisibility.Private)
                            continue;
                        if(typeDeclarationWithField.FullName == namespaceTheMethodTheType.FullName || namespaceTheMethodTheType.DescendsFrom(typeDeclarationWithField.FullName))
                            reference.QualifierName = string.Empty;
                        else {
                            // The field's full name is stored as the parameter's default value.
                            if(reference.Declaration != null && reference.Declaration.Element != null)
                                param.DefaultValue = reference.Declaration.Element.FullName;
                            this._ExtractionToTypePreview.AddFieldRange(reference.FormatedName, reference.OriginalRange);
                            if(!IsContainsParam(parameters, param))
                                parameters.Add(param);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Search assignment expression for named field in provided methos range.
        /// </summary>
        /// <param name="selection">Source selection range.</param>
        /// <param name="var">The field variable.</param>
        /// <returns>If one or more assignment expression is found returns ArgumentDirection.Ref.</returns>
        private ArgumentDirection GetFieldArgumentDirection(MethodRange selection, BaseVariable var, LocalDeclaration declaration) {
            // Returns Ref as soon as any reference to the field in the selection modifies it;
            // constants and null input give In.
            if(selection == null || var == null || declaration == null)
                return ArgumentDirection.In;
            if(var.IsConst)
                return ArgumentDirection.In;
            CodeRangeCollection references = selection.FieldReferences.FindRange(declaration.Name);
            foreach(CodeRange range in references) {
                LocalReference reference = range as LocalReference;
                if(reference == null)
                    continue;
                if (reference.IsModified)
                    return ArgumentDirection.Ref;
            }
            return ArgumentDirection.In;
        }

        /// <summary>
        /// For extraction to another type, qualified references to instance members of other types
        /// get a parameter of the declaring type, named by the naming rule and made unique.
        /// References into the target type, its bases, or through a field of the target type just
        /// lose their qualifier. Static types are skipped.
        /// </summary>
        private void AddQualifiedReferenceParams(MethodRange selection, LanguageElementCollection parameters, out LanguageElementCollection qualifiedParams) {
            qualifiedParams = null;
            TypeDeclaration typeDeclaration = _ExtractToTargetType.TargetType;
            foreach(LocalReference reference in selection.QualifiedReferences) {
                if(reference == null || reference.Declaration == null)
                    continue;
                TypeDeclaration declarationParentType = reference.DeclarationParentType;
                if(declarationParentType == null)
                    continue;
                if(declarationParentType.IsStatic)
                    continue;
                BaseVariable variable = reference.Declaration.AsBaseVariable;
                TypeDeclaration fieldTypeDeclaration = variable != null && variable.MemberTypeReference != null ? variable.MemberTypeReference.GetDeclaration() as TypeDeclaration : null;
                if((declarationParentType.FullName == _ExtractToTargetType.TargetTypeFullName) || 
                    (typeDeclaration != null && typeDeclaration.DescendsFrom(declarationParentType.FullName)) || 
                    (fieldTypeDeclaration != null && fieldTypeDeclaration.FullName == typeDeclaration.FullName)) {
                    reference.QualifierName = string.Empty;
                    continue;
                }
                string name = FormatParamName(declarationParentType.Name);
                name = MakeUniqueName(name);
                Param param = new Param(declarationParentType.Name, name);
                param.Direction = ArgumentDirection.In;
                if(IsContainsParam(parameters, param))
                    continue;
                // Only parameters added here go into qualifiedParams; BuildInvokeArguments passes
                // "this" for them when the calling type matches.
                if(qualifiedParams == null)
                    qualifiedParams = new LanguageElementCollection();
                qualifiedParams.Add(param);
                parameters.Add(param);
            }
        }

        /// <summary>
        /// Removes the first parameter named after the variable being extracted into and typed as
        /// the target type, since inside the new method that object is "this". It stops after one
        /// removal because the collection was changed during the loop.
        /// </summary>
        private void RemoveUnneededParam(LanguageElementCollection parameters) {
            foreach(Param param in parameters) {
                if(param == null)
                    continue;
                string typeName = param.MemberType;
                if(param.MemberTypeReference != null)
                    typeName = param.MemberTypeReference.FullSignature;
                if(!string.IsNullOrEmpty(typeName) && param.Name == _ExtractToTargetType.Name && typeName == this._ExtractToTargetType.TargetTypeName) {
                    parameters.Remove(param);
                    break;
                }
            }
        }
        /// <summary>
        /// Returns the member enclosing an anonymous method or lambda; any other target gives null.
        /// </summary>
        private LanguageElement GetAnonymousMethodScope(LanguageElement target) {
            if(target == null)
                return null;
            if(target is IAnonymousMethodExpression || target is ILambdaExpression)
                return target.GetParentMethodOrPropertyOrEvent();
            else
                return null;
        }

        /// <summary>
        /// Adds outer-scope parameters whose names are not already present as parameters.
        /// </summary>
        private void AddParameters(LanguageElementCollection parameters, LanguageElementCollection scopeParameters) {
            if(parameters == null || scopeParameters == null)
                return;
            foreach(LanguageElement param in scopeParameters) {
                if(SourceModelUtils.FindElement(parameters, param.Name) is Param)
                    continue;
                else
                    parameters.Add(param);
            }
        }

        /// <summary>
        /// Builds the new void method, parents it beside the target so type lookups work, and
        /// computes its parameters from the declarations and references that cross the selection
        /// edge. It adds outer-scope parameters for lambdas and the field, qualifier and "this"
        /// handling for extraction to another type.
        /// </summary>
        private Method BuildExtractedMethod(LanguageElement target, SourceRange range, out LanguageElementCollection qualifiedParams) {
            qualifiedParams = null;
            if(target == null)
                return null;
            string methodName = target.Name;
            ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
            if(builder == null)
                return null;
            Method newMethod = builder.BuildMethod("void", methodName);
            if(target.Parent != null)
                newMethod.SetParent(target.Parent);
            AdjustMethodAttributes(newMethod, target);
            LanguageElementCollection declarations = _Method.GetVariableDeclarations();
            Hashtable referencesHash = _Method.GetReferencesHash();
            // For an instance method on the variable's type, the variable's declaration and the
            // references inside it are removed from the scan, so the variable does not become a
            // parameter. A local declaration is dropped when its only reference was removed.
            if(_ExtractToTargetType != null && !_ExtractToTargetType.NeedCreateStaticMethod) {
                declarations.Remove(_ExtractToTargetType.Element);
                IDictionaryEnumerator hashtableEnumerator = referencesHash.GetEnumerator();
                while(hashtableEnumerator.MoveNext()) {
                    if(!(hashtableEnumerator.Value is LanguageElementCollection)) {
                        continue;
                    }
                    LanguageElementCollection elements = (LanguageElementCollection)hashtableEnumerator.Value;
                    foreach(LanguageElement element in elements) {
                        SourceRange er = _ExtractToTargetType.Element.Range;
                        if(er.Contains(element.Range)) {
                            if(elements.Count == 1) {
                                foreach(LocalDeclaration localDeclaration in _Method.LocalDeclarations) {
                                    if(localDeclaration.Element.Name == element.Name) {
                                        _Method.LocalDeclarations.Remove(localDeclaration);
                                        break;
                                    }
                                }
                            }
                            // One element per collection is removed, and the loop stops because
                            // the collection changed.
                            elements.Remove(element);
                            break;
                        }
                    }
                }
            }
            LanguageElementCollection parameters = ParametersHelper.CalculateRequiredParameters(target, range, declarations, referencesHash);
            if(_ScopeRange != null) {
                LanguageElement anonymousMethodScope = GetAnonymousMethodScope(target);
                LanguageElementCollection scopeDeclarations = _ScopeRange.GetVariableDeclarations();
                Hashtable scopeReferencesHash = _ScopeRange.GetReferencesHash();
                LanguageElementCollection scopeParameters = ParametersHelper.CalculateRequiredParameters(anonymousMethodScope, range, scopeDeclarations, scopeReferencesHash);
                AddParameters(parameters, scopeParameters);
            }
            if(_ExtractToTargetType != null) {
                // Null-check ranges are bound as text references before the buffer edits below, so
                // they follow the text, and are cleared only after the rewriting is done.
                List<TextReference> nullChecks = _ExtractToTargetType.NullCheckShouldBeMovedOut ? BindNullCheckRanges() : null;
                AddFieldsParams(_Selection, parameters);
                AddQualifiedReferenceParams(_Selection, parameters, out qualifiedParams);
                if (!_ExtractToTargetType.NeedCreateStaticMethod) {
                    RemoveUnneededParam(parameters);
                    ChangeReferencesToThis(_ExtractToTargetType.Name, parameters);
                }
                MoveOutNullChecks(nullChecks);
            }
            newMethod.AddParameters(parameters);
            ProcessParameterTypes(newMethod.Parameters);
            return newMethod;
        }

        /// <summary>
        /// Creates one text reference in the target buffer for each null-check range, re-expressed
        /// relative to the target's start.
        /// </summary>
        private List<TextReference> BindNullCheckRanges() {
            List<TextReference> result = new List<TextReference>();
            foreach(var range in _ExtractToTargetType.NullCheckRanges) {
                var currRange = range.ExtractFromDocument(_Target.Range.Start);
                var textRef = _Buffer.CreateReference(currRange);
                result.Add(textRef);
            }
            return result;
        }

        /// <summary>
        /// Empties the text of each bound null check; the calling side gets the check instead
        /// through AddNullCheckingForInvokeIfNeed.
        /// </summary>
        private void MoveOutNullChecks(List<TextReference> references) {
            if(references == null)
                return;
            foreach(var span in references) {
                span.Text = "";
            }
        }

        /// <summary>
        /// A parameter without any type, neither a name nor a qualifier and not dynamic, gets the
        /// language's object type on both its type string and its type reference.
        /// </summary>
        private void SetObjectTypeIfNeeded(Param p) {
            if(p == null)
                return;
            if (CodeRush.StrUtil.IsNullOrEmpty(p.MemberType)) {
                if (p.MemberTypeReference == null || (CodeRush.StrUtil.IsNullOrEmpty(p.MemberTypeReference.Name) && p.MemberTypeReference.Qualifier == null && !p.MemberTypeReference.IsDynamic)) {
                    string objectTypeReference = SourceUtils.GetMemberType(CodeRush.Language.GetObjectTypeReferenceExpression());
                    if (p.MemberTypeReference != null)
                        p.MemberTypeReference.Name = objectTypeReference;
                    p.MemberType = objectTypeReference;
                }
            }
        }

        /// <summary>
        /// In languages that support implicit pointers, replaces a type reference that has a type
        /// name with a clone of itself, as a detail or ordinary node as it was.
        /// </summary>
        private void SimlpifyParameterTypeReference(Param p) {
            TypeReferenceExpression memberTypeReference = p.MemberTypeReference;
            if(memberTypeReference == null)
                return;
            if(!CodeRush.Language.SupportsImplicitPointers())
                return;
            TypeReferenceExpression typeRef = null;
            if(!string.IsNullOrEmpty(SourceUtils.GetMemberType(memberTypeReference)))
                typeRef = memberTypeReference.Clone() as TypeReferenceExpression;
            if(typeRef != null) {
                if(memberTypeReference.IsDetailNode)
                    p.ReplaceDetailNode(memberTypeReference, typeRef);
                else
                    p.ReplaceNode(memberTypeReference, typeRef);
            }
        }

        private void ProcessParameterTypes(LanguageElementCollection parameters) {
            if(parameters == null)
                return;
            foreach(Param param in parameters) {
                SimlpifyParameterTypeReference(param);
                SetObjectTypeIfNeeded(param);
            }
        }
        private ExpressionCollection BuildInvokeArguments(LanguageElementCollection parameters, LanguageElementCollection qualifiedParams) {
            return BuildInvokeArguments(parameters, qualifiedParams, null);
        }

        /// <summary>
        /// Builds one argument per parameter, in the same order, each wrapped in its direction.
        /// Qualified parameters whose type is the calling type, or a base of it, receive "this". A
        /// name matching a field reference's formatted name is mapped back to the field's own name.
        /// Names carry name tags.
        /// </summary>
        private ExpressionCollection BuildInvokeArguments(LanguageElementCollection parameters, LanguageElementCollection qualifiedParams, LanguageElement target) {
            ExpressionCollection expressions = new ExpressionCollection();
            if(parameters == null)
                return expressions;
            TypeDeclaration parentTypeDeclaration = null;
            if(target != null)
                parentTypeDeclaration = target.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
            int count = parameters.Count;            
            for(int i = 0; i < count; i++) {
                Param param = parameters[i] as Param;
                if(param == null)
                    continue;
                string text = param.Name;
                if(parentTypeDeclaration != null) {
                    if(param.MemberType == parentTypeDeclaration.Name || parentTypeDeclaration.DescendsFrom(param.MemberType)) {
                        if(qualifiedParams != null && qualifiedParams.Contains(param)) {
                            text = CodeRush.Language.GenerateElement(new ThisReferenceExpression());
                        }
                    }
                }
                if (_Selection.FieldReferences != null && _ExtractToTargetType != null) {
                    foreach (LocalReference lc in _Selection.FieldReferences) {
                        if (lc.FormatedName == text) {
                            text = lc.Name;
                            break;
                            }
                        }
                    }
                text = CodeRush.StrUtil.AddNameTagsToText(text);
                Expression arg = new ElementReferenceExpression(text);
                arg = new ArgumentDirectionExpression(param.Direction, arg);
                expressions.Add(arg);
            }
            return expressions;
        }

        /// <summary>
        /// Filters parameters by direction; null input gives the shared empty collection.
        /// </summary>
        private LanguageElementCollection GetParameters(LanguageElementCollection parameters, ArgumentDirection direction) {
            if(parameters == null)
                return LanguageElementCollection.Empty;
            LanguageElementCollection result = new LanguageElementCollection();
            int count = parameters.Count;
            for(int i = 0; i < count; i++) {
                Param param = parameters[i] as Param;
                if(param == null)
                    continue;
                if(param.Direction != direction)
                    continue;
                result.Add(param);
            }
            return result;
        }

        /// <summary>
        /// True when the call must declare a new variable for the returned value: there is no
        /// declaration, it comes after the selection, or it is not in a scope that encloses the
        /// selection. For "int x;" at the top of a method and a selection inside an if, the call
        /// becomes "x = Extracted(...)".
        /// </summary>
        private bool ShouldAddNewVariableForReturnParameter(LocalDeclaration localDeclaration) {
            if(localDeclaration == null || localDeclaration.Element == null)
                return true;

            if(localDeclaration.IsAfter(_Selection))
                return true;

            LanguageElement selectionParent = GetSelectionParent(_Target, _SelectionRange);
            if(selectionParent == null)
                return false;
            LanguageElement varParent = localDeclaration.Element.Parent;
            if(varParent == selectionParent || selectionParent.IsParentedBy(varParent))
                return false;
            return true;
        }

        /// <summary>
        /// Array type references and type characters are used as they are, rather than through
        /// their type name.
        /// </summary>
        private bool UseTypeRefAsType(TypeReferenceExpression typeRef) {
            if(typeRef == null)
                return false;
            return typeRef.ElementType == LanguageElementType.ArrayTypeReferenceExpression || typeRef.IsTypeCharacter;
        }

        /// <summary>
        /// Wraps T in Task of T unless its simple name is already "Task".
        /// </summary>
        private TypeReferenceExpression MakeTaskTypeRef(TypeReferenceExpression typeRef) {
            if(typeRef.Name == "Task") {
                return typeRef;
            }
            else {
                TypeReferenceExpressionCollection collection = new TypeReferenceExpressionCollection();
                collection.Add(typeRef);
                return new TypeReferenceExpression("System.Threading.Tasks.Task", collection, SourceRange.Empty);
            }
        }

        private TypeReferenceExpression MakeSimpleTaskTypeRef() {
            return new TypeReferenceExpression("System.Threading.Tasks.Task", SourceRange.Empty);
        }

        private TypeReferenceExpression MakeVarTypeReference() {
            return new TypeReferenceExpression("var");
        }

        /// <summary>
        /// Returns the Task's first type argument, or the reference itself when it is not a Task or
        /// has no arguments.
        /// </summary>
        private TypeReferenceExpression ExtractTypeRefFromTaskTypeRef(TypeReferenceExpression typeRef) {
            if(typeRef.Name == "Task") {
                if(typeRef.TypeArguments.Count == 0) {
                    return typeRef;
                }
                else {
                    return typeRef.TypeArguments[0];
                }
            }
            else {
                return typeRef;
            }
        }

        /// <summary>
        /// Chooses the out parameter that becomes the return value. If no declaration of it lies
        /// inside the selection, a declaration is pasted at the selection start so the extracted
        /// body has its own local. For an async method, that local and the parameter's type become
        /// Task-wrapped.
        /// </summary>
        private Param BuildReturnParameter(ExtractMethodInfo info, LanguageElementCollection parameters) {
            ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
            Param returnParam = null;
            LanguageElementCollection outParams = GetParameters(parameters, ArgumentDirection.Out);
            returnParam = ObtainBestOutParam(outParams);
            if(returnParam == null)
                return null;
            if(returnParam.Direction != ArgumentDirection.Out)
                return returnParam;
            LocalDeclaration localDeclaration = ((LocalDeclaration)_Selection.LocalDeclarations.FindFirst(returnParam.Name));
            if(localDeclaration == null || localDeclaration.Element == null) {
                string name = returnParam.Name;
                Variable variable = null;
                TypeReferenceExpression typeRef = returnParam.MemberTypeReference;
                if(info.ExtractedMethod.IsAsynchronous) {
                    typeRef = MakeTaskTypeRef(typeRef);
                }
                if(typeRef != null) {
                    if(this.UseTypeRefAsType(typeRef)) {
                        variable = builder.BuildVariable(typeRef, name);
                    }
                    else {
                        variable = builder.BuildVariable(SourceUtils.GetMemberType(typeRef), name);
                    }
                    string code = CodeRush.Language.GenerateElement(variable);
                    _Selection.Buffer.PasteText(code, _Selection.Start, false);
                }
            }
            if(info.ExtractedMethod.IsAsynchronous) {
                TypeReferenceExpression typeRef = returnParam.MemberTypeReference;
                typeRef = MakeTaskTypeRef(typeRef);
                // The parameter is rebuilt rather than edited, and it carries the Task-wrapped
                // type from here on.
                returnParam = builder.BuildParameter(String.Empty, returnParam.Name, returnParam.Direction);
                returnParam.MemberTypeReference = typeRef;
            }
            return returnParam;
        }
        /// <summary>
        /// Adds an out bool parameter and a matching caller local only when code follows the
        /// selection and the selection returns on some paths but not all. The caller then needs to
        /// know whether to stop.
        /// </summary>
        private void BuildReturnFlag(ExtractMethodInfo info) {
            if(!_TargetHasCodeAfterSelection)
                return;
            if(_SelectionContainsOnlyReturn)
                return;
            if(_SelectionContainsBreakedConditionalStatement)
                return;
            if(_Selection.HasReturnStatemens && Options.AllowReturns) {
                // The parameter and the local share the option's flag name under the two naming
                // rules; only the local is made unique within the target.
                string forParam = FormatParamName(Options.ReturnFlagName);
                string forLocal = FormatLocalName(Options.ReturnFlagName);
                string type = "System.Boolean";
                forLocal = MakeUniqueName(forLocal);
                ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
                Param param = builder.BuildParameter(type, forParam, ArgumentDirection.Out);
                TypeReferenceExpression typeRef = new TypeReferenceExpression(CodeRush.Language.GetSimpleTypeName(type), SourceRange.Empty);
                param.MemberTypeReference = typeRef;
                Expression arg = new ElementReferenceExpression(forLocal);
                arg = new ArgumentDirectionExpression(param.Direction, arg);
                info.ReturnFlag = param;
                info.ExtractedMethod.Parameters.Add(param);
                info.InvokeArguments.Add(arg);
                Variable variable = builder.BuildVariable(type, forLocal);
                info.ReturnFlagVariable = variable;
                info.CallingSide.Add(variable);
                info.CallingSideBuilder.Append(CodeRush.Language.GenerateElement(variable));
            }
        }

        /// <summary>
        /// For JavaScript, a ref or out argument x gets a wrapper variable "xRef" initialized with
        /// an object whose "value" member is x; other arguments give null.
        /// </summary>
        private LanguageElement GetForwardInitializationFromArgument(LanguageElement e) {
            ArgumentDirectionExpression arg = e as ArgumentDirectionExpression;
            if(arg == null || arg.Expression == null)
                return null;
            if(arg.Direction != ArgumentDirection.Ref && arg.Direction != ArgumentDirection.Out)
                return null;
            string forwardName = string.Format("{0}Ref", arg.Expression.Name);
            ObjectInitializerExpression initExpr = new ObjectInitializerExpression();
            MemberInitializerExpression memberInit = new MemberInitializerExpression("value", new ElementReferenceExpression(arg.Expression.Name));
            initExpr.AddInitializer(memberInit);
            ImplicitVariable varInit = new ImplicitVariable(forwardName, initExpr);
            return varInit;
        }

        /// <summary>
        /// The counterpart after the call: "x = xRef.value", copying the wrapper's value back to
        /// the caller's variable.
        /// </summary>
        private LanguageElement GetBackwardInitializationFromArgument(LanguageElement e) {
            ArgumentDirectionExpression arg = e as ArgumentDirectionExpression;
            if(arg == null || arg.Expression == null)
                return null;
            if(arg.Direction != ArgumentDirection.Ref && arg.Direction != ArgumentDirection.Out)
                return null;
            string forwardName = string.Format("{0}Ref", arg.Expression.Name);
            Assignment assign = new Assignment();
            assign.LeftSide = new ElementReferenceExpression(arg.Expression.Name);
            assign.Expression = new QualifiedElementReference(new ElementReferenceExpression(forwardName), "value", SourceRange.Empty);
            return assign;
        }

        private delegate LanguageElement InitFunction(LanguageElement argument);

        /// <summary>
        /// Applies the function to every argument and keeps the non-null results in order.
        /// </summary>
        private void AppendInitializationsForArguments(LanguageElementCollection elements, ExpressionCollection arguments, InitFunction func) {
            if(elements == null || arguments == null || arguments.Count == 0)
                return;
            for(int i = 0; i < arguments.Count; i++) {
                LanguageElement e = arguments[i];
                if(e == null)
                    continue;
                if(func != null) {
                    LanguageElement init = func(e);
                    if(init != null)
                        elements.Add(init);
                }
            }
        }

        private ExpressionCollection GetArguments(LanguageElement e) {
            if(e == null)
                return null;
            if(e is IHasArguments)
                return ((IHasArguments)e).Arguments;
            return null;
        }

        private LanguageElementCollection GetForwardInitializations(LanguageElement element) {
            LanguageElementCollection initCollection = new LanguageElementCollection();
            AppendInitializationsForArguments(initCollection, GetArguments(element), delegate (LanguageElement arg) {
                return GetForwardInitializationFromArgument(arg);
            });
            return initCollection;
        }

        private LanguageElementCollection GetBackwardInitialization(LanguageElement element) {
            LanguageElementCollection initCollection = new LanguageElementCollection();
            AppendInitializationsForArguments(initCollection, GetArguments(element), delegate (LanguageElement arg) {
                return GetBackwardInitializationFromArgument(arg);
            });
            return initCollection;
        }

        /// <summary>
        /// Replaces each ref or out argument x with "xRef", so the call passes the wrapper object;
        /// arguments that are not simple names stay as they are.
        /// </summary>
        private void TransformInvokeArguments(MethodCallExpression expr) {
            if(expr == null)
                return;
            ExpressionCollection collection = GetArguments(expr);
            if(collection == null)
                return;
            foreach(Expression e in collection) {
                ArgumentDirectionExpression arg = e as ArgumentDirectionExpression;
                if(arg == null)
                    continue;
                if(arg.Direction != ArgumentDirection.Ref && arg.Direction != ArgumentDirection.Out)
                    continue;
                ElementReferenceExpression element = arg.Expression as ElementReferenceExpression;
                if(element == null)
                    continue;
                ElementReferenceExpression replacement = new ElementReferenceExpression(string.Format("{0}Ref", element.Name));
                arg.ReplaceDetailNode(element, replacement);
            }
        }

        private Expression CheckForAwaitExpression(ExtractMethodInfo info, Expression invokeExpression) {
            if(info.ExtractedMethod.IsAsynchronous) {
                AwaitExpression expr = new AwaitExpression(invokeExpression);
                return expr;
            }
            return invokeExpression;
        }

        /// <summary>
        /// Builds the calling side for a statement range. With returns inside the selection and a
        /// non-void target, it either stores the result ("T r = Call()") and returns it, or returns
        /// the call directly, or just calls when a flag decides. The final order is forward
        /// wrappers, the call, the return, then the backward copies.
        /// </summary>
        private void BuildInvoke(ExtractMethodInfo info) {
            ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
            LanguageElement invokeElement = null;
            MethodCallExpression rawInvokeExpr = ExpressionHelper.GenerateInvokeExpression(info.ExtractedMethod, info.InvokeArguments);

            if(rawInvokeExpr != null && this._ExtractToTargetType != null) {
                if(this._ExtractToTargetType.NeedCreateStaticMethod) {
                    SetQualifierForType(rawInvokeExpr, _ExtractToTargetType.TargetTypeName);
                }
                else {
                    SetQualifierForType(rawInvokeExpr, this._ExtractToTargetType.Name);
                }
            }

            // The link goes on the qualifier when the call has one, so renaming the object or type
            // stays linked; otherwise the method name is linked.
            if(rawInvokeExpr != null && rawInvokeExpr.Qualifier != null)
                rawInvokeExpr.Qualifier.Name = LinkName(rawInvokeExpr.Qualifier.Name);
            else
                rawInvokeExpr.Name = LinkName(rawInvokeExpr.Name);
            Expression awaitExpression = CheckForAwaitExpression(info, rawInvokeExpr);
            LanguageElement returnStatement = null;
            if(_Selection.HasReturnStatemens) {
                TypeReferenceExpression typeRef = GetTargetType();
                string type = SourceUtils.GetMemberType(typeRef);
                if(type != null && type != string.Empty && type.ToLower() != "void") {
                    type = CodeRush.Language.GetSimpleTypeName(type);
                    string name = FormatLocalName(type);
                    // When the naming rule leaves the type name unchanged, "Result" is appended,
                    // so a type "Customer" gives "CustomerResult" rather than a local that reads
                    // as the type.
                    if(name == type)
                        name = string.Format("{0}{1}", name, "Result");
                    name = MakeUniqueName(name);
                    // Only with code after the selection, and when the selection does not return
                    // on every path, is the result stored first; it reuses the variable
                    // AddReturnStatement prepared when there is one.
                    if(_TargetHasCodeAfterSelection && !_SelectionContainsOnlyReturn && !_SelectionContainsBreakedConditionalStatement) {
                        Variable variable = null;
                        if(info.ReturnedValue == null) {
                            variable = builder.BuildVariable(String.Empty, name);
                            variable.MemberTypeReference = typeRef;
                            info.ReturnedValue = variable;
                        }
                        else
                            variable = info.ReturnedValue;
                        TypeReferenceExpression varTypeRef = variable.MemberTypeReference;
                        if(varTypeRef == null)
                            varTypeRef = new TypeReferenceExpression(variable.MemberType);
                        invokeElement = builder.BuildInitializedVariable(varTypeRef, variable.Name, awaitExpression);
                        if(info.ReturnFlag == null) {
                            returnStatement = builder.BuildReturn(name);
                        }
                    }
                    else if(info.ReturnFlag == null) {
                        returnStatement = builder.BuildReturn(awaitExpression);
                    } else {
                        invokeElement = MethodCall.FromMethodCallExpression(rawInvokeExpr);
                    }
                }
                else {
                    invokeElement = MethodCall.FromMethodCallExpression(rawInvokeExpr);
                }
            } else
                invokeElement = GetInvokeStatement(info, awaitExpression);
            LanguageElementCollection forwardInitializations = null;
            LanguageElementCollection backwardInitializations = null;
            // JavaScript has no ref or out, so wrapper objects go before the call and copies back
            // after it.
            if(rawInvokeExpr != null && !SupportsDirectionExpressions()) {
                forwardInitializations = GetForwardInitializations(rawInvokeExpr);
                backwardInitializations = GetBackwardInitialization(rawInvokeExpr);
            }
            if(forwardInitializations != null)
                info.CallingSide.AddRange(forwardInitializations);
            if(invokeElement != null) {
                invokeElement = AddNullCheckingForInvokeIfNeed(info, invokeElement);
                info.CallingSide.Add(invokeElement);
                info.CallingSideBuilder.Append(CodeRush.Language.GenerateElement(invokeElement));
            }
            if(returnStatement != null) {
                info.CallingSide.Add(returnStatement);
                info.CallingSideBuilder.Append(CodeRush.Language.GenerateElement(returnStatement));
            }
            if(backwardInitializations != null)
                info.CallingSide.AddRange(backwardInitializations);
            // The call's arguments are switched to the wrappers only after the calling-side text
            // has been generated.
            if(rawInvokeExpr != null && !SupportsDirectionExpressions())
                TransformInvokeArguments(rawInvokeExpr);
        }

        /// <summary>
        /// Emits "if (flag) return result;", or a bare return when nothing is returned, reading the
        /// flag through the caller's local when one was created.
        /// </summary>
        private void BuildReturnCondition(ExtractMethodInfo info) {
            ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
            if(info.ReturnFlag != null) {
                string name = string.Empty;
                if(info.ReturnFlagVariable != null)
                    name = info.ReturnFlagVariable.Name;
                else
                    name = MakeUniqueName(info.ReturnFlag.Name);
                ElementReferenceExpression expr = new ElementReferenceExpression(name);
                ElementList statements = new ElementList();
                DevExpress.CodeRush.StructuralParser.If cond = builder.BuildIf(expr);
                if(info.ReturnedValue != null)
                    builder.AddReturn(cond, info.ReturnedValue.Name);
                else
                    builder.AddReturn(cond);
                info.CallingSide.Add(cond);
                info.CallingSideBuilder.Append(CodeRush.Language.GenerateElement(cond));
            }
        }

        /// <summary>
        /// Out parameters need a default assignment except when the analysis finds only
        /// initialization, an assignment before initialization, or no use.
        /// </summary>
        private bool NeedsToBeAssignment(AssignmentAnalysisResult result) {
            switch(result) {
                case AssignmentAnalysisResult.OnlyInitializationDetected:
                case AssignmentAnalysisResult.AssignmentBeforeInitializationDetected:
                    return false;
                default:
                    if(result == AssignmentAnalysisResult.NotFound)
                        return false;
                    return true;
            }
        }

        /// <summary>
        /// Inserts "p = default" at the top of the body for each out parameter that the analysis
        /// does not show as assigned, keeping their order with the counter. The return flag is
        /// skipped, since ProcessReturnStatements assigns it.
        /// </summary>
        private void BuildDefaultValuesForOutParams(ExtractMethodInfo info) {
            // If we are in VB, we don't need default values for out parameters
            // the compiler treat out/byref params as secondary return values and
            // therefore requires them to be assigned before return.
            if(CodeRush.Language.Active == "Basic")
                return;
            LanguageElementCollection parameters = info.ExtractedMethod.Parameters;
            int i = 0;
            int count = parameters.Count;
            for(int j = 0; j < count; j++) {
                Param param = parameters[j] as Param;
                if(param == null)
                    continue;
                if(param.Direction != ArgumentDirection.Out)
                    continue;
                if(param == info.ReturnFlag)
                    continue;
                AssignmentAnalysisResult assignResult = AssignmentAnalysis.Detect(new ArrayList(SourceModelUtils.GetRootNodesInsideRange(SourceModelUtils.GetNodesAffectedByRange(_Target, _SelectionRange), _SelectionRange)), param.Name);
                if(NeedsToBeAssignment(assignResult)) {
                    SnippetExpression @default = new SnippetExpression(GenerateDefaultValueForType(param.MemberTypeReference));
                    ElementReferenceExpression refName = new ElementReferenceExpression(LinkName(param.Name));
                    Assignment assignment = new Assignment();
                    assignment.LeftSide = refName;
                    assignment.Expression = @default;
                    info.ExtractedMethod.InsertNode(i++, assignment);
                }
            }
        }

        /// <summary>
        /// Appends an End If to the calling side only in Basic, when the selection is one node, no
        /// other code shares its line, and its parent is a one-line If.
        /// </summary>
        private void BuildInvokeEndTag(ExtractMethodInfo info) {
            LanguageElement[] nodes = SourceModelUtils.GetRootNodesInsideRange(SourceModelUtils.GetNodesAffectedByRange(_Target, _SelectionRange), _SelectionRange);
            if(nodes.Length != 1 || CodeRush.Language.Active != "Basic")
                return;
            LanguageElement e = nodes[0];
            LanguageElement previousSibling = e.PreviousCodeSibling;
            if(previousSibling != null && previousSibling.StartLine == e.StartLine) {
                return;
            }
            LanguageElement nextSibling = e.NextCodeSibling;
            if(nextSibling != null && nextSibling.StartLine == e.StartLine) {
                return;
            }
            DevExpress.CodeRush.StructuralParser.If parent = e.Parent as DevExpress.CodeRush.StructuralParser.If;
            if(parent == null)
                return;
            if(!parent.IsOneLine)
                return;
            SnippetCodeElement endTagCodeSnippet = new SnippetCodeElement(STR_EndIf);
            info.CallingSide.Add(endTagCodeSnippet);
        }
        
        /// <summary>
        /// Records the final parameter names; it must follow every change to the parameters and
        /// come before AddTextCommands turns them into link strings.
        /// </summary>
        private void BuildParameterNames(ExtractMethodInfo info) {
            if(info == null)
                return;
            LanguageElementCollection collection = info.ExtractedMethod.Parameters;
            for(int i = 0; i < collection.Count; i++) {
                Param param = collection[i] as Param;
                if(param == null)
                    continue;
                info.Parameters.Add(param.Name);
            }
        }

        private void BuildMethodPrototype(ExtractMethodInfo info) {
            info.ExtractedMethodPrototype = SourceUtils.BuildPrototype(info.ExtractedMethod);
        }

        /// <summary>
        /// In C++ a native array return type becomes a pointer to its base type, and the return
        /// parameter is changed to match; managed arrays are left alone.
        /// </summary>
        private void CorrectArrayType(ExtractMethodInfo info) {
            if(info == null)
                return;
            if(!CodeRush.Language.IsCPlusPlus)
                return;
            Method method = info.ExtractedMethod;
            if(method == null)
                return;
            TypeReferenceExpression typeRef = method.MemberTypeReference;
            if(typeRef == null)
                return;
            if(!typeRef.IsArrayType)
                return;
            if(typeRef.GCType != GCReferenceType.None)
                return;
            TypeReferenceExpression newTypeRef = new TypeReferenceExpression(typeRef.BaseType, TypeReferenceType.PointerType);
            method.MemberTypeReference = newTypeRef;
            if(info.ReturnParameter != null)
                info.ReturnParameter.MemberTypeReference = newTypeRef;
        }

        /// <summary>
        /// Returns the parent of the statement or variable at the selection start, such as its
        /// block or case, or null when any step finds nothing.
        /// </summary>
        private LanguageElement GetSelectionParent(LanguageElement scope, SourceRange range) {
            if(scope == null)
                return null;
            LanguageElement node = scope.GetNodeAt(range.Start);
            if(node == null)
                return null;
            LanguageElement statement = node.GetParentStatementOrVariable();
            if(statement == null)
                return null;
            return statement.Parent;
        }

        /// <summary>
        /// Searches the case for a flow break that lies after the selection, not before it or
        /// inside it, and descends into nested blocks.
        /// </summary>
        private bool HasCaseStatementFlowBreak(Statement stmt, SourceRange range) {
            if(stmt == null)
                return false;
            NodeList list = stmt.Nodes;
            if(list == null)
                return false;
            int count = list.Count;
            for(int i = 0; i < count; i++) {
                Statement child = list[i] as Statement;
                if(child == null)
                    continue;
                if(child is Block) {
                    if(HasCaseStatementFlowBreak(child, range))
                        return true;
                } else {
                    if(child.StartsBefore(range.Start))
                        continue;
                    if(range.Contains(child.Range))
                        continue;
                    if(child is DevExpress.CodeRush.StructuralParser.FlowBreak)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// When the selection sits directly in a case and no flow break follows it within the case,
        /// a break is appended to the calling side. This is skipped if the calling side already
        /// starts with one.
        /// </summary>
        private void AddCallingSideBreakIfNeeded(ExtractMethodInfo info) {
            if(info == null)
                return;
            LanguageElement selectionParent = GetSelectionParent(_Target, _SelectionRange);
            if(selectionParent == null)
                return;
            Case caseStmt = selectionParent as Case;
            if(caseStmt == null)
                return;
            if(HasCaseStatementFlowBreak(caseStmt, _SelectionRange))
                return;
            // don't add the break twice
            LanguageElementCollection callingSide = info.CallingSide;
            if(callingSide != null && callingSide.Count > 0) {
                if(callingSide[0] is DevExpress.CodeRush.StructuralParser.FlowBreak)
                    return;
            }
            Break @break = new DevExpress.CodeRush.StructuralParser.Break();
            info.CallingSide.Add(@break);
            info.CallingSideBuilder.Append(CodeRush.Language.GenerateElement(@break));
        }

        /// <summary>
        /// With more than one calling-side element inside a parenting statement, takes the
        /// language's block start and end tags so the replacement can be wrapped in a block.
        /// </summary>
        private void AddCallingSideBlockIfNeeded(ExtractMethodInfo info) {
            if(info == null)
                return;
            if(info.CallingSide.Count <= 1)
                return;
            LanguageElement node = _Target.GetNodeAt(_SelectionRange.Start);
            if(node == null)
                return;
            ParentingStatement parent = node.Parent as ParentingStatement;
            if(parent == null)
                return;
            BlockInformationArgs additions = CodeRush.Language.GetBlockNecessityInformation(parent);
            if(additions == null)
                return;
            if(!CodeRush.StrUtil.IsNullOrEmpty(additions.BlockStartTag))
                info.BlockStartTag = additions.BlockStartTag;
            if(!CodeRush.StrUtil.IsNullOrEmpty(additions.BlockEndTag))
                info.BlockEndTag = additions.BlockEndTag;
        }

        /// <summary>
        /// Uses the owning method, property or event when the target itself has no access
        /// specifiers.
        /// </summary>
        private void AddGenericModifierIfNeeded(LanguageElement target, Method method, SourceRange selectionRange) {
            AccessSpecifiedElement parent = target as AccessSpecifiedElement;
            if(parent == null)
                parent = target.GetParentMethodOrPropertyOrEvent() as AccessSpecifiedElement;
            ExpressionHelper.AddGenericModifierIfNeeded(parent, method, selectionRange);
        }
        
        /// <summary>
        /// An expression that is the body of a lambda whose inferred return type is void or unknown
        /// cannot become "return expr"; any other expression can.
        /// </summary>
        private bool CanAddReturnStatement(Expression expression) {
            if(expression == null)
                return false;
            var anonymousMethod = expression.Parent as IAnonymousMethodExpression;
            if(anonymousMethod != null) {
                LambdaInferenceResult result = new LambdaExpressionInference().Resolve(anonymousMethod);
                if(result.LambdaReturnType == null || ElementFilters.IsVoidTypeRef(result.LambdaReturnType))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the info for extracting a single expression: the body is "return expr" typed by
        /// the expression, or a plain statement in a void method for a void lambda body. The call
        /// expression itself is what replaces the selection.
        /// </summary>
        private ExtractMethodInfo BuildExtractMethodInfoForExpression(Expression expression) {
            ExtractMethodInfo info = new ExtractMethodInfo();
            info.IsExpressionExtract = true;
            info.Expression = expression;
            info.Options = this.Options;
            LanguageElementCollection qualifiedParams = null;
            info.ExtractedMethod = BuildExtractedMethod(_Target, _SelectionRange, out qualifiedParams);
            info.InvokeArguments = BuildInvokeArguments(info.ExtractedMethod.Parameters, qualifiedParams);
            Method newMethod = info.ExtractedMethod;
            Param returnParam = info.ReturnParameter;
            CorrectOutParameterDeclarations(info);
            int symbolsAdded = 0;
            AddDeclarationsForUninitializedVariables(info, out symbolsAdded);
            SmartTextBuffer buffer = SetupParameterLinks(newMethod.Parameters);
            if(CanAddReturnStatement(expression)) {
                ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
                string code = buffer.Text;
                // The pasted declarations come first in the buffer. If they were "int x;\r\n", the
                // first eight characters, with trailing line breaks and semicolons trimmed, become
                // a statement, and the rest becomes the returned expression.
                if(symbolsAdded > 0) {
                    string htz = code.Substring(0, symbolsAdded).TrimEnd('\r', '\n', ';');
                    LanguageElement declaration = builder.BuildSnippetStatement(htz);
                    newMethod.AddNode(declaration);
                    code = code.Substring(symbolsAdded);
                }
                Statement returnStatement = builder.BuildReturn(code);
                newMethod.AddNode(returnStatement);
                TypeReferenceExpression targetTypeRef = SourceUtils.GetExpressionTypeReference(expression);
                newMethod.MemberTypeReference = targetTypeRef;
                newMethod.MethodType = MethodTypeEnum.Simple;
            } else {
                LanguageElement statement = CodeRush.Language.GetActiveElementBuilder().BuildStatement(buffer.Text);
                newMethod.AddNode(statement);
                newMethod.MethodType = MethodTypeEnum.Void;
            }
            // No return parameter is set on this path, so the name comes from the heuristics over
            // the selection.
            SuggestMethodName(info, returnParam);
            CorrectArrayType(info);
            AddGenericModifierIfNeeded(_Target, newMethod, _SelectionRange);
            AddNameQualifierIfNedded(_Target as AccessSpecifiedElement, newMethod);
            MethodCallExpression invokeExpr = ExpressionHelper.GenerateInvokeExpression(info.ExtractedMethod, info.InvokeArguments);
            info.CallingSideBuilder.Append(CodeRush.Language.GenerateElement(invokeExpr));
            if(invokeExpr != null && this._ExtractToTargetType != null) {
                if(this._ExtractToTargetType.NeedCreateStaticMethod) {
                    SetQualifierForType(invokeExpr, _ExtractToTargetType.TargetTypeName);
                }
                else {
                    SetQualifierForType(invokeExpr, this._ExtractToTargetType.Name);
                }
            }
            if(invokeExpr != null && invokeExpr.Qualifier != null) {
                invokeExpr.Qualifier.Name = LinkName(invokeExpr.Qualifier.Name);
            }
            info.InvokeExpressionElement = invokeExpr;
            BuildDefaultValuesForOutParams(info);
            BuildParameterNames(info);
            ProcessParameters(info);
            BuildMethodPrototype(info);
            SetStaticIdNeed(info);
            AddTextCommands(info.ExtractedMethod);
            return info;
        }

        /// <summary>
        /// Replaces the visibility chosen earlier with the one set in the code style options.
        /// </summary>
        private void SetVisibility(ExtractMethodInfo lInfo) {
            lInfo.ExtractedMethod.Visibility = CodeRush.CodeStyle.ScopeMethod;
        }

        /// <summary>
        /// C++ qualifies with pointer member access; other languages use an ordinary member
        /// reference.
        /// </summary>
        private void SetQualifierForType(MethodCallExpression lInvokeExpression, string type) {
            if(CodeRush.Language.IsCPlusPlus)
                lInvokeExpression.Qualifier = new PointerMethodReference(new ElementReferenceExpression(type), lInvokeExpression.Name, SourceRange.Empty);
            else
                lInvokeExpression.Qualifier = new MethodReferenceExpression(new ElementReferenceExpression(type), lInvokeExpression.Name, SourceRange.Empty);
        }

        /// <summary>
        /// Builds the info for an XML literal: the method returns the quoted literal with its
        /// expression type, and the call is wrapped for embedding in the surrounding XML.
        /// </summary>
        private ExtractMethodInfo BuildExtractMethodInfoForXmlLiteral(XmlLiteralExtraction literal) {
            ExtractMethodInfo info = new ExtractMethodInfo();
            info.Options = this.Options;
            LanguageElementCollection qualifiedParams = null;
            Method newMethod = BuildExtractedMethod(_Target, _SelectionRange, out qualifiedParams);
            info.ExtractedMethod = newMethod;
            info.InvokeArguments = BuildInvokeArguments(newMethod.Parameters, qualifiedParams);
            Param returnParam = info.ReturnParameter;
            CorrectOutParameterDeclarations(info);
            AddDeclarationsForUninitializedVariables(info);
            SmartTextBuffer buffer = SetupParameterLinks(newMethod.Parameters);
            ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
            string value = buffer.Text;
            value = literal.QuoteValue(value);
            Statement returnValue = builder.BuildReturn(value);
            newMethod.AddNode(returnValue);
            string targetTypeName = SourceUtils.GetExpressionTypeName(literal);
            newMethod.MemberType = targetTypeName;
            newMethod.MemberTypeReference = new TypeReferenceExpression(targetTypeName);
            newMethod.MethodType = MethodTypeEnum.Simple;
            SuggestMethodName(info, literal);
            AddGenericModifierIfNeeded(_Target, newMethod, _SelectionRange);
            AddNameQualifierIfNedded(_Target as AccessSpecifiedElement, newMethod);
            MethodCallExpression invokeExpr = ExpressionHelper.GenerateInvokeExpression(newMethod, info.InvokeArguments);
            string invoke = CodeRush.Language.GenerateElement(invokeExpr);
            invoke = ExtractionUtils.AddXmlEmbedding(invoke);
            info.CallingSideBuilder.Append(invoke);
            if(invokeExpr != null && invokeExpr.Qualifier != null) {
                invokeExpr.Qualifier.Name = LinkName(invokeExpr.Qualifier.Name);
            }
            info.InvokeExpressionElement = invokeExpr;
            info.InvokeNeedsXmlEmbedding = true;
            BuildDefaultValuesForOutParams(info);
            BuildParameterNames(info);
            ProcessParameters(info);
            BuildMethodPrototype(info);
            SetStaticIdNeed(info);
            AddTextCommands(newMethod);
            return info;
        }

        /// <summary>
        /// Returns the invoke unchanged unless null checks move to the caller; then the invoke
        /// replaces the placeholder inside the supplied null-check code, which is returned instead.
        /// Without a placeholder the invoke is returned.
        /// </summary>
        private LanguageElement AddNullCheckingForInvokeIfNeed(ExtractMethodInfo lInfo, LanguageElement invoke) {
            if(_ExtractToTargetType == null || !_ExtractToTargetType.NullCheckShouldBeMovedOut)
                return invoke;
            LanguageElement copyNullChecks = _ExtractToTargetType.NullCheckForCallingSide;
            LanguageElement tse = copyNullChecks.FindChildByName("<PlaceHolder>");
            if(tse == null)
                return invoke;
            tse.Parent.ReplaceNode(tse, invoke);
            return copyNullChecks;
        }

        /// <summary>
        /// Builds the info for a statement range. Because &amp;&amp; binds tighter than ||, a
        /// return parameter is sought when functions are allowed and the selection has no returns,
        /// or whenever extracting to another type. Later steps edit the selection buffer, so they
        /// must precede SetupParameterLinks and SetCodeBody, and the call is built only after the
        /// body and return type are final.
        /// </summary>
        private ExtractMethodInfo BuildExtracMethodInfoForRange() {
            ExtractMethodInfo info = new ExtractMethodInfo();
            info.Options = this.Options;
            LanguageElementCollection qualifiedParams = null;
            info.ExtractedMethod = BuildExtractedMethod(_Target, _SelectionRange, out qualifiedParams);
            info.InvokeArguments = BuildInvokeArguments(info.ExtractedMethod.Parameters, qualifiedParams, _Target);
            Param returnParam = null;
            if(Options.AllowFunctions && !_Selection.HasReturnStatemens || _ExtractToTargetType != null) {
                returnParam = BuildReturnParameter(info, info.ExtractedMethod.Parameters);
                if(returnParam != null) {
                    info.ReturnParameter = returnParam;
                    RemoveParameter(info, returnParam);
                }
            }
            BuildReturnFlag(info);
            // Redeclarations for variables used after the selection go first on the calling side,
            // before the call that fills them.
            LanguageElementCollection codeLines = CorrectElements(info.ReturnParameter);
            info.CallingSide.AddRange(codeLines);
            for(int i = 0; i < codeLines.Count; i++)
                info.CallingSideBuilder.Append(CodeRush.Language.GenerateElement(codeLines[i]));
            Method newMethod = info.ExtractedMethod;
            returnParam = info.ReturnParameter;
            CorrectOutParameterDeclarations(info);
            RemoveUnneededDeclarations(newMethod, returnParam);
            AddDeclarationsForUninitializedVariables(info);
            ProcessReturnStatements(info);
            AddNameQualifierIfNedded(_Target as AccessSpecifiedElement, newMethod);
            SmartTextBuffer buffer = SetupParameterLinks(newMethod.Parameters);
            SetCodeBody(info, buffer.Text);
            AddReturnStatement(info);
            SuggestMethodName(info, returnParam);
            CorrectArrayType(info);
            AddGenericModifierIfNeeded(_Target, newMethod, _SelectionRange);
            BuildInvoke(info);
            BuildReturnCondition(info);
            BuildDefaultValuesForOutParams(info);
            BuildInvokeEndTag(info);
            BuildParameterNames(info);
            ProcessParameters(info);
            BuildMethodPrototype(info);
            SetStaticIdNeed(info);
            AddCallingSideBreakIfNeeded(info);
            AddTextCommands(info.ExtractedMethod);
            return info;
        }

        /// <summary>
        /// An async target gives an async method only when a selected top-level statement contains
        /// an await; otherwise the async flag is copied from the target.
        /// </summary>
        private void SetAsynchronousModifier(Method method, Method targetMethod) {
            if(method == null || targetMethod == null)
                return;
            if(!targetMethod.IsAsynchronous) {
                method.IsAsynchronous = targetMethod.IsAsynchronous;
                return;
            }
            bool hasAwait = false;
            foreach(LanguageElement node in targetMethod.Nodes) {
                if(this._SelectionRange.Contains(node.Range) && node.FindChildByElementType(LanguageElementType.AwaitExpression, true) != null) {
                    hasAwait = true;
                    break;
                }
            }
            method.IsAsynchronous = hasAwait;
        }

        /// <summary>
        /// C# does not let anonymous methods inside a struct use the instance, so a method
        /// extracted from one must be static.
        /// </summary>
        private bool MustBeStatic(LanguageElement target) {
            if(target is IAnonymousMethodExpression && target.GetParentTypeDeclaration() is Struct)
                return true;
            return false;
        }
        /// <summary>
        /// Makes the method static when required, or when the option asks for it, the target is not
        /// in a module, the selection can be static, and the extraction is not an instance method
        /// on another type.
        /// </summary>
        private void SetStaticIdNeed(ExtractMethodInfo info) {
            if(MustBeStatic(_Target)) {
                info.ExtractedMethod.IsStatic = true;
                return;
            }
            if(!Options.IsStaticMethod)
                return;
            if(_Target.Parent is Module)
                return;
            if(!SourceModelUtils.CheckCanBeStatic(_Target, this._SelectionRange))
                return;
            if(this._ExtractToTargetType != null && !this._ExtractToTargetType.NeedCreateStaticMethod)
                return;
            info.ExtractedMethod.IsStatic = true;
        }

        /// <summary>
        /// The expression is attached to the source tree while the info is built and detached in
        /// finally, even when building throws.
        /// </summary>
        private ExtractMethodInfo BuildExpressionEmInfo() {
            Expression expression = GetSelectedExpression();
            if(expression == null)
                return null;
            SourceUtils.AttachToSourceTree(expression);
            try {
                return BuildExtractMethodInfoForExpression(expression);
            }
            finally {
                SourceUtils.DetachFromSourceTree(expression);
            }
        }

        private ExtractMethodInfo BuildXmlLiteralEmInfo() {
            // Returns null when no XML literal is selected, so the range path is tried next.
            LanguageElement code = ExtractionUtils.GetSelectedXmlLiteral(_Target, _SelectionRange);
            if(code == null)
                return null;
            return BuildExtractMethodInfoForXmlLiteral(code as XmlLiteralExtraction);
        }

        private void SetInfoTargetSelection(ExtractMethodInfo info) {
            if(info == null)
                return;
            info.Target = _Target;
            info.SelectionRange = _SelectionRange;
        }

        static LanguageElement GetEmSmartPasteTarget(LanguageElement element) {
            if(element == null)
                return null;
            // The member whose code held the cut: where whole lines were cut the anchor stands
            // between its statements, and the node there is the member itself.
            return element.GetParentMethodOrAccessor();
        }

        /// <summary>
        /// The reparsed member takes the method type of the live one, which the text alone may not
        /// restore.
        /// </summary>
        static void PatchParsedTarget(LanguageElement parsed, LanguageElement link) {
            if(parsed == null || link == null)
                return;
            if((parsed is Method) && (link is Method)) {
                Method pm = (Method)parsed;
                Method lm = (Method)link;
                pm.MethodType = lm.MethodType;
            }
        }

        /// <summary>
        /// Parses the text as its own source file and returns the single top-level node when it is
        /// a method, property or accessor; anything else, or more than one node, gives null. The
        /// regions and directives are returned only on success.
        /// </summary>
        static LanguageElement ParseTargetCode(string languageID, string targetCode, out RegionDirective rootRegions,
            out CompilerDirective rootDirectives) {
            rootRegions = null;
            rootDirectives = null;
            LanguageElement parsedTarget = null;
            LanguageElement root = new SourceFile();
            RegionDirective rootRegion = new RegionDirective();
            TextStringCollection meta = new TextStringCollection();
            CompilerDirective rootDirective = new CompilerDirective();
            SourceStringReader sr = new SourceStringReader(targetCode, 1, 1);
            root = CodeRush.Language.GetParserFromLanguageID(languageID).Parse(root, rootRegion, meta, rootDirective, sr);
            if(root == null || root.NodeCount == 0)
                return null;
            if(root.NodeCount > 1)
                return null;
            parsedTarget = (LanguageElement)root.Nodes[0];
            if((!(parsedTarget is Method)) && (!(parsedTarget is Property)) && (!(parsedTarget is Accessor)))
                return null;
            rootRegions = rootRegion;
            rootDirectives = rootDirective;
            return parsedTarget;
        }

        public ExtractMethodInfo BuildExtractMethodInfo() {
            return BuildExtractMethodInfo(true);
        }
        /// <summary>
        /// Tries the expression, XML-literal and range paths in that order and returns the first
        /// non-null result with target and selection attached. Code-style visibility is applied
        /// unless the caller passes false.
        /// </summary>
        public ExtractMethodInfo BuildExtractMethodInfo(bool useCodeStyleVisibility) {
            ExtractMethodInfo info = BuildExpressionEmInfo();
            if(info != null) {
                SetInfoTargetSelection(info);
                if(useCodeStyleVisibility)
                    SetVisibility(info);
                return info;
            }
            info = BuildXmlLiteralEmInfo();
            if(info != null) {
                SetInfoTargetSelection(info);
                if(useCodeStyleVisibility)
                    SetVisibility(info);
                return info;
            }
            info = BuildExtracMethodInfoForRange();
            if(info != null) {
                SetInfoTargetSelection(info);
                if(useCodeStyleVisibility)
                    SetVisibility(info);
                return info;
            }
            return null;
        }

        public static string FormatParamName(string name) {
            return CodeRush.Strings.Get(STR_FormatParamName, name);
        }

        public static string FormatLocalName(string name) {
            return CodeRush.Strings.Get(STR_FormatLocalName, name);
        }

        /// <summary>
        /// Uses the static target, so the names come from the scope of the most recently
        /// constructed refactoring.
        /// </summary>
        public static string MakeUniqueName(string name) {
            return NamingHeuristics.MakeUniqueName(_Target, name);
        }

        public static bool IsAvailable(LanguageElement target, SourceRange range, string code) {
            if(!ExtractionUtils.SelectionCanBeExtracted(target, range, code, true))
                return false;
            return true;
        }
        
        public static bool IsAvailable(LanguageElement target, SourceRange range, string code, RegionDirective rootRegion, CompilerDirective rootDirectives) {
            if(!ExtractionUtils.SelectionCanBeExtracted(target, range, code, rootRegion, rootDirectives, true))
                return false;
            return true;
        }
        
        /// <summary>
        /// Builds a smart-paste expansion for the last IDE cut. It must come from the active
        /// document and the caret must be outside any member. The member at the cut's anchor is
        /// rebuilt with the cut text pasted back, reparsed, and the pasted range is treated as the
        /// selection.
        /// </summary>
        public static string GetSmartPasteSuggestion(ExtractMethodOptions options) {
            string htz = string.Empty;
            ClipboardEntry entry = CodeRush.Clipboard.LastEntry;
            if(!entry.FromIDE)
                return string.Empty;
            if(entry.Operation != ClipboardOperation.Cut)
                return string.Empty;
            SourcePoint anchor = entry.AnchorPoint;
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if(document != entry.Document)
                return string.Empty;
            if(CodeRush.Source.InsideMethodOrPropertyAccessor)
                return string.Empty;
            LanguageElement element = CodeRush.Source.GetNodeAt(entry.Anchor);
            if(element == null)
                return string.Empty;
            element = GetEmSmartPasteTarget(element);
            if(element == null)
                return string.Empty;
            LanguageElement parentElement = element.Parent;
            if(parentElement == null)
                return string.Empty;
            if(SourceModelUtils.IsTypeDeclaration(parentElement) && !CodeRush.Source.InsideClassInterfaceStructOrModule)
                return string.Empty;
            string oldName = element.Name;
            LanguageElement eee = element;
            string code = CodeRush.Documents.ActiveTextDocument.GetText(element.Range);
            string textualClipData = entry.Text;
            // The anchor is re-expressed relative to the member's start, and the end point comes
            // from the clipboard text's extent, so the range covers exactly the restored text.
            SourcePoint start = entry.AnchorPoint.ExtractFromDocument(element.Range.Start);
            SourcePoint end = ExtractionUtils.GetTextEndPoint(textualClipData, start);
            SourceRange range = new SourceRange(start, end);
            SmartTextBuffer buffer = new DevExpress.CodeRush.Core.SmartTextBuffer(code);
            buffer.PasteText(textualClipData, start);
            string targetCode = buffer.Text;
            RegionDirective rootRegion;
            CompilerDirective rootDirective;
            element = ParseTargetCode(entry.LanguageID, targetCode, out rootRegion, out rootDirective);
            if(element == null)
                return htz;
            PatchParsedTarget(element, eee);
            // The reparsed element keeps the live member's name when it has none or is an
            // accessor.
            if(element.Name == null || element is Accessor)
                element.Name = oldName;
            try {
                // The parsed element is parented under the live member's parent only while needed:
                // for the availability check and the build, but not during construction. The
                // finally block detaches it on every exit.
                element.SetParent(parentElement);
                string selection = DevExpress.CodeRush.Core.CodeRush.StrUtil.GetText(targetCode, range);
                if(!IsAvailable(element, range, selection, rootRegion, rootDirective))
                    return htz;
                element.SetParent(null);
                ExtractMethodRefactoring refactoring = new ExtractMethodRefactoring(options, targetCode, element, range);
                element.SetParent(parentElement);
                ExtractMethodInfo info = refactoring.BuildExtractMethodInfo();
                // A method whose code uses an anonymous type gives no suggestion.
                if(CodeRush.Source.ContainsAnonymousType(info.ExtractedMethod))
                    return htz;
                htz = EmExpansionBuilder.BuildSmartPasteExpansion(document, info, anchor);
            }
            finally {
                element.SetParent(null);
            }
            return htz;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public ExtractionToTypePreview ExtractionToTypePreview {
            get { return _ExtractionToTypePreview; }
        }
        /// <summary>
        /// Created with default options when none were given, so Options never returns null.
        /// </summary>
        public ExtractMethodOptions Options {
            get {
                if(_Options == null)
                    _Options = new ExtractMethodOptions();
                return _Options;
            }
        }

        /// <summary>
        /// Returns the namespaces found while scanning the whole target, or null before the scan
        /// exists.
        /// </summary>
        public MethodRange.UsedNamespaceList UsedNamespaces {
            get {
                if(_Method == null)
                    return null;
                return _Method.UsedNamespaces;
            }
        }
    }
}
