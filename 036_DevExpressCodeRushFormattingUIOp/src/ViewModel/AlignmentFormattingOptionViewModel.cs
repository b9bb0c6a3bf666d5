/*
 * Edits one alignment setting: a kind chosen from a fixed list, plus an indent. Changes to
 * Selected, to the Indent view model or to Indent's value all lead to Changed. Changed reports the
 * kind and the indent as a tuple to the callback supplied at construction.
 */
using DevExpress.CodeRush.Formatting.Core;
using DevExpress.Mvvm;

namespace DevExpress.CodeRush.Formatting.UI.Options.ViewModel {
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;

  public sealed class AlignmentFormattingOptionViewModel : ViewModelBase {
    Action<Tuple<AlignKind, int>> changedCallback;
    public AlignmentFormattingOptionViewModel(IEnumerable<AlignKind> possibleKinds, Tuple<AlignKind, int> align, Action<Tuple<AlignKind, int>> changedCallback) {
      this.changedCallback = changedCallback;
      Options = new ObservableCollection<AlignKind>();
      foreach(var kind in possibleKinds)
        Options.Add(kind);
      // Built before Selected is set. Indent's own constructor can fire Changed while this
      // property is still null.
      Indent = new IntegerValueFormattingOptionViewModel("Indent:", align.Item2, (v) => Changed());
      // If align.Item1 is not among possibleKinds, FirstOrDefault yields default(AlignKind)
      // instead of failing.
      Selected = Options.FirstOrDefault(opt => opt == align.Item1);
      MinWidth = 0;
    }
    public ObservableCollection<AlignKind> Options { get { return GetProperty(() => Options); } set { SetProperty(() => Options, value); } }
    public AlignKind Selected { get { return GetProperty(()=>Selected); } set { SetProperty(()=>Selected, value, Changed); } }

    void Changed() {
      // Indent is null only while the constructor is still creating it, so the indent falls back
      // to 0 then.
      var indent = Indent == null ? 0 : Indent.Value;
      this.changedCallback(Tuple.Create(this.Selected, indent));
    }
    
    public IntegerValueFormattingOptionViewModel Indent { get { return GetProperty(()=>Indent); } set { SetProperty(()=>Indent, value, Changed); } }
    public int MinWidth { get { return GetProperty(()=>MinWidth); } set { SetProperty(()=>MinWidth, value); } }
  }
}
