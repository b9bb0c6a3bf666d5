using DevExpress.CodeAnalysis.Workspaces.Formatting;
using DevExpress.CodeRush.Wpf;

namespace DevExpress.CodeAnalysis.UI.CodeView {
	/// <summary>What a code preview is shown with: the editor's font and colours and the language's tab settings.</summary>
	public interface ISyntaxViewOptionServices {
		IFontAndColorServices FontAndColorServices { get; }
		IFormattingOptionsService FormattingOptionsService { get; }
	}
	public class SyntaxViewOptionServices : ISyntaxViewOptionServices {
		public SyntaxViewOptionServices(IFontAndColorServices fontAndColorServices, IFormattingOptionsService formattingOptionsService) {
			FontAndColorServices = fontAndColorServices;
			FormattingOptionsService = formattingOptionsService;
		}
		public IFontAndColorServices FontAndColorServices { get; }
		public IFormattingOptionsService FormattingOptionsService { get; }
	}
	/// <summary>The content a code preview shows (set on the references window as its preview data).</summary>
	public partial interface ISyntaxData {
	}
}
