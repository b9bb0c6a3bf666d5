/*
 * Exports four adornment layer definitions through MEF for document views of "text" content. The
 * background layer sits after the selection and before the text, the main layer sits after
 * intra-text adornments and before the caret, the outlining layer sits after the main layer and
 * before the caret, and the foreground layer sits after the caret.
 */
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;
using System.ComponentModel.Composition;

namespace DevExpress.CodeRush.VisualStudio.Adornments {
    [ContentType("text")]
    [TextViewRole(PredefinedTextViewRoles.Document)]
    class VsAdornmentLayers {
        /// <summary>
        /// These constants must match the Name attributes below character for character, or callers
        /// asking for a layer by constant will not find it.
        /// </summary>
        public const string EditorLayer = "CodeRushLayer";
        public const string EditorForegroundLayer = "CodeRushForegroundLayer";
        public const string EditorBackgroundLayer = "CodeRushBackgroundLayer";
        public const string EditorOutliningLayer = "CodeRushOutlining";
        /// <summary>
        /// Name of the editor's intra-text adornment layer, used here only as an ordering anchor.
        /// </summary>
        const string IntraTextAdornmentLayer = "Intra Text Adornment";

        // this layer is under the text
        [Order(Before = "Inter Line Adornment", After = PredefinedAdornmentLayers.Selection)]
        [Order(Before = PredefinedAdornmentLayers.Text)]
        [TextViewRole(PredefinedTextViewRoles.Document)]
        [Export(typeof(AdornmentLayerDefinition)), Name("CodeRushBackgroundLayer")]
        public AdornmentLayerDefinition EditorBackgroundAdornmentLayer { get; set; }

        // Above everything but carret
        [Order(Before = PredefinedAdornmentLayers.Caret, After = IntraTextAdornmentLayer)]
        [TextViewRole(PredefinedTextViewRoles.Document)]
        [Export(typeof(AdornmentLayerDefinition)), Name("CodeRushLayer")]
        public AdornmentLayerDefinition EditorAdornmentLayer { get; set; }

        //Outlining layer
        [Order(Before = PredefinedAdornmentLayers.Caret, After = "CodeRushLayer")]
        [TextViewRole(PredefinedTextViewRoles.Document)]
        [Export(typeof(AdornmentLayerDefinition)), Name("CodeRushOutlining")]
        public AdornmentLayerDefinition EditorOutliningAdornmentLayer { get; set; }

        // This layer is above the text and carret
        [Order(After = PredefinedAdornmentLayers.Caret)]
        [TextViewRole(PredefinedTextViewRoles.Document)]
        [Export(typeof(AdornmentLayerDefinition)), Name("CodeRushForegroundLayer")]
        public AdornmentLayerDefinition EditorForegroundAdornmentLayer { get; set; }
    }
}
