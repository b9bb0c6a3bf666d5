/*
 * A view model for one region adornment, which gives bindings the region name, arrow visibility, a
 * background brush and whether the start or end label shows. Each instance is built for a single
 * role, Start or End, which decides which label it can ever show. The constructor subscribes to
 * caret moves, and the handler raises a property-changed notification so that the caret-dependent
 * visibilities can be read again.
 */
using System.Windows;
using System.Windows.Media;
using DevExpress.CodeAnalysis.Regions;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.TextEditor.Events;
using DevExpress.CodeRush.VisualizePlugins.Regions;
using DevExpress.Mvvm;

namespace DevExpress.CodeRush.VisualizePlugins.Regions.Adornments {
	public class RegionAdornmentNewViewModel : BindableBase {
		RegionDrawingOptions options;
		DevExpress.CodeRush.TextEditor.ITextView textView;
		RegionAdornmentModelRoles roleCore;
		RegionInfo info;
		DevExpress.CodeRush.Foundation.Adornments.TextSpanFrameGeometry geometry;
		SolidColorBrush colorBrush;

		internal RegionAdornmentNewViewModel(RegionInfo info, RegionDrawingOptions options, TextSpanFrameGeometry geometry, DevExpress.CodeRush.TextEditor.ITextView textView, RegionAdornmentModelRoles role) {
			this.info = info;
			this.options = options;
			this.geometry = geometry;
			this.textView = textView;
			this.roleCore = role;
			// The subscription needs a text view that is not null, because its Caret is
			// dereferenced here.
			textView.Caret.CaretPositionChanged += Caret_CaretPositionChanged;
		}

		void Caret_CaretPositionChanged(object sender, CaretEventArgs e) {
			RaisePropertyChanged();
		}

		public System.Windows.Visibility ArrowsVisibility {
			get { return options.ShowArrows ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed; }
			// Writes are ignored, because the value is always derived from options.ShowArrows.
			set { }
		}

		public string RegionName {
			get { return info.Name; }
			set { }
		}

		public System.Windows.Visibility RegionStartVisible {
			get {
				int currentLine = textView.Caret.LinePosition.Line;
				return roleCore == RegionAdornmentModelRoles.Start && info.LineStart != currentLine && info.LineEnd != currentLine ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
			}
			set { }
		}

		/// <summary>
		/// The mirror of RegionStartVisible for the End role, and it is also hidden whenever the
		/// caret sits on either boundary line.
		/// </summary>
		public System.Windows.Visibility RegionEndVisible {
			get {
				int currentLine = textView.Caret.LinePosition.Line;
				return roleCore == RegionAdornmentModelRoles.End && info.LineEnd != currentLine && info.LineStart != currentLine ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
			}
			set { }
		}

		/// <summary>
		/// The brush is cached and rebuilt only when the editor background colour changes, so
		/// repeated reads return the same instance.
		/// </summary>
		public SolidColorBrush BackgroundBrush {
			get {
				if(colorBrush == null || colorBrush.Color != options.EditorBackground)
					colorBrush = new SolidColorBrush(options.EditorBackground);
				return colorBrush;
			}
		}
	}
}
