using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevExpress.CodeRush.Wpf.Controls {
	/// <summary>A framed square filled with a colour.</summary>
	public class ColorSwatch : Border {
		public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(nameof(Color), typeof(Color), typeof(ColorSwatch),
			new FrameworkPropertyMetadata(Colors.Transparent, (d, e) => ((ColorSwatch)d).Background = new SolidColorBrush((Color)e.NewValue)));

		public ColorSwatch() {
			Width = 16;
			Height = 16;
			BorderThickness = new Thickness(1);
			BorderBrush = Brushes.Gray;
			Background = Brushes.Transparent;
		}
		public Color Color {
			get { return (Color)GetValue(ColorProperty); }
			set { SetValue(ColorProperty, value); }
		}
	}
}
