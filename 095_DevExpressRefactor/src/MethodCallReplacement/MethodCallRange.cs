/*
 * Captures one call-like element (a method call, call expression, object creation, constructor
 * initializer or element reference) together with everything a call-rewriting refactoring needs to
 * regenerate the text around it. The constructor works out a paste range, copies that text into a
 * SmartTextBuffer, and then creates text references into the buffer for the call, the fully
 * qualified call, the arguments and the assigned expression. Each reference is rebased so that it
 * is relative to the paste range start. A range built with a parent reuses the parent's paste
 * range, buffer and string collections, so text written for a nested call lands in the same
 * buffer. Later callers mark shared calls, merge child collections, compute paste points, and run
 * signature, to-property or to-parameter transformations, first on the ranges in MethodCallRanges
 * and then on this range.
 */
namespace DevExpress.Refactor.MethodCallReplacement {
	using System;
	using System.Collections;
	using System.Collections.Specialized;
	using DevExpress.CodeRush.StructuralParser;
	using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
	using DevExpress.CodeRush.Core;
	using DevExpress.CodeRush.PlugInCore;
	using DevExpress.CodeRush.Diagnostics.General;

	/// <summary>
	/// Root ranges own their buffer, edit points and collections, while nested ranges borrow them
	/// from ParentMethodCallRange. Because of this, most members behave differently depending on
	/// whether a parent was supplied.
	/// </summary>
	public class MethodCallRange {
		private LanguageElement _Element;
		private SourceFile _SourceFile;
		private TextDocument _Document;
		private string _LanguageID;
		private SmartTextBuffer _TextBuffer;
		private EditPoint _StartPos;
		private EditPoint _EndPos;
		/// <summary>
		/// Document span whose text is copied into _TextBuffer. Every TextReference in this class
		/// is relative to its start. When _Document is set, the span is kept in step with _StartPos
		/// and _EndPos.
		/// </summary>
		private SourceRange _PasteRange;
		private ArrayList _Arguments;
		private MethodCallCollection _ParentCollection;
		private MethodCallRange _ParentMethodCallRange;
		/// <summary>
		/// Child ranges that the recursive transformation methods visit before handling this range.
		/// The list starts empty here and is filled by callers.
		/// </summary>
		private ArrayList _MethodCallRanges;
		private TextReference _CallReference;
		private TextReference _TotalCallReference;
		private TextReference _ArgumentsReference;
		private TextReference _ExpressionReference;
		private string _Name;
		private LanguageElementType _ElementType;
		private string _SourceName;
		private InitializerTarget _InitializerTarget;
		private CommentCollection _AttachedComments;
		private LanguageElementType _QualifierType;
		/// <summary>
		/// Generated source text for the declarators before and after this one in a multi-variable
		/// declaration. Only root ranges fill these; nested ranges read them from the parent
		/// through the properties.
		/// </summary>
		private string[] _PrevDeclarationsInList;
		private string[] _NextDeclaratonsInList;
		private bool _StartsInNewMethod;
		private bool _IsObjectCreationExpression;
		private bool _IsConstructorInitializer;
		private bool _IsExpression;
		private bool _InDetailNodesStatement;
		private bool _InAssignment;
		private bool _InVariableDeclaration;
		private bool _InVariableDeclarationList;
		private bool _InSingleLineIfStatement;
		private bool _IsExtensionMethod;
		/// <summary>
		/// Zero-based position of this declarator in its declaration list. It stays 0 when the
		/// element is not in a list, and it is the key CombineWithCurrentExpressions uses to match
		/// children to slots in _CurrentExpressions.
		/// </summary>
		private int _IndexInDeclarationList;

		private string _VariableName;
		private string _VariableType;
		private TypeReferenceExpression _VariableTypeReference;
		private string _NewVariableName;

		private string _NewMethodName;

		private string _MemberType;
		private TypeReferenceExpression _MemberTypeReference;
		private Expression _DefaultReturnExpression;
		private TypeReferenceExpressionCollection _TypeArguments;

		private ILinkedIdentifierList _NameLinkList;
		/// <summary>
		/// When set, DefineSignaturePastePoints reparses the changed source before it looks up
		/// elements at the paste range start.
		/// </summary>
		private bool _ParseBeforeGettingOfPastePoints = false;

		/// <summary>
		/// These three collections are created only by root ranges and shared by reference with
		/// every nested range. An addition made through a child is therefore visible on the root.
		/// </summary>
		private StringCollection _NewVariables;
		private StringCollection _BaseExpressions;
		private StringCollection _CurrentExpressions;

		private SourcePoint _NewVariablesPoint;
		private SourcePoint _BaseExpressionsPoint;

		private bool _HasNativeCompileOptions;
		/// <summary>
		/// Placeholder written into the buffer in place of a common call by MarkCommonMethodCalls.
		/// CombineWithCurrentExpressions later swaps it for the new variable name.
		/// </summary>
		private static string STR_MethodCallLabel = "«MethodCallLabel»";

		/// <summary>
		/// The call order matters. _ParentMethodCallRange must be set before GetPasteRange, and the
		/// paste range before GetTextBuffer, because every Define* step that creates a reference
		/// rebases onto _PasteRange.Start and uses _TextBuffer. Arguments are wrapped only after
		/// the paste points exist, since each ArgumentRange receives this object.
		/// </summary>
		public MethodCallRange(MethodCallCollection collection, MethodCallRange parentMethodCallRange, LanguageElement element) {
			_Element = element;
			_MethodCallRanges = new ArrayList();
			_ParentCollection = collection;
			_ParentMethodCallRange = parentMethodCallRange;
			_Document = element.Document as TextDocument;
			_SourceFile = SourceModelUtils.GetSourceFileProxy(element);
			_PasteRange = GetPasteRange(element);
			_TextBuffer = GetTextBuffer();
			_LanguageID = CodeRush.Language.GetLanguageID(element);
			// If the element's own language cannot be determined, the active language is used
			// instead.
			if (CodeRush.StrUtil.IsNullOrEmpty(_LanguageID))
				_LanguageID = CodeRush.Language.Active;
			_Name = element.Name;
			_ElementType = element.ElementType;
			_StartsInNewMethod = false;
			_ParseBeforeGettingOfPastePoints = false;
			_NewVariableName = string.Empty;
			_NewMethodName = _Name;
			_IsObjectCreationExpression = element is ObjectCreationExpression;
			_IsConstructorInitializer = element is ConstructorInitializer;
			_InitializerTarget = InitializerTarget.None;
			if(_IsConstructorInitializer)
				_InitializerTarget = ((ConstructorInitializer)element).Target;
			_IsExtensionMethod = collection.IsExtensionMethod;
			// The flag is false when the element belongs to no project.
			_HasNativeCompileOptions = element.Project != null && element.Project.HasNativeCompileOptions;
			CreatePastePoints(_PasteRange);
			DefineArguments(element);
			DefineMemberType(element);
			DefineTypeArguments(element);
			DefineExpressionFlag(element);
			DefineAssignmentParameters(element);
			DefineVariableParameters(element);
			DefineSingleLineIfStatementFlag(element);
			DefineCallReference(element);
			DefineTotalCallReference(element);
			DefineArgumentsReference(element);
			DefineQualifierParameters(element);
			DefineAttachedComments(element as CodeElement);
			DefineNewVariablesCollection();
			DefineBaseExpressionsCollection();
			DefineCurrentExpressionsCollection();
			DefineNameLinkList(element);

		}
		#region Text
		/// <summary>
		/// Fallback used when the file is not open as a TextDocument. It reads the whole file from
		/// disk and cuts out the range. The result is empty when the file is null or does not exist
		/// on disk.
		/// </summary>
		private string GetText(SourceFile file, SourceRange range) {
			if(file == null)
				return string.Empty;
			string path = file.Name;
			if(!System.IO.File.Exists(path))
				return string.Empty;
			string result = string.Empty;
			using(System.IO.StreamReader reader = new System.IO.StreamReader(path)) {
				string code = reader.ReadToEnd();
				result = CodeRush.StrUtil.GetText(code, range);
			}
			return result;
		}
		/// <summary>
		/// Prefers the live document text, which can include unsaved edits, over the copy on disk.
		/// </summary>
		private string GetText(SourceRange range) {
			if(_Document != null)
				return _Document.GetText(range);
			else
				return GetText(_SourceFile, range);
		}
		#endregion
		/// <summary>
		/// Creates a new resolver on each call, with elements from referenced assemblies cached.
		/// </summary>
		public static SourceTreeResolver GetResolver() {
			SourceTreeResolverOptions options = new SourceTreeResolverOptions();
			options.CacheElementsFromAssemblies = true;
			return new SourceTreeResolver(options, CodeRush.Language);
		}
		/// <summary>
		/// Chooses how much text the rewrite will replace. A nested range reuses its parent's span.
		/// A statement-level MethodCall, an element with no parent, or an initializer inside a
		/// multi-declarator list keeps only its own range, so sibling declarators stay intact. When
		/// the element is the right side of an assignment, the initializer of an
		/// InitializedVariable, or the child of a CallStatement, the span widens to the whole
		/// parent. For example, for Foo(1) in x = Foo(1) the paste range covers x = Foo(1).
		/// </summary>
		private SourceRange GetPasteRange(LanguageElement element) {
			if(element == null)
				return SourceRange.Empty;
			if(_ParentMethodCallRange != null)
				return _ParentMethodCallRange.PasteRange;
			SourceRange result = new SourceRange(element.Range.Start, element.Range.End);
			if((element is MethodCall) || (element.Parent == null))
				return result;
			// GetParent searches ancestors, so this matches the element anywhere inside a listed
			// declarator, not only as its direct initializer.
			Variable var = element.GetParent(LanguageElementType.InitializedVariable) as Variable;
			if((var != null) && var.IsInDeclarationList)
				return result;
			if(element.Parent != null) {
				if(((element.Parent is Assignment) && ((element.Parent as Assignment).Expression == element)) ||
					((element.Parent is InitializedVariable) && ((element.Parent as InitializedVariable).Expression == element)) ||
					(element.Parent is CallStatement))
					return new SourceRange(element.Parent.Range.Start, element.Parent.Range.End);
			}
			return new SourceRange(element.Range.Start, element.Range.End);
		}
		/// <summary>
		/// Nested ranges share the parent's buffer, so markers and references from all levels live
		/// in one text. The result is null when there is no paste range.
		/// </summary>
		private SmartTextBuffer GetTextBuffer() {
			if(_ParentMethodCallRange != null)
				return _ParentMethodCallRange.TextBuffer;
			if(_PasteRange == SourceRange.Empty)
				return null;
			string text = GetText(_PasteRange);
			return new SmartTextBuffer(text);
		}

		#region Qualifier
		/// <summary>
		/// Returns the expression to the left of the called member. For an object creation this is
		/// the created type itself, and for a call it is the qualifier of its method reference. The
		/// result is null for other element kinds or when a call has no method reference qualifier.
		/// </summary>
		private Expression GetQualifier(LanguageElement element) {
			if (element is ObjectCreationExpression)
				return ((ObjectCreationExpression)element).ObjectType;
			else if ((element is MethodCall) || (element is MethodCallExpression)) {
				MethodReferenceExpression mre = null;
				if (element is MethodCall)
					mre = ((MethodCall)element).Qualifier as MethodReferenceExpression;
				if (element is MethodCallExpression)
					mre = ((MethodCallExpression)element).Qualifier as MethodReferenceExpression;
				if (mre != null)
					return mre.Qualifier;
			}
			else if (element is ElementReferenceExpression)
				return ((ElementReferenceExpression)element).Qualifier;
			return null;
		}
		/// <summary>
		/// With no qualifier, _QualifierType stays the element's own type and _SourceName stays
		/// null. Otherwise the qualifier's text is read from the buffer, so it reflects the buffer
		/// rather than the tree's naming.
		/// </summary>
		private void DefineQualifierParameters(LanguageElement element) {
			_QualifierType = element.ElementType;
			Expression qualifier = GetQualifier(element);
			if (qualifier == null)
				return;
			SourceRange sr = qualifier.Range.ExtractFromDocument(_PasteRange.Start);
			_SourceName = _TextBuffer.GetText(sr);
			_QualifierType = qualifier.ElementType;
		}
		#endregion

		#region References
		/// <summary>
		/// Builds the reference that MarkCommonMethodCalls later replaces with the marker. For an
		/// object creation, the span starts after the type's qualifier and the language's type
		/// access operator and runs to the end of the creation. For example, in new NS.Foo(1) it
		/// starts at Foo. For calls and element references, the span starts at the qualifier's name
		/// range, not its full range. No reference is created when the paste range is empty or the
		/// element kind is not handled.
		/// </summary>
		private void DefineCallReference(LanguageElement element) {
			_CallReference = null;
			if (_PasteRange.IsEmpty)
				return;
			SourceRange range = SourceRange.Empty;
			if (element is ObjectCreationExpression) {
				ObjectCreationExpression oce = element as ObjectCreationExpression;
				TypeReferenceExpression tre = oce.ObjectType;
				Expression qualifier = tre.Qualifier;
				int offset = ParserServices.LanguageService.TypeAccessOperator.Length;
				SourcePoint start = qualifier == null ?
					tre.Range.Start : qualifier.NameRange.End.OffsetPoint(0, offset);
				range = new SourceRange(start, oce.Range.End);
			}
			else if (element is ConstructorInitializer) {
				ConstructorInitializer ci = element as ConstructorInitializer;
				range = new SourceRange(ci.Range.Start, ci.Range.End);
			}
			else if ((element is MethodCall) || (element is MethodCallExpression) || (element is ElementReferenceExpression)) {
				IHasQualifier hasQualifier = element as IHasQualifier;
				Expression qualifier = hasQualifier.Qualifier;
				SourcePoint start = qualifier != null ? qualifier.NameRange.Start : element.Range.Start;
				range = new SourceRange(start, element.Range.End);
			}
			if (!range.IsEmpty) {
				_CallReference = _TextBuffer.CreateReference(range.ExtractFromDocument(_PasteRange.Start));
			}
		}
		/// <summary>
		/// Unlike CallReference, this span starts at the first element of the whole qualified chain
		/// as returned by GetStartElement. For an object creation it starts at the full type range.
		/// It stays null when either end cannot be found.
		/// </summary>
		private void DefineTotalCallReference(LanguageElement element) {
			_TotalCallReference = null;
			if (element == null)
				return;
			SourcePoint start = SourcePoint.Empty;
			SourcePoint end = SourcePoint.Empty;
			if (element is ObjectCreationExpression) {
				start = ((ObjectCreationExpression)element).ObjectType.Range.Start;
				end = element.Range.End;
			}
			else if (element is ConstructorInitializer) {
				start = element.Range.Start;
				end = element.Range.End;
			}
			else if ((element is MethodCall) || (element is MethodCallExpression) || (element is ElementReferenceExpression)) {
				LanguageElement startElement = QualifiedExpressionHelper.GetStartElement(element);
				if (startElement == null)
					return;
				start = startElement.Range.Start;
				end = element.Range.End;
			}
			if (start.IsEmpty || end.IsEmpty)
				return;
			SourceRange range = new SourceRange(start, end);
			range = range.ExtractFromDocument(_PasteRange.Start);
			_TotalCallReference = _TextBuffer.CreateReference(range);
		}
		/// <summary>
		/// Spans from the first argument's start to the last argument's end, separators included.
		/// There is no reference for calls with no arguments or for element references, because
		/// GetArguments gives null for those.
		/// </summary>
		private void DefineArgumentsReference(LanguageElement element) {
			_ArgumentsReference = null;
			if (element == null || _PasteRange.Start.IsEmpty)
				return;
			ExpressionCollection expressions = GetArguments(element);
			if (expressions == null || expressions.Count == 0)
				return;
			Expression firstExpr = expressions[0];
			Expression lastExpr = expressions[expressions.Count - 1];
			SourceRange range = new SourceRange(firstExpr.Range.Start, lastExpr.Range.End);
			SourcePoint start = _PasteRange.Start;
			range = range.ExtractFromDocument(start);
			_ArgumentsReference = _TextBuffer.CreateReference(range);
		}
		#endregion

		#region Arguments
		/// <summary>
		/// Returns an empty collection for a null element but null for element kinds that take no
		/// arguments. DefineArguments treats both as no arguments.
		/// </summary>
		private ExpressionCollection GetArguments(LanguageElement element) {
			ExpressionCollection empty = new ExpressionCollection();
			if (element == null)
				return empty;
			if (element is MethodCall)
				return ((MethodCall)element).Arguments;
			if (element is MethodCallExpression)
				return ((MethodCallExpression)element).Arguments;
			if (element is ObjectCreationExpression)
				return ((ObjectCreationExpression)element).Arguments;
			if (element is ConstructorInitializer)
				return ((ConstructorInitializer)element).Arguments;
			return null;
		}
		/// <summary>
		/// Wraps the arguments in call order. GetLastNumberedArgument and
		/// GetArgumentByDeclarationNumber depend on that order.
		/// </summary>
		private void DefineArguments(ExpressionCollection arguments) {
			_Arguments = new ArrayList();
			if (arguments == null)
				return;
			for (int i = 0; i < arguments.Count; i++) {
				Expression expr = arguments[i];
				ArgumentRange arg = new ArgumentRange(this, expr);
				_Arguments.Add(arg);
			}
		}
		private void DefineArguments(LanguageElement element) {
			ExpressionCollection exprs = GetArguments(element);
			DefineArguments(exprs);
		}
		#endregion

		#region Type
		/// <summary>
		/// Prefers a default value built from a resolved type reference or type element. It falls
		/// back to building one from the type name in the context of start.
		/// </summary>
		private Expression GetDefaultReturnExpression(LanguageElement start, string typeName, IElement element) {
			if(element is TypeReferenceExpression)
				return DefaultValueGenerator.GetDefaultInitializerForType(element as TypeReferenceExpression);
			else if(element is ITypeElement)
				return DefaultValueGenerator.GetDefaultInitializerForType(element as ITypeElement);
			return DefaultValueGenerator.GetDefaultInitializerForType(
				start, typeName, InitialzeOptions.Complete);
		}
		/// <summary>
		/// When the owning collection already knows a non-generic member type, that type, its
		/// reference and its default value are reused, so every call in the collection agrees. That
		/// branch is also the only place _MemberTypeReference is set. Otherwise the type is
		/// resolved from the element and the default value is built from the full name, before the
		/// name is shortened. Built-in names become the language's simple name; other names lose
		/// their namespace, for example System.Collections.ArrayList becomes ArrayList.
		/// </summary>
		private void DefineMemberType(LanguageElement element) {
			if(_ParentCollection != null && !_ParentCollection.HasGenericType &&
				!CodeRush.StrUtil.IsNullOrEmpty(_ParentCollection.MemberType)) {
				_MemberType = _ParentCollection.MemberType;
				_MemberTypeReference = _ParentCollection.MemberTypeReference;
				_DefaultReturnExpression = _ParentCollection.DefaultValueExpression;
				return;
			}
			_MemberType = CodeRush.Refactoring.GetElementTypeName(element);
			IElement type = CodeRush.Refactoring.GetElementType(element);
			_DefaultReturnExpression = GetDefaultReturnExpression(element, _MemberType, type);
			if(CodeRush.Language.IsBuiltInType(_MemberType)) {
				_MemberType = CodeRush.Language.GetSimpleTypeName(_MemberType);
				return;
			}
			_MemberType = CodeRush.Source.StripNamespace(_MemberType);
		}
		/// <summary>
		/// For object creations the type arguments come from the created type. For other elements
		/// they come from the first MethodReferenceExpression child found, and the result is null
		/// when there is none.
		/// </summary>
		private TypeReferenceExpressionCollection GetTypeArguments(LanguageElement element) {
			if(element == null)
				return null;
			MethodReferenceExpression methodReference;
			if(element is ObjectCreationExpression) {
				TypeReferenceExpression typeRef = ((ObjectCreationExpression)element).ObjectType;
				return typeRef != null ? typeRef.TypeArguments : null;
			}
			methodReference = element.FindChildByElementType(LanguageElementType.MethodReferenceExpression)
				as MethodReferenceExpression;
			return methodReference == null ? null : methodReference.TypeArguments;
		}
		/// <summary>
		/// Deep-cloned so that later edits to the syntax tree do not change the stored type
		/// arguments. The field stays null when there are none.
		/// </summary>
		private void DefineTypeArguments(LanguageElement element) {
			_TypeArguments = null;
			if(element == null)
				return;
			TypeReferenceExpressionCollection typeArgs = GetTypeArguments(element);
			if((typeArgs == null) || (typeArgs.Count == 0))
				return;
			_TypeArguments = typeArgs.DeepClone() as TypeReferenceExpressionCollection;
		}
		#endregion

		#region Flags

		/// <summary>
		/// An element reference used as a statement, or an element directly under a CallStatement,
		/// is treated as a statement even though it is an Expression. Those cases leave
		/// _IsExpression false.
		/// </summary>
		private void DefineExpressionFlag(LanguageElement element) {
			if((element == null) || ((element is ElementReferenceExpression) && (element as ElementReferenceExpression).IsStatement) )
				return;
			if((element.Parent != null) && (element.Parent is CallStatement))
				return;
			_IsExpression = element is Expression;
		}
		/// <summary>
		/// Applies only when the direct parent is an Assignment. The variable name is taken from
		/// the buffer text of the left side, so a qualified target keeps its full text. Name is
		/// used only when the left side has no range.
		/// </summary>
		private void DefineAssignmentParameters(LanguageElement element) {
			if((element.Parent == null) || !(element.Parent is Assignment))
				return;
			Assignment assignment = (Assignment)element.Parent;
			if(assignment.IsDetailNode)
				_InDetailNodesStatement = true;
			_InAssignment = assignment.Expression == element;
			if(_InAssignment) {
				_VariableName = assignment.LeftSide.Name;
				SourceRange sr = assignment.LeftSide.Range;
				if(!sr.IsEmpty) {
					sr = sr.ExtractFromDocument(_PasteRange.Start);
					_VariableName = _TextBuffer.GetText(sr);
				}
				SourceRange range = assignment.Expression.Range;
				range = range.ExtractFromDocument(_PasteRange.Start);
				_ExpressionReference = _TextBuffer.CreateReference(range);
			}
		}
		/// <summary>
		/// Applies only to root ranges that have an InitializedVariable ancestor.
		/// _InVariableDeclaration is true only when the element is the initializer itself. The
		/// ExpressionReference set here replaces any reference set by DefineAssignmentParameters.
		/// For b in int a = 1, b = Foo(), c = 2, the previous list holds a, the next list holds c,
		/// and the index is 1.
		/// </summary>
		private void DefineVariableParameters(LanguageElement element) {
			if(_ParentMethodCallRange != null)
				return;
			InitializedVariable variable = element.GetParent(LanguageElementType.InitializedVariable) as InitializedVariable;
			if(variable == null)
				return;
			if(variable.IsDetailNode)
				_InDetailNodesStatement = true;
			_InVariableDeclaration = variable.Expression == element;
			_InVariableDeclarationList = variable.IsInDeclarationList;
			_VariableName = variable.Name;
			_VariableType = variable.MemberType;
			if(variable.MemberTypeReference != null) {
				_VariableTypeReference = variable.MemberTypeReference.Clone() as TypeReferenceExpression;
			}
			SourceRange range = variable.Expression.Range.ExtractFromDocument(_PasteRange.Start);
			_ExpressionReference = _TextBuffer.CreateReference(range);
			if(_InVariableDeclarationList) {
				Variable first = variable.FirstVariable;
				Variable last = variable.LastVariable;
				LanguageElementCollection prevVariables = GetDeclarations(first, variable, true, false);
				LanguageElementCollection nextVariables = GetDeclarations(variable, last, false, true);
				_PrevDeclarationsInList = GenerateElements(prevVariables);
				_NextDeclaratonsInList = GenerateElements(nextVariables);
				ArrayList declList = variable.GetDeclarationList();
				if (declList != null) {
					_IndexInDeclarationList = declList.IndexOf(variable);
				}
			}
		}
		/// <summary>
		/// Turns each element into source text with the active language generator. Null or empty
		/// input gives an empty array, never null.
		/// </summary>
		private string[] GenerateElements(LanguageElementCollection elements) {
			if((elements == null) || (elements.Count == 0))
				return new string[0];
			ArrayList list = new ArrayList();
			for(int i = 0; i < elements.Count; i++) {
				list.Add(CodeRush.Language.GenerateElement(elements[i]));
			}
			return (string[])list.ToArray(typeof(string));
		}
		/// <summary>
		/// Nested ranges copy the parent's flag. Otherwise the flag is true only when the nearest
		/// enclosing If is a one-line If and the element is not among that If's detail nodes.
		/// </summary>
		private void DefineSingleLineIfStatementFlag(LanguageElement element) {
			if(_ParentMethodCallRange != null) {
				_InSingleLineIfStatement = _ParentMethodCallRange._InSingleLineIfStatement;
				return;
			}
			_InSingleLineIfStatement = false;
			if(element == null)
				return;
			If @if = element.GetParent(LanguageElementType.If) as If;
			if((@if == null) || (@if.HasInDetails(element)))
				return;
			if(@if.IsOneLine) {
				_InSingleLineIfStatement = true;
			}
		}
		#endregion

		#region Comments
		/// <summary>
		/// Keeps only comments that lie fully inside the paste range. The loop runs backwards so
		/// RemoveAt does not shift unvisited items.
		/// </summary>
		private void FilterComments(CommentCollection comments) {
			if((comments == null) || (comments.Count == 0))
				return;
			SourceRange range = _PasteRange;
			if(range.IsEmpty)
				return;
			for(int i = comments.Count - 1 ; i >= 0 ; i--) {
				if(!range.Contains(comments[i].Range))
					comments.RemoveAt(i);
			}
		}
		/// <summary>
		/// Only root ranges collect comments, because nested ranges share the same paste range and
		/// would duplicate them.
		/// </summary>
		private void DefineAttachedComments(CodeElement element) {
			_AttachedComments = null;
			if((element == null) || (_ParentMethodCallRange != null))
				return;
			CommentCollection comments = element.Comments;
			if((comments == null) || (comments.Count == 0))
				return;
			// The element's own collection is cloned, and the clone is filtered and sorted by
			// position.
			_AttachedComments = comments.DeepClone() as CommentCollection;
			FilterComments(_AttachedComments);
			_AttachedComments.Sort(new LanguageElementComparer(false));
		}
		#endregion

		#region Collections
		/// <summary>
		/// Nested ranges share the parent's instance; only a root range creates a new one.
		/// </summary>
		private void DefineNewVariablesCollection() {
			if(_ParentMethodCallRange != null) {
				_NewVariables = _ParentMethodCallRange.NewVariables;
				return;
			}
			_NewVariables = new StringCollection();
		}
		private void DefineCurrentExpressionsCollection() {
			if(_ParentMethodCallRange != null) {
				_CurrentExpressions = _ParentMethodCallRange.CurrentExpressions;
				return;
			}
			_CurrentExpressions = new StringCollection();
		}
		private void DefineBaseExpressionsCollection() {
			if(_ParentMethodCallRange != null) {
				_BaseExpressions = _ParentMethodCallRange.BaseExpressions;
				return;
			}
			_BaseExpressions = new StringCollection();
		}
		#endregion

		#region LinkedList
		/// <summary>
		/// Takes the first linked-identifier list whose range lies inside the element's name range.
		/// It stays null when the file is not open as a TextDocument or the element has no name
		/// range.
		/// </summary>
		private void DefineNameLinkList(LanguageElement element) {
			_NameLinkList = null;
			if((_Document == null) || (element == null) || element.NameRange.IsEmpty)
				return;
			ILinkedIdentifier[] linkLists = CodeRush.LinkedIdentifiers.Find(_Document, element.NameRange);
			for(int i = 0 ; i < linkLists.Length ; i++) {
				if(element.NameRange.Contains(((ILinkedIdentifierInfo)linkLists[i]).Range)) {
					_NameLinkList = linkLists[i].List;
					return;
				}
			}
		}
		#endregion
		#region Paste Points

		/// <summary>
		/// Rebuilds the range from the edit points, which the editor moves as text changes. If
		/// either point is missing, the range becomes empty.
		/// </summary>
		private void UpdatePasteRange() {
			if((_StartPos == null) || (_EndPos == null)) {
				_PasteRange = SourceRange.Empty;
				return;
			}
			_PasteRange = new SourceRange(_StartPos.Line, _StartPos.Offset, _EndPos.Line, _EndPos.Offset);
		}
		private void CreatePastePoints() {
			CreatePastePoints(_PasteRange);
		}
		/// <summary>
		/// Edit points exist only for an open document. An empty range clears them.
		/// </summary>
		private void CreatePastePoints(SourceRange range) {
			if(_Document == null)
				return;
			if(range != SourceRange.Empty) {
				_StartPos = CodeRush.EditPoints.New(_Document, range.Start);
				_EndPos = CodeRush.EditPoints.New(_Document, range.End);
			}
			else {
				_StartPos = null;
				_EndPos = null;
			}
		}
		/// <summary>
		/// If points are missing they are created from _PasteRange, which the PasteRange setter has
		/// just assigned. Otherwise the existing points are moved.
		/// </summary>
		private void UpdatePastePoints(SourceRange range) {
			if(range != SourceRange.Empty) {
				if((_StartPos == null) || (_EndPos == null)) {
					CreatePastePoints();
					return;
				}
				_StartPos.Move(range.Start);
				_EndPos.Move(range.End);
			}
			else {
				_StartPos = null;
				_EndPos = null;
			}

		}

		#endregion
		#region Markers
		/// <summary>
		/// A child's CallReference range is already in buffer coordinates, and a child shares this
		/// range's buffer, so the same range is re-registered on _TextBuffer. Children without a
		/// call reference are skipped.
		/// </summary>
		private ArrayList CreateReferencesForCalls(ArrayList callRanges) {
			ArrayList references = new ArrayList();
			for(int i = 0 ; i < callRanges.Count ; i++) {
				MethodCallRange methodCallRange = callRanges[i] as MethodCallRange;
				if((methodCallRange != null) && (methodCallRange._CallReference != null)) {
					SourceRange sr = methodCallRange._CallReference.Range;
					TextReference reference = _TextBuffer.CreateReference(sr);
					references.Add(reference);
				}
			}
			return references;
		}
		/// <summary>
		/// Writing a reference's Text replaces that span of the buffer with the marker. The
		/// reference is removed in finally, so a failed write is logged and the buffer still stops
		/// tracking the span.
		/// </summary>
		private void ReplaceReferencesWithMarkers(ArrayList callReferences) {
			for(int i = 0 ; i < callReferences.Count ; i++) {
				TextReference reference = callReferences[i] as TextReference;
				if(reference != null) {
					try {
						reference.Text = STR_MethodCallLabel;
					}
					catch {
						Log.SendError(string.Format("MethodCallRange : can not mark common method call SourceRange : {0}", reference.Range));
					}
					finally {
						_TextBuffer.RemoveReference(reference);
					}
				}
			}
		}
		/// <summary>
		/// Does nothing unless index is inside both collections and they have the same count. When
		/// the child's slot differs from the previously processed one, the child's text simply
		/// overwrites the slot. Otherwise the marker in the current text is replaced by
		/// newVariableName. The child's first line is then inserted at the start of the last line
		/// of the current text, as found by CountLines and GetLineStartIndex. For example, with
		/// "tmp" the text "«MethodCallLabel» + 1" becomes "tmp + 1" before the insertion.
		/// </summary>
		private void CombineWithCurrentExpressions(StringCollection expressions, int lastProcessedIndex, int index, string newVariableName) {
			if((expressions == null) || (expressions.Count == 0) || (index < 0) || (index > expressions.Count - 1))
				return;
			if(expressions.Count != _CurrentExpressions.Count)
				return;
			if(lastProcessedIndex != index) {
				_CurrentExpressions[index] = expressions[index];
				return;
			}
			if(newVariableName == null)
				newVariableName = string.Empty;
			string newData = expressions[index];
			// An empty child text, an empty current text or a text with no marker leaves the slot
			// unchanged.
			if(newData == string.Empty)
				return;
			string oldData = _CurrentExpressions[index];
			if(oldData == string.Empty)
				return;
			int indexOfMarker = oldData.IndexOf(STR_MethodCallLabel);
			if(indexOfMarker < 0)
				return;
			oldData = oldData.Remove(indexOfMarker, STR_MethodCallLabel.Length);
			oldData = oldData.Insert(indexOfMarker, newVariableName);
			int lineCount = CodeRush.StrUtil.CountLines(oldData);
			int lineStart = CodeRush.StrUtil.GetLineStartIndex(oldData, lineCount);
			string lineText = CodeRush.StrUtil.GetLineText(newData, 1);
			oldData = oldData.Insert(lineStart, lineText);
			_CurrentExpressions[index] = oldData;
		}
		#endregion
		#region Add Methods
		/// <summary>
		/// Null or empty names are ignored; duplicates are not filtered.
		/// </summary>
		public void AddVariableDeclarationToCollection(string newVariable) {
			if((_NewVariables == null) || (newVariable == null) || (newVariable.Length == 0))
				return;
			_NewVariables.Add(newVariable);
		}

		/// <summary>
		/// Trims the expression before adding it. Null or empty input is ignored.
		/// </summary>
		public void AddExpressionToCollection(StringCollection collection, string expression) {
			if((expression == null) || (expression == string.Empty))
				return;
			expression = expression.Trim();
			collection.Add(expression);
		}
		public void AddExpressionsToCollection(StringCollection collection, string[] expressions) {
			if(expressions == null)
				return;
			for(int i = 0 ; i < expressions.Length ; i++) {
				AddExpressionToCollection(collection, expressions[i]);
			}
		}
		/// <summary>
		/// A negative index is clamped to 0 and an index past the end appends, so the expression is
		/// always added unless it is null or empty.
		/// </summary>
		public void InsertExpressionToCollection(string expression, StringCollection collection, int index) {
			if((expression == null) || (expression == string.Empty))
				return;
			if(index < 0)
				index = 0;
			expression = expression.Trim();
			if(index >= collection.Count) {
				collection.Add(expression);
				return;
			}
			collection.Insert(index, expression);
		}
		/// <summary>
		/// Returns the index of the last positional argument before the first named one. For (1, 2,
		/// x: 3) it returns 1. The result is -1 when there are no arguments or the first one is
		/// named.
		/// </summary>
		public int GetLastNumberedArgument() {
			for(int i = 0 ; i < _Arguments.Count ; i++) {
				ArgumentRange arg = (ArgumentRange)_Arguments[i];
				if(arg.IsNamedParameter)
					return i - 1;
			}
			return _Arguments.Count - 1;
		}
		public ArgumentRange GetArgumentByName(string name) {
			for(int i = 0 ; i < _Arguments.Count ; i++) {
				ArgumentRange arg = (ArgumentRange)_Arguments[i];
				if(arg.IsNamedParameter && (arg.Name != null) && (arg.Name != string.Empty) && (arg.Name == name))
					return arg;
			}
			return null;
		}
		/// <summary>
		/// Positions within the leading positional arguments map directly to an argument. A later
		/// position is resolved by taking the parameter name at that position from the collection's
		/// ParamNames and searching the named arguments. For example, with arguments (1, x: 3) and
		/// ParamNames a, b, x, position 0 gives the first argument and position 2 gives the
		/// argument named x. Position 1 gives null because no named argument b exists.
		/// </summary>
		public ArgumentRange GetArgumentByDeclarationNumber(int posInDeclaration) {
			if((posInDeclaration < 0) || (_Arguments == null))
				return null;
			int lastNumbered = GetLastNumberedArgument();
			if(posInDeclaration <= lastNumbered)
				return (ArgumentRange)_Arguments[posInDeclaration];
			StringCollection paramNames = null;
			if(_ParentCollection != null)
				paramNames = _ParentCollection.ParamNames;
			if((paramNames == null) || (posInDeclaration < 0) || (posInDeclaration > paramNames.Count - 1))
				return null;
			string name = paramNames[posInDeclaration];
			return GetArgumentByName(name);
		}
		/// <summary>
		/// Appends every child's new variable declarations, in child order, to this range's
		/// collection.
		/// </summary>
		public void CombineWithNewVariables(ArrayList callRanges) {
			if((callRanges == null) || (callRanges.Count == 0))
				return;
			for(int i = 0 ; i < callRanges.Count ; i++) {
				MethodCallRange range = callRanges[i] as MethodCallRange;
				if(range != null) {
					for(int j = 0 ; j < range.NewVariables.Count ; j++) {
						AddVariableDeclarationToCollection(range.NewVariables[j]);
					}
				}
			}
		}
		/// <summary>
		/// lastProcessedIndex starts at this range's own declarator index. Each child is then
		/// compared with the previous child's index, so consecutive children in the same slot are
		/// merged instead of overwritten. For example, with own index 1 and children at 1, 1 and 2,
		/// the first two merge and the third overwrites slot 2.
		/// </summary>
		public void CombineWithCurrentExpressions(ArrayList callRanges) {
			if((callRanges == null) || (callRanges.Count == 0))
				return;
			int lastProcessedIndex = _IndexInDeclarationList;
			for(int i = 0 ; i < callRanges.Count ; i++) {
				MethodCallRange range = callRanges[i] as MethodCallRange;
				if(range != null) {
					CombineWithCurrentExpressions(range.CurrentExpressions, 
						lastProcessedIndex, range._IndexInDeclarationList, range._NewVariableName);
					lastProcessedIndex = range._IndexInDeclarationList;
				}
			}
		}
		/// <summary>
		/// The child ranges must share this range's buffer, because their buffer coordinates are
		/// reused to place the markers here.
		/// </summary>
		public void MarkCommonMethodCalls(ArrayList callRanges) {
			if((callRanges == null) || (callRanges.Count == 0))
				return;
			ArrayList callReferences = CreateReferencesForCalls(callRanges);
			ReplaceReferencesWithMarkers(callReferences);
		}
		#endregion
		#region Paste Points

		/// <summary>
		/// Both points are looked up from the element at the paste range start. If the lookup
		/// throws, the exception is logged and the previous points remain.
		/// </summary>
		public void DefineSignaturePastePoints() {
			if(_ParseBeforeGettingOfPastePoints)
				CodeRush.Source.ParseIfTextChanged();
			try {
				_NewVariablesPoint = GetVariablesPastePoint();
				_BaseExpressionsPoint = GetBaseExpressionsPastePoint();
			}
			catch(Exception e) {
				Log.SendException("MethodCallsReplacing : can not define paste points for MethodCall", e);
			}
		}
		/// <summary>
		/// Point where new variable declarations for the rewritten code should be inserted, as
		/// chosen by DeclarationHelper.
		/// </summary>
		private SourcePoint GetVariablesPastePoint() {
			LanguageElement element = GetCurrentElement();
			if(element == null)
				return SourcePoint.Empty;
			return DeclarationHelper.GetNewDeclarationPoint(element); ;
		}
		/// <summary>
		/// Point before the statement that contains the element, where base expressions should be
		/// inserted.
		/// </summary>
		private SourcePoint GetBaseExpressionsPastePoint() {
			LanguageElement element = GetCurrentElement();
			if(element == null)
				return SourcePoint.Empty;
			return DeclarationHelper.GetPointBeforeParentStatement(element);
		}
		/// <summary>
		/// For an ASP source file the search runs in its code node when there is one. Reading
		/// PasteRange here can first resync the range from the edit points.
		/// </summary>
		private LanguageElement GetCurrentElement() {
			LanguageElement element = _SourceFile;
			if(element == null)
				return null;
			if(element is IAspSourceFile) {
				IAspSourceFile aspFile = (IAspSourceFile)element;
				if(aspFile.Code != null)
					element = aspFile.Code;
			}
			SourcePoint sp = PasteRange.Start;
			return element.GetChildAt(sp);
		}
		#endregion
		#region Collections
		/// <summary>
		/// Returns clones of the declarators between startVariable and endVariable, in list order.
		/// includeStart and includeEnd decide whether the ends are added. When both ends are the
		/// same declarator and either flag is false, the result is empty. The walk also stops early
		/// if the chain ends before endVariable.
		/// </summary>
		private LanguageElementCollection GetDeclarations(Variable startVariable, Variable endVariable, bool includeStart, bool includeEnd) {
			LanguageElementCollection col = new LanguageElementCollection();
			if((startVariable == null) || (endVariable == null))
				return col;
			if(startVariable == endVariable) {
				if(!includeStart || !includeEnd)
					return col;
			}
			if(includeStart)
				col.Add(startVariable.Clone());
			Variable current = startVariable;
			while(current != endVariable) {
				if((current.NextVariable == null) || (current.NextVariable == endVariable))
					break;
				current = current.NextVariable;
				col.Add(current.Clone());
			}
			if(includeEnd)
				col.Add(endVariable.Clone());
			return col;
		}
		#endregion
		#region Combining Methods
		/// <summary>
		/// Adopts edit points supplied by the caller and recomputes the range from them. The call
		/// is ignored unless both points are given.
		/// </summary>
		public void SetPasteRangePoints(EditPoint startPoint, EditPoint endPoint) {
			if((startPoint == null) || (endPoint == null))
				return;
			_StartPos = startPoint;
			_EndPos = endPoint;
			UpdatePasteRange();
		}
		/// <summary>
		/// Returns the start and end edit points, skipping any that are missing. The result is
		/// empty when there is no open document.
		/// </summary>
		public ArrayList GetEditPoints() {
			ArrayList points = new ArrayList();
			if(_StartPos != null)
				points.Add(_StartPos);
			if(_EndPos != null)
				points.Add(_EndPos);
			return points;
		}
		#endregion
		#region Properties
		public LanguageElement Element { get { return _Element; } }
		public TextDocument Document { get { return _Document; } }
		public SourceFile SourceFile { get { return _SourceFile; } }
		public string LanguageID { get { return _LanguageID; } }
		public MethodCallCollection ParentCollection { get { return _ParentCollection; } }
		public MethodCallRange ParentMethodCallRange { get { return _ParentMethodCallRange; } }
		public ArrayList MethodCallRanges { get { return _MethodCallRanges; } }
		public string Name { get { return _Name; } }
		public LanguageElementType ElementType { get { return _ElementType; } }
		public string SourceName { get { return _SourceName; } }
		public string NewMethodName { get { return _NewMethodName; } }
		public ArrayList Arguments { get { return _Arguments; } }
		public CommentCollection AttachedComments { get { return _AttachedComments; } }
		/// <summary>
		/// Nested ranges read the parent's lists, because DefineVariableParameters fills them only
		/// for root ranges.
		/// </summary>
		public string[] PrevDeclarationsInList {
			get {
				if(_ParentMethodCallRange != null)
					return _ParentMethodCallRange.PrevDeclarationsInList;
				return _PrevDeclarationsInList;
			}
		}
		public string[] NextDeclaratonsInList {
			get {
				if(_ParentMethodCallRange != null)
					return _ParentMethodCallRange.NextDeclaratonsInList;
				return _NextDeclaratonsInList;
			}
		}
		public LanguageElementType QualifierType { get { return _QualifierType; } }
		public string MemberType { get { return _MemberType; } }
		public TypeReferenceExpression MemberTypeReference { get { return _MemberTypeReference; } }
		public Expression DefaultReturnExpression { get { return _DefaultReturnExpression; } }
		public TypeReferenceExpressionCollection TypeArguments { get { return _TypeArguments; } }
		public string VariableName { get { return _VariableName; } }
		public string VariableType { get { return _VariableType; } }
		public TypeReferenceExpression VariableTypeReference { get { return _VariableTypeReference; } }
		public string NewVariableName { get { return _NewVariableName; } set { _NewVariableName = value; } }

		public bool IsExpression { get { return _IsExpression; } }
		public bool IsExtensionMethod { get { return _IsExtensionMethod; } }
		public bool InAssignment { get { return _InAssignment; } }
		public bool InVariableDeclaration { get { return _InVariableDeclaration; } }
		/// <summary>
		/// Read from the parent for nested ranges, for the same reason as the declaration lists.
		/// </summary>
		public bool InVariableDeclarationList {
			get {
				if(_ParentMethodCallRange != null)
					return _ParentMethodCallRange._InVariableDeclarationList;
				return _InVariableDeclarationList;
			}
		}
		public bool InDetailNodesStatement { get { return _InDetailNodesStatement; } }
		public bool InSingleLineIfStatement { get { return _InSingleLineIfStatement; } }
		public bool IsObjectCreationExpression { get { return _IsObjectCreationExpression; } }
		public bool IsConstructorInitializer { get { return _IsConstructorInitializer;} }
		public InitializerTarget InitializerTarget { get { return _InitializerTarget;} }
		public int IndexInDeclarationList { get { return _IndexInDeclarationList; } }
		public bool StartsInNewMethod {
			get {
				return _StartsInNewMethod;
			}
			set {
				_StartsInNewMethod = value;
			}
		}
		public bool ParseBeforeGettingOfPastePoints {
			get { return _ParseBeforeGettingOfPastePoints; }
			set { _ParseBeforeGettingOfPastePoints = value; }
		}
		/// <summary>
		/// The getter resyncs from the edit points whenever they have moved away from the stored
		/// range. Setting the same start and end does nothing. Otherwise the setter moves the edit
		/// points, or creates them when they are missing.
		/// </summary>
		public SourceRange PasteRange {
			get {
				if(!PasteRangeIsValid)
					UpdatePasteRange();
				return _PasteRange;
			}
			set {
				if((_PasteRange.Start == value.Start) && (_PasteRange.End == value.End))
					return;
				_PasteRange = value;
				UpdatePastePoints(_PasteRange);
			}
		}
		/// <summary>
		/// Without a document, any non-empty range counts as valid. With a document, the range is
		/// valid only while both edit points still sit exactly at the stored start and end.
		/// </summary>
		private bool PasteRangeIsValid {
			get {
				if(_Document == null)
					return _PasteRange != SourceRange.Empty;
				if((_PasteRange == SourceRange.Empty) || (_StartPos == null) || (_EndPos == null))
					return false;
				return (_StartPos.Line == _PasteRange.Start.Line) && (_StartPos.Offset == _PasteRange.Start.Offset) &&
					(_EndPos.Line == _PasteRange.End.Line) && (_EndPos.Offset == _PasteRange.End.Offset);
			}
		}
		public SmartTextBuffer TextBuffer { get { return _TextBuffer;} }
		public TextReference CallReference { get { return _CallReference; } }
		public TextReference TotalCallReference { get { return _TotalCallReference; } }
		public TextReference ArgumentsReference { get { return _ArgumentsReference; } }
		public TextReference ExpressionReference { get { return _ExpressionReference; } }
		public ILinkedIdentifierList NameLinkList { get { return _NameLinkList; } }
		public StringCollection NewVariables { get { return _NewVariables; } }
		public StringCollection CurrentExpressions { get { return _CurrentExpressions; } }
		public StringCollection BaseExpressions { get { return _BaseExpressions; } }
		public SourcePoint NewVariablesPoint { get { return _NewVariablesPoint; } }
		public SourcePoint BaseExpressionsPoint { get { return _BaseExpressionsPoint; } }

		public bool HasNativeCompileOptions { get { return _HasNativeCompileOptions; } }

		#endregion

		public void DefineSignatureReplacements(MethodCallReplacementInfo info) {
			DefineSignatureReplacements(info, false);
		}
		/// <summary>
		/// Both remaining flags default to false.
		/// </summary>
		public void DefineSignatureReplacements(MethodCallReplacementInfo info, bool makeVariableTags) {
			DefineSignatureReplacements(info, makeVariableTags, false);
		}
		/// <summary>
		/// Sets the new method name, then rewrites every child range before SignatureChanger
		/// rewrites this one, so nested calls are changed first. The call does nothing when info is
		/// null.
		/// </summary>
		public void DefineSignatureReplacements(MethodCallReplacementInfo info, bool makeVariableTags, 
			bool makeVariableLinks) {
			if((info == null) || (_MethodCallRanges == null))
				return;
			_NewMethodName = info.NewMethodName;
			for(int i = 0 ; i < _MethodCallRanges.Count ; i++) {
				MethodCallRange range = (MethodCallRange)_MethodCallRanges[i];
				range.DefineSignatureReplacements(info, makeVariableTags, makeVariableLinks);
			}
			CreateSignatureChanges(info, makeVariableTags, makeVariableLinks);
		}

		private void CreateSignatureChanges(MethodCallReplacementInfo info, bool makeVariableTags, 
			bool makeVariableLinks) {
			if(info == null)
				return;
			SignatureChanger signatureChanger = new SignatureChanger(this, info);
			signatureChanger.CreateSignatureChanges(makeVariableTags, makeVariableLinks);
		}
		/// <summary>
		/// Each call passes createsVariable on and overwrites it, so the value finally returned
		/// comes from this range's own ToPropertyTransformer.
		/// </summary>
		public void DefineToPropertyTransformation(string newReferencesName, out bool createsVariable) {
			createsVariable = false;
			if(_MethodCallRanges == null)
				return;

			for(int i = 0; i < _MethodCallRanges.Count; i++) {
				MethodCallRange range = (MethodCallRange)_MethodCallRanges[i];
				range.DefineToPropertyTransformation(newReferencesName, out createsVariable);
			}
			ToPropertyTransformer toPropTransformer = new ToPropertyTransformer(this);
			toPropTransformer.MakeTransformation(newReferencesName, out createsVariable);
		}
		/// <summary>
		/// Returns without any change when the parameter number is negative or the list of
		/// converted parameters is null. Otherwise the children are converted before this range, as
		/// in the other transformations.
		/// </summary>
		public void ConvertToParameters(int paramNumber, LanguageElementCollection convertedParameters, 
			StringCollection memberNames) {
			if((_MethodCallRanges == null) || (paramNumber < 0) || (convertedParameters == null))
				return;

			for(int i = 0; i < _MethodCallRanges.Count; i++) {
				MethodCallRange range = (MethodCallRange)_MethodCallRanges[i];
				range.ConvertToParameters(paramNumber, convertedParameters, memberNames);
			}
			ConvertToParametersTransformer toParameters = new ConvertToParametersTransformer(this);
			toParameters.MakeTransformation(paramNumber, convertedParameters, memberNames);
		}
	}
}
