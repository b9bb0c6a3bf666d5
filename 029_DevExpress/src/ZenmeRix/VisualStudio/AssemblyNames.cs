
/*
 * Holds assembly-name constants used to load Visual Studio types by reflection, grouped in the
 * nested MPF and Interops classes. Private constructors keep all three classes from being
 * instantiated.
 */
namespace DevExpress.ZenmeRix.VisualStudio
{
	internal sealed class AssemblyNames
	{
		private AssemblyNames() { }
		internal sealed class MPF
		{
			public const string LanguageService = "Microsoft.VisualStudio.Package.LanguageService";
			public const string LanguageService90 = "Microsoft.VisualStudio.Package.LanguageService.9.0";
			public const string LanguageService100 = "Microsoft.VisualStudio.Package.LanguageService.10.0";
			public const string LanguageService110 = "Microsoft.VisualStudio.Package.LanguageService.11.0";
			private MPF() { }
		}
		internal sealed class Interops
		{
			public const string TextManager = "Microsoft.VisualStudio.TextManager.Interop";
			private Interops() { }
		}
	}
}
