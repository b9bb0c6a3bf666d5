/*
 * Draws an underline over a call's text range that is visible only while a related expression-tree
 * node is hovered or focused. Node states are collected with Observe into a list guarded by one
 * lock. AddedToHolder subscribes to each collected state's focus and mouse-over events, and
 * RemovedFromHolder unsubscribes. Any of those events raises IsVisible changed, which
 * CreateVisualElement's SideEffectUnderline uses to redraw, reading IsVisible again on render.
 */
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.DebugVisualizer.ExpressionTrees;
using DevExpress.CodeRush.DebugVisualizer.Options;
using DevExpress.CodeRush.DebugVisualizer.UI;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.TextEditor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace DevExpress.CodeRush.DebugVisualizer {
    public class SideEffectCallModel : INotifyPropertyChanged, ITextRelativeAdornmentModel {
        /// <summary>
        /// Cached once and shared, since IsVisible is the only property ever announced.
        /// </summary>
        static readonly PropertyChangedEventArgs isVisibleChanged = new PropertyChangedEventArgs(nameof(IsVisible));

        IElementLocation elementLocation;
        /// <summary>
        /// Guards states, because Observe, the holder callbacks and IsVisible each enumerate or
        /// change the list.
        /// </summary>
        object syncObject = new object();

        /// <summary>
        /// Order is insertion order; duplicates are kept as added.
        /// </summary>
        List<ExpressionTreeNodeState> states = new List<ExpressionTreeNodeState>();

        public SideEffectCallModel(IElementLocation elementLocation, IColorOptions colorOptions) {
            this.elementLocation = elementLocation;
            ColorOptions = colorOptions;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Feature => "Debug Visualizer";
        public string Layer => "DV - Code Border";
        public int Line => elementLocation.LineSpan.Start.Line;
        public int StartCharacter => elementLocation.LineSpan.Start.Character;
        public int EndCharacter => elementLocation.LineSpan.End.Character;
        /// <summary>
        /// True as soon as any state is hovered or focused; an empty list gives false.
        /// </summary>
        public bool IsVisible {
            get {
                lock(syncObject) {
                    foreach(var state in states) {
                        if(state.IsMouseOver || state.Focus == ExpressionTreeNodeFocus.Focused)
                            return true;
                    }
                    return false;
                }
            }
        }

        public IColorOptions ColorOptions { get; }
        public Brush Color => ColorOptions.SideEffectCallBorderColor;
        public TextLineGeometryKind Geometry => TextLineGeometryKind.TextLine;
        public VerticalAlignment VerticalAlignment => VerticalAlignment.Top;
        public HorizontalAlignment HorizontalAlignment => HorizontalAlignment.Stretch;
        public FrameworkElement CreateVisualElement(ITextView wpfView, TextViewAdornment viewAdornment) {
            return new SideEffectUnderline() { Model = this };
        }

        /// <summary>
        /// Only states already observed at this point are subscribed; a state observed later is not
        /// subscribed by this call.
        /// </summary>
        public void AddedToHolder() {
            lock(syncObject) {
                foreach(var state in states) {
                    state.FocusChanged += StateChanged;
                    state.IsMouseOverChanged += StateChanged;
                }
            }
        }
        public void RemovedFromHolder() {
            lock(syncObject) {
                foreach(var state in states) {
                    state.FocusChanged -= StateChanged;
                    state.IsMouseOverChanged -= StateChanged;
                }
            }
        }

        /// <summary>
        /// Only records the state; it subscribes to no event itself.
        /// </summary>
        public void Observe(ExpressionTreeNodeState state) {
            lock(syncObject) {
                states.Add(state);
            }
        }

        void StateChanged(object sender, EventArgs e) {
            // Any focus or mouse change is reported as IsVisible, whether or not its value
            // actually changed.
            OnPropertyChanged(isVisibleChanged);
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs e) {
            PropertyChanged?.Invoke(this, e);
        }
    }

}
