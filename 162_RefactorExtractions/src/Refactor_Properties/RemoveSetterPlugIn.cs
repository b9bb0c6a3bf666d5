/*
 * Offers a refactoring that removes a property's setter and turns writes to the property into
 * writes to the field that the setter assigns. It is available when the caret is on the setter's
 * keyword and CodeRush.Content.IsAvailable accepts this provider for that setter. Apply runs
 * inside one multi-file compound action. SetupSetterReplacer reads the field name from the
 * setter's first statement and queues a FileChange for each reference to the property in the
 * enclosing type that sits on an assignment's left side. RemoveSetter then queues the regenerated
 * property text, and ApplyFileChangeCollection applies all queued changes and reformats around
 * each one. PreparePreview repeats the reference search to show the same edits.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using static DevExpress.Refactor.Core.UI;
using System;
using System.Linq;
namespace Refactor_Properties {
	public class RemoveSetterPlugIn : StandardPlugIn {
		FileChangeCollection _ChangeCollection;
		string _FieldReferenceName;
		public RemoveSetterPlugIn() {
			InitializeComponent();
			// InitializeComponent sets CodeIssueMessage to null and the texts to "$" placeholders.
			// The call after it overwrites them.
			LoadUserInterfaceText();
		}
		public void LoadUserInterfaceText() {
			rpRemoveSetter.DisplayName = DevExpress.Refactor.Core.UI.RemoveSetter.Name;
			rpRemoveSetter.Description = DevExpress.Refactor.Core.UI.RemoveSetter.Description;
			rpRemoveSetter.ActionHintText = DevExpress.Refactor.Core.UI.RemoveSetter.ActionHintText;
			rpRemoveSetter.CodeIssueMessage = "Redundant private setter";
		}
		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RemoveSetterPlugIn));
			this.rpRemoveSetter = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpRemoveSetter)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpRemoveSetter
			// 
			this.rpRemoveSetter.ActionHintText = "$Remove Setter";
			this.rpRemoveSetter.AutoActivate = true;
			this.rpRemoveSetter.AutoUndo = true;
			this.rpRemoveSetter.ApplicationSphere.MemberSignature = true;
			this.rpRemoveSetter.CodeIssueMessage = null;
			this.rpRemoveSetter.Description = "$Removes a private property setter that simply assigns a value to a field withou" +
    "t any side-effects.";
			this.rpRemoveSetter.NeedsSelection = false;
			this.rpRemoveSetter.ParentMenu = null;
			this.rpRemoveSetter.ProviderName = "Remove Private Setter";
			this.rpRemoveSetter.Register = true;
			this.rpRemoveSetter.RequiresSubMenuChoice = false;
			this.rpRemoveSetter.SupportsAsyncMode = false;
			this.rpRemoveSetter.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpRemoveSetter_CheckAvailability);
			this.rpRemoveSetter.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRemoveSetter_Apply);
			this.rpRemoveSetter.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpRemoveSetter_PreparePreview);
			((System.ComponentModel.ISupportInitialize)(this.rpRemoveSetter)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#region Refactor Provider Fields
		DevExpress.Refactor.Core.RefactoringProvider rpRemoveSetter;
		#endregion    //Refactor Provider Fields.
		System.ComponentModel.IContainer components;
		/// <summary>
		/// Only the span from the setter's start to the end of its name counts, for example
		/// `private set`. An existing selection doesn't block availability here.
		/// </summary>
		bool IsValidSelection(Set setter, TextViewSelection selection, SourcePoint caret) {
			if (setter == null || selection == null)
				return false;
			SourceRange range = new SourceRange(setter.Range.Start, setter.NameRange.End);
			return range.Contains(caret);
		}
		RefactoringAvailability GetAvailability(DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea) {
			if (ea == null)
				return RefactoringAvailability.NotAvailable;
			Set setter = GetActiveSetter(ea.Element);
			if (setter == null)
				return RefactoringAvailability.NotAvailable;
			if (!IsValidSelection(setter, ea.TextView.Selection, ea.Caret))
				return RefactoringAvailability.NotAvailable;
			// Once the caret position passes, the final decision belongs to
			// CodeRush.Content.IsAvailable for this provider and setter.
			if (CodeRush.Content.IsAvailable(rpRemoveSetter, setter))
				return RefactoringAvailability.Available;
			return RefactoringAvailability.NotAvailable;
		}
		Set GetActiveSetter(LanguageElement element) {
			if (element == null)
				return null;
			Set setter = element as Set;
			if (setter == null)
				setter = element.GetParent(LanguageElementType.Set) as Set;
			return setter;
		}
		/// <summary>
		/// ApplyChanges returns the file ranges it changed. Each range is reformatted in that
		/// file's text buffer, which is opened when it isn't already loaded.
		/// </summary>
		void ApplyFileChangeCollection() {
			if (this._ChangeCollection != null) {
				var fileSourceRanges = CodeRush.File.ApplyChanges(_ChangeCollection, false);
				foreach (FileSourceRange fileSourceRange in fileSourceRanges) {
					var fileName = fileSourceRange.File.Name;
					var fileTextBuffer = GetFileTextBuffer(fileName);
                    if (fileTextBuffer != null)
					    FormatTextBufferChange(fileTextBuffer, fileSourceRange.Range);

				}
			}
		}
		/// <summary>
		/// Reads _FieldReferenceName and adds to _ChangeCollection. SetupSetterReplacer must set
		/// the name first, and ApplyRefactoring must create the collection first. With the field
		/// name "_count", `Count = 5;` is queued to become `_count = 5;`.
		/// </summary>
		void FillReplacerWithChangeElements(LanguageElementCollection references) {
			if (references == null)
				return;
			for (int i = 0; i < references.Count; i++) {
				var reference = references[i];
				if (reference.FileNode != null && IsValidMethodReference(reference)) {
					FileChange fileChange = new FileChange(reference.FileNode.Name, reference.NameRange, _FieldReferenceName);
					_ChangeCollection.Add(fileChange);
				}
			}
		}
		void FormatTextBufferChange(DevExpress.ZenmeRix.TextBuffers.ITextBuffer buffer, SourceRange range) {
			if (buffer == null)
				return;
			var updatedRange = range;
			updatedRange.Start.Line--;
			updatedRange.End.Line++;
			buffer.Format(updatedRange);
		}
		DevExpress.ZenmeRix.TextBuffers.ITextBuffer GetFileTextBuffer(string fileName) {
			var textBuffer = CodeRush.TextBuffers[fileName];
			if (textBuffer == null)
				textBuffer = CodeRush.TextBuffers.Open(fileName);
			return textBuffer;
		}
        LanguageElement GetSetterScope(Set setter) {
			if (setter == null)
				return null;
			return setter.GetParentClassInterfaceStructOrModule();
		}
		/// <summary>
		/// Accepts a reference only when it lies inside the left side of its nearest enclosing
		/// assignment. In `Count = 5;` it qualifies. In `x = Count;` it doesn't, and neither does a
		/// reference with no assignment above it.
		/// </summary>
		bool IsValidMethodReference(LanguageElement reference) {
			if (reference == null)
				return false;
			Assignment assignment = reference.GetParent(LanguageElementType.Assignment) as Assignment;
			if (assignment == null)
				return false;
			if (assignment.LeftSide == null)
				return false;
			SourceRange lhsRange = assignment.LeftSide.Range;
			SourceRange referenceRange = reference.Range;
			if (!lhsRange.Contains(referenceRange))
				return false;
			return true;
		}
		void SetupSetterReplacer(Property property, Set setter) {
			if (property == null || setter == null || setter.NodeCount == 0)
				return;
			// The field name comes only from the setter's first node. For `set { _count = value;
			// }` it is "_count". Without a name, no references are queued.
			Assignment assignment = setter.Nodes[0] as Assignment;
			if (assignment != null && assignment.LeftSide != null)
				_FieldReferenceName = assignment.LeftSide.Name;
			if (CodeRush.StrUtil.IsNullOrEmpty(_FieldReferenceName))
				return;
			// References are searched only within the class, interface, struct or module that
			// contains the setter.
			LanguageElement parent = GetSetterScope(setter);
			if (parent == null)
				return;
			ReferenceSearcher finder = new ReferenceSearcher();
			LanguageElementCollection references = finder.FindReferences(parent, property);
			if (references == null || references.Count == 0)
				return;
			FillReplacerWithChangeElements(references);
		}
		void RemoveSetter(TextDocument document, Property property) {
			if (document == null || property == null || property.FileNode == null)
				return;
			// The original range is what gets replaced. Nodes are removed from clonedProperty, not
			// from property, and the text generated from it is queued against propertyRange.
			SourceRange propertyRange = property.Range.Clone();
			Property clonedProperty = property.Clone() as Property;
			Set setter = clonedProperty.Setter;
			if (setter != null) {
				// A visibility specifier directly before the setter, such as the `private` of
				// `private set`, is removed along with it.
				MemberVisibilitySpecifier separator = setter.PreviousNode as MemberVisibilitySpecifier;
				if (separator != null)
					clonedProperty.RemoveNode(separator);
				clonedProperty.RemoveNode(setter);
			}
			// In Basic, a property without a setter must be marked ReadOnly. In other languages
			// the flag is cleared.
			clonedProperty.IsReadOnly = CodeRush.Language.IsBasic;
			// The trailing line terminator is stripped, so the replacement doesn't add an extra
			// line break after the property's range.
			string newText = CodeRush.StrUtil.RemoveLastLineTerminator(CodeRush.Language.GenerateElement(clonedProperty));
			string fileName = property.FileNode.Name;
			_ChangeCollection.Add(new FileChange(fileName, propertyRange, newText));			
		}
		void ApplyRefactoring(TextDocument document, Set setter) {
			if (document == null) {
				DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active TextDocument is null.");
				return;
			}
			if (setter == null) {
				DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active Setter is null.");
				return;
			}
			Property property = setter.GetParentProperty();
			if (property == null) {
				DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active Property is null.");
				return;
			}
			// Every queued change is grouped under one action. It is closed in finally, even if a
			// step throws.
			var action = CodeRush.TextBuffers.NewMultiFileCompoundAction(DevExpress.Refactor.Core.UI.RemoveSetter.Name, true);
			try {
				// A new collection is created for each Apply. Reference rewrites are queued before
				// the property replacement, and all of them are applied together.
				_ChangeCollection = new FileChangeCollection();
				SetupSetterReplacer(property, setter);
				RemoveSetter(document, property);
				ApplyFileChangeCollection();
			}
			finally {
				action.Close();
			}

		}
		void InitializeFields() {
			_FieldReferenceName = null;
		}
		void rpRemoveSetter_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea) {
			InitializeFields();
			ea.Availability = GetAvailability(ea);
		}
		void rpRemoveSetter_Apply(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea) {
			Set setter = GetActiveSetter(ea.Element);
			ApplyRefactoring(ea.TextDocument, setter);
		}
		void rpRemoveSetter_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
			Set setter = GetActiveSetter(ea.Element);
			if (setter == null)
				return;
			// Uses the same field-name lookup as SetupSetterReplacer, but only for display. The
			// setter's strikethrough is added before the scope search, so it appears even when no
			// references are found.
			Assignment assignment = setter.Nodes[0] as Assignment;
			if (assignment != null && assignment.LeftSide != null)
				_FieldReferenceName = assignment.LeftSide.Name;
			if (string.IsNullOrEmpty(_FieldReferenceName))
				return;
			Property property = setter.Parent as Property;
			ea.AddStrikethrough(setter.Range);
			LanguageElement parent = GetSetterScope(setter);
			if (parent == null)
				return;
			ReferenceSearcher finder = new ReferenceSearcher();
			LanguageElementCollection references = finder.FindReferences(parent, property);
			if (references == null || references.Count == 0)
				return;
			for (int i = 0; i < references.Count; i++) {
				var reference = references[i];
				if (reference.FileNode != null && IsValidMethodReference(reference))
					ea.AddPreviewForChange(reference.NameRange, _FieldReferenceName);
			}
		}
	}
}
