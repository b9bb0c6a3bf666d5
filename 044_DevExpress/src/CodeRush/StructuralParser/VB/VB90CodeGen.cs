namespace DevExpress.CodeRush.StructuralParser.VB
{
	/// <summary>Generates Visual Basic code of the language level of Visual Studio 2008 (VB 9).</summary>
	public class VB90CodeGen : VBCodeGen
	{
		public VB90CodeGen()
		{
		}
		public VB90CodeGen(CodeGenOptions options)
			: base(options)
		{
		}

		protected override ExpressionCodeGenBase CreateExpressionGen()
		{
			return new VB90ExpressionCodeGen(this);
		}
	}

	/// <summary>
	/// Writes expressions as VB 9 has them: a lambda is a single-line Function, so a lambda whose
	/// body only returns a value is written as Function(x) value.
	/// </summary>
	public class VB90ExpressionCodeGen : VBExpressionCodeGen
	{
		public VB90ExpressionCodeGen(CodeGen codeGen)
			: base(codeGen)
		{
		}

		protected override void GenerateLambdaExpression(LambdaExpression expression)
		{
			Return body = expression.NodeCount == 1 ? expression.Nodes[0] as Return : null;
			if (body == null || body.Expression == null)
			{
				base.GenerateLambdaExpression(expression);
				return;
			}
			Write("Function");
			GenerateParameters(expression.Parameters);
			Write(" ");
			GenerateExpression(body.Expression);
		}
	}
}
