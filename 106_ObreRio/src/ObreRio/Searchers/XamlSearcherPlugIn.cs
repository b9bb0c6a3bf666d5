/*
 * Adds four XAML-related search providers to the CodeRush plug-in, each driven by three event
 * handlers. LanguageSupported decides which languages a provider accepts, and CheckAvailability
 * asks a helper whether the element at the caret is searchable. SearchReferences gets a dictionary
 * of elements to source ranges from the same helper and reports each element as a reference. The
 * dependency-member and xmlns-alias handlers hand their ranges to
 * XamlSearcherHelper.AddEndTagRangesIfNeed first, while the other two add each range directly.
 * InitializeComponent, called from the constructor, creates the providers and attaches the
 * handlers.
 */
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;

namespace ObreRio.Searchers {
	public class XamlSearcherPlugIn : StandardPlugIn {
		#region Fields
		private IContainer components;
		/// <summary>
		/// One provider per kind of XAML reference; each is created and wired in
		/// InitializeComponent.
		/// </summary>
		SearchProvider spXamlDependencyMembers;
		SearchProvider spXamlResourceKeys;
		SearchProvider spXmlnsAlias;
		SearchProvider spXNameRefs;
		#endregion
		#region Base class overrides
		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		#endregion
		private void spXamlDependencyMembers_LanguageSupported(LanguageSupportedEventArgs ea) {
			// Unlike the other three providers, which accept only XAML, this one also accepts
			// CSharp and Basic.
			ea.Handled = ea.LanguageID == "XAML" || ea.LanguageID == "CSharp"
				|| ea.LanguageID == "Basic";
		}

		private void spXamlDependencyMembers_CheckAvailability(object sender, CheckSearchAvailabilityEventArgs ea) {
			ea.Available = XamlDependencyMembersSearcherHelper.IsAvailable(ea.Element, ea.Caret, ea.Target);
		}

		private void spXamlDependencyMembers_SearchReferences(object sender, SearchEventArgs ea) {
			Dictionary<IElement, FileSourceRange> ranges = XamlDependencyMembersSearcherHelper.GetRanges(ea.Element, ea.Caret);
			// A null dictionary means the helper found nothing, so no references or ranges are
			// reported.
			if(ranges == null)
				return;
			// Ranges are added in bulk from whatever AddEndTagRangesIfNeed returns for the search
			// target, while references still come from the original dictionary keys.
			ea.AddRanges(XamlSearcherHelper.AddEndTagRangesIfNeed(ranges, ea.SearchTarget));
			foreach(KeyValuePair<IElement, FileSourceRange> pair in ranges) {
				ea.AddReference(pair.Key);
			}
		}
		private void spXamlResourceKeys_LanguageSupported(LanguageSupportedEventArgs ea) {
			ea.Handled = ea.LanguageID == "XAML";
		}

		private void spXamlResourceKeys_CheckAvailability(object sender, CheckSearchAvailabilityEventArgs ea) {
			ea.Available = XamlResourceKeysSearcherHelper.IsAvailable(ea.Element, ea.Caret);
		}

		private void spXamlResourceKeys_SearchReferences(object sender, SearchEventArgs ea) {
			Dictionary<IElement, FileSourceRange> ranges = XamlResourceKeysSearcherHelper.GetRanges(ea.Element, ea.Caret);
			if(ranges == null)
				return;
			// Each pair reports both its element and its own range, with no end-tag step.
			foreach(KeyValuePair<IElement, FileSourceRange> pair in ranges) {
				ea.AddReference(pair.Key);
				ea.AddRange(pair.Value);
			}
		}
		private void spXmlnsAlias_LanguageSupported(LanguageSupportedEventArgs ea) {
			ea.Handled = ea.LanguageID == "XAML";
		}

		private void spXmlnsAlias_CheckAvailability(object sender, CheckSearchAvailabilityEventArgs ea) {
			ea.Available = XamlXmlnsAliasSearcherHelper.IsAvailable(ea.Element, ea.Caret);
		}

		private void spXmlnsAlias_SearchReferences(object sender, SearchEventArgs ea) {
			Dictionary<IElement, FileSourceRange> ranges = XamlXmlnsAliasSearcherHelper.GetRanges(ea.Element, ea.Caret);
			if(ranges == null)
				return;
			ea.AddRanges(XamlSearcherHelper.AddEndTagRangesIfNeed(ranges, ea.SearchTarget));
			foreach(KeyValuePair<IElement, FileSourceRange> pair in ranges) {
				ea.AddReference(pair.Key);
			}
		}
		private void spXNameRefs_LanguageSupported(LanguageSupportedEventArgs ea) {
			ea.Handled = ea.LanguageID == "XAML";
		}

		private void spXNameRefs_CheckAvailability(object sender, CheckSearchAvailabilityEventArgs ea) {
			ea.Available = XamlXNameReferencesSearcher.IsAvailable(ea.Element, ea.Caret);
		}

		private void spXNameRefs_SearchReferences(object sender, SearchEventArgs ea) {
			Dictionary<IElement, FileSourceRange> ranges = XamlXNameReferencesSearcher.GetRanges(ea.Element, ea.Caret);
			if(ranges == null)
				return;
			foreach(KeyValuePair<IElement, FileSourceRange> pair in ranges) {
				ea.AddReference(pair.Key);
				ea.AddRange(pair.Value);
			}
		}

		#region Constructors and destructors
		/// <summary>
		/// InitializeComponent sets all four providers to register and to serve navigation and
		/// renaming across files, between BeginInit and EndInit calls.
		/// </summary>
		public XamlSearcherPlugIn() {
			// The InitializeComponent() call is required for Visual Studio support.
			InitializeComponent();
		}

		protected override void Dispose(bool disposing) {
			// Components are released only on an explicit dispose and when the container exists,
			// before the base class cleans up.
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.spXamlDependencyMembers = new DevExpress.CodeRush.Core.SearchProvider();
			this.spXamlResourceKeys = new DevExpress.CodeRush.Core.SearchProvider();
			this.spXmlnsAlias = new DevExpress.CodeRush.Core.SearchProvider();
			this.spXNameRefs = new DevExpress.CodeRush.Core.SearchProvider();
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spXamlDependencyMembers)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spXamlResourceKeys)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spXmlnsAlias)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spXNameRefs)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// spXamlDependencyMembers
			// 
			this.spXamlDependencyMembers.ActiveFileOnly = false;
			this.spXamlDependencyMembers.AffectProjectItems = false;
			this.spXamlDependencyMembers.Description = "";
			this.spXamlDependencyMembers.ProviderName = "Dependency Member References Searcher";
			this.spXamlDependencyMembers.Register = true;
			this.spXamlDependencyMembers.UseForNavigation = true;
			this.spXamlDependencyMembers.UseForRenaming = true;
			this.spXamlDependencyMembers.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.spXamlDependencyMembers_LanguageSupported);
			this.spXamlDependencyMembers.CheckAvailability += new DevExpress.CodeRush.Core.CheckSearchAvailabilityEventHandler(this.spXamlDependencyMembers_CheckAvailability);
			this.spXamlDependencyMembers.SearchReferences += new DevExpress.CodeRush.Core.SearchReferencesEventHandler(this.spXamlDependencyMembers_SearchReferences);
			// 
			// spXamlResourceKeys
			// 
			this.spXamlResourceKeys.ActiveFileOnly = false;
			this.spXamlResourceKeys.AffectProjectItems = false;
			this.spXamlResourceKeys.Description = "";
			this.spXamlResourceKeys.ProviderName = "Resource Keys Searcher";
			this.spXamlResourceKeys.Register = true;
			this.spXamlResourceKeys.UseForNavigation = true;
			this.spXamlResourceKeys.UseForRenaming = true;
			this.spXamlResourceKeys.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.spXamlResourceKeys_LanguageSupported);
			this.spXamlResourceKeys.CheckAvailability += new DevExpress.CodeRush.Core.CheckSearchAvailabilityEventHandler(this.spXamlResourceKeys_CheckAvailability);
			this.spXamlResourceKeys.SearchReferences += new DevExpress.CodeRush.Core.SearchReferencesEventHandler(this.spXamlResourceKeys_SearchReferences);
			// 
			// spXmlnsAlias
			// 
			this.spXmlnsAlias.ActiveFileOnly = false;
			this.spXmlnsAlias.AffectProjectItems = false;
			this.spXmlnsAlias.Description = "";
			this.spXmlnsAlias.ProviderName = "Xmlns Alias Searcher";
			this.spXmlnsAlias.Register = true;
			this.spXmlnsAlias.UseForNavigation = true;
			this.spXmlnsAlias.UseForRenaming = true;
			this.spXmlnsAlias.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.spXmlnsAlias_LanguageSupported);
			this.spXmlnsAlias.CheckAvailability += new DevExpress.CodeRush.Core.CheckSearchAvailabilityEventHandler(this.spXmlnsAlias_CheckAvailability);
			this.spXmlnsAlias.SearchReferences += new DevExpress.CodeRush.Core.SearchReferencesEventHandler(this.spXmlnsAlias_SearchReferences);
			// 
			// spXNameRefs
			// 
			this.spXNameRefs.ActiveFileOnly = false;
			this.spXNameRefs.AffectProjectItems = false;
			this.spXNameRefs.Description = "";
			this.spXNameRefs.ProviderName = "x:Name References Searcher";
			this.spXNameRefs.Register = true;
			this.spXNameRefs.UseForNavigation = true;
			this.spXNameRefs.UseForRenaming = true;
			this.spXNameRefs.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.spXNameRefs_LanguageSupported);
			this.spXNameRefs.CheckAvailability += new DevExpress.CodeRush.Core.CheckSearchAvailabilityEventHandler(this.spXNameRefs_CheckAvailability);
			this.spXNameRefs.SearchReferences += new DevExpress.CodeRush.Core.SearchReferencesEventHandler(this.spXNameRefs_SearchReferences);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spXamlDependencyMembers)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spXamlResourceKeys)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spXmlnsAlias)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spXNameRefs)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion
	}
}
