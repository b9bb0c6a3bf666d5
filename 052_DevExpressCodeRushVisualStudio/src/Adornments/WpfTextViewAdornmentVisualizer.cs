/*
 * Places WPF visuals into one named adornment layer of a Visual Studio text view, and removes them
 * again. The constructor resolves the layer, hooks the view's Closed event and the layer's
 * LayoutUpdated event, then attaches a ThemeController behavior to the layer. Closing the view
 * removes both hooks and the behavior. For each adornment, AddAdornment picks the positioning from
 * the adornment's model and frame. Removal callbacks from the layer surface as AdornmentRemoved,
 * and layout passes are forwarded as LayoutUpdated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Wpf;
using DevExpress.Mvvm.UI.Interactivity;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;

namespace DevExpress.CodeRush.VisualStudio.Adornments {
    internal class WpfTextViewAdornmentVisualizer : DevExpress.CodeRush.Foundation.Adornments.IAdornmentVisualizer {
        /// <summary>
        /// Name of the view's adornment layer, used when SetAdornmentLayer resolves Layer.
        /// </summary>
        string layerName;
        /// <summary>
        /// Behavior attached to the layer; it stays null when the layer is not a FrameworkElement,
        /// and it is cleared after removal.
        /// </summary>
        ThemeController themeController;

        /// <summary>
        /// Layer must be set before SubscribeToTextViewEvents and EnsureThemeController, because
        /// both read it. A null textView or a missing WPF view leaves Layer null, and then
        /// AddAdornment and the remove methods do nothing.
        /// </summary>
        public WpfTextViewAdornmentVisualizer(DevExpress.CodeRush.VisualStudio.TextEditor.CRTextView textView, string layerName) {
            TextView = textView;
            this.layerName = layerName;
            SetAdornmentLayer();
            SubscribeToTextViewEvents();
            EnsureThemeController();
        }

        /// <summary>
        /// Leaves Layer null when there is no text view or no underlying WPF view.
        /// </summary>
        void SetAdornmentLayer() {
            IWpfTextView wpfTextView = TextView?.VisualStudioWpfTextView;
            Layer = wpfTextView != null ? wpfTextView.GetAdornmentLayer(layerName) : null;
        }

        void SubscribeToTextViewEvents() {
            IWpfTextView wpfTextView = TextView?.VisualStudioWpfTextView;
            if (wpfTextView != null)
                wpfTextView.Closed += ehWpfTextViewClosed;
            // The layout hook is attached only when the layer is also a UIElement.
            UIElement layerElement = Layer as UIElement;
            if (layerElement != null)
                layerElement.LayoutUpdated += ehLayoutUpdated;
        }

        /// <summary>
        /// Detaches in the reverse order of SubscribeToTextViewEvents.
        /// </summary>
        void UnSubscribeFromTextViewEvents() {
            UIElement layerElement = Layer as UIElement;
            if (layerElement != null)
                layerElement.LayoutUpdated -= ehLayoutUpdated;
            IWpfTextView wpfTextView = TextView?.VisualStudioWpfTextView;
            if (wpfTextView != null)
                wpfTextView.Closed -= ehWpfTextViewClosed;
        }

        /// <summary>
        /// Runs when the view closes. It detaches both handlers so the view and layer stop pointing
        /// at this object, then removes the theme behavior; any exception is logged, not rethrown.
        /// </summary>
        void ehWpfTextViewClosed(object sender, EventArgs e) {
            try {
                UnSubscribeFromTextViewEvents();
                RemoveThemeController();
            } catch (Exception ex) {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// Re-raises the layer's layout pass with this visualizer as sender and the text view as
        /// ITextView. Exceptions from the cast or from handlers are logged rather than passed into
        /// WPF layout.
        /// </summary>
        void ehLayoutUpdated(object sender, EventArgs e) {
            try {
                LayoutUpdated?.Invoke(this, new DevExpress.CodeRush.TextEditor.Events.TextViewEventArgs((DevExpress.CodeRush.TextEditor.ITextView)TextView));
            } catch (Exception ex) {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// Returns null for a null adornment or for a frame without a snapshot span; AddAdornment
        /// then uses viewport-relative positioning.
        /// </summary>
        static IElementFrameWithSnapshotSpan GetSpanCodeBinding(TextViewAdornment adornment) {
            return adornment?.GetFrame() as IElementFrameWithSnapshotSpan;
        }

        void EnsureThemeController() {
            EnsureThemeController(Layer as FrameworkElement);
        }

        /// <summary>
        /// Creates a new controller on each call and keeps it, so RemoveThemeController can detach
        /// that same instance.
        /// </summary>
        void EnsureThemeController(FrameworkElement element) {
            if (element == null)
                return;
            themeController = new ThemeController() { CanChangePanelAndTextDefaults = false };
            EnsureBehaviour(element, themeController);
        }

        /// <summary>
        /// Adds the behavior only when the element has a behavior collection that does not already
        /// hold this instance, so repeated calls never attach it twice.
        /// </summary>
        void EnsureBehaviour(FrameworkElement element, Behavior behavior) {
            if (element == null || behavior == null)
                return;
            BehaviorCollection behaviors = Interaction.GetBehaviors(element);
            if (behaviors == null)
                return;
            if (behaviors.Contains(behavior))
                return;
            behaviors.Add(behavior);
        }

        void RemoveThemeController() {
            RemoveThemeController(Layer as FrameworkElement);
        }

        /// <summary>
        /// Clears the field after detaching, so a second removal finds no behavior and does
        /// nothing.
        /// </summary>
        void RemoveThemeController(FrameworkElement element) {
            if (element == null)
                return;
            RemoveThemeController(element, themeController);
            themeController = null;
        }

        /// <summary>
        /// Detaches the given behavior only if the element's collection holds it. A null element, a
        /// null behavior or a missing collection makes the call a no-op.
        /// </summary>
        void RemoveThemeController(FrameworkElement element, Behavior behavior) {
            if (element == null || behavior == null)
                return;
            BehaviorCollection behaviors = Interaction.GetBehaviors(element);
            if (behaviors == null)
                return;
            if (!behaviors.Contains(behavior))
                return;
            behaviors.Remove(behavior);
        }

        /// <summary>
        /// Reached through the layer's removal callback. Tags that are not TextViewAdornment arrive
        /// here as null and raise no event.
        /// </summary>
        protected void OnAdornmentRemoved(TextViewAdornment adornment, UIElement visual) {
            if (adornment == null)
                return;
            AdornmentRemoved?.Invoke(this, new AdornmentRemovedEventArgs(adornment, visual));
        }

        public event System.EventHandler<DevExpress.CodeRush.TextEditor.Events.TextViewEventArgs> LayoutUpdated;
        public event System.EventHandler<DevExpress.CodeRush.Foundation.Adornments.AdornmentRemovedEventArgs> AdornmentRemoved;
        /// <summary>
        /// Set only in SetAdornmentLayer; it is null when no WPF view existed at construction.
        /// </summary>
        public Microsoft.VisualStudio.Text.Editor.IAdornmentLayer Layer { get; private set; }
        public DevExpress.CodeRush.VisualStudio.TextEditor.CRTextView TextView { get; }

        /// <summary>
        /// Returns false when there is no layer or no visual, or when the layer throws; the error
        /// is logged together with the visual and the model.
        /// </summary>
        public bool AddAdornment(DevExpress.CodeRush.Foundation.Adornments.TextViewAdornment adornment, System.Windows.UIElement visual) {
            IAdornmentLayer layer = Layer;
            if (layer == null || visual == null)
                return false;
            AdornmentPositioningBehavior positioning;
            SnapshotSpan? span;
            // Models with IHaveCustomLocation are placed by their owner with no span. Otherwise a
            // frame with a snapshot span makes the visual follow that text, and without such a
            // frame the visual stays fixed to the viewport.
            if (adornment.Model is IHaveCustomLocation) {
                positioning = AdornmentPositioningBehavior.OwnerControlled;
                span = null;
            } else {
                IElementFrameWithSnapshotSpan frame = GetSpanCodeBinding(adornment);
                if (frame == null) {
                    positioning = AdornmentPositioningBehavior.ViewportRelative;
                    span = null;
                } else {
                    positioning = AdornmentPositioningBehavior.TextRelative;
                    span = frame.SnapshotSpan;
                }
            }
            // The adornment itself is the tag, so RemoveAdornment can later remove every visual
            // added for it.
            AdornmentRemovedCallback removedCallback = (tag, element) => OnAdornmentRemoved(tag as TextViewAdornment, element);
            try {
                return layer.AddAdornment(positioning, span, adornment, visual, removedCallback);
            } catch (Exception ex) {
                Log.SendException(String.Format("Visual: {0}, Adornment: {1}", visual, adornment?.Model), ex);
                return false;
            }
        }

        /// <summary>
        /// A null sequence is ignored, and RemoveAdornment skips null items.
        /// </summary>
        public void RemoveAdornments(System.Collections.Generic.IEnumerable<DevExpress.CodeRush.Foundation.Adornments.TextViewAdornment> adornments) {
            if (adornments == null)
                return;
            foreach (TextViewAdornment adornment in adornments)
                RemoveAdornment(adornment);
        }

        /// <summary>
        /// Removes every visual whose tag is this adornment, which is the tag AddAdornment sets.
        /// </summary>
        public void RemoveAdornment(DevExpress.CodeRush.Foundation.Adornments.TextViewAdornment adornment) {
            if (Layer == null || adornment == null)
                return;
            Layer.RemoveAdornmentsByTag(adornment);
        }

        public void RemoveAllAdornments() {
            IAdornmentLayer layer = Layer;
            if (layer == null)
                return;
            layer.RemoveAllAdornments();
        }

        /// <summary>
        /// Requires a non-null Layer. Returns the first visual that matches, or null. Looping over
        /// an array copy keeps the loop intact if the predicate changes the layer's elements.
        /// </summary>
        public System.Windows.UIElement FindAdornment(System.Func<System.Windows.UIElement, bool> predicate) {
            foreach (IAdornmentLayerElement element in Layer.Elements.ToArray()) {
                if (predicate(element.Adornment))
                    return element.Adornment;
            }
            return null;
        }
    }
}
