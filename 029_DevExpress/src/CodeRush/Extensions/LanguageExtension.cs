using System.ComponentModel;
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Extensions
{
	/// <summary>
	/// The language extension a language plug-in drops on its surface: it sets the language's
	/// properties and handles the events the core raises for that language (parser, keywords,
	/// type names, code generators ...); all of them come from LanguageExtensionBase.
	/// </summary>
	public class LanguageExtension : LanguageExtensionBase
	{
		public LanguageExtension()
		{
		}
		/// <summary>
		/// Automatically adds itself to the provided container.
		/// </summary>
		public LanguageExtension(IContainer container)
		{
			container.Add(this);
		}
	}
}
