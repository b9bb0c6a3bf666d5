/*
 * Captures a parsed method (name, types, visibility, attributes, doc comment, generic and template
 * modifiers, parameters) as a snapshot, and then generates source for a new overload of it. The
 * constructor runs Initialize, which wraps each parameter in a ParamDeclaration. Callers then move
 * the active parameter and toggle selection through ChangeActiveParam, SetActiveParam and
 * InvertLastSelectableParameter, while RedrawParameters and InvalidateDrawingParameters paint them
 * in a TextView. GetExpansion turns the snapshot into code with ElementBuilder. Unselected
 * parameters stay in the new signature; selected ones become locals in the body, or are handled
 * through constructor chaining, before the call to the original method. GetMethodPrototype and the
 * XML comment drop selected parameters the same way.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using System.Windows.Forms;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_CreateOverload
{
	public class MethodDescription
	{
        /// <summary>
        /// GetExpansion emits this text as a snippet node just before the method whenever attribute
        /// sections were attached. Being public, it can be searched for in the generated text.
        /// </summary>
        public const string STR_MethodStartMarker = "<<:Method Start Marker:>>";

		/// <summary>
		/// Captured in Initialize. The Basic code range reads line lengths from this view.
		/// </summary>
		private TextView _ActiveView;
		/// <summary>
		/// Captured in Initialize. The empty C# code range reads the method's text from this
		/// document.
		/// </summary>
		private TextDocument _ActiveDocument;

        private string _LanguageID;
        /// <summary>
        /// Set once in the constructor: forInterface when the method's parent is an Interface,
        /// otherwise forMethod.
        /// </summary>
        private CreateOverloadMode _CreateMode;
		//Method data
        private MethodPrototype _Prototype;
        /// <summary>
        /// Clone of the enclosing template with the method node removed. When present, its Range
        /// replaces _Range, and AddTemplateModifier clones it again as the new method's parent.
        /// </summary>
        private TemplateModifier _Template;
        private string _MethodName;
        private string _MemberType;
        private TypeReferenceExpression _MemberTypeReference;
        private IElement _ReturnType;
        private Expression _NameQualifier;
        private MemberVisibility _Visibility;
        /// <summary>
        /// Copied onto the generated method so it keeps the original's implicit or explicit
        /// visibility.
        /// </summary>
        private bool _IsDefaultVisibility;
        /// <summary>
        /// Null unless the original doc comment contains a summary.
        /// </summary>
        private XmlDocComment _XmlDocComment;
        /// <summary>
        /// Stays null when the method has no attribute sections; AddAttributes then reports nothing
        /// added.
        /// </summary>
        private List<AttributeSection> _Attributes;
        private CallingConventionSpecifier _CallingConvention;
        private MethodTypeEnum _MethodType;
        private AccessSpecifiers _AccessSpecifiers;
        private ParamDeclarationCollection _ParamDeclarations;
        /// <summary>
        /// The declaration that navigation and ActiveParameterRange work from. It is null until a
        /// method with at least one parameter has been initialized.
        /// </summary>
        private ParamDeclaration _ActiveParameter;

		private bool _IsInModule;
		private bool _IsInInterface;
		/// <summary>
		/// True when the snapshot was taken from a prototype itself. In that case
		/// SaveMethodPrototype stores no separate prototype.
		/// </summary>
		private bool				_IsMethodPrototype = false;
        // Ranges
        private SourceRange _CodeRange;
		/// <summary>
		/// Full block range of the method, or the template's range when the method sits inside a
		/// template.
		/// </summary>
		private SourceRange _Range;
        // Generic modifier
        private GenericModifier _GenericModifier;
        private bool _IsConst;
        private bool _IsMemberFunctionConst;

        /// <summary>
        /// The collection is created before Initialize, which clears it. The static ParamsCounter
        /// is reset before Initialize builds the new ParamDeclaration objects, so the count shared
        /// by that class starts from zero for each description.
        /// </summary>
        public MethodDescription(Method method, string languageID)
        {
            _ParamDeclarations = new ParamDeclarationCollection();
            _CreateMode = GetCreateOverloadMode(method);
            _LanguageID = languageID;
            ParamDeclaration.ParamsCounter = 0;
            Initialize(method);
        }

        protected static string StoreInsertionPoint
        {
            get { return CodeRush.TextCommands.Format(@"StoreInsertionPoint"); }
        }
		
        /// <summary>
        /// Public, so a description can be re-pointed at another method. Declarations are cleared
        /// first, so repeated calls don't accumulate parameters. A null method only clears them and
        /// leaves every other field as it was. Steps depend on each other: the view and document
        /// are captured before DefineCodeRange uses them, _MethodType is set before
        /// DefineActiveParameter reads it, and DefineParamsDeclarations must run before
        /// DefineActiveParameter.
        /// </summary>
        public void Initialize(Method method)
		{
            _ParamDeclarations.Clear();
            if (method != null)
            {
                _ActiveView = CodeRush.TextViews.Active;
                _ActiveDocument = CodeRush.Documents.ActiveTextDocument;
                // Method data
                _MethodName = method.Name;
                _NameQualifier = GetNameQualifier(method);
                _MemberType = GetMemberType(method);
                _MemberTypeReference = GetMemberTypeReference(method);
                _ReturnType = GetReturnType(method);
                _MethodType = method.MethodType;
                _Visibility = method.Visibility;
                _IsDefaultVisibility = method.IsDefaultVisibility;
                _Range = method.GetFullBlockRange();
                _XmlDocComment = CopyMethodXmlComment(method);
                _IsMethodPrototype = method is MethodPrototype;
                _IsConst = method.IsConst;
                _IsMemberFunctionConst = method.IsMemberFunctionConst;
                _Template = GetTemplateModifier(method);
                _CallingConvention = method.CallingConvention;
                // A template wraps the method, so the range that matters for the whole declaration
                // is the template's.
                if (_Template != null)
                {
                    _Range = _Template.Range;
                }
                if (method.AttributeSectionsCount > 0)
                {
                    _Attributes = new List<AttributeSection>();
                    // Each section is cloned, so the snapshot does not hold the original tree's
                    // attribute nodes.
                    foreach (AttributeSection section in method.AttributeSections)
                    {
                        _Attributes.Add(section.Clone() as AttributeSection);
                    }
                }

                DefineGenericModifier(method);
                DefineParentFlags(method);
                DefineCodeRange(method);
                DefineAccessSpecifiers(method);
                DefineParamsDeclarations(method);
                DefineActiveParameter();
                SaveMethodPrototype(method);
            }
        }

        private CreateOverloadMode GetCreateOverloadMode(Method method)
        {
            if (method != null && method.Parent != null && method.Parent is Interface)
                return CreateOverloadMode.forInterface;
            return CreateOverloadMode.forMethod;
        }

        /// <summary>
        /// Used when the C# body has no child nodes, so there is no child range to use. The
        /// method's text is taken, and the brace points are made relative to the method start so
        /// they index into that text. The start moves one character past the opening brace and the
        /// end one character back from the closing brace's end; both are then mapped back to
        /// document coordinates. Example: for "void M() {}", '{' starts at index 9 and '}' ends at
        /// 11, giving 10 and 10, an empty range between the braces.
        /// </summary>
        private void DefineEmptyCSharpCodeRange(Method method)
        {
            SourceRange entireRange = method.Range;
            string code = _ActiveDocument.GetText(entireRange);
            SourcePoint startPoint = method.BlockStart.Start;
            SourcePoint endPoint = method.BlockEnd.End;
            startPoint = startPoint.ExtractFromDocument(entireRange.Start);
            endPoint = endPoint.ExtractFromDocument(entireRange.Start);
            int startIndex = CodeRush.StrUtil.ToIndex(code, startPoint);
            int endIndex = CodeRush.StrUtil.ToIndex(code, endPoint);
            startIndex++;
            endIndex--;
            startPoint = CodeRush.StrUtil.ToSourcePoint(code, startIndex);
            endPoint = CodeRush.StrUtil.ToSourcePoint(code, endIndex);
            startPoint = startPoint.RestoreToDocument(entireRange.Start);
            endPoint = endPoint.RestoreToDocument(entireRange.Start);
            _CodeRange = new SourceRange(startPoint,endPoint);  
        }

        /// <summary>
        /// A non-empty body spans from the first child's start to the last child's end, so
        /// whitespace inside the braces is excluded.
        /// </summary>
        private void DefineCSharpCodeRange(Method method)
        {
            if (method == null)
                return;
            if (method.NodeCount > 0)
            {
                SourcePoint startPoint = method.FirstChild.Range.Start;
                SourcePoint endPoint = method.LastChild.Range.End;
                _CodeRange = new SourceRange(startPoint, endPoint);            
            }
            else
                DefineEmptyCSharpCodeRange(method);
        }

        private void DefineBasicCodeRange(Method method)
        {
            SourceRange entireRange = method.Range;
            SourcePoint startPoint = new SourcePoint(method.Range.Start.Line + 1, 1);
            SourcePoint endPoint = new SourcePoint(method.Range.End.Line - 1, _ActiveView.LengthOfLine(method.Range.End.Line - 1) + 1);
            _CodeRange = new SourceRange(startPoint, endPoint);            
        }

        /// <summary>
        /// Only Basic and CSharp are handled; in any other language _CodeRange keeps whatever value
        /// it had.
        /// </summary>
        private void DefineCodeRange(Method method)
        {
            switch (CodeRush.Language.Active)
            {
                case @"Basic":
                    DefineBasicCodeRange(method);
                    break;
                case @"CSharp":
                    DefineCSharpCodeRange(method);
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// The last selectable parameter becomes active by default. With no parameters,
        /// _ActiveParameter is left untouched.
        /// </summary>
        private void DefineActiveParameter()
        {
            if (_ParamDeclarations.Count > 0)
                _ActiveParameter = GetLastSelectableDeclaration();
        }

		/// <summary>
		/// The clone is edited, not the original's specifiers. Override and sealed are cleared
		/// because the overload is a new member. An original override turns into the IsOverloads
		/// flag unless that flag was already set.
		/// </summary>
		private void DefineAccessSpecifiers(Method method)
		{
			_AccessSpecifiers = null;
			if (method == null || method.AccessSpecifiers == null)
				return;
			_AccessSpecifiers = method.AccessSpecifiers.Clone();
			_AccessSpecifiers.IsOverride = false;
			if (!_AccessSpecifiers.IsOverloads)
				_AccessSpecifiers.IsOverloads = method.IsOverride;
			_AccessSpecifiers.IsSealed = false;
		}

        /// <summary>
        /// Both flags are reset first, so a null method, or a method with no parent, counts as
        /// neither module nor interface.
        /// </summary>
        private void DefineParentFlags(Method method)
        {
            _IsInModule = false;
            _IsInInterface = false;
            if (method == null)
                return;
            // FogBugz 50758: Need to check for parent scope being null
            _IsInModule = method.Parent != null && method.Parent.ElementType == LanguageElementType.Namespace;
            _IsInInterface = method.Parent != null && method.Parent.ElementType == LanguageElementType.Interface;
        }
        
		/// <summary>
		/// Parameters that are not Param objects are skipped, so positions here can differ from
		/// method.Parameters. For an extension method, only the declaration at index 0 is flagged
		/// IsExtension. Each declaration receives this description as its owner.
		/// </summary>
		private void DefineParamsDeclarations(Method method)
		{
            bool isExtension = method.HasCharacteristics(MethodCharacteristics.Extension);
            for (int i = 0; i < method.ParameterCount; i++)
			{
				Param param = method.Parameters[i] as Param;
				if (param != null)
				{
					ParamDeclaration declaration = new ParamDeclaration(param, this);
                    declaration.IsExtension = isExtension && i == 0;
					_ParamDeclarations.Add(declaration);

				}
			}
		}

        /// <summary>
        /// The generic modifier is cloned, so the generated method gets its own copy of the type
        /// parameters.
        /// </summary>
        private void DefineGenericModifier(Method method)
        {
            _GenericModifier = null;
            if (method == null || method.GenericModifier == null)
                return;
            _GenericModifier = method.GenericModifier.Clone() as GenericModifier;
        }
  
        /// <summary>
        /// For a method that is not itself a prototype, finds its separate prototype declaration,
        /// converts it to a language element and stores a clone. Every failed lookup leaves
        /// _Prototype as it was, and GetMethodPrototype returns null while it is null.
        /// </summary>
        private void SaveMethodPrototype(Method method)
        {
            if (method == null || method is MethodPrototype)
                return;
            IMethodPrototypeElement protoProxy = ParserServices.SourceTreeResolver.FindPrototype(method);
            if (protoProxy == null)
                return;
            MethodPrototype prototype = LanguageElementRestorer.ConvertToLanguageElement(protoProxy) as MethodPrototype;
            if (prototype == null)
                return;
            _Prototype = prototype.Clone() as MethodPrototype;
        }

        /// <summary>
        /// Only a TemplateModifier parent counts. The parent is cloned, and the method is removed
        /// from the clone, so only the template header remains for wrapping the new method.
        /// </summary>
        private TemplateModifier GetTemplateModifier(Method method)
        {
            if (method == null)
                return null;
            if (!(method.Parent is TemplateModifier))
                return null;
            TemplateModifier template = method.Parent.Clone() as TemplateModifier;
            Method templateMethod = template.FindChildByElementType(LanguageElementType.Method) as Method;                        
            if (templateMethod != null)
                template.RemoveNode(templateMethod);            
            return template;
        }

		/// <summary>An ordinary method: the parsers tell one returning nothing (Void) from one returning a value (Function).</summary>
		private static bool IsMethod(MethodTypeEnum methodType)
		{
			return methodType == MethodTypeEnum.Method || methodType == MethodTypeEnum.Void || methodType == MethodTypeEnum.Function;
		}

		/// <summary>
		/// For ordinary methods with no member type, Basic gets "object" and other languages get an
		/// empty string. The else belongs to the inner language check, so an ordinary method that
		/// has a type, and any constructor or destructor, falls through to return the member type
		/// as is.
		/// </summary>
		private string GetMemberType(Method method)
		{
            const string Object = @"object";
            if (method == null)
                return string.Empty;
            if (IsMethod(method.MethodType))
                if (method.MemberType == null || method.MemberType == string.Empty)
                    if (CodeRush.Language.Active == @"Basic")
					    return Object;
                    else
                        return string.Empty;
            return method.MemberType;
        }
 
        /// <summary>
        /// Resolves the declared type to its declaration. ReturnTypeIsTask uses the result;
        /// constructors and untyped methods give null.
        /// </summary>
        private IElement GetReturnType(Method method)
        {
            // constructors have no return types
            if (method == null  || !IsMethod(method.MethodType) 
                                || method.MemberTypeReference == null) 
                return null;

			return ParserServices.SourceTreeResolver.ResolveExpression(method.MemberTypeReference);
		}

        /// <summary>
        /// Cloned so the generated method does not share the original's type reference node.
        /// </summary>
        private TypeReferenceExpression GetMemberTypeReference(Method method)
        {
            if (method == null || method.MemberTypeReference == null) 
                return null;
            return method.MemberTypeReference.Clone() as TypeReferenceExpression;
        }

		private Expression GetNameQualifier(Method method)
		{
			if (method == null || method.NameQualifier == null) 
				return null;
            return method.NameQualifier.Clone() as Expression;
		}

        /// <summary>
        /// Ordinary methods and destructors may select any parameter. For other method types, such
        /// as constructors, ref and out parameters are skipped, and the first declaration is
        /// returned if every one is ref or out. Requires at least one declaration, because index 0
        /// is read directly.
        /// </summary>
        private ParamDeclaration GetFirstSelectableDeclaration()
        {
            if (IsMethod(_MethodType) || _MethodType == MethodTypeEnum.Destructor)
                return _ParamDeclarations[0];
            for (int i = 0; i < _ParamDeclarations.Count; i++)
                if (_ParamDeclarations[i].Direction != ArgumentDirection.Ref
                    &&
                    _ParamDeclarations[i].Direction != ArgumentDirection.Out)
                    return _ParamDeclarations[i];
            return _ParamDeclarations[0];
        }

        /// <summary>
        /// Mirror of the first-selectable search, scanning from the end. Example: a constructor
        /// (int a, ref int b) returns a, while an ordinary method with the same parameters returns
        /// b. Requires at least one declaration.
        /// </summary>
        private ParamDeclaration GetLastSelectableDeclaration()
        {
            if (IsMethod(_MethodType) || _MethodType == MethodTypeEnum.Destructor)
                return _ParamDeclarations[_ParamDeclarations.Count - 1];
            for (int i = _ParamDeclarations.Count - 1; i >= 0; i--)
                if (_ParamDeclarations[i].Direction != ArgumentDirection.Ref
                    &&
                    _ParamDeclarations[i].Direction != ArgumentDirection.Out)
                    return _ParamDeclarations[i];
            return _ParamDeclarations[_ParamDeclarations.Count - 1];
        }

        /// <summary>
        /// Same rule as the two searches above, applied to a single Param.
        /// </summary>
        private bool ParamCanBeSelected(Param param)
        {
            if (IsMethod(_MethodType) || _MethodType == MethodTypeEnum.Destructor)
                return true;
            return !param.IsReferenceParam && !param.IsOutParam;
        }

        /// <summary>
        /// Copied only when a summary is present, so a comment without one produces no XML comment
        /// in the overload.
        /// </summary>
        private XmlDocComment CopyMethodXmlComment(Method method)
        {
            if (method == null || !SourceModelUtils.ContainsSummary(method.DocComment))
                return null;
            return method.DocComment.Clone() as XmlDocComment;
        }

        private void RemoveParamDeclarations()
        {
            _ParamDeclarations.Clear();
        }
        
        /// <summary>
        /// The binding check comes first, so Cancel can run when the range was never bound.
        /// </summary>
        private void RemoveBindings() 
        {
            if (_CodeRange.IsBoundToCode)
                 _CodeRange.RemoveBinding(); 
        }
  
        /// <summary>
        /// Strips only one trailing CRLF. Example: "abc\r\n" becomes "abc", and "abc\r\n\r\n"
        /// becomes "abc\r\n".
        /// </summary>
        private string ProcessExpansion(string expansion)
        {
            const string endChars = "\r\n";

            if (expansion.EndsWith(endChars))
            {
                int index = expansion.LastIndexOf(endChars);
                return expansion.Remove(index, endChars.Length);
            }
            return expansion;
        }

        /// <summary>
        /// Uses the language ID given at construction, not the active language that the code-range
        /// and member-type steps check.
        /// </summary>
        private ElementBuilder GetBuilder()
        {
            return CodeRush.Language.GetElementBuilder(_LanguageID);
        }

        /// <summary>
        /// Selected declarations, except a params array, become local variables in the overload's
        /// body. A comment returned by ToVariable is attached to its variable and is dropped when
        /// no variable was produced.
        /// </summary>
        private LanguageElementCollection VariablesFromDeclarations()
        {
            LanguageElementCollection variables = new LanguageElementCollection();
            if (_ParamDeclarations == null || _ParamDeclarations.Count == 0)
                return variables;
            for (int i = 0; i < _ParamDeclarations.Count; i++)
                if (_ParamDeclarations[i].IsSelected)
                    if (_ParamDeclarations[i].Direction != ArgumentDirection.ParamArray)
                    {
                        string paramComment;
                        Variable variable = _ParamDeclarations[i].ToVariable(out paramComment);
                        if (variable != null)
                            variables.Add(variable);
                        if (!string.IsNullOrEmpty(paramComment))
                        {
                            Comment comment = new Comment();
                            comment.Name = paramComment;
                            if (variable != null)
                                variable.AddCommentNode(comment);                           
                        }
                    }
            return variables;
        }

        /// <summary>
        /// Builds one argument per declaration, in declaration order, so the forwarded call follows
        /// the original parameter order. The only declaration left out is a selected params array,
        /// which also gets no local variable.
        /// </summary>
        private ExpressionCollection DirectionExpressionsFromDeclarations()
        {
            ExpressionCollection expressions = new ExpressionCollection();
            if (_ParamDeclarations == null || _ParamDeclarations.Count == 0)
                return expressions;
            for (int i = 0; i < _ParamDeclarations.Count; i++)
                if (!_ParamDeclarations[i].IsSelected || _ParamDeclarations[i].Parameter.Direction != ArgumentDirection.ParamArray)
                {
                    Expression expression = _ParamDeclarations[i].ToDirectionExpression();
                    if (expression != null)
                        expressions.Add(expression);
                }
            return expressions;
        }

        /// <summary>
        /// Every declaration is offered, with no selection filter; whichever declarations return
        /// null from ToConstructorArg are the ones left out of the chained call.
        /// </summary>
        private ExpressionCollection ConstructorArgsFromDeclarations()
        {
            ExpressionCollection expressions = new ExpressionCollection();
            if (_ParamDeclarations == null || _ParamDeclarations.Count == 0)
                return expressions;
            for (int i = 0; i < _ParamDeclarations.Count; i++)
            {
                Expression expression = _ParamDeclarations[i].ToConstructorArg();
                if (expression != null)
                    expressions.Add(expression);
            }
            return expressions;
        }

        private TypeReferenceExpression GetTypeArgumentFromTypeParameter(TypeParameter param)
        {
            if (param == null || param.Name == null || param.Name.Length == 0)
                return null;
            return new TypeReferenceExpression(param.Name);
        }

        /// <summary>
        /// Turns each type parameter name into a type argument, so a generic original M&lt;T, U&gt;
        /// is called as M&lt;T, U&gt;. Unnamed parameters are skipped.
        /// </summary>
        private TypeReferenceExpressionCollection GetTypeArgumentsFromGenericModifier()
        {
            TypeReferenceExpressionCollection arguments = new TypeReferenceExpressionCollection();
            if (_GenericModifier == null || _GenericModifier.TypeParameters == null || _GenericModifier.TypeParameters.Count == 0)
                return arguments;
            for (int i = 0; i < _GenericModifier.TypeParameters.Count; i++)
            {
                TypeReferenceExpression argument = GetTypeArgumentFromTypeParameter(_GenericModifier.TypeParameters[i]);
                if (argument != null)
                    arguments.Add(argument);
            }
            return arguments;
        }

        /// <summary>
        /// Each comment node is cloned before it is attached, and nodes that are not Comment
        /// objects are ignored.
        /// </summary>
        private void AddComments(Param param, NodeList comments)
        {
            if (param == null || comments == null)
                return;
            int count = comments.Count;
            for (int i = 0; i < count; i++)
            {
                Comment comment = comments[i] as Comment;
                if (comment != null)
                {
                    Comment newComment = comment.Clone() as Comment;
                    param.AddCommentNode(newComment);               
                }
            }
        }

        private void AddParameters(ElementBuilder builder, Method method)
        {
            AddParameters(builder, method, false);
        }

        /// <summary>
        /// Without useAllDeclarations, the signature keeps only unselected parameters; the selected
        /// ones become body locals instead. A cloned parameter with no name takes the declaration's
        /// name. It is added both to Parameters and as a detail node, then gets the declaration's
        /// attributes and comments.
        /// </summary>
        private void AddParameters(ElementBuilder builder, Method method, bool useAllDeclarations)
        {
            for (int i = 0; i < _ParamDeclarations.Count; i++)
                if (useAllDeclarations || !_ParamDeclarations[i].IsSelected)
                {
                    ParamDeclaration declaration = _ParamDeclarations[i];
                    Param param = declaration.Parameter.Clone() as Param;
                    if (param != null)
                    {
                        if (CodeRush.StrUtil.IsNullOrEmpty(param.Name))
                            param.Name = declaration.Name;
                        method.Parameters.Add(param);
                        method.AddDetailNode(param);
                        AddAttributes(builder, param, _ParamDeclarations[i].AttributeSections);
                        AddComments(param, _ParamDeclarations[i].Comments);
                    }
                }
        }

        private void AddVariables(Method method)
        {
            LanguageElementCollection variables = VariablesFromDeclarations();
            for (int i = 0; i < variables.Count; i++)
            {
                LanguageElement variable = variables[i];
                if (variable != null)
                    method.AddNode(variable);
            }
        }

        /// <summary>
        /// Appends the forwarded arguments to a MethodCall or a MethodCallExpression. Any other
        /// element gets no arguments.
        /// </summary>
        private void AddParametersToMethodInvoke(LanguageElement methodInvoke)
        {
            if (methodInvoke == null)
                return;
            ExpressionCollection arguments = DirectionExpressionsFromDeclarations();
            ExpressionCollection invokeArgs = null;
            if (methodInvoke is MethodCall)
                invokeArgs = (methodInvoke as MethodCall).Arguments;
            else
                if (methodInvoke is MethodCallExpression)
                    invokeArgs = (methodInvoke as MethodCallExpression).Arguments;
            if (invokeArgs == null)
                return;
            for (int i = 0; i < arguments.Count; i++)
                invokeArgs.Add(arguments[i]);
        }

        private MethodReferenceExpression GetMethodReference(LanguageElement methodInvoke)
        {
            MethodReferenceExpression methodRef = null;
            if (methodInvoke is MethodCall)
                methodRef = (methodInvoke as MethodCall).Qualifier as MethodReferenceExpression;
            else
                if (methodInvoke is MethodCallExpression)
                    methodRef = (methodInvoke as MethodCallExpression).Qualifier as MethodReferenceExpression;
            return methodRef;
        }

        /// <summary>
        /// Type arguments are set only when the generic modifier yields at least one named
        /// parameter, so non-generic calls keep no empty argument list.
        /// </summary>
        private void AddTypeArgumentsToMethodInvoke(LanguageElement methodInvoke)
        {
            if (methodInvoke == null)
                return;
            MethodReferenceExpression methodRef = GetMethodReference(methodInvoke);
            if (methodRef == null)
                return;
            TypeReferenceExpressionCollection typeArguments = GetTypeArgumentsFromGenericModifier();
            if (typeArguments == null || typeArguments.Count == 0)
                return;
            methodRef.TypeArguments = typeArguments;
        }

        /// <summary>
        /// With no arguments nothing is chained. C++ gets a call to the constructor by name added
        /// as a node; other languages get a this(...) initializer.
        /// </summary>
        private void AddChainedConstructorArgs(Method method)
        {
            ExpressionCollection args = ConstructorArgsFromDeclarations();
            if (args == null || args.Count == 0)
                return;
            ElementBuilder builder = GetBuilder();
            if (builder == null)
                return;
            if (CodeRush.Language.IsCPlusPlus)
                builder.AddNode(method, GetConstructorInvoke(args));
            else
                builder.AddThisConstructorInitializer(method, args);
        }

        private LanguageElement GetConstructorInvoke(ExpressionCollection args)
        {
            MethodReferenceExpression methodRef = new MethodReferenceExpression(_MethodName, SourceRange.Empty);
            MethodCall methodCall = new MethodCall();
            methodCall.Qualifier = methodRef;
            if (args == null)
                return methodCall;
            for (int i = 0; i < args.Count; i++)
                methodCall.Arguments.Add(args[i]);            
            return methodCall;
        }

        /// <summary>
        /// An ordinary non-void method is invoked as an expression, so it can be returned or
        /// awaited. Void methods, constructors and destructors get a MethodCall statement.
        /// </summary>
        private LanguageElement GetMethodInvoke(bool isVoidMethod)
        {
            MethodReferenceExpression methodRef = new MethodReferenceExpression(_MethodName, SourceRange.Empty);
            LanguageElement methodInvoke;
            if(IsMethod(_MethodType) && !isVoidMethod)
                methodInvoke = new MethodCallExpression(methodRef);
            else
                 methodInvoke = new MethodCall {Qualifier = methodRef};
            AddParametersToMethodInvoke(methodInvoke);
            AddTypeArgumentsToMethodInvoke(methodInvoke);
            return methodInvoke;
        }

        private LanguageElement GetMethodInvoke()
        {
            return GetMethodInvoke(false);
        }

        private Return ReturnStatementFromExpression(Expression expression)
        {
            if (expression == null)
                return null;
            return new Return() {Expression = expression};
        }

        /// <summary>
        /// Destructors and Void-typed methods are void at once. Otherwise the member type is
        /// resolved, and only System.Void from a referenced assembly counts; an unresolved type
        /// counts as non-void.
        /// </summary>
        private bool IsVoidMethod(Method method)
        {
            if (method.MethodType == MethodTypeEnum.Destructor || method.MethodType == MethodTypeEnum.Void)
                return true;
            TypeReferenceExpression typeReference = method.MemberTypeReference;
            if (typeReference == null)
                return false;
            ITypeElement type = typeReference.Resolve(new SourceTreeResolver()) as ITypeElement;
            if (type == null)
                return false;
            if (type.InReferencedAssembly && type.FullName == @"System.Void")
                return true;
            return false;
        }

        /// <summary>
        /// An exact full-name match with the non-generic Task; a null or unresolved return type
        /// gives false.
        /// </summary>
        private bool ReturnTypeIsTask()
        {
            ITypeElement type = _ReturnType as ITypeElement;
            if (type == null)
                return false;
            return type.FullName == @"System.Threading.Tasks.Task";
        }

        /// <summary>
        /// Traced cases for an ordinary method: synchronous non-void gives "return M(args)"; async
        /// with a Task return gives "await M(args);" as a statement; any other async method gives
        /// "return await M(args)". An invoke that is not an Expression is added unchanged, as is
        /// every invoke for a non-ordinary method type.
        /// </summary>
        private void AddMethodInvoke(Method method)
        {
            bool isVoid = IsVoidMethod(method);
            LanguageElement invokeCode = GetMethodInvoke(isVoid);
            if (IsMethod(_MethodType))
            {                
                Expression expression = invokeCode as Expression;
                if (expression != null)
                {
                    bool useReturn = true;
                    if (method.IsAsynchronous)
                    {
                        expression = new AwaitExpression(expression);
                        if (ReturnTypeIsTask())
                        {
                            invokeCode = new Statement() {SourceExpression = expression};
                            useReturn = false; // Task methods cannot return a result
                        }
                    }
                    if (useReturn)
                    {
                        Return returnStatement = ReturnStatementFromExpression(expression);
                        if (returnStatement != null)
                            invokeCode = returnStatement;
                    }
                }
            }
            method.AddNode(invokeCode);
        }

		/// <summary>
		/// Rebuilds the signature from the snapshot. IsConstructor is derived from the stored
		/// method type, and the generic modifier is applied only when one exists.
		/// </summary>
		private Method CreateMethod()
		{
			Method method = new Method(_MemberType, _MethodName);
			method.NameQualifier = _NameQualifier;
			method.Visibility = _Visibility;
            method.IsDefaultVisibility = _IsDefaultVisibility;
            method.IsConstructor = _MethodType == MethodTypeEnum.Constructor;
			method.MethodType = _MethodType;
            method.MemberTypeReference = _MemberTypeReference;
            method.IsConst = _IsConst;
            method.IsMemberFunctionConst = _IsMemberFunctionConst;
            method.CallingConvention = _CallingConvention;
			method.AccessSpecifiers = _AccessSpecifiers;
            if (_GenericModifier != null)
                method.SetGenericModifier(_GenericModifier);
            return method;
		}

        /// <summary>
        /// Parameters are added before the body, and the body depends on the method type.
        /// Constructors only chain to the original; interface members get no body; all others get
        /// the locals followed by the forwarding call.
        /// </summary>
        private Method GetMethod(ElementBuilder builder, bool useAllDeclarations)
        {
            Method method = CreateMethod();
            AddParameters(builder, method, useAllDeclarations);
            if (method.IsConstructor)
                AddChainedConstructorArgs(method);
            else
            {
                if (!_IsInInterface)
                {
                    AddVariables(method);
                    AddMethodInvoke(method);
                }
            }
            return method;
        }

        /// <summary>
        /// Each expansion gets a fresh clone of the template, added at the root and returned as the
        /// parent for the method. Without a template, parent stays null, so the method is added at
        /// the root.
        /// </summary>
        private void AddTemplateModifier(ElementBuilder builder, ref LanguageElement parent)
        {
            if (builder == null || _Template == null)
                return;
            TemplateModifier template = _Template.Clone() as TemplateModifier;
            builder.AddNode(null, template);
            parent = template;
        }

        /// <summary>
        /// Returns whether any section was attached; GetExpansion uses the result to decide whether
        /// to emit the start marker.
        /// </summary>
        private bool AddAttributes(ElementBuilder builder, Member member, List<AttributeSection> sections)
        {
            if (builder == null || member == null || sections == null || sections.Count == 0)
                return false;
            for (int i = 0; i < sections.Count; i++)
                member.AddAttributeSection(sections[i]);
            return true;
        }

		private void AddMethod(ElementBuilder builder, LanguageElement methodScope, Method method)
		{
			if (builder == null || method == null)
				return;
            builder.AddNode(methodScope, method);
        }

        /// <summary>
        /// True when any attribute's value equals the given text. Called with a parameter name, it
        /// matches elements such as &lt;param name="x"&gt;.
        /// </summary>
        private bool ContanesAttribute(XmlElement element, string attributeValue)
        {
            if (element == null || attributeValue == null)
                return false;
            for (int i = 0; i < element.XmlAttributes.Count; i++)
            {
                XmlAttribute attr = element.XmlAttributes[i] as XmlAttribute;
                if (attr != null && attr.Value == attributeValue)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Searches depth-first and removes only the first matching param element, so each call
        /// removes at most one entry.
        /// </summary>
        private bool RemoveXmlParam(LanguageElement element, string paramName)
        {
            if (element == null)
                return false;
            NodeList nodes = element.Nodes;
            if (nodes == null || nodes.Count == 0)
                return false;
            for (int i = 0; i < nodes.Count; i++)
                if (nodes[i] is XmlElement)
                {
                    XmlElement xmlElement = nodes[i] as XmlElement;
                    if (xmlElement.XmlElementType == XmlElementType.Param && ContanesAttribute(xmlElement, paramName))
                    {
                        element.RemoveNode(xmlElement);
                        return true;
                    }
                    if (RemoveXmlParam(xmlElement, paramName))
                        return true;
                }
            return false;
        }

        private void ExcludeParamFromComment(XmlDocComment xmlDocComment, ParamDeclaration declaration)
        {
            if (xmlDocComment == null || declaration == null || xmlDocComment.NodeCount == 0)
                return;
            RemoveXmlParam(xmlDocComment, declaration.Name);
        }

        /// <summary>
        /// Works on a clone, so the stored comment keeps every param entry for later expansions. A
        /// method with no parameters gets no comment at all, even when it has a summary. Each
        /// selected parameter's entry is removed.
        /// </summary>
        private XmlDocComment GetXmlComment()
        {
            if (_XmlDocComment == null || _ParamDeclarations == null || _ParamDeclarations.Count == 0)
                return null;
            XmlDocComment newComment = _XmlDocComment.Clone() as XmlDocComment;
            for (int i = 0; i < _ParamDeclarations.Count; i++)
                if (_ParamDeclarations[i].IsSelected)
                    ExcludeParamFromComment(newComment, _ParamDeclarations[i]);
            // FogBugz 52346: Need to eliminate an empty range for the comment
            if (newComment.NodeCount > 0)
                return newComment;
            return null;
        }
        
		/// <summary>
		/// Updates declaration ranges by position, and only when the method's parameter count
		/// equals the declaration count; any mismatch leaves every range unchanged.
		/// </summary>
		public void RefreshParamRanges(Method method)
		{
			if (method == null || method.Parameters.Count != _ParamDeclarations.Count)
				return;
            for (int i = 0; i < method.Parameters.Count; i++)
			{
                Param param = method.Parameters[i] as Param;
                if (param!=null)
				    _ParamDeclarations[i].CorrectRange(param);
			}
		}

		/// <summary>
		/// Constructors move through the inner-param variants of the collection's navigation, and
		/// other method types use GetNext and GetPrev. Directions other than Next and Prev are
		/// ignored.
		/// </summary>
		public void ChangeActiveParam(MoveDirection direction)
		{
			if (_ParamDeclarations.Count == 0)
				return;
			switch (direction)
			{
				case MoveDirection.Next:
					if (_MethodType != MethodTypeEnum.Constructor)
						_ActiveParameter = _ParamDeclarations.GetNext(_ActiveParameter, true);
					else
						_ActiveParameter = _ParamDeclarations.GetNextInnerParam(_ActiveParameter, true);
					break;
				case MoveDirection.Prev:
					if (_MethodType != MethodTypeEnum.Constructor)
						_ActiveParameter = _ParamDeclarations.GetPrev(_ActiveParameter, true);
					else
						_ActiveParameter = _ParamDeclarations.GetPrevInnerParam(_ActiveParameter, true);
					break;
			}
        }

        /// <summary>
        /// Out-of-range indexes are ignored, and the current active parameter is kept.
        /// </summary>
        public void SetActiveParam(int paramNumber)
		{
            if (_ParamDeclarations.Count == 0 || paramNumber < 0 || paramNumber >= _ParamDeclarations.Count)
                return;
            _ActiveParameter = _ParamDeclarations[paramNumber];
        }

		public void RedrawParameters(TextView textView)
		{
            foreach (ParamDeclaration declaration in _ParamDeclarations)
                    declaration.Draw(textView);
        }

		public void InvalidateDrawingParameters(TextView textView)
		{
            foreach (ParamDeclaration declaration in _ParamDeclarations)
                declaration.Invalidate(textView);
        }

		/// <summary>
		/// Toggles the selection of the last selectable declaration. It relies on at least one
		/// declaration existing, since the search indexes into the collection.
		/// </summary>
		public void InvertLastSelectableParameter()
		{
            ParamDeclaration declaration = GetLastSelectableDeclaration();
            if (declaration == null)
                return;
            declaration.InvertSelection();
        }

		public string GetExpansion()
		{
			return GetExpansion(false);
		}

        private void AddSnippet(ElementBuilder builder, string text)
        {
            builder.AddNode(null, new SnippetExpression(text));            
        }

		/// <summary>
		/// Builds the root nodes in this order: the doc comment, the template clone, the start
		/// marker (only when attributes were attached), and then the method, under the template
		/// when there is one. For interface members, the method is given an Interface parent before
		/// code generation.
		/// </summary>
		public string GetExpansion(bool useAllDeclarations)
		{
            ElementBuilder builder = GetBuilder();
            XmlDocComment xmlDocComment = GetXmlComment();
            Method method = GetMethod(builder, useAllDeclarations);
            AddXmlDocComment(builder, xmlDocComment, method);
            LanguageElement templateParent = null;
            AddTemplateModifier(builder, ref templateParent);
            bool hasAttributeSection = AddAttributes(builder, method, _Attributes);
            if (hasAttributeSection)
                AddSnippet(builder, STR_MethodStartMarker);
            AddMethod(builder, templateParent, method);
            if (_IsInInterface)
            {
                Interface fakeInterface = new Interface();
                method.SetParent(fakeInterface);
            }
            return builder.GenerateCode(_LanguageID);
        }

        private void AddXmlDocComment(ElementBuilder builder, XmlDocComment xmlDocComment, Method method)
        {
            if (method == null || xmlDocComment == null)
                return;
            builder.AddNode(null, xmlDocComment);
        }

        /// <summary>
        /// Works on a clone of the stored prototype and removes the parameters whose names match a
        /// selected declaration; a name that matches no declaration is kept. The loop runs
        /// backwards, so removing a parameter does not shift the ones not yet visited.
        /// </summary>
        public MethodPrototype GetMethodPrototype()
        {
            if (_Prototype == null)
                return null;
            MethodPrototype prototype = _Prototype.Clone() as MethodPrototype;
            for (int i = prototype.ParameterCount - 1; i >= 0; i--)
            {
                Param param = prototype.Parameters[i] as Param;
                if (param != null)
                {
                    int index = _ParamDeclarations.Find(param.Name);
                    if (index >= 0 && _ParamDeclarations[index].IsSelected)
                        prototype.RemoveDetailNode(param);
                }
            }
            return prototype;
        }

		/// <summary>
		/// Removes the code-range binding and then clears the declarations; the other snapshot
		/// fields are left as they are.
		/// </summary>
		public void Cancel()
		{
			RemoveBindings();
			RemoveParamDeclarations();
		}

        public MethodTypeEnum MethodType
        {
            get { return _MethodType; }
        }

        /// <summary>
        /// Replacing the collection does not change _ActiveParameter, which may then refer to a
        /// declaration outside the new collection.
        /// </summary>
        public ParamDeclarationCollection ParamDeclarations
        {
            get { return _ParamDeclarations; }
            set
            {
                if (_ParamDeclarations == value)
                    return;
                _ParamDeclarations = value;
            }
        }

        public ParamDeclaration ActiveParameter
        {
            get { return _ActiveParameter; }
            set
            {
                if (_ActiveParameter == value)
                    return;
                _ActiveParameter = value;
            }
        }

		/// <summary>
		/// SourceRange.Empty when no parameter is active; otherwise the active declaration's text
		/// range.
		/// </summary>
		public SourceRange ActiveParameterRange
		{
            get
            {
                if ( ActiveParameter == null )
				    return SourceRange.Empty;
                return _ActiveParameter.TextRange;
			}
		}

        public SourceRange Range
		{
            get { return _Range; }
        }

	}

}
