/*
 * Base event data for refactorings, exposing the editor state of a smart-tag context: the
 * document, the view, the caret, the selection, the element under the caret and its enclosing
 * members. Each such property reads through Context, which uses the protected _Context when it is
 * set and otherwise the current global smart-tag context at the moment of the read. Derived
 * classes reset their own state by overriding ClearValues, which this constructor calls.
 */
#region Using Directives

using System;
using System.ComponentModel;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Localization;
#endregion // Using Directives

namespace DevExpress.Refactor.Core {
  public class RefactoringEventArgs : EventArgs {
    protected SmartTagContext _Context;
    internal RefactoringEventArgs() {
      // The call is virtual, so a derived override runs before the derived constructor body, and
      // any derived fields it touches must already be usable at that point.
      ClearValues();
    }
    internal virtual void ClearValues() {
    }
      protected SmartTagContext Context
    {
        get 
        {
            if (_Context == null)
                return DevExpress.CodeRush.Core.CodeRush.SmartTags.Context;
            
            return _Context;
        }
    }
    public IElement GetDeclaration(IElement element) {
      if (element == null)
        return null;
      // A null element gives null without asking for a declaration.
      return element.GetDeclaration(false);
    }
    public ElementBuilder NewElementBuilder() {
      return DevExpress.CodeRush.Core.CodeRush.Language.GetActiveElementBuilder();
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public CascadeReplacementManager GetCascadeManager() {
      // When even the fallback context is null, a new CascadeReplacementManager is returned; the
      // other properties here read Context without this check.
      if (Context == null)
        return new CascadeReplacementManager();
      else
        return Context.CascadeManager;
    }
    public TextDocument TextDocument {
      get { return Context.TextDocument; }
    }
    public TextView TextView {
      get { return Context.TextView; }
    }
    public SourcePoint Caret {
      get { return Context.CaretPoint; }
    }
    public TextViewCaret TextViewCaret {
      get { return Context.Caret; }
    }
    public LanguageElement Element {
      get { return Context.Element; }
    }



    public LanguageElement CodeActive {
      get { return Context.CodeActive; }
    }
    public Member MethodOrProperty {
      get { return Context.MethodOrProperty; }
    }
    public LanguageElement MethodOrPropertyAccessor {
      get { return Context.MethodOrPropertyAccessor; }
    }
    public LanguageElement ClassInterfaceOrStruct {
      get { return Context.ClassInterfaceOrStruct; }
    }
    public Method Method {
      get { return Context.Method; }
    }
    public LanguageElement[] SelectedNodes {
      get { return Context.SelectedNodes; }
    }

    public Expression SelectedExpression
    {
      get { return Context.SelectedExpression; }
    }

    public char LeftChar {
      get { return Context.LeftChar; }
    }
    public char RightChar {
      get { return Context.RightChar; }
    }
    public string ActiveLanguage {
      get { return Context.ActiveLanguage; }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public ElementBuilder Builder {
      get { return Context.Builder; }
    }
    public bool SelectionExists {
      get { return Context.SelectionExists; }
    }
    public bool InSingleFile {
      get { return Context.InSingleFile; }
    }
    public TextViewSelection Selection {
      get { return Context.Selection; }
    }
    public SourceRange SelectionRange {
      get { return Context.SelectionRange; }
    }
    public SourceRange TextViewRange {
      get { return Context.TextViewRange; }
    }
    public bool InMacroCall {
      get { return Context.InMacroCall; }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool CodeActiveDiffersFromActiveElement {
      // True when CodeActive and Element compare unequal with !=.
      get { return CodeActive != Element; }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool IsCodeIssuesCheck {
      // Compares the context with the code-fix context, so the value is true only while the args
      // are read under that context.
      get { return Context == DevExpress.CodeRush.Core.CodeRush.SmartTags.CodeFixContext; }
    }

    public bool SupressSelectionDetecting
    {
        get { return Context.SupressSelectionDetecting; }
    }
  }
} // End of namespace
