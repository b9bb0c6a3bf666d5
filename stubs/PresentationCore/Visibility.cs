// Stand-in for WPF's visibility of an element (WPF can't run here), as the parameter selector's parts hold it.
namespace System.Windows
{
	public enum Visibility { Visible, Hidden, Collapsed }
}
