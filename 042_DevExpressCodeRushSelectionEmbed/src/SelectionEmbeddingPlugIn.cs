/*
 * Registers one CodeRush action, SelectionEmbed, whose required string parameter BlockName names
 * the code block to wrap around the current selection. Running it passes that name to the
 * smart-selection service, and the service's result decides whether the command counts as handled.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Foundation;
using DevExpress.CodeRush.Foundation.Parameters;
using DevExpress.CodeRush.VisualStudio;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.Engine;
using DevExpress.CodeRush.Foundation.Embeddings;
using DevExpress.CodeRush.Foundation.Selection;

namespace DevExpress.CodeRush.Selection.Embeddings {
    public class SelectionEmbeddingPlugIn : StandardPlugIn {
        private System.ComponentModel.IContainer components;
        private DevExpress.CodeRush.Engine.Action acSelectionEmbed;

        public SelectionEmbeddingPlugIn() {
            InitializeComponent();
        }

        [Import]
        ISmartSelectionService SmartSelection { get; set; }

        private void acSelectionEmbed_Execute(DevExpress.CodeRush.Foundation.Actions.ExecuteEventArgs ea) {
            // If the service reports failure, Handled stays false, so the command is not consumed.
            ea.Handled = SmartSelection.EmbedSelection(ea.Action.Parameters["BlockName"].ValueAsStr);
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            Parameter parameter1 = new Parameter(new StringParameterType());
            this.acSelectionEmbed = new DevExpress.CodeRush.Engine.Action(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.acSelectionEmbed)).BeginInit();
            // 
            // acSelectionEmbed
            // 
            this.acSelectionEmbed.ActionName = "SelectionEmbed";
            this.acSelectionEmbed.CommonMenu = null;
            this.acSelectionEmbed.Description = "Expands selected text to the next contiguous selection of code that contains the" +
    " current selection.";
            parameter1.DefaultValue = "";
            parameter1.Description = "The name of the code block to embed. You can create custom code blocks in the Embedd" +
    "ing options page.";
            parameter1.Name = "BlockName";
            parameter1.Optional = false;
            this.acSelectionEmbed.Parameters.Add(parameter1);
            this.acSelectionEmbed.Register = true;
            this.acSelectionEmbed.RegisterInHost = false;
            this.acSelectionEmbed.RegisterMenuButton = false;
            this.acSelectionEmbed.Execute += new DevExpress.CodeRush.Foundation.Actions.CommandExecuteEventHandler(this.acSelectionEmbed_Execute);
            ((System.ComponentModel.ISupportInitialize)(this.acSelectionEmbed)).EndInit();
        }
    }
}
