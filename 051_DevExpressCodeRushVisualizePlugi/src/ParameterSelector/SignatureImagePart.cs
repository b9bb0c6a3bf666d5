/*
 * Holds the view-model state for one piece of a parameter signature image: text, syntax content,
 * position, size, visibility, selection and move direction. These values are stored through
 * DevExpress.Mvvm property change notification. A part starts collapsed and is made visible later
 * by the view. Size changes raise the derived border properties and ask the owning
 * SignatureImageMarking, set through SetParent, to recompute locations; without a parent, only the
 * border notifications fire. SpaceImagePart is a part that reports the Space type.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.UI.CodeView;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TextEditor;
using DevExpress.Mvvm;
using DevExpress.Xpf.CodeView;

namespace DevExpress.CodeRush.VisualizePlugins.ParameterSelector {
    public abstract class SignatureImagePart : ViewModelBase {
        public abstract SignatureImagePartType PartType { get; }
        public SignatureImagePart() {
            this.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Raises the border size properties, which are derived from Width and Height, then lets
        /// the parent reposition parts. A null parent is skipped.
        /// </summary>
        void UpdateLocations() {
            RaisePropertiesChanged(nameof(BorderWidth), nameof(BorderHeight));
            Parent?.RefreshLocations();
        }

        internal void SetParent(SignatureImageMarking parent) {
            this.Parent = parent;
        }
        internal void SetIndex(Int32 index) {
            this.Index = index;
        }
        /// <summary>
        /// Defaults to false, so a part cannot be reordered unless a subclass overrides this.
        /// SpaceImagePart keeps the default.
        /// </summary>
        public virtual bool CanReorderWith(SignatureImagePart part) {
            return false;
        }

        internal SignatureImageMarking Parent { get; set; }
        internal Int32 Index { get; private set; }

        public Object Data { get; set; }
        public Microsoft.CodeAnalysis.Text.TextSpan Span { get; set; }
        /// <summary>
        /// The border extends BorderThickness past the part on each side. With thickness 2 and
        /// Width 50, BorderX is -2 and BorderWidth is 54.
        /// </summary>
        public Double BorderX => -BorderThickness;
        public Double BorderY => -BorderThickness;
        public Double BorderWidth => Width + 2d * BorderThickness;
        public Double BorderHeight => Height + 2d * BorderThickness;
        public Double BorderThickness => 2d;
        public Int32 Line { get; set; }
        public Boolean IsLineStart { get; set; }

        public Double Width {
            get { return GetProperty(() => Width); }
            // UpdateLocations runs on every set, even when the value is unchanged.
            set {
                SetProperty(() => Width, value);
                UpdateLocations();
            }
        }
        public Double Height {
            get { return GetProperty(() => Height); }
            set {
                SetProperty(() => Height, value);
                UpdateLocations();
            }
        }
        public String Text {
            get { return GetProperty(() => Text); }
            set { SetProperty(() => Text, value); }
        }
        public ISyntaxViewOptionServices SyntaxOptionServices {
            get { return GetProperty(() => SyntaxOptionServices); }
            set { SetProperty(() => SyntaxOptionServices, value); }
        }
        public ISyntaxData SyntaxContent {
            get { return GetProperty(() => SyntaxContent); }
            set { SetProperty(() => SyntaxContent, value); }
        }
        public System.Windows.Visibility Visibility {
            get { return GetProperty(() => Visibility); }
            set { SetProperty(() => Visibility, value); }
        }

        public Int32 Order {
            get { return GetProperty(() => Order); }
            set { SetProperty(() => Order, value); }
        }
        public Double X {
            get { return GetProperty(() => X); }
            set { SetProperty(() => X, value); }
        }
        public Double Y {
            get { return GetProperty(() => Y); }
            set { SetProperty(() => Y, value); }
        }
        public Boolean Selected {
            get { return GetProperty(() => Selected); }
            set {
                // The early return on an unchanged value keeps Order from being rewritten. Order
                // becomes 100 when the part is selected and 10 when it is not.
                if (value == Selected)
                    return;

                SetProperty(() => Selected, value);
                Order = value ? 100 : 10;
            }
        }
        public MoveDirection MoveDirection {
            get { return GetProperty(() => MoveDirection); }
            set { SetProperty(() => MoveDirection, value); }
        }
    }

    public class SpaceImagePart : SignatureImagePart {
        public SpaceImagePart() : base() {
        }
        public override SignatureImagePartType PartType {
            get { return SignatureImagePartType.Space; }
        }
    }
}
