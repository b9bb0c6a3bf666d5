using System;
using System.Globalization;
using System.Text;

namespace DevExpress.CodeRush.StructuralParser.CSharp
{
	/// <summary>Writes expressions and type references as C#.</summary>
	public class CSharpExpressionCodeGen : ExpressionCodeGenBase
	{
		public CSharpExpressionCodeGen(CodeGen codeGen)
			: base(codeGen)
		{
		}

		void Space()
		{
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
		void WriteArguments(string open, System.Collections.ICollection arguments, string close)
		{
			Code.Write(open);
			GenerateExpressionList(arguments);
			Code.Write(close);
		}
		/// <summary>The qualifier and the dot in front of a name, where there is one; an alias (global) is followed by ::.</summary>
		void WriteQualifier(Expression qualifier, string delimiter)
		{
			if (qualifier == null)
				return;
			CodeGen.GenerateElement(qualifier);
			Code.Write(qualifier is QualifiedAliasExpression ? "::" : delimiter);
		}
		void WriteTypeArguments(ReferenceExpressionBase reference)
		{
			if (reference.TypeArguments.Count == 0)
				return;
			WriteArguments("<", reference.TypeArguments, ">");
		}

		protected override void GenerateSnippetExpression(SnippetExpression expression)
		{
			Code.Write(expression.Name);
		}
		protected override void GenerateNullLiteral()
		{
			Code.Write("null");
		}
		/// <summary>The literal as it was written; a literal built from a value is written from the value.</summary>
		protected override void GeneratePrimitiveExpression(PrimitiveExpression expression)
		{
			// A string built by code has its text, unquoted, as its name: it is written from its value.
			if (!string.IsNullOrEmpty(expression.Name) && !(expression.PrimitiveValue is string && !expression.Name.EndsWith("\"")))
			{
				Code.Write(expression.Name);
				return;
			}
			Code.Write(GetLiteral(expression.PrimitiveValue));
		}
		/// <summary>The C# literal of a value: strings and chars quoted and escaped, numbers in invariant form.</summary>
		public static string GetLiteral(object value)
		{
			if (value == null)
				return "null";
			if (value is string)
				return "\"" + Escape((string)value, '"') + "\"";
			if (value is char)
				return "'" + Escape(value.ToString(), '\'') + "'";
			if (value is bool)
				return (bool)value ? "true" : "false";
			string text = Convert.ToString(value, CultureInfo.InvariantCulture);
			if (value is float)
				return text + "f";
			if (value is double && text.IndexOfAny(new[] { '.', 'E' }) < 0)
				return text + "d";
			if (value is decimal)
				return text + "m";
			if (value is long)
				return text + "L";
			if (value is uint)
				return text + "u";
			if (value is ulong)
				return text + "ul";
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

		/// <summary>A type: name with its qualifier and type arguments, or an array, nullable or pointer of its element type.</summary>
		protected override void GenerateTypeReferenceExpression(TypeReferenceExpression expression)
		{
			TypeReferenceExpression baseType = expression.BaseType;
			if (baseType != null && (expression.IsArrayType || expression.IsNullable || expression.IsPointerType))
			{
				CodeGen.GenerateElement(baseType);
				if (expression.IsArrayType)
				{
					Code.Write("[");
					for (int i = 1; i < expression.Rank; i++)
						Code.Write(",");
					Code.Write("]");
				}
				else if (expression.IsNullable)
					Code.Write("?");
				else
					Code.Write("*");
				return;
			}
			WriteQualifier(expression.Qualifier, ".");
			Code.Write(expression.Name);
			WriteTypeArguments(expression);
			if (expression.IsNullable)
				Code.Write("?");
		}
		protected override void GenerateQualifiedAliasExpression(QualifiedAliasExpression expression)
		{
			WriteQualifier(expression.Qualifier, "::");
			Code.Write(expression.IsGlobal && string.IsNullOrEmpty(expression.Name) ? "global" : expression.Name);
		}
		protected override void GenerateQualifiedElementReference(QualifiedElementReference expression)
		{
			GenerateElementReferenceExpression(expression);
		}
		protected override void GenerateElementReferenceExpression(ElementReferenceExpression expression)
		{
			WriteQualifier(expression.Qualifier, ".");
			CodeGenHelper.WriteName(Code, expression.Name);
			WriteTypeArguments(expression);
		}
		protected override void GenerateMethodReferenceExpression(MethodReferenceExpression expression)
		{
			WriteQualifier(expression.Qualifier, ".");
			CodeGenHelper.WriteName(Code, expression.Name);
			WriteTypeArguments(expression);
		}
		protected override void GenerateBaseReferenceExpression(BaseReferenceExpression expression)
		{
			Code.Write("base");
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
		protected override void GenerateObjectCreationExpression(ObjectCreationExpression expression)
		{
			Code.Write("new");
			Space();
			CodeGen.GenerateElement(expression.ObjectType);
			WriteArguments("(", expression.Arguments, ")");
			if (expression.ObjectInitializer != null)
			{
				Space();
				CodeGen.GenerateElement(expression.ObjectInitializer);
			}
		}
		protected override void GenerateArrayCreateExpression(ArrayCreateExpression expression)
		{
			Code.Write(expression.IsStackAlloc ? "stackalloc" : "new");
			Space();
			CodeGen.GenerateElement(expression.BaseType);
			WriteArguments("[", expression.Dimensions, "]");
			if (expression.Initializer != null)
			{
				Space();
				CodeGen.GenerateElement(expression.Initializer);
			}
		}
		/// <summary>"{ a, b }".</summary>
		void WriteInitializers(InitializerExpressionBase expression)
		{
			Code.Write("{");
			if (expression.Initializers.Count > 0)
			{
				Space();
				GenerateExpressionList(expression.Initializers);
			}
			Space();
			Code.Write("}");
		}
		protected override void GenerateArrayInitializerExpression(ArrayInitializerExpression expression)
		{
			WriteInitializers(expression);
		}
		protected override void GenerateObjectInitializerExpression(ObjectInitializerExpression expression)
		{
			WriteInitializers(expression);
		}
		protected override void GenerateMemberInitializerExpression(MemberInitializerExpression expression)
		{
			CodeGenHelper.WriteName(Code, expression.Name);
			WriteOperator("=");
			CodeGen.GenerateElement(expression.Value);
		}
		protected override void GenerateAttributeVariableInitializer(AttributeVariableInitializer expression)
		{
			CodeGen.GenerateElement(expression.LeftSide);
			WriteOperator("=");
			CodeGen.GenerateElement(expression.RightSide);
		}
		void WriteOperator(string text)
		{
			Space();
			Code.Write(text);
			Space();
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
		protected override void GenerateBinaryOperatorExpression(BinaryOperatorExpression expression)
		{
			string text = TokensHelper.GetOperatorText(expression);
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
			// The operator binds tighter than a binary or conditional operand: that one is parenthesized (!(a == b)).
			bool parenthesize = expression.Expression is BinaryOperatorExpression || expression.Expression is ConditionalExpression;
			if (parenthesize)
				Code.Write("(");
			CodeGen.GenerateElement(expression.Expression);
			if (parenthesize)
				Code.Write(")");
		}
		protected override void GenerateConditionalExpression(ConditionalExpression expression)
		{
			CodeGen.GenerateElement(expression.Condition);
			WriteOperator("?");
			CodeGen.GenerateElement(expression.TrueExpression);
			WriteOperator(":");
			CodeGen.GenerateElement(expression.FalseExpression);
		}
		protected override void GenerateTypeCastExpression(TypeCastExpression expression)
		{
			Code.Write("(");
			CodeGen.GenerateElement(expression.TypeReference);
			Code.Write(")");
			CodeGen.GenerateElement(expression.Target);
		}
		protected override void GenerateParenthesizedExpression(ParenthesizedExpression expression)
		{
			WriteCall(string.Empty, expression.Expression);
		}
		protected override void GenerateTypeOfExpression(TypeOfExpression expression)
		{
			WriteCall("typeof", expression.TypeReference);
		}
		protected override void GenerateSizeOfExpression(SizeOfExpression expression)
		{
			WriteCall("sizeof", expression.Expression);
		}
		protected override void GenerateDefaultValueExpression(DefaultValueExpression expression)
		{
			WriteCall("default", expression.Expression);
		}
		protected override void GenerateCheckedExpression(CheckedExpression expression)
		{
			WriteCall("checked", expression.Expression);
		}
		protected override void GenerateUncheckedExpression(UncheckedExpression expression)
		{
			WriteCall("unchecked", expression.Expression);
		}
		protected override void GenerateAddressOfExpression(AddressOfExpression expression)
		{
			Code.Write("&");
			CodeGen.GenerateElement(expression.Expression);
		}
		protected override void GenerateAwaitExpression(AwaitExpression expression)
		{
			Code.Write("await");
			Space();
			CodeGen.GenerateElement(expression.Expression);
		}
		protected override void GenerateArgumentDirectionExpression(ArgumentDirectionExpression expression)
		{
			if (expression.Direction == ArgumentDirection.Ref)
				Code.Write("ref");
			else if (expression.Direction == ArgumentDirection.Out)
				Code.Write("out");
			Space();
			CodeGen.GenerateElement(expression.Expression);
		}
		protected override void GenerateIndexerExpression(IndexerExpression expression)
		{
			CodeGen.GenerateElement(expression.Qualifier);
			WriteArguments("[", expression.Arguments, "]");
		}

		/// <summary>A lambda: its parameters, "=>", then its expression or its statements in braces.</summary>
		protected override void GenerateLambdaExpression(LambdaExpression expression)
		{
			if (expression.IsAsynchronous)
			{
				Code.Write("async");
				Space();
			}
			Param single = expression.ParameterCount == 1 ? expression.Parameters[0] as Param : null;
			if (single != null && single.MemberTypeReference == null && single.Direction == ArgumentDirection.In)
				CodeGen.GenerateElement(single);
			else
				CodeGenHelper.WriteParameters(this, expression.Parameters, "(", ")");
			WriteOperator("=>");
			if (expression.NodeCount == 1 && expression.Nodes[0] is Expression)
				CodeGen.GenerateElement((Expression)expression.Nodes[0]);
			else
				CodeGenHelper.WriteBody(this, expression);
		}
		protected override void GenerateAnonymousMethodExpression(AnonymousMethodExpression expression)
		{
			if (expression.IsAsynchronous)
			{
				Code.Write("async");
				Space();
			}
			Code.Write("delegate");
			if (expression.ParameterCount > 0 || !expression.ParameterListOmitted)
				CodeGenHelper.WriteParameters(this, expression.Parameters, "(", ")");
			CodeGenHelper.WriteBody(this, expression);
		}

		/// <summary>The clauses of the query, one after another.</summary>
		protected override void GenerateQueryExpression(QueryExpression expression)
		{
			GenerateElementCollection(expression.DetailNodes, " ");
		}
		protected override void GenerateQueryExpressionPart(QueryExpressionBase expression)
		{
			if (expression is FromExpression && !(expression is AggregateExpression))
			{
				Code.Write("from");
				Space();
				GenerateExpressionList(((FromExpression)expression).InExpressions);
			}
			else if (expression is InExpression)
			{
				InExpression inExpression = (InExpression)expression;
				CodeGen.GenerateElement(inExpression.QueryIdent);
				WriteOperator("in");
				CodeGen.GenerateElement(inExpression.Expression);
			}
			else if (expression is WhereExpression)
				WriteClause("where", ((WhereExpression)expression).WhereClause);
			else if (expression is IntoExpression)
				WriteClause("into", ((IntoExpression)expression).IntoTarget);
			else if (expression is LetExpression)
			{
				Code.Write("let");
				Space();
				GenerateElementCollection(((LetExpression)expression).Declarations, ", ");
			}
			else if (expression is OrderByExpression)
			{
				Code.Write("orderby");
				Space();
				GenerateExpressionList(((OrderByExpression)expression).Orderings);
			}
			else if (expression is OrderingExpression)
			{
				OrderingExpression ordering = (OrderingExpression)expression;
				CodeGen.GenerateElement(ordering.Ordering);
				if (ordering.Order == OrderingType.Descending)
				{
					Space();
					Code.Write("descending");
				}
			}
			else if (expression is SelectExpression)
			{
				Code.Write("select");
				Space();
				GenerateElementCollection(((SelectExpression)expression).ReturnedElements, ", ");
			}
			else if (expression is GroupByExpression)
			{
				GroupByExpression groupBy = (GroupByExpression)expression;
				Code.Write("group");
				Space();
				GenerateElementCollection(groupBy.GroupList, ", ");
				WriteOperator("by");
				GenerateElementCollection(groupBy.ByList, ", ");
				WriteInto(groupBy.IntoElements);
			}
			else if (expression is JoinExpressionBase)
			{
				JoinExpressionBase join = (JoinExpressionBase)expression;
				WriteClause("join", join.InExpression);
				WriteOperator("on");
				GenerateExpressionList(join.JoinExpressions);
				WriteOperator("equals");
				GenerateExpressionList(join.EqualsExpressions);
				if (join is JoinIntoExpression)
					WriteInto(((JoinIntoExpression)join).IntoElements);
			}
			else
				throw new NotSupportedException(string.Format("C# has no query clause {0}.", expression.ElementType));
		}
		void WriteInto(System.Collections.ICollection targets)
		{
			if (targets.Count == 0)
				return;
			WriteOperator("into");
			GenerateElementCollection(targets, ", ");
		}
		void WriteClause(string keyword, LanguageElement part)
		{
			Code.Write(keyword);
			Space();
			CodeGen.GenerateElement(part);
		}
	}
}
