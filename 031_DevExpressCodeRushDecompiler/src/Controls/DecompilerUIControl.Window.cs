namespace DevExpress.CodeRush.Decompiler.Controls
{
	using System.Windows;

	public partial class DecompilerUIControl
	{
		/// <summary>The window that holds the control (the assembly selector's owner); null while the control is in none.</summary>
		static Window GetWindow(DependencyObject element)
		{
			return Window.GetWindow(element);
		}
	}
}
