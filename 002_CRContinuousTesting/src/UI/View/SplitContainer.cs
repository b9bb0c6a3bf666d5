/*
 * Lays out two children side by side or stacked, with a GridSplitter between them. The splitter is
 * kept at Children[0], so the first and second content children become LeftElement and
 * RightElement. Initialization and each Orientation change rebuild the rows or columns and
 * reassign Grid positions. None collapses the splitter and the right element.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace CR_ContinuousTesting.UI.View {
  [ContentProperty("Children")]
  public class SplitContainer : Grid {

    GridSplitter splitter;
    /// <summary>
    /// Defaults to Horizontal and binds two-way by default; its change callback rebuilds the
    /// layout.
    /// </summary>
    public static DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(SplitterOrientation), typeof(SplitContainer), new FrameworkPropertyMetadata(SplitterOrientation.Horizontal, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal, OnOrientationChanged));
    static private void OnOrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      SplitContainer container = d as SplitContainer;
      if(container == null) {
        return;
      }
      container.UpdateContols();
    }
    public SplitContainer() {
      splitter = new GridSplitter();
      Orientation = SplitterOrientation.Horizontal;
    }

    /// <summary>
    /// Runs after the XAML content has been added, so the children are in place before the layout
    /// is built.
    /// </summary>
    protected override void OnInitialized(EventArgs e) {
      base.OnInitialized(e);
      UpdateContols();
    }

    private void UpdateContols() {
      // The splitter is inserted only when index 0 is not a GridSplitter, so repeated calls, such
      // as an orientation set before the content and then initialization, do not add it twice.
      if(Children.Count < 1 || !(Children[0] is GridSplitter)) {
        Children.Insert(0, splitter);
      }
      // Definitions are cleared first so that each rebuild starts from an empty grid; with None,
      // no definitions are added and the visible children share the single cell.
      ColumnDefinitions.Clear();
      RowDefinitions.Clear();
      if(this.Orientation == SplitterOrientation.None) {
        splitter.Visibility = Visibility.Collapsed;
        if(RightElement != null) {
          RightElement.Visibility = Visibility.Collapsed;
        }
      } else {
        splitter.Visibility = Visibility.Visible;
        if(RightElement != null) {
          RightElement.Visibility = Visibility.Visible;
        }
        if(this.Orientation == SplitterOrientation.Horizontal) {
          SetHorizontal();
        } else {
          SetVertical();
        }
      }

    }
    private void SetVertical() {
      // Three rows: top element, a 5-pixel splitter row, and bottom element; the outer rows share
      // the remaining height equally.
      RowDefinitions.Add(new RowDefinition());
      RowDefinitions.Add(new RowDefinition() { Height = new GridLength(5)});
      RowDefinitions.Add(new RowDefinition());

      splitter.SetValue(Grid.RowProperty, 1);
      splitter.SetValue(Grid.ColumnProperty, 0);

      if(this.LeftElement != null) {
        this.LeftElement.SetValue(Grid.RowProperty, 0);
        this.LeftElement.SetValue(Grid.ColumnProperty, 0);
      }

      if(this.RightElement != null) {
        this.RightElement.SetValue(Grid.RowProperty, 2);
        this.RightElement.SetValue(Grid.ColumnProperty, 0);
      }

      // NaN lets the splitter take its width from stretching across the row.
      splitter.Width = double.NaN;
      splitter.Height = 5;
      splitter.VerticalAlignment = VerticalAlignment.Center;
      splitter.HorizontalAlignment = HorizontalAlignment.Stretch;
    }
    private void SetHorizontal() {
      // Columns mirror the vertical case: left element, a 5-pixel splitter column, and right
      // element.
      ColumnDefinitions.Add(new ColumnDefinition());
      ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(5) });
      ColumnDefinitions.Add(new ColumnDefinition());

      splitter.SetValue(Grid.RowProperty, 0);
      splitter.SetValue(Grid.ColumnProperty, 1);

      if(this.LeftElement != null) {
        this.LeftElement.SetValue(Grid.RowProperty, 0);
        this.LeftElement.SetValue(Grid.ColumnProperty, 0);
      }

      if(this.RightElement != null) {
        RightElement.SetValue(Grid.RowProperty, 0);
        RightElement.SetValue(Grid.ColumnProperty, 2);
      }

      splitter.Width = 5;
      splitter.Height = double.NaN;
      splitter.VerticalAlignment = VerticalAlignment.Stretch;
      splitter.HorizontalAlignment = HorizontalAlignment.Center;
    }




    public UIElement LeftElement {
      get {
        // Index 1, because index 0 holds the splitter once UpdateContols has run.
        return Children.Count > 1 ? Children[1] : null;
      }
    }

    public UIElement RightElement {
      get {
        return Children.Count > 2 ? Children[2] : null;
      }
    }

    public SplitterOrientation Orientation {
      get { return (SplitterOrientation)GetValue(OrientationProperty); }
      set { SetValue(OrientationProperty, value); }
    }

    public event EventHandler OrientationChanged;
    /// <summary>
    /// The event is raised for each Orientation change after base handling, so the change callback
    /// has already rebuilt the layout.
    /// </summary>
    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e) {
      base.OnPropertyChanged(e);
      if(e.Property == OrientationProperty && OrientationChanged != null) {
        OrientationChanged(this, EventArgs.Empty);
      }
    }




  }
}
