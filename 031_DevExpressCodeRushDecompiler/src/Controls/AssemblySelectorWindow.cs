namespace DevExpress.CodeRush.Decompiler.Controls
{
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Data;
	using DevExpress.CodeRush.Decompiler.ViewModel;

	/// <summary>
	/// The window in which the user picks one of the assemblies that match a reference:
	/// it lists the model's candidates, binds the choice to its selected one, approves or
	/// cancels through its commands, and is shown and hidden as the model's Visible says.
	/// </summary>
	public class AssemblySelectorWindow : Window
	{
		readonly IAssemblySelectorViewModel model;

		public AssemblySelectorWindow(IAssemblySelectorViewModel model)
		{
			this.model = model;
			DataContext = model;
			Width = 500;
			Height = 300;
			SetBinding(TitleProperty, new Binding("SelectedDisplayName"));
			var list = new ListBox();
			list.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Candidates"));
			list.SetBinding(Selector.SelectedItemProperty, new Binding("SelectedInfo") { Mode = BindingMode.TwoWay });
			var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
			buttons.Children.Add(new Button { Content = "OK", IsDefault = true, Command = model.Approve, MinWidth = 75 });
			buttons.Children.Add(new Button { Content = "Cancel", IsCancel = true, Command = model.Cancel, MinWidth = 75 });
			DockPanel.SetDock(buttons, Dock.Bottom);
			var panel = new DockPanel();
			panel.Children.Add(buttons);
			panel.Children.Add(list);
			Content = panel;
			model.PropertyChanged += Model_PropertyChanged;
		}

		void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName != "Visible")
				return;
			if (model.Visible)
				ShowDialog();
			else if (IsVisible)
				Hide();
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// The window is made once per control: closing only hides it, through the model.
			e.Cancel = true;
			if (model.Cancel.CanExecute(null))
				model.Cancel.Execute(null);
		}
	}
}
