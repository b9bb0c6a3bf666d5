/*
 * Gives access to the active editor through the Visual Studio automation model: whether it has
 * focus, which text window is active, whether edits are allowed while debugging, and how to
 * activate a document's code window. EditPointReference is a text reference fixed at a single
 * point that also carries an automation EditPoint.
 */
namespace DevExpress.CodeRush.Core {
    using EnvDTE;
    using System;
    using DevExpress.CodeRush.Diagnostics.Core;
    using DevExpress.CodeRush.StructuralParser;
    using Microsoft.VisualStudio.Shell.Interop;
    using DevExpress.ZenmeRix.Interop;
    
    public sealed class EditorServices : Service {
        internal EditorServices() : base() { }
		protected internal override string Name {
			get { return "Editor"; }
		}
        /// <summary>
        /// Allows edits whenever the answer cannot be determined: no active document, no debugger
        /// service, a failed mode query, or an exception. XAML documents are blocked outside design
        /// mode, and a read-only buffer is blocked in run mode; design and break modes otherwise
        /// allow edits.
        /// </summary>
        bool GetAllowEditsWhileDebugging() {
            try {
                DevExpress.ZenmeRix.TextBuffers.ITextBuffer activeSurface = CodeRush.Documents.ActiveTextDocument;
                if (activeSurface == null)
                    return true;
                IVsDebugger debugger = VisualStudioServices.VsShellDebugger;
                if (debugger == null)
                    return true;
                // GetMode fills a one-element array with the current debugger mode.
                DBGMODE[] debugMode = new DBGMODE[1];
                if (!DevExpress.ZenmeRix.Win32.HResult.Succeeded(debugger.GetMode(debugMode)))
                    return true;
                if (debugMode[0] != DBGMODE.DBGMODE_Design && CodeRush.Language.IsXAML)
                    return false;
                return debugMode[0] != DBGMODE.DBGMODE_Run || !activeSurface.IsReadOnly;
            }
            catch (Exception ex) {
                Log.SendException(ex);
            }
            return true;
        }

        public bool HasFocus {
            get {
                // Menus and modal dialogs take input away from the text view even while the view
                // reports focus.
                if (CodeRush.IDE.IsMenuActive || CodeRush.IDE.IsSysMenuActive || CodeRush.IDE.IsModal)
                    return false;
                TextView activeTextView = CodeRush.TextViews.Active;
                if (activeTextView == null)
                    return false;
                return activeTextView.IsFocused;
            }
        }

        public EnvDTE.TextWindow Active {
            get {
                EnvDTE.Window activeWindow = CodeRush.Windows.Active;
                // Null when the active window is not a text window, such as a tool window.
                if (activeWindow != null && activeWindow.Object is EnvDTE.TextWindow)
                    return (EnvDTE.TextWindow)activeWindow.Object;
                return null;
            }
        }

        public bool IncrementalSearchActive {
            get { return CodeRush.IncrementalSearchMonitor.Active; }
        }

        public void ToggleCodeAndDesignerViews() {
            CodeRush.Designer.ToggleCodeAndDesignerViews();
        }

        /// <summary>
        /// The Document overloads unwrap the automation document, and the overloads without
        /// forceOpen pass true.
        /// </summary>
        public bool Activate(Document doc) {
            return Activate(doc.DocumentObject);
        }

        public bool Activate(EnvDTE.Document doc) {
            return Activate(doc, true);
        }

        public bool Activate(Document doc, bool forceOpen) {
            return Activate(doc.DocumentObject, forceOpen);
        }

        /// <summary>
        /// Returns true only when an existing code window was activated; when forceOpen opens the
        /// file as code instead, the result is still false. A document whose Windows collection
        /// throws is logged and treated as having no windows.
        /// </summary>
        public bool Activate(EnvDTE.Document doc, bool forceOpen) {
            if (doc == null)
                return false;
            EnvDTE.Windows windows = null;
            try {
                windows = doc.Windows;
            } catch (Exception ex) {
                windows = null;
                Log.SendException(ex);
            }
            if (windows == null)
                return false;
            // The first of the document's windows that is a code window is activated.
            foreach (EnvDTE.Window window in windows) {
                if (CodeRush.Windows.IsCodeWindow(window)) {
                    window.Activate();
                    return true;
                }
            }
            // Reached when none of the document's windows is a code window.
            if (forceOpen)
                CodeRush.ApplicationObject.ItemOperations.OpenFile(doc.FullName, EnvDTE.Constants.vsViewKindCode);
            return false;
        }

        public void ShowDesigner() {
            CodeRush.ApplicationObject.ExecuteCommand("View.ViewDesigner", "");
        }

        public bool AllowEditsWhileDebugging {
            get {
                return GetAllowEditsWhileDebugging();
            }
        }
    }
	/// <summary>
	/// Text reference whose range is collapsed to one point, paired with an automation EditPoint.
	/// </summary>
	public class EditPointReference : TextReference
	{
		private EditPoint _EditPoint;
		public EditPointReference(SmartTextBuffer buffer, SourcePoint point, EditPoint editPoint)
			: base(buffer, new SourceRange(point, point))
		{
			_EditPoint = editPoint;
		}
		public override TextReference Clone()
		{
			// The clone is built from the range start, so it is again zero-length, and it holds
			// the same EditPoint object.
			return new EditPointReference(Buffer, Range.Start, _EditPoint);
		}
		public override void CopyProperties(TextReference reference)
		{
			base.CopyProperties(reference);
			// The EditPoint is taken only from another EditPointReference; any other source leaves
			// it unchanged.
			if (reference is EditPointReference)
				_EditPoint = (reference as EditPointReference)._EditPoint;
		}
		public EditPoint EditPoint
		{
			get { return _EditPoint; }
			set { _EditPoint = value; }
		}
	}
}
