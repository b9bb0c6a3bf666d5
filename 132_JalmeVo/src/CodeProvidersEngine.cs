/*
 * Registers a CodeRush smart tag provider named "Code!" and hands it to CodeRush.CodeMod, so that
 * the code providers CodeMod knows about appear as smart tag items. The constructor's
 * InitializeComponent builds the provider and wires its events. InitializePlugIn then passes that
 * built instance to CodeMod. The event handlers mostly forward to CodeMod: availability checks,
 * the item list, content providers and menu colors. Two small EventArgs classes carry either a
 * list of content providers or a single one.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using System.ComponentModel;
using DevExpress.CodeRush.PlugInCore;

namespace JalmeVo {

	public class StartAvailabilityCheckingEventArgs : EventArgs {
		private List<ContentProvider> _Providers;
		public StartAvailabilityCheckingEventArgs(List<ContentProvider> providers) {
			_Providers = providers;
		}
		public List<ContentProvider> Providers {
			get { return _Providers; }
		}
	}
	public class ProviderEventArgs : EventArgs {
		private ContentProvider _Provider;
		public ProviderEventArgs(ContentProvider provider) {
			_Provider = provider;
		}
		public ContentProvider Provider {
			get { return _Provider; }
		}
	}
	/// <summary>
	/// Implements SmartTag functionality for actions registered with the 'Code!' provider.
	/// </summary>

	public class CodeProvidersEngine : StandardPlugIn {
		// ZenmeRix-generated code...
		public CodeProvidersEngine() {
			InitializeComponent();
		}
		#region InitializePlugIn
		public override void InitializePlugIn() {
			base.InitializePlugIn();
			// The constructor has already run InitializeComponent, so stpCodeProviders is built
			// and wired before CodeMod receives it.
			CodeRush.CodeMod.CodeModSmartTagProvider = stpCodeProviders;
		}
		#endregion
		#region FinalizePlugIn
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		#endregion
		#region InitializeComponent

		private SmartTagProvider stpCodeProviders;
		protected override void Dispose(bool disposing) {
			if(disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.stpCodeProviders = new DevExpress.CodeRush.Core.SmartTagProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.stpCodeProviders)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // stpCodeProviders
            // 
            this.stpCodeProviders.Description = "";
            this.stpCodeProviders.Image = null;
            this.stpCodeProviders.ImageBackColor = System.Drawing.Color.Empty;
            this.stpCodeProviders.ImageIndex = 394;
            this.stpCodeProviders.MenuOrder = 1;
            this.stpCodeProviders.ProviderName = "Code!";
            this.stpCodeProviders.Register = true;
            this.stpCodeProviders.ShowInContextMenu = true;
            this.stpCodeProviders.ShowInPopupMenu = true;
            this.stpCodeProviders.GetSmartTagContentProviders += new DevExpress.CodeRush.Core.GetSmartTagContentProvidersEventHanldler(this.stpCodeProviders_GetSmartTagContentProviders);
            this.stpCodeProviders.CheckSmartTagAvailability += new DevExpress.CodeRush.Core.CheckSmartTagAvailabilityEventHandler(this.stpCodeProviders_CheckSmartTagAvailability);
            this.stpCodeProviders.CheckSmartTagAvailabilityAsync += new DevExpress.CodeRush.Core.CheckSmartTagAvailabilityAsyncEventHandler(this.stpCodeProviders_CheckSmartTagAvailabilityAsync);
            this.stpCodeProviders.CanShowInContextMenu += new DevExpress.CodeRush.Core.CanShowInContextMenuEventHandler(this.stpCodeProviders_CanShowInContextMenu);
            this.stpCodeProviders.ItemExecute += new System.EventHandler(this.stpCodeProviders_ItemExecute);
            this.stpCodeProviders.GetSmartTagItems += new DevExpress.CodeRush.Core.GetSmartTagItemsEventHandler(this.stpCodeProviders_GetSmartTagItems);
            this.stpCodeProviders.GetSmartTagItemColors += new DevExpress.CodeRush.Core.GetSmartTagItemColorsEventHandler(this.stpCodeProviders_GetSmartTagItemColors);
            this.stpCodeProviders.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.stpCodeProviders_LanguageSupported);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.stpCodeProviders)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion
		/// <summary>
		/// Null until the first context-menu check, then holds whether any providers existed at
		/// that moment.
		/// </summary>
		private bool? _CanShowInContextMenu;
		private IContainer components;

		private void stpCodeProviders_LanguageSupported(LanguageSupportedEventArgs ea) {
			// Claims support for every language without inspecting ea.
			ea.Handled = true;
		}
		private void stpCodeProviders_GetSmartTagItems(object sender, GetSmartTagItemsEventArgs ea) {
			IEnumerable<CodeProvider> CodeProviders = CodeRush.CodeMod.AvailableCodeProviders;
			// A null provider list yields an empty item set rather than an error.
			if(CodeProviders == null)
				return;
			foreach(ISmartTagItem l in CodeProviders) {
				// Each item is pointed back at this smart tag provider before being added.
				l.Provider = stpCodeProviders;
				ea.Add(l);
			}
		}
		private void stpCodeProviders_GetSmartTagItemColors(object sender, GetSmartTagItemColorsEventArgs ea) {
			ea.PopupMenuColors = CodePopupMenuColors.Instance;
		}
		private bool stpCodeProviders_CheckSmartTagAvailability(object sender, EventArgs ea) {
			return CodeRush.CodeMod.CanShowSmartTag;
		}
		private bool stpCodeProviders_CheckSmartTagAvailabilityAsync(object sender, AsyncAvailabilityEventArgs ea) {
			return CodeRush.CodeMod.CanShowSmartTagAsync(ea);
		}
		private void stpCodeProviders_ItemExecute(object sender, EventArgs e) {
		}
		private bool stpCodeProviders_CanShowInContextMenu(object sender, EventArgs ea) {
			// Computed only once; later calls return the cached result even if ProvidersCount
			// changes.
			if(!_CanShowInContextMenu.HasValue)
				_CanShowInContextMenu = CodeRush.CodeMod.ProvidersCount > 0;
			return _CanShowInContextMenu.Value;
		}
		private void stpCodeProviders_GetSmartTagContentProviders(object sender, GetSmartTagContentProvidersEventArgs ea) {
			ea.Add(CodeRush.CodeMod.Providers);
		}
	}
}
