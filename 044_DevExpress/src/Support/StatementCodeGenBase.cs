using System;
using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Writes statements, and the accessors of properties and events (whose bodies are statements).
	/// A language with more statement kinds handles them in its own GenerateElement before this one.
	/// </summary>
	public abstract class StatementCodeGenBase : LanguageElementCodeGenBase
	{
		protected StatementCodeGenBase(CodeGen codeGen)
			: base(codeGen)
		{
		}

		public override bool GenerateElement(LanguageElement element)
		{
			if (element is Get)
				GeneratePropertyAccessorGetStatement((Get)element);
			else if (element is Set)
				GeneratePropertyAccessorSetStatement((Set)element);
			else if (element is EventAdd)
				GenerateEventAddStatement((EventAdd)element);
			else if (element is EventRemove)
				GenerateEventRemoveStatement((EventRemove)element);
			else if (element is EventRaise)
				GenerateEventRaiseStatement((EventRaise)element);
			else if (element is ConstructorInitializer)
				GenerateConstructorInitializer((ConstructorInitializer)element);
			else if (element is ElseIf)
				GenerateElseIfStatement((ElseIf)element);
			else if (element is If)
				GenerateIfStatement((If)element);
			else if (element is Else)
				GenerateElseStatement((Else)element);
			else if (element is While)
				GenerateWhileStatement((While)element);
			else if (element is Do)
				GenerateDoStatement((Do)element);
			else if (element is For)
				GenerateForStatement((For)element);
			else if (element is ForEach)
				GenerateForEachStatement((ForEach)element);
			else if (element is Switch)
				GenerateSwitchStatement((Switch)element);
			else if (element is Case)
				GenerateCaseStatement((Case)element);
			else if (element is Try)
				GenerateTryStatement((Try)element);
			else if (element is Catch)
				GenerateCatchStatement((Catch)element);
			else if (element is Finally)
				GenerateFinallyStatement((Finally)element);
			else if (element is UsingStatement)
				GenerateUsingStatement((UsingStatement)element);
			else if (element is Lock)
				GenerateLockStatement((Lock)element);
			else if (element is Checked)
				GenerateCheckedStatement((Checked)element);
			else if (element is Unchecked)
				GenerateUncheckedStatement((Unchecked)element);
			else if (element is Fixed)
				GenerateFixedStatement((Fixed)element);
			else if (element is UnsafeStatement)
				GenerateUnsafeStatement((UnsafeStatement)element);
			else if (element is With)
				GenerateWithStatement((With)element);
			else if (element is Block)
				GenerateBlockStatement((Block)element);
			else if (element is Return)
				GenerateReturnStatement((Return)element);
			else if (element is Throw)
				GenerateThrowStatement((Throw)element);
			else if (element is YieldReturn)
				GenerateYieldReturnStatement((YieldReturn)element);
			else if (element is YieldBreak)
				GenerateYieldBreakStatement((YieldBreak)element);
			else if (element is RaiseEvent)
				GenerateRaiseEventStatement((RaiseEvent)element);
			else if (element is ExpressionStatement)
				GenerateExpressionStatement((ExpressionStatement)element);
			else if (element is Break)
				GenerateBreakStatement((Break)element);
			else if (element is Continue)
				GenerateContinueStatement((Continue)element);
			else if (element is Goto)
				GenerateGotoStatement((Goto)element);
			else if (element is Label)
				GenerateLabelStatement((Label)element);
			else if (element is Assignment)
				GenerateAssignmentStatement((Assignment)element);
			else if (element is MethodCall)
				GenerateMethodCallStatement((MethodCall)element);
			else if (element is Statement && element.ElementType == LanguageElementType.Statement)
				GenerateStatementStatement((Statement)element);
			else
				return false;
			return true;
		}

		protected abstract void GeneratePropertyAccessorGetStatement(Get getter);
		protected abstract void GeneratePropertyAccessorSetStatement(Set setter);
		protected abstract void GenerateEventAddStatement(EventAdd statement);
		protected abstract void GenerateEventRemoveStatement(EventRemove statement);
		protected abstract void GenerateEventRaiseStatement(EventRaise statement);
		protected abstract void GenerateConstructorInitializer(ConstructorInitializer initializer);
		protected abstract void GenerateIfStatement(If statement);
		protected abstract void GenerateElseIfStatement(ElseIf statement);
		protected abstract void GenerateElseStatement(Else statement);
		protected abstract void GenerateWhileStatement(While statement);
		protected abstract void GenerateDoStatement(Do statement);
		protected abstract void GenerateForStatement(For statement);
		protected abstract void GenerateForEachStatement(ForEach statement);
		protected abstract void GenerateSwitchStatement(Switch statement);
		protected abstract void GenerateCaseStatement(Case statement);
		protected abstract void GenerateTryStatement(Try statement);
		protected abstract void GenerateCatchStatement(Catch statement);
		protected abstract void GenerateFinallyStatement(Finally statement);
		/// <summary>C#'s using statement; a language without one can't write it.</summary>
		protected virtual void GenerateUsingStatement(UsingStatement statement)
		{
			throw NotInLanguage(statement);
		}
		protected abstract void GenerateLockStatement(Lock statement);
		protected abstract void GenerateCheckedStatement(Checked statement);
		protected abstract void GenerateUncheckedStatement(Unchecked statement);
		protected abstract void GenerateFixedStatement(Fixed statement);
		/// <summary>C#'s unsafe block; a language without one can't write it.</summary>
		protected virtual void GenerateUnsafeStatement(UnsafeStatement statement)
		{
			throw NotInLanguage(statement);
		}
		protected NotSupportedException NotInLanguage(LanguageElement element)
		{
			return new NotSupportedException(string.Format("{0} can't write {1}.", CodeGen.GetType().Name, element.ElementType));
		}
		protected abstract void GenerateWithStatement(With statement);
		protected abstract void GenerateBlockStatement(Block statement);
		protected abstract void GenerateReturnStatement(Return statement);
		protected abstract void GenerateThrowStatement(Throw statement);
		protected abstract void GenerateYieldReturnStatement(YieldReturn statement);
		protected abstract void GenerateYieldBreakStatement(YieldBreak statement);
		protected abstract void GenerateRaiseEventStatement(RaiseEvent statement);
		protected abstract void GenerateExpressionStatement(ExpressionStatement statement);
		protected abstract void GenerateBreakStatement(Break statement);
		protected abstract void GenerateContinueStatement(Continue statement);
		protected abstract void GenerateGotoStatement(Goto statement);
		protected abstract void GenerateLabelStatement(Label statement);
		protected abstract void GenerateAssignmentStatement(Assignment statement);
		protected abstract void GenerateMethodCallStatement(MethodCall statement);
		/// <summary>A statement the language's parser keeps only by its text (Name).</summary>
		protected abstract void GenerateStatementStatement(Statement statement);
	}

	/// <summary>
	/// The statements the C family (C#, C++, JavaScript) writes alike: keyword, condition in
	/// parentheses, then the body in braces (or the one embedded statement on the next line).
	/// </summary>
	public abstract class CStatementCodeGenBase : StatementCodeGenBase
	{
		protected CStatementCodeGenBase(CodeGen codeGen)
			: base(codeGen)
		{
		}

		protected void WriteSemicolon(bool newLine)
		{
			Code.Write(";");
			if (newLine)
				Code.WriteLine();
		}
		/// <summary>"keyword (expression)".</summary>
		protected void WriteHeader(string keyword, Expression expression)
		{
			Code.Write(keyword);
			Code.Write(" ");
			Code.Write("(");
			CodeGen.GenerateElement(expression);
			Code.Write(")");
		}
		/// <summary>True when the body goes in braces: it is marked so, or it is not a single statement.</summary>
		protected virtual bool NeedsBraces(LanguageElement statement)
		{
			DelimiterCapableBlock block = statement as DelimiterCapableBlock;
			return (block != null && block.HasDelimitedBlock) || statement.NodeCount != 1 || !(statement.Nodes[0] is Statement || statement.Nodes[0] is BaseVariable);
		}
		/// <summary>The body of a statement, starting on the next line: in braces, or the one statement indented.</summary>
		protected void GenerateBlockStatementContents(LanguageElement statement)
		{
			if (NeedsBraces(statement))
			{
				GenerateBracedNodes(statement);
				return;
			}
			Code.WriteLine();
			Code.IncreaseIndent();
			GenerateElementCollection(statement.Nodes, string.Empty, true);
			Code.DecreaseIndent();
		}
		/// <summary>
		/// The nodes in braces, each on a line of its own. Each brace has a space beside the line
		/// break, which a formatter that keeps the brace on the line leaves in place.
		/// </summary>
		protected void GenerateBracedNodes(LanguageElement element)
		{
			Code.Write(" ");
			Code.WriteLine();
			WriteBracedNodes(element);
		}
		/// <summary>"{", the nodes indented, "}".</summary>
		protected void WriteBracedNodes(LanguageElement element)
		{
			Code.Write("{ ");
			Code.WriteLine();
			Code.IncreaseIndent();
			GenerateElementCollection(element.Nodes, string.Empty, true);
			Code.DecreaseIndent();
			if (element.NodeCount > 0)
			{
				Code.Write(" ");
				Code.WriteLine();
			}
			Code.Write("}");
		}

		protected override void GenerateIfStatement(If statement)
		{
			WriteHeader("if", statement.Condition);
			GenerateBlockStatementContents(statement);
		}
		protected override void GenerateElseIfStatement(ElseIf statement)
		{
			Code.Write("else");
			Code.Write(" ");
			GenerateIfStatement(statement);
		}
		/// <summary>An else whose body is a single if without braces is written as "else if".</summary>
		protected override void GenerateElseStatement(Else statement)
		{
			Code.Write("else");
			if (!NeedsBraces(statement) && statement.Nodes[0] is If)
			{
				Code.Write(" ");
				CodeGen.GenerateElement((LanguageElement)statement.Nodes[0]);
				return;
			}
			GenerateBlockStatementContents(statement);
		}
		protected override void GenerateWhileStatement(While statement)
		{
			WriteHeader("while", statement.Condition);
			GenerateBlockStatementContents(statement);
		}
		protected override void GenerateDoStatement(Do statement)
		{
			Code.Write("do");
			GenerateBracedNodes(statement);
			Code.Write(" ");
			WriteHeader("while", statement.Condition);
			WriteSemicolon(false);
		}
		protected override void GenerateForStatement(For statement)
		{
			Code.Write("for");
			Code.Write(" ");
			Code.Write("(");
			GenerateForInitializers(statement.Initializers);
			Code.Write(";");
			if (statement.Condition != null)
			{
				Code.Write(" ");
				CodeGen.GenerateElement(statement.Condition);
			}
			Code.Write(";");
			if (statement.Incrementors.Count > 0)
			{
				Code.Write(" ");
				GenerateElementCollection(statement.Incrementors, ", ");
			}
			Code.Write(")");
			GenerateBlockStatementContents(statement);
		}
		/// <summary>The initializers of a for: a declaration of several variables (one type) or expressions, separated by commas.</summary>
		protected virtual void GenerateForInitializers(ICollection initializers)
		{
			GenerateElementCollection(initializers, ", ");
		}
		protected override void GenerateSwitchStatement(Switch statement)
		{
			WriteHeader("switch", statement.Expression);
			GenerateBracedNodes(statement);
		}
		/// <summary>"case value:" or "default:", then the statements indented below.</summary>
		protected override void GenerateCaseStatement(Case statement)
		{
			if (statement.IsDefault)
				Code.Write("default");
			else
			{
				Code.Write("case");
				Code.Write(" ");
				CodeGen.GenerateElement(statement.Expression);
			}
			Code.Write(":");
			if (statement.NodeCount == 0)
				return;
			if (statement.HasBlock)
			{
				GenerateBracedNodes(statement);
				return;
			}
			Code.WriteLine();
			Code.IncreaseIndent();
			GenerateElementCollection(statement.Nodes, string.Empty, true);
			Code.DecreaseIndent();
		}
		protected override void GenerateTryStatement(Try statement)
		{
			Code.Write("try");
			GenerateBracedNodes(statement);
		}
		protected override void GenerateCatchStatement(Catch statement)
		{
			Code.Write("catch");
			if (statement.ExceptionVariable != null)
			{
				Code.Write(" ");
				Code.Write("(");
				CodeGen.GenerateElement(statement.ExceptionVariable);
				Code.Write(")");
			}
			GenerateBracedNodes(statement);
		}
		protected override void GenerateFinallyStatement(Finally statement)
		{
			Code.Write("finally");
			GenerateBracedNodes(statement);
		}
		protected override void GenerateBlockStatement(Block statement)
		{
			WriteBracedNodes(statement);
		}
		protected override void GenerateReturnStatement(Return statement)
		{
			Code.Write("return");
			if (statement.Expression != null)
			{
				Code.Write(" ");
				CodeGen.GenerateElement(statement.Expression);
			}
			WriteSemicolon(false);
		}
		protected override void GenerateExpressionStatement(ExpressionStatement statement)
		{
			CodeGen.GenerateElement(statement.Expression);
			WriteSemicolon(false);
		}
		protected override void GenerateBreakStatement(Break statement)
		{
			Code.Write("break");
			WriteSemicolon(false);
		}
		protected override void GenerateContinueStatement(Continue statement)
		{
			Code.Write("continue");
			WriteSemicolon(false);
		}
		protected override void GenerateGotoStatement(Goto statement)
		{
			Code.Write("goto");
			Code.Write(" ");
			Code.Write(statement.Label);
			WriteSemicolon(false);
		}
		/// <summary>"name:"; a label that ends its block labels an empty statement, as one must label a statement.</summary>
		protected override void GenerateLabelStatement(Label statement)
		{
			Code.Write(statement.Name);
			Code.Write(":");
			if (statement.NextSibling == null)
			{
				Code.Write(" ");
				WriteSemicolon(false);
			}
		}
		protected override void GenerateAssignmentStatement(Assignment statement)
		{
			CodeGen.GenerateElement(statement.LeftSide);
			Code.Write(" ");
			Code.Write(GetAssignmentOperatorText(statement.AssignmentOperator));
			Code.Write(" ");
			CodeGen.GenerateElement(statement.Expression);
			WriteSemicolon(false);
		}
		/// <summary>A call that stands as a statement: "qualifier(arguments);".</summary>
		protected override void GenerateMethodCallStatement(MethodCall statement)
		{
			CodeGen.GenerateElement(statement.Qualifier);
			GenerateParameters(statement.Arguments);
			WriteSemicolon(false);
		}

		/// <summary>The C form of an assignment operator.</summary>
		public static string GetAssignmentOperatorText(AssignmentOperatorType type)
		{
			switch (type)
			{
				case AssignmentOperatorType.PlusEquals: return "+=";
				case AssignmentOperatorType.MinusEquals: return "-=";
				case AssignmentOperatorType.StarEquals: return "*=";
				case AssignmentOperatorType.SlashEquals: return "/=";
				case AssignmentOperatorType.PercentEquals: return "%=";
				case AssignmentOperatorType.BitAndEquals: return "&=";
				case AssignmentOperatorType.BitOrEquals: return "|=";
				case AssignmentOperatorType.XorEquals: return "^=";
				case AssignmentOperatorType.ShiftLeftEquals: return "<<=";
				case AssignmentOperatorType.ShiftRightEquals: return ">>=";
				default: return "=";
			}
		}
	}
}
