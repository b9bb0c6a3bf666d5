namespace DevExpress.CodeRush.StructuralParser.JavaScript
{
	/// <summary>
	/// Writes JavaScript expressions. The kinds JavaScript doesn't have (casts, sizeof, checked,
	/// queries, ...) can't be written: asking for one is an error.
	/// </summary>
	public class JavaScriptExpressionCodeGen : ExpressionCodeGenBase
	{
		public JavaScriptExpressionCodeGen(CodeGen codeGen)
			: base(codeGen)
		{
		}

		/// <summary>The qualifier and a dot, where the reference has a qualifier.</summary>
		void WriteQualifier(Expression qualifier)
		{
			if (qualifier == null)
				return;
			GenerateExpression(qualifier);
			Code.Write(".");
		}

		protected override void GenerateSnippetExpression(SnippetExpression expression)
		{
			Code.Write(expression.Name);
		}
		protected override void GenerateNullLiteral()
		{
			Code.Write("null");
		}
		protected override void GeneratePrimitiveExpression(PrimitiveExpression expression)
		{
			Code.Write(expression.Name);
		}
		protected override void GenerateTypeReferenceExpression(TypeReferenceExpression expression)
		{
			WriteQualifier(expression.Qualifier);
			Code.Write(expression.Name);
		}
		protected override void GenerateQualifiedAliasExpression(QualifiedAliasExpression expression)
		{
			throw JavaScriptCodegen.NotInJavaScript(expression);
		}
		protected override void GenerateQualifiedElementReference(QualifiedElementReference expression)
		{
			GenerateElementReferenceExpression(expression);
		}
		protected override void GenerateElementReferenceExpression(ElementReferenceExpression expression)
		{
			WriteQualifier(expression.Qualifier);
			Code.Write(expression.Name);
		}
		protected override void GenerateMethodReferenceExpression(MethodReferenceExpression expression)
		{
			WriteQualifier(expression.Qualifier);
			Code.Write(expression.Name);
		}
		protected override void GenerateBaseReferenceExpression(BaseReferenceExpression expression)
		{
			Code.Write("super");
		}
		protected override void GenerateThisReferenceExpression(ThisReferenceExpression expression)
		{
			Code.Write("this");
		}
		protected override void GenerateMethodCallExpression(MethodCallExpression expression)
		{
			GenerateExpression(expression.Qualifier);
			GenerateParameters(expression.Arguments);
		}
		protected override void GenerateObjectCreationExpression(ObjectCreationExpression expression)
		{
			Code.Write("new ");
			GenerateExpression(expression.ObjectType);
			GenerateParameters(expression.Arguments);
		}
		/// <summary>new Array(size), or the initializer's [a, b] where there is one.</summary>
		protected override void GenerateArrayCreateExpression(ArrayCreateExpression expression)
		{
			if (expression.Initializer != null)
			{
				GenerateExpression(expression.Initializer);
				return;
			}
			Code.Write("new Array");
			GenerateParameters(expression.Dimensions);
		}
		protected override void GenerateArrayInitializerExpression(ArrayInitializerExpression expression)
		{
			Code.Write("[");
			GenerateExpressionList(expression.Initializers);
			Code.Write("]");
		}
		protected override void GenerateObjectInitializerExpression(ObjectInitializerExpression expression)
		{
			Code.Write("{ ");
			GenerateExpressionList(expression.Initializers);
			Code.Write(" }");
		}
		protected override void GenerateMemberInitializerExpression(MemberInitializerExpression expression)
		{
			Code.Write(expression.Name);
			Code.Write(": ");
			GenerateExpression(expression.Value);
		}
		protected override void GenerateAttributeVariableInitializer(AttributeVariableInitializer expression)
		{
			throw JavaScriptCodegen.NotInJavaScript(expression);
		}
		protected override void GenerateAssignmentExpression(AssignmentExpression expression)
		{
			GenerateExpression(expression.LeftSide);
			Code.Write(" " + CStatementCodeGenBase.GetAssignmentOperatorText(expression.AssignmentOperator) + " ");
			GenerateExpression(expression.RightSide);
		}
		protected override void GenerateBinaryOperatorExpression(BinaryOperatorExpression expression)
		{
			GenerateExpression(expression.LeftSide);
			Code.Write(" " + GetOperatorText(expression.BinaryOperator) + " ");
			GenerateExpression(expression.RightSide);
		}
		/// <summary>The operator as JavaScript writes it.</summary>
		static string GetOperatorText(BinaryOperatorType binaryOperator)
		{
			switch (binaryOperator)
			{
				case BinaryOperatorType.Concatenation: return "+";
				case BinaryOperatorType.IdentityEquality: return "===";
				case BinaryOperatorType.IdentityInequality: return "!==";
				case BinaryOperatorType.Exponentiation: return "**";
				case BinaryOperatorType.InstanceOf: return "instanceof";
				case BinaryOperatorType.In: return "in";
				default: return BinaryOperatorExpression.GetOperatorText(binaryOperator);
			}
		}
		protected override void GenerateUnaryOperatorExpression(UnaryOperatorExpression expression)
		{
			string text = UnaryOperatorExpression.GetOperatorText(expression.UnaryOperator);
			if (!expression.IsPostOperator)
				Code.Write(text);
			GenerateExpression(expression.Expression);
			if (expression.IsPostOperator)
				Code.Write(text);
		}
		protected override void GenerateConditionalExpression(ConditionalExpression expression)
		{
			GenerateExpression(expression.Condition);
			Code.Write(" ? ");
			GenerateExpression(expression.TrueExpression);
			Code.Write(" : ");
			GenerateExpression(expression.FalseExpression);
		}
		protected override void GenerateTypeCastExpression(TypeCastExpression expression)
		{
			throw JavaScriptCodegen.NotInJavaScript(expression);
		}
		protected override void GenerateParenthesizedExpression(ParenthesizedExpression expression)
		{
			Code.Write("(");
			GenerateExpression(expression.Expression);
			Code.Write(")");
		}
		protected override void GenerateTypeOfExpression(TypeOfExpression expression)
		{
			throw JavaScriptCodegen.NotInJavaScript(expression);
		}
		protected override void GenerateSizeOfExpression(SizeOfExpression expression)
		{
			throw JavaScriptCodegen.NotInJavaScript(expression);
		}
		protected override void GenerateDefaultValueExpression(DefaultValueExpression expression)
		{
			throw JavaScriptCodegen.NotInJavaScript(expression);
		}
		protected override void GenerateCheckedExpression(CheckedExpression expression)
		{
			throw JavaScriptCodegen.NotInJavaScript(expression);
		}
		protected override void GenerateUncheckedExpression(UncheckedExpression expression)
		{
			throw JavaScriptCodegen.NotInJavaScript(expression);
		}
		protected override void GenerateAddressOfExpression(AddressOfExpression expression)
		{
			throw JavaScriptCodegen.NotInJavaScript(expression);
		}
		protected override void GenerateAwaitExpression(AwaitExpression expression)
		{
			Code.Write("await ");
			GenerateExpression(expression.Expression);
		}
		protected override void GenerateArgumentDirectionExpression(ArgumentDirectionExpression expression)
		{
			throw JavaScriptCodegen.NotInJavaScript(expression);
		}
		protected override void GenerateIndexerExpression(IndexerExpression expression)
		{
			GenerateExpression(expression.Qualifier);
			Code.Write("[");
			GenerateExpressionList(expression.Arguments);
			Code.Write("]");
		}
		/// <summary>(a, b) => body.</summary>
		protected override void GenerateLambdaExpression(LambdaExpression expression)
		{
			GenerateParameters(expression.Parameters);
			Code.Write(" => ");
			GenerateFunctionBody(expression);
		}
		/// <summary>function (a, b) { statements }.</summary>
		protected override void GenerateAnonymousMethodExpression(AnonymousMethodExpression expression)
		{
			Code.Write("function ");
			GenerateParameters(expression.Parameters);
			GenerateFunctionBody(expression);
		}
		void GenerateFunctionBody(AnonymousMethodExpression expression)
		{
			Code.Write(" {");
			Code.WriteLine();
			Code.IncreaseIndent();
			GenerateElementCollection(expression.Nodes, string.Empty, true);
			Code.DecreaseIndent();
			if (expression.NodeCount > 0)
				Code.WriteLine();
			Code.Write("}");
		}
		protected override void GenerateQueryExpression(QueryExpression expression)
		{
			throw JavaScriptCodegen.NotInJavaScript(expression);
		}
		protected override void GenerateQueryExpressionPart(QueryExpressionBase expression)
		{
			throw JavaScriptCodegen.NotInJavaScript(expression);
		}
	}
}
