namespace DevExpress.CodeRush.Core {
	public abstract partial class TextView {
		public void Select(int anchorLine, int anchorColumn, int activeLine, int activeColumn, bool ensureVisible) {
			Selection.Set(anchorLine, anchorColumn, activeLine, activeColumn, ensureVisible);
		}
	}
}
