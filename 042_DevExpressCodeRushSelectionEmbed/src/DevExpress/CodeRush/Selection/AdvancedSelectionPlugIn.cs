/*
 * Connects the smart-selection service to Visual Studio editor events and to six CodeRush actions.
 * InitializePlugIn subscribes four handlers and FinalizePlugIn removes the same four, so the two
 * must stay paired. Each registered document's text buffer gets a change handler, so any edit
 * clears the multi-select list for that file. Caret moves reset the selection state, and each host
 * command is first offered to the service, which may cancel it. The action handlers only forward
 * to the service.
 */
namespace DevExpress.CodeRush.Selection {
    using DevExpress.CodeRush.Engine;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using DevExpress.CodeRush.Foundation;
    using DevExpress.CodeRush.Foundation.Actions;
    using DevExpress.CodeRush.TextEditor;
    using DevExpress.CodeRush.TextEditor.Events;
    using DevExpress.CodeRush.TextEditor.Options;
    using DevExpress.CodeRush.VisualStudio;
    using DevExpress.CodeRush.Foundation.Selection;

    public class AdvancedSelectionPlugIn: StandardPlugIn {
        /// <summary>
        /// Owns the six actions created in InitializeComponent, so Dispose releases them all
        /// together.
        /// </summary>
        private IContainer components;
        private Action actCamelCaseDeleteLeft;
        private Action actCamelCaseDeleteRight;
        private Action actMultiSelectAdd;
        private Action actMultiSelectClear;
        private Action actMultiSelectRedo;
        private Action actMultiSelectUndo;

        public AdvancedSelectionPlugIn() {
            InitializeComponent();
        }
        [Import]
        private ISmartSelectionService Service { get; set; }
        [Import]
        private IVSEvents VSEvents { get; set; }
        [Import]
        public ITextDocumentServices TextDocuments { get; set; }
        public override void InitializePlugIn() {
            // The unregister handler is attached first, but both only add or remove the same
            // buffer handler.
            TextDocuments.TextDocumentUnregistered += TextDocuments_TextDocumentUnregistered;
            TextDocuments.TextDocumentRegistered += TextDocuments_TextDocumentRegistered;
            VSEvents.CommandExecuting += VSEvents_CommandExecuting;
            VSEvents.CaretPositionChanged += VSEvents_CaretPositionChanged;
        }

        void TextDocuments_TextDocumentRegistered(object sender, TextDocumentEventArgs e)
        {
            // Subscribing per buffer is what lets an edit in any open document reach
            // TextBuffer_Changed.
            e.TextDocument.TextBuffer.Changed += TextBuffer_Changed;
        }

        void TextDocuments_TextDocumentUnregistered(object sender, TextDocumentEventArgs e)
        {
            // Detaching here keeps a closed document's buffer from holding a reference to this
            // plug-in.
            e.TextDocument.TextBuffer.Changed -= TextBuffer_Changed;
        }

        void TextBuffer_Changed(object sender, TextBufferChangedEventArgs e)
        {
            ITextBuffer textBuffer = sender as ITextBuffer;
            if (textBuffer == null) return;
            Microsoft.VisualStudio.Text.ITextDocument textDocument;
            // Buffers with no associated text document, which have no file path, are skipped.
            if (!textBuffer.Properties.TryGetProperty(typeof(Microsoft.VisualStudio.Text.ITextDocument), out textDocument)) return;
            // Any buffer edit invalidates stored selections for that file, because their offsets
            // may have shifted.
            Service.MultiSelectClear(textDocument.FilePath);
        }

        private void VSEvents_CaretPositionChanged(CaretEventArgs ea) {
            // Any caret move ends the current selection sequence held by the service.
            Service.ResetSelectionState();
        }

        public override void FinalizePlugIn() {
            TextDocuments.TextDocumentUnregistered -= TextDocuments_TextDocumentUnregistered;
            TextDocuments.TextDocumentRegistered -= TextDocuments_TextDocumentRegistered;
            VSEvents.CommandExecuting -= VSEvents_CommandExecuting;
            VSEvents.CaretPositionChanged -= VSEvents_CaretPositionChanged;
        }

        void actCamelCaseDeleteLeft_Execute(ExecuteEventArgs ea) {
            Service.CamelCaseDeleteLeft();
        }

        void actCamelCaseDeleteRight_Execute(ExecuteEventArgs ea) {
            Service.CamelCaseDeleteRight();
        }

        private void actMultiSelectAdd_Execute(ExecuteEventArgs ea) {
            Service.MultiSelectAdd();
            // Marking the event handled stops other handlers from also processing the command.
            ea.Handled = true;
        }

        private void actMultiSelectClear_Execute(ExecuteEventArgs ea) {
            // Unlike the buffer-change path, this overload takes no file path.
            Service.MultiSelectClear();
            ea.Handled = true;
        }
        private void actMultiSelectRedo_Execute(ExecuteEventArgs ea) {
            Service.MultiSelectRedo();
        }

        private void actMultiSelectUndo_Execute(ExecuteEventArgs ea) {
            Service.MultiSelectUndo();
        }

        void VSEvents_CommandExecuting(object sender, CommandExecutingEventArgs ea) {
            bool cancelDefault;
            bool cancelEvent;
            // The service decides, from the command name alone, whether to suppress the default
            // command, the event, or both.
            Service.ProcessCommandExecuting(ea.CommandName, out cancelDefault, out cancelEvent);
            // CancelDefault is only ever raised here, never lowered, so a cancel set earlier by
            // another handler survives; CancelEvent is always overwritten.
            if(cancelDefault)
                ea.CancelDefault = cancelDefault;
            ea.CancelEvent = cancelEvent;
        }

        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.actCamelCaseDeleteLeft = new DevExpress.CodeRush.Engine.Action(this.components);
            this.actCamelCaseDeleteRight = new DevExpress.CodeRush.Engine.Action(this.components);
            this.actMultiSelectAdd = new DevExpress.CodeRush.Engine.Action(this.components);
            this.actMultiSelectClear = new DevExpress.CodeRush.Engine.Action(this.components);
            this.actMultiSelectRedo = new DevExpress.CodeRush.Engine.Action(this.components);
            this.actMultiSelectUndo = new DevExpress.CodeRush.Engine.Action(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.actCamelCaseDeleteLeft)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actCamelCaseDeleteRight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actMultiSelectAdd)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actMultiSelectClear)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actMultiSelectRedo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actMultiSelectUndo)).BeginInit();
            // 
            // actCamelCaseDeleteLeft
            // 
            this.actCamelCaseDeleteLeft.ActionName = "CamelCaseDeleteLeft";
            this.actCamelCaseDeleteLeft.CommonMenu = null;
            this.actCamelCaseDeleteLeft.Description = "Deletes the camel-case word to the left of the caret.";
            this.actCamelCaseDeleteLeft.Register = true;
            this.actCamelCaseDeleteLeft.RegisterMenuButton = false;
            this.actCamelCaseDeleteLeft.Execute += new DevExpress.CodeRush.Foundation.Actions.CommandExecuteEventHandler(this.actCamelCaseDeleteLeft_Execute);
            // 
            // actCamelCaseDeleteRight
            // 
            this.actCamelCaseDeleteRight.ActionName = "CamelCaseDeleteRight";
            this.actCamelCaseDeleteRight.CommonMenu = null;
            this.actCamelCaseDeleteRight.Description = "Deletes the camel-case word to the right of the caret.";
            this.actCamelCaseDeleteRight.Register = true;
            this.actCamelCaseDeleteRight.RegisterMenuButton = false;
            this.actCamelCaseDeleteRight.Execute += new DevExpress.CodeRush.Foundation.Actions.CommandExecuteEventHandler(this.actCamelCaseDeleteRight_Execute);
            // 
            // actMultiSelectAdd
            // 
            this.actMultiSelectAdd.ActionName = "MultiSelectAdd";
            this.actMultiSelectAdd.CommonMenu = null;
            this.actMultiSelectAdd.Description = "Adds the current selection to the multi-select list.";
            this.actMultiSelectAdd.Register = true;
            this.actMultiSelectAdd.RegisterInHost = true;
            this.actMultiSelectAdd.RegisterMenuButton = false;
            this.actMultiSelectAdd.SyncHostShortcut = true;
            this.actMultiSelectAdd.Execute += new DevExpress.CodeRush.Foundation.Actions.CommandExecuteEventHandler(this.actMultiSelectAdd_Execute);
            // 
            // actMultiSelectClear
            // 
            this.actMultiSelectClear.ActionName = "MultiSelectClear";
            this.actMultiSelectClear.CommonMenu = null;
            this.actMultiSelectClear.Description = "Clears the multi-select list for the active view.";
            this.actMultiSelectClear.Register = true;
            this.actMultiSelectClear.RegisterInHost = true;
            this.actMultiSelectClear.RegisterMenuButton = false;
            this.actMultiSelectClear.SyncHostShortcut = true;
            this.actMultiSelectClear.Execute += new DevExpress.CodeRush.Foundation.Actions.CommandExecuteEventHandler(this.actMultiSelectClear_Execute);
            // 
            // actMultiSelectRedo
            // 
            this.actMultiSelectRedo.ActionName = "MultiSelectRedo";
            this.actMultiSelectRedo.CommonMenu = null;
            this.actMultiSelectRedo.Description = "Adds the most recently-undone (removed) selection back to the multi-select list." +
    "";
            this.actMultiSelectRedo.Register = true;
            this.actMultiSelectRedo.RegisterMenuButton = false;
            this.actMultiSelectRedo.Execute += new DevExpress.CodeRush.Foundation.Actions.CommandExecuteEventHandler(this.actMultiSelectRedo_Execute);
            // 
            // actMultiSelectUndo
            // 
            this.actMultiSelectUndo.ActionName = "MultiSelectUndo";
            this.actMultiSelectUndo.CommonMenu = null;
            this.actMultiSelectUndo.Description = "Removes the most recently-added selection from the multi-select list.";
            this.actMultiSelectUndo.Register = true;
            this.actMultiSelectUndo.RegisterMenuButton = false;
            this.actMultiSelectUndo.Execute += new DevExpress.CodeRush.Foundation.Actions.CommandExecuteEventHandler(this.actMultiSelectUndo_Execute);
            ((System.ComponentModel.ISupportInitialize)(this.actCamelCaseDeleteLeft)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actCamelCaseDeleteRight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actMultiSelectAdd)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actMultiSelectClear)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actMultiSelectRedo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actMultiSelectUndo)).EndInit();

        }
    }
}
