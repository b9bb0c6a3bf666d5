namespace DevExpress.CodeRush.StructuralParser
{
	public partial class LambdaExpression
	{
		SourceRange _OperatorRange;
		/// <summary>The lambda's operator (C#'s =&gt;), as the parser found it.</summary>
		public SourceRange OperatorRange
		{
			get { return _OperatorRange; }
			set { _OperatorRange = value; }
		}
		/// <summary>Adds a statement to the lambda's body: a lambda with a statement is written with a block body.</summary>
		public void AddStatement(Statement statement)
		{
			AddNode(statement);
		}
	}
}
