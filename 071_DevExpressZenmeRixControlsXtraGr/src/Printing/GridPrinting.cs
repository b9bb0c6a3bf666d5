/*
 * Declares a delegate type that takes no arguments and gives its caller back a single bool.
 */
namespace DevExpress.ZenmeRix.Controls.XtraGrid.Printing {
    using System.Drawing.Design;
    using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid;
    using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.ViewInfo;


 	public delegate bool CancelDelegate();
}
