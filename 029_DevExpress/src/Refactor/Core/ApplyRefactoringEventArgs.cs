/*
 * Event data that adds, on top of the refactoring context, the sub-menu item that was chosen and
 * ways to get builders for new code.
 */
#region Using Directives

using System;
using System.ComponentModel;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Localization;
#endregion // Using Directives

namespace DevExpress.Refactor.Core {
  public class ApplyRefactoringEventArgs : RefactoringEventArgs {
    SubMenuItem _SelectedSubMenuItem;
    internal ApplyRefactoringEventArgs(SubMenuItem selectedSubMenuItem) {
      _SelectedSubMenuItem = selectedSubMenuItem;
    }
    internal override void ClearValues() {
      base.ClearValues();
    }
    /// <summary>
    /// Returns a new ExpansionBuilder on each call.
    /// </summary>
    public ExpansionBuilder NewExpansionBuilder() {
      return new ExpansionBuilder();
    }
    public SubMenuItem SelectedSubMenuItem {
      get { return _SelectedSubMenuItem; }
    }

    /// <summary>
    /// Hides the base Builder, which reads Context.Builder; this one calls NewElementBuilder on
    /// every read instead.
    /// </summary>
    [Obsolete("Use NewElementBuilder method instead.")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public ElementBuilder Builder {
      get { return NewElementBuilder(); }
    }
  }
} // End of namespace
