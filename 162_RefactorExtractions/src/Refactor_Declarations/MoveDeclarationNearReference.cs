/*
 * Implements a code refactoring that moves a local variable's declaration down to just above the
 * statement that first uses it. CheckAvailability gates the offer by checking the caret, the
 * selection, the enclosing statements, the scope and where the sorted first reference sits.
 * ApplyRefactoring then resets the shared fields, finds and adjusts the target statement, deletes
 * the old declaration and inserts its text above the target. Last, it moves the caret to the point
 * saved during insertion. The preview repeats the same target search without editing, so it can
 * draw a highlight and an arrow.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core;
using System.Collections;
using System.ComponentModel;
using System.Drawing;

namespace Refactor_Declarations 
{
  [
  Description("$Moves the declaration statement for a local variable near the first reference of that variable."),
  DisplayName("Move Declaration Near Reference"),
  ]
  public partial class MoveDeclarationNearReference : StandardPlugIn
  {
    /// <summary>
    /// Created in InitializeComponent, which also wires its availability, language, apply and
    /// preview events to the handlers at the end of the class.
    /// </summary>
    RefactoringProvider rpMoveDeclaration;
    ActionHint actMoveDeclaration;
    IContainer components;

    /// <summary>
    /// Orders references by their source ranges, so after sorting the earliest reference in the
    /// document is at index 0. Items that are not LanguageElements compare as equal.
    /// </summary>
    private class ReferencesComparer : IComparer
    {
      int IComparer.Compare(Object x, Object y)
      {
        LanguageElement lReference1 = x as LanguageElement;
        LanguageElement lReference2 = y as LanguageElement;
        if (lReference2 == null || lReference1 == null) return 0;
        return _Inner.Compare(lReference1.Range, lReference2.Range);
      }
      SourceRangeComparer _Inner = new SourceRangeComparer();
    }    

    #region Global vars
    /// <summary>
    /// Text that precedes the target on its line. ProcessDeclarationText sets it and
    /// SaveDeclarationPoint reads it, so that call must come first.
    /// </summary>
    private string _PreDeclarationString = null;
    /// <summary>
    /// Where the caret goes after the refactoring is applied; while it stays Empty, ShowActionHint
    /// leaves the caret alone.
    /// </summary>
    private SourcePoint _DeclarationPoint = SourcePoint.Empty;
    /// <summary>
    /// Lazy cache behind the TextDocument property, cleared by InitializeFields at the start of
    /// each apply.
    /// </summary>
    private TextDocument _TextDocument = null;
    #endregion Global vars

    #region Constructors
    public MoveDeclarationNearReference()
    {
      InitializeComponent();
      // Must follow InitializeComponent, because it writes to the provider and hint created there.
      // It also overwrites the designer's placeholder texts.
      LoadUserInterfaceText();
    }
    public void LoadUserInterfaceText()
    {
      rpMoveDeclaration.Description = DevExpress.Refactor.Core.UI.MoveDeclarationNearReference.Description;
      rpMoveDeclaration.DisplayName = DevExpress.Refactor.Core.UI.MoveDeclarationNearReference.Name;
      rpMoveDeclaration.ActionHintText = DevExpress.Refactor.Core.UI.MoveDeclarationNearReference.ActionHintText;
      actMoveDeclaration.Feature = DevExpress.Refactor.Core.SharedText.Refactoring;
      actMoveDeclaration.Text = DevExpress.Refactor.Core.UI.MoveDeclarationNearReference.ActionHintText;
    }
    #endregion Constructors

    #region Plugin initialization
    public override void InitializePlugIn()
    {
      base.InitializePlugIn();
    }
    public override void FinalizePlugIn()
    {
      base.FinalizePlugIn();
    }
    #endregion Plugin initialization

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MoveDeclarationNearReference));
      this.rpMoveDeclaration = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
      this.actMoveDeclaration = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.rpMoveDeclaration)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.actMoveDeclaration)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // rpMoveDeclaration
      // 
      this.rpMoveDeclaration.ActionHintText = "";
      this.rpMoveDeclaration.AutoActivate = true;
      this.rpMoveDeclaration.AutoUndo = true;
      this.rpMoveDeclaration.CodeIssueMessage = null;
      this.rpMoveDeclaration.Description = "$Moves the declaration statement for a local variable near the first reference" +
        " of that variable.";
      this.rpMoveDeclaration.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpMoveDeclaration.Image")));
      this.rpMoveDeclaration.NeedsSelection = false;
      this.rpMoveDeclaration.ProviderName = "Move Declaration Near Reference";
      this.rpMoveDeclaration.Register = true;
      this.rpMoveDeclaration.RequiresSubMenuChoice = false;
      this.rpMoveDeclaration.SupportsAsyncMode = false;
      this.rpMoveDeclaration.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpMoveDeclarationNearReference_CheckAvailability);
      this.rpMoveDeclaration.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpMoveDeclaration_LanguageSupported);
      this.rpMoveDeclaration.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpMoveDeclarationNearReference_Execute);
      this.rpMoveDeclaration.PreparePreview+=new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpMoveDeclarationNearReference_ShowPreview);

      // 
      // actMoveDeclaration
      // 
      this.actMoveDeclaration.Color = System.Drawing.Color.Red;
      this.actMoveDeclaration.Feature = null;
      this.actMoveDeclaration.OptionsPath = null;
      this.actMoveDeclaration.ResetDisplayCountOnStartup = false;
      this.actMoveDeclaration.Text = "$Move Declaration";
      ((System.ComponentModel.ISupportInitialize)(this.rpMoveDeclaration)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.actMoveDeclaration)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

    }
    #endregion Component Designer generated code

    #region Methods
    /// <summary>
    /// Casts active to BaseVariable and returns true only when the caret lies in the variable's
    /// name or exactly at the declaration's start. A caret elsewhere in the declaration, such as
    /// inside an initializer, makes the refactoring unavailable.
    /// </summary>
    private bool CheckCaretPosition(RefactoringContext context, LanguageElement active)
    {
      if (context == null || context.Caret == null || active == null)
        return false;

      BaseVariable lNewOne = (BaseVariable)active;

      SourceRange lActiveRange = lNewOne.Range;
      SourceRange lVariableNameRange = lNewOne.NameRange;

      SourcePoint lStart = context.Caret.SourcePoint;
      if (lVariableNameRange.Contains(lStart) || lStart == lActiveRange.Start)
        return true;

      return false;
    }
    private bool CheckFirstReference(LanguageElement active, ArrayList references)
    {
      //We are checking the first reference. so it cannot be null
      if (active == null || references == null || references.Count == 0)
        return false;

      LanguageElement lFirstReference = references[0] as LanguageElement;
      if (lFirstReference == null)
        return false;

      int lnReferenceStartLine = lFirstReference.StartLine;
      int lVariableDeclarationEndLine = active.EndLine;

      //Check if multiple declaration or first reference is in the same line with declaration
      if (lnReferenceStartLine == lVariableDeclarationEndLine || lnReferenceStartLine - 1 == lVariableDeclarationEndLine)
        return false;

      return true;
    }
    /// <summary>
    /// The current selection must lie entirely inside the declaration's range.
    /// </summary>
    private bool CheckContextSelection(RefactoringContext context, LanguageElement active)
    {
      if (context == null || active == null)
        return false;

      if (active.Range.Contains(context.Selection.Range) == false)
        return false;

      return true;
    }
    //B127667: Incorrect behavior of 'Move Declaration' refactoring
    //Test #7931.
    private void CorrectTargetElement(LanguageElement active, ref LanguageElement target)
    {
      if (active == null)
        return;
      if (active is InitializedVariable == false)
        return;
      //Get all the references in element's expression
      ArrayList lVarRefInExpression = NearestElementDetection.GetExpressionReferences((active as InitializedVariable).Expression);
      if (lVarRefInExpression == null || lVarRefInExpression.Count == 0)
        return;
      //Remove the references of this variable in current for loop.
      for (int i = lVarRefInExpression.Count - 1; i >= 0; i--)
      {
        LanguageElement lReference = lVarRefInExpression[i] as LanguageElement;
        if (lReference != null)
        {
          LanguageElement lLocalReference = CodeRush.Refactoring.FindLocalDeclaration(lReference);
          if (lLocalReference != null && lLocalReference.IsDetailNode && lLocalReference.Parent.IsLoop)
            lVarRefInExpression.RemoveAt(i);
        }
      }
      //If there is only references of this variable in current loop, no need to chage target element
      if (lVarRefInExpression.Count == 0)
        return;
      ArrayList lSiblings = NearestElementDetection.GetNodesBetweenTarget(active.GetParentMethodOrAccessor(), active, target);
      // The candidates are the nodes between the declaration and the target, plus the statement
      // that encloses the target.
      if (lSiblings == null) return;
      //For previous statement
      lSiblings.Add(target.GetParentParentingStatement());
      //For ref assignment on the variable, such as "ref a1", find the assignment of the variable
      for (int i = 0; i < lVarRefInExpression.Count; i++)
      {
        LanguageElement lVarRefEle = lVarRefInExpression[i] as LanguageElement;
        if (lVarRefEle != null && lVarRefEle.Parent is ArgumentDirectionExpression)
        {
          for (int j = 0; j < lSiblings.Count; j++)
          {
            LanguageElement lSibling = lSiblings[j] as LanguageElement;
            if (lSibling == null)
              continue;
            if (NearestElementDetection.AnalyzeElementReferenceUse(new ArrayList(new LanguageElement[] { lSibling }), lVarRefEle.Name) == true)
              //Target cannot be the one after the variable declaration
              if (target.Range.Start > lSibling.Range.Start)
                target = lSibling;
          }
        }
      }

      //Correct target
      for (int i = 0; i < lSiblings.Count; i++)
      {
        // Assignments are looked for both in the candidate itself and among its child nodes, so
        // assignments nested in a compound statement also pull the target up.
        LanguageElement lSiblingEle = lSiblings[i] as LanguageElement;
        if (lSiblingEle == null)
          continue;

        //B130507: Incorrect deletion of variable                
        if (NearestElementDetection.AnalyzeElementReferencesAssign(new ArrayList(new LanguageElement[] { lSiblingEle }), lVarRefInExpression) == true)
          //Target cannot be the one after the variable declaration
          if (target.Range.Start > lSiblingEle.Range.Start)
            target = lSiblingEle;

        //if this element has references
        ArrayList lElemRef = new ArrayList();
        lElemRef.AddRange(lSiblingEle.Nodes);
        if (NearestElementDetection.AnalyzeElementReferencesAssign(lElemRef, lVarRefInExpression) == true)
          //Target cannot be the one after the variable declaration
          if (target.Range.Start > lSiblingEle.Range.Start)
            target = lSiblingEle;
      }
    }

    /// <summary>
    /// Returning true means there is nothing to move. That is the case when no target is found, the
    /// target is in a different scope, the target starts above the declaration, or a single-line
    /// declaration sits on the line directly above the target.
    /// </summary>
    private bool IsAlreadyNearReference(LanguageElement active, ArrayList references)
    {
      if (active == null || references == null || references.Count == 0)
        return false;

      SourceRange lVariableDeclarationSourceRange = GetDeclarationRange(active);

      LanguageElement lFirstParent = NearestElementDetection.GetTargetElement(active, references);
      //B124639: Nullreference exception thrown (generated no matter wheather VS2003 or VS2005 version)
      if (lFirstParent == null)
        return true;
      //Corrent the first parent.
      CorrectTargetElement(active, ref lFirstParent);
      //Check if in the same scope
      if (IsInSameScopes(active, lFirstParent) == false)
        return true;

      SourceRange lFirstParentRange = GetParentRange(lFirstParent);
      if (lFirstParent == null || lFirstParentRange == SourceRange.Empty)
        return false;

      //B124375: Wrong behaior of "Move Declaration Near Reference"
      //When the first reference is above the declaration. This refactoring incorrectly moves the declaration to the air.
      //Test#7784 RefactorReferenceLine
      if (lFirstParentRange.Start.Line < lVariableDeclarationSourceRange.Start.Line)
        return true;

      //B125138: MoveDeclaration refactoring shows when declaration is one line above reference
      //Test#7797
      //Test#9223
      int lnFirstParentStartLine = lFirstParentRange.Start.Line;
      int lnCompareLineNumber = lnFirstParentStartLine - 1;
      if (lVariableDeclarationSourceRange.Start.Line != lnCompareLineNumber || lVariableDeclarationSourceRange.End.Line != lnCompareLineNumber)
        return false;

      return true;
    }

    /// <summary>
    /// The two nearest scope ancestors must both exist and be the same object.
    /// </summary>
    private bool IsInSameScopes(LanguageElement active, LanguageElement lFirstParent)
    {
      LanguageElement lActiveNative = GetScope(active);
      LanguageElement lScope = GetScope(lFirstParent);
      return lActiveNative != null && lScope != null && lActiveNative == lScope;
    }

    /// <summary>
    /// Rejects a variable declared in the detail part of a using, catch or fixed statement, and any
    /// variable with a lock ancestor.
    /// </summary>
    private bool CheckElementParents(LanguageElement active)
    {
      if (active == null) return false;

      //#Variable cannot be in using declarations.
      // Can't be in the second part of using
      LanguageElement lParent = active.Parent;
      if (lParent is UsingStatement || lParent is Catch || lParent is Fixed)
        if (lParent.HasInDetails(active))
          return false;

      //Please don't move variables in lock statement. it destroys thread safety.
      if (active.GetParent(LanguageElementType.Lock) != null)
        return false;

      return true;
    }

    /// <summary>
    /// True for a variable declared in a for or foreach header, which CheckAvailability then
    /// refuses.
    /// </summary>
    private bool IsParentForLoop(LanguageElement active)
    {
      if (active == null) return false;

      LanguageElement lVarParent = active.Parent;
      //Cannot be in "For" or "ForEach" declaration
      if (lVarParent is For || lVarParent is ForEach)
      {
        if (lVarParent.HasInDetails(active))
          return true;
      }
      return false;
    }

    /// <summary>
    /// Requires a scope. Inside a global script scope, the variable's usage must also pass
    /// ScriptScopeModel.IsSuitableUsage.
    /// </summary>
    private bool IsParentScopeValid(LanguageElement active)
    {
      if (active == null)
        return false;

      LanguageElement lScopeParent = GetScope(active);
      if (lScopeParent == null)
        return false;

      if (ScriptScopeModel.IsGlobalScopeElement(lScopeParent) && ScriptScopeModel.IsSuitableUsage(active) == false)
        return false;

      return true;
    }

    /// <summary>
    /// The cheap structural checks come before the reference search, and the reference lists are
    /// built only once the structure allows the move. Returns false at the first failing check.
    /// </summary>
    private bool CheckAvailability(RefactoringContext context)
    {
      if (context == null)
        return false;

      LanguageElement lActive = GetActiveVariable(context.CodeActive);
      if (lActive == null) 
        return false;

      if (IsParentScopeValid(lActive) == false)
        return false;

      //Check the caret position.
      if (CheckCaretPosition(context, lActive) == false)
        return false;

      if (CheckContextSelection(context, lActive) == false)
        return false;

      if (IsParentForLoop(lActive) == true)
        return false;

      if (CheckElementParents(lActive) == false)
        return false;

      ArrayList lReferences = GetAllReferences(lActive);
      if (CheckFirstReference(lActive, lReferences) == false)
        return false;

      if (IsAlreadyNearReference(lActive, lReferences) == true)
        return false;

      return true;
    }

    /// <summary>
    /// Starts at the element's parent, not the element, and climbs to the nearest member or
    /// script-scope element. It returns null when there is none. The element must not be null.
    /// </summary>
    private LanguageElement GetScope(LanguageElement element)
    {
      LanguageElement lParent = element.Parent;
      while (lParent != null)
      {
        if (lParent is IMemberElement || ScriptScopeModel.IsScopeElement(lParent))
          break;
        lParent = lParent.Parent;
      }
      return lParent;
    }

    /// <summary>
    /// Searches only the declaration's scope and sorts the result in document order, which
    /// CheckFirstReference and the target search depend on.
    /// </summary>
    private ArrayList GetAllReferences(LanguageElement active)
    {
      if (active == null)
        return new ArrayList();

      LanguageElement lWantedScope = GetScope(active);

      ArrayList lReferences = CodeRush.Refactoring.FindAllLocalReferences(lWantedScope, active);
      lReferences.Sort(new ReferencesComparer());
      return lReferences;
    }

    private SourceRange GetParentRange(LanguageElement parent)
    {
      if (parent == null)
        return SourceRange.Empty;
      return parent.Range;
    }

    /// <summary>
    /// Copies the initializer's source text verbatim into a snippet, so the rebuilt declaration
    /// keeps its original spelling. It yields an empty snippet when there is no initializer.
    /// </summary>
    private Expression GetVariableExpression(InitializedVariable active)
    {
      Expression lExpr = new SnippetExpression(string.Empty);
      if (active == null)
        return lExpr;

      Expression lVarExpression = active.Expression;
      if(lVarExpression != null)
        lExpr = new SnippetExpression(CodeRush.Documents.ActiveTextDocument.GetText(lVarExpression.Range));
      return lExpr;    
    }

    /// <summary>
    /// Used for one variable in a multi-variable declaration, whose own range is not a whole
    /// statement. It builds a standalone declaration with the same type, name and initializer. The
    /// trailing line terminator is removed so that ReformatDeclaration alone decides the line
    /// breaks.
    /// </summary>
    private string GenerateDeclaration(Variable active)
    {
      if (active == null) return string.Empty;

      ElementBuilder lBuilder = CodeRush.Language.GetActiveElementBuilder();
      LanguageElement lLEDeclaration = null;
      //Mantis 904, #1 && #3
      if (active is InitializedVariable)
      {
        Expression lExpression = GetVariableExpression(active as InitializedVariable);
        lLEDeclaration = lBuilder.BuildInitializedVariable(active.MemberTypeReference, active.Name, lExpression);
      }
      else
        lLEDeclaration = lBuilder.BuildVariable(active.MemberTypeReference, active.Name);

      string lnPreDeclaration = CodeRush.Language.GenerateElement(lLEDeclaration);
      lnPreDeclaration = CodeRush.StrUtil.RemoveLastLineTerminator(lnPreDeclaration);

      return lnPreDeclaration;
    }

    private bool IsInDeclarationList(LanguageElement active)
    {
      if (active == null)
        return false;
      return active is Variable && (active as Variable).IsInDeclarationList;
    }

    /// <summary>
    /// Variables in a declaration list get generated text; any other declaration is copied from its
    /// source range.
    /// </summary>
    private string GetDeclarationText(LanguageElement active)
    {
      if (active == null)
        return string.Empty;

      //Mantis 904, #1
      if (IsInDeclarationList(active))
        return GenerateDeclaration(active as Variable);

      return CodeRush.Documents.ActiveTextDocument.GetText(active.Range);
    }

    private SourceRange GetDeclarationRange(LanguageElement active)
    {
      if (active == null)
        return SourceRange.Empty;
      return active.Range;
    }

    /// <summary>
    /// Returns the text from column 1 up to the range's start offset on its start line. For a
    /// target at offset 9 after eight spaces, that is the eight spaces.
    /// </summary>
    private string GetPreParentString(SourceRange range)
    {
      if (range == SourceRange.Empty) return null;

      int lnStartLine = range.Start.Line;
      int lnEndLine = range.Start.Line;
      int lnStart = 1;
      int lnEnd = range.Start.Offset;
      string lnPreString = CodeRush.Documents.ActiveTextDocument.GetText(lnStartLine, lnStart, lnEndLine, lnEnd);
      return lnPreString;
    }

    /// <summary>
    /// When the target shares its line with other code, a leading line break makes the declaration
    /// start on its own line. A trailing line break is always added, so the target follows on the
    /// next line. An empty declaration yields an empty string.
    /// </summary>
    private string ReformatDeclaration(string declaration, string preString)
    {
      string lnReformatDeclaration = string.Empty;
      if (declaration == string.Empty) return lnReformatDeclaration;

      if (preString.Trim().Length != 0)
        lnReformatDeclaration += "\r\n";

      lnReformatDeclaration += declaration + "\r\n";

      return lnReformatDeclaration;
    }

    /// <summary>
    /// Records the prefix for SaveDeclarationPoint. It returns null for an empty range or
    /// declaration, which makes the later insert do nothing.
    /// </summary>
    private string ProcessDeclarationText(SourceRange range, string declaration)
    {
      if (range == SourceRange.Empty || declaration == null || declaration.Length == 0)
        return null;

      string lPreString = GetPreParentString(range);
      _PreDeclarationString = lPreString;
      return ReformatDeclaration(declaration, lPreString);
    }

    /// <summary>
    /// For a declaration list, only this variable is removed from it. Otherwise, if only whitespace
    /// lies between the declaration's end and the next sibling's start, the deletion runs up to
    /// that sibling so the gap closes. Failing that, the full block cut range is deleted.
    /// </summary>
    private void RemoveOldDeclaration(TextDocument activeDoc, LanguageElement active, SourcePoint nextSiblingStart)
    {
      if (activeDoc == null || active == null)
        return;

      //Mantis 904, #1
      if (IsInDeclarationList(active))
      {
        ElementDeletion.RemoveVariableFromMultipleDeclaration(active);
        return;
      }
      SourceRange fullBlockCut = active.GetFullBlockCutRange();

      if (nextSiblingStart.IsEmpty == false)
      {
        SourcePoint startPoint = active.Range.End;
        SourceRange emptyCheckRange = new SourceRange(startPoint, nextSiblingStart);
        if (string.IsNullOrEmpty(activeDoc.GetText(emptyCheckRange).Trim()))
          fullBlockCut = new SourceRange(active.Range.Start, nextSiblingStart);
      }

      activeDoc.DeleteText(fullBlockCut);
    }

    /// <summary>
    /// With an all-whitespace prefix the declaration is on the target's line, and the caret goes
    /// just past the indent: eight spaces give column 9. Otherwise the leading line break pushed
    /// the declaration down a line, and the column is 1 plus the prefix's leading whitespace. For "
    /// else " that is column 5 on the next line.
    /// </summary>
    private void SaveDeclarationPoint(SourceRange declarationRange)
    {
      if (declarationRange == SourceRange.Empty || _PreDeclarationString == null)
        return;

      _DeclarationPoint = declarationRange.Start;

      //Move to the end of the pre-string
      if (_PreDeclarationString.Trim().Length == 0)
      {
        _DeclarationPoint = new SourcePoint(declarationRange.Start.Line, 1 + _PreDeclarationString.Length);
        return;
      }

      int lnHeadingWhiteSpaces = _PreDeclarationString.Length - _PreDeclarationString.TrimStart().Length;
      _DeclarationPoint = new SourcePoint(declarationRange.Start.Line + 1, 1 + lnHeadingWhiteSpaces);
    }

    /// <summary>
    /// Handles a target that is the only child of a block whose delimiters may be omitted. The
    /// start tag, the declaration and the end tag from the language are wrapped around it, so the
    /// two statements stay together.
    /// </summary>
    private void InsertNewDeclarationWithCurlyBraces(TextDocument document, DelimiterCapableBlock delimiterBlock, string declaration, SourceRange targetRange)
    {
      if (document == null || delimiterBlock == null || declaration == string.Empty || targetRange == SourceRange.Empty)
        return;

      BlockInformationArgs args = CodeRush.Language.GetBlockNecessityInformation(delimiterBlock);
      if (args == null) return;

      SourcePoint targetStart = targetRange.Start;
      SourcePoint targetEnd = targetRange.End;

      // Set before any text is inserted, and assumes the declaration will land on the line after
      // the target's original start.
      _DeclarationPoint = new SourcePoint(targetStart.Line + 1, targetStart.Offset);

      // Binding lets targetEnd follow the shift caused by the first insertion; the binding is
      // released once the closing text is in.
      targetEnd.BindToCode(document);
      SourcePoint curlyStart = targetRange.Start.Clone();

      string blockStart = args.BlockStartTag;
      string blockEnd = args.BlockEndTag;
      // With a non-empty start tag T, the opening text is T, a line break, then the declaration.
      // The closing text is a line break followed by the end tag, and it also keys on the start
      // tag being empty.
      string startBrace = string.Format("{0}{1}{2}", blockStart, blockStart == string.Empty ? string.Empty : "\r\n", declaration);
      string endBrace = string.Format("{0}{1}", blockStart == string.Empty ? string.Empty : "\r\n", blockEnd);
      document.InsertText(targetStart, startBrace);
      SourceRange inserted = document.InsertText(targetEnd, endBrace);
      targetEnd.RemoveBinding();
      document.Format(new SourceRange(curlyStart, inserted.End));
    }

    /// <summary>
    /// parent is a clone taken before the old declaration was deleted. A delimiter-capable parent
    /// holding a single node takes the braced path instead of a plain insert.
    /// </summary>
    private void InsertNewDeclaration(LanguageElement targetElement, LanguageElement parent, SourceRange targetRange, string declaration)
    {
      if (targetElement == null || targetRange == SourceRange.Empty || declaration == string.Empty)
        return;

      TextDocument activeDoc = CodeRush.Documents.ActiveTextDocument;
      if (activeDoc == null) return;

      DelimiterCapableBlock block = parent as DelimiterCapableBlock;
      if (block != null && block.NodeCount == 1)
      {
        InsertNewDeclarationWithCurlyBraces(activeDoc, block, declaration, targetRange);
        return;
      }

      // targetRange is bound to the document, so its start has already moved to account for the
      // deleted declaration.
      SourceRange addedRange = activeDoc.InsertText(targetRange.Start, declaration);

      //Mantis 1055, #2. Make cursor point to the original position after refactoring is performed.
      SaveDeclarationPoint(addedRange);

      // Extends one line beyond the inserted text, so the line that now holds the target is
      // formatted as well.
      SourceRange formateRange = new SourceRange(addedRange.Start, new SourcePoint(addedRange.End.Line + 1, addedRange.End.Offset));
      activeDoc.Format(formateRange);
    }

    /// <summary>
    /// Initializes the variables.
    /// </summary>
    private void InitializeFields()
    {
      // Runs at the start of every apply, so no caret point or document from an earlier run
      // carries over.
      _TextDocument = null;
      _DeclarationPoint = SourcePoint.Empty;
      _PreDeclarationString = string.Empty;
    }

    /// <summary>
    /// Gets the target element
    /// </summary>
    private LanguageElement GetTargetElement(LanguageElement element, ArrayList references)
    {
      return NearestElementDetection.GetTargetElement(element, references);
    }

    /// <summary>
    /// The sequence is: find and adjust the target, note the next sibling, build the declaration
    /// text against the original layout, then delete and insert. The target's range is bound so it
    /// follows the text shift from deleting the declaration above it. The target and its parent are
    /// cloned before the deletion changes the tree.
    /// </summary>
    private void MoveDeclaration(RefactoringContext context)
    {
      if (context == null)
        return;

      LanguageElement lActive = GetActiveVariable(context.CodeActive);
      if (lActive == null)
        return;

      //Get all the sibling elements
      ArrayList lAllSiblingElements = GetAllReferences(lActive);
      
      LanguageElement lTarget = GetTargetElement(lActive, lAllSiblingElements);
      if (lTarget == null) return;

      //B127667: Incorrect behavior of 'Move Declaration' refactoring
      CorrectTargetElement(lActive, ref lTarget);

      SourceRange lParentRange = GetParentRange(lTarget);
      if (lParentRange == SourceRange.Empty) return;

      SourcePoint lNextSiblingStart = SourcePoint.Empty;
      // A FictiveAspComment sibling does not count, so the deletion is not extended up to it.
      LanguageElement lNextSibling = lActive.NextSibling;
      //Next-sibling would be a comment in "AspLanguage". 
      if (lNextSibling != null && lNextSibling is FictiveAspComment == false)
        lNextSiblingStart = lNextSibling.Range.Start;

      try
      {
        lParentRange.BindToCode(context.Document);
        string lnPreDeclaration = GetDeclarationText(lActive);

        // Has to run before RemoveOldDeclaration, because it reads the target's line as it was
        // before the edit.
        lnPreDeclaration = ProcessDeclarationText(lTarget.Range, lnPreDeclaration);
        LanguageElement lTargetParent = lTarget.Parent.Clone() as LanguageElement;
        //Clone the target, too.
        lTarget = lTarget.Clone() as LanguageElement;
        //Remove the old declaration
        RemoveOldDeclaration(context.Document, lActive, lNextSiblingStart);
        //Insert the new declaration and format
        InsertNewDeclaration(lTarget, lTargetParent, lParentRange, lnPreDeclaration);
      }
      finally
      {
        // Runs even if an edit throws, so the binding never outlives the operation.
        lParentRange.RemoveBinding();
      }

    }

    /// <summary>
    /// show the ActionHint.
    /// </summary>
    private void ShowActionHint()
    {
      //Mantis 1055, #1. Fix to wrong position.
      if (_DeclarationPoint == SourcePoint.Empty) return;
      CodeRush.Caret.MoveTo(_DeclarationPoint);
    }

    /// <summary>
    /// The fields must be reset first, because MoveDeclaration fills _DeclarationPoint that
    /// ShowActionHint then reads.
    /// </summary>
    private void ApplyRefactoring(RefactoringContext context)
    {
      InitializeFields();
      MoveDeclaration(context);
      ShowActionHint();
    }
    #endregion Methods

    /// <summary>
    /// Fetches the active document on first use and keeps it until InitializeFields clears it.
    /// </summary>
    private TextDocument TextDocument
    {
      get
      {
        if (_TextDocument == null)
          _TextDocument = CodeRush.Documents.ActiveTextDocument;
        return _TextDocument;
      }
    }

    #region CodeRush/Refactoring event handlers
    /// <summary>
    /// Only ever marks the refactoring Available; when the checks fail, the event args are left
    /// unchanged.
    /// </summary>
    private void rpMoveDeclarationNearReference_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
    {
      RefactoringContext lRefactoringContext = new RefactoringContext(ea);

      //No suffix here cause current refactoring is a part of "Move Declaration" refactoring
      if (CheckAvailability(lRefactoringContext) == true)
        ea.Availability = RefactoringAvailability.Available;
    }

    private void rpMoveDeclarationNearReference_Execute(object sender, ApplyRefactoringEventArgs ea)
    {
      ApplyRefactoring(new RefactoringContext(ea));
    }

    /// <summary>
    /// Repeats the apply's target search and adjustment without editing. It highlights the
    /// declaration and draws an arrow from its start to the target's start.
    /// </summary>
    private void rpMoveDeclarationNearReference_ShowPreview(object sender, DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea)
    {
      if (ea.Element == null) return;

      LanguageElement lActive = GetActiveVariable(ea.CodeActive);
      if (lActive == null) return;

      //Get all the sibling elements
      ArrayList lAllSiblingElements = GetAllReferences(lActive);

      LanguageElement lTarget = GetTargetElement(lActive, lAllSiblingElements);
      if (lTarget == null) return;

      CorrectTargetElement(lActive, ref lTarget);


      SourceRange lParentRange = GetParentRange(lTarget);
      if (lParentRange == SourceRange.Empty) return;

      ea.AddBrushStrokeHighlighter(lActive.Range, RefactorColors.MoveCode);
      ea.AddCurvedCodeArrow(new SourceRange(lActive.Range.Start, lTarget.Range.Start), DevExpress.ZenmeRix.Adornments.CurvedCodeArrowDirection.Right);
    }

    /// <summary>
    /// Support is decided by ProductManager for this provider's name and the requested language.
    /// </summary>
    private void rpMoveDeclaration_LanguageSupported(DevExpress.CodeRush.Core.LanguageSupportedEventArgs ea)
    {
      ea.Handled = ProductManager.IsLanguageSupported(rpMoveDeclaration.ProviderName, ea.LanguageID);
    }
    #endregion CodeRush/Refactoring event handlers
    

  }
}
