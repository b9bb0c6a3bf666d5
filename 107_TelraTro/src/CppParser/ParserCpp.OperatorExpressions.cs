/*
 * Builds expression and type nodes for a C++ parser by recursive descent. Each method decides what
 * to parse from the look-ahead token `la` (via `la.Type` or `StartOf` set tests), consumes tokens
 * with `Get` or `Expect`, and returns the finished node through an `out` or `ref` parameter. After
 * a token is consumed, `tToken` is that token, so ranges are usually built from a saved start
 * token to `tToken`. The operator methods call one another from `AssignmentExpression` through
 * `ConditionalExpression` and the binary levels down to `EqualityExpression`, and
 * `UnaryExpression` and `CastExpression` cover prefix forms. Most methods call `SetMacroNumber`
 * before consuming anything and hand that number to `AddExpressionMacroName` together with the
 * finished node.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Parser;
using TelraTro.VariableParametrs;
using System;
using System.Collections;
namespace TelraTro.CppParser;
public partial class ParserCpp : CppParserBase
{
	/// <summary>
	/// Returns null only after `SynErr(266)`. One branch builds a named, possibly qualified type
	/// reference, and the other joins the values of one or more keyword tokens into a single type
	/// name.
	/// </summary>
	private void SimpleTypeSpecifier(out TypeReferenceExpression result)
	{
		result = null;
		Expression lNameExpression = null;
		Token globalScopingToken = null;
		Expression detailNode = null;
		TemplateExpression templateExpression = null;
		uint macroNumber = SetMacroNumber();
		// Named form: an optional `170` token, an optional nested-name qualifier and an optional
		// `71` token come before `TypeName`. `GetTypeReference` combines them, and
		// `SetTemplateExpressionSource` attaches the template node, if there is one.
		if (StartOf(26)) {
			if (la.Type == 170) {
				Get();
				globalScopingToken = tToken;
			}
			if (IsNestedNameSpecifier())
				NestedNameSpecifier(out detailNode,true);
			if (la.Type == 71) {
				Get();
				templateExpression = new TemplateExpression();
				templateExpression.SetRange(tToken.Range);
			}
			TypeName(out lNameExpression,true);
			lNameExpression = SetTemplateExpressionSource(templateExpression,lNameExpression);
			result = GetTypeReference(globalScopingToken,detailNode,lNameExpression);
		}
		else if (StartOf(27)) {
			string strTypeName = "";
			Token startToken = null;
			// The optional leading `127`/`113` token starts both the text and the range. The later
			// branches only add it to the text when further tokens follow it.
			if (la.Type == 127 || la.Type == 113) {
				if (la.Type == 127) {
					Get();
				}
				else {
					Get();
				}
				// Values are joined with trailing spaces. Each loop step appends the token
				// consumed before it, and the last token is appended after the branches.
				strTypeName = tToken.Value + " ";
				startToken = tToken;
			}
			if (StartOf(28)) {
				switch (la.Type) {
					case 99: {
						Get();
						break;
					}
					case 169: {
						Get();
						break;
					}
					case 80: {
						Get();
						break;
					}
					case 81: {
						Get();
						break;
					}
					case 136: {
						Get();
						break;
					}
					case 131: {
						Get();
						break;
					}
					case 122: {
						Get();
						break;
					}
					case 212: {
						Get();
						break;
					}
					case 213: {
						Get();
						break;
					}
					default: {
						break;
					}
				}
			}
			else if (la.Type == 123) {
				Get();
				if (la.Type == 122) {
					// The `123` token is written into the text here only when a `122` follows it.
					// Otherwise it is the last token and is appended below.
					strTypeName += tToken.Value + " ";
					if (startToken == null)
						startToken = tToken;
					Get();
				}
			}
			else if (la.Type == 137) {
				Get();
				// Each pass appends the previous token and consumes the next one. All four arms
				// consume exactly one token, so the loop ends only when `la` leaves set 29.
				while (StartOf(29)) {
					strTypeName += tToken.Value + " ";
					if (startToken == null)
						startToken = tToken;
					if (la.Type == 81) {
						Get();
					}
					else if (la.Type == 122) {
						Get();
					}
					else if (la.Type == 136) {
						Get();
					}
					else {
						Get();
					}
				}
			}
			else SynErr(265);
			// This stops the last token being added twice. For example, after a prefix token P
			// followed by `SynErr(265)`, `tToken` is still P and the text stays "P ". With P
			// followed by a `StartOf(28)` token K, the text becomes "P K".
			if (startToken != tToken) {
				strTypeName += tToken.Value;
			}
			// Trim removes the trailing space that the joining leaves behind.
			strTypeName = strTypeName.Trim();
			result = new TypeReferenceExpression(strTypeName);
			// With no prefix, the range is just the final token. Otherwise it runs from the first
			// token recorded to `tToken`.
			if (startToken != null) {
				result.SetRange(GetRange(startToken,tToken));
			}
			else {
				result.SetRange(tToken.Range);
			}
			result.NameRange = GetRange(result);
			AddExpressionMacroName(result,macroNumber);
		}
		else SynErr(266);
	}
	/// <summary>
	/// `parensRange` starts at the token expected as `12` and is widened to the closing `13`. When
	/// no argument begins inside, `methodCallParams` stays null rather than becoming an empty
	/// collection.
	/// </summary>
	private void MethodCallParams(out SourceRange parensRange,out ExpressionCollection methodCallParams)
	{
		methodCallParams = null;
		parensRange = la.Range;
		Expect(12);
		if (StartOf(30)) {
			MethodCallParamList(out methodCallParams);
		}
		Expect(13);
		parensRange = GetRange(parensRange,tToken);
	}
	/// <summary>
	/// Parses one or more assignment expressions separated by `7` tokens. Null items are skipped,
	/// so the count can be lower than the number of separators plus one.
	/// </summary>
	private void ExpressionList(out ExpressionCollection result)
	{
		Expression tmp = null;
		result = new ExpressionCollection();
		AssignmentExpression(out tmp);
		if (tmp != null)
			result.Add(tmp);
		while (la.Type == 7) {
			Get();
			AssignmentExpression(out tmp);
			if (tmp != null)
				result.Add(tmp);
		}
	}
	/// <summary>
	/// `lStart` is taken before the optional tokens, so the range covers the whole qualified name.
	/// The name stored is "~" plus the name from the final `TypeName`; for a name Foo it is "~Foo".
	/// </summary>
	private void PseudoDestructorName(out Expression result)
	{
		Expression lTemp=null;
		Expression lNestedName=null;
		result = null;
		uint macroNumber = SetMacroNumber();
		Token lStart = la;
		if (la.Type == 170) {
			Get();
		}
		if (StartOf(31)) {
			NestedNameSpecifier(out lNestedName,true);
		}
		// The optional qualified part is parsed into `lTemp` and then overwritten by the final
		// `TypeName`, so only the name after the `25` token is used.
		if (StartOf(32)) {
			if (la.Type == 71) {
				Get();
			}
			TypeName(out lTemp,true);
			Expect(170);
		}
		Expect(25);
		TypeName(out lTemp,false);
		// When the final `TypeName` yields null, `result` stays null and no macro name is
		// recorded.
		if (lTemp != null) {
			string lReferenceString = "~" + lTemp.Name;
			result = new ElementReferenceExpression(lReferenceString,GetRange(lStart,lTemp));
			AddExpressionMacroName(result,macroNumber);
		}
	}
	private void MethodCallParamList(out ExpressionCollection parameters)
	{
		Expression lItem = null;
		parameters = new ExpressionCollection();
		MethodCallParam(out lItem);
		if (lItem != null)
			parameters.Add(lItem);
		while (la.Type == 7) {
			Get();
			MethodCallParam(out lItem);
			if (lItem != null)
				parameters.Add(lItem);
		}
	}
	/// <summary>
	/// A `StartOf(33)` token means one or more parameter specifiers followed by a type, and the
	/// result is a `TypeReferenceExpression`. Otherwise the argument is parsed as an ordinary
	/// assignment expression.
	/// </summary>
	private void MethodCallParam(out Expression result)
	{
		result = null;
		TypeReferenceExpression lType = null;
		ArrayStorageClassQualifier paramKind = ArrayStorageClassQualifier.KindUnknown;
		if (StartOf(33)) {
			ParamStartSpecifier(ref paramKind);
			// Each specifier writes `paramKind` in turn, so the last specifier read decides the
			// `ArrayStorageClass` stored on the type.
			while (StartOf(33)) {
				ParamStartSpecifier(ref paramKind);
			}
			TypeId(out lType);
			result = lType;
			if (lType != null) {
				lType.ArrayStorageClass = paramKind;
			}
		}
		else if (StartOf(20)) {
			AssignmentExpression(out result);
		}
		else SynErr(267);
	}
	private void ParamStartSpecifier(ref ArrayStorageClassQualifier arrayStorageClass)
	{
		// A fresh declarator for each call collects the storage-class token. Only the kind derived
		// from it is passed back to the caller.
		CppDeclarator whichPrefix = new CppDeclarator();
		if (StartOf(34)) {
			StorageClassSpecifier(ref whichPrefix);
			// The checks run in this order, so if more than one flag reports true, the later
			// assignment wins.
			if (whichPrefix.IsMutable)
				arrayStorageClass = ArrayStorageClassQualifier.KindMutable;
			if (whichPrefix.IsStatic)
				arrayStorageClass = ArrayStorageClassQualifier.KindStatic;
			if (whichPrefix.IsAuto)
				arrayStorageClass = ArrayStorageClassQualifier.KindAuto;
			if (whichPrefix.IsRegister)
				arrayStorageClass = ArrayStorageClassQualifier.KindRegister;
		}
		else if (la.Type == 107) {
			Get();
			arrayStorageClass = ArrayStorageClassQualifier.KindVolatile;
		}
		else if (la.Type == 135) {
			Get();
			arrayStorageClass = ArrayStorageClassQualifier.KindConst;
		}
		else if (la.Type == 65) {
			Get();
			arrayStorageClass = ArrayStorageClassQualifier.KindExtern;
		}
		else SynErr(268);
	}
	/// <summary>
	/// Records the consumed token on the matching field of the caller's declarator. A null
	/// declarator still consumes the token but records nothing.
	/// </summary>
	private void StorageClassSpecifier(ref CppDeclarator whichPrefix)
	{
		if (la.Type == 72) {
			Get();
			if (whichPrefix != null)
				whichPrefix.AutoToken = tToken;
		}
		else if (la.Type == 112) {
			Get();
			if (whichPrefix != null)
				whichPrefix.RegisterToken = tToken;
		}
		else if (la.Type == 142) {
			Get();
			if (whichPrefix != null)
				whichPrefix.StaticToken = tToken;
		}
		else if (la.Type == 56) {
			Get();
			if (whichPrefix != null)
				whichPrefix.MutableToken = tToken;
		}
		else SynErr(269);
	}
	/// <summary>
	/// The right operand is parsed by recursing into `AssignmentExpression`, so a chain groups to
	/// the right: a = b = c is built as a = (b = c). `op` keeps the operator token so that
	/// `GetAssignmentExpression` can use it.
	/// </summary>
	private void AssignmentExpression(out Expression result)
	{
		result = null;
		Expression lRight = null;
		AssignmentOperatorType lOperator = AssignmentOperatorType.Unknown;
		uint macroNumber =  SetMacroNumber();
		Token op = null;
		ConditionalExpression(out result);
		if (StartOf(35)) {
			AssignmentOperator(out lOperator);
			op = tToken;                                                                 
			AssignmentExpression(out lRight);
			result = GetAssignmentExpression(result,op,lOperator,lRight);
		}
		AddExpressionMacroName(result,macroNumber);
	}
	/// <summary>
	/// Tries, in this order: a prefix operator, the managed `175` creation form, a postfix
	/// expression, the `134` size form, and the `66`/`121` forms with an optional `170` prefix. Any
	/// other token ends in `SynErr(274)`.
	/// </summary>
	private void UnaryExpression(out Expression result)
	{
		result = null;
		Token globalScoping = null;
		bool lClosed = false;
		Expression lExpression = null;
		TypeReferenceExpression type = null;
		ExpressionCollection arrayDimensions = null;
		ExpressionCollection managedParams = null;
		ExpressionCollection newPlacementParams = null;
		Expression arg;
		string newModifierName = string.Empty;
		ArrayKindModifier arrayKind = ArrayKindModifier.Unknown;
		uint macroNumber = SetMacroNumber();
		if (StartOf(36)) {
			UnaryOperator(out globalScoping);
			CastExpression(out result);
			// `UnaryOperator` always returns `tToken`, so the operand is wrapped by
			// `GetExpressionForUnaryOperation` whenever a token has been consumed.
			if (globalScoping != null) {
				result = GetExpressionForUnaryOperation(globalScoping,result);
			}
		}
		else if (IsGcNewExpression()) {
			Expect(175);
			Token start = tToken;
			Expression initializer = null;
			ExpressionCollection dimensions = null;
			NewTypeId(out type,out dimensions,ref arrayKind);
			if (la.Type == 12) {
				NewInitializer(out managedParams);
			}
			if (la.Type == 10) {
				Get();
				if (StartOf(37)) {
					InitializerList(ref initializer);
				}
				Expect(11);
			}
			// Constructor arguments, dimensions and brace initializers are all added as detail
			// nodes, so they appear as children of the creation node.
			result = new ManagedObjectCreationExpression(type,managedParams);
			(result as ManagedObjectCreationExpression).ArrayKind = arrayKind;
			if (managedParams != null) {
				for (int i=0; i<managedParams.Count; i++) {
					result.AddDetailNode(managedParams[i]);
				}
			}
			if (dimensions != null) {
				(result as ManagedObjectCreationExpression).Dimensions = dimensions;
				for (int i=0; i<dimensions.Count; i++) {
					result.AddDetailNode(dimensions[i]);
				}
			}
			// The range is set after the closing `11`, if there is one, so it covers the
			// initializer list.
			result.SetRange(GetRange(start,tToken));
			if (initializer != null) {
				// `InitializerList` always ends by producing an `ArrayInitializerExpression`, so
				// the cast finds one whenever `initializer` is non-null.
				ArrayInitializerExpression arrayinit = initializer as ArrayInitializerExpression;
				for (int i=0; i<arrayinit.Initializers.Count; i++) {
					result.AddDetailNode(arrayinit.Initializers[i]);
				}
				(result as ManagedObjectCreationExpression).ArrayInitializers = arrayinit;
			}
		}
		else if (StartOf(38)) {
			PostfixExpression(out result);
		}
		else if (la.Type == 134) {
			Get();
			Token start = tToken;
			bool parenthized = false;
			if (la.Type == 12) {
				Get();
				parenthized = true;
				// Inside parentheses, `IsTypeId` decides between a type operand and an expression
				// operand. `parenthized` records which outer form was seen.
				if (IsTypeId()) {
					TypeId(out type);
				}
				else if (StartOf(20)) {
					UnaryExpression(out result);
				}
				else SynErr(270);
				Expect(13);
			}
			else if (StartOf(20)) {
				UnaryExpression(out result);
			}
			else SynErr(271);
			// A type operand is preferred over an expression. If neither was parsed, the node is
			// built with a null operand.
			if (type != null)
				lExpression = type;
			else if (result != null)
				lExpression = result;
			result = new SizeOfExpression(lExpression);
			(result as SizeOfExpression).IsParenthizedExpression = parenthized;
			result.SetRange(GetRange(start,tToken));
			result.AddDetailNode(lExpression);
		}
		else if (la.Type == 66 || la.Type == 121 || la.Type == 170) {
			// `start` is the look-ahead token, so the optional `170` prefix is inside the node's
			// range.
			Token start = la;
			if (la.Type == 170) {
				Get();
			}
			if (la.Type == 66) {
				Get();
				newModifierName = tToken.Value;
				if (la.Type == 12) {
					// `NewPlacement` consumes nothing when `IsNewPlacement` rejects the
					// parenthesis. That leaves the `12` token for the parenthesized-type branch
					// below.
					NewPlacement(out newPlacementParams);
				}
				if (StartOf(16)) {
					NewTypeId(out type,out arrayDimensions,ref arrayKind);
					if (la.Type == 12) {
						NewInitializer(out managedParams);
					}
					// The node type follows from two facts: whether dimensions were parsed and
					// whether placement arguments were. For example, placement arguments with
					// dimensions give a `ParametrizedArrayCreateExpression`, and neither gives an
					// `ObjectCreationExpression`.
					if (arrayDimensions == null) {
						if (newPlacementParams == null) {
							result = new ObjectCreationExpression(type,managedParams);
						}
						else {
							result = new ParametrizedObjectCreationExpression(type,managedParams,newPlacementParams);
							for (int i=0; i<newPlacementParams.Count; i++) {
								result.AddDetailNode(newPlacementParams[i]);
							}
						}
						if (managedParams != null) {
							for (int i=0; i<managedParams.Count; i++) {
								result.AddDetailNode(managedParams[i]);
							}
						}
						result.AddNode(type);
						result.SetRange(GetRange(start,tToken));
					}
					else {
						if (newPlacementParams == null) {
							result = new ArrayCreateExpression(type,arrayDimensions);
						}
						else {
							result = new ParametrizedArrayCreateExpression(type,arrayDimensions,newPlacementParams);
							for (int i=0; i<newPlacementParams.Count; i++) {
								result.AddDetailNode(newPlacementParams[i]);
							}
						}
						if (arrayDimensions != null) {
							for (int i=0; i<arrayDimensions.Count; i++) {
								result.AddDetailNode(arrayDimensions[i]);
							}
						}
						// `ArrayKind` is set only when the node passes the `ArrayCreateExpression`
						// test.
						if (result is ArrayCreateExpression) {
							(result as ArrayCreateExpression).ArrayKind = arrayKind;
						}
						result.AddNode(type);
						result.SetRange(GetRange(start,tToken));
					}
				}
				else if (la.Type == 12) {
					Get();
					TypeId(out type);
					Expect(13);
					if (la.Type == 12) {
						NewInitializer(out managedParams);
					}
					if (newPlacementParams == null) {
						result = new ObjectCreationExpression(type,managedParams);
					}
					else {
						result = new ParametrizedObjectCreationExpression(type,managedParams,newPlacementParams);
						for (int i=0; i<newPlacementParams.Count; i++) {
							result.AddDetailNode(newPlacementParams[i]);
						}
					}
					if (managedParams != null) {
						for (int i=0; i<managedParams.Count; i++) {
							result.AddDetailNode(managedParams[i]);
						}
					}
					result.AddNode(type);
					result.SetRange(GetRange(start,tToken));
				}
				else SynErr(272);
				// The flag depends on the exact text of the `66` token, so only a token whose
				// value is "__nogc new" sets it.
				if (result != null && newModifierName == "__nogc new") {
					if (result is ObjectCreationExpression) {
						(result as ObjectCreationExpression).HasNOGCModifier = true;
					}
					if (result is ArrayCreateExpression) {
						(result as ArrayCreateExpression).HasNOGCModifier = true;
					}
				}
			}
			else if (la.Type == 121) {
				Get();
				// A `8` `9` pair directly after the `121` token selects `DeleteArrayExpression`.
				// Without it, a `DeleteExpression` is built.
				if (la.Type == 8) {
					Get();
					Expect(9);
					lClosed = true;
				}
				CastExpression(out arg);
				if (lClosed)
					result = new DeleteArrayExpression(arg);
				else
					result = new DeleteExpression(arg);
				result.AddDetailNode(arg);
				result.SetRange(GetRange(start,tToken));
			}
			else SynErr(273);
		}
		else SynErr(274);
		AddExpressionMacroName(result,macroNumber);
	}
	/// <summary>
	/// Consumes one operator token from the listed types. After the switch, `Operator` is `tToken`,
	/// which is the previous token when `SynErr(275)` consumed nothing.
	/// </summary>
	private void UnaryOperator(out Token Operator)
	{
		Operator = null;
		switch (la.Type) {
			case 22: {
				Get();
				break;
			}
			case 19: {
				Get();
				break;
			}
			case 17: {
				Get();
				break;
			}
			case 18: {
				Get();
				break;
			}
			case 24: {
				Get();
				break;
			}
			case 25: {
				Get();
				break;
			}
			case 51: {
				Get();
				break;
			}
			case 52: {
				Get();
				break;
			}
			case 21: {
				Get();
				break;
			}
			default: SynErr(275); break;
		}
		Operator = tToken;
	}
	private void CastExpression(out Expression result)
	{
		result = null;
		TypeReferenceExpression type = null;
		uint macroNumber =  SetMacroNumber();
		// `IsCastExpression` looks ahead. When it rejects the tokens, the input is parsed as a
		// unary expression.
		if (!IsCastExpression()) {
			UnaryExpression(out result);
		}
		else if (la.Type == 12) {
			Get();
			Token start = tToken;
			TypeId(out type);
			Expect(13);
			// The operand is parsed by recursion, so stacked casts nest from the outside in. The
			// range runs from the opening token to the end of the operand.
			CastExpression(out result);
			TypeCastExpression typeCast = new TypeCastExpression(type,result);
			typeCast.SetRange(GetRange(start,result));
			result = typeCast;
		}
		else SynErr(276);
		AddExpressionMacroName(result,macroNumber);
	}
	/// <summary>
	/// Pointer operators are collected into `postfixes` and then folded onto the base type by
	/// `GetTypeFromPtrOperator`. `arrayKind` is written only when a `187` or `188` token follows,
	/// so otherwise the caller's value is left unchanged.
	/// </summary>
	private void NewTypeId(out TypeReferenceExpression type,out ExpressionCollection arrayDimensions,ref ArrayKindModifier arrayKind)
	{
		type = null;
		arrayDimensions = null;
		CppDeclarator declarator = new CppDeclarator();
		ArrayList postfixes = new ArrayList();
		TypeSpecifierSeq(out type);
		while (IsPtrOperator()) {
			PtrOperator(ref postfixes);
		}
		type = GetTypeFromPtrOperator(type,postfixes);
		if (la.Type == 187 || la.Type == 188) {
			if (la.Type == 187) {
				Get();
				arrayKind = ArrayKindModifier.Before;
			}
			else {
				Get();
				arrayKind = ArrayKindModifier.After;
			}
		}
		if (la.Type == 8) {
			DirectNewDeclarator(out arrayDimensions);
		}
	}
	private void NewInitializer(out ExpressionCollection result)
	{
		// The result is an empty collection, not null, when the parentheses hold no expression
		// list.
		result = new ExpressionCollection();
		Expect(12);
		// Recovery: each token that cannot start the contents is reported with `SynErr(277)` and
		// skipped.
		while (!StartOf(39)) {
			SynErr(277);
			Get();
		}
		if (StartOf(20)) {
			ExpressionList(out result);
		}
		Expect(13);
	}
	private void InitializerList(ref Expression lResult)
	{
		// `lResult` is always an `ArrayInitializerExpression`, even when no clause was added.
		lResult = null;
		ExpressionCollection list = new ExpressionCollection();
		Token start =  tToken;
		Expression element = null;
		uint macroNumber = SetMacroNumber();
		InitializerClause(ref element);
		if (element!=null) list.Add(element);
		// After a `7` separator, a clause is parsed only if one starts there, so a trailing
		// separator adds nothing. For example, "a, b," yields two elements.
		while (la.Type == 7) {
			Get();
			if (StartOf(37)) {
				InitializerClause(ref element);
				if (element!=null)
					list.Add(element);
			}
		}
		element = new ArrayInitializerExpression(list);
		for (int i=0; i<list.Count; i++)
			element.AddDetailNode( list[i] as LanguageElement );
		lResult = element;
		AddExpressionMacroName(lResult,macroNumber);
	}
	/// <summary>
	/// Returns null without consuming any token unless `IsNewPlacement` accepts the look-ahead.
	/// </summary>
	private void NewPlacement(out ExpressionCollection result)
	{
		result = null;
		if (!IsNewPlacement())
			return;
		Expect(12);
		ExpressionList(out result);
		Expect(13);
	}
	private void TypeSpecifierSeq(out TypeReferenceExpression result)
	{
		// The prefix specifiers that `TypeSpecifier` collects into this local declarator are not
		// passed back; only the type is.
		CppDeclarator lPrefixSpecifiers = new CppDeclarator();
		TypeSpecifier(ref lPrefixSpecifiers,out result);
	}
	private void PtrOperator(ref ArrayList BranchTree)
	{
		Token start = null;
		PostfixDeclarator lResult = new PostfixDeclarator();
		ConstVolatileQualifier lConstVolatileSpecifiers = new ConstVolatileQualifier();
		// An optional leading token from set 40 sets `GCType`. Set-40 tokens other than `187`,
		// `188` and `190` are recorded as `gcInterior`.
		if (StartOf(40)) {
			if (la.Type == 187) {
				Get();
				lResult.GCType = GCReferenceType.gcPointer;
			}
			else if (la.Type == 188) {
				Get();
				lResult.GCType = GCReferenceType.gcReference;
			}
			else if (la.Type == 190) {
				Get();
				lResult.GCType = GCReferenceType.gcBoth;
			}
			else {
				Get();
				lResult.GCType = GCReferenceType.gcInterior;
			}
		}
		// `start` is taken after the optional `GCType` token, so the stored range starts after it.
		start = la;
		if (la.Type == 135 || la.Type == 107) {
			CvQualifier(ref lConstVolatileSpecifiers);
			if (StartOf(41)) {
				PtrOperatorCore(ref lResult);
				SetConstVolatile(lResult,lConstVolatileSpecifiers);
			}
			// When `PtrOperatorCore` did not run or left `TypeValue` as Unknown, `MemberType` is
			// set from the qualifiers alone.
			if (lResult.TypeValue ==  TypeReferenceType.Unknown) {
				lResult.MemberType = SetDeclarator(lConstVolatileSpecifiers);
			}
		}
		else if (StartOf(41)) {
			PtrOperatorCore(ref lResult);
		}
		else SynErr(278);
		lResult.RangeValue = GetRange(start,tToken);
		// The declarator is appended to the caller's list, so the pointer operators from repeated
		// calls build up in the order they were read.
		BranchTree.Add(lResult);
	}
	/// <summary>
	/// The first bracket pair accepts a full expression and may be empty. Later pairs accept
	/// constant expressions. Empty pairs add no entry, so [n][4] gives two entries but [][4] gives
	/// one.
	/// </summary>
	private void DirectNewDeclarator(out ExpressionCollection result)
	{
		Expression tmp = null;
		result = new ExpressionCollection();
		Expect(8);
		if (StartOf(20)) {
			Expression(out tmp);
			result.Add(tmp);
		}
		Expect(9);
		while (la.Type == 8) {
			Get();
			if (StartOf(20)) {
				ConstantExpression(out tmp);
				result.Add(tmp);
			}
			Expect(9);
		}
	}
	private void ConstantExpression(out Expression result)
	{
		ConditionalExpression(out result);
	}
	private void ConditionalExpression(out Expression result)
	{
		result = null;
		Expression truePart = null;
		Expression falsePart = null;
		uint macroNumber =  SetMacroNumber();
		LogicalOrExpression(out result);
		// The condition comes from `LogicalOrExpression`, the true part is a full expression, and
		// the false part is an assignment expression. The range runs from the condition to the end
		// of the false part.
		if (la.Type == 28) {
			Get();
			Expression(out truePart);
			Expect(16);
			AssignmentExpression(out falsePart);
			ConditionalExpression conditional = new ConditionalExpression(result,truePart,falsePart);
			conditional.SetRange(GetRange(result,falsePart));
			result = conditional;
		}
		AddExpressionMacroName(result,macroNumber);
	}
	/// <summary>
	/// The loop folds each new operand onto the earlier result, so the level groups to the left: a
	/// || b || c becomes (a || b) || c. The same shape repeats in the four levels below.
	/// </summary>
	private void LogicalOrExpression(out Expression result)
	{
		result = null;
		Expression rightExp = null;
		uint macroNumber =  SetMacroNumber();
		Token tok = null;
		LogicalAndExpression(out result);
		while (la.Type == 48) {
			Get();
			tok = tToken;
			LogicalAndExpression(out rightExp);
			result = GetLogicalOperation(result,LogicalOperator.Or,rightExp,tok);
			AddExpressionMacroName(result,macroNumber);
		}
		AddExpressionMacroName(result,macroNumber);
	}
	private void LogicalAndExpression(out Expression result)
	{
		result = null;
		Expression rightExp = null;
		uint macroNumber =  SetMacroNumber();
		Token tok = null;
		InclusiveOrExpression(out result);
		while (la.Type == 47) {
			Get();
			tok = tToken;
			InclusiveOrExpression(out rightExp);
			result = GetLogicalOperation(result,LogicalOperator.And,rightExp,tok);
			AddExpressionMacroName(result,macroNumber);
		}
		AddExpressionMacroName(result,macroNumber);
	}
	private void InclusiveOrExpression(out Expression result)
	{
		result = null;
		Expression rightExp = null;
		uint macroNumber =  SetMacroNumber();
		Token tok = null;
		ExclusiveOrExpression(out result);
		while (la.Type == 23) {
			Get();
			tok = tToken;
			ExclusiveOrExpression(out rightExp);
			result = GetLogicalOperation(result,LogicalOperator.InclusiveOr,rightExp,tok);
			AddExpressionMacroName(result,macroNumber);
		}
		AddExpressionMacroName(result,macroNumber);
	}
	private void ExclusiveOrExpression(out Expression result)
	{
		result = null;
		Expression rightExp = null;
		uint macroNumber =  SetMacroNumber();
		Token tok = null;
		AndExpression(out result);
		while (la.Type == 26) {
			Get();
			tok = tToken;
			AndExpression(out rightExp);
			result = GetLogicalOperation(result,LogicalOperator.ExclusiveOr,rightExp,tok);
			AddExpressionMacroName(result,macroNumber);
		}
		AddExpressionMacroName(result,macroNumber);
	}
	/// <summary>
	/// Token `22` is mapped to `LogicalOperator.ShortCircutAnd`, and the operands come from
	/// `EqualityExpression`.
	/// </summary>
	private void AndExpression(out Expression result)
	{
		result = null;
		Expression rightExp = null;
		uint macroNumber =  SetMacroNumber();
		Token tok = null;
		EqualityExpression(out result);
		while (la.Type == 22) {
			Get();
			tok = tToken;
			EqualityExpression(out rightExp);
			result = GetLogicalOperation(result,LogicalOperator.ShortCircutAnd,rightExp,tok);
			AddExpressionMacroName(result,macroNumber);
		}
		AddExpressionMacroName(result,macroNumber);
	}
}
