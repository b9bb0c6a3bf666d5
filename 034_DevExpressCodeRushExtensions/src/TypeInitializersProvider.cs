/*
 * Event-based type initializers provider. An optional LanguageSupported handler decides which
 * languages it applies to. GetTypeInitializers handlers fill in fresh event arguments for each
 * request about a type reference expression.
 */
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.CodeDom;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Extensions
{
	public class TypeInitializersProvider : TypeInitializersProviderBase
	{
		private GetTypeInitializersEventArgs _GetTypeInitializersEventArgs;

		public TypeInitializersProvider() { }

		public TypeInitializersProvider(IContainer container)
		{
			// Registers this component with the container passed in.
			container.Add((IComponent)this);
		}

		protected override string ExtensionCategory
		{
			get
			{
				return "TypeInitializers";
			}
		}

		/// <summary>
		/// With no LanguageSupported handler every language is accepted. With a handler, the result
		/// is ea.Handled, so the handler must set Handled to true to accept the language.
		/// </summary>
		public override bool IsLanguageSupported(string languageID)
		{
			bool result = true;

			if (this.LanguageSupported != null)
			{
				LanguageSupportedEventArgs ea = base.GetLanguageSupportedArgs(languageID);
				this.LanguageSupported(ea);
				result = ea.Handled;
			}
			return result;
		}

		public override GetTypeInitializersEventArgs OnGetTypeInitializers(TypeReferenceExpression type, string languageID)
		{
			// Returns null when nothing is attached, so callers must allow for a null result.
			if (GetTypeInitializers == null)
				return null;

			// New arguments are built on each call. The field keeps only the latest ones, which
			// are returned after the handlers run.
			_GetTypeInitializersEventArgs = new GetTypeInitializersEventArgs(type, languageID);
			GetTypeInitializers(_GetTypeInitializersEventArgs);

			return _GetTypeInitializersEventArgs;
		}

		[System.ComponentModel.Category("ZenmeRix")]
		[System.ComponentModel.Description("Handle this event to return one or more custom TypeInitializers.")]
		public event GetTypeInitializersEventHandler GetTypeInitializers;

		[System.ComponentModel.Category("ZenmeRix")]
		[System.ComponentModel.Description("Handle this optional event if you want to restrict your TypeInitializersProvider to one or more programming languages. If you do not handle this event, the ZenmeRix makes your TypeInitializersProvider available in all programming languages.")]
		public event LanguageSupportedEventHandler LanguageSupported;

	}
}
