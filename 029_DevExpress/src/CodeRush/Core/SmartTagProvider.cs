using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
	/// <summary>
	/// Inherit from this class to create custom smart tags.
	/// </summary>
	public class SmartTagProvider : SmartTagProviderBase
	{
		private System.ComponentModel.Container components = null;
		public SmartTagProvider()
		{
			InitializeComponent();
		}

		public SmartTagProvider(System.ComponentModel.IContainer container)
		{ 
			// Adding this provider to the container makes the container dispose it along with its
			// other components. A null container throws here.
			container.Add(this);
			InitializeComponent(); 
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			// Base cleanup runs even when disposing is false.
			base.Dispose(disposing);
		}

		#region Overridables

		protected internal override string ExtensionCategory { get { return "SmartTags"; } }

		public override bool IsLanguageSupported(string languageID)
		{
			LanguageSupportedEventArgs ea = GetLanguageSupportedArgs(languageID);
			// Defaults to true, so a tag with no LanguageSupported handler works in every
			// language. A handler must clear Handled to reject a language.
			ea.Handled = true;
			if (LanguageSupported != null)
				LanguageSupported(ea);
			return ea.Handled;
		}

		#endregion

        [Category("Refactoring"), Description(@"Handle this optional event if you want to restrict your smart tag to one or more programming languages. If you do not handle this event, your smart tag will be available in all programming languages.")]
        public event LanguageSupportedEventHandler LanguageSupported;
	}
}
