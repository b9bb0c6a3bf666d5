/*
 * Shared base for the issue formats: it paints the foreground in the given color through a solid
 * brush and stops users from customizing the background.
 */
using System.Windows.Media;
using Microsoft.VisualStudio.Text.Classification;

namespace DevExpress.ZenmeRix.MefComponents
{
    internal class IssueFormatDefinition : ClassificationFormatDefinition
    {
        public IssueFormatDefinition(Color color, string displayName)
        {
            this.DisplayName = displayName;
            ForegroundColor = color;
            ForegroundBrush = new SolidColorBrush(color);
            BackgroundCustomizable = false;
        }
    }
}
