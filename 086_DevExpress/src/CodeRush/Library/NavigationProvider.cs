/*
 * Wraps a designer-placeable navigation extension whose Execute either raises the legacy Navigate
 * event or falls back to the base class behavior. Both the event path and the GetApplyEventArgs
 * override build NavigationEventArgs from the currently selected sub-menu item. The components
 * container is created in InitializeComponent and released in Dispose.
 */
using System;
using System.ComponentModel;

using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Library {
	[ToolboxItem(true)]
	public class NavigationProvider : NavigationProviderBase, IComparable {
		private System.ComponentModel.Container components = null;

		public NavigationProvider()
			: base() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Adding this to the supplied container lets that container dispose the provider along
		/// with its other components.
		/// </summary>
		public NavigationProvider(System.ComponentModel.IContainer container) {
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			container.Add(this);
			InitializeComponent();
		}

		[System.Obsolete("Use Apply event instead.")]
		[Category("Navigation"), Description("Occurs when this NavigationProviderBase is invoked. Handle this event to move the caret, activate a document, change the selection, change the view, or otherwise adjust perspective on the code."), Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event NavigationEventHandler Navigate;

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Windows.Forms and Class Composition Designer support. 
		/// </summary> 
		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
		}
		#endregion

		/// <summary> 
		/// Clean up any resources being used.
		/// (called by the base class' .NET Framework-generated Dispose method)
		/// </summary> 
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}

			// The base dispose runs whether or not disposing is true, so base cleanup is never
			// skipped.
			base.Dispose(disposing);
		}

		protected override string ExtensionCategory {
			get {
				return "Navigation";
			}
		}

		public override void Execute() {
			// Handlers take priority: when any are attached, base.Execute is not called at all.
			if (Navigate != null) {
				try {
					NavigationEventArgs e = new NavigationEventArgs(GetSelectedSubMenuItem());
					// Set before raising the event, so it is recorded even when a handler throws.
					Core.CodeRush.Navigation.LastExecutedProvider = this;
					Navigate(this, e);
				} catch (Exception ex) {
					// The exception is logged and swallowed, so callers of Execute see no failure.
					Diagnostics.General.Log.SendException(string.Format("Exception occured when executing {0} navigation provider", DisplayName), ex);
				}
			} else
				base.Execute();
		}

		protected override ApplyContentEventArgs GetApplyEventArgs() {
			return new NavigationEventArgs(GetSelectedSubMenuItem());
		}

	}
}
