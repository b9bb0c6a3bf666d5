/*
 * Serves as the view model for one inline debugger value drawn after the text of an editor line.
 * It wraps a single location rectangle together with its evaluation result, and most layout and
 * text properties read straight through to that location. CreateVisualElement picks a WPF control
 * from the evaluation outcome and sets this model as its DataContext. AddedToHolder subscribes to
 * node state, location, parent state and editor font events, which RemovedFromHolder detaches
 * again, so calls must be paired. Those events are relayed as PropertyChanged notifications, and
 * the cached display text is dropped whenever the editor font changes.
 */
namespace DevExpress.CodeRush.DebugVisualizer.UI {
	using System;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Media;
	using DevExpress.CodeAnalysis.Debugger;
	using DevExpress.CodeRush.DebugVisualizer.Core;
	using DevExpress.CodeRush.DebugVisualizer.ExpressionTrees;
	using DevExpress.CodeRush.DebugVisualizer.Options;
	using DevExpress.CodeRush.Foundation.Adornments;
	using DevExpress.CodeRush.Foundation.Debugger;
	using FormattableString = DevExpress.CodeRush.Foundation.Debugger.FormattableString;
	using DevExpress.CodeRush.Platform.Diagnostics;
	using DevExpress.CodeRush.TextEditor;
	using Microsoft.CodeAnalysis;

	class ValueModel : INotifyPropertyChanged, IHolderAware, ITextRelativeAdornmentModel, IDocumentAdornmentModel, IAlignedWithLine, IAligned, IHaveHeight, IBelowText, IAnimationAware, IValueAdornmentModel {
		/// <summary>
		/// These event args are created once and reused for every notification of the same
		/// property.
		/// </summary>
		static PropertyChangedEventArgs stateChanged = new PropertyChangedEventArgs("State");
		static PropertyChangedEventArgs locationChanged = new PropertyChangedEventArgs("Location");
		static PropertyChangedEventArgs maxTextWidthChanged = new PropertyChangedEventArgs("MaxTextWidth");
		static PropertyChangedEventArgs lineWidthChanged = new PropertyChangedEventArgs("LineWidth");
		static PropertyChangedEventArgs displayValueChanged = new PropertyChangedEventArgs("DisplayValue");
		static PropertyChangedEventArgs visibilityChanged = new PropertyChangedEventArgs("Visibility");
		static PropertyChangedEventArgs levelVerticalOffsetChanged = new PropertyChangedEventArgs("LevelVerticalOffset");
		static PropertyChangedEventArgs leftExpansionOffsetChanged = new PropertyChangedEventArgs("LeftExpansionOffset");
		bool waitingForLineTransformation;
		/// <summary>
		/// Holds exactly one element, set in the constructor; Location reads element 0, and
		/// IBelowText.Locations returns the array itself.
		/// </summary>
		ValueAdornmentRect[] locations;
		/// <summary>
		/// Lazily cached copy of Location.DisplayValue, reset to null by the editor font handler so
		/// the next read fetches it again.
		/// </summary>
		FormattedText displayValue;
		IOptionsProvider optionsProvider;
		public ValueModel(ValueAdornmentRect location, IEvaluationInfo evaluationInfo, ExpressionTreeNodeState state, IOptionsProvider optionsProvider, object additionalData) {
			this.locations = new[] { location };
			this.EvaluationInfo = evaluationInfo;
			this.State = state;
			this.optionsProvider = optionsProvider;
			this.AdditionalData = additionalData;
		}
		public event PropertyChangedEventHandler PropertyChanged;
		public string Feature {
			get { return "Debug Visualizer"; }
		}
		public IEvaluationInfo EvaluationInfo { get; }
		public IColorOptions ColorOptions => optionsProvider.ColorOptions;
		public ExpressionTreeNodeState State { get; }
		public ExpressionTreeNodeFocus Focus {
			get { return State.Focus; }
		}
		public ValueAdornmentRect Location {
			get { return locations[0]; }
		}
		public bool IsVisible {
			get { return Location.IsVisible; }
		}
		public Visibility Visibility {
			get {
				// Collapsed while the location is hidden or a line transformation is pending; the
				// WaitingForLineTransformation setter raises the Visibility change.
				if(!IsVisible || WaitingForLineTransformation) {
					return Visibility.Collapsed;
				}
				return Visibility.Visible;
			}
		}
		public double LevelVerticalOffset {
			get { return Location.LevelVerticalOffset; }
		}
		public double LeftExpansionOffset {
			get { return Location.LeftExpansionOffset; }
		}
		public double LineWidth {
			get { return Location.SafeWidth; }
		}
		public TextLineGeometryKind Geometry {
			get { return TextLineGeometryKind.AfterText; }
		}
		public VerticalAlignment VerticalAlignment {
			get { return VerticalAlignment.Top; }
		}
		public HorizontalAlignment HorizontalAlignment {
			get { return HorizontalAlignment.Left; }
		}
		public bool ShowOnTransformedLine {
			get { return true; }
		}
		public bool ArrangeHorizontally {
			get { return true; }
		}
		public bool NeedsAdditionalBottomGap {
			get { return Location.NeedsAdditionalBottomGap; }
		}
		public string Layer {
			get { return "DV - Editor Values"; }
		}
		public int Line {
			get { return Location.LineSpan.Start.Line; }
		}
		public int StartCharacter {
			get { return Location.LineSpan.Start.Character; }
		}
		public int EndCharacter {
			get { return Location.LineSpan.End.Character; }
		}
		public int Level {
			get { return Location.Level; }
			// Writes through to the location object; no notification is raised from this model.
			set { Location.Level = value; }
		}
		public bool IsEvaluated {
			get { return EvaluationInfo.HasValue; }
		}
		public bool EvaluationThrewException {
			get { return EvaluationInfo.ThrewException; }
		}
		public bool EvaluationHasEngineError {
			get { return EvaluationInfo.IsEvaluationEngineError; }
		}
		public bool IsModified {
			get { return EvaluationInfo.IsModified; }
		}
		public double FontSize { get { return optionsProvider.HostOptions.EditorFontSize; } }
		public Typeface FontTypeface { get { return optionsProvider.HostOptions.EditorFont; } }
		public FormattableString FormattableDisplayValue {
			get {
				return Location.FormattableDisplayValue;
			}
		}
		public FormattedText DisplayValue {
			get {
				// The first read stores Location.DisplayValue, and later reads return that stored
				// object until a font change clears it.
				displayValue = displayValue ?? Location.DisplayValue;
				return displayValue;
			}
		}
		public double MaxTextWidth {
			get {
				return DisplayValue.MaxTextWidth;
			}
		}
		public string Value {
			get {
				return FormattableDisplayValue.Text;
			}
		}
		public ISymbol ReferencedVariable {
			get { return Location.ReferencedVariable; }
		}
		public bool IsMeaningfulValue {
			// Any additional data, such as a color, makes the value count as meaningful whatever
			// its text is.
			get { return AdditionalData != null || EvaluationInfo.IsMeaningful(Value); }
		}
		public double IconWidth {
			get {
				// The icon is a square two units smaller than the border height, e.g. a height of
				// 18 gives a 16 by 16 icon.
				return Location.BorderRect.Height - 2;
			}
		}
		public double IconHeight {
			get {
				return Location.BorderRect.Height - 2;
			}
		}
		public object AdditionalData { get; }
		/// <summary>
		/// Non-null only when AdditionalData holds a boxed Color.
		/// </summary>
		public Color? Color { get { return AdditionalData as Color?; } }
		AdornmentRect[] IBelowText.Locations {
			get {
				return locations;
			}
		}
		public bool WaitingForLineTransformation {
			get {
				return waitingForLineTransformation;
			}
			set {
				// Only an actual change updates the field and raises a Visibility notification.
				if(WaitingForLineTransformation == value) {
					return;
				}
				waitingForLineTransformation = value;
				OnPropertyChanged(visibilityChanged);
			}
		}
		public double CalculateHeight(ITextView wpfView) {
			return Location.CalculateHeight(wpfView);
		}
		public FrameworkElement CreateVisualElement(ITextView view, TextViewAdornment viewAdornment) {
			FrameworkElement valueControl = null;
			// An evaluated value gets EvaluatedColorValue when it carries a color, otherwise
			// EvaluatedValue. A thrown exception or engine error gets ErrorValue when the location
			// draws an icon, otherwise EvaluatedValue. Anything else gets RefreshArrows.
			if(IsEvaluated) {
				if(Color.HasValue)
					valueControl = new EvaluatedColorValue();
				else
					valueControl = new EvaluatedValue();
			} else if(EvaluationThrewException || EvaluationHasEngineError) {
				if(Location.DrawIcon) {
					valueControl = new ErrorValue();
				} else {
					valueControl = new EvaluatedValue();
				}
			} else {
				valueControl = new RefreshArrows();
			}
			valueControl.DataContext = this;
			return valueControl;
		}
		public Point GetLocation(ITextView textView) {
			Point point = textView.GetTextViewHostPoint(Line, StartCharacter);
			double left = LeftExpansionOffset + 3;
			// The host point's Y is cancelled, so the vertical offset lands at the text bottom
			// plus the level offset plus 3. With Y 100, text bottom 118 and level offset 20, top
			// is 41 and the point ends at Y 141. If GetTextBottom returns null, 0 is used, giving
			// top -77 and Y 23.
			double top = -point.Y + (textView.GetTextBottom(Line) ?? 0) + LevelVerticalOffset + 3;
			point.Offset(left, top);
			return point;
		}
		public void Merge(ValueModel other) {
			// Only the locations are merged; the other model's state and evaluation info are not
			// touched.
			Location.Merge(other.Location);
		}
		public void ClearMergedValues() {
			Location.ClearMergedValues();
		}
		void StateChanged(object sender, EventArgs e) {
			OnPropertyChanged(stateChanged);
		}
		void LocationChanged(object sender, PropertyChangedEventArgs e) {
			// These names match this model's own properties, so the incoming args are forwarded
			// unchanged.
			if(e.PropertyName == "LevelVerticalOffset" || e.PropertyName == "LeftExpansionOffset") {
				OnPropertyChanged(e);
				return;
			}
			// A new border rectangle affects position, text width, display text and line width, so
			// all four are announced.
			if(e.PropertyName == "BorderRect") {
				OnPropertyChanged(locationChanged);
				OnPropertyChanged(maxTextWidthChanged);
				OnPropertyChanged(displayValueChanged);
				OnPropertyChanged(lineWidthChanged);
			}
		}
		void CanDisplayChildrenChanged(object sender, EventArgs e) {
			// Position is re-announced unless the node is expanded but cannot display its
			// children.
			if(!State.IsExpanded || State.CanDisplayChildren) {
				OnPropertyChanged(locationChanged);
			}
		}
		void ParentCanDisplayChildrenChanged(object sender, EventArgs e) {
			OnPropertyChanged(visibilityChanged);
		}
		void OnPropertyChanged(PropertyChangedEventArgs ea) {
			if(PropertyChanged != null) {
				PropertyChanged(this, ea);
			}
		}
		/// <summary>
		/// Detaches exactly the handlers AddedToHolder attached, using the same null check on
		/// ParentState.
		/// </summary>
		public void RemovedFromHolder() {
			State.FocusChanged -= StateChanged;
			State.CanDisplayChildrenChanged -= CanDisplayChildrenChanged;
			Location.PropertyChanged -= LocationChanged;
			if(Location.ParentState != null)
				Location.ParentState.CanDisplayChildrenChanged -= ParentCanDisplayChildrenChanged;
			optionsProvider.HostOptions.EditorFontChanged -= HostOptions_EditorFontChanged;
		}
		public void AddedToHolder() {
			State.FocusChanged += StateChanged;
			State.CanDisplayChildrenChanged += CanDisplayChildrenChanged;
			Location.PropertyChanged += LocationChanged;
			if(Location.ParentState != null)
				Location.ParentState.CanDisplayChildrenChanged += ParentCanDisplayChildrenChanged;
			optionsProvider.HostOptions.EditorFontChanged += HostOptions_EditorFontChanged;
		}
		private void HostOptions_EditorFontChanged(object sender, EventArgs e) {
			try {
				// Resets the default font to the editor font at 80% size, e.g. 10 gives 8.
				// Clearing the cache makes DisplayValue refetch it, and any exception is logged
				// rather than rethrown.
				Location.FormattableDisplayValue.SetDefaultFont(new FormattedStringFont(FontTypeface, FontSize * 0.8d));
				displayValue = null;
			}
			catch(Exception e1) {
				Log.SendException(e1);
			}
		}
	}
}
