using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Writes expressions. Each kind goes to its method, a kind derived from another before it
	/// (a qualified reference before a plain one, a lambda before an anonymous method); the kinds a
	/// language adds to another (Visual Basic's casts, C++'s references) reach the method of the
	/// kind they derive from.
	/// </summary>
	public abstract class ExpressionCodeGenBase : LanguageElementCodeGenBase
	{
		protected ExpressionCodeGenBase(CodeGen codeGen)
			: base(codeGen)
		{
		}

		public override bool GenerateElement(LanguageElement element)
		{
			if (element is SnippetExpression)
				GenerateSnippetExpression((SnippetExpression)element);
			else if (element is PrimitiveExpression)
			{
				PrimitiveExpression primitive = (PrimitiveExpression)element;
				if (primitive.IsNullLiteral)
					GenerateNullLiteral();
				else
					GeneratePrimitiveExpression(primitive);
			}
			else if (element is TypeReferenceExpression)
				GenerateTypeReferenceExpression((TypeReferenceExpression)element);
			else if (element is QualifiedAliasExpression)
				GenerateQualifiedAliasExpression((QualifiedAliasExpression)element);
			else if (element is QualifiedElementReference)
				GenerateQualifiedElementReference((QualifiedElementReference)element);
			else if (element is ElementReferenceExpression)
				GenerateElementReferenceExpression((ElementReferenceExpression)element);
			else if (element is MethodReferenceExpression)
				GenerateMethodReferenceExpression((MethodReferenceExpression)element);
			else if (element is BaseReferenceExpression)
				GenerateBaseReferenceExpression((BaseReferenceExpression)element);
			else if (element is ThisReferenceExpression)
				GenerateThisReferenceExpression((ThisReferenceExpression)element);
			else if (element is MethodCallExpression)
				GenerateMethodCallExpression((MethodCallExpression)element);
			else if (element is ManagedObjectCreationExpression)
				GenerateManagedObjectCreationExpression((ManagedObjectCreationExpression)element);
			else if (element is ObjectCreationExpression)
				GenerateObjectCreationExpression((ObjectCreationExpression)element);
			else if (element is ArrayCreateExpression)
				GenerateArrayCreateExpression((ArrayCreateExpression)element);
			else if (element is ArrayInitializerExpression)
				GenerateArrayInitializerExpression((ArrayInitializerExpression)element);
			else if (element is ObjectInitializerExpression)
				GenerateObjectInitializerExpression((ObjectInitializerExpression)element);
			else if (element is MemberInitializerExpression)
				GenerateMemberInitializerExpression((MemberInitializerExpression)element);
			else if (element is AttributeVariableInitializer)
				GenerateAttributeVariableInitializer((AttributeVariableInitializer)element);
			else if (element is AssignmentExpression)
				GenerateAssignmentExpression((AssignmentExpression)element);
			else if (element is BinaryOperatorExpression)
				GenerateBinaryOperatorExpression((BinaryOperatorExpression)element);
			else if (element is UnaryOperatorExpression)
				GenerateUnaryOperatorExpression((UnaryOperatorExpression)element);
			else if (element is ConditionalExpression)
				GenerateConditionalExpression((ConditionalExpression)element);
			else if (element is TypeCastExpression)
				GenerateTypeCastExpression((TypeCastExpression)element);
			else if (element is ParenthesizedExpression)
				GenerateParenthesizedExpression((ParenthesizedExpression)element);
			else if (element is TypeOfExpression)
				GenerateTypeOfExpression((TypeOfExpression)element);
			else if (element is SizeOfExpression)
				GenerateSizeOfExpression((SizeOfExpression)element);
			else if (element is DefaultValueExpression)
				GenerateDefaultValueExpression((DefaultValueExpression)element);
			else if (element is CheckedExpression)
				GenerateCheckedExpression((CheckedExpression)element);
			else if (element is UncheckedExpression)
				GenerateUncheckedExpression((UncheckedExpression)element);
			else if (element is AddressOfExpression)
				GenerateAddressOfExpression((AddressOfExpression)element);
			else if (element is AwaitExpression)
				GenerateAwaitExpression((AwaitExpression)element);
			else if (element is ArgumentDirectionExpression)
				GenerateArgumentDirectionExpression((ArgumentDirectionExpression)element);
			else if (element is IndexerExpression)
				GenerateIndexerExpression((IndexerExpression)element);
			else if (element is LambdaExpression)
				GenerateLambdaExpression((LambdaExpression)element);
			else if (element is AnonymousMethodExpression)
				GenerateAnonymousMethodExpression((AnonymousMethodExpression)element);
			else if (element is QueryExpression)
				GenerateQueryExpression((QueryExpression)element);
			else if (element is QueryExpressionBase)
				GenerateQueryExpressionPart((QueryExpressionBase)element);
			else
				return false;
			return true;
		}

		/// <summary>Writes an expression (through CodeGen, so that it gets a token list of its own).</summary>
		public void GenerateExpression(Expression expression)
		{
			CodeGen.GenerateElement(expression);
		}
		/// <summary>Writes the expressions separated by commas.</summary>
		public void GenerateExpressionList(ICollection expressions)
		{
			GenerateElementCollection(expressions, ", ");
		}

		protected abstract void GenerateSnippetExpression(SnippetExpression expression);
		protected abstract void GenerateNullLiteral();
		protected abstract void GeneratePrimitiveExpression(PrimitiveExpression expression);
		protected abstract void GenerateTypeReferenceExpression(TypeReferenceExpression expression);
		protected abstract void GenerateQualifiedAliasExpression(QualifiedAliasExpression expression);
		protected abstract void GenerateQualifiedElementReference(QualifiedElementReference expression);
		protected abstract void GenerateElementReferenceExpression(ElementReferenceExpression expression);
		protected abstract void GenerateMethodReferenceExpression(MethodReferenceExpression expression);
		protected abstract void GenerateBaseReferenceExpression(BaseReferenceExpression expression);
		protected abstract void GenerateThisReferenceExpression(ThisReferenceExpression expression);
		protected abstract void GenerateMethodCallExpression(MethodCallExpression expression);
		/// <summary>C++'s managed creation; other languages write it as an object creation.</summary>
		protected virtual void GenerateManagedObjectCreationExpression(ManagedObjectCreationExpression expression)
		{
			GenerateObjectCreationExpression(expression);
		}
		protected abstract void GenerateObjectCreationExpression(ObjectCreationExpression expression);
		protected abstract void GenerateArrayCreateExpression(ArrayCreateExpression expression);
		protected abstract void GenerateArrayInitializerExpression(ArrayInitializerExpression expression);
		protected abstract void GenerateObjectInitializerExpression(ObjectInitializerExpression expression);
		protected abstract void GenerateMemberInitializerExpression(MemberInitializerExpression expression);
		protected abstract void GenerateAttributeVariableInitializer(AttributeVariableInitializer expression);
		protected abstract void GenerateAssignmentExpression(AssignmentExpression expression);
		protected abstract void GenerateBinaryOperatorExpression(BinaryOperatorExpression expression);
		protected abstract void GenerateUnaryOperatorExpression(UnaryOperatorExpression expression);
		protected abstract void GenerateConditionalExpression(ConditionalExpression expression);
		protected abstract void GenerateTypeCastExpression(TypeCastExpression expression);
		protected abstract void GenerateParenthesizedExpression(ParenthesizedExpression expression);
		protected abstract void GenerateTypeOfExpression(TypeOfExpression expression);
		protected abstract void GenerateSizeOfExpression(SizeOfExpression expression);
		protected abstract void GenerateDefaultValueExpression(DefaultValueExpression expression);
		protected abstract void GenerateCheckedExpression(CheckedExpression expression);
		protected abstract void GenerateUncheckedExpression(UncheckedExpression expression);
		protected abstract void GenerateAddressOfExpression(AddressOfExpression expression);
		protected abstract void GenerateAwaitExpression(AwaitExpression expression);
		protected abstract void GenerateArgumentDirectionExpression(ArgumentDirectionExpression expression);
		protected abstract void GenerateIndexerExpression(IndexerExpression expression);
		protected abstract void GenerateLambdaExpression(LambdaExpression expression);
		protected abstract void GenerateAnonymousMethodExpression(AnonymousMethodExpression expression);
		protected abstract void GenerateQueryExpression(QueryExpression expression);
		/// <summary>One clause of a query (from, where, select, ...).</summary>
		protected abstract void GenerateQueryExpressionPart(QueryExpressionBase expression);
	}
}
