using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;
using Refactor_Tags;
using DevExpress.Refactor.Core.ASP;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.ZenmeRix.Utils;

namespace Refactor_RemoveTag
{
	partial class RemoveTagPlugIn
	{
		/// <summary> 
		/// Required by the DevExpress.CodeRush. Do not modify!
		/// </summary>
		private System.ComponentModel.IContainer components;

		#region COMPONENT DESIGNER GENERATED CODE
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			this.rpRemoveTag = new DevExpress.CodeRush.Core.CodeProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpRemoveTag)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// RemoveTag
			// 
			this.rpRemoveTag.ActionHintText = "$";
			this.rpRemoveTag.AutoActivate = true;
			this.rpRemoveTag.AutoUndo = true;
			this.rpRemoveTag.Description = "$Removes a tag pair while preserving inner content.";
			this.rpRemoveTag.ExclusiveAvailabilityBehavior = DevExpress.CodeRush.Core.ExclusiveAvailabilityBehavior.Visible;
			this.rpRemoveTag.ProviderName = "Remove Tag";
			this.rpRemoveTag.Register = true;
			this.rpRemoveTag.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(rpRemoveTag_CheckAvailability);
			this.rpRemoveTag.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(rpRemoveTag_PreparePreview);
			this.rpRemoveTag.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(rpRemoveTag_LanguageSupported);
			this.rpRemoveTag.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(rpRemoveTag_Apply);
			((System.ComponentModel.ISupportInitialize)(this.rpRemoveTag)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion
	}
}
