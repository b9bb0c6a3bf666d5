using System;
using System.Collections;
using System.Globalization;
using System.Text;
using DevExpress.CodeRush.StructuralParser;

namespace TelraTro
{
	/// <summary>
	/// Writes expressions and type references as C++ (with the C++/CLI forms: nullptr, gcnew,
	/// T::typeid). Members are reached with "." on objects, "-&gt;" through pointers and "::"
	/// through types and namespaces.
	/// </summary>
	public class CppExpressionCodeGen : ExpressionCodeGenBase
	{
		public CppExpressionCodeGen(CodeGen codeGen)
			: base(codeGen)
		{
		}

		/// <summary>
		/// The kinds C++ adds to the base's (delete, delete[], the comma operator, the
		/// constructor-style initializer), then those of the base.
		/// </summary>
		public override bool GenerateElement(LanguageElement element)
		{
			if (element is DeleteExpression)
			{
				Code.Write(element is DeleteArrayExpression ? "delete[] " : "delete ");
				CodeGen.GenerateElement(((DeleteExpression)element).Expression);
			}
			else if (element is ComplexExpression)
				GenerateExpressionList(((ComplexExpression)element).Expressions);
			else if (element is ShortInitializeExpression)
				WriteArguments("(", ((ShortInitializeExpression)element).Arguments, ")");
			else
				return base.GenerateElement(element);
			return true;
		}

		void WriteOperator(string text)
		{
			Code.Write(" ");
			Code.Write(text);
			Code.Write(" ");
		}
		/// <summary>"keyword(expression)".</summary>
		void WriteCall(string keyword, LanguageElement argument)
		{
			Code.Write(keyword);
			Code.Write("(");
			CodeGen.GenerateElement(argument);
			Code.Write(")");
		}
		void WriteArguments(string open, ICollection arguments, string close)
		{
			Code.Write(open);
			if (arguments != null)
				GenerateExpressionList(arguments);
			Code.Write(close);
		}
		/// <summary>The qualifier and the operator that reaches the member through it, where there is one.</summary>
		void WriteQualifier(Expression qualifier, string delimiter)
		{
			if (qualifier == null)
				return;
			CodeGen.GenerateElement(qualifier);
			Code.Write(delimiter);
		}
		/// <summary>"-&gt;" through a pointer or this, "::" through a type or namespace, "." on an object.</summary>
		static string GetDelimiter(Expression reference)
		{
			if (reference is PointerElementReference || reference is PointerMethodReference || (reference as IHasQualifier)?.Qualifier is ThisReferenceExpression)
				return "->";
			if (reference is CppQualifiedElementReference || reference is QualifiedNestedReference || reference is QualifiedMethodReference)
				return "::";
			return ".";
		}
		void WriteTypeArguments(ReferenceExpressionBase reference)
		{
			if (reference.TypeArguments == null || reference.TypeArguments.Count == 0)
				return;
			WriteArguments("<", reference.TypeArguments, ">");
		}
		/// <summary>"{ a, b }", or "{}" for none.</summary>
		void WriteInitializers(InitializerExpressionBase expression)
		{
			if (expression.Initializers.Count == 0)
			{
				Code.Write("{}");
				return;
			}
			Code.Write("{ ");
			GenerateExpressionList(expression.Initializers);
			Code.Write(" }");
		}

		protected override void GenerateSnippetExpression(SnippetExpression expression)
		{
			Code.Write(expression.Name);
		}
		protected override void GenerateNullLiteral()
		{
			Code.Write("nullptr");
		}
		/// <summary>The literal as it was written; a literal built from a value is written from the value.</summary>
		protected override void GeneratePrimitiveExpression(PrimitiveExpression expression)
		{
			if (!string.IsNullOrEmpty(expression.Name))
				Code.Write(expression.Name);
			else
				Code.Write(GetLiteral(expression.PrimitiveValue));
		}
		/// <summary>The C++ literal of a value: strings and chars quoted and escaped, numbers in invariant form with their suffix.</summary>
		public static string GetLiteral(object value)
		{
			if (value == null)
				return "nullptr";
			if (value is string)
				return "\"" + Escape((string)value, '"') + "\"";
			if (value is char)
				return "'" + Escape(value.ToString(), '\'') + "'";
			if (value is bool)
				return (bool)value ? "true" : "false";
			string text = Convert.ToString(value, CultureInfo.InvariantCulture);
			if (value is float)
				return (text.IndexOfAny(new[] { '.', 'E' }) < 0 ? text + ".0" : text) + "f";
			if (value is double || value is decimal)
				return text.IndexOfAny(new[] { '.', 'E' }) < 0 ? text + ".0" : text;
			if (value is long)
				return text + "LL";
			if (value is uint)
				return text + "u";
			if (value is ulong)
				return text + "ull";
			return text;
		}
		static string Escape(string text, char quote)
		{
			StringBuilder result = new StringBuilder();
			foreach (char c in text)
			{
				switch (c)
				{
					case '\\': result.Append("\\\\"); break;
					case '\r': result.Append("\\r"); break;
					case '\n': result.Append("\\n"); break;
					case '\t': result.Append("\\t"); break;
					case '\0': result.Append("\\0"); break;
					default:
						if (c == quote)
							result.Append('\\');
						result.Append(c);
						break;
				}
			}
			return result.ToString();
		}

		/// <summary>
		/// A type as a cast or template argument writes it: the element type (with its qualifier,
		/// GC keyword and template arguments), then its pointer, reference and array levels
		/// (int*, String^, int[5]).
		/// </summary>
		protected override void GenerateTypeReferenceExpression(TypeReferenceExpression expression)
		{
			CppHelperCodeGen.GetSourceType(CodeGen, expression);
			CppHelperCodeGen.GenerateWithoutSourceType(CodeGen, expression);
		}
		protected override void GenerateQualifiedAliasExpression(QualifiedAliasExpression expression)
		{
			WriteQualifier(expression.Qualifier, "::");
			Code.Write(expression.Name);
		}
		protected override void GenerateQualifiedElementReference(QualifiedElementReference expression)
		{
			GenerateElementReferenceExpression(expression);
		}
		protected override void GenerateElementReferenceExpression(ElementReferenceExpression expression)
		{
			WriteQualifier(expression.Qualifier, GetDelimiter(expression));
			Code.Write(expression.Name);
			WriteTypeArguments(expression);
		}
		protected override void GenerateMethodReferenceExpression(MethodReferenceExpression expression)
		{
			WriteQualifier(expression.Qualifier, GetDelimiter(expression));
			Code.Write(expression.Name);
			WriteTypeArguments(expression);
		}
		/// <summary>The base class as Visual C++ names it.</summary>
		protected override void GenerateBaseReferenceExpression(BaseReferenceExpression expression)
		{
			Code.Write("__super");
		}
		protected override void GenerateThisReferenceExpression(ThisReferenceExpression expression)
		{
			Code.Write("this");
		}
		protected override void GenerateMethodCallExpression(MethodCallExpression expression)
		{
			CodeGen.GenerateElement(expression.Qualifier);
			WriteArguments("(", expression.Arguments, ")");
		}
		/// <summary>new T(args) on the native heap.</summary>
		protected override void GenerateObjectCreationExpression(ObjectCreationExpression expression)
		{
			WriteCreation("new ", expression);
		}
		/// <summary>gcnew T(args) on the managed heap.</summary>
		protected override void GenerateManagedObjectCreationExpression(ManagedObjectCreationExpression expression)
		{
			WriteCreation("gcnew ", expression);
		}
		void WriteCreation(string keyword, ObjectCreationExpression expression)
		{
			Code.Write(keyword);
			CodeGen.GenerateElement(expression.ObjectType);
			WriteArguments("(", expression.Arguments, ")");
			if (expression.ObjectInitializer != null)
			{
				Code.Write(" ");
				CodeGen.GenerateElement(expression.ObjectInitializer);
			}
		}
		/// <summary>
		/// new T[n] for a native array, gcnew array&lt;T&gt;(n) for a managed one (array&lt;T, 2&gt;
		/// for more dimensions), then the initializer where there is one.
		/// </summary>
		protected override void GenerateArrayCreateExpression(ArrayCreateExpression expression)
		{
			if (expression is ManagedArrayCreateExpression)
			{
				Code.Write("gcnew array<");
				CodeGen.GenerateElement(expression.BaseType);
				if (expression.Dimensions.Count > 1)
					Code.Write(", " + expression.Dimensions.Count.ToString(CultureInfo.InvariantCulture));
				Code.Write(">");
				if (expression.Dimensions.Count > 0 || expression.Initializer == null)
					WriteArguments("(", expression.Dimensions, ")");
			}
			else
			{
				Code.Write("new ");
				CodeGen.GenerateElement(expression.BaseType);
				WriteArguments("[", expression.Dimensions, "]");
			}
			if (expression.Initializer != null)
			{
				Code.Write(" ");
				CodeGen.GenerateElement(expression.Initializer);
			}
		}
		protected override void GenerateArrayInitializerExpression(ArrayInitializerExpression expression)
		{
			WriteInitializers(expression);
		}
		protected override void GenerateObjectInitializerExpression(ObjectInitializerExpression expression)
		{
			WriteInitializers(expression);
		}
		/// <summary>A designated initializer: .name = value.</summary>
		protected override void GenerateMemberInitializerExpression(MemberInitializerExpression expression)
		{
			Code.Write("." + expression.Name);
			WriteOperator("=");
			CodeGen.GenerateElement(expression.Value);
		}
		protected override void GenerateAttributeVariableInitializer(AttributeVariableInitializer expression)
		{
			CodeGen.GenerateElement(expression.LeftSide);
			WriteOperator("=");
			CodeGen.GenerateElement(expression.RightSide);
		}
		protected override void GenerateAssignmentExpression(AssignmentExpression expression)
		{
			string text = expression.OperatorText;
			if (string.IsNullOrEmpty(text) || !text.EndsWith("="))
				text = CStatementCodeGenBase.GetAssignmentOperatorText(expression.AssignmentOperator);
			CodeGen.GenerateElement(expression.LeftSide);
			WriteOperator(text);
			CodeGen.GenerateElement(expression.RightSide);
		}
		/// <summary>The operator as it was written, else as the C family writes it.</summary>
		protected override void GenerateBinaryOperatorExpression(BinaryOperatorExpression expression)
		{
			string text = expression.OperatorText;
			if (string.IsNullOrEmpty(text))
				text = BinaryOperatorExpression.GetOperatorText(expression.BinaryOperator);
			CodeGen.GenerateElement(expression.LeftSide);
			WriteOperator(text);
			CodeGen.GenerateElement(expression.RightSide);
		}
		protected override void GenerateUnaryOperatorExpression(UnaryOperatorExpression expression)
		{
			string text = UnaryOperatorExpression.GetOperatorText(expression.UnaryOperator);
			if (expression.IsPostOperator)
			{
				CodeGen.GenerateElement(expression.Expression);
				Code.Write(text);
				return;
			}
			Code.Write(text);
			CodeGen.GenerateElement(expression.Expression);
		}
		protected override void GenerateConditionalExpression(ConditionalExpression expression)
		{
			CodeGen.GenerateElement(expression.Condition);
			WriteOperator("?");
			CodeGen.GenerateElement(expression.TrueExpression);
			WriteOperator(":");
			CodeGen.GenerateElement(expression.FalseExpression);
		}
		/// <summary>A named cast, static_cast&lt;T&gt;(x) and its kin; any other is C-style: (T)x.</summary>
		protected override void GenerateTypeCastExpression(TypeCastExpression expression)
		{
			string keyword = GetCastKeyword(expression);
			if (keyword == null)
			{
				WriteCall(string.Empty, expression.TypeReference);
				CodeGen.GenerateElement(expression.Target);
				return;
			}
			Code.Write(keyword + "<");
			CodeGen.GenerateElement(expression.TypeReference);
			Code.Write(">");
			WriteCall(string.Empty, expression.Target);
		}
		static string GetCastKeyword(TypeCastExpression expression)
		{
			if (expression is StaticCastExpression)
				return "static_cast";
			if (expression is DynamicCastExpression)
				return "dynamic_cast";
			if (expression is ReinterpretCastExpression)
				return "reinterpret_cast";
			if (expression is ConstCastExpression)
				return "const_cast";
			if (expression is SafeCastExpression)
				return "safe_cast";
			if (expression is TryCastExpression)
				return "__try_cast";
			return null;
		}
		protected override void GenerateParenthesizedExpression(ParenthesizedExpression expression)
		{
			WriteCall(string.Empty, expression.Expression);
		}
		/// <summary>The managed type object of a type: T::typeid.</summary>
		protected override void GenerateTypeOfExpression(TypeOfExpression expression)
		{
			CodeGen.GenerateElement(expression.TypeReference);
			Code.Write("::typeid");
		}
		protected override void GenerateSizeOfExpression(SizeOfExpression expression)
		{
			WriteCall("sizeof", expression.Expression);
		}
		/// <summary>The value-initialized value of the type: T().</summary>
		protected override void GenerateDefaultValueExpression(DefaultValueExpression expression)
		{
			CodeGen.GenerateElement(expression.Expression);
			Code.Write("()");
		}
		protected override void GenerateCheckedExpression(CheckedExpression expression)
		{
			throw new NotSupportedException("C++ has no checked expression.");
		}
		protected override void GenerateUncheckedExpression(UncheckedExpression expression)
		{
			throw new NotSupportedException("C++ has no unchecked expression.");
		}
		protected override void GenerateAddressOfExpression(AddressOfExpression expression)
		{
			Code.Write("&");
			CodeGen.GenerateElement(expression.Expression);
		}
		protected override void GenerateAwaitExpression(AwaitExpression expression)
		{
			Code.Write("co_await ");
			CodeGen.GenerateElement(expression.Expression);
		}
		/// <summary>C++ passes by reference through the parameter's declaration: the argument is written alone.</summary>
		protected override void GenerateArgumentDirectionExpression(ArgumentDirectionExpression expression)
		{
			CodeGen.GenerateElement(expression.Expression);
		}
		protected override void GenerateIndexerExpression(IndexerExpression expression)
		{
			CodeGen.GenerateElement(expression.Qualifier);
			WriteArguments("[", expression.Arguments, "]");
		}

		/// <summary>
		/// A lambda capturing by reference: [&amp;](params), then its statements in braces, or
		/// "{ return expression; }" for an expression lambda.
		/// </summary>
		protected override void GenerateLambdaExpression(LambdaExpression expression)
		{
			Code.Write("[&]");
			CppHelperCodeGen.GenerateParameters(this, expression.Parameters);
			if (expression.NodeCount == 1 && expression.Nodes[0] is Expression)
			{
				Code.Write(" { return ");
				CodeGen.GenerateElement((Expression)expression.Nodes[0]);
				Code.Write("; }");
				return;
			}
			WriteBody(expression);
		}
		/// <summary>An anonymous method is written as a lambda capturing by reference.</summary>
		protected override void GenerateAnonymousMethodExpression(AnonymousMethodExpression expression)
		{
			Code.Write("[&]");
			CppHelperCodeGen.GenerateParameters(this, expression.Parameters);
			WriteBody(expression);
		}
		void WriteBody(LanguageElement element)
		{
			Code.WriteLine();
			Code.WriteLine("{");
			Code.IncreaseIndent();
			GenerateElementCollection(element.Nodes, string.Empty, true);
			Code.DecreaseIndent();
			if (element.NodeCount > 0)
				Code.WriteLine();
			Code.Write("}");
		}

		protected override void GenerateQueryExpression(QueryExpression expression)
		{
			throw new NotSupportedException("C++ has no query expression.");
		}
		protected override void GenerateQueryExpressionPart(QueryExpressionBase expression)
		{
			throw new NotSupportedException(string.Format("C++ has no query clause {0}.", expression.ElementType));
		}
	}
}
