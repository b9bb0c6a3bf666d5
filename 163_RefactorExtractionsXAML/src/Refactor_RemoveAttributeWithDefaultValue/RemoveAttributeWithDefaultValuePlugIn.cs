/*
 * Drives two XAML code providers: one removes the attribute under the caret, and the other removes
 * every attribute in the file. Both act only on attributes that XamlAttrDefaultValueHelper reports
 * as assigning a default value. Both share GetAvailability and RemoveRanges. RemoveRanges passes
 * the ranges through TagHelper, replaces each result with empty text and applies the changes
 * inside one compound action. The remove-all provider reads the rangesToRemove field through
 * GetRangesToRemove. A fresh scan of the file is used whenever that field is null, and it is reset
 * to null before each availability check and after each apply.
 */
#region Using Directives

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.Refactor.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Refactor_Tags;

#endregion

namespace Refactor_RemoveAttributeWithDefaultValue {
    // Remove redundant XAML property assignments. By default, this refactor removes assignment of the value specified as the default in the DependencyProperty registration
    public partial class RemoveAttributeWithDefaultValuePlugIn : StandardPlugIn {
        /// <summary>
        /// Created on first use by Filter and reused for every scan.
        /// </summary>
        IElementFilter filter;
        /// <summary>
        /// Used by GetRangesToRemove in place of a new scan when it is not null.
        /// </summary>
        IEnumerable<SourceRange> rangesToRemove;
        public RemoveAttributeWithDefaultValuePlugIn() {
            InitializeComponent();
        }
        #region InitializePlugIn & FinalizePlugIn
        public override void InitializePlugIn() {
            base.InitializePlugIn();
            LoadUserInterfaceText();
        }
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        #endregion
        #region LoadUserInterfaceText
        void LoadUserInterfaceText() {
            #region Set UI text
            rpRemoveAttributeWithDefaultValue.SolvedIssues.Add("Default value may be assigned");
            rpRemoveAttributeWithDefaultValueRemoveAll.SolvedIssues.Add("Default value may be assigned");
            #endregion
        }
        #endregion
        /// <summary>
        /// Returns false for a null element or any element that is not an HtmlAttribute.
        /// </summary>
        bool GetAvailability(CheckContentAvailabilityEventArgs ea) {
            HtmlAttribute attribute = ea.Element as HtmlAttribute;
            if (attribute == null)
                return false;

            return XamlAttrDefaultValueHelper.IsDefaultValueAttribute(attribute);
        }
        /// <summary>
        /// Lazy: each enumeration walks the file's element tree again through Filter.
        /// </summary>
        IEnumerable<IHtmlAttribute> GetUnusedAttributes(RefactoringEventArgs ea) {
            SourceFile file = ea.TextDocument.FileNode as SourceFile;

            var all = SourceModelUtils.GetAllChildrenEnumerator(file, Filter);
            foreach (IElement item in all)
            {
                IHtmlAttribute attribute = item as IHtmlAttribute;
                if(XamlAttrDefaultValueHelper.IsDefaultValueAttribute(attribute))
                    yield return attribute;
            }

        }
        IElementFilter Filter {
            get {
                if (filter == null) {
                    filter = new ElementTypeFilter(typeof(IHtmlAttribute));
                }
                return filter;
            }
        }
        IEnumerable<SourceRange> GetRangesToRemove(RefactoringEventArgs ea) {
            // ToArray fixes the list, so the caller iterates it without walking the tree again;
            // each range is the attribute's FirstRange.
            return rangesToRemove ?? GetUnusedAttributes(ea).Select(x => x.FirstRange.ToSourceRange()).ToArray();
        }
        void RemoveRanges(ApplyContentEventArgs ea, IEnumerable<SourceRange> ranges) {
            // The text removed is whatever TagHelper returns for these ranges, not necessarily the
            // raw attribute ranges.
            ranges = TagHelper.GetRangesToRemove(ea.TextDocument, ranges);
            string fileName = ea.TextDocument.FullName;
            FileChangeCollection changes = new FileChangeCollection();
            foreach (SourceRange range in ranges) {
                changes.Add(new FileChange(fileName, range, ""));
            }
            // Both providers label the undo step with the single-remove provider's display name;
            // the finally closes it even if ApplyChanges throws.
            ICompoundAction compoundAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpRemoveAttributeWithDefaultValue.DisplayName, true);
            try {
                CodeRush.File.ApplyChanges(changes, true, false);
            }
            finally {
                compoundAction.Close();
            }
        }

        #region rpRemoveUnusedAttribute
        void rpRemoveUnusedAttribute_LanguageSupported(LanguageSupportedEventArgs ea) {
            ea.Handled = ea.LanguageID == "XAML";
        }
        void rpRemoveUnusedAttribute_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
            ea.Available = GetAvailability(ea);
        }
        void rpRemoveUnusedAttribute_Apply(object sender, ApplyContentEventArgs ea) {
            HtmlAttribute attribute = ea.Element as HtmlAttribute;
            if (attribute == null || ea.TextDocument == null)
                return;
            // Removes the attribute's full Range, whereas remove-all uses each attribute's
            // FirstRange.
            RemoveRanges(ea, new[] { attribute.Range });
        }
		void rpRemoveUnusedAttribute_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
			HtmlAttribute attribute = ea.Element as HtmlAttribute;
			if(attribute == null)
				return;
			ea.AddStrikethrough(attribute.Range);
		}
		#endregion
		#region rpRemoveUnusedAttributeRemoveAll
		/// <summary>
		/// Resetting the field here means a new check never reuses ranges left from an earlier file
		/// or caret position.
		/// </summary>
		void rpRemoveUnusedAttributeRemoveAll_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
            rangesToRemove = null;
            if (!GetAvailability(ea))
                return;
            
            IEnumerable<IHtmlAttribute> items = GetUnusedAttributes(ea);
            int counter = 0;
            // Any stops at the second match, so the scan stays short. With one default-value
            // attribute the counter reaches 1, Any returns false and Available is left unset.
            if (items.Any(x => ++counter > 1))
                ea.Available = true;
        }
        void rpRemoveUnusedAttributeRemoveAll_Apply(object sender, ApplyContentEventArgs ea) {
            try {
                if (ea.TextDocument == null)
                    return;
                RemoveRanges(ea, GetRangesToRemove(ea));
            }
            finally {
                // Runs on the early return and on exceptions as well, so the next invocation scans
                // again.
                rangesToRemove = null;
            }
        }
        void rpRemoveUnusedAttributeRemoveAll_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            // Strikes through the same FirstRange list that apply would pass to RemoveRanges,
            // before TagHelper adjusts it.
            foreach (SourceRange range in GetRangesToRemove(ea)) {
                ea.AddStrikethrough(range);
            }
        }
        #endregion
    }
}
