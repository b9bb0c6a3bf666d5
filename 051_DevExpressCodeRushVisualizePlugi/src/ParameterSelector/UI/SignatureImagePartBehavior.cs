/*
 * Sizes and reveals a signature image part from the document view that renders it. Attached to a
 * DocumentView, the behavior listens to the view's model. On each property change it copies the
 * line size into the part, but only when the editor font settings apply. It then makes the part
 * and the enclosing ParameterSelectorControl background visible.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeAnalysis.UI;
using System.Windows;
using DevExpress.Xpf.CodeView;
using DevExpress.Xpf.CodeView.View;
using DevExpress.Xpf.CodeView.ViewModel;
using DevExpress.Xpf.Core.Native;
using DevExpress.CodeAnalysis.UI.CodeView;
using DevExpress.Mvvm.UI.Interactivity;

namespace DevExpress.CodeRush.VisualizePlugins.ParameterSelector.UI {
    class SignatureImagePartBehavior : Behavior<DocumentView> {
        protected override void OnAttached() {
            base.OnAttached();

            ((INotifyPropertyChanged)AssociatedObject.Model).PropertyChanged += Model_PropertyChanged;
        }
        protected override void OnDetaching() {
            ((INotifyPropertyChanged)AssociatedObject.Model).PropertyChanged -= Model_PropertyChanged;
            base.OnDetaching();
        }

        /// <summary>
        /// Every check must pass or nothing changes, and the part stays collapsed as its
        /// constructor left it. The DataContext must be a SignatureImagePart, and highlighting must
        /// use both the editor font size and the editor typeface.
        /// </summary>
        private void Model_PropertyChanged(Object sender, PropertyChangedEventArgs e) {
            var viewModel = sender as IDocumentViewModel;
            var service = viewModel?.Decorator?.GetDecorated<ISyntaxHighlightingViewModel>();

            var part = AssociatedObject.DataContext as SignatureImagePart;

            if (part == null || viewModel == null || service == null || service.Services == null ||
                !service.UseVSEditorFontSize || !service.UseVSEditorTypeFace)
                return;

            // Line-start parts keep their own size but are still made visible below. Other parts
            // take the measured line width and corrected height, and the view is re-measured so
            // the new size applies.
            if (!part.IsLineStart) {
                part.Width = viewModel.LinesInfo.Width;
                part.Height = ParamView.CorrectHeight(viewModel.LinesInfo.Height);
                AssociatedObject.InvalidateMeasure();
                AssociatedObject.InvalidateArrange();
            }

            var paramView = LayoutHelper.FindParentObject<ParameterSelectorControl>(AssociatedObject);
            paramView.bgImage.Visibility = Visibility.Visible;
            part.Visibility = System.Windows.Visibility.Visible;
        }
    }
}
