/*
 * Provides two CSS refactorings for web-language documents. Merge combines several selected style
 * rules into one new class rule. Split moves chosen property declarations of a rule into a new
 * class rule. Each refactoring is a code provider wired in InitializeComponent to handlers for
 * language support, availability, preview and apply. The availability, preview and apply handlers
 * each work out the rules or properties again from the selection and caret. Both refactorings
 * build the new rule with GetNewStyle, insert it at the start of the first affected rule and then
 * select its class name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Constants;
using DevExpress.CodeRush.UserControls;

namespace Refactor_SplitMergeStyles2 {
	/// <summary>
	/// Holds two code providers, cpSplitStyle and cpMergeStyles, and the helpers their handlers
	/// share.
	/// </summary>
	public class SplitMergeStylesPlugIn : StandardPlugIn {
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

		/// <summary>
		/// Gets the rule's selectors, keeps those the filter matches and passes the match count to
		/// countCheck. A null argument or a null selector array gives false. For example, with
		/// count &gt; 1, a rule whose two selectors are both tag-and-class passes.
		/// </summary>
		private bool CheckSingleRule(CssStyleRule rule, CssSelectorFilter cssSelectorFilter, Predicate<int> countCheck) {
			if (rule == null || cssSelectorFilter == null || countCheck == null)
				return false;
			CssSelector[] ruleSelectors = AspHelper.GetCssSelectorsArray(rule);
			if (ruleSelectors == null)
				return false;
			List<CssSelector> ruleSelectorsList = AspHelper.FindElementsInCollection<CssSelector>(ruleSelectors, cssSelectorFilter);
			return countCheck.Invoke(ruleSelectorsList.Count);
		}

		/// <summary>
		/// A null or empty list gives false.
		/// </summary>
		private bool CheckRules(List<CssStyleRule> cssRules) {
			if (cssRules == null || cssRules.Count <= 0)
				return false;
			CssSelectorFilter cssSelectorFilter;
			// A single selected rule can be merged only if it has more than one tag-and-class
			// selector that passes the ancestor and child flags. With several rules, each one
			// needs at least one tag-and-class selector, and one failing rule makes the whole
			// check false.
			if (cssRules.Count == 1) {
				CssSelectorType[] cssSelectorTypes = new CssSelectorType[] { CssSelectorType.TagAndClass };
				cssSelectorFilter = new CssSelectorFilter(cssSelectorTypes, CssSelectorFilterFlags.HasNotAncestor | CssSelectorFilterFlags.HasNotChild);
				return CheckSingleRule(cssRules[0], cssSelectorFilter, delegate(int count) { return count > 1; });
			}
			cssSelectorFilter = new CssSelectorFilter(new CssSelectorType[] { CssSelectorType.TagAndClass });
			foreach (CssStyleRule cssRule in cssRules) {
				if (!CheckSingleRule(cssRule, cssSelectorFilter, delegate(int count) { return count > 0; }))
					return false;
			}
			return true;
		}

		private static List<CssStyleRule> GetSelectedStyleRules(LanguageElement[] selectedNodes) {
			return AspHelper.FindElementsInCollection<CssStyleRule>(selectedNodes, typeof(CssStyleRule));
		}

		/// <summary>
		/// Selects the class name just after the insertion point, on the same line. The +1 skips
		/// the one character that comes before the name in the generated text. For example, an
		/// insertion at offset 5 with "newClass" (8 characters) selects columns 6 to 14.
		/// </summary>
		private static void SelectNewCssClassSelectorName(string selectorName, SourcePoint insertionPoint) {
			int line = insertionPoint.Line;
			int startCol = insertionPoint.Offset + 1;
			int endCol = startCol + selectorName.Length;
			CodeRush.Selection.SelectRange(new SourceRange(line, startCol, line, endCol));
		}

		/// <summary>
		/// Index 0 always exists for rules built by GetNewStyle, which adds exactly one selector.
		/// </summary>
		private static string GetSelectorName(CssStyleRule mergedStyle) {
			return mergedStyle.Selectors[0].Name;
		}

		/// <summary>
		/// Wraps the selector name in a text-expansion field, so the name can be edited in place
		/// after insertion. Replace changes every occurrence of that text in the generated rule.
		/// </summary>
		private static string GetMergedStyleCode(CssStyleRule mergedStyle, string selectorName) {
			string mergedStyleCode = CodeRush.Language.GenerateElement(mergedStyle);
			string caretPosition = TextCommands.Field(selectorName);
			return mergedStyleCode.Replace(selectorName, caretPosition);
		}

		/// <summary>
		/// Does nothing without an active document. The insertion comes before the selection
		/// because the selection columns refer to the text as it is after insertion.
		/// </summary>
		private void InsertNewStyle(List<CssStyleRule> cssRules, CssStyleRule mergedStyle) {
			TextDocument doc = CodeRush.Documents.ActiveTextDocument;
			if (doc == null) return;
			string selectorName = GetSelectorName(mergedStyle);
			string mergedStyleCode = GetMergedStyleCode(mergedStyle, selectorName);
			SourcePoint insertionPoint = GetInsertionPoint(cssRules);
			CodeRush.TextExpansions.Insert(doc, insertionPoint, mergedStyleCode, true, true);
			SelectNewCssClassSelectorName(selectorName, insertionPoint);
		}

		/// <summary>
		/// Merge path: the combined rule goes above the selected rules, and the original rules are
		/// left in place.
		/// </summary>
		private void InsertNewStyle(List<CssStyleRule> cssRules) {
			CssStyleRule mergedStyle = GetMergedStyle(cssRules);
			InsertNewStyle(cssRules, mergedStyle);
		}

		/// <summary>
		/// Split path: wraps the source rule in a one-item list, so the insertion point is the
		/// start of that rule.
		/// </summary>
		private void InsertNewStyle(CssStyleRule style, List<CssPropertyDeclaration> propertiesToSplit) {
			CssStyleRule splitedStyle = GetSplitedStyle(propertiesToSplit);
			InsertNewStyle(new List<CssStyleRule> { style }, splitedStyle);
		}

		/// <summary>
		/// Every new rule gets this fixed name, and the field and selection placed on it let the
		/// user rename it.
		/// </summary>
		private string GetCssClassName() {
			return "newClass";
		}

		/// <summary>
		/// Logical range spanning every element of the collection, from the first element's start
		/// to the last element's end.
		/// </summary>
		private static SourceRange GetCollectionRange(LanguageElementCollection collection) {
			return collection.GetRange().LogicalRange;
		}

		private static SourceRange GetSelectedRulesRange(List<CssStyleRule> cssRules) {
			return GetCollectionRange(LanguageElementCollection.FromArray(cssRules.ToArray()));
		}

		private SourceRange GetSelectedPropertiesRnage(List<CssPropertyDeclaration> properties) {
			return GetCollectionRange(LanguageElementCollection.FromArray(properties.ToArray()));
		}

		/// <summary>
		/// The start of the span, so the new rule lands directly above the first affected rule.
		/// </summary>
		private SourcePoint GetInsertionPoint(List<CssStyleRule> cssRules) {
			SourceRange selectedStylesRange = GetSelectedRulesRange(cssRules);
			return selectedStylesRange.LogicalRange.Start;
		}

		private static bool IsValidSelection(SourceRange range, TextViewSelection selection) {
			int rangeBeginLine = range.Start.Line;
			int selectionBeginLine = selection.Range.LogicalRange.Start.Line;
			int rangeEndLine = range.End.Line;
			int selectionEndLine = selection.Range.LogicalRange.End.Line;
			return rangeBeginLine == selectionBeginLine && rangeEndLine == selectionEndLine;
		}

		/// <summary>
		/// The merge check needs a selection that exists and a non-null rule list.
		/// </summary>
		private bool IsValidSelection(List<CssStyleRule> cssRules, TextViewSelection selection) {
			if (cssRules == null || !selection.Exists)
				return false;
			return IsValidSelection(GetSelectedRulesRange(cssRules), selection);
		}

		/// <summary>
		/// This checks only that the selection object is non-null. Its one caller reaches it only
		/// when the selection exists.
		/// </summary>
		private bool IsValidSelection(List<CssPropertyDeclaration> properties, TextViewSelection selection) {
			if (properties == null || selection == null)
				return false;
			return IsValidSelection(GetSelectedPropertiesRnage(properties), selection);
		}

		/// <summary>
		/// Unions the declarations by name, and the first occurrence of a name wins. For example,
		/// {color:red; margin:0} and {color:blue; padding:1} give color:red, margin:0 and
		/// padding:1.
		/// </summary>
		private List<CssPropertyDeclaration> GetMergedProperties(List<CssStyleRule> cssRules) {
			List<CssPropertyDeclaration> properties = new List<CssPropertyDeclaration>();
			foreach (CssStyleRule rule in cssRules) {
				CssPropertyDeclaration[] declarations = AspHelper.GetCssPropertyDeclarationsArray(rule);
				for (int i = 0; i < declarations.Length; i++) {
					CssPropertyDeclaration property = declarations[i];
					if (properties.FindIndex(delegate(CssPropertyDeclaration prop) { return prop.Name == property.Name; }) == -1)
						properties.Add(property);
				}
			}
			return properties;
		}

		/// <summary>
		/// Builds a rule holding the given declarations in order, under a single class selector
		/// named by GetCssClassName.
		/// </summary>
		private CssStyleRule GetNewStyle(List<CssPropertyDeclaration> props) {
			CssStyleRule style = new CssStyleRule();
			style.Properties.AddRange(props);
			string className = GetCssClassName();
			CssSelector selector = new CssSelector();
			selector.Name = className;
			selector.SelectorType = CssSelectorType.Class;
			style.Selectors.Add(selector);
			return style;
		}

		private CssStyleRule GetMergedStyle(List<CssStyleRule> cssRules) {
			List<CssPropertyDeclaration> properties = GetMergedProperties(cssRules);
			return GetNewStyle(properties);
		}

		private CssStyleRule GetSplitedStyle(List<CssPropertyDeclaration> propertiesToSplit) {
			return GetNewStyle(propertiesToSplit);
		}

		/// <summary>
		/// Returns null when no nodes are selected, or when any selected declaration sits in a rule
		/// other than activeStyle. It also returns null when the selection takes every declaration
		/// of the rule, which would leave it empty, or when the selection's first and last lines
		/// don't match the declarations' lines.
		/// </summary>
		private List<CssPropertyDeclaration> GetPropertiesFromSelection(TextViewSelection selection, CssStyleRule activeStyle, LanguageElement[] selectedNodes) {
			if (selectedNodes == null || selectedNodes.Length == 0)
				return null;
			List<CssPropertyDeclaration> properties = AspHelper.FindElementsInCollection<CssPropertyDeclaration>(selectedNodes, typeof(CssPropertyDeclaration));
			if (!properties.TrueForAll(delegate(CssPropertyDeclaration prop) { return AspHelper.GetHtmlElementParent(prop, typeof(CssStyleRule)) == activeStyle; }) || activeStyle.PropertyCount == properties.Count || !IsValidSelection(properties, selection))
				return null;
			return properties;
		}

		/// <summary>
		/// Returns the declaration at the element or its nearest enclosing declaration, or null if
		/// there is none.
		/// </summary>
		private CssPropertyDeclaration GetActiveProperty(LanguageElement activeElement) {
			return AspHelper.GetHtmlElementOrParent(activeElement, typeof(CssPropertyDeclaration)) as CssPropertyDeclaration;
		}

		/// <summary>
		/// Looks only at the declaration's ancestors for the enclosing rule.
		/// </summary>
		private CssStyleRule GetActiveStyle(CssPropertyDeclaration activeProperty) {
			return AspHelper.GetHtmlElementParent(activeProperty, typeof(CssStyleRule)) as CssStyleRule;
		}

		/// <summary>
		/// Accepts the element itself when it is a rule, otherwise its nearest enclosing rule.
		/// </summary>
		private CssStyleRule GetActiveStyle(LanguageElement activeElement) {
			return AspHelper.GetHtmlElementOrParent(activeElement, typeof(CssStyleRule)) as CssStyleRule;
		}

		/// <summary>
		/// Caret path: takes the declaration under the caret and every declaration after it. A rule
		/// with fewer than two declarations gives null, and so does a caret on the first
		/// declaration, because the whole rule would move. For example, with four declarations and
		/// the caret on the third, activeIndex is 2 and endIndex is 2, so the last two are split
		/// off.
		/// </summary>
		private List<CssPropertyDeclaration> GetPropertiesFromCaret(LanguageElement codeActive, CssStyleRule activeStyle) {
			CssPropertyDeclaration activeProperty = GetActiveProperty(codeActive);
			if (activeProperty == null)
				return null;
			List<CssPropertyDeclaration> properties = new List<CssPropertyDeclaration>(AspHelper.GetCssPropertyDeclarationsArray(activeStyle));
			if (properties == null || properties.Count <= 1)
				return null;
			// Declarations are matched by name, so when names repeat, the first declaration with
			// that name marks the start.
			int activeIndex = properties.FindIndex(delegate(CssPropertyDeclaration prop) { return prop.Name == activeProperty.Name; });
			if (activeIndex <= 0)
				return null;
			// endIndex is the number of declarations from activeIndex to the end. After a
			// successful FindIndex it is at least 1.
			int endIndex = properties.Count - activeIndex;
			if (endIndex <= 0)
				return null;
			return properties.GetRange(activeIndex, endIndex);
		}

		/// <summary>
		/// Uses the selection path when a selection exists, otherwise the caret path. Returns null
		/// when the caret is outside every rule.
		/// </summary>
		private List<CssPropertyDeclaration> GetPropertiesToSplit(LanguageElement[] selectedNodes, LanguageElement codeActive, TextViewSelection selection) {
			CssStyleRule activeStyle = GetActiveStyle(codeActive);
			if (activeStyle == null)
				return null;

			List<CssPropertyDeclaration> propertiesToSplit = selection.Exists
																? GetPropertiesFromSelection(selection, activeStyle, selectedNodes)
																: GetPropertiesFromCaret(codeActive, activeStyle);
			return propertiesToSplit;
		}

		/// <summary>
		/// Deletes one span, from the first declaration's start to the last declaration's end, so
		/// any text between them goes too.
		/// </summary>
		private void RemoveOldProperties(List<CssPropertyDeclaration> propertiesToSplit, TextDocument doc) {
			LanguageElementCollection propertiesToDelete = LanguageElementCollection.FromArray(propertiesToSplit.ToArray());
			SourceRange range = propertiesToDelete.GetRange();
			// Offsets are 1-based, hence the -1. A declaration at offset 5 after four spaces has
			// only blank text before it, and the range then widens to column 1 of the line after
			// the last one.
			string first = doc.GetLine(range.Start.Line) ?? string.Empty;
			string last = doc.GetLine(range.End.Line) ?? string.Empty;
			// Properties standing on lines of their own go with their line breaks, so no blank line stays.
			if (first.Substring(0, Math.Min(range.Start.Offset - 1, first.Length)).Trim().Length == 0 && (range.End.Offset > last.Length || last.Substring(range.End.Offset - 1).Trim().Length == 0))
				range = new SourceRange(range.Start.Line, 1, range.End.Line + 1, 1);
			doc.DeleteText(range);
		}

		/// <summary>
		/// Closes any preview window, detaches the paint handler once if it is attached, and clears
		/// the strike-through ranges.
		/// </summary>
		private void HidePreview(RefactoringPreviewEventArgs ea) {
			if (_Preview != null) {
				_Preview.HidePreview();
				_Preview = null;
			}
			if (_HandlingEditorForegroundPaint) {
				_HandlingEditorForegroundPaint = false;
				EventNexus.EditorPaintForeground -= EventNexus_EditorPaintForeground;
			}
			InvalidatePreviews(ea);
			StrikeThroughRanges.Clear();
		}

		private void InvalidatePreviews(RefactoringPreviewEventArgs ea) {
		}

		/// <summary>
		/// The provider is offered only in languages that AspHelper reports as web languages.
		/// </summary>
		private void cpMergeStyles_LanguageSupported(LanguageSupportedEventArgs ea) {
			ea.Handled = AspHelper.IsWebLanguage(ea.LanguageID);
		}

		/// <summary>
		/// Available only when the caret element sits in a source file, some nodes are selected,
		/// the selected rules pass CheckRules and the selection's lines match theirs.
		/// </summary>
		private void cpMergeStyles_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			LanguageElement codeActive = ea.CodeActive;
			if (codeActive == null)
				return;
			SourceFile fileNode = codeActive.FileNode as SourceFile;
			LanguageElement[] selectedNodes = ea.SelectedNodes;
			TextViewSelection selection = ea.Selection;
			if (fileNode == null || selectedNodes == null
				|| selectedNodes.Length == 0 || selection == null)
				return;
			List<CssStyleRule> cssRules = GetSelectedStyleRules(selectedNodes);
			if (!CheckRules(cssRules) || !IsValidSelection(cssRules, selection))
				return;			
			ea.Available = true;
		}

		/// <summary>
		/// Collects the rules from the selected nodes again and inserts the merged rule. CheckRules
		/// is not run again here.
		/// </summary>
		private void cpMergeStyles_Apply(object sender, ApplyContentEventArgs ea) {
			SourceFile sourceCodeFile = ea.CodeActive.FileNode;
			LanguageElement[] selectedNodes = ea.SelectedNodes;
			if (selectedNodes == null || selectedNodes.Length == 0 || sourceCodeFile == null) 
				return;
			List<CssStyleRule> cssRules = GetSelectedStyleRules(selectedNodes);
			InsertNewStyle(cssRules);
		}

		/// <summary>
		/// Previews the merged rule at its insertion point, with its final line terminator removed.
		/// </summary>
		private void cpMergeStyles_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
			LanguageElement[] selectedNodes = ea.SelectedNodes;
			if (selectedNodes == null) 
				return;
			List<CssStyleRule> cssRules = GetSelectedStyleRules(selectedNodes);
			if (cssRules == null || cssRules.Count <= 0)
				return;
			CssStyleRule mergedStyle = GetMergedStyle(cssRules);
			if (mergedStyle == null)
				return;
			string previewCode = CodeRush.Language.GenerateElement(mergedStyle);
			previewCode = CodeRush.StrUtil.RemoveLastLineTerminator(previewCode);
			SourcePoint insertionPoint = GetInsertionPoint(cssRules);			
			ea.AddCodePreview(insertionPoint, previewCode);
		}

		private void cpMergeStyles_HidePreview(object sender, HideContentPreviewEventArgs ea) {
		}

		private void cpSplitStyle_LanguageSupported(LanguageSupportedEventArgs ea) {
			ea.Handled = AspHelper.IsWebLanguage(ea.LanguageID);
		}

		/// <summary>
		/// Available when the caret or the selection yields at least one declaration to split.
		/// </summary>
		private void cpSplitStyle_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			TextViewSelection selection = ea.Selection;
			List<CssPropertyDeclaration> propertiesToSplit = GetPropertiesToSplit(ea.SelectedNodes, ea.CodeActive, selection);
			if (propertiesToSplit == null || 0 >= propertiesToSplit.Count)
				return;
			ea.Available = true;
		}

		/// <summary>
		/// The declarations are removed first, then the new rule is inserted. Deleting them doesn't
		/// move the rule's start, which lies before them. Inserting first would shift the text
		/// their ranges refer to.
		/// </summary>
		private void cpSplitStyle_Apply(object sender, ApplyContentEventArgs ea) {
			TextViewSelection selection = ea.Selection;
			LanguageElement codeActive = ea.CodeActive;
			TextDocument doc = ea.TextDocument;
			if (codeActive == null || doc == null)
				return;
			CssStyleRule activeStyle = GetActiveStyle(codeActive);
			if (activeStyle == null)
				return;
			List<CssPropertyDeclaration> propertiesToSplit = GetPropertiesToSplit(ea.SelectedNodes, codeActive, selection);
			if (propertiesToSplit == null || 0 >= propertiesToSplit.Count)
				return;
			RemoveOldProperties(propertiesToSplit, doc);
			InsertNewStyle(activeStyle, propertiesToSplit);
		}

		/// <summary>
		/// Shows the new rule above the source rule and strikes through each declaration that would
		/// be removed.
		/// </summary>
		private void cpSplitStyle_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
			LanguageElement[] selectedNodes = ea.SelectedNodes;
			LanguageElement codeActive = ea.CodeActive;
			CssStyleRule activeStyle = GetActiveStyle(codeActive);
			if (codeActive == null)
				return;
	
			List<CssPropertyDeclaration> propertiesToSplit = GetPropertiesToSplit(selectedNodes, codeActive, ea.Selection);
			if (propertiesToSplit == null || 0 >= propertiesToSplit.Count)
				return;

			CssStyleRule splitedStyle = GetSplitedStyle(propertiesToSplit);
			if (splitedStyle == null)
				return;
			string previewCode = CodeRush.Language.GenerateElement(splitedStyle);
			previewCode = CodeRush.StrUtil.RemoveLastLineTerminator(previewCode);
			SourcePoint insertionPoint = GetInsertionPoint(new List<CssStyleRule> { activeStyle });

			ea.AddCodePreview(insertionPoint, previewCode);
			foreach (CssPropertyDeclaration prop in propertiesToSplit)
				ea.AddStrikethrough(prop.Range);
		}

		private void cpSplitStyle_HidePreview(object sender, HideContentPreviewEventArgs ea) {
		}

		private void EventNexus_EditorPaintForeground(DevExpress.CodeRush.Core.EditorPaintEventArgs ea) {
		}

		/// <summary>
		/// Created on first access, so callers never get null.
		/// </summary>
		public List<SourceRange> StrikeThroughRanges {
			get {
				if(_StrikeThroughRanges == null)
					_StrikeThroughRanges = new List<SourceRange>();
				return _StrikeThroughRanges;
			}
		}

		/// <summary>
		/// Records whether the paint handler is attached, so HidePreview detaches it only once.
		/// </summary>
		private bool _HandlingEditorForegroundPaint;
		private CodePreviewWindow _Preview;
		private List<SourceRange> _StrikeThroughRanges;
		#region Component Designer generated code
		public SplitMergeStylesPlugIn() {
			InitializeComponent();
		}
		/// <summary>
		/// The container holds both providers, so disposing it releases them.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Creates both providers in the component container and sets their hint text and options.
		/// It also wires each provider's five events to the handlers above.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SplitMergeStylesPlugIn));
			this.cpSplitStyle = new DevExpress.CodeRush.Core.CodeProvider(this.components);
			this.cpMergeStyles = new DevExpress.CodeRush.Core.CodeProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.cpSplitStyle)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpMergeStyles)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// cpSplitStyle
			// 
			this.cpSplitStyle.ActionHintText = "Split Style";
			this.cpSplitStyle.AutoActivate = true;
			this.cpSplitStyle.AutoUndo = true;
			this.cpSplitStyle.Description = "Breaks an existing style at the caret into two styles.";
			this.cpSplitStyle.NeedsSelection = false;
			this.cpSplitStyle.ProviderName = "Split Style";
			this.cpSplitStyle.Register = true;
			this.cpSplitStyle.SupportsAsyncMode = false;
			this.cpSplitStyle.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cpSplitStyle_LanguageSupported);
			this.cpSplitStyle.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpSplitStyle_Apply);
			this.cpSplitStyle.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.cpSplitStyle_HidePreview);
			this.cpSplitStyle.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpSplitStyle_CheckAvailability);
			this.cpSplitStyle.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpSplitStyle_PreparePreview);
			// 
			// cpMergeStyles
			// 
			this.cpMergeStyles.ActionHintText = "Merge Syles";
			this.cpMergeStyles.AutoActivate = true;
			this.cpMergeStyles.AutoUndo = true;
			this.cpMergeStyles.Description = "Combines selected styles into a single style.";
			this.cpMergeStyles.NeedsSelection = false;
			this.cpMergeStyles.ProviderName = "Merge Styles";
			this.cpMergeStyles.Register = true;
			this.cpMergeStyles.SupportsAsyncMode = false;
			this.cpMergeStyles.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cpMergeStyles_LanguageSupported);
			this.cpMergeStyles.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpMergeStyles_Apply);
			this.cpMergeStyles.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.cpMergeStyles_HidePreview);
			this.cpMergeStyles.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpMergeStyles_CheckAvailability);
			this.cpMergeStyles.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpMergeStyles_PreparePreview);
			((System.ComponentModel.ISupportInitialize)(this.cpSplitStyle)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpMergeStyles)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		private DevExpress.CodeRush.Core.CodeProvider cpSplitStyle;
		private DevExpress.CodeRush.Core.CodeProvider cpMergeStyles;
		private System.ComponentModel.IContainer components;
		#endregion
	}
}
