/*
 * Registers a CodeRush action named "SurroundWith" on the local refactorings menu that offers a
 * fixed list of Visual Basic surround templates in Visual Studio's insertion UI. The constructor
 * builds ten SurroundWithDefinition entries, whose top and bottom lines embed text commands such
 * as Caret, BlockAnchor, Marker and Link. When the action runs, the handler gets the active
 * CodeRush document and the active Visual Studio text view, then wraps the definitions in a
 * CompletionSet. It opens the insertion UI with that set and gives the set the returned UI, so
 * that a commit can hide it and apply the chosen entry.
 */
using System;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using static DevExpress.CodeRush.Interop.Services;
using DevExpress.CodeRush.UserControls;
using DevExpress.CodeRush.Interop.VSIP;
using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.Interop.VSIP8;
using DevExpress.CodeRush.Diagnostics.Menus;
using IVsTextView = Microsoft.VisualStudio.TextManager.Interop.IVsTextView;
using IVsTextBuffer = Microsoft.VisualStudio.TextManager.Interop.IVsTextBuffer;

namespace Refactor_SurroundWith {
	/// <summary>
	/// Summary description for Plug-In.
	/// </summary>
	[DevExpress.CodeRush.PlugInCore.InternalPlugIn]
	public class SurroundWithPlugIn : StandardPlugIn {
		/// <summary>
		/// Created in InitializeComponent and wired to actSurroundWith_Execute; the components
		/// container holds it.
		/// </summary>
		private DevExpress.CodeRush.Core.Action actSurroundWith;
		private System.ComponentModel.IContainer components;

        /// <summary>
        /// Built once per plug-in instance and shared by every CompletionSet the handler creates.
        /// </summary>
        SurroundWithDefinition[] _Definitions;

        public SurroundWithPlugIn()
            : base()
        {
            // All ten entries use the four-argument constructor. Each therefore gets the "Surround
            // With: " description prefix, image index -1, an unchanged caret and a selection that
            // includes the surrounding code. The Format calls run here, once, when the plug-in is
            // constructed, not each time the action executes.
            _Definitions = new SurroundWithDefinition[] {
                // SurroundWithDefinition definitions contain:
                // string array of text that appears BEFORE the selection
                // string array of text that appears AFTER the selection
                // string token caption
                // bool indicates whether embedded code gets indented 1 level

                // Conditional compilation
                new SurroundWithDefinition(
                    new string[] {  // text to embed above selection
						"#If " +			CodeRush.TextCommands.Format("Caret") + " Then" }, 
                    new string[] {  // text to embed below selection
						"#End If"  }, 
                    "#If..#End If", // token
                    true),          // indent

                // Region
                new SurroundWithDefinition(
						new string[]    { "#Region \" " +	CodeRush.TextCommands.Format("Caret") + "RegionName" + CodeRush.TextCommands.Format("BlockAnchor") + " \""}, 
                        new string[]    { "#End Region" }, 
						"#Region..#End Region", 
						false),

                // Class statement
					new SurroundWithDefinition(
						new string[]    { "Class " + CodeRush.TextCommands.Format("Caret") + "MyClass" + CodeRush.TextCommands.Format("BlockAnchor")  }, 
                        new string[]    { "End Class" }, 
						"Class"     ,
                        true),

                // Do Until/Do While Loop
				// Do While...Loop
					new SurroundWithDefinition(
                        new string[]    { "Do While " +		CodeRush.TextCommands.Format("Caret")  }, 
                        new string[]    { "Loop" }, 
						"Do While..Loop"    , 
						true),
				// Do Until...Loop
					new SurroundWithDefinition(
                        new string[]    { "Do Until " +		CodeRush.TextCommands.Format("Caret")  }, 
                        new string[]    { "Loop" }, 
						"Do Until..Loop"    ,
                        true),

                // SyncLock...End SyncLock
					new SurroundWithDefinition(
                        new string[]    { "SyncLock " +		CodeRush.TextCommands.Format("Marker") + CodeRush.TextCommands.Format("Caret")  }, 
                        new string[]    { "End SyncLock" }, 
						"SyncLock"      , 
						true),

                // Exception handling ...

                // Try...Catch...End Try
					new SurroundWithDefinition(
                        new string[]    { "Try" }, 
                        new string[]    {   "Catch ex As Exception",
                                            "\t" +          CodeRush.TextCommands.Format("Marker"),
                                            "End Try"
                        },
						"Try..Catch",  
						true),
  
				// Try...Catch...Finally...End Try
					new SurroundWithDefinition(
                        new string[]    { "Try" }, 
                        new string[]    {   "Catch ex As Exception",
                                            "\t" +          CodeRush.TextCommands.Format("Marker"),
                                            "Finally",
                                            "\t" +          CodeRush.TextCommands.Format("Marker"),
                                            "End Try"
                        }, 
						"Try..Catch..Finally",  
						true),

				// Try...Finally...End Try
					new SurroundWithDefinition(
                        new string[]    { "Try" }, 
                        new string[]    {
                                             "Finally",
                                             "\t" +          CodeRush.TextCommands.Format("Marker"),
                                             "End Try"
                        }, 
						"Try..Finally",  
						true),
    
                // Misc.
				// Wait Cursor and reset
                new SurroundWithDefinition(
                        new string[]    { "Dim " + CodeRush.TextCommands.Format("BlockAnchor") + CodeRush.TextCommands.Format("Link",new string[] { "saveCursor" }) + CodeRush.TextCommands.Format("Cursor") + " As Cursor = Cursor.Current", "Try",
                                            "\tCursor.Current = Cursors.WaitCursor"}, 
                        new string[]    {   "Finally",
                                            "Cursor.Current = " + CodeRush.TextCommands.Format("Link",new string[] { "saveCursor" }), 
                                            "End Try" +  CodeRush.TextCommands.Format("AddNamespace",new string[] { "System.Windows.Forms" }) },
                        "Wait Cursor",  
                        true),
			};
            // The definition table is built before the designer code hooks up the Execute handler.
            InitializeComponent();
        }

        #region InitializePlugIn
        public override void InitializePlugIn() {
			base.InitializePlugIn();
		}
		#endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		#endregion
        #region InitializeComponent
        #region Windows Forms Designer generated code
        /// <summary>
		/// Required method for Designer support. Do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SurroundWithPlugIn));
			this.actSurroundWith = new DevExpress.CodeRush.Core.Action(this.components);
			((System.ComponentModel.ISupportInitialize)(this.actSurroundWith)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// actSurroundWith
			// 
			this.actSurroundWith.ActionName = "SurroundWith";
			this.actSurroundWith.ButtonText = "&Surround With";
			this.actSurroundWith.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.LocalRefactorings;
			this.actSurroundWith.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actSurroundWith.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actSurroundWith_Execute);
			((System.ComponentModel.ISupportInitialize)(this.actSurroundWith)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion
        #endregion
        #region InternalSurroundWith
        /// <summary>
        /// Each lookup that fails logs an error and returns before any UI is shown, so nothing is
        /// edited when there is no document or no suitable view.
        /// </summary>
        private void actSurroundWith_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs ea) {

            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if (document == null)
            {
                Log.SendError("Could not get the active TextDocument.");
                return;
            }

            IVsTextView view;

            // The text manager reports failure through the returned HRESULT, which is checked with
            // HRESULT.Succeeded before view is used.
            int retVal = VsTextManager.GetActiveView(0, (IVsTextBuffer)null, out view);
            if (!HRESULT.Succeeded(retVal))
            {
                Log.SendError("Could not get the active IVsTextView.");
                return;
            }

            // InvokeInsertionUI is available only on IVsTextViewEx, so a view that does not
            // implement it ends the command here.
            IVsTextViewEx ex = view as IVsTextViewEx;
            if (ex == null)
            {
                Log.SendError("Could not cast active IVsTextView to IVsTextViewEx.");
                return;
            }


            // Each invocation gets a new set, bound to the document found above.
            CompletionSet set = new CompletionSet(document, _Definitions);
            IVsInsertionUI ui;
            // The set goes to the insertion UI with "Surround With:" as its prefix text and a
            // carriage return as the completion character; the created UI comes back through ui.
            ex.InvokeInsertionUI(set, "Surround With:", "\r", out ui);
            // Must follow InvokeInsertionUI, because ui exists only after that call returns;
            // without this step, committing an entry would call Hide on a null reference.
            set.SetInsertionUI(ui);
        }
        #endregion
    }
}
