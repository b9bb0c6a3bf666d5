/*
 * Hosts the document view in lineContainer. Each value set on Data, which binds two-way by
 * default, becomes the container's Content. When the container reports a new Model, that model is
 * handed to the DataContext's code view model as its DocumentViewModel.
 */
namespace DevExpress.CodeRush.Decompiler.Controls
{
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Controls;
	using DevExpress.CodeRush.Decompiler.ViewModel;
	using Xpf.CodeView;

	/// <summary>
	/// Interaction logic for CodeView.xaml
	/// </summary>
	public partial class CodeView : UserControl
	{
		public static readonly DependencyProperty DataProperty =
			DependencyProperty.Register("Data", typeof(object), typeof(CodeView), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, DataPropertyChangedCallback));

		public CodeView()
		{
			InitializeComponent();
		}

		public object Data
		{
			get { return GetValue(DataProperty); }
			set { SetValue(DataProperty, value); }
		}

		public ICodeViewModel Model { get { return DataContext as ICodeViewModel; } }

		static void DataPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var view = ((CodeView)d);
			// The property system calls this on every change of Data, so the container always
			// shows the latest value.
			view.lineContainer.Content = e.NewValue;
		}

		void lineContainer_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only the container's Model change is relayed, and nothing happens while DataContext
			// is not an ICodeViewModel.
			if (Model != null && e.PropertyName == "Model")
			{
				Model.DocumentViewModel = lineContainer.Model;
			}
		}

		static void FormattersPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var view = ((CodeView)d);
			var value = (IEnumerable<IDocumentFormatter>)e.NewValue;
			view.lineContainer.Formatters = value;
		}
	}
}
