/*
 * Holds the objects kept for one text view: named adornment holders and visualizers, all of the
 * view's adornments, its adornment map, and handling of mouse-down in the editor.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.TextEditor;
using Microsoft.VisualStudio.Text.Adornments;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Tagging;

namespace DevExpress.CodeRush.VisualStudio
{
    internal interface ITextViewObjects
    {
        /// <summary>
        /// Holders and visualizers are looked up by name.
        /// </summary>
        IAdornmentsHolder GetAdornmentsHolder(string name);
        IAdornmentVisualizer GetAdornmentsVisualizer(string name);
        IEnumerable<TextViewAdornment> GetAllAdornments();
        void ProcessMouseDown(EditorMouseEventArgs e);
        DevExpress.CodeRush.TextEditor.ITextView TextView { get; }
        TextViewAdornmentMap AdornmentMap { get; }
    }
}
