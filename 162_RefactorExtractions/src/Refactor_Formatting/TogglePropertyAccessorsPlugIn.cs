/*
 * Registers two refactoring providers, one that collapses a property's get and set accessors and
 * one that expands them. Each availability handler finds the property at the caret, validates it,
 * and stores which accessors qualify in a field for its operation. The matching Apply handler
 * reads that field back, so it relies on an earlier availability check for the same operation.
 * Apply clones the accessors, binds their ranges and the property range to the document, rewrites
 * each qualifying accessor while an operation-specific rule changer is held, formats the property,
 * and unbinds in a finally block.
 */
namespace Refactor_Formatting {
	using System;
	using DevExpress.CodeRush.Core;
	using DevExpress.CodeRush.PlugInCore;
	using DevExpress.CodeRush.StructuralParser;
	using DevExpress.Refactor.Core;
	using DevExpress.Refactor.Diagnostics;
	using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;

	public class TogglePropertyAccessorsPlugIn:StandardPlugIn {

		RefactoringProvider rpCollapseAccessors;
		RefactoringProvider rpExpandAccessors;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// InitializeComponent must run first, because LoadUserInterfaceText dereferences both
		/// providers, which are still null before it.
		/// </summary>
		public TogglePropertyAccessorsPlugIn() {
			InitializeComponent();
			LoadUserInterfaceText();
		}

		/// <summary>
		/// Overwrites the design-time captions and descriptions assigned in InitializeComponent
		/// with the UI strings.
		/// </summary>
		public void LoadUserInterfaceText() {
			this.rpCollapseAccessors.DisplayName = UI.CollapseAccessors.Name;
			this.rpCollapseAccessors.Description = UI.CollapseAccessors.Description;
			this.rpCollapseAccessors.ActionHintText = UI.CollapseAccessors.Name;
			this.rpExpandAccessors.DisplayName = UI.ExpandAccessors.Name;
			this.rpExpandAccessors.Description = UI.ExpandAccessors.Description;
			this.rpExpandAccessors.ActionHintText = UI.ExpandAccessors.Name;
		}
		
		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}

		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}

		/// <summary>
		/// Both providers are owned by the components container, and their properties and event
		/// handlers are set between BeginInit and EndInit.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.rpCollapseAccessors = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			this.rpExpandAccessors = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpCollapseAccessors)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpExpandAccessors)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.rpCollapseAccessors.ActionHintText = "$Collapse Accessors";
			this.rpCollapseAccessors.AutoActivate = true;
			this.rpCollapseAccessors.AutoUndo = true;
			this.rpCollapseAccessors.Description = "$Collapses simple getter or setter code onto a single line.";
			this.rpCollapseAccessors.ProviderName = "Collapse Accessors";
			this.rpCollapseAccessors.Register = true;
			this.rpCollapseAccessors.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpCollapseAccessors_CheckAvailability);
			this.rpCollapseAccessors.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpCollapseAccessors_PreparePreview);
			this.rpCollapseAccessors.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpCollapseAccessors_HidePreview);
			this.rpCollapseAccessors.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpCollapseAccessors_Apply);
			this.rpExpandAccessors.ActionHintText = "$Expand Accessors";
			this.rpExpandAccessors.AutoActivate = true;
			this.rpExpandAccessors.AutoUndo = true;
			this.rpExpandAccessors.Description = "$Expands single-line getter or setter code onto multiple lines.";
			this.rpExpandAccessors.ProviderName = "Expand Accessors";
			this.rpExpandAccessors.Register = true;
			this.rpExpandAccessors.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExpandAccessors_CheckAvailability);
			this.rpExpandAccessors.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpExpandAccessors_PreparePreview);
			this.rpExpandAccessors.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpExpandAccessors_HidePreview);
			this.rpExpandAccessors.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExpandAccessors_Apply);
			((System.ComponentModel.ISupportInitialize)(this.rpCollapseAccessors)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpExpandAccessors)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}

		/// <summary>
		/// A null accessor is invalid. Expand needs only the height check. Collapse also requires a
		/// body with at most one node, so a getter holding two statements is rejected for Collapse
		/// but allowed for Expand.
		/// </summary>
		private bool IsValidAccessor(Accessor accessor, AccessorOperation operation) {
			bool isValidAccessor = accessor != null && AccessorHelper.IsValidAccessorHeight(accessor, operation);
			if((operation == AccessorOperation.Expand) && isValidAccessor)
				return true;

			if(isValidAccessor)
				return AccessorHelper.ContainsSingleNodeOrNoNodes(accessor);

			return false;
		}

		/// <summary>
		/// The output is reset to None first, so a null property never leaves a stale value. A
		/// valid getter alone gives Getter, and both valid gives Both.
		/// </summary>
		private void CheckPropertyAccessors(Property property, AccessorOperation operation, ref AccessorsList accessorList) {
			accessorList = AccessorsList.None;

			if(property == null)
				return;

			Accessor getAccessor = property.Getter;
			Accessor setAccessor = property.Setter;			
			bool isValidGetAccessor = false;
			bool isValidSetAccessor = false;

			if(IsValidAccessor(getAccessor, operation))
				isValidGetAccessor = true;

			if(IsValidAccessor(setAccessor, operation))
				isValidSetAccessor = true;

			if(isValidGetAccessor && isValidSetAccessor)
				accessorList = AccessorsList.Both;
			else if(isValidGetAccessor)
				accessorList = AccessorsList.Getter;
			else if(isValidSetAccessor)
				accessorList = AccessorsList.Setter;
			else
				accessorList = AccessorsList.None;
		}

		/// <summary>
		/// The plural caption is chosen only for Both. Getter or Setter get the single caption, and
		/// any other operation leaves the caption empty.
		/// </summary>
		private void SetupDisplayMenu(CheckAvailabilityEventArgs ea, AccessorOperation operation, AccessorsList accessorsList) {
			string caption = String.Empty;
			switch(operation)
			{
				case AccessorOperation.Collapse:
					if(accessorsList == AccessorsList.Both)
						caption = UI.CollapseAccessors.NameMulti;
					else
						caption = UI.CollapseAccessors.NameSingle;
					break;
				case AccessorOperation.Expand:
					if(accessorsList == AccessorsList.Both)
						caption = UI.ExpandAccessors.NameMulti;
					else
						caption = UI.ExpandAccessors.NameSingle;
					break;
				default:
					break;
			}

			ea.MenuCaption = caption;
			ea.HintCaption = caption;
		}

		/// <summary>
		/// Basic languages and any failed property check return before CheckPropertyAccessors, so
		/// the refactoring is offered only when at least one accessor qualifies.
		/// </summary>
		private void CheckAvailability(CheckAvailabilityEventArgs ea, AccessorOperation operation, ref AccessorsList accessorsList) {
			if(CodeRush.Language.IsBasic) return;
			
			Property activeProperty = AccessorHelper.GetActiveProperty(ea.Element);
			if(activeProperty == null)
				return;

			if(!AccessorHelper.IsValidProperty(activeProperty)) return;
			if(!AccessorHelper.AreValidPropertyAttributes(activeProperty)) return;
			if(!AccessorHelper.IsValidPropertySelection(activeProperty, ea.TextView.Selection, ea.Caret)) return;
			
			CheckPropertyAccessors(activeProperty, operation, ref accessorsList);

			if(accessorsList != AccessorsList.None) {
				SetupDisplayMenu(ea, operation, accessorsList);
				ea.Availability = RefactoringAvailability.SelectionAvailable;
			}
		}

		/// <summary>
		/// Bound before any edit, so the ranges used after the first replacement refer to the
		/// document's live text.
		/// </summary>
		private void BindSourceRanges(TextDocument document, Accessor[] accessors, SourceRange propertyRange) {
			if(document == null || accessors == null || accessors.Length == 0) return;
			propertyRange.BindToCode(document);
			// Each slot is checked separately, because GetPropertyAccessors leaves a slot null
			// when that accessor is missing.
			if(accessors.Length > 0 && accessors[0] != null) accessors[0].Range.BindToCode(document);
			if(accessors.Length > 1 && accessors[1] != null) accessors[1].Range.BindToCode(document);
		}

		private void RemoveRangeBindings(SourceRange propertyRange, Accessor[] accessors) {
			if(accessors == null || accessors.Length == 0) return;
			propertyRange.RemoveAllBindings();
			if(accessors.Length > 0 && accessors[0] != null) accessors[0].Range.RemoveAllBindings();
			if(accessors.Length > 1 && accessors[1] != null) accessors[1].Range.RemoveAllBindings();
		}

		/// <summary>
		/// Slot 0 holds the later accessor when both exist, so this asks whether the later accessor
		/// starts on the line where the earlier one ends, as in "get { return x; } set { x = value;
		/// }".
		/// </summary>
		private bool AccessorsOnTheSameLine(Accessor[] accessors) {
			if(accessors == null) return false;
			if(accessors.Length != 2) return false;
			if(accessors[0] == null || accessors[1] == null) return false;
			return accessors[0].StartLine == accessors[1].EndLine;
		}

		/// <summary>
		/// Returns two slots. With one accessor, the slots are getter then setter and the missing
		/// one is null. With both, they are clones, reversed when the setter comes later, so the
		/// later accessor is always in slot 0.
		/// </summary>
		private Accessor[] GetPropertyAccessors(Property property) {
			Accessor[] accessorArray = new Accessor[2];

			if(property == null) return accessorArray;

			Get get = property.Getter;
			Set set = property.Setter;
			accessorArray[0] = get;
			accessorArray[1] = set;
			if(set != null && get != null) {           
				accessorArray[0] = (Get)property.Getter.Clone(); // Don't modify the inner copy
				accessorArray[1] = (Set)property.Setter.Clone(); // Don't modify the inner copy
				if(set.Range.StartsAfter(get.Range))
					Array.Reverse(accessorArray);
			}
			return accessorArray;
		}

		private void TogglePropertyAccessor(TextDocument document, Accessor accessor, AccessorOperation operation, AccessorsList accessorList, bool onTheSameLine) {
			if(document == null || accessor == null)
				return;

			// The empty branches act as a filter: for example, a Set accessor with accessorList
			// Getter returns without editing.
			if(accessor.ElementType == LanguageElementType.Get && (accessorList == AccessorsList.Getter || accessorList == AccessorsList.Both)) {}
			else if(accessor.ElementType == LanguageElementType.Set && (accessorList == AccessorsList.Setter || accessorList == AccessorsList.Both)) { }
			else
				return;

			Accessor clonedAccessor = (Accessor)accessor.Clone(); 
			string code = string.Empty;
			switch(operation) {
				case AccessorOperation.Collapse:
					code = AccessorHelper.CollapseAccessor(clonedAccessor);
					break;
				case AccessorOperation.Expand:
					code = AccessorHelper.ExpandAccessor(clonedAccessor);
					break;
				default:
					break;
			}
			// Only the second call can pass true, which puts a line break between the earlier
			// accessor and the later one that shared its line.
			if(onTheSameLine) {
				code += "\r\n";
			}
			AccessorHelper.ReplaceAccessorCode(document, clonedAccessor, code, false);
		}

		/// <summary>
		/// The changer is built for the active language. Collapse turns on single-line placement
		/// for simple accessors and the related brace rules, and Expand turns off the single-line
		/// accessor rule. The caller disposes it through using.
		/// </summary>
		private IRuleChanger GetRuleChanger(AccessorOperation operation) {
			IRuleChanger active = CodeRush.CodeStyle.Formatting.GetRuleChanger(ParserLanguage.FromString(CodeRush.Language.Active));
			switch(operation) {
				case AccessorOperation.Collapse:
					active.AddRuleValue("Place simple accessor on single line", true);
					active.AddRuleValue("Place open brace on new line for lambda expressions", true);
					active.AddRuleValue("Place open brace on new line for anonymous methods", true);
					active.AddRuleValue("Place simple anonymous method on single line", true);
					break;
				case AccessorOperation.Expand:
					active.AddRuleValue("Place simple accessor on single line", false);
					break;
				default:
					break;
			}
			return active;
		}

		private void ApplyRefactoring(ApplyRefactoringEventArgs ea, AccessorOperation operation, AccessorsList accessorList) {
			Property activeProperty = AccessorHelper.GetActiveProperty(ea.Element);
			if(activeProperty == null) {
				Log.SendErrorWithStackTrace("Active Property is null.");
				return;
			}

			// The range is cloned so that binding and unbinding act on this copy and not on the
			// property's own range.
			SourceRange propertyRange = activeProperty.Range.Clone();			
			Accessor[] propertyAccessors = GetPropertyAccessors(activeProperty);

			try {
				using(this.GetRuleChanger(operation)) {
					BindSourceRanges(ea.TextDocument, propertyAccessors, propertyRange);
					bool onTheSameLine;
					onTheSameLine = AccessorsOnTheSameLine(propertyAccessors);
					// Slot 0 is the later accessor, so rewriting it first leaves the earlier
					// accessor's text position unchanged before the second replacement.
					TogglePropertyAccessor(ea.TextDocument, propertyAccessors[0], operation, accessorList, false);
					TogglePropertyAccessor(ea.TextDocument, propertyAccessors[1], operation, accessorList, onTheSameLine);
					// Formatting runs once, after both replacements, over the bound property
					// range.
					ea.TextDocument.Format(propertyRange);
				}
			}
			finally {
				// Bindings are removed even when an edit or the formatting throws.
				RemoveRangeBindings(propertyRange, propertyAccessors);
			}
		}
		#region Event Handlers
		private void rpCollapseAccessors_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
			// The result is stored in _CollapsableAccessors so rpCollapseAccessors_Apply can read
			// it.
			CheckAvailability(ea, AccessorOperation.Collapse, ref _CollapsableAccessors);
		}

		private void rpCollapseAccessors_Apply(object sender, ApplyRefactoringEventArgs ea) {
			ApplyRefactoring(ea, AccessorOperation.Collapse, _CollapsableAccessors);
		}

		private void rpExpandAccessors_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
			CheckAvailability(ea, AccessorOperation.Expand, ref _ExpandableAccessors);
		}

		private void rpExpandAccessors_Apply(object sender, ApplyRefactoringEventArgs ea) {
			ApplyRefactoring(ea, AccessorOperation.Expand, _ExpandableAccessors);
		}

		private void rpCollapseAccessors_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
		}

		private void rpCollapseAccessors_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
		}

		private void rpExpandAccessors_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
		}

		private void rpExpandAccessors_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
		}
		#endregion
		/// <summary>
		/// These fields hold the last availability result for each operation. CheckAvailability
		/// writes them and ApplyRefactoring reads them.
		/// </summary>
		private AccessorsList _CollapsableAccessors;
		private AccessorsList _ExpandableAccessors;
		}

}
