/*
 * Static helpers for the reorder refactoring that read source text, compute source ranges and
 * build code snippets in the active language. Text comes from the open document when there is one,
 * otherwise from the file on disk. Generated snippets are built with the active language's
 * ElementBuilder: names and expressions are first wrapped in tags, and GetTags then strips the
 * tags and reports where the name and expression ended up, which callers use as caret or link
 * positions. Other helpers map language names to block keywords, find C++ prototypes and
 * implementations, and decide whether a method returns a value.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core;

using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.Common;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using DevExpress.CodeRush.Text;

namespace Refactor_ReorderParams {
	public class RefactorUtils {

		/// <summary>
		/// The private constructor keeps the class from being instantiated; every member is static.
		/// </summary>
		private RefactorUtils() { }

		#region private helpers

		/// <summary>
		/// Prefers the open document; otherwise it reads the whole file named by the source file
		/// node from disk and cuts the range out of that text. An empty range, no document and no
		/// file, or a missing file all give an empty string.
		/// </summary>
		public static string GetText(DevExpress.CodeRush.Core.TextDocument document, DevExpress.CodeRush.StructuralParser.SourceFile file, SourceRange range) {
			if (range.IsEmpty)
				return string.Empty;
			if (document != null)
				return document.GetText(range);
			if (file == null)
				return string.Empty;
			string fileName = file.Name;
			if (!File.Exists(fileName))
				return string.Empty;
			string result = string.Empty;
			using (StreamReader reader = new StreamReader(fileName)) {
				string fileText = reader.ReadToEnd();
				result = CodeRush.StrUtil.GetText(fileText, range);
			}
			return result;
		}

		/// <summary>
		/// Starts from the declared TypeRange, moves its start to the leftmost qualifier of the
		/// return type and its end to the last qualifier that begins at or before the method name.
		/// </summary>
		static SourceRange GetCPPMethodTypeRange(Method method) {
			if (method == null)
				return SourceRange.Empty;
			Expression qualifier = GetTopLevelQualifier(method.MemberTypeReference);
			Expression lastTypeQualifier = GetLastQualifierBeforePoint(method.MemberTypeReference, method.NameRange.Start);
			SourceRange result = method.TypeRange;
			if (qualifier != null)
				result.Start = qualifier.Range.Start;
			if (lastTypeQualifier != null)
				result.End = lastTypeQualifier.Range.End;
			return result;
		}

		/// <summary>
		/// Spans the variable's name and, when an initializer expression exists, runs on to that
		/// expression's end; otherwise it is just the name range.
		/// </summary>
		static SourceRange GetAssignmentRangeForVarible(Variable var) {
			SourcePoint start = var.NameRange.Start;
			SourcePoint end = var.NameRange.End;
			if (var is InitializedVariable) {
				InitializedValue initVar = (InitializedValue)var;
				if (initVar.Expression != null)
					end = initVar.Expression.Range.End;
			}
			return new SourceRange(start, end);
		}

		/// <summary>
		/// Uses the range of the type with its pointer and reference layers stripped, falling back
		/// to the full TypeRange when stripping leaves nothing.
		/// </summary>
		static SourceRange GetTypeRangeWithoutModificator(Variable var) {
			SourceRange range = var.TypeRange;
			TypeReferenceExpression type = GetTypeReferenceWithoutModificator(var.MemberTypeReference);
			if (type != null)
				range = type.Range;
			return range;
		}

		/// <summary>
		/// Besides the parser's own flag, a parameter named "..." counts as a param array; spaces
		/// are removed first, so ". . ." also matches.
		/// </summary>
		public static bool IsParamArray(Param param) {
			if (param == null)
				return false;
			if (param.IsParamArray)
				return true;
			string sample = "...";
			string text = param.Name;
			if (CodeRush.StrUtil.IsNullOrEmpty(text))
				return false;
			text = text.Replace(" ", string.Empty);
			return text == sample;
		}
		#endregion
		#region Methods
		/// <summary>
		///  Returns the text of element inside the range
		/// </summary>
		public static string GetElementText(LanguageElement element, SourceRange range) {
			if (element == null || range.IsEmpty)
				return string.Empty;
			DevExpress.CodeRush.Core.TextDocument document = element.Document as DevExpress.CodeRush.Core.TextDocument;
			DevExpress.CodeRush.StructuralParser.SourceFile file = element.FileNode;
			return GetText(document, file, range);
		}

		/// <summary>
		///  Returns the text of element
		/// </summary>
		public static string GetElementText(LanguageElement element) {
			if (element == null)
				return string.Empty;
			return GetElementText(element, element.Range);
		}

		/// <summary>
		/// Returns on the first out or ref parameter found.
		/// </summary>
		public static bool HasRefOutParameters(Method method) {
			if (method == null)
				return false;
			for (int i = 0; i < method.Parameters.Count; i++) {
				Param param = (Param)method.Parameters[i];
				if (param.IsOutParam || param.IsReferenceParam)
					return true;
			}
			return false;
		}

		/// <summary>The method whose declaration or body holds the element (a prototype too); null outside a method.</summary>
		public static Method GetActiveMethod(LanguageElement active) {
			if (active == null)
				return null;
			Method method = active as Method;
			if (method != null)
				return method;
			// For any other element, the enclosing method found through GetParentMethod.
			return active.GetParentMethod();
		}

		/// <summary>
		/// A return statement of the name and where the name stands in it; the text ends with no line terminator.
		/// </summary>
		public static string GenerateReturnStatement(string name, out int namePos) {
			namePos = -1;
			ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
			// The name is wrapped in name tags so that its position can be found after the code is
			// generated.
			builder.AddReturn(null, new ElementReferenceExpression(CodeRush.StrUtil.AddNameTagsToText(name)));
			string result = builder.GenerateCode();
			// Strips all tags from the generated text and returns the index of the first name tag
			// in the stripped text, or -1 when there is none.
			GetTags(ref result, out namePos);
			if (CodeRush.StrUtil.EndsWithLineTerminator(result))
				result = CodeRush.StrUtil.RemoveLastLineTerminator(result);
			return result;
		}

		/// <summary>
		/// A parameter's declaration as the active language writes it (ref, out, const, its type and name); caretPos is
		/// where the name starts in it (-1 where the name holds link tags of its own, textContainsLinkTags).
		/// </summary>
		public static string GenerateParamText(string name, TypeReferenceExpression type, bool isConst, bool isOut, bool isRef, bool textContainsLinkTags, out int caretPos) {
			caretPos = -1;
			// A missing type falls back to "object".
			if (type == null)
				type = new TypeReferenceExpression("object", SourceRange.Empty);
			string processedName = textContainsLinkTags ? name : CodeRush.StrUtil.AddNameTagsToText(name);
			Param param = new Param(processedName);
			param.MemberTypeReference = type.Clone() as TypeReferenceExpression;
			param.IsConst = isConst;
			// When both isOut and isRef are set, out wins.
			if (isOut)
				param.Direction = ArgumentDirection.Out;
			else if (isRef)
				param.Direction = ArgumentDirection.Ref;
			string result = CodeRush.Language.GenerateElement(param);
			if (!textContainsLinkTags)
				GetTags(ref result, out caretPos);
			return result.Trim();
		}

		public static Param GetActiveParam(LanguageElement active) {
			if (active == null)
				return null;
			if (active is Param)
				return (Param)active;
			return active.GetParent(LanguageElementType.Param) as Param;
		}

		/// <summary>
		/// Follows Qualifier links to the leftmost reference: for A.B.C it starts at C and returns
		/// A. The walk stops at a qualifier that is not a reference expression.
		/// </summary>
		public static ReferenceExpressionBase GetTopLevelQualifier(ReferenceExpressionBase expr) {
			if (expr == null)
				return null;
			while (true) {
				ReferenceExpressionBase nextExpr = expr.Qualifier as ReferenceExpressionBase;
				if (nextExpr == null)
					break;
				expr = nextExpr;
			}
			return expr;
		}

		/// <summary>
		///  Returns the according point inside the chain of qualifiers (from right to left)
		/// </summary>
		public static ReferenceExpressionBase GetLastQualifierBeforePoint(ReferenceExpressionBase expr, SourcePoint rightBorder) {
			// An empty border returns expr unchanged. Otherwise it steps leftward while the
			// current part starts after the border, and gives null when every part does.
			if (expr == null)
				return null;
			if (rightBorder.IsEmpty)
				return expr;
			ReferenceExpressionBase current = expr;
			while (current != null && current.Range.Start > rightBorder) {
				current = current.Qualifier as ReferenceExpressionBase;
			}
			return current;
		}

		static TypeReferenceExpression GetBaseArrayType(TypeReferenceExpression type) {
			if (type == null)
				return null;
			// Returns the first array node on the BaseType chain, the type itself included, or
			// null when there is none.
			for (TypeReferenceExpression cur = type; cur != null; cur = cur.BaseType) {
				if (cur.IsArrayType)
					return cur;
			}
			return null;
		}

		public static SourceRange GetMethodTypeRange(Method method) {
			if (method == null)
				return SourceRange.Empty;
			if (CodeRush.Language.IsCPlusPlus)
				return GetCPPMethodTypeRange(method);
			// Outside C++, the range runs from the start of the leftmost qualifier to the end of
			// TypeRange, so for System.Int32 it includes "System.".
			SourceRange result = method.TypeRange;
			Expression qualifier = GetTopLevelQualifier(method.MemberTypeReference);
			if (qualifier != null)
				result = new SourceRange(qualifier.Range.Start, result.End);
			return result;
		}

		public static TypeReferenceExpression GetMethodArrayReference(Method method) {
			// Gives a value only for C++ methods whose return type is an array; every other case
			// gives null.
			if (method == null || !CodeRush.Language.IsCPlusPlus)
				return null;
			TypeReferenceExpression type = method.MemberTypeReference;
			if (type == null || !type.IsArrayType)
				return null;
			return type.Clone() as TypeReferenceExpression;
		}

		/// <summary>
		/// Finds the stretch to cut for one variable of a list such as "int a, b = 1, c;". For a it
		/// runs from the end of the type to the start of b, and containsNecesserySpaces is set
		/// because the space after the type is inside the range. For b it runs from b's start to
		/// c's start. For c, the last, it runs from the end of b's initializer to the end of c's,
		/// taking the leading comma.
		/// </summary>
		public static SourceRange GetVariableRange(Variable var, out bool containsNecesserySpaces) {
			containsNecesserySpaces = false;
			if (var == null)
				return SourceRange.Empty;
			// A variable declared on its own returns its whole range.
			if (!var.IsInDeclarationList)
				return var.Range;
			SourcePoint start = var.NameRange.Start;
			SourcePoint end = var.NameRange.End;
			SourceRange typeRange = GetTypeRangeWithoutModificator(var);
			if (var.PreviousVariable == null && !typeRange.IsEmpty && typeRange.End < start ) {
				start = typeRange.End;
				containsNecesserySpaces = true;
			} else if (var.PreviousVariable != null)
				start = var.Range.Start;
			if (var.NextVariable != null)
				end = var.NextVariable.Range.Start;
			else {
				end = GetAssignmentRangeForVarible(var).End;
				if (var.PreviousVariable != null)
					start = GetAssignmentRangeForVarible(var.PreviousVariable).End;
			}
			return new SourceRange(start, end);
		}

		public static bool TypeHasModificator(TypeReferenceExpression type) {
			if (type == null)
				return false;
			// Pointer or reference types, such as C++ * and &.
			return type.IsPointerType || type.IsReferenceType;
		}

		public static TypeReferenceExpression GetTypeReferenceWithoutModificator(TypeReferenceExpression type) {
			if (type == null)
				return null;
			// Peels off the outer pointer and reference layers through BaseType until a plain type
			// or null remains.
			while (type != null && TypeHasModificator(type))
				type = type.BaseType;
			return type;
		}

		public static TypeReferenceExpression GetTypeReferenceWithoutArrayModificator(TypeReferenceExpression type) {
			if (type == null)
				return null;
			// The same peeling for array layers.
			while (type != null && type.IsArrayType)
				type = type.BaseType;
			return type;
		}

		public static bool ContainsYields(LanguageElement scope) {
			if (scope == null)
				return false;
			// Any Yield under the scope is enough; the loop returns on the first one it meets.
			foreach (Yield yield in new ElementEnumerable(scope, typeof(Yield))) {
				return true;
			}
			return false;
		}

		public static bool IsValidMethodReference(IElement element) {
			if (element == null)
				return false;
			// Only these three element types count as method references.
			switch (element.ElementType) {
				case LanguageElementType.IdentifierExpression:
				case LanguageElementType.PropertyExpression:
				case LanguageElementType.PrimaryExpressionRef:
					return true;
			}
			return false;
		}

		public static void TrimEndTerminators(ref string text) {
			// The terminator is guessed from the text; when none is found, or the text does not
			// end with it, "\r\n" is used. Every trailing copy is then removed, so "x\r\n\r\n"
			// becomes "x".
			LineTerminator lt = CodeRush.StrUtil.GuessLineTerminator(text);
			string lineTerminator = CodeRush.StrUtil.GetLineTerminatorText(lt);
			if (lineTerminator == null || lineTerminator.Length == 0 || !text.EndsWith(lineTerminator))
				lineTerminator = "\r\n";
			bool quit = false;
			while (!quit) {
				if (text.EndsWith(lineTerminator)) {
					int index = text.LastIndexOf(lineTerminator);
					text = text.Remove(index, text.Length - index);
				} else
					quit = true;
			}
		}

		public static void GetTags(ref string text, out int namePos) {
			int expressionPos;
			GetTags(ref text, out namePos, out expressionPos);
		}

		public static void GetTags(ref string text, out int namePos, out int expressionPos) {
			// -1 means the tag was not found.
			namePos = -1;
			expressionPos = -1;
			TagText nameTag;
			TagText expressionTag;
			GetTags(ref text, out nameTag, out expressionTag);
			if (!nameTag.IsEmpty)
				namePos = nameTag.StartIndex;
			if (!expressionTag.IsEmpty)
				expressionPos = expressionTag.StartIndex;
		}

		public static void GetTags(ref string text, out TagText nameTag, out TagText expressionTag) {
			nameTag = TagText.Empty;
			expressionTag = TagText.Empty;
			// Type tags are discarded, then name tags and expression tags are removed in that
			// order. Only the first tag of each kind is reported.
			CodeRush.StrUtil.RemoveTypeTags(ref text);
			ArrayList names = CodeRush.StrUtil.RemoveNameTags(ref text);
			ArrayList expressions = CodeRush.StrUtil.RemoveExpressionTags(ref text);
			if (names != null && names.Count > 0) {
				TagText tag = (TagText)names[0];
				nameTag = tag;
			}
			if (expressions != null && expressions.Count > 0) {
				TagText tag = (TagText)expressions[0];
				expressionTag = tag;
			}
		}

		public static string GenerateAssignmentCode(string name, string expression, bool processTags, out TagText nameTag, out TagText expressionTag) {
			nameTag = TagText.Empty;
			expressionTag = TagText.Empty;
			ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
			string processedName = name;
			// When processTags is true the inputs already carry tags, so the text is returned
			// unchanged with empty tag results. When it is false the inputs are wrapped and the
			// tags are stripped afterwards.
			if (!processTags)
				processedName = CodeRush.StrUtil.AddNameTagsToText(name);
			string processedExpression = expression;
			if (!processTags)
				processedExpression = CodeRush.StrUtil.AddExpressionTagsToText(expression);
			builder.AddAssignment(null, processedName, processedExpression);
			string text = builder.GenerateCode();
			if (!processTags) 
				GetTags(ref text, out nameTag, out expressionTag);
			return text;
		}

		public static string GenerateVarNameByType(string type) {
			// "Var" is appended and non-identifier characters are removed, so "List<int>" gives
			// "ListintVar" before the "FormatLocalName" format string is applied.
			string name = ProcessName(type + "Var");
			return CodeRush.Strings.Get("FormatLocalName", name);
		}

		public static string GenerateParamNameByType(string type) {
			string name = ProcessName(type + "Var");
			return CodeRush.Strings.Get("FormatParamName", name);
		}

		public static string GenerateVariableCode(string name, TypeReferenceExpression type, bool processTags, out int namePos) {
			int expressionPos;
			return GenerateVariableCode(name, type, null, processTags, out namePos, out expressionPos);
		}

		public static string GenerateVariableCode(string name, TypeReferenceExpression type, string expression, bool textContainsLinkTags, out int namePos, out int exprPos) {
			namePos = -1;
			exprPos = -1;
			if (type == null)
				type = new TypeReferenceExpression("object", SourceRange.Empty);
			ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
			string processedName = name;
			if (!textContainsLinkTags)
				processedName = CodeRush.StrUtil.AddNameTagsToText(name);
			string result;
			// A non-empty expression produces an initialized variable; otherwise a plain
			// declaration is built. In both cases the type is set on the built variable.
			if (expression != null && expression.Length > 0) {
				string processedExpression = expression;
				if (!textContainsLinkTags)
					processedExpression = CodeRush.StrUtil.AddExpressionTagsToText(processedExpression);
				Variable var = builder.AddInitializedVariable(null, string.Empty, processedName, processedExpression);
				var.MemberTypeReference = type;
			} else {
				Variable var = builder.AddVariable(null, string.Empty, processedName);
				var.MemberTypeReference = type;
			}
			result = builder.GenerateCode();
			if (!textContainsLinkTags)
				GetTags(ref result, out namePos, out exprPos);
			// One trailing line terminator is removed so callers can embed the text inline.
			if (CodeRush.StrUtil.EndsWithLineTerminator(result))
				result = CodeRush.StrUtil.RemoveLastLineTerminator(result);
			return result;
		}

		/// <summary>
		/// Keys are active-language names such as "Basic" or "CSharp"; any other language gets an
		/// empty string. The same holds for the tag helpers below.
		/// </summary>
		public static string GenerateProcedureStartTag(string language) {
			switch (language) {
				case "Basic": return "Sub";
				case "CSharp":
				case "C/C++":
				case "JavaScript": return "{";
				default: return string.Empty;
			}
		}

		public static string GenerateProcedureEndTag(string language) {
			switch (language) {
				case "Basic": return "End Sub";
				case "CSharp":
				case "C/C++":
				case "JavaScript": return "}";
				default: return string.Empty;
			}
		}

		public static string GenerateFunctionStartTag(string language) {
			switch (language) {
				case "Basic": return "Function";
				case "CSharp":
				case "C/C++":
				case "JavaScript": return "{";
				default: return string.Empty;
			}
		}

		public static string GenerateFunctionEndTag(string language) {
			switch (language) {
				case "Basic": return "End Function";
				case "CSharp":
				case "C/C++":
				case "JavaScript": return "}";
				default: return string.Empty;
			}
		}

		public static string GenerateType(SourceFile fileNode, TypeReferenceExpression type) {
			if (type == null)
				return string.Empty;
			// The type reference is simplified against the file before it is generated, so the
			// text can be shorter than the full type name.
			type = SourceModelUtils.SimplifyTypeReference(fileNode, type);
			return CodeRush.Language.GenerateElement(type);
		}

		public static string GenerateBlockOpenTag(string language) {
			switch (language) {
				// Basic uses ":" both to open and to close a block.
				case "Basic": return ":";
				case "CSharp":
				case "C/C++":
				case "JavaScript": return "{";
				default: return string.Empty;
			}
		}

		public static string GenerateBlockCloseTag(string language) {
			switch (language) {
				case "Basic": return ":";
				case "CSharp":
				case "C/C++":
				case "JavaScript": return "}";
				default: return string.Empty;
			}
		}

		public static string ProcessIdentifier(string identifier) {
			if (identifier == null || identifier.Length == 0)
				return "SomeIdentifier";
			// Walks from the end so that a removal does not shift characters not yet visited.
			// Every character the language does not allow in an identifier is dropped, so "a.b"
			// becomes "ab" and "<>" becomes an empty string.
			for (int i = identifier.Length - 1; i >= 0; i--) {
				if (!CodeRush.Language.IsTrailingIdentifierChar(identifier[i]))
					identifier = identifier.Remove(i, 1);
			}
			return identifier;
		}

		public static string ProcessType(string type) {
			if (type == null || type.Length == 0)
				return "SomeType";
			return ProcessIdentifier(type);
		}

		public static string ProcessName(string name) {
			if (name == null || name.Length == 0)
				return "SomeName";
			return ProcessIdentifier(name);
		}

		/// <summary>
		/// Clones the type from its first array node, walks down through consecutive array nodes
		/// and replaces the element type with an empty-named type. The generated text therefore
		/// carries the array part without the element type's name.
		/// </summary>
		public static string GenerateTypeArrayModifiers(TypeReferenceExpression type) {
			type = GetBaseArrayType(type);
			if (type == null)
				return string.Empty;
			TypeReferenceExpression clone = type.Clone() as TypeReferenceExpression;
			TypeReferenceExpression cur = clone;
			while (cur.BaseType != null) {
				TypeReferenceExpression nextCur = cur.BaseType;
				if (nextCur.IsArrayType)
					cur = nextCur;
				else {
					cur.BaseType = new TypeReferenceExpression(string.Empty);
					cur.Rank = cur.Rank;
					break;
				}
			}
			return CodeRush.Language.GenerateElement(clone);
		}

		public static Method GetMethodPrototype(Method method) {
			// Outside C++, and for a method that is already a prototype, the method itself is
			// returned. Otherwise the prototype is found through the resolver, or null when there
			// is none.
			if (!CodeRush.Language.IsCPlusPlus)
				return method;
			if (method == null || method.ElementType == LanguageElementType.MethodPrototype)
				return method;
			SourceTreeResolver resolver = new SourceTreeResolver();
			IElement element = resolver.FindPrototype(method);
			if (element == null)
				return null;
			return LanguageElementRestorer.ConvertToLanguageElement(element) as Method;
		}

		public static IElementCollection GetMethodImplementations(Method method) {
			if (method == null)
				return null;
			// An implementation (any method but a prototype: the source model gives a method with
			// its body the type Method) is returned as its own single-item collection; a prototype's
			// are searched in the active solution, and null is returned without one.
			if (method.ElementType == LanguageElementType.MethodImplementation || !(method is MethodPrototype)) {
				IElementCollection collection = new IElementCollection();
				collection.Add(method);
				return collection;
			}
			LanguageElement solution = CodeRush.Source.ActiveSolution;
			if (method == null || solution == null)
				return null;
			SourceTreeResolver resolver = new SourceTreeResolver();
			MethodImplementationSearcher searcher = new MethodImplementationSearcher(resolver);
			return searcher.Search(solution, method);
		}

		public static Method GetFirstMethodImplementation(Method method) {
			// The first implementation found is converted to a Method; null when none is found.
			IElementCollection implementations = GetMethodImplementations(method);
			if (implementations == null || implementations.Count == 0)
				return null;
			return LanguageElementRestorer.ConvertToLanguageElement(implementations[0]) as Method;
		}

		/// <summary>
		///  Add link tags to method name if newName differs from oldName
		/// </summary>
		public static string AddLinkTagsToMethodNameIfNeeded(string oldName, string newName) {
			// An unchanged name is returned as is. Otherwise a non-empty new name is wrapped in a
			// multi-link tag grouped as "New Method Name".
			if (oldName == newName)
				return newName;
			string tmp = newName;
			if (!string.IsNullOrEmpty(tmp))
				tmp = RefactorUtils.GenerateMultiLinkTag(newName, Propagation.Default, string.Format("New Method Name"));
			return tmp;
		}

		public static string GenerateMultiLinkTag(IElement scope, string value) {
			// The group key combines the scope's full name with the value, so equal names within
			// one scope link together; without a scope only the value forms the key.
			if (scope != null)
				return GenerateMultiLinkTag(value, Propagation.Default, string.Format("scope{0} name{1}", scope.FullName, value));
			return GenerateMultiLinkTag(value, Propagation.Default, string.Format("name{0}", value));
		}

		public static string GenerateMultiLinkTag(string value, Propagation propagation, string propagationGroup) {
			string result = string.Empty;
			// An empty or null value gives an empty string with no tags.
			if (string.IsNullOrEmpty(value))
				return result;
			return CodeRush.StrUtil.AddMultiLinkTagsToText(value, new string[] { propagation.ToString(), propagationGroup });
		}

		/// <summary>
		/// True when any character is not allowed in an identifier, such as the dot in "a.b".
		/// </summary>
		public static bool NameIsComplex(string name) {
			if (string.IsNullOrEmpty(name))
				return false;
			string text = name;
			for (int i = 0; i < text.Length; i++) {
				char ch = text[i];
				if (!CodeRush.Language.IsTrailingIdentifierChar(ch))
					return true;
			}
			return false;
		}

		/// <summary>
		///  Returns the part of the name before its last non-identifier character, or the whole name if there is none
		/// </summary>
		public static string GetNameQualifier(string name) {
			// Scans from the end for the last separator character: "Ns.Type.Method" gives
			// "Ns.Type", and "Name" gives "Name".
			if (string.IsNullOrEmpty(name))
				return string.Empty;
			int startPos = -1;
			for (int i = name.Length - 1; i >= 0; i--) {
				char ch = name[i];
				if (!CodeRush.Language.IsTrailingIdentifierChar(ch)) {
					startPos = i;
					break;
				}
			}
			if (startPos < 0)
				return name;
			return name.Remove(startPos);
		}

		public static bool IsVoid(TypeReferenceExpression returnTypeRef) {
			if (returnTypeRef == null)
				return false;
			SourceTreeResolver resolver = new SourceTreeResolver();
			// Only a resolved type from a referenced assembly named System.Void counts as void; an
			// unresolved type does not.
			ITypeElement returnType = returnTypeRef.Resolve(resolver) as ITypeElement;
			if (returnType == null)
				return false;
			if (returnType.InReferencedAssembly && returnType.FullName == "System.Void")
				return true;
			return false;
		}

		public static bool HasReturnParameter(Method method) {
			// False for non-functions, async methods, iterators, type-character return types and
			// void. Any other function counts as returning a value, including one whose return
			// type cannot be resolved.
			if (method == null || method.MethodType != MethodTypeEnum.Function || method.IsAsynchronous)
				return false;
			if (ContainsYields(method))
				return false;
			TypeReferenceExpression returnTypeRef = method.MemberTypeReference;
			if (returnTypeRef != null && returnTypeRef.IsTypeCharacter)
				return false;
			if (IsVoid(returnTypeRef))
				return false;
			return true;
		}

		#endregion
	}
}
