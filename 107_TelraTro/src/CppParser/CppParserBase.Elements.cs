using System;
using System.Collections;
using System.Globalization;
using System.Text;
using DevExpress.CodeRush.StructuralParser;
using TelraTro.VariableParametrs;

namespace TelraTro.CppParser
{
	/// <summary>
	/// The elements the productions build: members from their declarators, namespaces and
	/// references, and the expressions of the operators and literals.
	/// </summary>
	public abstract partial class CppParserBase
	{
		const string OperatorPrefix = "operator ";

		#region Members
		/// <summary>The access label in force in the type body being read, or null before the first.</summary>
		protected Token CurrentVisibilityToken
		{
			get { return _VisibilityTokens.Count == 0 ? null : _VisibilityTokens.Peek() as Token; }
			set
			{
				if (_VisibilityTokens.Count > 0)
					_VisibilityTokens.Pop();
				_VisibilityTokens.Push(value);
			}
		}
		protected MemberVisibility CurrentMemberVisibility
		{
			get { return _MemberVisibilities.Count == 0 || _MemberVisibilities.Peek() == null ? MemberVisibility.Private : (MemberVisibility)_MemberVisibilities.Peek(); }
			set
			{
				if (_MemberVisibilities.Count > 0)
					_MemberVisibilities.Pop();
				_MemberVisibilities.Push(value);
			}
		}
		protected Class GetContextClass()
		{
			return Context as Class;
		}

		/// <summary>A method with its body (the body is read into it next).</summary>
		protected Method GetMethod(CppDeclarator declarator, TypeReferenceExpression type, Expression name)
		{
			return InitMethod(new Method(), declarator, type, name);
		}
		/// <summary>A method declared without its body.</summary>
		protected Method GetMethodPrototype(CppDeclarator declarator, TypeReferenceExpression type, Expression name)
		{
			return InitMethod(new MethodPrototype(), declarator, type, name);
		}
		/// <summary>
		/// The method's name (an operator's without "operator", a conversion operator's from its
		/// type), the class qualifying a definition outside its class (A::f), the return type,
		/// parameters and the specifiers written with it.
		/// </summary>
		Method InitMethod(Method method, CppDeclarator declarator, TypeReferenceExpression type, Expression name)
		{
			string methodName = name.Name ?? string.Empty;
			method.IsClassOperator = _IsClassOperator;
			if (_IsConversionOperator)
			{
				method.MethodType = MethodTypeEnum.Conversion;
				type = name as TypeReferenceExpression;
				methodName = type == null ? methodName : type.ToString();
				_IsConversionOperator = false;
			}
			else if (_IsClassOperator && methodName.StartsWith(OperatorPrefix))
				methodName = methodName.Substring(OperatorPrefix.Length);
			method.Name = methodName;
			method.NameRange = name.NameRange.IsEmpty ? name.Range : name.NameRange;
			ReferenceExpressionBase reference = name as ReferenceExpressionBase;
			if (reference != null && reference.Qualifier != null && !(name is TypeReferenceExpression))
				method.SetNameQualifier(reference.Qualifier);
			if (type != null)
			{
				method.MemberTypeReference = type;
				method.TypeRange = type.Range;
				if (method.MethodType != MethodTypeEnum.Conversion)
					method.MethodType = type.Name == "void" && !type.HasElementType ? MethodTypeEnum.Void : MethodTypeEnum.Function;
			}
			else if (reference != null && reference.Qualifier != null && reference.Qualifier.Name == methodName)
				method.IsConstructor = true;
			SetParameters(method, declarator.ParameterCollection);
			method.ParamOpenRange = declarator.ParamOpenRange;
			method.ParamCloseRange = declarator.ParamCloseRange;
			method.IsMemberFunctionConst = declarator.IsMemberFunctionConst;
			WritePrefixFlags(declarator, method);
			method.SetRange(GetRange(GetRange(declarator.RangeVariable, type), GetRange(name, declarator.ParamCloseRange)));
			return method;
		}
		static void SetParameters(MemberWithParameters member, LanguageElementCollection parameters)
		{
			if (parameters == null)
				return;
			foreach (LanguageElement parameter in parameters)
				if (parameter is Param)
					member.AddParameter((Param)parameter);
		}
		/// <summary>
		/// The specifiers written with a declaration, as the element's modifiers (static, virtual,
		/// inline, typedef ... and the C++/CLI ones after a function: abstract, new, override,
		/// sealed; "= 0" makes it pure virtual).
		/// </summary>
		protected void WritePrefixFlags(CppDeclarator declarator, LanguageElement element)
		{
			AccessSpecifiedElement target = element as AccessSpecifiedElement;
			if (declarator == null || target == null)
				return;
			if (declarator.IsStatic)
				target.IsStatic = true;
			if (declarator.IsVirtual)
				target.IsVirtual = true;
			if (declarator.IsInline)
				target.IsInline = true;
			if (declarator.IsExplicit)
				target.IsExplicit = true;
			if (declarator.IsFriend)
				target.IsFriend = true;
			if (declarator.IsMutable)
				target.IsMutable = true;
			if (declarator.IsAuto)
				target.IsAuto = true;
			if (declarator.IsRegister)
				target.IsRegister = true;
			if (declarator.IsNew)
				target.IsNew = true;
			if (declarator.IsAbstract)
				target.IsAbstract = true;
			if (declarator.IsOverride)
				target.IsOverride = true;
			if (declarator.IsSealed)
				target.IsSealed = true;
			if (declarator.IsNullBody)
				target.IsPureVirtual = true;
			BaseVariable variable = target as BaseVariable;
			if (declarator.IsTypeDef && variable != null)
				variable.IsTypeDef = true;
		}
		/// <summary>The names a C++/CLI member overrides explicitly (void f() = I::f).</summary>
		protected void AddOverridenList(Member member, CppDeclarator declarator)
		{
			if (member == null || declarator == null)
				return;
			foreach (Expression expression in declarator.OverrideList)
				if (expression != null)
					member.AddImplementsExpression(expression);
		}
		/// <summary>virtual or static written before a property's or event's type.</summary>
		protected void SetStaticVirtual(AccessSpecifiedElement element)
		{
			if (element == null)
				return;
			if (_StaticToken != null)
				element.IsStatic = true;
			if (_VirtualToken != null)
				element.IsVirtual = true;
		}
		/// <summary>A member begins at the virtual or static written before it.</summary>
		protected void SetStaticVirtualRanges(LanguageElement element, CppDeclarator declarator)
		{
			if (element == null)
				return;
			SetStaticVirtual(element as AccessSpecifiedElement);
			Token[] tokens = { _VirtualToken, _StaticToken, declarator == null ? null : declarator.VirtualToken, declarator == null ? null : declarator.StaticToken };
			foreach (Token token in tokens)
				if (token != null && token.Range.Start < element.Range.Start)
					element.SetRange(GetRange(token, element));
		}
		/// <summary>The generic header read before a type or method (generic &lt;class T&gt;) belongs to it.</summary>
		protected void LinkGeneric(AccessSpecifiedElement element)
		{
			if (element == null || _GenericModifier == null || _IsGenericContext)
				return;
			element.SetGenericModifier(_GenericModifier);
			element.SetRange(GetRange(_GenericModifier, element));
			_GenericModifier = null;
		}
		/// <summary>A template's parameters (template parameters, and value parameters such as int N).</summary>
		protected void SetTemplateParameters(LanguageElementCollection parameters, LanguageElement template)
		{
			if (parameters == null || template == null)
				return;
			foreach (LanguageElement parameter in parameters)
				template.AddDetailNode(parameter);
		}
		/// <summary>The attribute sections read before a declaration go to the element it makes (to the context when it makes none).</summary>
		protected void AddAttributes(LanguageElement element)
		{
			LanguageElementCollection attributes = _Attributes;
			_Attributes = null;
			AddAttributes(element, attributes);
		}
		protected void AddAttributes(LanguageElement element, LanguageElementCollection attributes)
		{
			if (attributes == null)
				return;
			CodeElement target = element as CodeElement;
			foreach (LanguageElement section in attributes)
			{
				if (target != null)
				{
					target.AttributeSections.Add(section);
					section.SetParent(target);
				}
				else
					AddNode(section);
			}
		}
		protected bool HasTypedefPrefix(CppDeclarator declarator)
		{
			return declarator != null && declarator.IsTypeDef;
		}
		/// <summary>A storage class written before a type's definition (static struct {...} s;) is the type's too.</summary>
		protected void SetStorageClassSpecifier(AccessSpecifiedElement element)
		{
			if (element == null || string.IsNullOrEmpty(StorageClassSpecifierString))
				return;
			foreach (string word in StorageClassSpecifierString.Split(' '))
			{
				if (word == "static")
					element.IsStatic = true;
				else if (word == "mutable")
					element.IsMutable = true;
				else if (word == "extern")
					element.IsExtern = true;
			}
		}
		/// <summary>
		/// The variable a declarator declares: initialized where it has an initializer, constant
		/// or volatile as its type is, a function pointer where its declarator makes one.
		/// </summary>
		protected BaseVariable CreatorVariable(CppDeclarator declarator, TypeReferenceExpression type, string typeName, Expression name, Expression initializer, SourceRange operatorRange)
		{
			if (declarator.IsFunctionPointer)
				type = ConvertToFunctionPointer(declarator, type);
			bool isConst = type != null && type.IsConst && !type.IsPointerType && !type.IsReferenceType;
			bool isVolatile = type != null && type.IsVolatile && !type.IsPointerType && !type.IsReferenceType;
			string variableName = name == null ? string.Empty : name.Name;
			BaseVariable result;
			if (initializer == null)
				result = isVolatile ? new Volatile() : new Variable();
			else
			{
				InitializedVariable initialized;
				if (isConst)
					initialized = isVolatile ? new ConstVolatile() : new Const();
				else
					initialized = isVolatile ? new InitializedVolatile() : new InitializedVariable();
				initialized.Expression = initializer;
				initialized.IsShortInitialize = declarator.IsShortInitializer;
				result = initialized;
			}
			result.Name = variableName;
			if (name != null)
				result.NameRange = name.NameRange.IsEmpty ? name.Range : name.NameRange;
			SetMemberType(result, type, typeName);
			WritePrefixFlags(declarator, result);
			declarator.ResetShortInitializer();
			return result;
		}
		static void SetMemberType(Member member, TypeReferenceExpression type, string typeName)
		{
			if (type != null)
			{
				member.MemberTypeReference = type;
				member.TypeRange = type.Range;
			}
			else if (!string.IsNullOrEmpty(typeName))
				member.MemberType = typeName;
		}
		/// <summary>A bit field (int flag : 1); one without a name pads the bits.</summary>
		protected BaseVariable GetBitField(CppDeclarator declarator, TypeReferenceExpression type, string typeName, Token name, Expression width)
		{
			Variable result = new Variable();
			result.Name = name == null ? string.Empty : name.Value;
			if (name != null)
				result.NameRange = name.Range;
			SetMemberType(result, type, typeName);
			WritePrefixFlags(declarator, result);
			result.BitFieldWidth = width;
			return result;
		}
		/// <summary>A parameter: its type (a function pointer where the declarator makes one) and default value.</summary>
		protected Param CreateParameter(CppDeclarator declarator, TypeReferenceExpression type, string typeName, string name, Expression defaultValue, Expression nameExpression)
		{
			if (declarator.IsFunctionPointer)
				type = ConvertToFunctionPointer(declarator, type);
			Param result = new Param(name ?? string.Empty);
			SetMemberType(result, type, typeName);
			if (nameExpression != null)
				result.NameRange = nameExpression.Range;
			if (defaultValue != null)
				result.DefaultValueExpression = defaultValue;
			WritePrefixFlags(declarator, result);
			return result;
		}
		/// <summary>An indexed property's parameter: its type alone.</summary>
		protected void CreatePropertyIndexerParam(TypeReferenceExpression type, LanguageElementCollection indexers)
		{
			if (type == null || indexers == null)
				return;
			Param parameter = new Param(string.Empty);
			SetMemberType(parameter, type, type.Name);
			parameter.SetRange(type.Range);
			indexers.Add(parameter);
		}
		/// <summary>
		/// A C++/CLI property: it becomes the context its accessors are read into, with an access
		/// label scope of its own (the caller closes both).
		/// </summary>
		protected Property CreateProperty(TypeReferenceExpression type, Expression name, SourceRange start)
		{
			if (name == null)
				return null;
			Property property = new Property(name.Name);
			property.NameRange = name.NameRange.IsEmpty ? name.Range : name.NameRange;
			SetMemberType(property, type, null);
			property.SetRange(GetRange(start, name));
			ReferenceExpressionBase reference = name as ReferenceExpressionBase;
			if (reference != null && reference.Qualifier != null)
				property.SetNameQualifier(reference.Qualifier);
			property.SetVisibility(Context is Struct ? MemberVisibility.Public : MemberVisibility.Private);
			if (CurrentVisibilityToken != null)
				property.SetVisibility(CurrentMemberVisibility, CurrentVisibilityToken);
			SetStaticVirtual(property);
			OpenContext(property);
			AddAttributes(property);
			_MemberVisibilities.Push(null);
			_VisibilityTokens.Push(null);
			return property;
		}
		/// <summary>A property whose accessors are all abstract is abstract.</summary>
		protected void CheckPropertyForAbstract(Property property)
		{
			if (property == null)
				return;
			bool hasAccessors = false;
			foreach (LanguageElement node in property.Nodes)
			{
				Accessor accessor = node as Accessor;
				if (accessor == null)
					continue;
				hasAccessors = true;
				if (!accessor.IsAbstract && !accessor.IsPureVirtual)
					return;
			}
			if (hasAccessors)
				property.IsAbstract = true;
		}
		protected Accessor GetAccessorGet(CppDeclarator declarator, TypeReferenceExpression type, Expression name)
		{
			return InitAccessor(new Get(), declarator, type, name);
		}
		protected Accessor GetAccessorSet(CppDeclarator declarator, TypeReferenceExpression type, Expression name)
		{
			return InitAccessor(new Set(), declarator, type, name);
		}
		protected Accessor GetAccessorAdd(CppDeclarator declarator, TypeReferenceExpression type, Expression name)
		{
			return InitAccessor(new EventAdd(), declarator, type, name);
		}
		protected Accessor GetAccessorRemove(CppDeclarator declarator, TypeReferenceExpression type, Expression name)
		{
			return InitAccessor(new EventRemove(), declarator, type, name);
		}
		protected Accessor GetAccessorRaise(CppDeclarator declarator, TypeReferenceExpression type, Expression name)
		{
			return InitAccessor(new EventRaise(), declarator, type, name);
		}
		Accessor InitAccessor(Accessor accessor, CppDeclarator declarator, TypeReferenceExpression type, Expression name)
		{
			accessor.NameRange = name.NameRange.IsEmpty ? name.Range : name.NameRange;
			SetMemberType(accessor, type, null);
			PropertyAccessor propertyAccessor = accessor as PropertyAccessor;
			if (propertyAccessor != null)
				propertyAccessor.AcessorType = type;
			if (declarator.ParameterCollection != null)
				foreach (LanguageElement parameter in declarator.ParameterCollection)
					if (parameter is Param)
						accessor.AddParameter((Param)parameter);
			WritePrefixFlags(declarator, accessor);
			return accessor;
		}
		/// <summary>A C++/CLI delegate (delegate void Handler(int);), added where it is declared.</summary>
		protected void GetDelegate(TypeReferenceExpression returnType, Expression name, CppDeclarator declarator, Token visibilityToken, MemberVisibility visibility, SourceRange start, SourceRange end)
		{
			if (name == null)
				return;
			DelegateDefinition result = new DelegateDefinition(name.Name);
			result.NameRange = name.NameRange.IsEmpty ? name.Range : name.NameRange;
			result.SetMemberTypeReference(returnType);
			if (declarator != null && declarator.ParameterCollection != null)
				foreach (LanguageElement parameter in declarator.ParameterCollection)
					if (parameter is Param)
						result.AddParameter((Param)parameter);
			result.SetVisibility(Context is Struct ? MemberVisibility.Public : MemberVisibility.Private);
			if (visibilityToken != null)
				result.SetVisibility(visibility, visibilityToken);
			result.SetRange(GetRange(start, end));
			AddNode(result);
			AddAttributes(result);
			DeclareType(result.Name, Context);
		}
		#endregion

		#region Namespaces and references
		protected Namespace GetNamespace(Token name)
		{
			Namespace result = new Namespace(name == null ? string.Empty : name.Value);
			if (name != null)
				result.NameRange = name.Range;
			return result;
		}
		/// <summary>A namespace alias (namespace A = B::C;), or a using directive when no alias is given.</summary>
		protected NamespaceReference GetNamespaceReference(Token alias, string name, ElementReferenceExpression expression)
		{
			NamespaceReference result = alias == null ? new NamespaceReference(name) : new NamespaceReference(alias.Value, name);
			if (alias != null)
				result.AliasNameRange = alias.Range;
			if (expression != null)
			{
				result.NameRange = expression.Range;
				result.AddDetailNode(expression);
			}
			return result;
		}
		/// <summary>An alias names a namespace from here on, as the namespace's own name does.</summary>
		protected void SetAliases(string name, Token alias, ElementReferenceExpression expression)
		{
			if (alias != null && !string.IsNullOrEmpty(name))
				DeclareType(alias.Value, Context);
		}
		/// <summary>A using directive (using namespace A::B;): a namespace reference, kept in the file's record too.</summary>
		protected void ProcessUsingNamespaceDirective(string name, ElementReferenceExpression expression, Token start)
		{
			NamespaceReference reference = GetNamespaceReference(null, name, expression);
			reference.SetRange(GetRange(start, la.Type == 15 ? la : tToken));
			AddNode(reference);
			if (_ParsedFile != null && !string.IsNullOrEmpty(name) && !_ParsedFile.UsingList.Contains(name))
				_ParsedFile.UsingList.Add(name);
		}
		/// <summary>A using declaration (using A::f;).</summary>
		protected UsingDeclaration GetUsingDeclaration(Expression expression)
		{
			UsingDeclaration result = new UsingDeclaration();
			if (expression != null)
			{
				result.Name = expression.Name;
				result.NameRange = expression.NameRange.IsEmpty ? expression.Range : expression.NameRange;
				result.Expression = expression;
			}
			return result;
		}
		#endregion

		#region Expressions
		/// <summary>A number, character or boolean literal, with its value.</summary>
		protected Expression GetPrimitiveExpression(Token token, PrimitiveType type)
		{
			PrimitiveExpression result = new PrimitiveExpression(token.Value, token.Range);
			result.PrimitiveType = type;
			result.PrimitiveValue = GetPrimitiveValue(token.Value, type);
			return result;
		}
		static object GetPrimitiveValue(string text, PrimitiveType type)
		{
			switch (type)
			{
				case PrimitiveType.Boolean:
					return text == "true";
				case PrimitiveType.Char:
					string content = UnquoteLiterals(text);
					return content.Length == 0 ? '\0' : content[0];
				case PrimitiveType.Void:
				case PrimitiveType.Null:
					return null;
				case PrimitiveType.Single:
				case PrimitiveType.Double:
					double number;
					string digits = text.TrimEnd('f', 'F', 'l', 'L');
					if (!double.TryParse(digits, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
						return text;
					return type == PrimitiveType.Single ? (object)(float)number : number;
			}
			ulong value;
			if (!TryParseInteger(text, out value))
				return text;
			switch (type)
			{
				case PrimitiveType.UInt32:
					return (uint)value;
				case PrimitiveType.Int64:
					return (long)value;
				case PrimitiveType.UInt64:
					return value;
			}
			return value <= int.MaxValue ? (object)(int)value : (long)value;
		}
		/// <summary>A decimal, hexadecimal (0x) or octal (leading 0) integer with its suffixes (u, l, i64).</summary>
		static bool TryParseInteger(string text, out ulong value)
		{
			value = 0;
			string digits = text.ToLowerInvariant();
			int end = digits.IndexOf("i64");
			if (end >= 0)
				digits = digits.Substring(0, end);
			digits = digits.TrimEnd('u', 'l');
			try
			{
				if (digits.StartsWith("0x"))
					value = Convert.ToUInt64(digits.Substring(2), 16);
				else if (digits.Length > 1 && digits[0] == '0')
					value = Convert.ToUInt64(digits, 8);
				else
					value = Convert.ToUInt64(digits, 10);
				return true;
			}
			catch (FormatException)
			{
				return false;
			}
			catch (OverflowException)
			{
				return false;
			}
			catch (ArgumentException)
			{
				return false;
			}
		}
		/// <summary>A string literal (adjacent literals joined: "a" "b"), with its text as value.</summary>
		protected Expression GetPrimitiveForStringLiteral(string text, SourceRange range)
		{
			PrimitiveExpression result = new PrimitiveExpression(text, range);
			result.PrimitiveType = PrimitiveType.String;
			result.PrimitiveValue = UnquoteLiterals(text);
			return result;
		}
		/// <summary>The text inside the quotes of each literal, escapes read ("a\n" "b": a, line feed, b).</summary>
		static string UnquoteLiterals(string text)
		{
			StringBuilder result = new StringBuilder();
			char quote = '\0';
			for (int i = 0; text != null && i < text.Length; i++)
			{
				char c = text[i];
				if (quote == '\0')
				{
					if (c == '"' || c == '\'')
						quote = c;
					continue;
				}
				if (c == quote)
				{
					quote = '\0';
					continue;
				}
				if (c == '\\' && i + 1 < text.Length)
				{
					c = text[++i];
					switch (c)
					{
						case 'n': c = '\n'; break;
						case 't': c = '\t'; break;
						case 'r': c = '\r'; break;
						case '0': c = '\0'; break;
						case 'a': c = '\a'; break;
						case 'b': c = '\b'; break;
						case 'f': c = '\f'; break;
						case 'v': c = '\v'; break;
					}
				}
				result.Append(c);
			}
			return result.ToString();
		}
		protected Expression GetBinaryExpression(Expression left, Token operatorToken, Expression right)
		{
			BinaryOperatorExpression result = new BinaryOperatorExpression(left, operatorToken.Value, right);
			return SetOperator(result, operatorToken, left, right);
		}
		protected Expression GetRelationalOperation(Expression left, Token operatorToken, Expression right)
		{
			RelationalOperator relational = RelationalOperator.None;
			switch (operatorToken.Type)
			{
				case 43: relational = RelationalOperator.Equality; break;
				case 44: relational = RelationalOperator.Inequality; break;
				case 30: relational = RelationalOperator.LessThan; break;
				case 29: relational = RelationalOperator.GreaterThan; break;
				case 45: relational = RelationalOperator.LessOrEqual; break;
				case 46: relational = RelationalOperator.GreaterOrEqual; break;
			}
			return SetOperator(new RelationalOperation(left, relational, right), operatorToken, left, right);
		}
		protected Expression GetLogicalOperation(Expression left, LogicalOperator logicalOperator, Expression right, Token operatorToken)
		{
			return SetOperator(new LogicalOperation(left, logicalOperator, right), operatorToken, left, right);
		}
		protected Expression GetAssignmentExpression(Expression left, Token operatorToken, AssignmentOperatorType assignmentOperator, Expression right)
		{
			AssignmentExpression result = new AssignmentExpression(left, operatorToken.Value, right);
			result.AssignmentOperatorType = assignmentOperator;
			SetElementReferenceModified(left);
			return SetOperator(result, operatorToken, left, right);
		}
		/// <summary>The operator as written and where; the expression spans its operands.</summary>
		Expression SetOperator(BinaryOperatorExpression expression, Token operatorToken, Expression left, Expression right)
		{
			if (operatorToken != null)
			{
				expression.OperatorText = operatorToken.Value;
				expression.OperatorRange = operatorToken.Range;
			}
			expression.SetRange(GetRange(GetRange(left, operatorToken), right));
			return expression;
		}
		/// <summary>A prefix operator on its operand (*p, &amp;x, -x, !b, ~m, ++i, C++/CLI's %x).</summary>
		protected Expression GetExpressionForUnaryOperation(Token operatorToken, Expression operand)
		{
			Expression result;
			switch (operatorToken.Type)
			{
				case 22:
				case 21:
					result = new AddressOfExpression(operand);
					break;
				case 51:
					result = new UnaryIncrement(operand, false);
					SetElementReferenceModified(operand);
					break;
				case 52:
					result = new UnaryDecrement(operand, false);
					SetElementReferenceModified(operand);
					break;
				case 24:
					result = new LogicalInversion(operand);
					break;
				default:
					UnaryOperatorType type = operatorToken.Type == 19 ? UnaryOperatorType.Dereference
						: operatorToken.Type == 17 ? UnaryOperatorType.UnaryPlus
						: operatorToken.Type == 18 ? UnaryOperatorType.UnaryNegation
						: UnaryOperatorType.BitwiseNot;
					result = new UnaryOperatorExpression(type, operand, false);
					break;
			}
			UnaryOperatorExpression unary = result as UnaryOperatorExpression;
			if (unary != null)
				unary.OperatorRange = operatorToken.Range;
			result.SetRange(GetRange(operatorToken, operand));
			return result;
		}
		/// <summary>A call of what the expression names, with its arguments and parentheses.</summary>
		protected Expression GetMethodCallExpression(Expression target, ExpressionCollection arguments, Token closeParen, SourceRange parensRange)
		{
			// A plain name that is called names the function: it is the call's method reference.
			ElementReferenceExpression name = target as ElementReferenceExpression;
			if (name != null && name.GetType() == typeof(ElementReferenceExpression))
			{
				MethodReferenceExpression method = new MethodReferenceExpression(name.Name, name.Range);
				method.NameRange = name.NameRange;
				method.NameQualifier = name.NameQualifier;
				method.TypeArguments = name.TypeArguments;
				target = method;
			}
			MethodCallExpression result = arguments == null ? new MethodCallExpression(target) : new MethodCallExpression(target, arguments);
			result.ParensRange = parensRange;
			result.SetRange(GetRange(target, closeParen));
			return result;
		}
		/// <summary>The variable a ++, -- or assignment writes to.</summary>
		protected void SetElementReferenceModified(Expression expression)
		{
			ElementReferenceExpression reference = expression as ElementReferenceExpression;
			if (reference != null)
				reference.IsModified = true;
		}
		#endregion
	}
}
