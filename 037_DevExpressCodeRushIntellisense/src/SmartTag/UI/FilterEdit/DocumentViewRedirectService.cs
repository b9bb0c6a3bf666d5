/*
 * Lets outside code drive a FilterDocumentView that does not hold real keyboard focus. Typed text
 * and paste go to the view's editing model, key presses are matched against the view's own key
 * bindings, and select-all goes to its selection model. While attached, it watches the view's
 * visibility and enabled state and gives the view virtual focus when it is visible. Each model is
 * looked up on every call through the view's decorated Model chain. None is cached, so with no
 * view or no matching model a call simply returns.
 */
using System;
using System.Windows;
using System.Windows.Input;
using DevExpress.CodeRush.Wpf;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Win32;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.CodeView;
using DevExpress.Xpf.CodeView.Editing;
using DevExpress.Xpf.CodeView.Selection;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI.FilterEdit {
  public class DocumentViewRedirectService : ServiceBase, IDocumentViewRedirectService {

    /// <summary>
    /// Only an enabled view takes focus here; disabling it leaves focus as it is.
    /// </summary>
    void ehIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e) {
      try {
        if(AssociatedObject.IsEnabled)
          FocuseTextBox();
      }
      catch(Exception ex) {
        Log.SendException(ex);
      }
    }
    /// <summary>
    /// Fires both on showing and on hiding; FocuseTextBox itself skips the hidden case.
    /// </summary>
    void ehIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
      try {
        FocuseTextBox();
      }
      catch(Exception ex) {
        Log.SendException(ex);
      }
    }
    /// <summary>
    /// Needs a FilterDocumentView that is visible, and sets virtual focus on it rather than WPF
    /// keyboard focus.
    /// </summary>
    void FocuseTextBox() {
      if(DocumentView != null && AssociatedObject.IsVisible)
        DocumentView.SetVirtualFocus();
    }
    /// <summary>
    /// A gesture matches only when its modifiers equal the modifiers held now, read from Keyboard
    /// rather than from the event, and its key equals the event's virtual key mapped to a WPF Key.
    /// Example: with a Ctrl+A binding, the user holds Ctrl and presses A; the virtual key maps to
    /// Key.A and the modifiers are Control, so it matches.
    /// </summary>
    bool Match(KeyGesture keyGesture, KeyPressedEventArgs ea) {
      if(keyGesture.Modifiers != Keyboard.Modifiers) return false;
      Key key = KeyInterop.KeyFromVirtualKey((int)ea.VirtualKey);
      // A virtual key that maps outside the defined Key range never matches any gesture.
      if(IsDefinedKey(key) == false) return false;
      if(keyGesture.Key != key) return false;
      return true;
    }
    protected override void OnAttached() {
      base.OnAttached();
      if(AssociatedObject != null) {
        AssociatedObject.IsVisibleChanged += ehIsVisibleChanged;
        AssociatedObject.IsEnabledChanged += ehIsEnabledChanged;
      }
    }
    protected override void OnDetaching() {
      if(AssociatedObject != null) {
        AssociatedObject.IsVisibleChanged -= ehIsVisibleChanged;
        AssociatedObject.IsEnabledChanged -= ehIsEnabledChanged;
      }
      base.OnDetaching();
    }
    protected override Type AssociatedType { get { return typeof(FilterDocumentView); } }
    /// <summary>
    /// True only for values from Key.None through Key.OemClear inclusive, so integers cast outside
    /// that range are rejected.
    /// </summary>
    internal static bool IsDefinedKey(Key key) { return Key.None <= key && key <= Key.OemClear; }
    /// <summary>
    /// Virtual, so a subclass can find the selection model another way; returns null when there is
    /// no view or no model.
    /// </summary>
    protected virtual ISelectionViewModel GetSelectionModel() { return DocumentView?.Model?.GetDecorated<ISelectionViewModel>(); }

    /// <summary>
    /// Does nothing when no editing model is decorated onto the view's model.
    /// </summary>
    public void HandleCharTyped(string typedString) {
      IEditingViewModel editingModel = EditingModel;
      if(editingModel == null) return;
      RelayCommandExt.TryExecute(editingModel.Input, typedString);
    }
    /// <summary>
    /// When the model is the concrete EditingViewModel, the clipboard goes in through
    /// InsertLineFromClipboard and the general InsertFromClipboard is not run; any other
    /// IEditingViewModel uses InsertFromClipboard.
    /// </summary>
    public void HandleEditorPaste() {
      if(EditingModel == null) return;
      var internalModel = EditingModel as EditingViewModel;
      if(internalModel != null) {
        RelayCommandExt.TryExecute(internalModel.InsertLineFromClipboard);
        return;
      }
      RelayCommandExt.TryExecute(EditingModel.InsertFromClipboard);
    }
    /// <summary>
    /// Walks the view's input bindings in order and runs only the first KeyBinding whose gesture
    /// matches and whose command can execute with the binding's parameter. It then calls EatKey on
    /// the event. Bindings with no command or no KeyGesture are skipped, and if none runs, the key
    /// is left as it was.
    /// </summary>
    public void Redirect(KeyPressedEventArgs ea) {
      InputBindingCollection collection = DocumentView?.InputBindings;
      if(collection == null) return;
      foreach(InputBinding inputBinding in collection) {
        KeyBinding keyBinding = inputBinding as KeyBinding;
        ICommand command = keyBinding?.Command;
        if(command == null) continue;
        KeyGesture keyGesture = keyBinding?.Gesture as KeyGesture;
        if(keyGesture == null) continue;
        if(Match(keyGesture, ea) == false) continue;
        object parameter = inputBinding.CommandParameter;
        if(command.CanExecute(parameter) == false) continue;
        command.Execute(parameter);
        ea.EatKey();
        return;
      }
    }
    /// <summary>
    /// Null when the service is unattached or attached to anything other than a FilterDocumentView;
    /// every other member builds on this.
    /// </summary>
    public virtual FilterDocumentView DocumentView { get { return AssociatedObject as FilterDocumentView; } }
    public IEditingViewModel EditingModel => DocumentView?.Model?.GetDecorated<IEditingViewModel>();
    /// <summary>
    /// Reports the virtual focus that FocuseTextBox sets.
    /// </summary>
    public bool IsFocused { get { return DocumentView != null && DocumentView.HasVirtualFocus; } }
    /// <summary>
    /// Exceptions from the lookup or from the command are logged, not thrown.
    /// </summary>
    public void SelectAll() {
      try {
        ISelectionViewModel selectionViewModel = GetSelectionModel();
        if(selectionViewModel == null) return;
        ICommand selectAll = selectionViewModel.SelectAll;
        if(selectAll == null) return;
        selectAll.TryExecute();
      }
      catch(Exception ex) {
        Log.SendException(ex);
      }
    }
  }
}
