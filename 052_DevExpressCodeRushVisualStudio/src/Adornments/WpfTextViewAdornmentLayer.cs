/*
 * Adornment layer for a CRTextView that uses the collision detectors from the adornment services.
 * It creates a WpfTextViewAdornmentVisualizer and exposes the WPF element of the underlying Visual
 * Studio view.
 */
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.VisualStudio.TextEditor;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.PlatformUI;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Formatting;
using System.Windows;

namespace DevExpress.CodeRush.VisualStudio.Adornments {
    class WpfTextViewAdornmentLayer : AdornmentLayerBase {
        public WpfTextViewAdornmentLayer(IAdornmentServices adornmentService, CRTextView textView, string name) : base(adornmentService.CollisionDetectors, textView, name) { }

        protected override IAdornmentVisualizer CreateVisualizer() {
            // No view means no visualizer; otherwise TextView is cast to CRTextView, so a view of
            // another type throws here.
            if (TextView == null) return null;
            return new WpfTextViewAdornmentVisualizer((CRTextView)TextView, Name);
        }

        protected override System.Windows.FrameworkElement VisualElement {
            // Returns null when there is no view or it has no Visual Studio WPF text view.
            get { return ((CRTextView)TextView)?.VisualStudioWpfTextView?.VisualElement; }
        }
    }
}
