/*
 * Chooses a color searcher from a language name and collects colors from every provider that
 * searcher supplies. GetAllColors passes one span, the document and its project name to each
 * provider in turn and merges the non-null results into a single read-only list, in provider
 * order.
 */
using System.Collections.Generic;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.VisualizePlugins.ShowColor {
    using DevExpress.CodeAnalysis;
    using DevExpress.CodeRush.Platform;
    using Microsoft.CodeAnalysis.Text;
    using Microsoft.CodeAnalysis.CSharp;

    using DevExpress.CodeRush.VisualizePlugins.ShowColor.CSharp;
    using DevExpress.CodeRush.VisualizePlugins.ShowColor.VisualBasic;
    using DevExpress.CodeRush.VisualizePlugins.ShowColor.Xaml;
    using System.Collections.Immutable;

    public abstract class ColorSearcher {
        abstract internal ColorProvider[] GetProviders();
        /// <summary>
        /// The match is exact on "C#", "Visual Basic" and "XAML"; any other name gives null, which
        /// callers test for.
        /// </summary>
        public static ColorSearcher GetColorSearcher(string languageName) {
            switch(languageName) {
                case "C#":
                    return new CSColorSearcher();
                case "Visual Basic":
                    return new VBColorSearcher();
                case "XAML":
                    return new XamlColorSearcher();
            }
            return null;
        }
        
        internal IReadOnlyList<ColorInfo> GetAllColors(ITextDocument textDocument, TextSpan span = default(TextSpan)) {
            ColorProvider[] providers = GetProviders();
            var colors = new List<ColorInfo>();
            // The read-only wrapper is made up front so that the early return and the normal
            // return hand back the same kind of result.
            var readOnlyColors = colors.AsReadOnly();

            int documentLength = textDocument.TextBuffer.Length;
            // An empty document or a missing provider array gives an empty list without calling
            // any provider.
            if(providers == null || documentLength == 0) {
                return readOnlyColors;
            }
            // The project name is null when the document belongs to no project.
            string projectName = textDocument.GetProject()?.Name;
            TextSpan textSpan = span;
            // The default span (start 0, length 0) means the whole document: for a document of 500
            // characters the search covers 0 to 500.
            if(span == default(TextSpan)) {
                textSpan = new TextSpan(0, documentLength);
            }

            for(int i = 0; i < providers.Length; i++) {
                foreach(ColorInfo colorInfo in providers[i].GetColors(textSpan, textDocument, projectName)) {
                    if(colorInfo == null) {
                        continue;
                    }
                    colors.Add(colorInfo);
                }
            }
           return readOnlyColors;
        }
    }
}
