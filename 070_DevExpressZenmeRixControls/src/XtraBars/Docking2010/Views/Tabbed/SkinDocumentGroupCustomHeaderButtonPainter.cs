/*
 * Paints custom header buttons on document-group tabs, drawing them with the docking skin's
 * document-group header button element instead of the base tab painter's element.
 */
using DevExpress.ZenmeRix.Controls.Skins;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
namespace DevExpress.ZenmeRix.Controls.XtraBars.Docking2010.Views.Tabbed {
	class SkinDocumentGroupCustomHeaderButtonPainter : SkinTabCustomHeaderButtonPainter {
		public SkinDocumentGroupCustomHeaderButtonPainter(ISkinProvider provider, ButtonPredefines kind) : base(provider, kind) { }
		protected override Skins.SkinElement GetSkinElement(EditorButtonObjectInfoArgs e, ButtonPredefines kind) {
			// If the docking skin returns null for this element, the base painter picks the
			// element from the button kind.
			return ZenmeRix.Controls.Skins.DockingSkins.GetSkin(Provider)[ZenmeRix.Controls.Skins.DockingSkins.SkinDocumentGroupTabHeaderButton] ?? base.GetSkinElement(e, kind);
		}
	}
}
