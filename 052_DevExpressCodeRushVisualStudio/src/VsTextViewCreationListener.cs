/*
 * Tracks Visual Studio editor views of "text" content in the Document role and gives each one a
 * TextViewObjects instance, stored in the WPF view's property bag under the "TextViewObjects" key.
 * A view is attached when the editor reports its creation (TextViewCreated) or asks for a line
 * transform source (Create), whichever comes first; its adapter is recorded in a list and
 * ViewAttached is raised. When the view closes, the adapter is dropped, ViewDetached is raised and
 * the objects are removed and closed. Start and Stop route editor mouse-down events to the
 * matching view's objects, while VsTextViewCreated only forwards adapter creation to imported
 * handlers in metadata order. A nested line transform source reserves vertical space around lines
 * that start adornments asking for it.
 */
using DevExpress.CodeRush.Foundation;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Composition;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualStudio.Adornments;
using DevExpress.CodeRush.VisualStudio.TextEditor;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using ILineTransformSource = Microsoft.VisualStudio.Text.Formatting.ILineTransformSource;
using LineTransform = Microsoft.VisualStudio.Text.Formatting.LineTransform;

namespace DevExpress.CodeRush.VisualStudio
{
    /// <summary>
    /// The ContentType and TextViewRole attributes limit the editor listener contracts to views of
    /// "text" content in the Document role.
    /// </summary>
    [Export(typeof(Microsoft.VisualStudio.Editor.IVsTextViewCreationListener))]
    [Export(typeof(Microsoft.VisualStudio.Text.Editor.IWpfTextViewCreationListener))]
    [Export(typeof(ITextViewServices))]
    [Export(typeof(Microsoft.VisualStudio.Text.Formatting.ILineTransformSourceProvider))]
    [Microsoft.VisualStudio.Utilities.ContentType("text")]
    [Microsoft.VisualStudio.Text.Editor.TextViewRole(Microsoft.VisualStudio.Text.Editor.PredefinedTextViewRoles.Document)]
    internal class VsTextViewCreationListener : Microsoft.VisualStudio.Editor.IVsTextViewCreationListener,
        Microsoft.VisualStudio.Text.Editor.IWpfTextViewCreationListener, Microsoft.VisualStudio.Text.Formatting.ILineTransformSourceProvider, ITextViewServices, IStartable
    {
        /// <summary>
        /// Holds adapters that are attached and not yet detached; AttachTextView checks Contains
        /// before adding, so an adapter appears at most once.
        /// </summary>
        private List<Microsoft.VisualStudio.TextManager.Interop.IVsTextView> views;

        #region Composition
        [Import]
        internal Microsoft.VisualStudio.Editor.IVsEditorAdaptersFactoryService AdaptersFactory { get; set; }

        [Import]
        internal DevExpress.CodeRush.Foundation.Adornments.IAdornmentServices AdornmentService { get; set; }

        /// <summary>
        /// Sorted in place on each VsTextViewCreated call before the handlers are invoked.
        /// </summary>
        [ImportMany]
        internal MetadataOrderedList<IVsTextViewCreatedHandler> VsTextViewCreatedHandlers { get; set; }

        [Import]
        internal IVSEvents VSEvents { get; set; }
        #endregion

        public VsTextViewCreationListener()
        {
            views = new List<Microsoft.VisualStudio.TextManager.Interop.IVsTextView>();
        }
        int IStartable.Order => 25;

        /// <summary>
        /// The sender is the closing view; if it is not an IWpfTextView, the cast yields null and
        /// DetachTextView returns at once.
        /// </summary>
        private void ehWpfTextViewClosed(object sender, EventArgs e)
        {
            this.DetachTextView(sender as Microsoft.VisualStudio.Text.Editor.IWpfTextView);
        }
        /// <summary>
        /// Mouse-down events for views that were never attached, or are already detached, are
        /// ignored.
        /// </summary>
        private void ehVSEditorMouseDown(EditorMouseEventArgs e)
        {
            ITextViewObjects textViewObjects = GetTextViewObjects(e.TextView);
            if (textViewObjects == null)
                return;
            textViewObjects.ProcessMouseDown(e);
        }

        /// <summary>
        /// Returns the existing instance when the view already has one, so TextViewCreated and
        /// Create can both call this for the same view without subscribing Closed twice. Returns
        /// null if the adapter factory was not imported.
        /// </summary>
        private TextViewObjects AttachTextViewIfNeeded(Microsoft.VisualStudio.Text.Editor.IWpfTextView wpfTextView)
        {
            if (wpfTextView == null)
                return null;
            TextViewObjects textViewObjects;
            if (wpfTextView.Properties != null && wpfTextView.Properties.TryGetProperty("TextViewObjects", out textViewObjects))
                return textViewObjects;
            if (AdaptersFactory != null)
            {
                Microsoft.VisualStudio.TextManager.Interop.IVsTextView vsView = AdaptersFactory.GetViewAdapter(wpfTextView);
                return AttachTextView(vsView, wpfTextView);
            }
            return null;
        }

        private TextViewObjects AttachTextView(Microsoft.VisualStudio.TextManager.Interop.IVsTextView vsView, Microsoft.VisualStudio.Text.Editor.IWpfTextView wpfView)
        {
            if (vsView == null || wpfView == null)
                return null;

            // Subscribed on every call, so callers must make sure a view is not passed here twice;
            // AttachTextViewIfNeeded does this through its property check.
            wpfView.Closed += ehWpfTextViewClosed;

            // GetOrCreateSingletonProperty returns the instance already stored for the view, if
            // any, so the objects are built once per view.
            TextViewObjects objects = RegisterTextViewObjects(vsView, wpfView);
            if (!views.Contains(vsView))
            {
                views.Add(vsView);
                // The event is raised only when the adapter is first added, not on a repeat
                // attach.
                OnTextViewAttached(vsView);
            }

            return objects;
        }

        private void DetachTextView(Microsoft.VisualStudio.Text.Editor.IWpfTextView wpfView)
        {
            if (wpfView == null)
                return;
            TextViewObjects objects = wpfView.Properties.GetProperty<TextViewObjects>("TextViewObjects");
            if (objects != null)
            {
                Microsoft.VisualStudio.TextManager.Interop.IVsTextView vsView = objects.VsTextView as Microsoft.VisualStudio.TextManager.Interop.IVsTextView;
                if (vsView != null)
                    if (views.Contains(vsView))
                        views.Remove(vsView);
                // Raised whenever the view had objects, even if their VsTextView is not an
                // IVsTextView; in that case the event carries a null view.
                OnTextViewDetached(vsView);
            }
            // ViewDetached is raised before the objects are closed, so its handlers still see them
            // intact.
            wpfView.Closed -= ehWpfTextViewClosed;
            UnregisterTextViewObjects(wpfView);
        }
        private TextViewObjects RegisterTextViewObjects(Microsoft.VisualStudio.TextManager.Interop.IVsTextView vsView, Microsoft.VisualStudio.Text.Editor.IWpfTextView wpfView)
        {
            // The factory lambda runs only when no instance exists yet, and it captures the
            // imported event and adornment services.
            return wpfView.Properties.GetOrCreateSingletonProperty("TextViewObjects", () => new TextViewObjects(vsView, wpfView, VSEvents, AdornmentService));
        }
        private void UnregisterTextViewObjects(Microsoft.VisualStudio.Text.Editor.IWpfTextView wpfView)
        {
            TextViewObjects objects = wpfView.Properties.GetProperty<TextViewObjects>("TextViewObjects");
            if (objects == null)
                return;

            // The key is removed before Close, so GetTextViewObjects no longer finds the instance
            // once closing begins.
            wpfView.Properties.RemoveProperty("TextViewObjects");
            objects.Close();
        }

        protected virtual void OnTextViewAttached(Microsoft.VisualStudio.TextManager.Interop.IVsTextView vsView)
        {
            ViewAttached?.Invoke(this, new TextViewEventArgs(vsView));
        }
        protected virtual void OnTextViewDetached(Microsoft.VisualStudio.TextManager.Interop.IVsTextView vsView)
        {
            ViewDetached?.Invoke(this, new TextViewEventArgs(vsView));
        }
        public event EventHandler<TextViewEventArgs> ViewAttached;
        public event EventHandler<TextViewEventArgs> ViewDetached;
        /// <summary>
        /// Start and Stop must be paired, or the mouse-down handler stays subscribed to VSEvents.
        /// </summary>
        public void Start()
        {
            VSEvents.VSEditorMouseDown += ehVSEditorMouseDown;
        }
        public void Stop()
        {
            VSEvents.VSEditorMouseDown -= ehVSEditorMouseDown;
        }

        /// <summary>
        /// Converts the adapter to its WPF view and back, so the handlers run only when both sides
        /// exist. The handlers receive the original adapter; this method does not attach the view
        /// itself.
        /// </summary>
        public void VsTextViewCreated(Microsoft.VisualStudio.TextManager.Interop.IVsTextView textViewAdapter)
        {
            if (textViewAdapter == null)
                return;
            Microsoft.VisualStudio.Text.Editor.IWpfTextView wpfTextView = AdaptersFactory.GetWpfTextView(textViewAdapter);
            if (wpfTextView == null)
                return;
            Microsoft.VisualStudio.TextManager.Interop.IVsTextView vsView = AdaptersFactory.GetViewAdapter(wpfTextView);
            if (vsView == null)
                return;
            if (VsTextViewCreatedHandlers == null)
                return;
            VsTextViewCreatedHandlers.Sort();
            foreach (Lazy<IVsTextViewCreatedHandler, OrderableMetadata> item in VsTextViewCreatedHandlers)
            {
                // Skips null entries and lazy exports whose value is null.
                item?.Value?.Handle(textViewAdapter, wpfTextView);
            }
        }

        public void TextViewCreated(Microsoft.VisualStudio.Text.Editor.IWpfTextView textView)
        {
            AttachTextViewIfNeeded(textView);
        }

        /// <summary>
        /// Returns null for views that are not attached, because TryGetProperty leaves the out
        /// value at its default.
        /// </summary>
        public ITextViewObjects GetTextViewObjects(Microsoft.VisualStudio.Text.Editor.IWpfTextView wpfTextView)
        {
            if (wpfTextView == null)
                return null;
            TextViewObjects textViewObjects;
            wpfTextView.Properties.TryGetProperty("TextViewObjects", out textViewObjects);
            return textViewObjects;
        }
        public ITextViewObjects GetTextViewObjects(Microsoft.VisualStudio.TextManager.Interop.IVsTextView vsTextView)
        {
            Microsoft.VisualStudio.Text.Editor.IWpfTextView wpfTextView = VSServices.Instance.GetWpfTextView(vsTextView);
            return GetTextViewObjects(wpfTextView);
        }
        public ITextViewObjects GetTextViewObjects(ITextView textView)
        {
            // Only CRTextView wrappers can be resolved; any other ITextView, or null, yields null.
            Microsoft.VisualStudio.Text.Editor.IWpfTextView wpfTextView = (textView as CRTextView)?.VisualStudioWpfTextView;
            return GetTextViewObjects(wpfTextView);
        }

        /// <summary>
        /// The editor calls this for each view; attaching here lets the transform source work even
        /// if it runs before TextViewCreated. Any failure is logged and null is returned, so the
        /// view gets no transform source from this provider.
        /// </summary>
        public ILineTransformSource Create(Microsoft.VisualStudio.Text.Editor.IWpfTextView wpfTextView)
        {
            try
            {
                TextViewObjects textViewObjects = AttachTextViewIfNeeded(wpfTextView);
                if (textViewObjects == null)
                    return null;
                return new WpfTextViewAdornmentLineTransformSource(wpfTextView, textViewObjects);
            }
            catch (Exception exception)
            {
                Log.SendException(exception);
                return null;
            }
        }
        /// <summary>
        /// Returns the live list itself, so callers see later attaches and detaches.
        /// </summary>
        public IEnumerable<Microsoft.VisualStudio.TextManager.Interop.IVsTextView> GetAllViews()
        {
            return this.views;
        }

        public Microsoft.VisualStudio.TextManager.Interop.IVsTextView ActiveView
        {
            // The active view is queried anew on each read, not cached.
            get { return VSServices.Instance.GetActiveVsTextView(); }
        }

        /// <summary>
        /// Supplies per-line spacing for one view, based on the adornments held by that view's
        /// TextViewObjects.
        /// </summary>
        private class WpfTextViewAdornmentLineTransformSource : ILineTransformSource
        {
            #region Members
            private Microsoft.VisualStudio.Text.Editor.IWpfTextView wpfTextView;
            private TextViewObjects wpfTextViewObjects;
            #endregion

            #region Constructor
            public WpfTextViewAdornmentLineTransformSource(Microsoft.VisualStudio.Text.Editor.IWpfTextView wpfTextView, TextViewObjects wpfTextViewObjects)
            {
                this.wpfTextView = wpfTextView;
                this.wpfTextViewObjects = wpfTextViewObjects;
                if (wpfTextView != null)
                    wpfTextView.Closed += ehWpfTextViewClosed;
            }
            #endregion

            #region EventHandlers
            /// <summary>
            /// Removes any property keyed by this class's type, unsubscribes and clears both
            /// references, so later GetLineTransform calls return the plain transform.
            /// </summary>
            private void ehWpfTextViewClosed(object sender, EventArgs e)
            {
                try
                {
                    if (wpfTextView != null)
                    {
                        Type lineTextTransformSourceClassType = typeof(WpfTextViewAdornmentLineTransformSource);
                        if (wpfTextView.Properties.ContainsProperty(lineTextTransformSourceClassType))
                            wpfTextView.Properties.RemoveProperty(lineTextTransformSourceClassType);
                        wpfTextView.Closed -= ehWpfTextViewClosed;
                    }
                    wpfTextView = null;
                    wpfTextViewObjects = null;
                }
                catch (Exception exception)
                {
                    Log.SendException(exception);
                }
            }
            #endregion

            #region Methods
            /// <summary>
            /// Selects adornments whose model implements IRequireLineTransformation and whose frame
            /// span starts within this line, then takes the largest top and bottom space among
            /// them. Example: hits with TopSpace 4 and 10 and BottomSpace 6 and 2 give
            /// LineTransform(10, 6, 1.0); no hits give (0, 0, 1.0).
            /// </summary>
            public LineTransform GetLineTransform(Microsoft.VisualStudio.Text.Formatting.ITextViewLine line, double yPosition, Microsoft.VisualStudio.Text.Editor.ViewRelativePosition placement)
            {
                try
                {
                    // After the view has closed, lines get no extra space and a scale of 1.0.
                    if (wpfTextViewObjects == null)
                        return new LineTransform(1.0);

                    // The Where query is lazy; its predicate runs during the foreach below, inside
                    // the try, so exceptions from frames or models are caught there.
                    IEnumerable<TextViewAdornment> adornmentHits = wpfTextViewObjects.GetAllAdornments()
                        .Where(adornment => { 
                            if (adornment == null || line == null)
                                return false;
                            if (!(adornment.Model is IRequireLineTransformation))
                                return false;
                            IElementFrameWithSnapshotSpan frame = adornment.GetFrame() as IElementFrameWithSnapshotSpan;
                            if (frame == null)
                                return false;
                            return line.ContainsBufferPosition(frame.SnapshotSpan.Start);
                        });
                    // Starting at zero means a negative TopSpace or BottomSpace never takes
                    // effect.
                    double topSpace = 0;
                    double bottomSpace = 0;

                    foreach (TextViewAdornment hit in adornmentHits)
                    {
                        IRequireLineTransformation requireLineTransformation = (IRequireLineTransformation)hit.Model;
                        if (requireLineTransformation.TopSpace > topSpace)
                            topSpace = requireLineTransformation.TopSpace;
                        if (requireLineTransformation.BottomSpace > bottomSpace)
                            bottomSpace = requireLineTransformation.BottomSpace;
                    }
                    return new LineTransform(topSpace, bottomSpace, 1.0);
                }
                catch (Exception exception)
                {
                    Log.SendException(exception);
                    // On any error, the line gets the neutral transform: no added space and a
                    // scale of 1.0.
                    return new LineTransform(0.0, 0.0, 1.0);
                }
            }
            #endregion
        }
    }
}
