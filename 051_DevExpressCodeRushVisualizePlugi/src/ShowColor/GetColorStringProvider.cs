/*
 * A string provider named "GetColor" that takes no parameters: it opens the color dialog and
 * returns the chosen color's ToString text. Every GetString overload ignores its parameters and
 * calls the version that takes only the context.
 */
using System;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.Parameters;
using DevExpress.CodeRush.Foundation.Strings;
using DevExpress.CodeRush.VisualizePlugins.ShowColor.UI;

namespace DevExpress.CodeRush.VisualizePlugins.ShowColor {
    [ExportStringProvider]
    sealed class GetColorStringProvider : IStringProvider {        
        public string Language { get { return String.Empty; } }
        public string Name { get { return "GetColor"; } }

        public ParameterCollection GetParameters() {
            return new ParameterCollection();
        }
        public string GetString(IProviderContext context) {
            ShowColorDialog dialog = new ShowColorDialog();
            ColorDialogResult dr;
            // When the dialog yields no color, null is returned instead of a string.
            if(!dialog.TryGetColor(out dr)) {
                return null;
            }

            return dr.Color.ToString();
        }
        public string GetString(IProviderContext context, ParameterCollection parameters) { return GetString(context); }
        public string GetString(IProviderContext context, string parameters) { return GetString(context); }
    }
}
