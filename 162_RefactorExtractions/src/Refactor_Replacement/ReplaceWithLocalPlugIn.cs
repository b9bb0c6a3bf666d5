/*
 * Implements a refactoring that replaces a selected expression, or the expression under the caret,
 * with the name of a local variable whose initializer has exactly the same text. CheckAvailability
 * calls GetAvailability, which resolves the expression and searches enclosing blocks for a
 * matching initialized local. It then checks the local's position and visibility and applies the
 * change rules; on success it caches the declaration and the expression range. PreparePreview
 * draws only from that cache. Apply repeats the search itself, deletes the expression text and
 * inserts the local's name in its place, then selects it. Every availability check, SetUp and
 * TearDown clear the cache first.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core;

namespace Refactor_Replacement
{
  public partial class ReplaceWithLocalPlugIn : StandardPlugIn
  {
    /// <summary>
    /// Created in InitializeComponent, so it is null until that method has run.
    /// </summary>
    private RefactoringProvider rpReplaceWithLocal;
    
    #region Instance data
    private IContainer components = null;
    /// <summary>
    /// Set together with _LocalDeclaration only when GetAvailability reports Available;
    /// PreparePreview does nothing while either is unset.
    /// </summary>
    private SourceRange _SelectedExpressionRange;
    private LanguageElement _LocalDeclaration;
    #endregion

    #region Constructors
        /// <summary>
        /// InitializeComponent must run before LoadUserInterfaceText, because the latter writes to
        /// rpReplaceWithLocal, which the former creates.
        /// </summary>
        public ReplaceWithLocalPlugIn()
    {
        // Required for Windows.Forms Class Composition Designer support
        InitializeComponent();

        // Load UI text from external resource file - to make localization easier
        LoadUserInterfaceText();
    }
    #endregion

    #region User Interface Text
    public void LoadUserInterfaceText()
    {
      // Overwrites the "$"-prefixed designer texts set in InitializeComponent with the resource
      // texts; the same Name text serves as both hint and display name.
      rpReplaceWithLocal.ActionHintText = DevExpress.Refactor.Core.UI.ReplaceWithLocal.Name;
      rpReplaceWithLocal.Description    = DevExpress.Refactor.Core.UI.ReplaceWithLocal.Description;
      rpReplaceWithLocal.DisplayName    = DevExpress.Refactor.Core.UI.ReplaceWithLocal.Name;
    }
    #endregion

    #region Overriden Methods
    // ZenmeRix-generated code...
    public override void InitializePlugIn()
    {
      base.InitializePlugIn();
    }

    // ZenmeRix-generated code...
    public override void FinalizePlugIn()
    {
      base.FinalizePlugIn();
    }
    #endregion

    #region InitializeComponent
    // Required method for Designer support - Do not modify
    // the contents of this method with the code editor.
    private void InitializeComponent()
    {
            this.components = new Container();
      //
      // rpReplaceWithLocal
      //
      this.rpReplaceWithLocal = new RefactoringProvider(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.rpReplaceWithLocal)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      this.rpReplaceWithLocal.ActionHintText = "$Replace with Local";
      this.rpReplaceWithLocal.AutoActivate = true;
      this.rpReplaceWithLocal.AutoUndo = true;
      this.rpReplaceWithLocal.Description = "$Replaces the selected expression with a reference to a local variable which wa" +
    "s previously assigned this value.";
      this.rpReplaceWithLocal.ProviderName = "Replace with Local";
      this.rpReplaceWithLocal.Register = true;
      this.rpReplaceWithLocal.CheckAvailability += new CheckAvailabilityEventHandler(this.rpReplaceWithLocal_CheckAvailability);
      this.rpReplaceWithLocal.SetUp += new SetUpRefactoringEventHandler(this.rpReplaceWithLocal_SetUp);
      this.rpReplaceWithLocal.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpReplaceWithLocal_PreparePreview);
      this.rpReplaceWithLocal.TearDown += new TearDownRefactoringEventHandler(this.rpReplaceWithLocal_TearDown);
      this.rpReplaceWithLocal.Apply += new ApplyRefactoringEventHandler(this.rpReplaceWithLocal_Apply);
      ((System.ComponentModel.ISupportInitialize)(this.rpReplaceWithLocal)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

    }
    #endregion

    /// <summary>
    /// Only an InitializedVariable can match. Its initializer's source text must equal expression
    /// character for character, so "a + b" does not match "a+b".
    /// </summary>
    private bool IsValidVariable(LanguageElement variable, TextDocument document, string expression)
    {
      if(variable == null || document == null)
        return false;
      if(variable is InitializedVariable)
      {
        Expression expr = (variable as InitializedVariable).Expression;
        if(expr == null)
          return false;
        if(document.GetText(expr.Range) == expression)
          return true;
      }
      return false;
    }
    private bool DeclarationIsNotChanged(LanguageElement scope, LanguageElement declaration, Expression exp)
    {
      if(scope == null || declaration == null || exp == null)
        return false;
      ReferenceSearcher searcher = new ReferenceSearcher();
      // With no references to the local in scope, nothing can have altered it, so the check passes
      // at once.
      LanguageElementCollection refs = searcher.FindReferences(scope, declaration);
      if(refs == null || refs.Count == 0)
        return true;
      ArrayList references = new ArrayList();
      foreach(LanguageElement element in refs)
        references.Add(element);

      // Only the nodes lying between the declaration and the expression are compared with the
      // local's references; if there are none, the check passes.
      ArrayList refsBetweenTarget = NearestElementDetection.GetNodesBetweenTarget(scope, declaration, exp);
      if(refsBetweenTarget == null || refsBetweenTarget.Count == 0)
        return true;
      return !NearestElementDetection.AnalyzeElementReferencesAssign(refsBetweenTarget, references);
    }
    /// <summary>
    /// With no text selected, the active element is used, and it yields null if it is not an
    /// Expression. With a selection, the nodes covered by it decide, and the editor's own
    /// SelectedExpression is the fallback when NodesSelection.Get returns null.
    /// </summary>
    private Expression GetSelectedExpression(TextViewSelection selection, LanguageElement scope, Expression selectedExpression, LanguageElement active)
    {
      if(selection == null || scope == null)
        return null;
      if(!selection.Exists)
        return active as Expression;
      SourceRange range = selection.LogicalRange;

      NodesSelection nodesSelection = NodesSelection.Get(scope, range);
      if(nodesSelection == null)
        return selectedExpression;
      return nodesSelection.Expression;
    }
    private LanguageElement GetLocalDeclarationInScope(LanguageElement scope, Expression expression, TextDocument document, string expressionText)
    {
      if(scope == null || expression == null || document == null || expression == null)
        return null;
      
      // The walk searches at most 10 code blocks outward from the expression (statements with a
      // body, then the method or accessor); a match further out than that is not found.
      int tryCounter = 10;
      // Starts at the block around the expression's parent statement. If there is none, the do
      // loop falls back to scope, and it does so again whenever GetParentCodeBlock climbs past the
      // outermost block.
      LanguageElement loopingScope = expression.GetParentParentingStatement();
      
      do
      {
        if(loopingScope == null)
          loopingScope = scope;
        
        // Only direct child nodes of each block are scanned, in node order, so the first matching
        // declaration in the innermost block wins. For example, with two locals both initialized
        // to "x * 2" in one block, the earlier one is returned.
        for(int i = 0; i < loopingScope.NodeCount; i++)
        {
          LanguageElement ln = (LanguageElement)loopingScope.Nodes[i];
          if(IsValidVariable(ln, document, expressionText))
            return ln;
        }
        loopingScope = loopingScope.GetParentCodeBlock();
        tryCounter--;
      }while(tryCounter > 0);

      return null;
    }
    private LanguageElement GetLocalDeclaration(LanguageElement scope, Expression expression, TextDocument document)
    {
      if(scope == null || expression == null || document == null)
        return null;
      
      // The text is taken once here and reused for every candidate comparison in the walk.
      string expressionText = document.GetText(expression.Range);
      if(expressionText == null)
        return null;

      return GetLocalDeclarationInScope(scope, expression, document, expressionText);
    }
    private bool IsPossibleToReplace(LanguageElement scope, Expression expression, LanguageElement declaration)
    {
      if(scope == null || expression == null || declaration == null)
        return false;
      //checks if expression is initialization declaration
      if(declaration is InitializedVariable && (declaration as InitializedVariable).Expression.Contains(expression.Range))
        return false;

      // When the local is not an array but the expression's parent is a variable of array type,
      // the replacement is refused.
      Variable vdecl = declaration as Variable;
      if(vdecl != null && vdecl.MemberTypeReference != null && !vdecl.MemberTypeReference.IsArrayType)
      {
        Variable vexpr = expression.Parent as Variable;
        if(vexpr != null && vexpr.MemberTypeReference != null && vexpr.MemberTypeReference.IsArrayType)
          return false;
      }
      
      // If the expression refers to nothing, such as a literal, no intervening code can affect its
      // value and the replacement is allowed.
      ArrayList references = NearestElementDetection.GetExpressionReferences(expression);
      if(references == null || references.Count == 0)
        return true;

      ArrayList refsBetweenTarget = NearestElementDetection.GetNodesBetweenTarget(scope, declaration, expression);
      if(refsBetweenTarget == null || refsBetweenTarget.Count == 0)
        return true;
      
      // Refused when AnalyzeElementReferencesAssign returns true for the nodes between the
      // declaration and the expression, checked against the elements the expression refers to.
      if(NearestElementDetection.AnalyzeElementReferencesAssign(refsBetweenTarget, references))
        return false;

      return true;
    }
    private bool IsValidSelection(Expression expression, TextViewSelection selection, SourcePoint caretPos)
    {
      if(expression == null || selection == null)
        return false;
      // With a selection, it must cover exactly the expression's logical range; selecting "a + b"
      // inside "a + b + c" only works if the resolved expression is "a + b" itself. Without a
      // selection, the caret only has to lie inside the expression.
      SourceRange exprRange = expression.Range.LogicalRange;
      SourceRange selectionRange = selection.LogicalRange;
      if(selection.Exists && exprRange == selectionRange)
        return true;
      if(!selection.Exists && exprRange.Contains(caretPos))
        return true;
      
      return false;
    }
    private bool IsValidDeclarationPos(LanguageElement declaration, Expression expression)
    {
      if(declaration == null || expression == null)
        return false;

      SourceRange exprRange = expression.Range;
      SourceRange declRange = declaration.Range;

      // Together the two tests require that the expression starts at or after the end of the
      // declaration. For example, a declaration spanning columns 5 to 20 accepts an expression
      // starting at 20 or later and rejects one starting at 12.
      if(declRange.Start > exprRange.End)
        return false;
      if(exprRange.Start < declRange.End)
        return false;
      
      return true;
    }
    /// <summary>
    /// The local is visible only inside the block that declares it: the expression must lie there.
    /// </summary>
    private bool IsValidReferenceLocation(LanguageElement declaration, Expression expression)
    {
      if(declaration == null || expression == null)
        return false;
      // Falls back to the declaration's direct parent when it has no enclosing code block.
      LanguageElement scope = declaration.GetParentCodeBlock();
      if(scope == null)
        scope = declaration.Parent;
      return scope != null && scope.Range.Contains(expression.Range);
    }
    private void SetupDisplayName(LanguageElement declaration, CheckAvailabilityEventArgs ea)
    {
      if(declaration == null)
        return;
      SourceRange nameRange = GetLocalNameRange(declaration);
      if(nameRange == SourceRange.Empty)
        return;
      // The caption reads the refactoring's name, a colon and the local's name as written in the
      // source, e.g. "…: total".
      string localName = ea.TextDocument.GetText(nameRange);
      string hint = string.Format("{0}: {1}", DevExpress.Refactor.Core.UI.ReplaceWithLocal.Name, localName);
      ea.MenuCaption = hint;
      ea.HintCaption = hint;
    }
    private LanguageElement GetScope(LanguageElement element)
    {
        if(element == null)
            return null;
        return element.GetParentCodeBlock();
    }
    /// <summary>
    /// The checks run from cheapest to costliest, and each failure returns Unavailable at once; the
    /// cache is written only when every check has passed.
    /// </summary>
    private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
    {
      LanguageElement scope = GetScope(ea.CodeActive);
      if(scope == null)
        return RefactoringAvailability.Unavailable;

      Expression expression = GetSelectedExpression(ea.TextView.Selection, scope, ea.SelectedExpression, ea.Element);
      if(expression == null)
        return RefactoringAvailability.Unavailable;
      if(expression is TypeReferenceExpression)
        return RefactoringAvailability.Unavailable;
      if(!IsValidSelection(expression, ea.TextView.Selection, ea.Caret))
        return RefactoringAvailability.Unavailable;

      LanguageElement declaration = GetLocalDeclaration(scope, expression, ea.TextDocument);
      if(declaration == null)
        return RefactoringAvailability.Unavailable;
      
      if(!IsValidDeclarationPos(declaration, expression))
        return RefactoringAvailability.Unavailable;
      
      if(!IsValidReferenceLocation(declaration, expression))
        return RefactoringAvailability.Unavailable;

      if(IsPossibleToReplace(scope, expression, declaration) &&
        DeclarationIsNotChanged(scope, declaration, expression))
      {
        _LocalDeclaration = declaration;
        _SelectedExpressionRange = expression.Range.LogicalRange;
        SetupDisplayName(declaration, ea);
        return RefactoringAvailability.Available;
      }
      return RefactoringAvailability.Unavailable;
    }
    private void ClearExistingLinkedIdentifierList(SourceRange nameRange, TextDocument document)
    {
      if(nameRange == SourceRange.Empty || document == null)
        return;
      // Only the first list found at the name's position is cleared; any others are left in place.
      ILinkedIdentifier[] linkedIds = CodeRush.LinkedIdentifiers.Find(document, nameRange);
      if(linkedIds.Length < 1)
        return;
      ILinkedIdentifierList list = linkedIds[0].List;
      if(list != null)
        list.Clear();
    }
    private void CreateNewLinkedIdentifierList(LanguageElement declaration, LanguageElement scope, SourceRange nameRange, SourceRange replacedRange)
    {
      if(declaration == null || scope == null || nameRange == SourceRange.Empty || replacedRange == SourceRange.Empty)
        return;
      ReferenceSearcher referenceSearcher = new ReferenceSearcher();
      LanguageElementCollection references = referenceSearcher.FindReferences(scope, declaration);
        FillLinkedIdentifierList(references, nameRange, replacedRange);    

    }
    private void FillLinkedIdentifierList(LanguageElementCollection references, SourceRange nameRange, SourceRange replacedRange)
    {
      if(references == null || nameRange == SourceRange.Empty || replacedRange == SourceRange.Empty)
        return;

      ILinkedIdentifierList list = CodeRush.LinkedIdentifiers.ActiveStorage.NewList();
      list.Add(nameRange);
      bool replacedRangeAdded = false;
      for(int i = 0; i < references.Count; i++)
      {
        LanguageElement le = references[i];
        if(le != null)
        {
          SourceRange range = le.Range;
          if(range.Start > replacedRange.End && !replacedRangeAdded)
          {
            replacedRangeAdded = true;
            list.Add(replacedRange);
          }
          list.Add(range);
        }
      }
      if(!replacedRangeAdded)
        list.Add(replacedRange);
      // Invalidate is called after all ranges have been added.
      list.Invalidate();
    }
    private string GetLocalName(LanguageElement declaration, TextDocument document)
    {
      if(declaration == null || document == null)
        return string.Empty;
      SourceRange range = GetLocalNameRange(declaration);
      if(range == SourceRange.Empty)
        return string.Empty; 
      return document.GetText(range);
    }
    /// <summary>
    /// Only an InitializedVariable yields a name range. Every other declaration gives
    /// SourceRange.Empty, and callers then stop.
    /// </summary>
    private SourceRange GetLocalNameRange(LanguageElement declaration)
    {
      if(declaration == null)
        return SourceRange.Empty;
      if(declaration is InitializedVariable)
        return (declaration as InitializedVariable).NameRange;
      return SourceRange.Empty; 
    }
    /// <summary>
    /// Any element that is neither MethodCall nor MethodCallExpression gets a new empty collection
    /// rather than null.
    /// </summary>
    private ExpressionCollection GetMethodCallArguments(LanguageElement methodCall)
    {
      if(methodCall is MethodCall)
        return (methodCall as MethodCall).Arguments;
      if(methodCall is MethodCallExpression)
        return (methodCall as MethodCallExpression).Arguments;
      return new ExpressionCollection();
    }
    private void LinkReplacedLocal(LanguageElement declaration, LanguageElement scope, TextDocument document, SourceRange replacedRange)
    {
      if(declaration == null || scope == null || document == null || replacedRange == SourceRange.Empty)
        return;
      
      SourceRange nameRange = GetLocalNameRange(declaration);
      if(nameRange == SourceRange.Empty)
      return;

      // The old list at the name is cleared before a new one is built over the name, its
      // references and the replaced range.
      ClearExistingLinkedIdentifierList(nameRange, document);
      CreateNewLinkedIdentifierList(declaration, scope, nameRange, replacedRange);
    }
    private SourceRange ReplaceWithLocal(LanguageElement declaration, Expression expression, TextDocument document)
    {
      if(declaration == null || expression == null || document == null)
        return SourceRange.Empty;
      
      // The range is captured before the deletion, so its Start is still the place where the name
      // belongs when it is inserted.
      SourceRange exprRange = expression.Range;
      string localName = GetLocalName(declaration, document);
      document.DeleteText(exprRange);
      // Returns the range of the inserted name, which Apply uses to set the selection.
      return document.InsertText(exprRange.Start, localName);
    }

    private void InitializedFields()
    {
      _SelectedExpressionRange = SourceRange.Empty;
      _LocalDeclaration = null;
    }

    /// <summary>
    /// Clearing first ensures that a failed check leaves no cached declaration from an earlier
    /// caret position for PreparePreview to draw.
    /// </summary>
    private void rpReplaceWithLocal_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
    {
      InitializedFields();
      ea.Availability = GetAvailability(ea);
    }

    private void rpReplaceWithLocal_SetUp(object sender, SetUpRefactoringEventArgs ea)
    {
      InitializedFields();
    }

    private void rpReplaceWithLocal_TearDown(object sender, TearDownRefactoringEventArgs ea)
    {
      InitializedFields();
    }

    /// <summary>
    /// Resolves the scope, expression and declaration again rather than reading the cache, and
    /// repeats none of the position or change checks. If any step yields null, the document is left
    /// untouched.
    /// </summary>
    private void rpReplaceWithLocal_Apply(object sender, ApplyRefactoringEventArgs ea)
    {
      LanguageElement scope = GetScope(ea.CodeActive);
      if(scope == null)
        return;
      Expression expression = GetSelectedExpression(ea.TextView.Selection, scope, ea.SelectedExpression, ea.Element);
      if(expression == null)
        return;
      LanguageElement declaration = GetLocalDeclaration(scope, expression, ea.TextDocument);
      if(declaration == null)
        return;
      
      SourceRange replacedRange = ReplaceWithLocal(declaration, expression, ea.TextDocument);
      // Selects the newly inserted local name.
      ea.TextView.Selection.Set(replacedRange.End, replacedRange.Start);
    }

    private void rpReplaceWithLocal_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
    {
      if(_LocalDeclaration == null || _SelectedExpressionRange == SourceRange.Empty)
        return;
      SourceRange declarationName = GetLocalNameRange(_LocalDeclaration);
      if(declarationName == SourceRange.Empty)
        return;
      // The preview draws an arrow at the end of the declared name and shows the name at the top
      // of the expression. It also strikes through the expression and highlights the declaration's
      // name.
      ea.AddArrow90(declarationName.End);
      ea.AddCodePreview(_SelectedExpressionRange.Top, _LocalDeclaration.Name);
      ea.AddInsertSymbol(_SelectedExpressionRange.Top);
      ea.AddStrikethrough(_SelectedExpressionRange);
      ea.AddBrushStrokeHighlighter(declarationName);
    }
  }
}
