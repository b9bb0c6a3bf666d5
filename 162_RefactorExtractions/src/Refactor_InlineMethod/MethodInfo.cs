/*
 * Inlines a target method at its call sites by building text replacements that either get applied
 * to the files or get shown as preview regions. When the caret is on a method reference or on the
 * declaration, every reference in the solution is handled; otherwise only the active element is.
 * For each reference, GetInlinedMethodChange works on a copy of the target method: arguments
 * replace parameters, clashing locals are renamed, and generic type arguments and the caller's
 * qualifier are substituted. The result then goes down the function path, which uses the return
 * expression, or the procedure path, which inserts the body as is. The lazily cached
 * _HasReturnValueOnly flag is shared by every reference handled through one instance, and
 * parameter substitution can force it to false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;
using DevExpress.CodeRush.Diagnostics.General;

namespace Refactor_InlineMethod
{
  /// <summary>
  /// Holds one active element and its target method for one inline operation. Both are fixed at
  /// construction, and the only mutable state is the cached return-only flag.
  /// </summary>
  public sealed class MethodInfo
  {
    #region Fields
    /// <summary>
    /// Base name for the local that receives the return expression when the call is not part of an
    /// expression. It is formatted through the "FormatLocalName" string and then made unique at the
    /// call site.
    /// </summary>
    private const string STR_ResultVariableName = "Result";
    private readonly Method _TargetMethod;
    private readonly LanguageElement _ActiveElement;
    /// <summary>
    /// Null until first asked for. True when the target body holds nothing but comments and return
    /// statements, in which case a call can be swapped for the return expression alone.
    /// ReplaceLocalsAndParamReferences sets it to false once it declares a temporary, because the
    /// body then needs a declaration statement.
    /// </summary>
    private bool? _HasReturnValueOnly;
    #endregion

    #region Ctor
    public MethodInfo(LanguageElement activeElement, Method targetMethod)
    {
      _ActiveElement = activeElement;
      _TargetMethod = targetMethod;
    }
    #endregion
    #region Methods
    /// <summary>
    /// Any null input logs an error with its stack trace and returns without editing anything.
    /// Otherwise the full non-preview change set, including token-aware removal of the declaration,
    /// is applied in one call.
    /// </summary>
    public void DoInlineMethod(TextDocument document, InlineType inlineType)
    {
      if (document == null)
      {
        Log.SendErrorWithStackTrace("Active TextDocument is null.");
        return;
      }

      if (_ActiveElement == null)
      {
        Log.SendErrorWithStackTrace("Active element is null.");
        return;
      }

      if (_TargetMethod == null)
      {
        Log.SendErrorWithStackTrace("Target method is null.");
        return;
      }

      FileChangeCollection changesCollection = GetInlineMethodChangesCollection(inlineType, false);
      CodeRush.File.ApplyChanges(changesCollection, true, false);
    }
    /// <summary>
    /// Each missing input returns an empty preview rather than failing. The change set is built
    /// with isPreview true, so a removed declaration's range leaves out formatting tokens.
    /// </summary>
    public PreviewInfo GetPreviewInfo(TextView textView, InlineType inlineType)
    {
      PreviewInfo previewInfo = new PreviewInfo();

      if (textView == null) return previewInfo;

      if (_ActiveElement == null) return previewInfo;

      if (_TargetMethod == null) return previewInfo;

      LanguageElement fileNode = textView.FileNode;
      if (fileNode == null) return previewInfo;

      string fileName = fileNode.Name;

      FileChangeCollection inlineMethodChangesCollection = GetInlineMethodChangesCollection(inlineType, true);

      foreach (FileChange fileChange in inlineMethodChangesCollection)
      {
        // Files are matched by name string. Changes for references or a declaration in other files
        // are left out, because preview regions belong to this view only.
        if (fileChange.File == fileName)
          previewInfo.AddPreview(fileChange.Range, fileChange.Text);
      }

      return previewInfo;
    }
    /// <summary>
    /// Collects one change per handled reference, plus the declaration removal when requested. It
    /// is shared by the apply and preview paths, and only isPreview differs between them.
    /// </summary>
    FileChangeCollection GetInlineMethodChangesCollection(InlineType inlineType, bool isPreview)
    {
      FileChangeCollection collection = new FileChangeCollection();

      // When the caret is on a method reference or the declaration, every reference to the target
      // method in the solution is inlined. Otherwise only the active element is replaced.
      if (_ActiveElement.ElementType == LanguageElementType.MethodReferenceExpression || _ActiveElement == _TargetMethod)
      {
        // The declaration itself counts as a trigger, so inlining from the declaration rewrites
        // every caller found across the solution.
        ReferenceSearcher searcher = new ReferenceSearcher();
        SolutionElement solution = _ActiveElement.Solution.ToLanguageElement() as SolutionElement;
        foreach (LanguageElement reference in searcher.FindReferences(solution, _TargetMethod))
          collection.Add(GetInlineMethodChangeForReference(reference));
      }
      else
        collection.Add(GetInlineMethodChangeForReference(_ActiveElement));

      // The removal change is appended after the reference changes. It is skipped when
      // GetRemoveTargetMethodChange returns null because the method has no source file.
      if (inlineType == InlineType.InlineAndDelete)
      {
        FileChange removeTargetMethodChange = GetRemoveTargetMethodChange(isPreview);
        if (removeTargetMethodChange != null)
          collection.Add(removeTargetMethodChange);
      }
      return collection;

    }
    /// <summary>
    /// Builds a local declaration such as "&lt;type&gt; Result = &lt;expr&gt;". The type is cloned
    /// from the target method's return type, and the initializer is cloned from the return
    /// expression, so neither original tree node is reattached.
    /// </summary>
    InitializedVariable GetAssignedMethodReturnExpressionToNewVariable(LanguageElement methodReference, Expression methodReturnExpression)
    {
      string newName = CodeRush.Strings.Get("FormatLocalName", STR_ResultVariableName);
      InitializedVariable newLocalVariable = new InitializedVariable(GetUniqueNameInsideScope(methodReference, newName));
      newLocalVariable.MemberTypeReference = _TargetMethod.MemberTypeReference.Clone() as TypeReferenceExpression;
      newLocalVariable.Expression = methodReturnExpression.Clone() as Expression;

      return newLocalVariable;
    }

    /// <summary>
    /// Checks for a collision first inside the enclosing method or accessor and then inside the
    /// enclosing type, feeding the first result into the second check. The final name therefore
    /// avoids both scopes. Case sensitivity follows the active language, and a null reference
    /// returns the name unchanged.
    /// </summary>
    private string GetUniqueNameInsideScope(LanguageElement methodReference, string varName)
    {
      if (methodReference == null)
        return varName;

      LanguageElement parentMethodOrAccessor = methodReference.GetParentMethodOrAccessor();
      LanguageElement parentType = methodReference.GetParentTypeDeclaration();

      string newName = NameCollision.GetUniqueNameInsideScope(parentMethodOrAccessor, varName, CodeRush.Language.IsCaseSensitive);
      newName = NameCollision.GetUniqueNameInsideScope(parentType, newName, CodeRush.Language.IsCaseSensitive);
      return newName;
    }

    /// <summary>
    /// Chooses the span the generated code replaces. An enclosing statement always wins. Since
    /// &amp;&amp; binds tighter than ||, the call alone is replaced when the body is return-only
    /// and the call qualifies a member (as in F().Length), or when the reference is a
    /// statement-form MethodCall. Otherwise the reference's parent is replaced.
    /// </summary>
    SourceRange GetReplaceMethodReferenceRange(LanguageElement methodReference, LanguageElement methodReferenceParent, LanguageElement parentStatement)
    {
      SourceRange range;
      if (parentStatement != null)
        range = parentStatement.Range;
      else if (MethodHasReturnValueOnly() && HasParentAccessMembers(methodReference) || MethodCallDoesNotAssignValue(methodReference))
        range = methodReference.Range;
      else
        range = methodReferenceParent.Range;
      return range;
    }

    /// <summary>
    /// Records whether the expression sits in its parent's detail nodes or regular nodes and at
    /// which index, simplifies the parent, and then reads back whatever now sits at that same
    /// position. It returns null when there is no expression parent or the expression is not found
    /// among its siblings.
    /// </summary>
    Expression GetSimplifiedExpressioin(Expression expression)
    {
      if (expression == null)
        return null;

      Expression parent = expression.Parent as Expression;
      if (parent == null)
        return null;

      bool isDetailNode = expression.IsDetailNode;
      int exprIndex = isDetailNode ? parent.DetailNodes.IndexOf(expression) : parent.Nodes.IndexOf(expression);
      if (exprIndex < 0)
        return null;

      parent = parent.Simplify();
      return (isDetailNode ? parent.DetailNodes[exprIndex] : parent.Nodes[exprIndex]) as Expression;
    }
    /// <summary>
    /// Function path. It works on a copy of the enclosing statement, or of the direct parent when
    /// there is no statement, so the caller's tree is left untouched. FindChild locates the
    /// matching reference inside that copy. The result is either the return expression written in
    /// place, a new local holding it, or the body statements followed by the rewritten statement.
    /// </summary>
    FileChange GetAssignedMethodReturnExpressionStatement(ElementList methodNodes, LanguageElement methodReference, Expression methodReturnExpression, String fileName)
    {
      if (methodNodes == null || methodReference == null || methodReturnExpression == null)
        return null;

      LanguageElement methodReferenceParent = methodReference.Parent;
      LanguageElement parentStatement = GetParentStatementFoMethodReference(methodReferenceParent);
      if (parentStatement != null)
      {
        // Keeps the original statement's parent so the copy can be attached under it.
        // GetBlockNecessityInformation further down reads the copy's parent container, which a
        // detached clone would not have.
        LanguageElement cloned = parentStatement.Parent;
        parentStatement = parentStatement.Clone() as LanguageElement;
        parentStatement.SetParent(cloned);
        methodReference = FindChild(parentStatement, methodReference);
        methodReferenceParent = methodReference.Parent;
      }
      else
      {
        methodReferenceParent = methodReferenceParent.Clone() as LanguageElement;
        methodReference = FindChild(methodReferenceParent, methodReference);
      }

      int index = -1;
      string newCode = string.Empty;
      // The span to replace is fixed here, before the copied elements are altered below.
      SourceRange newRange = GetReplaceMethodReferenceRange(methodReference, methodReference.Parent, parentStatement);

      // True only when the reference is a direct regular child of the statement itself. In that
      // case the body nodes are inserted into the statement at the reference's index instead of
      // being written before it.
      bool findCorrespondingNode = parentStatement != null && parentStatement.HasInNodes(methodReference) && methodReferenceParent == parentStatement;
      if (findCorrespondingNode)
        index = parentStatement.Nodes.IndexOf(methodReference);

      Expression newMethodReturnExpression = methodReturnExpression.Clone() as Expression;
      if (methodReference is MethodCallExpression)
      {
        // Brackets keep precedence. In "x * F()" with a body of "return a + b;", the result is "x
        // * (a + b)", and "!F()" becomes "!(a + b)". For binary parents, the expression is then
        // re-read after its parent is simplified; logical inversions keep the added parentheses.
        if (IsDetailNodeOrTypeCast(methodReference) && !MethodCallDoesNotAssignValue(methodReference))
        {
          bool bracketsNecessary = newMethodReturnExpression is BinaryOperatorExpression && (methodReferenceParent is BinaryOperatorExpression || methodReferenceParent is LogicalInversion);
          if (bracketsNecessary)
            newMethodReturnExpression = new ParenthesizedExpression(newMethodReturnExpression);

          LanguageElement.ReplaceChildElement(methodReference, newMethodReturnExpression);

          if (bracketsNecessary && !(methodReferenceParent is LogicalInversion))
            newMethodReturnExpression = GetSimplifiedExpressioin(newMethodReturnExpression);
        }

        // A return-only body has no statements to place before the call. The change therefore
        // replaces just the call span with the generated expression, and the rest of the statement
        // text is kept.
        if (MethodHasReturnValueOnly())
          return new FileChange(fileName, methodReference.Range, CodeRush.Language.GenerateExpressionCode(newMethodReturnExpression));

        methodReferenceParent.ReplaceNode(methodReference, methodReturnExpression);
      }
      else
      {
        // The reference is not an expression-form call, so the return value is kept in a new
        // uniquely named local instead.
        InitializedVariable newLocalVariable = GetAssignedMethodReturnExpressionToNewVariable(methodReference, methodReturnExpression);
        // With no enclosing statement, the change is the remaining body statements followed by the
        // local declaration, written over the range chosen above.
        if (parentStatement == null)
        {
          newCode = CodeRush.Language.GenerateElement(methodNodes);
          if (newCode.Length > 0) // the generator ends the last statement without a line break
            newCode = CodeRush.StrUtil.AddLineTerminatorIfNecessery(newCode);
          newCode += CodeRush.CodeMod.GenerateCode(newLocalVariable, true);
          return new FileChange(fileName, newRange, newCode);
        }

        methodReferenceParent.ReplaceNode(methodReference, newLocalVariable);
      }

      // Inserts a copy of the body nodes into a copy of the statement at the reference's former
      // index, and regenerates that whole statement as the replacement text.
      if (findCorrespondingNode && index >= 0)
      {
        LanguageElement parentStatementCopy = parentStatement.Clone() as LanguageElement;
        LanguageElementCollectionBase nodesColl = new LanguageElementCollectionBase();
        nodesColl.AddRange(methodNodes.Nodes);
        parentStatementCopy.InsertNodes(index, nodesColl);
        return new FileChange(fileName, newRange, CodeRush.CodeMod.GenerateCode(parentStatementCopy, true));
      }

      // In the general case, the remaining body code is placed before the rewritten statement.
      newCode = CodeRush.Language.GenerateElement(methodNodes);
      if (newCode.Length > 0) // the generator ends the last statement without a line break
        newCode = CodeRush.StrUtil.AddLineTerminatorIfNecessery(newCode);
      if (parentStatement != null)
        newCode += CodeRush.CodeMod.GenerateCode(parentStatement, true);
      else if (MethodHasReturnValueOnly())
        newCode = CodeRush.CodeMod.GenerateCode(methodReferenceParent, true);

      // When the statement's container requires a block to hold more than one statement, for
      // example a braceless if body, the language supplies start and end tags. Wrapping the code
      // in them keeps every inserted statement inside that container.
      if (parentStatement != null)
      {
        ParentingStatement parentContainer = parentStatement.Parent as ParentingStatement;
        BlockInformationArgs blockInfo = CodeRush.Language.GetBlockNecessityInformation(parentContainer);
        if (!string.IsNullOrEmpty(blockInfo.BlockStartTag) || !string.IsNullOrEmpty(blockInfo.BlockEndTag))
          newCode = blockInfo.BlockStartTag + newCode + blockInfo.BlockEndTag;
      }

      return new FileChange(fileName, newRange, newCode);
    }
    /// <summary>
    /// Positional lookup. With two arguments and paramIndex 2, the result is null, and the caller
    /// then falls back to the parameter's default value.
    /// </summary>
    Expression GetCorrespondingArgument(ExpressionCollection arguments, int paramIndex)
    {
      int count = arguments.Count;
      if (count > 0 && count > paramIndex)
        return arguments[paramIndex];
      return null;
    }
    /// <summary>
    /// Returns null when the reference is null or belongs to no source file. Otherwise the change
    /// is keyed to that file's name.
    /// </summary>
    FileChange GetInlineMethodChangeForReference(LanguageElement methodReference)
    {
      if (methodReference == null)
        return null;

      SourceFile fileNode = methodReference.FileNode;

      if (fileNode == null)
        return null;

      string fileName = fileNode.Name;
      FileChange inlinedMethodChange = GetInlinedMethodChange(methodReference, fileName);
      return inlinedMethodChange;
    }
    /// <summary>
    /// Statements and variable declarations that are not detail nodes, as well as anonymous method
    /// expressions, are taken as the statement directly. For a body that is not return-only, it
    /// walks up to the nearest statement or variable, stepping once more to the parent when that is
    /// a detail node. A return-only body whose reference sits inside an expression gets null, so
    /// only the expression is rewritten.
    /// </summary>
    LanguageElement GetParentStatementFoMethodReference(LanguageElement methodReferenceParent)
    {
      LanguageElement parentStatement = null;
      if (((methodReferenceParent is Statement || methodReferenceParent is BaseVariable) && !methodReferenceParent.IsDetailNode) || methodReferenceParent is AnonymousMethodExpression)
        parentStatement = methodReferenceParent;
      else if (!MethodHasReturnValueOnly())
      {
        parentStatement = methodReferenceParent.GetParentStatementOrVariable();
        if (parentStatement != null && parentStatement.IsDetailNode)
          parentStatement = parentStatement.Parent;
      }
      return parentStatement;
    }
    /// <summary>
    /// TrimStart with an empty character array trims leading white space. This matters because the
    /// generated text is placed at the start column of the element it replaces.
    /// </summary>
    string GenerateCode(LanguageElement element)
    {
      return CodeRush.CodeMod.GenerateCode(element, true).TrimStart(new char[] { });
    }
    /// <summary>
    /// Procedure path, which has no return value to carry. A statement whose only child is the call
    /// has the call removed and the body inserted at position 0 of a copy of the statement. A
    /// return statement around the call is replaced entirely by the body. In every other case, only
    /// the call span is replaced.
    /// </summary>
    FileChange GetInlinedProcedureChange(LanguageElement methodReference, LanguageElement methodReferenceParent, ElementList methodNodes, String fileName)
    {
      if (methodReferenceParent is Statement && methodReferenceParent.Nodes.Count == 1 && methodReferenceParent.Nodes[0] == methodReference)
      {
        LanguageElement cloned = methodReferenceParent.Clone() as LanguageElement;
        methodReference = FindChild(cloned, methodReference);
        cloned.RemoveNode(methodReference);
        LanguageElementCollectionBase nodesColl = new LanguageElementCollectionBase();
        nodesColl.AddRange(methodNodes.Nodes);
        cloned.InsertNodes(0, nodesColl);
        return new FileChange(fileName, methodReferenceParent.Range, GenerateCode(cloned));
      }

      if (methodReferenceParent is Return)
        return new FileChange(fileName, methodReferenceParent.Range, GenerateCode(methodNodes));

      return new FileChange(fileName, methodReference.Range, GenerateCode(methodNodes));
    }

    /// <summary>
    /// After the return statement is removed, a body may consist solely of the blank
    /// SnippetCodeElement added by GetTargetMethodParsedWithTokens. That placeholder is removed so
    /// it is not generated as stray text.
    /// </summary>
    void RemoveEmptySnippetElement(ElementList methodNodes)
    {
      if (methodNodes == null || methodNodes.NodeCount != 1)
        return;

      SnippetCodeElement snippetElement = methodNodes.Nodes[0] as SnippetCodeElement;
      if (snippetElement != null)
        methodNodes.RemoveNode(snippetElement);
    }
    /// <summary>
    /// The expression comes from the last top-level return statement. Callers reach this only after
    /// MethodHasReturnValue has found one, so methodReturnStatement is not null here. That return
    /// is then removed, and the remaining nodes become the statements to insert.
    /// </summary>
    FileChange GetInlinedFunctionChange(LanguageElement methodReference, Method targetMethodClone, ElementList methodNodes, String fileName)
    {
      Return methodReturnStatement = GetMethodReturnStatement(targetMethodClone);
      Expression methodReturnExpression = methodReturnStatement.Expression;
      methodNodes.RemoveNode(methodReturnStatement);

      RemoveEmptySnippetElement(methodNodes);

      return GetAssignedMethodReturnExpressionStatement(methodNodes, methodReference, methodReturnExpression, fileName);
    }

    /// <summary>
    /// Reparses the target's file from the open document, with formatting and comments kept in the
    /// tree, so the inlined body keeps its original layout. It works only for C# members with a
    /// project and an open document. Every missing piece, or any exception, yields null, and the
    /// caller then falls back to a plain clone.
    /// </summary>
    private Method GetTargetMethodParsedWithTokens()
    {
      try
      {
        SourceFile parsedSourceFile = _TargetMethod.FileNode;
        if (parsedSourceFile == null)
          return null;

        ProjectElement projectElement = _TargetMethod.Project as ProjectElement;
        if (projectElement == null)
          return null;

        if (!CodeRush.Language.IsInCSharp(_TargetMethod))
          return null;

        TextDocument document = CodeRush.Documents.GetTextDocument(parsedSourceFile.Name);
        if(document == null)
          return null;

        ParserContext context = new ParserContext();
        SourceFile sourceFile = new SourceFile();
        context.Context = sourceFile;
        context.SaveUserFormat = true;
        context.AllowCommentsInParseTree = true;
        context.RegionContext = sourceFile.RegionRootNode;
        context.TextStrings = sourceFile.TextStrings;
        context.CompilerDirectiveContext = sourceFile.CompilerDirectiveRootNode;
        context.Document = document;
        context.SourceFile = sourceFile;

        parsedSourceFile = projectElement.Parse(context, document.GetSourceReader()) as SourceFile;
        if (parsedSourceFile == null)
          return null;

        // Finds the freshly parsed method at the start of the original name, which relies on the
        // document text matching the positions recorded in the existing parse.
        Method method = parsedSourceFile.GetNodeAt(_TargetMethod.NameRange.Start) as Method;
        if (method == null || method.Tokens == null)
          return null;

        // The method's leading white-space tokens, minus their first line break, are carried as
        // physical code by a blank snippet inserted as node 0. This lets the first inlined
        // statement keep its indentation.
        FormattingElements tokens = method.Tokens.Get(FormattingTokenType.LeadingWhiteSpace, 0);
        if (tokens == null || tokens.Count == 0)
          return null;

        tokens.RemoveFirstEOL();
        if (method.NodeCount == 0)
          return null;

        LanguageElement document0 = method.Nodes[0] as LanguageElement;
        if (document0 == null || document0.Tokens == null)
          return null;

        FormattingElementCollection newFormattingElements = new FormattingElementCollection();
        newFormattingElements.Add(tokens);
        SnippetCodeElement snippetCodeElement = new SnippetCodeElement("");
        snippetCodeElement.Tokens = new LanguageElementTokens(FormattingTokenType.PhysicalCode, newFormattingElements);
        method.InsertNode(0, snippetCodeElement);

        return method;
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
        return null;
      }
    }

    /// <summary>
    /// Steps run in order on one copy of the method. Parameters are replaced first, while the
    /// argument list matches the parameters. Generic arguments, qualifiers and short type names
    /// follow, then the one-line if adjustment, and finally the function or procedure branch.
    /// </summary>
    FileChange GetInlinedMethodChange(LanguageElement methodReference, String fileName)
    {
      if (methodReference == null)
        return null;

      Method targetMethodClone = GetTargetMethodParsedWithTokens();
      if (targetMethodClone == null)
        targetMethodClone = _TargetMethod.Clone() as Method;
      // References without arguments, such as the method declaration itself, get an empty
      // collection, so parameter substitution is skipped for them.
      ExpressionCollection args = GetReferenceArguments(methodReference);
      ReplaceLocalsAndParamReferences(targetMethodClone, args, methodReference);

      InlineGenericArguments(targetMethodClone, methodReference);
      LanguageElement methodReferenceParent = methodReference.Parent;

      Expression methodReferenceQualifier = GetMethodReferenceQualifier(methodReference);

      ReplaceCorrectTypeQualifiers(targetMethodClone, methodReferenceQualifier);

      LanguageElement parentType = methodReference.GetParentTypeDeclaration();
      // Resolves type names in the copy relative to the type that contains the call, so short
      // names that resolve differently at the call site can be written out in full.
      CodeRush.Refactoring.ResolveShortTypesToFullTypesIfNeeded(parentType, _TargetMethod, targetMethodClone);

      ElementList methodNodes = new ElementList(targetMethodClone.Nodes);
      CorrectIfStatement(methodReferenceParent, methodNodes);

      if (MethodHasReturnValue(targetMethodClone))
        return GetInlinedFunctionChange(methodReference, targetMethodClone, methodNodes, fileName);

      return GetInlinedProcedureChange(methodReference, methodReferenceParent, methodNodes, fileName);
    }

    /// <summary>
    /// A one-line if statement whose body is the call is switched to multi-line when the inlined
    /// code has more than one node, or one node spanning several lines. For example, "if (x) F();"
    /// with a two-statement body is affected. The flag is set on the caller's element itself, not
    /// on a copy.
    /// </summary>
    private void CorrectIfStatement(LanguageElement methodReferenceParent, ElementList methodNodes)
    {
      if (methodReferenceParent == null || methodNodes == null)
        return;

      IfElse ifElse = methodReferenceParent as IfElse;
      if (ifElse == null || !ifElse.IsOneLine)
        return;

      if (methodNodes.NodeCount == 0)
        return;

      if (methodNodes.NodeCount == 1)
      {
        LanguageElement nodeElement = methodNodes.Nodes[0] as LanguageElement;
        if (nodeElement == null)
          return;

        if (nodeElement.Range.LineCount <= 1)
          return;
      }

      ifElse.IsOneLine = false;
    }

    /// <summary>
    /// Applies only to explicit qualifiers other than this or base. For "other.F()", members used
    /// unqualified inside the body become "other.member". The copy is temporarily parented like the
    /// original method so the resolver can find member declarations, and is then restored.
    /// </summary>
    private void ReplaceCorrectTypeQualifiers(Method targetMethodClone, Expression methodReferenceQualifier)
    {
      if (methodReferenceQualifier == null)
        return;

      if (methodReferenceQualifier is ThisReferenceExpression)
        return;

      if (methodReferenceQualifier is BaseReferenceExpression)
        return;

      LanguageElement targetMethodCloneParent = targetMethodClone.Parent;
      targetMethodClone.SetParent(_TargetMethod.Parent);
      ResolvedReferenceCollection strongReferenceMembers = new ScopeReferencesResolver().Resolve(targetMethodClone).References;
      if (strongReferenceMembers != null)
      {
        foreach (ResolvedReference reference in strongReferenceMembers)
        {
          // Only member references are requalified. Locals, types and namespaces are skipped.
          if (reference.Reference != null
            && !ElementFilters.IsLocal(reference.Declaration)
            && !ElementFilters.IsTypeOrNamespace(reference.Declaration)
            && ElementFilters.IsMember(reference.Declaration)
            )
            ReplaceQualifierForReference(reference, methodReferenceQualifier);
        }
      }

      targetMethodClone.SetParent(targetMethodCloneParent);
    }
    /// <summary>
    /// An unqualified element reference "x" is replaced with "other.x", and other qualifier-bearing
    /// expressions simply get the qualifier set. "this.x" has its this replaced, and any other
    /// existing qualifier is left alone. Each insertion uses its own clone of the qualifier.
    /// </summary>
    private static void ReplaceQualifierForReference(ResolvedReference reference, Expression methodReferenceQualifier)
    {
      if (reference == null)
        return;

      if (methodReferenceQualifier == null)
        return;

      Expression referenceExpression = reference.Reference.ToLanguageElement() as Expression;
      if (referenceExpression == null)
        return;

      IHasQualifier referenceExpressionHasQualifier = referenceExpression as IHasQualifier;
      if (referenceExpressionHasQualifier == null)
        return;

      Expression referenceQualifier = referenceExpressionHasQualifier.Qualifier;

      if (referenceQualifier == null)
      {
        if (referenceExpression is ElementReferenceExpression)
        {
          QualifiedElementReference qualifiedReference = new QualifiedElementReference(methodReferenceQualifier.Clone() as Expression, referenceExpression.Name, SourceRange.Empty);
          LanguageElement.ReplaceChildElement(referenceExpression, qualifiedReference);
        }
        else
        {
          (referenceExpression as IHasQualifier).Qualifier = methodReferenceQualifier.Clone() as Expression;
        }
      }
      else
      {
        if (referenceQualifier is ThisReferenceExpression)
          LanguageElement.ReplaceChildElement(referenceQualifier, methodReferenceQualifier.Clone() as Expression);
      }
    }

    /// <summary>
    /// Returns null for references without a qualifier. When the qualifier is itself a method
    /// reference, its own qualifier is returned instead.
    /// </summary>
    Expression GetMethodReferenceQualifier(LanguageElement methodReference)
    {
      IHasQualifier methodReferenceExpression = methodReference as IHasQualifier;
      if (methodReferenceExpression == null)
        return null;

      Expression methodReferenceQualifier = methodReferenceExpression.Qualifier;

      if (methodReferenceQualifier is MethodReferenceExpression)
        return (methodReferenceQualifier as MethodReferenceExpression).Qualifier;

      return methodReferenceQualifier;
    }
    /// <summary>
    /// Maps type parameters to type arguments by position. For "Max&lt;T&gt;" called as
    /// "Max&lt;int&gt;(...)", every T in the copy becomes int. Nothing is replaced when the counts
    /// differ, for example when the call lists no type arguments.
    /// </summary>
    void InlineGenericArguments(Method targetMethodClone, LanguageElement methodReference)
    {
      GenericModifier targetMethodGenericModifier = targetMethodClone.GenericModifier;
      if (targetMethodGenericModifier == null || targetMethodGenericModifier.TypeParameters == null)
        return;

      TypeReferenceExpressionCollection methodInvocationTypeArguments = new TypeReferenceExpressionCollection();
      if (methodReference is MethodCallExpression)
        methodInvocationTypeArguments = (methodReference as MethodCallExpression).TypeArguments;
      else if (methodReference is MethodCall)
        methodInvocationTypeArguments = (methodReference as MethodCall).TypeArguments;

      if (methodInvocationTypeArguments == null ||
        targetMethodGenericModifier.TypeParameters.Count != methodInvocationTypeArguments.Count)
          return;

      for(int i=0; i<targetMethodGenericModifier.TypeParameters.Count; i++)
      {
        TypeParameter typeParam = targetMethodGenericModifier.TypeParameters[i];
        LanguageElementCollection references = new ReferenceSearcher().FindReferences(targetMethodClone, typeParam);
        if (references != null)
        {
          foreach (LanguageElement reference in references)
          {
                    LanguageElement typeArgument = methodInvocationTypeArguments[i].Clone() as LanguageElement;
                    // A copy of the type argument element is used for each reference to its type
                    // parameter.
                    LanguageElement.ReplaceChildElement(reference, typeArgument);
            
          }
        }
      }
    }
    /// <summary>
    /// True when the call is a detail node, or when its parent cast is one. These are the positions
    /// where the return expression replaces the call inside the copied parent.
    /// </summary>
    private bool IsDetailNodeOrTypeCast(LanguageElement methodReference)
    {
      if (methodReference == null)
        return false;

      if (methodReference.IsDetailNode)
        return true;

      TypeCastExpression castExpression = methodReference.Parent as TypeCastExpression;
      if (castExpression != null && castExpression.IsDetailNode)
        return true;

      return false;
    }
    /// <summary>
    /// True when the call is the qualifier of its parent, as in "F().Length" or "F().Run()".
    /// </summary>
    private bool HasParentAccessMembers(LanguageElement methodReference)
    {
      if (methodReference == null)
        return false;
      IHasQualifier parentExpression = methodReference.Parent as IHasQualifier;
      return parentExpression != null && parentExpression.Qualifier == methodReference;
    }
    /// <summary>
    /// Locates, inside a copied subtree, the element corresponding to the original reference. A
    /// candidate must match the reference's element type and name, its parent's type and name, and
    /// the type and name of both neighbours. The first candidate that matches is returned, or null
    /// when none does.
    /// </summary>
    LanguageElement FindChild(LanguageElement parentStatement, LanguageElement methodReference)
    {
      foreach (LanguageElement candidate in new ElementEnumerable(parentStatement, methodReference.ElementType, true))
      {
        if (candidate.Name == methodReference.Name &&
            HaveEqualParents(candidate, methodReference) &&
            HaveEqualSiblings(candidate, methodReference))
          return candidate;
      }

      return null;
    }

    private bool HaveEqualSiblings(LanguageElement element1, LanguageElement element2)
    {
      if (element1 == null || element2 == null)
        return false;

      LanguageElement element1Next = element1.NextSibling;
      LanguageElement element2Next = element2.NextSibling;
      LanguageElement element1Prev = element1.PreviousSibling;
      LanguageElement element2Prev = element2.PreviousSibling;

      return HaveEqualNameAndType(element1Next, element2Next) && HaveEqualNameAndType(element1Prev, element2Prev);
    }

    private bool HaveEqualParents(LanguageElement element1, LanguageElement element2)
    {

      if (element1 == null || element2 == null)
        return false;

      LanguageElement element1parent = element1.Parent;
      LanguageElement element2parent = element2.Parent;

      return HaveEqualNameAndType(element1parent, element2parent);
    }

    /// <summary>
    /// Two nulls count as equal and a single null as unequal. Otherwise both element type and name
    /// must match.
    /// </summary>
    private bool HaveEqualNameAndType(LanguageElement element1, LanguageElement element2)
    {
      if (element1 == null && element2 != null)
        return false;

      if (element1 != null && element2 == null)
        return false;

      if (element1 == null && element2 == null)
        return true;

      return element1 != null && element2 != null && (element1.ElementType == element2.ElementType && element1.Name == element2.Name);
    }

    Expression GetMethodReturnExpression(Method method)
    {
      Return returnStatement = GetMethodReturnStatement(method);
      if (returnStatement == null)
        return null;
      return returnStatement.Expression;
    }

    /// <summary>
    /// Scans the top-level body from the end and returns the last return statement found. Returns
    /// nested inside blocks are not seen, and the result is null when none exists at the top level.
    /// </summary>
    Return GetMethodReturnStatement(Method method)
    {
      NodeList nodes = method.Nodes;
      for (int i = nodes.Count - 1; i >= 0; i--)
      {
        LanguageElement elem = nodes[i] as LanguageElement;
        if (elem != null)
        {
          Return returnStatement = elem as Return;
          if (returnStatement != null)
            return returnStatement;
        }
      }
      return null;
    }

    /// <summary>
    /// An element without arguments yields an empty collection instead of null, which keeps the
    /// null check in ReplaceLocalsAndParamReferences from skipping local renaming.
    /// </summary>
    ExpressionCollection GetReferenceArguments(LanguageElement reference)
    {
      IHasArguments hasArguments = reference as IHasArguments;
      if (hasArguments == null)
        return new ExpressionCollection();
      return hasArguments.Arguments;
    }

    /// <summary>
    /// BlockElements.All includes Tokens, so the XOR clears exactly that flag for previews. The
    /// change replaces the declaration's full cut range with an empty string.
    /// </summary>
    FileChange GetRemoveTargetMethodChange(bool isPreview)
    {
      SourceFile sourceFile = _TargetMethod.FileNode;
      if (sourceFile == null)
        return null;

      BlockElements blockElements = BlockElements.All;
      if (isPreview)
        blockElements ^= BlockElements.Tokens;

      SourceRange range = _TargetMethod.GetFullBlockCutRange(blockElements);

      FileChange fileChange = new FileChange(sourceFile.Name, range, String.Empty);
      return fileChange;
    }
    /// <summary>
    /// MethodCall is the statement-form call, whose value is never used. Expression-form calls are
    /// MethodCallExpression.
    /// </summary>
    bool MethodCallDoesNotAssignValue(LanguageElement methodReference)
    {
      return methodReference is MethodCall;
    }

    bool MethodHasReturnValue(Method method)
    {
      // Requires both a function-type method and a top-level return statement. A function whose
      // returns are all nested takes the procedure path.
      return method.MethodType == MethodTypeEnum.Function && GetMethodReturnStatement(method) != null;
    }

    bool MethodHasReturnValueOnly()
    {
      if (!_HasReturnValueOnly.HasValue)
        _HasReturnValueOnly = MethodHasReturnValueOnly(_TargetMethod);

      return _HasReturnValueOnly.Value;
    }

    /// <summary>
    /// An empty body also counts as return-only.
    /// </summary>
    bool MethodHasReturnValueOnly(Method method)
    {
      foreach (LanguageElement node in method.Nodes)
      {
        if (!(node is Comment) && !(node is Return))
          return false;
      }

      return true;
    }

    /// <summary>
    /// Picks the detail-node or regular-node replacement according to where the old element sits.
    /// Nothing happens without a parent.
    /// </summary>
    void ReplaceElement(LanguageElement oldElement, LanguageElement newElement)
    {
      if (oldElement == null || newElement == null)
        return;

      LanguageElement oldElementParent = oldElement.Parent;
      if (oldElementParent == null)
        return;

      if (oldElement.IsDetailNode)
        oldElementParent.ReplaceDetailNode(oldElement, newElement);
      else
        oldElementParent.ReplaceNode(oldElement, newElement);
    }

    /// <summary>
    /// Renames each local of the copy whose name collides in the call site's method or type.
    /// References are rewritten as snippet expressions carrying the new name, and then the
    /// declaration itself is renamed. Names are compared using the language's case sensitivity.
    /// </summary>
    void RenameLocalsToRemoveNameCollision(Method targetMethodClone, LanguageElement methodReference)
    {

      if (targetMethodClone == null || methodReference == null)
        return;

      bool ignoreCase = !CodeRush.Language.IsCaseSensitive;
      LanguageElementCollection variables = new LanguageElementCollection();
      foreach (Variable variable in targetMethodClone.AllVariables)
        variables.Add(variable);

      foreach (Variable variable in variables)
      {
        string varName = variable.Name;
        string newVariableName = GetUniqueNameInsideScope(methodReference, varName);

        if (string.Compare(varName, newVariableName, ignoreCase) != 0)
        {
          LanguageElementCollection references = new ReferenceSearcher().FindReferences(targetMethodClone, variable);
          ReplaceReferencesToExpression(references, new SnippetExpression(newVariableName));

          variable.Name = newVariableName;
        }
      }
    }

    /// <summary>
    /// For each parameter used in the body, the argument at the same position is used, or failing
    /// that the parameter's default, with any ref or out direction removed. A parameter referenced
    /// more than once gets a temporary, for example "p = a + b" with both uses turned into p, so
    /// the argument appears in one place. A single use receives a clone of the argument directly.
    /// With no arguments at all, defaults are not substituted, but local renaming still runs.
    /// </summary>
    void ReplaceLocalsAndParamReferences(Method targetMethodClone, ExpressionCollection arguments, LanguageElement methodReference)
    {

      if (targetMethodClone == null || arguments == null || methodReference == null)
        return;

      if (arguments.Count > 0)
      {
        Dictionary<Expression, LanguageElementCollection> expressionReferenceDict = new Dictionary<Expression, LanguageElementCollection>();
        LanguageElementCollection newLocalVariableDeclarations = new LanguageElementCollection();
        ReferenceSearcher searcher = new ReferenceSearcher();
        int parameterCount = targetMethodClone.Parameters.Count;
        for (int i = 0; i < parameterCount; i++)
        {
          Param targetMethodParameter = targetMethodClone.Parameters[i] as Param;
          LanguageElementCollection paramRefList = searcher.FindReferences(targetMethodClone, targetMethodParameter);
          if (paramRefList == null || paramRefList.Count == 0)
            continue;

          Expression correspondingArgument = GetCorrespondingArgument(arguments, i) ?? targetMethodParameter.DefaultValueExpression;
          if (correspondingArgument == null)
            continue;
          ArgumentDirectionExpression directedArgument = correspondingArgument as ArgumentDirectionExpression;
          Expression argumentExpression = directedArgument == null ? correspondingArgument : directedArgument.Expression;

          // The temporary is named after the parameter and made unique at the argument's location.
          // Whether it is declared implicitly follows the code style setting.
          if (paramRefList.Count > 1)
          {
            string newVarName = GetUniqueNameInsideScope(argumentExpression, targetMethodParameter.Name);
            var newLocalVariable = new InitializedVariable(targetMethodParameter.MemberType, newVarName, argumentExpression.Clone() as Expression);
            newLocalVariable.IsImplicit = CodeRush.CodeStyle.UseImplicitVariable;
            newLocalVariableDeclarations.Add(newLocalVariable);

            _HasReturnValueOnly = false;

            argumentExpression = new ElementReferenceExpression(newVarName);
          }
          else
          {
            argumentExpression = argumentExpression.Clone() as Expression;
          }

          expressionReferenceDict.Add(argumentExpression, paramRefList);
        }

        // Counts the leading snippet placeholders so the temporaries go after the whitespace
        // snippet and it stays the body's first node.
        int snippetCount = 0;
        foreach (var item in targetMethodClone.Nodes)
        {
          if (!(item is SnippetCodeElement))
            break;
          snippetCount++;
        }

        targetMethodClone.InsertNodes(snippetCount, newLocalVariableDeclarations);
        // Replacement happens only after every parameter's references were collected, so the
        // inserted argument expressions are never searched as parameter references.
        ReplaceReferencesToExpression(expressionReferenceDict);
      }

      RenameLocalsToRemoveNameCollision(targetMethodClone, methodReference);
    }

    private void ReplaceReferencesToExpression(Dictionary<Expression, LanguageElementCollection> referencesDictionary)
    {
      if (referencesDictionary == null || referencesDictionary.Count == 0)
        return;

      foreach (KeyValuePair<Expression, LanguageElementCollection> pair in referencesDictionary)
      {
        Expression expr = pair.Key;
        LanguageElementCollection references = pair.Value;
        ReplaceReferencesToExpression(references, expr);
      }
    }
    void ReplaceParamReferenceToArgument(Method scope, Param param, Expression targetReference)
    {
      LanguageElementCollection paramReferences = new ReferenceSearcher().FindReferences(scope, param);
      Expression argument = targetReference.Clone() as Expression;
      ReplaceReferencesToExpression(paramReferences, argument);

    }

    /// <summary>
    /// Each reference gets its own clone, because one element cannot sit at several places in the
    /// tree.
    /// </summary>
    void ReplaceReferencesToExpression(LanguageElementCollection references, Expression expression)
    {
      // A copy of the expression is passed for each reference.
      foreach (LanguageElement reference in references)
      {
        ReplaceElement(reference, expression.Clone() as Expression);
      }
    }
    #endregion
  }
}
