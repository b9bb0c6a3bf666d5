using System.Collections;

namespace DevExpress.CodeRush.StructuralParser.VB
{
	/// <summary>
	/// Writes statements as Visual Basic: a header line, the body indented below it and the
	/// closing line (End If, Next, Loop, ...). An If, Try or Select writes its Else, Catch and
	/// Finally parts, which follow it among its parent's nodes, before its closing line.
	/// </summary>
	public class VBStatementCodeGen : StatementCodeGenBase
	{
		public VBStatementCodeGen(CodeGen codeGen)
			: base(codeGen)
		{
		}

		/// <summary>The statements only Visual Basic has come first.</summary>
		public override bool GenerateElement(LanguageElement element)
		{
			if (element is Exit)
				Write("Exit " + GetExitKeyword(((Exit)element).ExitKind));
			else if (element is Stop)
				Write("Stop");
			else if (element is Resume)
			{
				Resume resume = (Resume)element;
				Write(resume.IsNext ? "Resume Next" : string.IsNullOrEmpty(resume.Label) ? "Resume" : "Resume " + resume.Label);
			}
			else if (element is OptionStatement)
				GenerateOptionStatement((OptionStatement)element);
			else if (element is CallStatement)
			{
				Write("Call ");
				CodeGen.GenerateElement(((CallStatement)element).Expression);
			}
			else if (element is HandlerStatement)
			{
				HandlerStatement handler = (HandlerStatement)element;
				Write(element is AddHandler ? "AddHandler " : "RemoveHandler ");
				CodeGen.GenerateElement(handler.Expression);
				Write(", ");
				CodeGen.GenerateElement(handler.AddressExpression);
			}
			else
				return base.GenerateElement(element);
			return true;
		}

		static string GetExitKeyword(ExitKind kind)
		{
			switch (kind)
			{
				case ExitKind.Do: return "Do";
				case ExitKind.For: return "For";
				case ExitKind.While: return "While";
				case ExitKind.Select: return "Select";
				case ExitKind.Try: return "Try";
				case ExitKind.Function: return "Function";
				case ExitKind.Property: return "Property";
				default: return "Sub";
			}
		}
		void GenerateOptionStatement(OptionStatement statement)
		{
			Write("Option " + statement.Type + " " + statement.State);
		}

		/// <summary>The body of a block statement, then its closing line.</summary>
		void WriteBlock(LanguageElement statement, string end)
		{
			VBCodeGen.WriteBody(this, statement.Nodes);
			Write(end);
		}
		/// <summary>Writes the parts that follow the statement (Else, Catch, Finally) and marks them written.</summary>
		void WriteFollowingParts(LanguageElement statement)
		{
			for (LanguageElement next = statement.NextSibling as LanguageElement; next != null && (next is ElseIf || next is Else || next is Catch || next is Finally); next = next.NextSibling as LanguageElement)
			{
				CodeGen.GenerateElement(next);
				AddSkiped(next);
			}
		}

		protected override void GeneratePropertyAccessorGetStatement(Get getter)
		{
			WriteAccessor(getter, "Get");
		}
		protected override void GeneratePropertyAccessorSetStatement(Set setter)
		{
			WriteAccessor(setter, "Set");
		}
		protected override void GenerateEventAddStatement(EventAdd statement)
		{
			WriteAccessor(statement, "AddHandler");
		}
		protected override void GenerateEventRemoveStatement(EventRemove statement)
		{
			WriteAccessor(statement, "RemoveHandler");
		}
		protected override void GenerateEventRaiseStatement(EventRaise statement)
		{
			WriteAccessor(statement, "RaiseEvent");
		}
		void WriteAccessor(Accessor accessor, string keyword)
		{
			VBCodeGen.WriteAttributes(this, accessor);
			Write(VBCodeGen.GetModifiers(accessor) + keyword);
			if (accessor.Parameters.Count > 0)
				GenerateParameters(accessor.Parameters);
			WriteBlock(accessor, "End " + keyword);
		}
		/// <summary>MyBase.New(...) or Me.New(...), the first line of a constructor.</summary>
		protected override void GenerateConstructorInitializer(ConstructorInitializer initializer)
		{
			Write(initializer.Target == InitializerTarget.This ? "Me.New" : "MyBase.New");
			GenerateParameters(initializer.Arguments);
		}
		protected override void GenerateIfStatement(If statement)
		{
			Write("If ");
			CodeGen.GenerateElement(statement.Condition);
			if (statement.IsOneLine && !(statement is ElseIf))
			{
				// A single-line if: its statements after Then on the same line, then its Else, no End If.
				Write(" Then ");
				GenerateElementCollection(statement.Nodes, ": ");
				WriteFollowingParts(statement);
				return;
			}
			Write(" Then");
			VBCodeGen.WriteBody(this, statement.Nodes);
			if (!(statement is ElseIf))
			{
				WriteFollowingParts(statement);
				Write("End If");
			}
		}
		protected override void GenerateElseIfStatement(ElseIf statement)
		{
			Write("Else");
			GenerateIfStatement(statement);
		}
		protected override void GenerateElseStatement(Else statement)
		{
			if (statement.IsOneLine)
			{
				Write(" Else ");
				GenerateElementCollection(statement.Nodes, ": ");
				return;
			}
			Write("Else");
			VBCodeGen.WriteBody(this, statement.Nodes);
		}
		protected override void GenerateWhileStatement(While statement)
		{
			Write("While ");
			CodeGen.GenerateElement(statement.Condition);
			WriteBlock(statement, "End While");
		}
		protected override void GenerateDoStatement(Do statement)
		{
			Write("Do");
			if (statement.Condition != null)
			{
				Write(" While ");
				CodeGen.GenerateElement(statement.Condition);
			}
			WriteBlock(statement, "Loop");
		}
		/// <summary>For i As Integer = 1 To 10 Step 2 ... Next.</summary>
		protected override void GenerateForStatement(For statement)
		{
			Write("For ");
			InitializedVariable counter = statement.ImplicitVariable as InitializedVariable;
			// A loop built by ElementBuilder.BuildFor declares its counter among the initializers, typed with C#'s keyword.
			InitializedVariable built = counter == null && statement.Initializers.Count > 0 ? statement.Initializers[0] as InitializedVariable : null;
			if (built != null)
			{
				Write(built.Name + " As " + VB90Tokens.Instance.GetSimpleTypeName(CSharp.CSharp20Tokens.Instance.GetFullTypeName(built.MemberType)) + " = ");
				CodeGen.GenerateElement(built.Expression);
			}
			else if (counter != null)
			{
				Write(counter.Name);
				VBCodeGen.WriteAsClause(this, counter.MemberTypeReference);
				Write(" = ");
				CodeGen.GenerateElement(counter.Expression);
			}
			else if (statement.Initializers.Count > 0)
				CodeGen.GenerateElement((LanguageElement)statement.Initializers[0]);
			if (statement.ToExpression != null)
			{
				Write(" To ");
				CodeGen.GenerateElement(statement.ToExpression);
			}
			if (statement.StepExpression != null)
			{
				Write(" Step ");
				CodeGen.GenerateElement(statement.StepExpression);
			}
			VBCodeGen.WriteBody(this, statement.Nodes);
			Write("Next");
			if (statement.NextExpressions.Count > 0)
			{
				Write(" ");
				GenerateElementCollection(statement.NextExpressions, ", ");
			}
		}
		protected override void GenerateForEachStatement(ForEach statement)
		{
			Write("For Each ");
			Variable variable = statement.LoopVariable as Variable;
			if (variable != null)
			{
				Write(variable.Name);
				VBCodeGen.WriteAsClause(this, variable.MemberTypeReference);
			}
			else
				CodeGen.GenerateElement(statement.LoopVariable);
			Write(" In ");
			CodeGen.GenerateElement(statement.Expression);
			WriteBlock(statement, "Next");
		}
		protected override void GenerateSwitchStatement(Switch statement)
		{
			Write("Select Case ");
			CodeGen.GenerateElement(statement.Expression);
			WriteBlock(statement, "End Select");
		}
		/// <summary>Case Else, Case 1, 3 To 5, Is > 10, then the statements indented.</summary>
		protected override void GenerateCaseStatement(Case statement)
		{
			Write("Case ");
			if (statement.IsDefault)
				Write("Else");
			else if (statement.CaseClauses != null && statement.CaseClauses.Clauses.Count > 0)
			{
				bool first = true;
				foreach (CaseClause clause in statement.CaseClauses.Clauses)
				{
					if (!first)
						Write(", ");
					first = false;
					if (clause.IsComparisonClause)
						Write("Is " + clause.ComparisonOperator + " ");
					CodeGen.GenerateElement(clause.StartExpression);
					if (clause.EndExpression != null)
					{
						Write(" To ");
						CodeGen.GenerateElement(clause.EndExpression);
					}
				}
			}
			else
				CodeGen.GenerateElement(statement.Expression);
			if (statement.NodeCount == 0)
				return;
			Code.WriteLine();
			Code.IncreaseIndent();
			GenerateElementCollection(statement.Nodes, string.Empty, true);
			Code.DecreaseIndent();
		}
		protected override void GenerateTryStatement(Try statement)
		{
			Write("Try");
			VBCodeGen.WriteBody(this, statement.Nodes);
			WriteFollowingParts(statement);
			Write("End Try");
		}
		protected override void GenerateCatchStatement(Catch statement)
		{
			Write("Catch");
			Variable variable = statement.ExceptionVariable as Variable;
			if (variable != null)
			{
				Write(" " + variable.Name);
				VBCodeGen.WriteAsClause(this, variable.MemberTypeReference);
			}
			if (statement.Condition != null)
			{
				Write(" When ");
				CodeGen.GenerateElement(statement.Condition);
			}
			VBCodeGen.WriteBody(this, statement.Nodes);
		}
		protected override void GenerateFinallyStatement(Finally statement)
		{
			Write("Finally");
			VBCodeGen.WriteBody(this, statement.Nodes);
		}
		/// <summary>Using resource ... End Using; declared resources are written as "name As Type = value".</summary>
		protected override void GenerateUsingStatement(UsingStatement statement)
		{
			Write("Using ");
			bool first = true;
			foreach (LanguageElement initializer in statement.Initializers)
			{
				if (!first)
					Write(", ");
				first = false;
				InitializedVariable variable = initializer as InitializedVariable;
				if (variable == null)
				{
					CodeGen.GenerateElement(initializer);
					continue;
				}
				Write(variable.Name);
				VBCodeGen.WriteAsClause(this, variable.MemberTypeReference);
				Write(" = ");
				CodeGen.GenerateElement(variable.Expression);
			}
			WriteBlock(statement, "End Using");
		}
		protected override void GenerateLockStatement(Lock statement)
		{
			Write("SyncLock ");
			CodeGen.GenerateElement(statement.Expression);
			WriteBlock(statement, "End SyncLock");
		}
		/// <summary>Visual Basic checks overflow always: the statements of a checked block stand alone.</summary>
		protected override void GenerateCheckedStatement(Checked statement)
		{
			GenerateElementCollection(statement.Nodes, string.Empty, true);
		}
		protected override void GenerateUncheckedStatement(Unchecked statement)
		{
			GenerateElementCollection(statement.Nodes, string.Empty, true);
		}
		protected override void GenerateFixedStatement(Fixed statement)
		{
			GenerateElementCollection(statement.Nodes, string.Empty, true);
		}
		protected override void GenerateUnsafeStatement(UnsafeStatement statement)
		{
			GenerateElementCollection(statement.Nodes, string.Empty, true);
		}
		protected override void GenerateWithStatement(With statement)
		{
			Write("With ");
			CodeGen.GenerateElement(statement.Expression);
			WriteBlock(statement, "End With");
		}
		protected override void GenerateBlockStatement(Block statement)
		{
			GenerateElementCollection(statement.Nodes, string.Empty, true);
		}
		protected override void GenerateReturnStatement(Return statement)
		{
			Write("Return");
			if (statement.Expression != null)
			{
				Write(" ");
				CodeGen.GenerateElement(statement.Expression);
			}
		}
		protected override void GenerateThrowStatement(Throw statement)
		{
			Write("Throw");
			if (statement.Expression != null)
			{
				Write(" ");
				CodeGen.GenerateElement(statement.Expression);
			}
		}
		protected override void GenerateYieldReturnStatement(YieldReturn statement)
		{
			Write("Yield ");
			CodeGen.GenerateElement(statement.Expression);
		}
		/// <summary>An iterator ends by leaving its function.</summary>
		protected override void GenerateYieldBreakStatement(YieldBreak statement)
		{
			Write("Return");
		}
		protected override void GenerateRaiseEventStatement(RaiseEvent statement)
		{
			Write("RaiseEvent ");
			CodeGen.GenerateElement(statement.Expression);
		}
		/// <summary>The expression on its own; a statement the model has no kind for is written as the parser kept its text.</summary>
		protected override void GenerateExpressionStatement(ExpressionStatement statement)
		{
			if (statement.Expression != null)
				CodeGen.GenerateElement(statement.Expression);
			else
				Write(statement.Name);
		}
		/// <summary>A break leaves the loop or Select it stands in.</summary>
		protected override void GenerateBreakStatement(Break statement)
		{
			Write("Exit " + GetEnclosingBlockKeyword(statement));
		}
		protected override void GenerateContinueStatement(Continue statement)
		{
			VBContinue vbContinue = statement as VBContinue;
			if (vbContinue != null && vbContinue.ContinueKind != ContinueKind.Unknown)
				Write("Continue " + vbContinue.ContinueKind);
			else
				Write("Continue " + GetEnclosingBlockKeyword(statement));
		}
		static string GetEnclosingBlockKeyword(LanguageElement statement)
		{
			for (LanguageElement parent = statement.Parent; parent != null && !(parent is Member); parent = parent.Parent)
			{
				if (parent is For || parent is ForEach)
					return "For";
				if (parent is Do)
					return "Do";
				if (parent is While)
					return "While";
				if (parent is Switch || parent is Case)
					return "Select";
			}
			return "Sub";
		}
		protected override void GenerateGotoStatement(Goto statement)
		{
			Write("GoTo " + statement.Label);
		}
		protected override void GenerateLabelStatement(Label statement)
		{
			Write(statement.Name + ":");
		}
		protected override void GenerateAssignmentStatement(Assignment statement)
		{
			CodeGen.GenerateElement(statement.LeftSide);
			Write(" " + GetAssignmentOperatorText(statement.AssignmentOperator) + " ");
			CodeGen.GenerateElement(statement.Expression);
		}
		protected override void GenerateMethodCallStatement(MethodCall statement)
		{
			CodeGen.GenerateElement(statement.Qualifier);
			GenerateParameters(statement.Arguments);
		}
		protected override void GenerateStatementStatement(Statement statement)
		{
			Write(statement.Name);
		}

		/// <summary>The Visual Basic form of an assignment operator.</summary>
		public static string GetAssignmentOperatorText(AssignmentOperatorType type)
		{
			switch (type)
			{
				case AssignmentOperatorType.PlusEquals: return "+=";
				case AssignmentOperatorType.MinusEquals: return "-=";
				case AssignmentOperatorType.StarEquals: return "*=";
				case AssignmentOperatorType.SlashEquals: return "/=";
				case AssignmentOperatorType.BackSlashEquals: return "\\=";
				case AssignmentOperatorType.ExponentiationAssign: return "^=";
				case AssignmentOperatorType.ConcatenateAssign: return "&=";
				case AssignmentOperatorType.ShiftLeftEquals: return "<<=";
				case AssignmentOperatorType.ShiftRightEquals: return ">>=";
				default: return "=";
			}
		}
	}
}
