using System;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace DevExpress.CodeRush.StructuralParser.CSharp
{
	/// <summary>
	/// The statements. A statement's body statements are its nodes; an else, catch or finally
	/// follows the statement it completes among its parent's nodes, as the model has it.
	/// </summary>
	internal partial class CSharpTreeBuilder
	{
		/// <summary>The statements of a body: a block's statements, or the one statement written without braces.</summary>
		void AddEmbedded(LanguageElement parent, StatementSyntax statement)
		{
			_Containers.Add(parent);
			BlockSyntax block = statement as BlockSyntax;
			if (block == null)
			{
				AddStatement(parent, statement);
				return;
			}
			SetBlock(parent, block.OpenBraceToken, block.CloseBraceToken);
			foreach (StatementSyntax child in block.Statements)
				AddStatement(parent, child);
		}

		void AddStatement(LanguageElement parent, StatementSyntax syntax)
		{
			if (syntax == null)
				return;
			switch (syntax.Kind())
			{
				case SyntaxKind.Block:
					Block block = Ranged(new Block(), syntax);
					parent.AddNode(block);
					AddEmbedded(block, syntax);
					return;
				case SyntaxKind.LocalDeclarationStatement:
					AddLocals(parent, (LocalDeclarationStatementSyntax)syntax);
					return;
				case SyntaxKind.IfStatement:
					AddIf(parent, (IfStatementSyntax)syntax, null);
					return;
				case SyntaxKind.TryStatement:
					AddTry(parent, (TryStatementSyntax)syntax);
					return;
				case SyntaxKind.LabeledStatement:
					LabeledStatementSyntax labeled = (LabeledStatementSyntax)syntax;
					Label label = new Label(labeled.Identifier.ValueText);
					label.SetRange(GetRange(labeled.Identifier, labeled.ColonToken));
					label.NameRange = GetRange(labeled.Identifier);
					parent.AddNode(label);
					AddStatement(parent, labeled.Statement);
					return;
				case SyntaxKind.LocalFunctionStatement:
					AddLocalFunction(parent, (LocalFunctionStatementSyntax)syntax);
					return;
				case SyntaxKind.EmptyStatement:
					return;
			}
			Statement result = BuildStatement(syntax);
			if (result == null)
				return;
			result.SetRange(GetRange(syntax));
			if (result is Return || result is Continue || result is Yield)
				result.NameRange = GetRange(syntax.GetFirstToken());
			SetParens(result, syntax);
			parent.AddNode(result);
			StatementSyntax body = GetBody(syntax);
			if (body != null)
				AddEmbedded(result, body);
			if (syntax.IsKind(SyntaxKind.SwitchStatement))
				AddSwitchSections(result, (SwitchStatementSyntax)syntax);
		}

		static StatementSyntax GetBody(StatementSyntax syntax)
		{
			switch (syntax.Kind())
			{
				case SyntaxKind.WhileStatement: return ((WhileStatementSyntax)syntax).Statement;
				case SyntaxKind.DoStatement: return ((DoStatementSyntax)syntax).Statement;
				case SyntaxKind.ForStatement: return ((ForStatementSyntax)syntax).Statement;
				case SyntaxKind.ForEachStatement:
				case SyntaxKind.ForEachVariableStatement: return ((CommonForEachStatementSyntax)syntax).Statement;
				case SyntaxKind.UsingStatement: return ((UsingStatementSyntax)syntax).Statement;
				case SyntaxKind.LockStatement: return ((LockStatementSyntax)syntax).Statement;
				case SyntaxKind.FixedStatement: return ((FixedStatementSyntax)syntax).Statement;
				case SyntaxKind.CheckedStatement:
				case SyntaxKind.UncheckedStatement: return ((CheckedStatementSyntax)syntax).Block;
				case SyntaxKind.UnsafeStatement: return ((UnsafeStatementSyntax)syntax).Block;
			}
			return null;
		}

		/// <summary>The parentheses of a statement's head (while (...), foreach (...)): its ParensRange.</summary>
		void SetParens(Statement statement, StatementSyntax syntax)
		{
			switch (syntax.Kind())
			{
				case SyntaxKind.WhileStatement: SetParens(statement, ((WhileStatementSyntax)syntax).OpenParenToken, ((WhileStatementSyntax)syntax).CloseParenToken); return;
				case SyntaxKind.DoStatement: SetParens(statement, ((DoStatementSyntax)syntax).OpenParenToken, ((DoStatementSyntax)syntax).CloseParenToken); return;
				case SyntaxKind.ForStatement: SetParens(statement, ((ForStatementSyntax)syntax).OpenParenToken, ((ForStatementSyntax)syntax).CloseParenToken); return;
				case SyntaxKind.ForEachStatement:
				case SyntaxKind.ForEachVariableStatement: SetParens(statement, ((CommonForEachStatementSyntax)syntax).OpenParenToken, ((CommonForEachStatementSyntax)syntax).CloseParenToken); return;
				case SyntaxKind.UsingStatement: SetParens(statement, ((UsingStatementSyntax)syntax).OpenParenToken, ((UsingStatementSyntax)syntax).CloseParenToken); return;
				case SyntaxKind.LockStatement: SetParens(statement, ((LockStatementSyntax)syntax).OpenParenToken, ((LockStatementSyntax)syntax).CloseParenToken); return;
				case SyntaxKind.SwitchStatement: SetParens(statement, ((SwitchStatementSyntax)syntax).OpenParenToken, ((SwitchStatementSyntax)syntax).CloseParenToken); return;
				case SyntaxKind.FixedStatement: SetParens(statement, ((FixedStatementSyntax)syntax).OpenParenToken, ((FixedStatementSyntax)syntax).CloseParenToken); return;
			}
		}
		void SetParens(Statement statement, SyntaxToken open, SyntaxToken close)
		{
			ParentingStatement parenting = statement as ParentingStatement;
			if (parenting == null || open.IsMissing || close.IsMissing)
				return;
			parenting.SetParensRange(ToToken(open), ToToken(close));
		}
		Token ToToken(SyntaxToken token)
		{
			SourceRange range = GetRange(token);
			return new Token(range.Start.Line, range.Start.Offset, range.End.Line, range.End.Offset, 0, token.Text);
		}

		/// <summary>The element of a statement, without its body; null for a statement the model has no element for.</summary>
		Statement BuildStatement(StatementSyntax syntax)
		{
			switch (syntax.Kind())
			{
				case SyntaxKind.ExpressionStatement:
					return BuildExpressionStatement(((ExpressionStatementSyntax)syntax).Expression);
				case SyntaxKind.ReturnStatement:
					return new Return(BuildExpression(((ReturnStatementSyntax)syntax).Expression));
				case SyntaxKind.ThrowStatement:
					Throw throwStatement = new Throw(BuildExpression(((ThrowStatementSyntax)syntax).Expression));
					throwStatement.NameRange = GetRange(((ThrowStatementSyntax)syntax).ThrowKeyword);
					return throwStatement;
				case SyntaxKind.YieldReturnStatement:
					return new YieldReturn(BuildExpression(((YieldStatementSyntax)syntax).Expression));
				case SyntaxKind.YieldBreakStatement:
					return new YieldBreak();
				case SyntaxKind.BreakStatement:
					return new Break();
				case SyntaxKind.ContinueStatement:
					return new Continue();
				case SyntaxKind.GotoStatement:
				case SyntaxKind.GotoCaseStatement:
				case SyntaxKind.GotoDefaultStatement:
					GotoStatementSyntax gotoSyntax = (GotoStatementSyntax)syntax;
					return new Goto(gotoSyntax.Expression != null ? gotoSyntax.Expression.ToString() : "default");
				case SyntaxKind.WhileStatement:
					return new While(BuildExpression(((WhileStatementSyntax)syntax).Condition));
				case SyntaxKind.DoStatement:
					return new Do(BuildExpression(((DoStatementSyntax)syntax).Condition));
				case SyntaxKind.ForStatement:
					return BuildFor((ForStatementSyntax)syntax);
				case SyntaxKind.ForEachStatement:
					ForEachStatementSyntax forEach = (ForEachStatementSyntax)syntax;
					Variable loopVariable = IsVar(forEach.Type) ? new ImplicitVariable(forEach.Identifier.ValueText) : new Variable(forEach.Identifier.ValueText);
					if (!IsVar(forEach.Type))
						loopVariable.SetMemberTypeReference(BuildType(forEach.Type));
					loopVariable.SetRange(GetRange(forEach.Type, forEach.Identifier));
					loopVariable.NameRange = GetRange(forEach.Identifier);
					return new ForEach(loopVariable, BuildExpression(forEach.Expression));
				case SyntaxKind.ForEachVariableStatement:
					ForEachVariableStatementSyntax forEachVariable = (ForEachVariableStatementSyntax)syntax;
					return new ForEach(BuildExpression(forEachVariable.Variable), BuildExpression(forEachVariable.Expression));
				case SyntaxKind.UsingStatement:
					UsingStatementSyntax usingSyntax = (UsingStatementSyntax)syntax;
					UsingStatement usingStatement = new UsingStatement();
					if (usingSyntax.Declaration != null)
						foreach (LanguageElement variable in BuildVariables(usingSyntax.Declaration, false))
							usingStatement.AddInitializer(variable);
					else
						usingStatement.AddInitializer(BuildExpression(usingSyntax.Expression));
					return usingStatement;
				case SyntaxKind.LockStatement:
					return new Lock(BuildExpression(((LockStatementSyntax)syntax).Expression));
				case SyntaxKind.SwitchStatement:
					return new Switch(BuildExpression(((SwitchStatementSyntax)syntax).Expression));
				case SyntaxKind.CheckedStatement:
					return new Checked();
				case SyntaxKind.UncheckedStatement:
					return new Unchecked();
				case SyntaxKind.UnsafeStatement:
					return new UnsafeStatement();
				case SyntaxKind.FixedStatement:
					return new Fixed(BuildVariables(((FixedStatementSyntax)syntax).Declaration, false));
			}
			return null;
		}

		/// <summary>
		/// An expression standing as a statement: an assignment, a call, or any other expression
		/// (x++, await ...).
		/// </summary>
		Statement BuildExpressionStatement(ExpressionSyntax syntax)
		{
			AssignmentExpressionSyntax assignment = syntax as AssignmentExpressionSyntax;
			if (assignment != null)
			{
				Assignment result = new Assignment(BuildAssigned(assignment.Left), Assignment.GetAssignmentOperatorType(assignment.OperatorToken.Text), BuildExpression(assignment.Right));
				result.Operator = new Token { StartPosition = assignment.OperatorToken.SpanStart, EndPosition = assignment.OperatorToken.Span.End,
					Range = GetRange(assignment.OperatorToken), Type = assignment.OperatorToken.RawKind, Value = assignment.OperatorToken.Text };
				return result;
			}
			InvocationExpressionSyntax invocation = syntax as InvocationExpressionSyntax;
			if (invocation != null)
			{
				MethodCall call = new MethodCall(BuildCalledReference(invocation.Expression));
				foreach (ArgumentSyntax argument in invocation.ArgumentList.Arguments)
					call.AddArgument(BuildArgument(argument));
				call.ParensRange = GetRange(invocation.ArgumentList);
				return call;
			}
			return new ExpressionStatement(BuildExpression(syntax));
		}

		For BuildFor(ForStatementSyntax syntax)
		{
			For result = new For();
			if (syntax.Declaration != null)
				result.AddInitializers(BuildVariables(syntax.Declaration, false));
			foreach (ExpressionSyntax initializer in syntax.Initializers)
				result.AddInitializer(BuildExpression(initializer));
			if (syntax.Condition != null)
				result.Condition = BuildExpression(syntax.Condition);
			foreach (ExpressionSyntax incrementor in syntax.Incrementors)
				result.AddIncrementor(BuildExpression(incrementor));
			return result;
		}

		static bool IsVar(TypeSyntax type)
		{
			return type != null && type.IsVar;
		}

		/// <summary>The variables of a declaration (int a = 1, b;), linked in order.</summary>
		System.Collections.ArrayList BuildVariables(VariableDeclarationSyntax declaration, bool isConst)
		{
			System.Collections.ArrayList result = new System.Collections.ArrayList();
			bool single = declaration.Variables.Count == 1;
			BaseVariable previous = null;
			foreach (VariableDeclaratorSyntax declarator in declaration.Variables)
			{
				BaseVariable variable = CreateVariable(declarator, isConst, IsVar(declaration.Type));
				variable.NameRange = GetRange(declarator.Identifier);
				if (!IsVar(declaration.Type))
				{
					variable.SetMemberTypeReference(BuildType(declaration.Type));
					variable.TypeRange = GetRange(declaration.Type);
				}
				// The first of several variables starts at the type they share.
				variable.SetRange(single || previous == null ? GetRange(declaration.Type, declarator) : GetRange(declarator));
				previous = Link(previous, variable);
				result.Add(variable);
			}
			return result;
		}

		void AddLocals(LanguageElement parent, LocalDeclarationStatementSyntax syntax)
		{
			bool isConst = syntax.Modifiers.Any(SyntaxKind.ConstKeyword);
			System.Collections.ArrayList variables = BuildVariables(syntax.Declaration, isConst);
			foreach (BaseVariable variable in variables)
			{
				if (variables.Count == 1)
					variable.SetRange(GetRange(syntax));
				// The last of several ends where the statement does, so the first to the last cover it whole.
				else if (variable == variables[variables.Count - 1])
					variable.SetRange(new SourceRange(variable.Range.Start, GetRange(syntax).End));
				if (isConst)
					variable.IsConst = true;
				parent.AddNode(variable);
			}
		}

		void AddLocalFunction(LanguageElement parent, LocalFunctionStatementSyntax syntax)
		{
			NestedMethod result = new NestedMethod(syntax.Identifier.ValueText);
			result.SetRange(GetRange(syntax));
			result.NameRange = GetRange(syntax.Identifier);
			SetModifiers(result, syntax.Modifiers);
			result.MethodType = IsVoid(syntax.ReturnType) ? MethodTypeEnum.Void : MethodTypeEnum.Function;
			result.SetMemberTypeReference(BuildType(syntax.ReturnType));
			result.TypeRange = GetRange(syntax.ReturnType);
			AddTypeParameters(result, syntax.TypeParameterList, syntax.ConstraintClauses);
			AddParameters(result, syntax.ParameterList);
			parent.AddNode(result);
			AddBody(result, syntax.Body, syntax.ExpressionBody, !IsVoid(syntax.ReturnType));
		}

		/// <summary>if, then its else if and else branches as the following siblings.</summary>
		void AddIf(LanguageElement parent, IfStatementSyntax syntax, SyntaxToken? elseKeyword)
		{
			If result = elseKeyword.HasValue ? new ElseIf(BuildExpression(syntax.Condition)) : new If(BuildExpression(syntax.Condition));
			result.SetRange(elseKeyword.HasValue ? GetRange(elseKeyword.Value, syntax.Statement) : GetRange(syntax.IfKeyword, syntax.Statement));
			// a statement's keyword names it (an issue of the statement is shown there)
			result.NameRange = GetRange(syntax.IfKeyword);
			SetParens(result, syntax.OpenParenToken, syntax.CloseParenToken);
			parent.AddNode(result);
			AddEmbedded(result, syntax.Statement);
			ElseClauseSyntax elseClause = syntax.Else;
			if (elseClause == null)
				return;
			IfStatementSyntax elseIf = elseClause.Statement as IfStatementSyntax;
			if (elseIf != null)
			{
				AddIf(parent, elseIf, elseClause.ElseKeyword);
				return;
			}
			Else elseStatement = Ranged(new Else(), elseClause);
			elseStatement.NameRange = GetRange(elseClause.ElseKeyword);
			parent.AddNode(elseStatement);
			AddEmbedded(elseStatement, elseClause.Statement);
		}

		void AddTry(LanguageElement parent, TryStatementSyntax syntax)
		{
			Try result = new Try();
			result.SetRange(GetRange(syntax.TryKeyword, syntax.Block));
			result.NameRange = GetRange(syntax.TryKeyword);
			parent.AddNode(result);
			AddEmbedded(result, syntax.Block);
			foreach (CatchClauseSyntax clause in syntax.Catches)
			{
				Variable exception = null;
				if (clause.Declaration != null)
				{
					exception = new Variable(clause.Declaration.Identifier.ValueText);
					exception.SetMemberTypeReference(BuildType(clause.Declaration.Type));
					exception.TypeRange = GetRange(clause.Declaration.Type);
					exception.SetRange(GetRange(clause.Declaration));
					if (!clause.Declaration.Identifier.IsMissing && clause.Declaration.Identifier.Span.Length > 0)
						exception.NameRange = GetRange(clause.Declaration.Identifier);
				}
				Expression filter = clause.Filter == null ? null : BuildExpression(clause.Filter.FilterExpression);
				Catch catchStatement = new Catch(exception, filter);
				if (exception != null)
					catchStatement.AddDetailNode(exception);
				catchStatement.SetRange(GetRange(clause));
				// its keyword names the section (an issue of the catch is shown there)
				catchStatement.NameRange = GetRange(clause.CatchKeyword);
				parent.AddNode(catchStatement);
				AddEmbedded(catchStatement, clause.Block);
			}
			// A try with neither catch nor finally gets a missing finally from the parser: no section.
			if (syntax.Finally != null && !syntax.Finally.FinallyKeyword.IsMissing)
			{
				Finally finallyStatement = Ranged(new Finally(), syntax.Finally);
				finallyStatement.NameRange = GetRange(syntax.Finally.FinallyKeyword);
				parent.AddNode(finallyStatement);
				AddEmbedded(finallyStatement, syntax.Finally.Block);
			}
		}

		/// <summary>
		/// One case a label: labels written together (case 3: case 4:) give cases of their own,
		/// and the section's statements go to the last.
		/// </summary>
		void AddSwitchSections(Statement switchStatement, SwitchStatementSyntax syntax)
		{
			switchStatement.NameRange = GetRange(syntax.SwitchKeyword);
			SetBlock(switchStatement, syntax.OpenBraceToken, syntax.CloseBraceToken);
			_Containers.Add(switchStatement);
			foreach (SwitchSectionSyntax section in syntax.Sections)
			{
				for (int i = 0; i < section.Labels.Count; i++)
				{
					SwitchLabelSyntax label = section.Labels[i];
					Case result = new Case();
					CaseSwitchLabelSyntax caseLabel = label as CaseSwitchLabelSyntax;
					CasePatternSwitchLabelSyntax patternLabel = label as CasePatternSwitchLabelSyntax;
					if (caseLabel != null)
						result.Expression = BuildExpression(caseLabel.Value);
					else if (patternLabel != null)
						result.Expression = BuildSnippet(patternLabel.Pattern);
					else
						result.IsDefault = true;
					bool last = i == section.Labels.Count - 1;
					result.SetRange(last ? GetRange(label, section) : GetRange(label));
					switchStatement.AddNode(result);
					if (!last)
						continue;
					_Containers.Add(result);
					foreach (StatementSyntax statement in section.Statements)
						AddStatement(result, statement);
				}
			}
		}
	}
}
