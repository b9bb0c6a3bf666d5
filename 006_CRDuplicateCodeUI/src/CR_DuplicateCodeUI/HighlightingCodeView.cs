namespace CR_DuplicateCodeUI {
	public class HighlightingCodeView : DevExpress.CodeRush.UserControls.CodeView {
	}
}
