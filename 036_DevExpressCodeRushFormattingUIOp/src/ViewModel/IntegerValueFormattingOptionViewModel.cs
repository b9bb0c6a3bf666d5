/*
 * Holds a labelled integer. Whenever SetProperty accepts a new Value, the callback receives this
 * view model, even for the assignment in the constructor, so the callback field must be set first.
 */
using DevExpress.Mvvm;

namespace DevExpress.CodeRush.Formatting.UI.Options.ViewModel {
  using System;
  public class IntegerValueFormattingOptionViewModel : ViewModelBase {
    Action<object> changedCallback;
    public IntegerValueFormattingOptionViewModel(String name, int value, Action<object> changedCallback) {
      this.changedCallback = changedCallback;
      Name = name;
      Value = value;
    }
    public String Name { get; }
    public int Value { get { return GetProperty(() => Value); } set { SetProperty(() => Value, value, () => changedCallback(this)); } }
  }
}
