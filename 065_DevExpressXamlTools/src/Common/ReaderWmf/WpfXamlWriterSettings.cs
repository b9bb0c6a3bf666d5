/*
 * Reuses the base XAML writer settings unchanged, adding no members.
 */
namespace DevExpress.XamlTools.Common.ReaderWmf {
	public class WpfXamlWriterSettings : BaseXamlWriterSettings { }
}
