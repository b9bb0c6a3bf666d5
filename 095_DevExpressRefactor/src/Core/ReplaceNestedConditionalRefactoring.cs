/*
 * Implements a CodeRush refactoring that turns an if statement into a guard clause. The condition
 * is inverted, the if's body is replaced by an early exit, and the original body is moved after
 * the if. TestAvailability decides whether the caret sits on a suitable if. Apply calls
 * ReplaceNestedConditional, which gathers the inverted condition, the body ranges and a guard from
 * GetGuardStatement, then edits the text document from the bottom up. PrepareForPreview builds the
 * same guard in memory and strikes through the text that Apply removes.
 */
using System;
using System.Collections;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser.VB;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.ZenmeRix;
using DevExpress.ZenmeRix.TextBuffers;

namespace DevExpress.Refactor.Core {
    using CodeRush = DevExpress.CodeRush.Core.CodeRush;
  /// <summary>
  /// Behaviour depends on the active language reported by CodeRush.Language: C# and Visual Basic
  /// get different block ranges and continue statements.
  /// </summary>
  public class ReplaceNestedConditionalRefactoring : BaseRefactoring {
    #region GetGuardStatement
    /// <summary>
    /// Picks the early-exit statement for the guard. A loop parent takes priority and gives a
    /// continue, which is null when the language has no continue keyword. In a method, property or
    /// event, a Return that is the next statement to execute is reused: its expression text is
    /// copied, and the statement and its range go out through breakSt and breakRange so the caller
    /// can delete it. Otherwise a default return or yield break is built. Outside all of these the
    /// result is null and both out values stay empty.
    /// </summary>
    private Statement GetGuardStatement(If targetIf, out LanguageElement breakSt, out SourceRange breakRange) {
      breakSt = null;
      breakRange = SourceRange.Empty;
      if (targetIf == null)
        return null;
      Statement result = null;
      LanguageElement parentLoop = GetParentLoop(targetIf);
      if (parentLoop != null)
        result = GetContinueStatement(parentLoop);
      else if (targetIf.InsideMethod || targetIf.InsideProperty || targetIf.InsideEvent) {
        LanguageElement parent = targetIf.GetParentMethodOrAccessor();
        LanguageElement nextStatement = GetNextStatement(targetIf);
        if (nextStatement is Return) {
          result = GetReturnStatementFrom((Return)nextStatement);
          breakSt = nextStatement;
          breakRange = nextStatement.Range;
        } else
          result = GetReturnStatement(parent);
      }
      return result;
    }
    /// <summary>
    /// Creates a return expression containing the default value of the return type
    /// for the specified method or property accessor
    /// </summary>
    /// <param name="parent">A Method or PropertyAccessor (get) element</param>
    /// <returns>An Expression element containing the appropriate default value for the return type,
    /// or null if the return type is void or unknown</returns>
    private Expression GetReturnExpression(LanguageElement parent) {
      // Only methods and property accessors carry a return type here. A set accessor returns
      // nothing, and a get accessor takes its type from the enclosing property.
      if (!(parent is Method) && !(parent is PropertyAccessor))
        return null;
      if (parent is Set)
        return null;
      if (parent is Get)
        parent = parent.GetParentProperty();
      string returnType = ((Member)parent).MemberType;
      // A missing, empty or void type (compared case-insensitively) gives null, leaving the return
      // bare. Any other type has its generated default-value text wrapped in a snippet.
      if (((returnType != null) && (returnType != string.Empty)) && (returnType.ToLower() != "void")) {
        string defaultValue = DefaultValueGenerator.GenerateDefaultValueForType(returnType);
        return new SnippetExpression(defaultValue);
      }
      return null;
    }

    /// <summary>
    /// Copies the source text of an existing return's expression rather than its tree, so the new
    /// Return prints what the user wrote. A null return, a non-text document, a bare return or
    /// empty text all give null, which leaves the new Return without a value.
    /// </summary>
    private SnippetExpression GetReturnExpressionFrom(Return r) {
      if (r == null)
        return null;
      TextDocument textDocument = r.Document as TextDocument;
      if (textDocument == null)
        return null;
      if (r.Expression == null)
        return null;
      string returnValue = textDocument.GetText(r.Expression.Range);
      if ((returnValue == null) || (returnValue.Length == 0))
        return null;
      return new SnippetExpression(returnValue);
    }

    private Statement GetReturnStatementFrom(Return r) {
      if (r == null)
        return null;
      var breakStatement = new Return();
      Expression returnExp = GetReturnExpressionFrom(r);
      if (returnExp != null)
        breakStatement.Expression = returnExp; ;
      return breakStatement;
    }

    /// <summary>
    /// Stops at the first Yield found for the element. Any yield makes the member an iterator,
    /// where a value-returning return is not allowed.
    /// </summary>
    private bool ContainsYields(LanguageElement parent) {
      if (parent == null)
        return false;
      IEnumerable yields = new ElementEnumerable(parent, typeof(Yield), true);
      foreach (LanguageElement y in yields)
        return true;
      return false;
    }
    /// <summary>
    /// Creates a return statement containing the default value of the return type
    /// for the specified method or property accessor
    /// </summary>
    /// <param name="parent">A Method or PropertyAccessor (get) element</param>
    /// <returns>A Return statement with an expression containing the appropriate default value for the return type,
    /// or null if the return type is void or unknown</returns>
    private Statement GetReturnStatement(LanguageElement parent) {
      // Iterators get a yield break whatever their return type. Everything else gets a Return,
      // with a default-value expression only when GetReturnExpression finds a non-void type.
      if (!(parent is Method) && !(parent is PropertyAccessor))
        return null;
      if (ContainsYields(parent))
        return new YieldBreak();
      var breakStatement = new Return();
      Expression returnExp = GetReturnExpression(parent);
      if (returnExp != null)
        breakStatement.Expression = returnExp; ;
      return breakStatement;
    }

    /// <summary>
    /// A null or empty continue keyword from the active language counts as no continue support.
    /// </summary>
    private bool LanguageSupportsContinue() {
      string retVal = CodeRush.Language.GetContinueStatement();
      return ((retVal != null) && (retVal.Length > 0));
    }

    /// <summary>
    /// Returns null for a non-loop or a language without continue, which leaves the guard null.
    /// Visual Basic needs the loop kind: Do, While, and For for both For and ForEach. Any other
    /// loop keeps the enum's default kind.
    /// </summary>
    private Statement GetContinueStatement(LanguageElement element) {
      if (element == null)
        return null;
      if (!element.IsLoop)
        return null;
      if (!LanguageSupportsContinue())
        return null;
      if (CodeRush.Language.IsBasic) {
        ContinueKind continueKind = default(ContinueKind);
        if (element is Do)
          continueKind = ContinueKind.Do;
        else if (element is While)
          continueKind = ContinueKind.While;
        else if (element is For || element is ForEach)
          continueKind = ContinueKind.For;
        return new VBContinue(continueKind);
      }
      return new Continue();
    }
    #endregion
    #region GetBlockX
    /// <summary>
    /// Gives brace text for C# only; every other language, here and in GetBlockEnd, gets an empty
    /// string.
    /// </summary>
    private string GetBlockStart() {
      string language = CodeRush.Language.Active;
      if (language != "CSharp")
        return string.Empty;
      return "{";
    }
    private string GetBlockEnd() {
      string language = CodeRush.Language.Active;
      if (language != "CSharp")
        return string.Empty;
      return "}";
    }
    private SourceRange GetBlockRange(TextDocument document, If target) {
      if (target == null || document == null)
        return SourceRange.Empty;
      if (target.IsOneLine)
        return target.BlockRange;
      else if (CodeRush.Language.Active == "Basic") {
        LanguageElement condition = target.Condition;
        int conditionLineCount = -1;
        if (condition != null)
          if (!condition.Range.IsEmpty)
            conditionLineCount = condition.Range.LineCount;
        
        SourceRange blockStart = target.BlockStart;
        SourceRange blockEnd = target.BlockEnd;
        SourcePoint startPoint = blockStart.End;
        SourcePoint endPoint = blockEnd.Start;
        
        int endLine = endPoint.Line - 1;
        int startLine = startPoint.Line + 1;
        int startCol = 1;
        
        // When the condition spans several lines, the start moves to the end of the line just
        // above BlockCodeRange's first line, so the guard begins right after the wrapped
        // condition.
        if (conditionLineCount > 1) {
          SourceRange conditionRange = target.BlockCodeRange;
          startLine = conditionRange.Start.Line - 1;
          startCol = document.GetLineLength(startLine) + 1;
        }        
        
        int endCol = document.GetLineLength(endLine) + 1;

        startPoint = new SourcePoint(startLine, startCol);
        endPoint = new SourcePoint(endLine, endCol);

        return new SourceRange(startPoint, endPoint);
      } else
        return target.BlockRange;
    }
    /// <summary>
    /// Gives the range of the body text that is moved below the if. Visual Basic reuses
    /// GetBlockRange. A braced block uses the span from the end of the opening delimiter to the
    /// start of the closing one, so the braces are not copied.
    /// </summary>
    private SourceRange GetBlockCodeRange(TextDocument document, If target) {
      if (target == null || document == null)
        return SourceRange.Empty;
      if (CodeRush.Language.Active == "Basic")
        return GetBlockRange(document, target);
      else if (target.HasDelimitedBlock) {
        SourceRange blockStart = target.BlockStart;
        SourceRange blockEnd = target.BlockEnd;
        SourcePoint startPoint = blockStart.End;
        SourcePoint endPoint = blockEnd.Start;
        return new SourceRange(startPoint, endPoint);
      } else
        return target.BlockCodeRange;
    }

    /// <summary>
    /// Inverts and simplifies a clone instead of the parsed expression, then prints it in the
    /// active language. A null expression gives an empty string.
    /// </summary>
    private string InvertExpression(Expression expression) {
      if (expression == null)
        return string.Empty;
      Expression clonedExpression = expression.Clone() as Expression;
      Expression inverted = clonedExpression.Invert();
      Expression simplified = inverted.Simplify(true);
      return CodeRush.Language.GenerateExpressionCode(simplified);
    }
    #endregion
    #region GetTargetIf
    /// <summary>
    /// Falls back to the active code element when none is passed. Method declaration lists and
    /// delegates are rejected at once, and anything that is not an If gives null.
    /// </summary>
    private If GetTargetIf(LanguageElement active) {
      if (active == null)
        active = CodeRush.Source.CodeActive;
      if (active == null || active.ElementType == LanguageElementType.MethodsDeclaration || active.ElementType == LanguageElementType.Delegates)
        return null;
      If targetIf = active as If;
      return targetIf;
    }
    #endregion
    #region GetParentLoop
    private LanguageElement GetParentLoop(If targetIf) {
      LanguageElement parentLoop = targetIf.ParentLoop;
      if (parentLoop is Do)
        return parentLoop;
      if (parentLoop is While)
        return parentLoop;
      if (parentLoop is For)
        return parentLoop;
      if (parentLoop is ForEach)
        return parentLoop;
      return null;
    }
    #endregion
    #region GetNextStatement
    private LanguageElement GetNextStatement(LanguageElement element) {
      return CodeRush.Source.GetNextStatementToExecute(element);
    }
    #endregion
    /// <summary>
    /// Offers the refactoring only outside Razor views and ASP code embeddings, and only for an If
    /// with a condition. The caret must be on the If's first line at or before the condition's
    /// start, so a caret inside the condition hides it. A parent block that can take delimiters
    /// must actually have them, and CodeRush's content availability check has the final say.
    /// </summary>
    private bool TestAvailability(RefactoringContext context) {
      if (context == null)
        return false;
      if (CodeRush.Language.IsRazorView || context.Element is AspCodeEmbedding)
        return false;
      If targetIf = GetTargetIf(context.CodeActive);
      if (targetIf == null)
        return false;
      if (targetIf.Expression == null)
        return false;
      if (context.CaretPoint.Line != targetIf.StartLine)
        return false;
      if (context.CaretPoint.Offset > targetIf.Expression.StartOffset)
        return false;
      DelimiterCapableBlock parent = targetIf.Parent as DelimiterCapableBlock;
      if ((parent != null) && !parent.HasDelimitedBlock)
        return false;
      return CodeRush.Content.IsAvailable("Replace Nested Conditional", targetIf, true);
    }
    /// <summary>
    /// Edits run from the bottom of the if upward: the following return is deleted, the body is
    /// appended after the if, the body range is replaced by the guard, and last the condition text
    /// is replaced. Ranges taken before any edit therefore stay valid for the parts above each
    /// change. Returns the span from the if's start to the end of the moved body, or an empty range
    /// when an input or the condition is missing.
    /// </summary>
    private SourceRange ReplaceNestedConditional(TextDocument textDoc, If target) {
      if (textDoc == null || target == null)
        return SourceRange.Empty;
      SourcePoint rangeStart = target.Range.Start;
      SourcePoint rangeEnd = target.Range.End;

      Expression expression = target.Expression;
      if (expression == null)
        return SourceRange.Empty;
      SourceRange expressionRange = expression.Range;
      string newExpressionText = InvertExpression(expression);

      SourceRange blockRange = GetBlockRange(textDoc, target);
      SourceRange blockText = GetBlockCodeRange(textDoc, target);
      // The body is trimmed and given a leading line break. Together with the one added at
      // insertion, this starts it on a new line after the if, and Apply's formatting then fixes
      // the indentation.
      string blockCode = textDoc.GetText(blockText).Trim();
      blockCode = string.Format("\r\n{0}", blockCode);
      SourceRange returnRange;
      LanguageElement breakSt;
      Statement guardStatement = GetGuardStatement(target, out breakSt, out returnRange);
      // The generated guard loses its trailing line terminator because it is pasted into an
      // existing block range.
      string guardCode = CodeRush.Language.GenerateElement(guardStatement);
      guardCode = CodeRush.StrUtil.RemoveLastLineTerminator(guardCode);
      SourceRange blockStartRange = blockRange;
      // The return after the if is removed only when flow analysis reports the if's nodes as
      // breaking flow and the return is a sibling of the if. Its line is deleted too when nothing
      // else is left on it.
      if (!returnRange.IsEmpty) {
        FlowBreakAnalysisResult flowBreakResult = FlowBreakAnalysis.Detect(target.Nodes);
        bool canBreak = flowBreakResult == FlowBreakAnalysisResult.Breaked;
        if (canBreak && breakSt != null && (breakSt.Parent == target.Parent)) {
          textDoc.DeleteText(returnRange);
          int line = returnRange.Start.Line;
          string lineText = textDoc.GetLine(line);
          if (lineText.Trim() == string.Empty)
            textDoc.DeleteLine(line);
        }
      }
      SourceRange closingBlockRange = textDoc.InsertText(rangeEnd, "\r\n" + blockCode);
      rangeEnd = closingBlockRange.End;
      // Binding ties rangeEnd to the document, so that after the edits made above it the returned
      // range still ends at the moved body.
      rangeEnd.BindToCode(textDoc);
      // A multi-line if whose block start needs a line terminator gets the guard on its own line.
      if (!target.IsOneLine && CodeRush.StrUtil.IsStartLineTerminatorNeeded(textDoc, blockStartRange.Start))
        guardCode = "\r\n" + guardCode;
      SourceRange result = textDoc.SetText(blockStartRange, guardCode);
      textDoc.SetText(expressionRange, newExpressionText);
      return new SourceRange(rangeStart, rangeEnd);
    }
    #region Override Methods
    /// <summary>
    /// Only C# and Visual Basic have the block-range and continue handling this class implements.
    /// </summary>
    public override bool LanguageSupported(string languageID) {
      return languageID == "CSharp" || languageID == "Basic";
    }
    protected override bool IsAvailable(RefactoringContext context) {
      return TestAvailability(context);
    }
    /// <summary>
    /// An empty range means nothing was changed, so formatting and caret movement are skipped.
    /// Otherwise the rewritten region is reformatted and the caret goes to the if's start.
    /// </summary>
    protected override void Apply(RefactoringContext context) {
      If target = GetTargetIf(context.CodeActive);
      SourceRange newRange = ReplaceNestedConditional(context.Document, target);
      if (newRange == SourceRange.Empty)
        return;
      context.Document.Format(newRange, false);
      CodeRush.Caret.MoveTo(newRange.Start);
    }
    /// <summary>
    /// Builds the preview without changing the document. An if with the inverted condition around
    /// the guard is drawn at the target if's top. Strikethroughs mark the block start, everything
    /// from the block end to the if's end, and the following return. The return is struck only
    /// under the same flow-break and sibling test Apply uses before deleting it. Nothing is painted
    /// when there is no enclosing method or accessor, or no condition.
    /// </summary>
    protected override void PrepareForPreview(PrepareContentPreviewEventArgs ea, out bool wantPaintPreview) {
      wantPaintPreview = false;
      If target = GetTargetIf(ea.CodeActive);
      if (target == null)
        return;
      LanguageElement parent = target.GetParentMethodOrAccessor();
      if (parent == null)
        return;
      Expression expression = target.Expression;
      if (expression == null)
        return;
      SourceRange range = parent.Range;
      string newExpressionText = InvertExpression(expression);

      LanguageElement breakSt;
      SourceRange breakRange;
      Statement guardStatement = GetGuardStatement(target, out breakSt, out breakRange);
      ElementBuilder elementBuilder = ea.NewElementBuilder();
      If retIf = elementBuilder.AddIf(null, newExpressionText);
      elementBuilder.AddStatement(retIf, guardStatement);
      string guardCode = elementBuilder.GenerateCode();
      guardCode = CodeRush.StrUtil.RemoveLastLineTerminator(guardCode);
      ea.AddCodePreview(target.Range.Top, guardCode);

      FlowBreakAnalysisResult flowBreakResult = FlowBreakAnalysis.Detect(target.Nodes);
      bool canBreak = (flowBreakResult == FlowBreakAnalysisResult.Breaked) && (breakSt != null && (breakSt.Parent == target.Parent));

      if (!target.BlockStart.IsEmpty)
        ea.AddStrikethrough(target.BlockStart);
      if (!target.BlockEnd.IsEmpty)
        ea.AddStrikethrough(new SourceRange(target.BlockEnd.Start, target.Range.End));
      if (!breakRange.IsEmpty && canBreak)
        ea.AddStrikethrough(breakRange);
    }

    /// <summary>
    /// Caption and Name both read the same UI resource name.
    /// </summary>
    public override string Caption {
      get { return UI.ReplaceNestedConditional.Name; }
    }
    public override string Description {
      get { return UI.ReplaceNestedConditional.Description; }
    }
    public override string Name {
      get { return UI.ReplaceNestedConditional.Name; }
    }
    #endregion
  }
}
