/*
 * Holds full type-name constants for Visual Studio package and text-manager types, grouped in
 * nested MPF and Interops.TextManager classes. TextSpanProxy pairs the TextSpan name with an
 * AssemblyNames entry to load that type by reflection.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.ZenmeRix.VisualStudio
{
	public sealed class TypeNames
	{
		/// <summary>
		/// Private constructors keep these constant holders from being instantiated.
		/// </summary>
		private TypeNames() { }
		internal sealed class MPF
		{
			public const string LanguageService = "Microsoft.VisualStudio.Package.LanguageService";
			public const string Source = "Microsoft.VisualStudio.Package.Source";
			public const string EditArray = "Microsoft.VisualStudio.Package.EditArray";
			private MPF() { }
		}

		internal sealed class Interops
		{
			private Interops() { }
			internal sealed class TextManager
			{
				public const string IVsTextView = "Microsoft.VisualStudio.TextManager.Interop.IVsTextView";
				public const string IVsTextLines = "Microsoft.VisualStudio.TextManager.Interop.IVsTextLines";
				public const string TextSpan = "Microsoft.VisualStudio.TextManager.Interop.TextSpan";
				private TextManager() { }
			}
		}
	}
}
