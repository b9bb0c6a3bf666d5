/*
 * Three syntax-tree rewriting rules for C# built on Roslyn. One turns an explicit enumerator loop
 * inside a using block into a foreach. One turns a declaration, an assignment and a try/finally
 * that disposes the variable into a using statement. One simplifies parenthesized, binary and
 * prefix unary expressions. Each rule's CanApply is a quick node-kind filter, and CollectChanges
 * checks the full pattern before registering replacements or deletions with ChangeManager instead
 * of editing the tree itself.
 */
using Microsoft.CodeAnalysis;
using System.Linq;
using System.Threading;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

using DevExpress.CodeAnalysis.CSharp;

namespace DevExpress.CodeRush.Decompiler.Syntax.CSharp.Normalize {
  class UsingToForEachRule : CSharpNormalizeRule {
    /// <summary>
    /// Succeeds only for a call of the form q.name() with an argument list present and empty;
    /// qualifier receives q on success and stays null on every rejection.
    /// </summary>
    bool IsParameterlessMethodInvocation(InvocationExpressionSyntax invocation, out ExpressionSyntax qualifier, string name) {
      qualifier = null;
      if(invocation == null)
        return false;
      ArgumentListSyntax argList = invocation.ArgumentList;
      if(argList == null || argList.Arguments.Count != 0)
        return false;
      MemberAccessExpressionSyntax memberAccess = invocation.Expression as MemberAccessExpressionSyntax;
      if(memberAccess == null)
        return false;
      if(memberAccess.Name.GetName() != name)
        return false;
      qualifier = memberAccess.Expression;
      return true;
    }
    /// <summary>
    /// A null nested body, such as a using whose statement is not a block, leaves rootBlock
    /// unchanged.
    /// </summary>
    BlockSyntax RemoveRedundantContinue(BlockSyntax rootBlock, BlockSyntax blockSyntax) {
      if(blockSyntax == null)
        return rootBlock;
      return RemoveRedundantContinue(rootBlock, blockSyntax.Statements);
    }
    /// <summary>
    /// Follows the last statement down through trailing using blocks and removes a final continue,
    /// which is redundant at the end of a loop body. For example, in { a(); using(r) { b();
    /// continue; } } the continue is removed. A continue that ends an if or sits anywhere other
    /// than the end is kept. Removal runs against rootBlock, so every node visited has to come from
    /// that same tree.
    /// </summary>
    BlockSyntax RemoveRedundantContinue(BlockSyntax rootBlock, SyntaxList<StatementSyntax> statements) {
      if(statements.Count == 0)
        return rootBlock;
      StatementSyntax lastStatement = statements.Last();
      UsingStatementSyntax usingStatement = lastStatement as UsingStatementSyntax;
      if(usingStatement != null)
        return RemoveRedundantContinue(rootBlock, usingStatement.Statement as BlockSyntax);
      if(lastStatement is ContinueStatementSyntax)
        return rootBlock.RemoveNode(lastStatement, SyntaxRemoveOptions.AddElasticMarker);
      return rootBlock;
    }
    /// <summary>
    /// Matches using(var e = expr.GetEnumerator()) { while(e.MoveNext()) { ... e.Current ... } }
    /// and rewrites it as foreach(var e in expr) { ... e ... }, so the loop variable reuses the
    /// enumerator's name.
    /// </summary>
    protected override bool CollectChanges(SyntaxNode node, SyntaxNode root, CancellationToken cancelationToken) {
      UsingStatementSyntax usingStatement = node as UsingStatementSyntax;
      if(usingStatement == null)
        return false;
      VariableDeclarationSyntax variableDeclaration = usingStatement.Declaration;
      // Exactly one declarator is required because the enumerator's name is the one read from it.
      if(variableDeclaration == null || variableDeclaration.Variables.Count != 1)
        return false;
      VariableDeclaratorSyntax enumeratorDeclarator = variableDeclaration.Variables.First();
      if(enumeratorDeclarator == null)
        return false;
      InvocationExpressionSyntax getEnumeratorInvocation = enumeratorDeclarator.Initializer?.Value as InvocationExpressionSyntax;
      ExpressionSyntax enumerableExpression;
      if(!IsParameterlessMethodInvocation(getEnumeratorInvocation, out enumerableExpression, "GetEnumerator"))
        return false;
      string enumeratorName = enumeratorDeclarator.Identifier.Text;
      BlockSyntax usingBlock = usingStatement.Statement as BlockSyntax;
      // The using block must hold the while loop alone; any statement before or after the loop
      // rejects the match.
      if(usingBlock == null || usingBlock.Statements.Count != 1)
        return false;
      WhileStatementSyntax whileStatement = usingBlock.Statements.First() as WhileStatementSyntax;
      if(whileStatement == null)
        return false;
      InvocationExpressionSyntax moveNextInvocation = whileStatement.Condition as InvocationExpressionSyntax;
      ExpressionSyntax enumeratorExpression;
      if(!IsParameterlessMethodInvocation(moveNextInvocation, out enumeratorExpression, "MoveNext"))
        return false;
      // MoveNext must be called on the enumerator itself, written as a plain identifier.
      if((enumeratorExpression as IdentifierNameSyntax)?.Identifier.Text != enumeratorName)
        return false;
      BlockSyntax blockSyntax = whileStatement.Statement as BlockSyntax;
      if(blockSyntax == null)
        return false;
      // Counts every e.Current in the loop body, nested blocks and lambdas included. Exactly one
      // is accepted, so a body that reads Current twice keeps its original form.
      var enumeratorAssignExpressions = blockSyntax.DescendantNodesAndSelf().Where(descendant => {
        MemberAccessExpressionSyntax memberAccess = descendant as MemberAccessExpressionSyntax;
        return memberAccess?.Name?.Identifier.Text == "Current" && (memberAccess.Expression as IdentifierNameSyntax)?.Identifier.Text == enumeratorName;
      }).ToList();
      if(enumeratorAssignExpressions == null || enumeratorAssignExpressions.Count != 1)
        return false;
      // The single e.Current becomes the bare name, which is the foreach variable after the
      // rewrite. The updated block then serves as both root and starting point for continue
      // removal.
      blockSyntax = blockSyntax.ReplaceNode(enumeratorAssignExpressions.Single(), SyntaxFactory.IdentifierName(enumeratorName));
      ForEachStatementSyntax forEachStatement = SyntaxFactory.ForEachStatement(SyntaxFactoryUtil.VarType(), enumeratorName, enumerableExpression, RemoveRedundantContinue(blockSyntax, blockSyntax)).WithAdditionalAnnotations(DevExpress.CodeAnalysis.Annotations.CodeStyle.ApplyCodeStyleAnnotation.Annotation);
      ChangeManager.RegisterReplacement(usingStatement, forEachStatement, true);
      return true;
    }
    /// <summary>
    /// Only the node kind is checked here; CollectChanges performs the full structural check.
    /// </summary>
    public override bool CanApply(SyntaxNode node, CancellationToken cancelationToken) {
      return node is UsingStatementSyntax;
    }
    public override bool CheckRecursive { get { return true; } }
  }
  class TryFinallyToUsingRule : CSharpNormalizeRule {
    /// <summary>
    /// Matches name.Dispose(); as a statement, with an empty or absent argument list and the
    /// receiver compared to name ordinally and case-sensitively.
    /// </summary>
    bool IsDisposeMethodCall(StatementSyntax statement, string name) {
      ExpressionStatementSyntax es = statement as ExpressionStatementSyntax;
      if(es == null)
        return false;
      InvocationExpressionSyntax invocation = es.Expression as InvocationExpressionSyntax;
      if(invocation == null)
        return false;
      ArgumentListSyntax argList = invocation.ArgumentList;
      if(argList != null && argList.Arguments.Count != 0)
        return false;
      MemberAccessExpressionSyntax memberAccess = invocation.Expression as MemberAccessExpressionSyntax;
      if(memberAccess == null)
        return false;
      SimpleNameSyntax memberName = memberAccess.Name;
      if(memberName == null || memberName.Identifier.Text != "Dispose")
        return false;
      IdentifierNameSyntax e = memberAccess.Expression as IdentifierNameSyntax;
      if(e == null)
        return false;
      return string.CompareOrdinal(e.Identifier.Text, name) == 0;
    }
    /// <summary>
    /// Matches if (name != null) { name.Dispose(); } with the variable on the left, null on the
    /// right and a braced body of exactly one statement; an unbraced body or null != name fails.
    /// </summary>
    bool IsCheckOnNullAndDisposeMethodCall(SyntaxNode node, string name) {
      IfStatementSyntax ifstatement = node as IfStatementSyntax;
      if(ifstatement == null)
        return false;
      BinaryExpressionSyntax be = ifstatement.Condition as BinaryExpressionSyntax;
      if(be == null || !be.IsKind(SyntaxKind.NotEqualsExpression) || !be.Right.IsNullLiteral())
        return false;
      IdentifierNameSyntax identifier = be.Left as IdentifierNameSyntax;
      if(identifier == null || string.CompareOrdinal((identifier).Identifier.Text, name) != 0)
        return false;
      BlockSyntax block = ifstatement.Statement as BlockSyntax;
      if(block == null || block.Statements.Count != 1)
        return false;
      return IsDisposeMethodCall(block.Statements.First(), name);
    }
    /// <summary>
    /// Matches T x; x = init; try { body } finally { dispose x } and produces using(T x = init) {
    /// body }. The assignment is found by walking backward from the try, and the declaration must
    /// come immediately before that assignment.
    /// </summary>
    protected override bool CollectChanges(SyntaxNode node, SyntaxNode root, CancellationToken cancelationToken) {
      TryStatementSyntax tryStatement = node as TryStatementSyntax;
      if(tryStatement == null)
        return false;
      BlockSyntax parent = tryStatement.Parent as BlockSyntax;
      if(parent == null)
        return false;
      StatementSyntax previousTryStatement = GetPreviousStatement(parent, tryStatement);
      // Local declarations between the assignment and the try are skipped, as in T x; x = Open();
      // int n; try {...}. They are not deleted and stay where they are.
      while(previousTryStatement is LocalDeclarationStatementSyntax)
        previousTryStatement = GetPreviousStatement(parent, previousTryStatement);
      ExpressionStatementSyntax assignSyntax = previousTryStatement as ExpressionStatementSyntax;
      if(assignSyntax == null)
        return false;
      AssignmentExpressionSyntax assignment = assignSyntax.Expression as AssignmentExpressionSyntax;
      if(assignment == null || !assignment.OperatorToken.IsKind(SyntaxKind.EqualsToken))
        return false;
      LocalDeclarationStatementSyntax declarationstatement = GetPreviousStatement(parent, assignSyntax) as LocalDeclarationStatementSyntax;
      if(declarationstatement == null)
        return false;
      VariableDeclarationSyntax declaration = declarationstatement.Declaration;
      string name = GetVariableName(declaration);
      // The assignment's target must be a plain identifier equal to the declared name; a missing
      // name rejects the match.
      if(string.IsNullOrEmpty(name) || (assignment.Left as IdentifierNameSyntax)?.Identifier.Text != name)
        return false;
      FinallyClauseSyntax finallyClause = tryStatement.Finally;
      if(finallyClause == null)
        return false;
      BlockSyntax finallyblock = finallyClause.Block;
      if(finallyblock == null)
        return false;
      var finallyStatements = finallyblock.Statements;
      // The finally block is accepted in two forms. The first is one statement, either x.Dispose()
      // or its null-checked form. The second is three statements: declare a local, copy x into it,
      // then null-check and dispose the local.
      if(finallyStatements.Count == 1) {
        StatementSyntax statement = finallyblock.Statements.First();
        if(!IsDisposeMethodCall(statement, name) && !IsCheckOnNullAndDisposeMethodCall(statement, name))
          return false;
      } else if(finallyStatements.Count == 3) {
        LocalDeclarationStatementSyntax localDeclaration = finallyStatements[0] as LocalDeclarationStatementSyntax;
        if(localDeclaration == null)
          return false;
        string localName = GetVariableName(localDeclaration.Declaration);
        if(string.IsNullOrEmpty(localName))
          return false;
        ExpressionStatementSyntax localAssignSyntax = finallyStatements[1] as ExpressionStatementSyntax;
        if(localAssignSyntax == null)
          return false;
        AssignmentExpressionSyntax localAssignment = localAssignSyntax.Expression as AssignmentExpressionSyntax;
        if(localAssignment == null || !localAssignment.OperatorToken.IsKind(SyntaxKind.EqualsToken))
          return false;
        // The middle assignment must copy the outer variable, or a cast of it such as
        // 'x as IDisposable', into the local.
        ExpressionSyntax copySource = localAssignment.Right;
        // Exactly one layer of as or cast is removed. For example, d = x as IDisposable yields x,
        // while d = (IDisposable)(object)x yields a cast that is not an identifier and rejects the
        // match.
        if(copySource.IsKind(SyntaxKind.AsExpression))
          copySource = ((BinaryExpressionSyntax)copySource).Left;
        else if(copySource is CastExpressionSyntax)
          copySource = ((CastExpressionSyntax)copySource).Expression;
        if((localAssignment.Left as IdentifierNameSyntax)?.Identifier.Text != localName || (copySource as IdentifierNameSyntax)?.Identifier.Text != name)
          return false;
        // The null-checked dispose must act on the local copy, not on the outer variable.
        if(!IsCheckOnNullAndDisposeMethodCall(finallyStatements[2], localName))
          return false;
      } else
        return false;
      // The declaration and the assignment are removed, and the try becomes a using that declares
      // the variable with its declared type, the assigned value as initializer and the try block
      // as body.
      ChangeManager.RegisterDeletion(declarationstatement, false);
      ChangeManager.RegisterDeletion(assignSyntax, false);
      ChangeManager.RegisterReplacement(tryStatement, SyntaxFactoryUtil.UsingStatement(declaration.Type, name.ToIdentifierToken(false), assignment.Right, tryStatement.Block), true);
      return true;
    }
    /// <summary>
    /// Only a try with a finally and no catch clauses qualifies, since a catch has no counterpart
    /// in a using statement.
    /// </summary>
    public override bool CanApply(SyntaxNode node, CancellationToken cancelationToken) {
      TryStatementSyntax tryStatement = node as TryStatementSyntax;
      return tryStatement != null && tryStatement.Catches.Count == 0 && (tryStatement.Finally != null);
    }
    public override bool CheckRecursive { get { return true; } }
  }
  class SimplifyExpressionRule : CSharpNormalizeRule {
    /// <summary>
    /// Cache for the rule collection, built on the first read of Rules and reused afterwards by
    /// this instance.
    /// </summary>
    DevExpress.CodeAnalysis.CSharp.Simplification.Rules.SimplificationRuleCollection rules;
    DevExpress.CodeAnalysis.CSharp.Simplification.Rules.SimplificationRuleCollection GetRules() {
      // The collection holds two rules: removing redundant parentheses and the relation-expression
      // rule.
      DevExpress.CodeAnalysis.CSharp.Simplification.Rules.SimplificationRuleCollection result = new DevExpress.CodeAnalysis.CSharp.Simplification.Rules.SimplificationRuleCollection();
      result.Add(new DevExpress.CodeAnalysis.CSharp.Simplification.Rules.RemoveRedundantParensRule());
      result.Add(new DevExpress.CodeAnalysis.CSharp.Simplification.Rules.RelationExpressionRule());
      return result;
    }
    DevExpress.CodeAnalysis.CSharp.Simplification.Rules.SimplificationRuleCollection Rules {
      get { return rules ?? (rules = GetRules()); }
    }
    protected override bool CollectChanges(SyntaxNode node, SyntaxNode root, CancellationToken cancelationToken) {
      // The cast holds because CanApply admits only parenthesized, binary and prefix unary
      // expressions, all of which are ExpressionSyntax.
      ExpressionSyntax expression = (ExpressionSyntax)node;
      // Simplification runs in two stages: the rule collection is applied recursively, then
      // MacClaskiSimplifier runs on that result.
      ExpressionSyntax resultExpression = Rules.ApplyRecursively(expression);
      resultExpression = new DevExpress.CodeAnalysis.CSharp.Simplification.MacClaskiSimplifier().Simplify(resultExpression);
      // Reference comparison: a result that is the same node instance means neither stage changed
      // anything.
      if(resultExpression == node)
        return false;
      ParenthesizedExpressionSyntax parentExpression = resultExpression as ParenthesizedExpressionSyntax;
      // A result that only wraps an equivalent of the original in parentheses is not counted as a
      // change, so no empty rewrite is registered.
      if(parentExpression != null && parentExpression.Expression.IsEquivalentTo(node))
        return false;
      ChangeManager.RegisterReplacement(node, resultExpression, true);
      return true;
    }
    public override bool CanApply(SyntaxNode node, CancellationToken cancelationToken) {
      return node is ParenthesizedExpressionSyntax || node is BinaryExpressionSyntax || node is PrefixUnaryExpressionSyntax;
    }
  }
}
