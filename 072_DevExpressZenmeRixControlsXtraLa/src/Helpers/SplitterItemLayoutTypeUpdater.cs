/*
 * A visitor that asks every visited SplitterItem to update its layout type.
 */
namespace DevExpress.ZenmeRix.Controls.XtraLayout.Helpers {
    using DevExpress.ZenmeRix.Controls.XtraLayout.Utils;

    internal class SplitterItemLayoutTypeUpdater : BaseVisitor {
        ILayoutControl Owner;
        public SplitterItemLayoutTypeUpdater(ILayoutControl owner) {
            this.Owner = owner;

        }

        public override void Visit(BaseLayoutItem item) {
            // Any item that is not a SplitterItem casts to null here and is left unchanged.
            SplitterItem splitter = item as SplitterItem;
            if (splitter != null) {
                splitter.UpdateLayoutType();
            }
        }
    }
}
