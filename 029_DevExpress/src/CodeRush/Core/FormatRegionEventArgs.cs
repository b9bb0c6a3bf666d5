/*
 * Declares a callback that fills a region's header and footer, by ref, from its caption.
 */
namespace DevExpress.CodeRush.Core {
	#region FormatRegionEventHandler Event Arguments
	public delegate void FormatRegionEventHandler(string caption, ref string header, ref string footer);
	#endregion
}
