using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.Wpf;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.VisualizePlugins.MemberIcons {
	/// <summary>Makes the icon adornments of members, with the glyphs of their icon kinds.</summary>
	interface IMemberIconAdornmentFactory {
		IGlyphService GlyphService { get; }
		MemberIconAdornmentModel GetModel(string fileName, TextSpan span, ImageSource image, int memberLocation);
	}

	/// <summary>Told when a member's icon is clicked: it opens the member's context menu.</summary>
	interface IMemberIconClickListener {
		void OnClick(Control visual, TextSpanDocumentAdornment adornment, string filePath);
	}

	/// <summary>
	/// A member icon in the editor: an image in the text's margin, a line high and wide, moved left of text it would
	/// cover; a click on it opens the member's menu.
	/// </summary>
	interface IMemberIconDocumentAdornmentModel : IDocumentAdornmentModel, IReserveSpace, IHolderAware, IHaveHeight, IHaveWidth, IAligned, IAlignedWithLine {
		void OnClick(Control visual);
	}
}
