/*
 * Describes a border adornment around one value's text range in the editor. It exposes the range,
 * document-line geometry and stretch layout, plus IsEvaluated and a border brush chosen by whether
 * the evaluation produced a value. CreateVisualElement returns a CodeBorder bound to this model
 * through its DataContext. Between AddedToHolder and RemovedFromHolder, the node state's
 * mouse-over and focus events are forwarded as a State property change so bindings refresh.
 */
using DevExpress.CodeAnalysis.Debugger;
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.DebugVisualizer.Options;
using DevExpress.CodeRush.DebugVisualizer.UI;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.TextEditor;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace DevExpress.CodeRush.DebugVisualizer {
    using ExpressionTrees;

    class CodeBorderModel : INotifyPropertyChanged, ITextRelativeAdornmentModel, IHolderAware {

        /// <summary>
        /// Shared by every instance and reused for each State notification.
        /// </summary>
        static PropertyChangedEventArgs stateChanged = new PropertyChangedEventArgs(nameof(State));

        public CodeBorderModel(ValueLocation location, IEvaluationInfo evaluationInfo, ExpressionTreeNodeState state, IColorOptions colorOptions) {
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
        public string Layer => "DV - Code Border";
        /// <summary>
        /// The line comes from the span's start, and EndCharacter uses the end's character without
        /// checking the end's line.
        /// </summary>
        public int Line => Location.LineSpan.Start.Line;
        public int StartCharacter => Location.LineSpan.Start.Character;
        public int EndCharacter => Location.LineSpan.End.Character;
        public TextLineGeometryKind Geometry => TextLineGeometryKind.DocumentLine;
        public VerticalAlignment VerticalAlignment => VerticalAlignment.Stretch;
        public HorizontalAlignment HorizontalAlignment => HorizontalAlignment.Stretch;
        /// <summary>
        /// Gives bindings the same HasValue test that Color uses, as a plain bool.
        /// </summary>
        public bool IsEvaluated => EvaluationInfo.HasValue;
        public IColorOptions ColorOptions { get; }
        /// <summary>
        /// Computed on every read; no separate change event is raised for Color or IsEvaluated.
        /// </summary>
        public Brush Color => EvaluationInfo.HasValue ? ColorOptions.EvaluatedCodeBorderColor : ColorOptions.NotEvaluatedCodeBorderColor;

        public FrameworkElement CreateVisualElement(ITextView wpfView, TextViewAdornment viewAdornment) {
            return new CodeBorder() { DataContext = this };
        }

        public CodeBorderModel Merge(CodeBorderModel other) {
            // The new model uses the other model's location with this model's evaluation info,
            // state and colors.
            return new CodeBorderModel(other.Location, EvaluationInfo, State, ColorOptions);
        }

        private void StateChanged(object sender, EventArgs e) {
            OnPropertyChanged(stateChanged);
        }

        void OnPropertyChanged(PropertyChangedEventArgs ea) {
            PropertyChanged?.Invoke(this, ea);
        }

        public void AddedToHolder() {
            // The subscriptions added here must be removed by RemovedFromHolder, or the state
            // keeps this model reachable through its handlers.
            State.IsMouseOverChanged += StateChanged;
            State.FocusChanged += StateChanged;
        }

        public void RemovedFromHolder() {
            State.IsMouseOverChanged -= StateChanged;
            State.FocusChanged -= StateChanged;
        }
    }

}
