/*
 * Adds mouse text selection to a DocumentView. On attach it swaps in decorated versions of the
 * view's options, painter and model: a selection color map over the saved format map, a
 * SelectionPainter over the current painter, and a SelectionViewModel over the current model. On
 * detach it restores each one. Mouse down starts, extends or selects by token or line, depending
 * on Shift and the click count. Mouse move extends the selection, and mouse up ends it and
 * releases capture. The cursor shape follows the model's HasCursor flag.
 */
using System;
using System.Windows;
using System.Windows.Input;
using DevExpress.CodeRush.Wpf;
using System.Windows.Media;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.Mvvm.UI;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.CodeView;
using DevExpress.Xpf.CodeView.ColorMaps;
using DevExpress.Xpf.CodeView.Selection;
using DevExpress.Xpf.CodeView.View;
using DevExpress.Xpf.CodeView.ViewModel;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI.FilterEdit {
  public class SelectionBehavior : Behavior<DocumentView> {
    /// <summary>
    /// Created on the first read of Painter and kept, so OnDetaching can reach the painter it
    /// wrapped.
    /// </summary>
    SelectionPainter painter;
    /// <summary>
    /// The options in place before attaching; OnDetaching puts them back.
    /// </summary>
    IDocumentOptions savedOptions;

    public SelectionPainter Painter {
      get {
        if(painter == null)
          painter = new SelectionPainter(AssociatedObject.Painter);
        return painter;
      }
    }

    /// <summary>
    /// Reuses a selection model already decorated into the view's model chain, or else wraps the
    /// current model in a new one. Until OnAttached assigns it as Model, each read may build
    /// another instance.
    /// </summary>
    public ISelectionViewModel SelectionModel {
      get {
        ISelectionViewModel decorated = AssociatedObject.Model.GetDecorated<ISelectionViewModel>();
        if(decorated == null)
          decorated = new SelectionViewModel(AssociatedObject.Model);
        return decorated;
      }
    }

    void SetCursor() {
      AssociatedObject.Cursor = SelectionModel.HasCursor ? Cursors.IBeam : Cursors.Arrow;
    }

    /// <summary>
    /// The cursor flags are set first, even for clicks outside the view's bounds, which then return
    /// without marking the event handled.
    /// </summary>
    void AssociatedObject_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
      try {
        SelectionModel.HasCursor = true;
        SelectionModel.ShowCursor = true;
        Point position = e.GetPosition(AssociatedObject);
        Rect rect = new Rect(0.0d, 0.0d, AssociatedObject.ActualWidth, AssociatedObject.ActualHeight);
        if(!rect.Contains(position)) return;
        int num = AssociatedObject.GetPosition(position, false);
        // Shift-click restarts at the current selection start and extends to the clicked position,
        // whatever the click count. Example: with a selection start of 5, a shift-click at 20 runs
        // StartSelection(5) and then ExpandSelection(20).
        if(Keyboard.Modifiers.HasFlag(ModifierKeys.Shift)) {
          SelectionModel.StartSelection.TryExecute(SelectionModel.SelectionStart);
          SelectionModel.ExpandSelection.TryExecute(num);
        }
        else if(e.ClickCount == 1) {
          // Capturing the mouse keeps MouseMove and MouseLeftButtonUp arriving while the user
          // drags outside the view.
          SelectionModel.StartSelection.TryExecute(num);
          AssociatedObject.CaptureMouse();
        }
        else if(e.ClickCount == 2) {
          SelectionModel.SelectToken.TryExecute(num);
        }
        else if(e.ClickCount == 3) {
          // A click count above three selects nothing but still marks the event handled.
          SelectionModel.SelectLine.TryExecute(num);
        }
        e.Handled = true;
      }
      catch { }
    }
    /// <summary>
    /// No button check is made here; every move passes its position to ExpandSelection.
    /// </summary>
    void AssociatedObject_MouseMove(object sender, MouseEventArgs e) {
      try {
        Point position = e.GetPosition(AssociatedObject);
        int num = AssociatedObject.GetPosition(position, false);
        SelectionModel.ExpandSelection.TryExecute(num);
      }
      catch { }
    }
    void AssociatedObject_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
      try {
        Point position = e.GetPosition(AssociatedObject);
        Rect rect = new Rect(0.0d, 0.0d, AssociatedObject.ActualWidth, AssociatedObject.ActualHeight);
        int position1 = AssociatedObject.GetPosition(position, false);
        // A drag that ends outside the view still ends the selection; only the event stays unhandled.
        SelectionModel.EndSelection.TryExecute(position1);
        if(!rect.Contains(position)) return;
        e.Handled = true;
      } catch {
      } finally {
        // Released in finally so a failing EndSelection does not leave the mouse captured.
        AssociatedObject.ReleaseMouseCapture();
      }
    }
    void SelectionModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
      try {
        // Only HasCursor changes update the cursor shape.
        if(e.PropertyName == SelectionViewModel.nameofHasCursor)
          SetCursor();
      }
      catch { }
    }
    protected override void OnAttached() {
      base.OnAttached();
      AssociatedObject.Focusable = true;
      savedOptions = AssociatedObject.Options;
      // The new options carry only the selection color map, built over the saved format map; no
      // other setting is copied from savedOptions.
      AssociatedObject.Options = new DocumentViewOptions() { FormatMap = new SelectionColorMap(savedOptions.FormatMap) };
      AssociatedObject.PropertyChanged += ehAssociatedObjectPropertyChanged;
      // Painter first, then Model: each wraps whatever the view held before this point.
      AssociatedObject.Painter = Painter;
      AssociatedObject.Model = SelectionModel;
      SelectionModel.PropertyChanged += SelectionModel_PropertyChanged;
      SetCursor();
      AssociatedObject.MouseLeftButtonDown += AssociatedObject_MouseLeftButtonDown;
      AssociatedObject.MouseLeftButtonUp += AssociatedObject_MouseLeftButtonUp;
      AssociatedObject.MouseMove += AssociatedObject_MouseMove;
    }
    void ehAssociatedObjectPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
      try {
        // A Foreground change invalidates formatting so the text is formatted again with the new
        // brush.
        if(e.PropertyName == "Foreground")
          AssociatedObject.InvalidateFormat();
      }
      catch(Exception ex) {
        Log.SendException(ex);
      }
    }

    /// <summary>
    /// Restores the saved options, then the model and painter that lie under the decorators, then
    /// drops every handler.
    /// </summary>
    protected override void OnDetaching() {
      AssociatedObject.Options = savedOptions;
      SelectionModel.PropertyChanged -= SelectionModel_PropertyChanged;
      AssociatedObject.Model = SelectionModel.DecoratedModel;
      AssociatedObject.Painter = Painter.DecoratedPainter;
      AssociatedObject.PropertyChanged -= ehAssociatedObjectPropertyChanged;
      AssociatedObject.MouseLeftButtonDown -= AssociatedObject_MouseLeftButtonDown;
      AssociatedObject.MouseLeftButtonUp -= AssociatedObject_MouseLeftButtonUp;
      AssociatedObject.MouseMove -= AssociatedObject_MouseMove;
      base.OnDetaching();
    }
  }

  /// <summary>
  /// Provides color for the formatting data items to simulate the selecting behavior.
  /// </summary>
  class SelectionColorDarkMap : SelectionColorMapBase {
    /// <summary>
    /// Background for selected text in this map: RGB 38, 79, 120.
    /// </summary>
    public override Color SelectedBackground => Color.FromRgb(38, 79, 120);
    public SelectionColorDarkMap(IColorFormatMap map) : base(map) { }
  }
  class SelectionColorLightMap : SelectionColorMapBase {
    /// <summary>
    /// Background for selected text in this map: RGB 173, 214, 255.
    /// </summary>
    public override Color SelectedBackground => Color.FromRgb(173, 214, 255);
    public SelectionColorLightMap(IColorFormatMap map) : base(map) { }
  }
}
