/*
 * Base for named providers that report which languages they support. ProviderName is the
 * extension's own name, and renaming also renames the display name when the two still agree.
 */
using System.ComponentModel;
using DevExpress.CodeRush.Core.Design;

namespace DevExpress.CodeRush.Core {
	public abstract class ProviderBase : PlugInExtension, IMultiLanguageExtension {
		LanguageSupportedEventArgs _LanguageSupportedArgs;

		protected ProviderBase(IContainer container): base(container) {}

		protected ProviderBase() {
		}
		protected virtual void SetProviderName(string name) {
			// For example, with name "Old" and display name "Old", setting "New" changes both; a
			// custom display name is kept.
			if (_DisplayName == _Name)
				_DisplayName = name;
			_Name = name;
		}
		public abstract bool IsLanguageSupported(string languageID);
		protected LanguageSupportedEventArgs GetLanguageSupportedArgs(string languageID) {
			// One args object is reused per provider and refilled on each call, so an instance
			// returned earlier changes with the next call.
			if (_LanguageSupportedArgs == null)
				_LanguageSupportedArgs = new LanguageSupportedEventArgs();
			_LanguageSupportedArgs.SetValues(languageID);
			return _LanguageSupportedArgs;
		}
		[Description("Name of this provider."), Category("CodeRush"), Localizable(false)]
		public string ProviderName {
			get { return _Name; }
			set { SetProviderName(value); }
		}
	}
}
