using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace CR_KeyMappingsWindow
{
    /// <summary>
    /// The window that shows the key mapping groups: it holds the styles the
    /// groups look up by name as they build their grids (ActionKeyInfoGroup.BuildWPFControl), and lays the grids of the
    /// collection's enabled groups side by side on the collection's background colour and opacity.
    /// </summary>
    public class KeyboardMappingWindow : Window
    {
        readonly ActionKeyInfoGroupCollection _Groups;
        readonly WrapPanel _Panel = new WrapPanel();

        public KeyboardMappingWindow(ActionKeyInfoGroupCollection groups)
        {
            _Groups = groups;
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            ShowInTaskbar = false;
            Width = SystemParameters.PrimaryScreenWidth * 0.8;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Background = new SolidColorBrush(groups.BackGroundColor);
            Opacity = groups.Opacity;
            AddStyles();
            _Panel.Orientation = Orientation.Horizontal;
            Content = _Panel;
            foreach (ActionKeyInfoGroup group in groups)
            {
                Grid grid = group.BuildWPFControl(this);
                if (grid != null)
                    _Panel.Children.Add(grid);
            }
        }

        static Binding Bind(string path)
        {
            return new Binding(path);
        }

        void AddStyles()
        {
            Style grid = new Style(typeof(Grid));
            grid.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(8)));
            Resources["GroupGridStyle"] = grid;

            Style header = new Style(typeof(Label));
            header.Setters.Add(new Setter(Control.ForegroundProperty, new SolidColorBrush(_Groups.CaptionColor)));
            header.Setters.Add(new Setter(Control.FontSizeProperty, Bind("HeaderFontSize")));
            header.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            Resources["HeaderLabelStyle"] = header;

            Style description = new Style(typeof(Label));
            description.Setters.Add(new Setter(Control.FontFamilyProperty, Bind("FontFamily")));
            description.Setters.Add(new Setter(Control.FontSizeProperty, Bind("FontSize")));
            description.Setters.Add(new Setter(Control.FontStyleProperty, Bind("FontStyle")));
            description.Setters.Add(new Setter(Control.FontWeightProperty, Bind("FontWeight")));
            Resources["DescriptionLabelStyle"] = description;

            Style shortcut = new Style(typeof(Label), description);
            shortcut.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Right));
            Resources["ShortcutsLabelStyle"] = shortcut;

            // An entry's row is filled with its colour (its group's), shown dimmed where its command is not available.
            Style rectangle = new Style(typeof(Rectangle));
            Binding fill = Bind("Color");
            fill.Converter = new ColorToBrushConverter();
            rectangle.Setters.Add(new Setter(Shape.FillProperty, fill));
            DataTrigger unavailable = new DataTrigger { Binding = Bind("IsAvailable"), Value = false };
            unavailable.Setters.Add(new Setter(UIElement.OpacityProperty, 0.4));
            rectangle.Triggers.Add(unavailable);
            Resources["RectangleStyle"] = rectangle;

            Style toolTip = new Style(typeof(ContentControl));
            toolTip.Setters.Add(new Setter(ContentControl.ContentProperty, Bind("WideDescription")));
            Resources["RecatangleToolTip"] = toolTip;
        }

        class ColorToBrushConverter : IValueConverter
        {
            public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return value is Color ? new SolidColorBrush((Color)value) : null;
            }
            public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                SolidColorBrush brush = value as SolidColorBrush;
                return brush != null ? (object)brush.Color : null;
            }
        }
    }
}
