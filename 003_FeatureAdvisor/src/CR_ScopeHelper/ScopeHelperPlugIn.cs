/*
 * Raises or lowers the access visibility of the members at the caret or in the selection, as two
 * CodeRush actions. Both actions call CycleVisibility with a direction. It reparses the source,
 * gathers eligible elements through GetElements, and picks a new visibility. Up moves to the next
 * value in the sorted list of allowed visibilities and Down to the previous one; a multi-element
 * selection with mixed visibilities opens a chooser form instead. The result goes to the shared
 * VisibilityChanger, the saved selection is restored, and an action hint points at the first
 * element. The availability check reuses the same element gathering.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Menus;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace CR_ScopeHelper {
  public class ScopeHelperPlugIn : StandardPlugIn {
    enum CycleDirection {
      Up,
      Down
    }
    /// <summary>
    /// Holds the selection captured by SaveSelection until RestoreSelection puts it back and
    /// disposes it; it is null whenever nothing is pending.
    /// </summary>
    ISavedSelection _SelectionState;
    private IContainer components;
    private DevExpress.CodeRush.Core.Action cmdScopeCycleDown;
    private DevExpress.CodeRush.Core.Action cmdScopeCycleUp;
    private ActionHint actVisibilityChange;
    /// <summary>
    /// Shared by element gathering, supported-visibility lookup and the actual edits, so
    /// eligibility and allowed values come from one place.
    /// </summary>
    VisibilityChanger _VisibilityChanger = new VisibilityChanger();
    public ScopeHelperPlugIn() {
      InitializeComponent();
    }
    public override void InitializePlugIn() {
      LoadSettings();
    }

    #region Command Handlers
    private void cmdScopeCycleDown_Execute(ExecuteEventArgs ea) {
      CycleVisibility(CycleDirection.Down);
    }
    private void cmdScopeCycleUp_Execute(ExecuteEventArgs ea) {
      CycleVisibility(CycleDirection.Up);
    }
    /// <summary>
    /// Both actions use this handler, so they are offered or hidden together.
    /// </summary>
    private void cmdScopeCycle_CheckAvailability(CheckActionAvailabilityEventArgs ea) {
      ea.Available = GetAvailability();
    }
    #endregion

    void LoadSettings() {
    }

    void SaveSelection() {
      _SelectionState = CodeRush.TextViews.Active.Selection.Save();
    }
    /// <summary>
    /// Disposing and clearing the state makes a second call do nothing.
    /// </summary>
    void RestoreSelection() {
      if (_SelectionState != null) {
        _SelectionState.Restore();
        _SelectionState.Dispose();
        _SelectionState = null;
      }
    }
    /// <summary>
    /// Array.Copy checks each element against T and throws InvalidCastException on one that is not
    /// a T, so every element must really be of type T.
    /// </summary>
    T[] Cast<T>(DelimiterCapableBlock[] elements) {
      var castElements = new T[elements.Length];
      Array.Copy(elements, castElements, elements.Length);
      return castElements;
    }
    /// <summary>
    /// Any direction other than Up falls through to PreviousVisibility.
    /// </summary>
    MemberVisibility CycleVisibility(MemberVisibility current, MemberVisibility[] possibilities, CycleDirection direction) {
      if (direction == CycleDirection.Up) 
        return NextVisibility(current, possibilities);
      return PreviousVisibility(current, possibilities);
    }
    MemberVisibility CycleVisibility(AccessSpecifiedElement element, CycleDirection direction) {
      if (direction == CycleDirection.Up)
        return NextVisibility(element);
      return PreviousVisibility(element);
    }
    MemberVisibility CycleVisibility(PropertyAccessor element, CycleDirection direction) {
      if (direction == CycleDirection.Up)
        return NextVisibility(element);
      return PreviousVisibility(element);
    }
    void CycleVisibility(CycleDirection direction) {
      if (!ActiveLanguageSupportsVisibilityChange)
        return;

      // Parsing first makes the element lookup below see the current text rather than a stale
      // tree.
      CodeRush.Source.ParseIfTextChanged();
      DelimiterCapableBlock[] elements = GetElements();
      if (elements == null || elements.Length == 0)
        return;

      // The position is captured before any edit, because changing modifiers can shift text; it is
      // used for the action hint at the end.
      int startLine = elements[0].StartLine;
      int startOffset = elements[0].StartOffset;

      // The finally block restores the selection even when a branch returns early, but PointTo
      // below runs only when no return happened.
      SaveSelection();
      try {
      // The kind of the first element decides the branch; the new visibility is computed from the
      // first accessor only and then applied to all of them.
      if (elements[0] is PropertyAccessor) {
        var accessors = Cast<PropertyAccessor>(elements);
        var newVisibility = CycleVisibility(accessors[0], direction);
        if (newVisibility == MemberVisibility.Unknown)
          return;
        _VisibilityChanger.ChangeVisibility(accessors, newVisibility);
      }
      else {
        var allElements = Cast<AccessSpecifiedElement>(elements);
        // Several elements can only receive a visibility that every one of them supports, hence
        // the intersection.
        if (allElements.Length > 1) {
          MemberVisibility[] intersectedVisibilities = IntersectVisibilities(allElements);
          if (intersectedVisibilities == null || intersectedVisibilities.Length == 0)
            return;

          MemberVisibility newVisibility;

          var firstElement = GetElementWithStartingVisibility(allElements);
          // With only one common value there is nothing to cycle, so it is used directly; equal
          // visibilities cycle from the first checked element, and mixed ones open the chooser
          // with a suggested value.
          if (intersectedVisibilities.Length == 1)
            newVisibility = intersectedVisibilities[0];
          else if (ElementsHaveSameVisibility(allElements))
            newVisibility = CycleVisibility(firstElement, direction);
          else {
            // The intersected list keeps the order of the first element's supported list and is
            // not sorted here, so this suggestion follows that order.
            MemberVisibility startingVisbility = CycleVisibility(firstElement.Visibility, intersectedVisibilities, direction);
            newVisibility = ScopeChoiceForm.ChooseVisibility(intersectedVisibilities, startingVisbility);
          }
          // Unknown aborts the command without changing anything.
          if (newVisibility == MemberVisibility.Unknown)
            return;
          _VisibilityChanger.ChangeVisibility(allElements, newVisibility);
        }
        else {
          MemberVisibility newVisibility = CycleVisibility(allElements[0], direction);
          if (newVisibility == MemberVisibility.Unknown)
            return;
          _VisibilityChanger.ChangeVisibility(allElements[0], newVisibility);
        }
      }
      }
      finally {
        RestoreSelection();
      }
      actVisibilityChange.PointTo(startLine, startOffset);
    }

    #region Helpers
    /// <summary>
    /// Returns the first element not skipped as a partial without a visibility range, or
    /// elements[0] when every element is skipped.
    /// </summary>
    static AccessSpecifiedElement GetElementWithStartingVisibility(AccessSpecifiedElement[] elements) {
      if (elements == null || elements.Length == 0)
        return null;
      foreach (var element in elements)
        if (!SkipPartialFromVisibilityCheck(element))
          return element;
      return elements[0];
    }
    /// <summary>
    /// A range counts as valid only if it is not empty and its start and end lines and offsets are
    /// all positive.
    /// </summary>
    static bool IsValidRange(SourceRange range) {
      if (range.IsEmpty)
        return false;
      if (range.Start.Line <= 0 || range.Start.Offset <= 0)
        return false;
      if (range.End.Line <= 0 || range.End.Offset <= 0)
        return false;
      return true;
    }
    /// <summary>
    /// A partial element whose visibility range is not valid is left out of visibility comparisons.
    /// </summary>
    static bool SkipPartialFromVisibilityCheck(AccessSpecifiedElement element) {
      return (element != null)
        && (element.IsPartial) 
        && (!IsValidRange(element.VisibilityRange));
    }

    /// <summary>
    /// Returns true when all elements are skipped partials, since nothing remains to disagree.
    /// </summary>
    private bool ElementsHaveSameVisibility(AccessSpecifiedElement[] elements) {
      if (elements == null || elements.Length == 0)
        return false;

      int firstValidElementIdx = 0;
      // For example, with a skipped partial at index 0 and a private member at index 1, index 1
      // becomes the reference and later skipped partials are ignored.
      while (firstValidElementIdx < elements.Length && SkipPartialFromVisibilityCheck(elements[firstValidElementIdx]))
        firstValidElementIdx++;
      if (firstValidElementIdx == elements.Length)
        return true;

      MemberVisibility visibility = elements[firstValidElementIdx].Visibility;
      for (int i = firstValidElementIdx + 1; i < elements.Length; i++)
        if (elements[i].Visibility != visibility &&  !SkipPartialFromVisibilityCheck(elements[i]))
          return false;
      return true;
    }
    /// <summary>
    /// Eligible elements in the selection are preferred; the active element is used only when the
    /// selection yields none, and null replaces an empty result.
    /// </summary>
    private DelimiterCapableBlock[] GetElements() {
      TextViewSelection selection = CodeRush.TextViews.Active.Selection;
      if (selection == null)
        return null;
      List<DelimiterCapableBlock> elements = new List<DelimiterCapableBlock>();
      if (selection.Exists) {
        LanguageElement[] selectedLanguageElements = CodeRush.Source.GetSelectedNodes();
        DelimiterCapableBlock[] selectedElements = _VisibilityChanger.GetElementsEligibleForChange(selectedLanguageElements);
        if (selectedElements != null)
          elements.AddRange(selectedElements);
      }
      if (elements.Count == 0) {
        LanguageElement activeElement = CodeRush.Source.Active;
        DelimiterCapableBlock[] activeElements = _VisibilityChanger.GetElementsEligibleForChange(activeElement);
        if (activeElements != null)
          elements.AddRange(activeElements);
      }
      if (elements.Count > 0)
        return elements.ToArray();
      return null;
    }
    int IndexOfVisibility(MemberVisibility toFind, MemberVisibility[] toSearch) {
      for (int i = 0; i < toSearch.Length; i++)
        if (toSearch[i] == toFind)
          return i;
      return -1;
    }
    /// <summary>
    /// The result keeps the first list's order and duplicates. The inner loop runs backwards so
    /// RemoveAt does not shift entries not yet visited. For example, [A, B, C] and [C, A] give [A,
    /// C].
    /// </summary>
    MemberVisibility[] IntersectVisibilities(MemberVisibility[][] visibilities) {
      if (visibilities == null || visibilities.Length == 0)
        return null;
      List<MemberVisibility> intersectedVisibilities = new List<MemberVisibility>(visibilities[0]);
      for (int visibilitiesIndex = 1; visibilitiesIndex < visibilities.Length; visibilitiesIndex++) {
        for (int intersectedVisibilityIndex = intersectedVisibilities.Count - 1; intersectedVisibilityIndex >= 0; intersectedVisibilityIndex--) {
          MemberVisibility intersectedVisibility = intersectedVisibilities[intersectedVisibilityIndex];
          bool found = false;
          for (int visibilityIndex = visibilities[visibilitiesIndex].Length - 1; visibilityIndex >= 0; visibilityIndex--)
            if (visibilities[visibilitiesIndex][visibilityIndex] == intersectedVisibility) {
              found = true;
              break;
            }
          if (!found)
            intersectedVisibilities.RemoveAt(intersectedVisibilityIndex);
        }
      }
      return intersectedVisibilities.ToArray();
    }
    MemberVisibility[] IntersectVisibilities(AccessSpecifiedElement[] elements) {
      if (elements == null || elements.Length == 0)
        return null;
      var allVisibilities = new MemberVisibility[elements.Length][];
      for (int i = 0; i < elements.Length; i++)
        allVisibilities[i] = _VisibilityChanger.GetSupportedVisibilities(elements[i]);
      return IntersectVisibilities(allVisibilities);
    }
    /// <summary>
    /// The list is expected to be sorted ascending. A present value moves one step and wraps from
    /// last to first; an absent value jumps to the smallest entry greater than it, or to the first
    /// entry. With [a, b, c]: b gives c, c gives a, and a value between b and c gives c.
    /// </summary>
    MemberVisibility NextVisibility(MemberVisibility current, MemberVisibility[] possibilities) {
      if (possibilities == null)
        throw new ArgumentNullException("possibilities");
      if (possibilities.Length == 0)
        return current;
      if (possibilities.Length == 1)
        return possibilities[0];
      int intVisibility = IndexOfVisibility(current, possibilities);
      if (intVisibility != -1) {
        intVisibility++;
        if (intVisibility == possibilities.Length)
          intVisibility = 0;
      }
      else {
        var newVisibility = MemberVisibility.Unknown;
        for (int index = 0; index < possibilities.Length; index++)
          if (possibilities[index] > current)
            if (possibilities[index] < newVisibility || newVisibility == MemberVisibility.Unknown)
              newVisibility = possibilities[index];
        if (newVisibility == MemberVisibility.Unknown)
          newVisibility = possibilities[0];
        intVisibility = IndexOfVisibility(newVisibility, possibilities);
      }
      return possibilities[intVisibility];
    }
    /// <summary>
    /// The returned array is sorted in place so that cycling follows enum order.
    /// </summary>
    MemberVisibility NextVisibility(AccessSpecifiedElement element) {
      MemberVisibility[] possibilities = _VisibilityChanger.GetSupportedVisibilities(element);
      if (possibilities == null)
        return MemberVisibility.Unknown;
      Array.Sort(possibilities);
      return NextVisibility(element.Visibility, possibilities);
    }
    /// <summary>
    /// The parent property's visibility is added as a valid choice, and an accessor with Unknown
    /// visibility starts from the parent's value. A protected internal parent uses its own comparer
    /// for the ordering.
    /// </summary>
    MemberVisibility NextVisibility(PropertyAccessor accessor) {
      MemberVisibility[] possibilities = accessor.GetValidVisibilities();
      if (possibilities == null || accessor.ParentProperty == null)
        return MemberVisibility.Unknown;
      List<MemberVisibility> visibilities = new List<MemberVisibility>(possibilities);
      visibilities.Add(accessor.ParentProperty.Visibility);
      if (accessor.ParentProperty.Visibility == MemberVisibility.ProtectedInternal)
        visibilities.Sort(new ProtectedInternalPropertyAccessorVisibilityComparer());
      else
        visibilities.Sort();
      MemberVisibility visibility = accessor.Visibility;
      if (visibility == MemberVisibility.Unknown)
        visibility = accessor.ParentProperty.Visibility;
      return NextVisibility(visibility, visibilities.ToArray());
    }
    /// <summary>
    /// Mirrors NextVisibility: with [a, b, c], b gives a, a wraps to c, and a value between a and b
    /// gives a; a value below every entry gives the last one.
    /// </summary>
    MemberVisibility PreviousVisibility(MemberVisibility current, MemberVisibility[] possibilities) {
      if (possibilities == null)
        throw new ArgumentNullException("possibilities");
      if (possibilities.Length == 0)
        return current;
      if (possibilities.Length == 1)
        return possibilities[0];

      int intVisibility = IndexOfVisibility(current, possibilities);
      if (intVisibility != -1) {
        intVisibility--;
        if (intVisibility == -1)
          intVisibility = possibilities.Length - 1;
      }
      else {
        var current2 = MemberVisibility.Unknown;
        for (int index = 0; index < possibilities.Length; index++)
          if (possibilities[index] < current)
            if (possibilities[index] > current2 || current2 == MemberVisibility.Unknown)
              current2 = possibilities[index];
        if (current2 == MemberVisibility.Unknown)
          current2 = possibilities[possibilities.Length - 1];
        intVisibility = IndexOfVisibility(current2, possibilities);
      }
      return possibilities[intVisibility];
    }
    /// <summary>
    /// Sorting in place here too makes Down the exact reverse of Up over the same list.
    /// </summary>
    MemberVisibility PreviousVisibility(AccessSpecifiedElement element) {
      MemberVisibility[] possibilities = _VisibilityChanger.GetSupportedVisibilities(element);
      if (possibilities == null)
        return MemberVisibility.Unknown;
      Array.Sort(possibilities);
      return PreviousVisibility(element.Visibility, possibilities);
    }
    /// <summary>
    /// Builds the same list as the accessor form of NextVisibility, so the two directions cycle
    /// over identical values.
    /// </summary>
    MemberVisibility PreviousVisibility(PropertyAccessor accessor) {
      MemberVisibility[] possibilities = accessor.GetValidVisibilities();
      if (possibilities == null || accessor.ParentProperty == null)
        return MemberVisibility.Unknown;
      List<MemberVisibility> visibilities = new List<MemberVisibility>(possibilities);
      visibilities.Add(accessor.ParentProperty.Visibility);
      if (accessor.ParentProperty.Visibility == MemberVisibility.ProtectedInternal)
        visibilities.Sort(new ProtectedInternalPropertyAccessorVisibilityComparer());
      else
        visibilities.Sort();

      MemberVisibility visibility = accessor.Visibility;
      if (visibility == MemberVisibility.Unknown)
        visibility = accessor.ParentProperty.Visibility;
      return PreviousVisibility(visibility, visibilities.ToArray());
    }
    /// <summary>
    /// The same element lookup used when executing decides availability, so an action is offered
    /// only when there is something to change.
    /// </summary>
    bool GetAvailability() {
      if (!ActiveLanguageSupportsVisibilityChange)
        return false;
      if (CodeRush.Context.Satisfied(@"System\Debug Mode") == ContextResult.No)
        return false;
      DelimiterCapableBlock[] elements = GetElements();
      if (elements == null || elements.Length == 0)
        return false;
      return true;
    }
    /// <summary>
    /// Both the availability check and the command stop here when there is no active language
    /// extension or it reports no visibility support.
    /// </summary>
    bool ActiveLanguageSupportsVisibilityChange { 
      get {
        var extension = CodeRush.Language.ActiveExtension;
        return extension != null && extension.SupportsVisibility;
      }
    }
    #endregion

    /// <summary>
    /// Disposes the designer container only when disposing managed resources, then defers to the
    /// base plug-in.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }
    /// <summary>
    /// Sets up both actions and the hint between the BeginInit and EndInit calls; both actions
    /// share one availability handler and differ only in name, description and Execute handler.
    /// </summary>
    private void InitializeComponent() {
      this.cmdScopeCycleDown = new DevExpress.CodeRush.Core.Action();
      this.cmdScopeCycleUp = new DevExpress.CodeRush.Core.Action();
      this.actVisibilityChange = new ActionHint();
      ((ISupportInitialize)(this.cmdScopeCycleDown)).BeginInit();
      ((ISupportInitialize)(this.cmdScopeCycleUp)).BeginInit();
      ((ISupportInitialize)(this.actVisibilityChange)).BeginInit();
      ((ISupportInitialize)(this)).BeginInit();
      // 
      // cmdScopeCycleDown
      // 
      this.cmdScopeCycleDown.ActionName = "ScopeCycleDown";
      this.cmdScopeCycleDown.CommonMenu = VsCommonBar.None;
      this.cmdScopeCycleDown.Description = "Decreases the visibility (e.g., moving from public to private) of the member at the caret.";
      this.cmdScopeCycleDown.ImageBackColor = System.Drawing.Color.Empty;
      this.cmdScopeCycleDown.ToolbarItem.ButtonIsPressed = false;
      this.cmdScopeCycleDown.ToolbarItem.Image = null;
      this.cmdScopeCycleDown.Execute += new CommandExecuteEventHandler(this.cmdScopeCycleDown_Execute);
      this.cmdScopeCycleDown.CheckAvailability += new CheckActionAvailabilityEventHandler(this.cmdScopeCycle_CheckAvailability);
      // 
      // cmdScopeCycleUp
      // 
      this.cmdScopeCycleUp.ActionName = "ScopeCycleUp";
      this.cmdScopeCycleUp.CommonMenu = VsCommonBar.None;
      this.cmdScopeCycleUp.Description = "Increases the visibility (e.g., moving from private to public) of the member at the caret.";
      this.cmdScopeCycleUp.ImageBackColor = System.Drawing.Color.Empty;
      this.cmdScopeCycleUp.ToolbarItem.ButtonIsPressed = false;
      this.cmdScopeCycleUp.ToolbarItem.Image = null;
      this.cmdScopeCycleUp.Execute += new CommandExecuteEventHandler(this.cmdScopeCycleUp_Execute);
      this.cmdScopeCycleUp.CheckAvailability += new CheckActionAvailabilityEventHandler(this.cmdScopeCycle_CheckAvailability);
      // 
      // actVisibilityChange
      // 
      this.actVisibilityChange.Color = System.Drawing.Color.DarkSalmon;
      this.actVisibilityChange.Distance = 80;
      this.actVisibilityChange.Feature = "Code Creation";
      this.actVisibilityChange.OptionsPath = null;
      this.actVisibilityChange.ResetDisplayCountOnStartup = false;
      this.actVisibilityChange.Text = "Visibility Change";
      ((ISupportInitialize)(this.cmdScopeCycleDown)).EndInit();
      ((ISupportInitialize)(this.cmdScopeCycleUp)).EndInit();
      ((ISupportInitialize)(this.actVisibilityChange)).EndInit();
      ((ISupportInitialize)(this)).EndInit();
    }
  }
}
