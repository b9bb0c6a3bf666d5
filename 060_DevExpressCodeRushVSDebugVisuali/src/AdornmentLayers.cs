/*
 * Declares four editor adornment layers for document text views and exports them through MEF. Each
 * layer is placed by name relative to the caret, the text and other layers, so the editor stacks
 * them in a fixed order. The fields are never assigned (warning 649 is disabled); only their
 * attributes matter.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;

namespace DevExpress.CodeRush.VSDebugVisualizer {
    public class AdornmentLayers {
#pragma warning disable 649
        /// <summary>
        /// Named in the code background layer's Order attribute, which places that layer below the
        /// "BlockStructure" layer.
        /// </summary>
        private const string BlockStructureAdornmentLayerName = "BlockStructure";

        /// <summary>
        /// After the caret, so editor values are drawn above the caret.
        /// </summary>
        [Export(typeof(AdornmentLayerDefinition))]
        [Name("DV - Editor Values")]
        [Order(After = PredefinedAdornmentLayers.Caret)]
        [TextViewRole(PredefinedTextViewRoles.Document)]
        public AdornmentLayerDefinition editorValueLayer;

        /// <summary>
        /// Sits between "CodeRushOutlining" and the caret; the code border layer orders itself
        /// after this one.
        /// </summary>
        [Export(typeof(AdornmentLayerDefinition))]
        [Name("DV - Editor Values Background")]
        [Order(Before = PredefinedAdornmentLayers.Caret, After = "CodeRushOutlining")]
        [TextViewRole(PredefinedTextViewRoles.Document)]
        public AdornmentLayerDefinition editorValueBackgroundLayer;

        /// <summary>
        /// The two Order attributes combine, placing the border above Text and above the
        /// editor-values background but still below the caret.
        /// </summary>
        [Export(typeof(AdornmentLayerDefinition))]
        [Name("DV - Code Border")]
        [Order(Before = PredefinedAdornmentLayers.Caret, After = "Text")]
        [Order(After = "DV - Editor Values Background")]
        [TextViewRole(PredefinedTextViewRoles.Document)]
        public AdornmentLayerDefinition codeBorderLayer;

        /// <summary>
        /// Stays below Text, inter-line adornments and block structure but above the selection
        /// highlight, so its fill appears behind the characters.
        /// </summary>
        [Export(typeof(AdornmentLayerDefinition))]
        [Name("DV - Code Background")]
        [Order(Before = "Inter Line Adornment", After = "SelectionAndProvisionHighlight")]
#pragma warning disable CA2243 // Attribute string literals should parse correctly
        [Order(Before = @"Text")]
#pragma warning restore CA2243 // Attribute string literals should parse correctly
        [Order(Before = BlockStructureAdornmentLayerName)]
        [TextViewRole(PredefinedTextViewRoles.Document)]
        public AdornmentLayerDefinition codeBackgroundLayer;
    }
}
