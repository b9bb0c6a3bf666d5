/*
 * Model for an adornment line drawn below an evaluated expression in the text editor, pairing one
 * ValueAdornmentRect with the evaluation result and the shared node State. Layout properties
 * either read from that location or are fixed, and CreateVisualElement picks a WPF control by
 * evaluation outcome and binds it to this model. A holder calls AddedToHolder and
 * RemovedFromHolder in pairs; in between, focus changes, parent child-display changes and location
 * border changes are forwarded as State, IsVisible and LineWidth notifications.
 */
using DevExpress.CodeAnalysis.Debugger;
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.DebugVisualizer.ExpressionTrees;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.TextEditor;
using System;
using System.ComponentModel;
using System.Windows;

namespace DevExpress.CodeRush.DebugVisualizer.UI
{
    class ExpressionLineModel : INotifyPropertyChanged, ITextRelativeAdornmentModel, IBelowText
    {
        bool waitingForLineTransformation;
        /// <summary>
        /// A one-element array, so the same rect can be handed out as IBelowText.Locations without
        /// building a new array each time.
        /// </summary>
        readonly ValueAdornmentRect[] locations;
        static readonly PropertyChangedEventArgs isVisibleChanged = new PropertyChangedEventArgs("IsVisible");
        static readonly PropertyChangedEventArgs stateChanged = new PropertyChangedEventArgs("State");
        static readonly PropertyChangedEventArgs lineWidthChanged = new PropertyChangedEventArgs("LineWidth");

        public ExpressionLineModel(ValueAdornmentRect location, IEvaluationInfo evaluationInfo, ExpressionTreeNodeState state)
        {
            locations = new[] { location };
            EvaluationInfo = evaluationInfo;
            State = state;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Feature
        {
            get { return "Debug Visualizer"; }
        }

        /// <summary>
        /// Hidden while WaitingForLineTransformation is set, even when the location itself is
        /// visible.
        /// </summary>
        public bool IsVisible
        {
            get { return Location.IsVisible && !WaitingForLineTransformation; }
        }

        public string Layer
        {
            get { return "DV - Editor Values"; }
        }

        public int Line
        {
            get { return Location.LineSpan.Start.Line; }
        }

        public int StartCharacter
        {
            get { return Location.LineSpan.Start.Character; }
        }

        public int EndCharacter
        {
            get { return Location.LineSpan.End.Character; }
        }

        /// <summary>
        /// Together with the alignments below, this places the line on the text line after the
        /// expression, top-aligned and stretched across the width.
        /// </summary>
        public TextLineGeometryKind Geometry
        {
            get { return TextLineGeometryKind.NextLine; }
        }

        public VerticalAlignment VerticalAlignment
        {
            get { return VerticalAlignment.Top; }
        }

        public HorizontalAlignment HorizontalAlignment
        {
            get { return HorizontalAlignment.Stretch; }
        }

        public bool ShowOnTransformedLine
        {
            get { return true; }
        }

        public bool ArrangeHorizontally
        {
            get { return true; }
        }

        public bool NeedsAdditionalBottomGap
        {
            get { return Location.NeedsAdditionalBottomGap; }
        }

        public ValueAdornmentRect Location
        {
            get { return locations[0]; }
        }

        public IEvaluationInfo EvaluationInfo { get; }

        public ExpressionTreeNodeState State { get; }

        public double LevelVerticalOffset
        {
            get { return Location.LevelVerticalOffset; }
        }

        public double LineWidth
        {
            get { return Location.SafeWidth; }
        }

        /// <summary>
        /// Array covariance lets the ValueAdornmentRect array be returned as AdornmentRect[].
        /// </summary>
        AdornmentRect[] IBelowText.Locations
        {
            get { return locations; }
        }

        public bool IsEvaluated
        {
            get { return EvaluationInfo.HasValue; }
        }

        public bool EvaluationThrewException
        {
            get { return EvaluationInfo.ThrewException; }
        }

        public bool WaitingForLineTransformation
        {
            get { return waitingForLineTransformation; }
            set
            {
                // The flag feeds IsVisible, so a change raises the IsVisible notification rather
                // than one of its own.
                if (WaitingForLineTransformation == value)
                    return;
                waitingForLineTransformation = value;
                OnPropertyChanged(isVisibleChanged);
            }
        }

        public FrameworkElement CreateVisualElement(ITextView wpfView, TextViewAdornment viewAdornment)
        {
            FrameworkElement element = null;
            // HasValue is checked before ThrewException, so an evaluated result wins; the refresh
            // line is used only when neither holds.
            if (IsEvaluated)
                element = new UI.EvaluatedExpressionLine();
            else if (EvaluationThrewException)
                element = new UI.ErrorExpressionLine();
            else
                element = new UI.RefreshExpressionLine();
            element.DataContext = this;
            return element;
        }

        public ExpressionLineModel Merge(ExpressionLineModel other)
        {
            // The merged model takes the other model's location but keeps this model's evaluation
            // and State; neither input is modified.
            return new ExpressionLineModel(other.Location, EvaluationInfo, State);
        }

        public void AddedToHolder()
        {
            // Every handler added here must be removed in RemovedFromHolder; ParentState is
            // optional, so its subscription is made only when it is present.
            State.FocusChanged += StateChanged;
            Location.PropertyChanged += LocationChanged;
            if (Location.ParentState != null)
                Location.ParentState.CanDisplayChildrenChanged += ParentCanDisplayChildrenChanged;
        }

        public void RemovedFromHolder()
        {
            State.FocusChanged -= StateChanged;
            Location.PropertyChanged -= LocationChanged;
            if (Location.ParentState != null)
                Location.ParentState.CanDisplayChildrenChanged -= ParentCanDisplayChildrenChanged;
        }

        void StateChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(stateChanged);
        }

        void ParentCanDisplayChildrenChanged(object sender, EventArgs e)
        {
            // A change in whether the parent can display children is reported as an IsVisible
            // change.
            OnPropertyChanged(isVisibleChanged);
        }

        void LocationChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only BorderRect changes are forwarded, as LineWidth; other location property changes
            // are ignored.
            if (e.PropertyName == "BorderRect")
                OnPropertyChanged(lineWidthChanged);
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }
    }
}
