/*
 * Picks item templates for signature parts: items that are not a SignatureImagePart and line-start
 * parts get EmptyTemplate, and all other parts get CodeTemplate.
 */
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.CodeRush.VisualizePlugins.ParameterSelector {
    public class PartTemplateSelector : DataTemplateSelector {
        public DataTemplate EmptyTemplate { get; set; }
        public DataTemplate CodeTemplate { get; set; }
        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            if (!(item is SignatureImagePart p)) return EmptyTemplate;
            return p.IsLineStart ? EmptyTemplate : CodeTemplate;
        }

    }

}
