namespace DevExpress.CodeRush.StructuralParser.VB
{
	/// <summary>Writes expressions as Visual Basic.</summary>
	public class VBExpressionCodeGen : ExpressionCodeGenBase
	{
		public VBExpressionCodeGen(CodeGen codeGen)
			: base(codeGen)
		{
		}

		/// <summary>The Visual Basic kinds the base has no method for come first.</summary>
		public override bool GenerateElement(LanguageElement element)
		{
			if (element is TypeOfIsExpression)
			{
				TypeOfIsExpression typeOf = (TypeOfIsExpression)element;
				Write("TypeOf ");
				GenerateExpression(typeOf.Target);
				Write(" Is ");
				GenerateExpression(typeOf.TypeReference);
			}
			else if (element is MyClassExpression)
				Write("MyClass");
			else if (element is IfOperatorExpression)
			{
				IfOperatorExpression ifOperator = (IfOperatorExpression)element;
				Write("If(");
				GenerateExpression(ifOperator.Condition);
				Write(", ");
				GenerateExpression(ifOperator.FalseExpression);
				Write(")");
			}
			else if (element is ConditionalTypeCast)
			{
				ConditionalTypeCast cast = (ConditionalTypeCast)element;
				WriteCast("TryCast", cast.RightSide, cast.LeftSide);
			}
			else if (element is EmptyArgumentExpression)
			{
			}
			else if (element is ComplexExpression || element is XmlExpression && !string.IsNullOrEmpty(element.Name))
				Write(element.Name);
			else
				return base.GenerateElement(element);
			return true;
		}

		void WriteCast(string keyword, Expression type, Expression target)
		{
			Write(keyword);
			Write("(");
			GenerateExpression(target);
			Write(", ");
			GenerateExpression(type);
			Write(")");
		}
		void WriteArguments(System.Collections.ICollection arguments)
		{
			Write("(");
			GenerateExpressionList(arguments);
			Write(")");
		}

		protected override void GenerateSnippetExpression(SnippetExpression expression)
		{
			Write(expression.ToString());
		}
		protected override void GenerateNullLiteral()
		{
			Write("Nothing");
		}
		/// <summary>The literal as written; a value with no text is written in Visual Basic's form.</summary>
		protected override void GeneratePrimitiveExpression(PrimitiveExpression expression)
		{
			// A string built by code has its text, unquoted, as its name: it is written from its value.
			if (!string.IsNullOrEmpty(expression.Name) && !(expression.PrimitiveValue is string && !expression.Name.EndsWith("\"")))
			{
				Write(expression.Name);
				return;
			}
			object value = expression.PrimitiveValue;
			if (value is string)
				Write("\"" + ((string)value).Replace("\"", "\"\"") + "\"");
			else if (value is char)
				Write("\"" + (value.ToString() == "\"" ? "\"\"" : value.ToString()) + "\"c");
			else if (value is bool)
				Write((bool)value ? "True" : "False");
			else
				Write(System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
		}
		/// <summary>Integer(), List(Of String), Integer?, System.Text.StringBuilder.</summary>
		protected override void GenerateTypeReferenceExpression(TypeReferenceExpression expression)
		{
			if (expression.IsNullable && expression.BaseType != null)
			{
				GenerateExpression(expression.BaseType);
				Write("?");
				return;
			}
			if (expression.IsArrayType && expression.BaseType != null)
			{
				GenerateExpression(expression.BaseType);
				Write("(" + new string(',', System.Math.Max(0, expression.Rank - 1)) + ")");
				return;
			}
			if (expression.Qualifier != null)
			{
				GenerateExpression(expression.Qualifier);
				Write(".");
			}
			Write(expression.Qualifier == null ? BasicTypeName(expression.Name) : expression.Name);
			if (expression.IsGeneric)
			{
				Write("(Of ");
				GenerateExpressionList(expression.TypeArguments);
				Write(")");
			}
			if (expression.IsNullable)
				Write("?");
		}
		/// <summary>The Visual Basic keyword for a C# built-in type's keyword (Integer for int); other names as given.</summary>
		static string BasicTypeName(string name)
		{
			string fullName = DevExpress.CodeRush.StructuralParser.CSharp.CSharp20Tokens.Instance.GetFullTypeName(name);
			string basicName = VB90Tokens.Instance.GetSimpleTypeName(fullName);
			return basicName != fullName ? basicName : name;
		}
		protected override void GenerateQualifiedAliasExpression(QualifiedAliasExpression expression)
		{
			WriteQualifiedReference(expression);
		}
		/// <summary>qualifier.Name; in a With block the qualifier is left out (.Name).</summary>
		void WriteQualifiedReference(ElementReferenceExpression expression)
		{
			if (expression.Qualifier != null && !(expression.Qualifier is MemberAccessExpression))
				GenerateExpression(expression.Qualifier);
			if (expression.Qualifier != null)
				Write(".");
			Write(expression.Name);
			WriteTypeArguments(expression);
		}
		protected override void GenerateQualifiedElementReference(QualifiedElementReference expression)
		{
			WriteQualifiedReference(expression);
		}
		protected override void GenerateElementReferenceExpression(ElementReferenceExpression expression)
		{
			if (expression.Qualifier != null)
			{
				GenerateExpression(expression.Qualifier);
				Write(".");
			}
			Write(expression.Name);
			WriteTypeArguments(expression);
		}
		void WriteTypeArguments(ReferenceExpressionBase expression)
		{
			if (!expression.IsGeneric)
				return;
			Write("(Of ");
			GenerateExpressionList(expression.TypeArguments);
			Write(")");
		}
		protected override void GenerateMethodReferenceExpression(MethodReferenceExpression expression)
		{
			if (expression.Qualifier != null)
			{
				GenerateExpression(expression.Qualifier);
				Write(".");
			}
			Write(expression.Name);
			WriteTypeArguments(expression);
		}
		protected override void GenerateBaseReferenceExpression(BaseReferenceExpression expression)
		{
			Write("MyBase");
		}
		protected override void GenerateThisReferenceExpression(ThisReferenceExpression expression)
		{
			Write("Me");
		}
		protected override void GenerateMethodCallExpression(MethodCallExpression expression)
		{
			GenerateExpression(expression.Qualifier);
			WriteArguments(expression.Arguments);
		}
		protected override void GenerateObjectCreationExpression(ObjectCreationExpression expression)
		{
			Write("New ");
			GenerateExpression(expression.ObjectType);
			if (expression.ArgumentsCount > 0)
				WriteArguments(expression.Arguments);
			if (expression.ObjectInitializer != null)
			{
				// an anonymous type's creation names no type: New With {...}
				if (expression.ObjectType != null)
					Write(" ");
				GenerateExpression(expression.ObjectInitializer);
			}
		}
		/// <summary>New Integer(9) {} or New Integer() {1, 2}.</summary>
		protected override void GenerateArrayCreateExpression(ArrayCreateExpression expression)
		{
			Write("New ");
			GenerateExpression(expression.BaseType);
			WriteArguments(expression.Dimensions);
			Write(" ");
			if (expression.Initializer != null)
				GenerateExpression(expression.Initializer);
			else
				Write("{}");
		}
		protected override void GenerateArrayInitializerExpression(ArrayInitializerExpression expression)
		{
			Write("{");
			GenerateExpressionList(expression.Initializers);
			Write("}");
		}
		/// <summary>With {.Name = value, ...}, or for a collection From {item, ...}.</summary>
		protected override void GenerateObjectInitializerExpression(ObjectInitializerExpression expression)
		{
			Write(expression is ObjectCollectionInitializer ? "From {" : "With {");
			GenerateExpressionList(expression.Initializers);
			Write("}");
		}
		protected override void GenerateMemberInitializerExpression(MemberInitializerExpression expression)
		{
			Write("." + expression.Name + " = ");
			GenerateExpression(expression.Value);
		}
		/// <summary>A named argument: Name:=value.</summary>
		protected override void GenerateAttributeVariableInitializer(AttributeVariableInitializer expression)
		{
			GenerateExpression(expression.LeftSide);
			Write(":=");
			GenerateExpression(expression.RightSide);
		}
		protected override void GenerateAssignmentExpression(AssignmentExpression expression)
		{
			GenerateExpression(expression.LeftSide);
			Write(" " + VBStatementCodeGen.GetAssignmentOperatorText(expression.AssignmentOperator) + " ");
			GenerateExpression(expression.RightSide);
		}
		protected override void GenerateBinaryOperatorExpression(BinaryOperatorExpression expression)
		{
			if (expression is TypeCheck)
				Write("TypeOf ");
			GenerateExpression(expression.LeftSide);
			Write(" " + GetOperatorText(expression) + " ");
			GenerateExpression(expression.RightSide);
		}
		/// <summary>The Visual Basic spelling of the operator; the text written with it where it has none.</summary>
		public static string GetOperatorText(BinaryOperatorExpression expression)
		{
			switch (expression.BinaryOperator)
			{
				case BinaryOperatorType.Add: return "+";
				case BinaryOperatorType.Subtract: return "-";
				case BinaryOperatorType.Multiply: return "*";
				case BinaryOperatorType.Divide: return "/";
				case BinaryOperatorType.Modulus: return "Mod";
				case BinaryOperatorType.IntegerDivision: return "\\";
				case BinaryOperatorType.Exponentiation: return "^";
				case BinaryOperatorType.Concatenation: return "&";
				case BinaryOperatorType.ShiftLeft: return "<<";
				case BinaryOperatorType.ShiftRight: return ">>";
				case BinaryOperatorType.BitwiseAnd: return "And";
				case BinaryOperatorType.BitwiseOr: return "Or";
				case BinaryOperatorType.ExclusiveOr: return "Xor";
				case BinaryOperatorType.BooleanAnd: return "AndAlso";
				case BinaryOperatorType.BooleanOr: return "OrElse";
				case BinaryOperatorType.ValueEquality: return "=";
				case BinaryOperatorType.ValueInequality: return "<>";
				case BinaryOperatorType.LessThan: return "<";
				case BinaryOperatorType.LessThanOrEqual: return "<=";
				case BinaryOperatorType.GreaterThan: return ">";
				case BinaryOperatorType.GreaterThanOrEqual: return ">=";
				case BinaryOperatorType.IdentityEquality: return "Is";
				case BinaryOperatorType.IdentityInequality: return "IsNot";
				case BinaryOperatorType.Like: return "Like";
				case BinaryOperatorType.Is: return "Is";
			}
			if (expression is IsNot)
				return "IsNot";
			if (expression is Is)
				return "Is";
			return expression.OperatorText;
		}
		protected override void GenerateUnaryOperatorExpression(UnaryOperatorExpression expression)
		{
			switch (expression.UnaryOperator)
			{
				case UnaryOperatorType.LogicalInversion:
				case UnaryOperatorType.BitwiseNot:
					Write("Not ");
					break;
				case UnaryOperatorType.UnaryNegation:
					Write("-");
					break;
				case UnaryOperatorType.UnaryPlus:
					Write("+");
					break;
				case UnaryOperatorType.AddressOf:
					Write("AddressOf ");
					break;
				default:
					if (expression is LogicalInversion)
						Write("Not ");
					else if (!expression.IsPostOperator)
						Write(expression.OperatorText);
					break;
			}
			GenerateExpression(expression.Expression);
			if (expression.IsPostOperator && expression.UnaryOperator != UnaryOperatorType.LogicalInversion)
				Write(expression.OperatorText);
		}
		/// <summary>If(condition, whenTrue, whenFalse).</summary>
		protected override void GenerateConditionalExpression(ConditionalExpression expression)
		{
			Write(expression.IsNeededResultsCasting ? "IIf(" : "If(");
			GenerateExpression(expression.Condition);
			Write(", ");
			GenerateExpression(expression.TrueExpression);
			Write(", ");
			GenerateExpression(expression.FalseExpression);
			Write(")");
		}
		protected override void GenerateTypeCastExpression(TypeCastExpression expression)
		{
			WriteCast(expression is DirectCastExpression ? "DirectCast" : "CType", expression.TypeReference, expression.Target);
		}
		protected override void GenerateParenthesizedExpression(ParenthesizedExpression expression)
		{
			Write("(");
			GenerateExpression(expression.Expression);
			Write(")");
		}
		protected override void GenerateTypeOfExpression(TypeOfExpression expression)
		{
			Write("GetType(");
			GenerateExpression(expression.TypeReference);
			Write(")");
		}
		/// <summary>Visual Basic has no sizeof: the size of a value comes from Len.</summary>
		protected override void GenerateSizeOfExpression(SizeOfExpression expression)
		{
			Write("Len(");
			GenerateExpression(expression.Expression);
			Write(")");
		}
		protected override void GenerateDefaultValueExpression(DefaultValueExpression expression)
		{
			Write("Nothing");
		}
		/// <summary>Visual Basic checks overflow always: the expression alone.</summary>
		protected override void GenerateCheckedExpression(CheckedExpression expression)
		{
			GenerateExpression(expression.Expression);
		}
		protected override void GenerateUncheckedExpression(UncheckedExpression expression)
		{
			GenerateExpression(expression.Expression);
		}
		protected override void GenerateAddressOfExpression(AddressOfExpression expression)
		{
			Write("AddressOf ");
			GenerateExpression(expression.Expression);
		}
		protected override void GenerateAwaitExpression(AwaitExpression expression)
		{
			Write("Await ");
			GenerateExpression(expression.Expression);
		}
		/// <summary>Arguments are passed by reference where the parameter says so: the expression alone.</summary>
		protected override void GenerateArgumentDirectionExpression(ArgumentDirectionExpression expression)
		{
			GenerateExpression(expression.Expression);
		}
		protected override void GenerateIndexerExpression(IndexerExpression expression)
		{
			GenerateExpression(expression.Qualifier);
			if (expression.IsExclamationOperator && expression.ArgumentsCount == 1)
			{
				Write("!");
				GenerateExpression((Expression)expression.Arguments[0]);
				return;
			}
			WriteArguments(expression.Arguments);
		}
		/// <summary>Function(x) x * 2, or a Sub/Function whose body takes lines of its own.</summary>
		protected override void GenerateLambdaExpression(LambdaExpression expression)
		{
			bool isFunction = expression is LambdaFunctionExpression || expression.Expression != null;
			if (expression.IsAsynchronous)
				Write("Async ");
			Write(isFunction ? "Function" : "Sub");
			GenerateParameters(expression.Parameters);
			if (expression.Expression != null)
			{
				Write(" ");
				GenerateExpression(expression.Expression);
				return;
			}
			VBCodeGen.WriteBody(this, expression.Nodes);
			Write(isFunction ? "End Function" : "End Sub");
		}
		protected override void GenerateAnonymousMethodExpression(AnonymousMethodExpression expression)
		{
			Write(expression.IsAsynchronous ? "Async Sub" : "Sub");
			GenerateParameters(expression.Parameters);
			VBCodeGen.WriteBody(this, expression.Nodes);
			Write("End Sub");
		}
		protected override void GenerateQueryExpression(QueryExpression expression)
		{
			GenerateElementCollection(expression.DetailNodes, " ");
		}
		protected override void GenerateQueryExpressionPart(QueryExpressionBase expression)
		{
			if (expression is FromExpression && !(expression is AggregateExpression))
			{
				Write("From ");
				GenerateExpressionList(((FromExpression)expression).InExpressions);
				return;
			}
			if (expression is InExpression)
			{
				// The range variable writes its source after In.
				CodeGen.GenerateElement(((InExpression)expression).QueryIdent);
				return;
			}
			if (expression is WhereExpression)
			{
				Write("Where ");
				CodeGen.GenerateElement(((WhereExpression)expression).WhereClause);
				return;
			}
			if (expression is SelectExpression)
			{
				Write("Select ");
				GenerateElementCollection(((SelectExpression)expression).ReturnedElements, ", ");
				return;
			}
			Write(expression.Name);
			if (expression.NodeCount > 0)
			{
				Write(" ");
				GenerateElementCollection(expression.Nodes, ", ");
			}
		}
	}
}
