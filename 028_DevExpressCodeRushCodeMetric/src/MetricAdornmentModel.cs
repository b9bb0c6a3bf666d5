using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.CodeMetric {
	/// <summary>
	/// One member's metric: the position of the member's start, its value, and once bound to the open
	/// document, the icon's adornment. While bound, the position follows the edits of the document's text;
	/// SavePosition keeps where it was before an edit.
	/// </summary>
	public class MetricAdornmentModel : IDocumentAdornmentModel, IMetricIconAdornmentModel, INotifyPropertyChanged {
		public const string FeatureName = "Code Metric";
		readonly IServiceContainer services;
		int position;
		int value;
		ITrackingSpan tracking;
		TextSpanDocumentAdornment adornment;

		public MetricAdornmentModel(IServiceContainer services, int position, int value) {
			this.services = services;
			this.position = position;
			this.value = value;
			SavedPosition = position;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public string Feature => FeatureName;
		public string MetricName => services?.MetricServices?.ActiveMetric;
		public ITextDocument Document { get; private set; }
		public bool IsBound => Document != null;
		public int Position => tracking != null ? tracking.Span.Start : position;
		public int SavedPosition { get; private set; }
		public int Value {
			get { return value; }
			set {
				if (this.value == value)
					return;
				this.value = value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
			}
		}

		public void Bind(ITextDocument document) {
			if (document == null)
				return;
			Document = document;
			tracking = document.TextBuffer.CreateTrackingSpan(new TextSpan(position, 0));
		}

		public void SavePosition() {
			SavedPosition = Position;
		}

		/// <summary>The line and character of the position in the bound document; LinePosition.Zero while unbound.</summary>
		public LinePosition GetLinePosition() {
			if (Document == null)
				return LinePosition.Zero;
			return Document.TextBuffer.GetLinePositionFromPosition(Position);
		}

		public void SetAdornment(TextSpanDocumentAdornment newAdornment) {
			if (adornment != null && adornment != newAdornment && !adornment.IsRemoved)
				adornment.Remove();
			adornment = newAdornment;
		}

		/// <summary>Removes the icon and unbinds the metric from its document.</summary>
		public void Clear() {
			SetAdornment(null);
			position = Position;
			tracking = null;
			Document = null;
		}

		public FrameworkElement CreateVisualElement(ITextView view, TextViewAdornment viewAdornment) {
			return new CodeMetricIconVisual(this);
		}

		/// <summary>Opens a menu of the metrics the service knows; choosing one makes it the active metric.</summary>
		public void OnClick(FrameworkElement sender) {
			var service = services?.MetricServices as CodeMetricService;
			if (service == null)
				return;
			var menu = new ContextMenu();
			foreach (var provider in service.GetImportedProviders()) {
				string name = provider.Name;
				var item = new MenuItem { Header = name, IsCheckable = true, IsChecked = name == service.ActiveMetric };
				item.Click += (s, e) => service.SetActiveMetric(name);
				menu.Items.Add(item);
			}
			menu.PlacementTarget = sender;
			menu.IsOpen = true;
		}
	}
}
