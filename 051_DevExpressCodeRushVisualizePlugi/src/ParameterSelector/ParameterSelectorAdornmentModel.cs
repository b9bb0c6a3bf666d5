/*
 * Describes a line-aligned editor adornment that shows the parameter selector. The constructor
 * builds a SignatureImageMarking from the provider and option services, and CreateVisualElement
 * wraps this model in a ParameterSelectorControl. The placement properties put it at the top left,
 * reserve space in the line geometry, and drop it when its position is removed.
 */
using DevExpress.CodeAnalysis.ParameterSelector;
using DevExpress.CodeAnalysis.UI.CodeView;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.TextEditor;
using System.Windows;

namespace DevExpress.CodeRush.VisualizePlugins.ParameterSelector {
    public class ParameterSelectorAdornmentModel : IDocumentAdornmentModel, IAlignedWithLine {
        public ParameterSelectorAdornmentModel(string featureName, ISignatureMarkingProvider locationProvider, ISyntaxViewOptionServices optionServices) {
            Feature = featureName;
            // Built once here, so every control that CreateVisualElement creates for this model
            // shares the same marking.
            Marking = locationProvider.Build(optionServices);
        }
        public FrameworkElement CreateVisualElement(ITextView wpfView, TextViewAdornment viewAdornment) {
            return new ParameterSelectorControl(this);
        }
        public virtual TextLineGeometryKind Geometry {
            get { return TextLineGeometryKind.SpaceReserve; }
        }
        public virtual VerticalAlignment VerticalAlignment {
            get { return VerticalAlignment.Top; }
        }
        public virtual HorizontalAlignment HorizontalAlignment {
            get { return HorizontalAlignment.Left; }
        }
        public virtual bool KeepOnPositionRemoved {
            get { return false; }
        }
        public string Feature { get; }
        public SignatureImageMarking Marking { get; }
    }
}
