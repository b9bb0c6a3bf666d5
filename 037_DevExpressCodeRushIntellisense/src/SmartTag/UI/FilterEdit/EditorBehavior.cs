/*
 * Makes a DocumentView editable on top of SelectionBehavior. It wraps the view's model in an
 * editing model and wraps the painter so drawing follows the scroll offsets. It also sends the
 * view's text input to the editing model's Input command. Detaching puts back the model that the
 * editing model decorated, then lets the base unwrap selection.
 */
using System.Windows.Input;
using DevExpress.CodeRush.Wpf;
using DevExpress.Xpf.CodeView;
using DevExpress.Xpf.CodeView.Editing;
using DevExpress.Xpf.CodeView.View;
using DevExpress.Xpf.CodeView.ViewModel;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI.FilterEdit {
  public class EditingBehavior : SelectionBehavior {
    /// <summary>
    /// Reuses an editing model already decorated onto the view's model; otherwise builds a new one
    /// over a scrollable wrapper. Until OnAttached stores it as Model, each read may build another
    /// instance.
    /// </summary>
    public IEditingViewModel EditingModel => AssociatedObject.Model.GetDecorated<IEditingViewModel>() ?? new EditingViewModel(new ScrollableViewModel(AssociatedObject.Model));
    public IEditableDocument Document => EditingModel.EditableDocument;

    void AssociatedObject_TextInput(object sender, TextCompositionEventArgs e) {
      try {
        // Errors from input are caught so a failing command does not escape the event handler.
        EditingModel.Input.TryExecute(e.Text);
      }
      catch { }
    }
    protected override void OnAttached() {
      base.OnAttached();
      // Runs after base.OnAttached, so the new editing model wraps the selection model that the
      // base installed.
      AssociatedObject.Model = EditingModel;
      AssociatedObject.Painter = new ScrollablePainter(AssociatedObject.Painter);
      SelectionModel.ShowCursor = true;
      AssociatedObject.InvalidateVisual();
      AssociatedObject.TextInput += AssociatedObject_TextInput;
    }

    protected override void OnDetaching() {
      AssociatedObject.TextInput -= AssociatedObject_TextInput;
      // Must come before base.OnDetaching, which unwraps its selection model from whatever Model
      // is set at that point.
      AssociatedObject.Model = EditingModel.DecoratedModel;
      base.OnDetaching();
    }
  }

  /// <summary>
  /// Painter decorator that shifts drawing by the negative scroll offsets of the scrollable model
  /// found in the view's model chain.
  /// </summary>
  public class ScrollablePainter : DocumentPainterDecorator {
    public ScrollablePainter(IDocumentPainter painterForDecorate) : base(painterForDecorate) {
    }

    IScrollableViewModel ViewModel { get { return View.Model.Decorator.GetDecorated<IScrollableViewModel>(); } }

    public override void BeforeRender(System.Windows.Media.DrawingContext context, IDocument document) {
      base.BeforeRender(context, document);
      // Example: a HorizontalOffset of 40 and a VerticalOffset of 15 translate the content by
      // (-40, -15). No shift is added when no scrollable model is found.
      if(ViewModel != null)
        Transform.Children.Add(new System.Windows.Media.TranslateTransform(-ViewModel.HorizontalOffset, -ViewModel.VerticalOffset));
    }
  }
}
