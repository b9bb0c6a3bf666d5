/*
 * Offers a refactoring that deletes the HTML attribute under the caret when nothing is selected.
 * GetAttributeRange decides which span to remove so that the whitespace between the remaining
 * attributes stays tidy. Apply deletes that span and PreparePreview strikes through the same span,
 * so the preview matches the result.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.ASP;
using HtmlElement = DevExpress.CodeRush.StructuralParser.HtmlElement;

namespace Refactor_Attributes
{
	public class RemoveAttributePlugIn : StandardPlugIn
	{
		// ZenmeRix-generated fields
		#region Component Designer generated code
		private CodeProvider rpRemoveAttribute;
		private System.ComponentModel.IContainer components;

		public RemoveAttributePlugIn()
		{
			// Required by Designer
			InitializeComponent();

			LoadUserInterfaceText();
		}

		public void LoadUserInterfaceText()
		{
			rpRemoveAttribute.DisplayName = DevExpress.Refactor.Core.UI.RemoveAttribute.Name;
			rpRemoveAttribute.Description = DevExpress.Refactor.Core.UI.RemoveAttribute.Description;
			rpRemoveAttribute.ActionHintText = DevExpress.Refactor.Core.UI.RemoveAttribute.Name;
		}
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
			// Make your initialization calls here
		}

		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
			// Clean up any initializations here
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			rpRemoveAttribute = new DevExpress.CodeRush.Core.CodeProvider(components);
			((System.ComponentModel.ISupportInitialize)(this.rpRemoveAttribute)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpRemoveAttribute
			// 
			this.rpRemoveAttribute.ActionHintText = "$Remove Attribute";
			this.rpRemoveAttribute.AutoActivate = true;
			this.rpRemoveAttribute.AutoUndo = true;
			this.rpRemoveAttribute.Description = "$Removes this attribute.";
			this.rpRemoveAttribute.ProviderName = "Remove Attribute";
			this.rpRemoveAttribute.Register = true;
			this.rpRemoveAttribute.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpRemoveAttribute_CheckAvailability);
			this.rpRemoveAttribute.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpRemoveAttribute_PreparePreview);
			this.rpRemoveAttribute.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpRemoveAttribute_LanguageSupported);
			this.rpRemoveAttribute.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRemoveAttribute_Apply);
			((System.ComponentModel.ISupportInitialize)(this.rpRemoveAttribute)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}

		#endregion

		//Delete code from start attribute name to end of attribute value.
		//There should be no space after the attribute name when the delete occurs.
		//The white-space before the attribute name should be left alone.
		private SourceRange GetAttributeRange(HtmlAttribute attribute)
		{
			if (attribute == null)
			{
				return SourceRange.Empty;
			}

			SourceRange attributeRange = attribute.Range;

			// Remove after element (if exists)
			HtmlAttribute nextElement = attribute.NextCodeSibling as HtmlAttribute;
			if (nextElement != null)
			{
				// With a following attribute, the span runs from this attribute's start to the
				// next one's start, taking the separating whitespace with it; e.g. removing a from
				// a="1" b="2" leaves b="2".
				attributeRange = new SourceRange(attribute.Range.Start, nextElement.Range.Start);
				return attributeRange;
			}
			// Remove before element (if exists)
			HtmlAttribute prevElement = attribute.PreviousCodeSibling as HtmlAttribute;
			if (prevElement != null)
			{
				// Do not trim last char of previous element
				attributeRange = new SourceRange(prevElement.Range.End, attribute.Range.End);
				return attributeRange;
			}
			HtmlElement parentElement = attribute.Parent as HtmlElement;
			if (parentElement == null)
			{
				// With no sibling attribute and no parent element, only the attribute's own range
				// is removed.
				return attributeRange;
			}
			// Remove region
			SourcePoint start = parentElement.NameRange.End;
			SourcePoint end = attribute.Range.End;
			attributeRange = new SourceRange(start, end);
			return attributeRange;
		}

        private void rpRemoveAttribute_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // Handle 'Asp' and 'Razor' languages
            ea.Handled = AspHelper.IsAspLanguage(ea.LanguageID);
        }

		private void rpRemoveAttribute_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			HtmlAttribute attribute = ea.Element as HtmlAttribute;
			if (attribute == null)
			{
				return;
			}

			if (ea.TextView.Selection.Exists)
			{
				return;
			}
            
			ea.Availability = RefactoringAvailability.Available;
		}

		private void rpRemoveAttribute_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			HtmlAttribute attribute = ea.Element as HtmlAttribute;
			if (attribute == null)
			{
				return;
			}
			SourceRange attributeRange = GetAttributeRange(attribute);
			if (attributeRange.IsEmpty)
			{
				return;
			}
			// The range comes from the same GetAttributeRange call that PreparePreview uses, so
			// the deleted text is exactly the text shown struck through.
			ea.TextDocument.DeleteText(attributeRange);
		}

		private void rpRemoveAttribute_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
			HtmlAttribute attribute = ea.Element as HtmlAttribute;
			if (attribute == null)
			{
				return;
			}

			SourceRange attributeRange = GetAttributeRange(attribute);
			ea.AddStrikethrough(attributeRange);
		}
	}
}
