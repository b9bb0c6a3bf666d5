/*
 * Turns two events into the base provider's answers. IsLanguageSupported and StringValue each get
 * arguments from the base, raise the matching event and read the handler's result back. When no
 * handler is attached they fall back to true and an empty string.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Extensions
{
	public class StringProvider : StringProviderBase
	{
		public StringProvider()
		{
		}
		public StringProvider(System.ComponentModel.IContainer aContainer)
		{
			aContainer.Add(this);
		}
		[Category("ZenmeRix"), Description("Handle this event to specify your custom string. You can also check the Value property of each element in the Parameters collection property of this StringProvider.")]
		public event GetStringEventHandler GetString;
		[Category("ZenmeRix"), Description("Handle this optional event if you want to restrict your string provider to one or more programming languages. If you do not handle this event, the ZenmeRix makes your string provider available in all programming languages.")]
		public event LanguageSupportedEventHandler LanguageSupported;
		public override bool IsLanguageSupported(string languageID)
		{
			bool Result = true;
			if (LanguageSupported != null)
			{
				LanguageSupportedEventArgs ea = GetLanguageSupportedArgs(languageID);
				LanguageSupported(ea);
				// Once a LanguageSupported handler exists, support depends on Handled, so a
				// handler that leaves Handled false excludes the language.
				Result = ea.Handled;
			}
			return Result;
		}

		public override string StringValue
		{
			get
			{
				string Result = string.Empty;
				if (GetString != null)
				{
					GetStringEventArgs ea = GetStringArgs();
					GetString(ea);
					// Whatever the handler left in Value is returned as it is.
					Result = ea.Value;
				}
				return Result;
			}
		}
		protected override string ExtensionCategory
		{
			get { return "String"; }
		}
	}
}
