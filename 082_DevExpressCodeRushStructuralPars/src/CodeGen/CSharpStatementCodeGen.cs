using System;

namespace DevExpress.CodeRush.StructuralParser.CSharp
{
	/// <summary>
	/// Writes C# statements (the ones the C family shares come from CStatementCodeGenBase) and the
	/// accessors of properties and events.
	/// </summary>
	public class CSharpStatementCodeGen : CStatementCodeGenBase
	{
		public CSharpStatementCodeGen(CodeGen codeGen)
			: base(codeGen)
		{
		}

		void Space()
		{
			Code.Write(" ");
		}

		#region Accessors
		/// <summary>
		/// "get", "set", "add" or "remove", after its attributes and visibility; then its body
		/// (also an empty one that was read with its braces), or a semicolon when it has none or its
		/// property is auto-implemented.
		/// </summary>
		void GenerateAccessor(Accessor accessor, string keyword)
		{
			CodeGenHelper.WriteAttributes(CodeGen, accessor);
			CodeGenHelper.WriteModifiers(Code, accessor);
			Code.Write(keyword);
			if (!(accessor.Parent != null && accessor.Parent.Parent is Interface) && !(accessor.Parent is Property property && property.IsAutoImplemented) && (accessor.NodeCount > 0 || accessor.HasDelimitedBlock || !accessor.BlockStart.IsEmpty))
				CodeGenHelper.WriteBody(this, accessor);
			else
				Code.Write(";");
		}
		protected override void GeneratePropertyAccessorGetStatement(Get getter)
		{
			GenerateAccessor(getter, "get");
		}
		protected override void GeneratePropertyAccessorSetStatement(Set setter)
		{
			GenerateAccessor(setter, "set");
		}
		protected override void GenerateEventAddStatement(EventAdd statement)
		{
			GenerateAccessor(statement, "add");
		}
		protected override void GenerateEventRemoveStatement(EventRemove statement)
		{
			GenerateAccessor(statement, "remove");
		}
		protected override void GenerateEventRaiseStatement(EventRaise statement)
		{
			throw NotInCSharp(statement);
		}
		static NotSupportedException NotInCSharp(LanguageElement element)
		{
			return new NotSupportedException(string.Format("C# has no {0}.", element.ElementType));
		}
		/// <summary>" : base(arguments)" or " : this(arguments)" after a constructor's parameters.</summary>
		protected override void GenerateConstructorInitializer(ConstructorInitializer initializer)
		{
			Space();
			Code.Write(":");
			Space();
			Code.Write(initializer.Target == InitializerTarget.This ? "this" : "base");
			GenerateParameters(initializer.Arguments);
		}
		#endregion

		#region Statements with a body
		protected override void GenerateForEachStatement(ForEach statement)
		{
			Code.Write("foreach");
			Space();
			Code.Write("(");
			CodeGen.GenerateElement(statement.LoopVariable);
			Space();
			Code.Write("in");
			Space();
			CodeGen.GenerateElement(statement.Expression);
			Code.Write(")");
			GenerateBlockStatementContents(statement);
		}
		/// <summary>"keyword (declarations or expression)" and the body.</summary>
		void GenerateResourceStatement(string keyword, ParentingStatement statement, System.Collections.ICollection initializers)
		{
			Code.Write(keyword);
			Space();
			Code.Write("(");
			if (initializers.Count > 0)
				GenerateResourceDeclarations(initializers);
			else
				CodeGen.GenerateElement(statement.Expression);
			Code.Write(")");
			GenerateBlockStatementContents(statement);
		}
		/// <summary>
		/// The resources of a using or fixed statement. C# declares them with one type, written before the first variable;
		/// each variable follows by its name and value, those of several declarations joined into one too.
		/// </summary>
		void GenerateResourceDeclarations(System.Collections.ICollection initializers)
		{
			bool first = true;
			foreach (LanguageElement initializer in initializers)
			{
				BaseVariable variable = initializer as BaseVariable;
				if (!first)
				{
					Code.Write(",");
					Space();
				}
				if (variable == null)
					CodeGen.GenerateElement(initializer);
				else
				{
					if (first)
					{
						if (variable is ImplicitVariable)
							Code.Write("var");
						else
							CodeGenHelper.WriteMemberType(CodeGen, variable, null);
						Space();
					}
					CodeGenHelper.WriteName(Code, variable.Name);
					InitializedVariable initialized = variable as InitializedVariable;
					if (initialized != null && initialized.Expression != null)
					{
						Space();
						Code.Write("=");
						Space();
						CodeGen.GenerateElement(initialized.Expression);
					}
				}
				first = false;
			}
		}
		protected override void GenerateUsingStatement(UsingStatement statement)
		{
			GenerateResourceStatement("using", statement, statement.Initializers);
		}
		protected override void GenerateFixedStatement(Fixed statement)
		{
			GenerateResourceStatement("fixed", statement, statement.Initializers);
		}
		protected override void GenerateLockStatement(Lock statement)
		{
			WriteHeader("lock", statement.Expression);
			GenerateBlockStatementContents(statement);
		}
		protected override void GenerateCheckedStatement(Checked statement)
		{
			Code.Write("checked");
			GenerateBracedNodes(statement);
		}
		protected override void GenerateUncheckedStatement(Unchecked statement)
		{
			Code.Write("unchecked");
			GenerateBracedNodes(statement);
		}
		protected override void GenerateUnsafeStatement(UnsafeStatement statement)
		{
			Code.Write("unsafe");
			GenerateBracedNodes(statement);
		}
		/// <summary>"catch (Type name) when (condition)".</summary>
		protected override void GenerateCatchStatement(Catch statement)
		{
			Code.Write("catch");
			if (statement.ExceptionVariable != null)
			{
				Space();
				Code.Write("(");
				CodeGen.GenerateElement(statement.ExceptionVariable);
				Code.Write(")");
			}
			if (statement.Condition != null)
			{
				Space();
				WriteHeader("when", statement.Condition);
			}
			GenerateBracedNodes(statement);
		}
		protected override void GenerateWithStatement(With statement)
		{
			throw NotInCSharp(statement);
		}
		#endregion

		#region Simple statements
		protected override void GenerateThrowStatement(Throw statement)
		{
			Code.Write("throw");
			if (statement.Expression != null)
			{
				Space();
				CodeGen.GenerateElement(statement.Expression);
			}
			WriteSemicolon(false);
		}
		protected override void GenerateYieldReturnStatement(YieldReturn statement)
		{
			Code.Write("yield");
			Space();
			Code.Write("return");
			Space();
			CodeGen.GenerateElement(statement.Expression);
			WriteSemicolon(false);
		}
		protected override void GenerateYieldBreakStatement(YieldBreak statement)
		{
			Code.Write("yield");
			Space();
			Code.Write("break");
			WriteSemicolon(false);
		}
		protected override void GenerateRaiseEventStatement(RaiseEvent statement)
		{
			throw NotInCSharp(statement);
		}
		/// <summary>A statement kept only by its text.</summary>
		protected override void GenerateStatementStatement(Statement statement)
		{
			Code.Write(statement.Name);
			WriteSemicolon(false);
		}
		#endregion
	}
}
