/*
 * Describes a background adornment over one value's text range in the editor. It supplies that
 * range's line and characters, stretches across the document line, and picks a brush by whether
 * the evaluation produced a value. CreateVisualElement returns a CodeBackground whose DataContext
 * is this model, so the control binds to these properties. While the model is in a holder,
 * AddedToHolder hooks the node state's mouse-over and focus events and re-raises each as a State
 * change, and RemovedFromHolder removes the hooks.
 */
using DevExpress.CodeAnalysis.Debugger;
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.DebugVisualizer.ExpressionTrees;
using DevExpress.CodeRush.DebugVisualizer.Options;
using DevExpress.CodeRush.DebugVisualizer.UI;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.TextEditor;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace DevExpress.CodeRush.DebugVisualizer {
    class CodeBackgroundModel : INotifyPropertyChanged, ITextRelativeAdornmentModel, IHolderAware {

        /// <summary>
        /// One cached args instance is reused for every State notification, so mouse and focus
        /// events allocate nothing.
        /// </summary>
        static PropertyChangedEventArgs stateChanged = new PropertyChangedEventArgs(nameof(State));

        public CodeBackgroundModel(ValueLocation location, IEvaluationInfo evaluationInfo, ExpressionTreeNodeState state, IColorOptions colorOptions) {
            Location = location;
            EvaluationInfo = evaluationInfo;
            State = state;
            ColorOptions = colorOptions;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Feature => "Debug Visualizer";

        ValueLocation Location { get; }
        IEvaluationInfo EvaluationInfo { get; }
        public ExpressionTreeNodeState State { get; }
        public string Layer => "DV - Code Background";
        /// <summary>
        /// The line comes from the span's start only, and EndCharacter reads the end's character
        /// without its line.
        /// </summary>
        public int Line => Location.LineSpan.Start.Line;
        public int StartCharacter => Location.LineSpan.Start.Character;
        public int EndCharacter => Location.LineSpan.End.Character;
        public TextLineGeometryKind Geometry => TextLineGeometryKind.DocumentLine;
        public VerticalAlignment VerticalAlignment => VerticalAlignment.Stretch;
        public HorizontalAlignment HorizontalAlignment => HorizontalAlignment.Stretch;
        public IColorOptions ColorOptions { get; }
        /// <summary>
        /// Computed on each read, so it follows HasValue, but no change event is raised for Color
        /// itself.
        /// </summary>
        public Brush Color => EvaluationInfo.HasValue ? ColorOptions.EvaluatedCodeBackgroundColor : ColorOptions.NotEvaluatedCodeBackgroundColor;

        public FrameworkElement CreateVisualElement(ITextView wpfView, TextViewAdornment viewAdornment) {
            return new CodeBackground() { DataContext = this };
        }

        public CodeBackgroundModel Merge(CodeBackgroundModel other) {
            // The result takes the other model's location and keeps this model's evaluation info,
            // state and colors.
            return new CodeBackgroundModel(other.Location, EvaluationInfo, State, ColorOptions);
        }

        private void StateChanged(object sender, EventArgs e) {
            OnPropertyChanged(stateChanged);
        }

        void OnPropertyChanged(PropertyChangedEventArgs ea) {
            PropertyChanged?.Invoke(this, ea);
        }

        public void AddedToHolder() {
            // Both events raise the same State notification; calling AddedToHolder twice without
            // RemovedFromHolder attaches each handler twice.
            State.IsMouseOverChanged += StateChanged;
            State.FocusChanged += StateChanged;
        }

        public void RemovedFromHolder() {
            State.IsMouseOverChanged -= StateChanged;
            State.FocusChanged -= StateChanged;
        }

    }
}
