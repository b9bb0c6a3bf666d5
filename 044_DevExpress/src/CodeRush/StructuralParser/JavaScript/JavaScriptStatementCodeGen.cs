namespace DevExpress.CodeRush.StructuralParser.JavaScript
{
	/// <summary>
	/// Writes JavaScript's statements: the C family's, with for-in, with, throw and yield as
	/// JavaScript writes them. The kinds JavaScript doesn't have (accessors, using, lock, ...)
	/// can't be written.
	/// </summary>
	public class JavaScriptStatementCodeGen : CStatementCodeGenBase
	{
		public JavaScriptStatementCodeGen(CodeGen codeGen)
			: base(codeGen)
		{
		}

		protected override void GeneratePropertyAccessorGetStatement(Get getter)
		{
			throw JavaScriptCodegen.NotInJavaScript(getter);
		}
		protected override void GeneratePropertyAccessorSetStatement(Set setter)
		{
			throw JavaScriptCodegen.NotInJavaScript(setter);
		}
		protected override void GenerateEventAddStatement(EventAdd statement)
		{
			throw JavaScriptCodegen.NotInJavaScript(statement);
		}
		protected override void GenerateEventRemoveStatement(EventRemove statement)
		{
			throw JavaScriptCodegen.NotInJavaScript(statement);
		}
		protected override void GenerateEventRaiseStatement(EventRaise statement)
		{
			throw JavaScriptCodegen.NotInJavaScript(statement);
		}
		protected override void GenerateConstructorInitializer(ConstructorInitializer initializer)
		{
			throw JavaScriptCodegen.NotInJavaScript(initializer);
		}
		/// <summary>for (var name in collection) body</summary>
		protected override void GenerateForEachStatement(ForEach statement)
		{
			Code.Write("for (var ");
			Code.Write(statement.Name);
			Code.Write(" in ");
			CodeGen.GenerateElement(statement.Expression);
			Code.Write(")");
			GenerateBlockStatementContents(statement);
		}
		protected override void GenerateUsingStatement(UsingStatement statement)
		{
			throw JavaScriptCodegen.NotInJavaScript(statement);
		}
		protected override void GenerateLockStatement(Lock statement)
		{
			throw JavaScriptCodegen.NotInJavaScript(statement);
		}
		protected override void GenerateCheckedStatement(Checked statement)
		{
			throw JavaScriptCodegen.NotInJavaScript(statement);
		}
		protected override void GenerateUncheckedStatement(Unchecked statement)
		{
			throw JavaScriptCodegen.NotInJavaScript(statement);
		}
		protected override void GenerateFixedStatement(Fixed statement)
		{
			throw JavaScriptCodegen.NotInJavaScript(statement);
		}
		protected override void GenerateUnsafeStatement(UnsafeStatement statement)
		{
			throw JavaScriptCodegen.NotInJavaScript(statement);
		}
		protected override void GenerateWithStatement(With statement)
		{
			WriteHeader("with", statement.Expression);
			GenerateBlockStatementContents(statement);
		}
		protected override void GenerateThrowStatement(Throw statement)
		{
			Code.Write("throw ");
			CodeGen.GenerateElement(statement.Expression);
			WriteSemicolon(false);
		}
		protected override void GenerateYieldReturnStatement(YieldReturn statement)
		{
			Code.Write("yield ");
			CodeGen.GenerateElement(statement.Expression);
			WriteSemicolon(false);
		}
		protected override void GenerateYieldBreakStatement(YieldBreak statement)
		{
			Code.Write("return");
			WriteSemicolon(false);
		}
		protected override void GenerateRaiseEventStatement(RaiseEvent statement)
		{
			throw JavaScriptCodegen.NotInJavaScript(statement);
		}
		protected override void GenerateStatementStatement(Statement statement)
		{
			Code.Write(statement.Name);
			WriteSemicolon(false);
		}
	}
}
