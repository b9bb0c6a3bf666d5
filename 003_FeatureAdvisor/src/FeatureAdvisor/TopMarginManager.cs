/*
 * Keeps a CodeRush top margin of fixed height, and a matching editor adornment, in step with one
 * shared visible flag. ShowMargin sets the flag, adds a margin to each open text view that lacks
 * one and refreshes adornments, while HideMargin clears the flag and removes the margins. Editor
 * events then reapply whichever state the flag holds: new views get a margin, editor decoration
 * adds the adornment only while visible, and document activation, closing or deactivation reruns
 * ShowMargin or HideMargin. Hint appearance changes copy the message colors into four shared color
 * properties.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.CodeRush.Win32;
using DevExpress.ZenmeRix.Platform.Drawing;
using System;

namespace FeatureAdvisor
{
    public class TopMarginManager
    {
        /// <summary>
        /// Passed as the margin size to AddTopMargin, and also used as the Y limit below which the
        /// cursor handler shows a hand.
        /// </summary>
        private const int MARGIN_SIZE = 25;
        private bool _MarginIsVisible;
        /// <summary>
        /// Created on first access through Instance, but the constructor is public, so further
        /// instances can exist and each one subscribes its own handlers.
        /// </summary>
        private static TopMarginManager _Instance;
        public static TopMarginManager Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new TopMarginManager();
                }

                return _Instance;
            }
        }

        public bool Visible
        {
            get
            {
                return _MarginIsVisible;
            }
        }

        public bool ClosedByUser { get; set; }
        /// <summary>
        /// All four start as Color.Zero and change only when a hints appearance notification
        /// reaches this instance; internal so other classes in the assembly can read them.
        /// </summary>
        internal ColorProperty _Background = new ColorProperty(Color.Zero);
        internal ColorProperty _Foreground = new ColorProperty(Color.Zero);
        internal ColorProperty _Border = new ColorProperty(Color.Zero);
        internal ColorProperty _Title = new ColorProperty(Color.Zero);

        public TopMarginManager()
        {
            EventNexus.TextViewCreated += new TextViewHandler(ehTextViewCreated);
            EventNexus.DecorateEditor += new DecorateEditorEventHandler(ehDecorateEditor);
            EventNexus.DocumentActivated += new DocumentEventHandler(ehDocumentActivated);
            // Closing and deactivation use the activation handler too, so each of these events
            // reapplies the current visibility rather than toggling it.
            EventNexus.DocumentClosing += new DocumentEventHandler(ehDocumentActivated);
            EventNexus.DocumentDeactivated += new DocumentEventHandler(ehDocumentActivated);
            CodeRush.Hints.Appearance.SubscribeToChanges(this, ehHintsAppearanceChanged);
            // The cursor handler is attached only when Visual Studio is VS2008 or older; the
            // finalizer checks the same condition before detaching it.
            if (!CodeRush.VSSettings.VersionGreaterThan(VisualStudioVersion.VS2008))
            {
                EventNexus.EditorSetCursor += new EditorSetCursorEventHandler(ehEditorSetCursor);
            }
        }

        /// <summary>
        /// Unsubscribing with new delegate instances works because delegates compare equal by
        /// target and method, and the null checks stop the finalizer from throwing when
        /// CodeRush.Hints or VSSettings is null.
        /// </summary>
        ~TopMarginManager()
        {
            EventNexus.TextViewCreated -= new TextViewHandler(ehTextViewCreated);
            EventNexus.DecorateEditor -= new DecorateEditorEventHandler(ehDecorateEditor);
            EventNexus.DocumentActivated -= new DocumentEventHandler(ehDocumentActivated);
            EventNexus.DocumentClosing -= new DocumentEventHandler(ehDocumentActivated);
            EventNexus.DocumentDeactivated -= new DocumentEventHandler(ehDocumentActivated);
            if (CodeRush.Hints != null)
            {
                CodeRush.Hints.Appearance.UnsubscribeFromChanges(ehHintsAppearanceChanged);
            }

            if (CodeRush.VSSettings != null && !CodeRush.VSSettings.VersionGreaterThan(VisualStudioVersion.VS2008))
            {
                EventNexus.EditorSetCursor -= new EditorSetCursorEventHandler(ehEditorSetCursor);
            }
        }

        private void ehHintsAppearanceChanged(HintsAppearanceChangedEventArgs ea)
        {
            // Ignores notifications unless the event args report that this subscriber must handle
            // them.
            if (!ea.MustHandleBy(this))
            {
                return;
            }

            var color = ea.Appearance.Messages.Background;
            // Each color is rebuilt from its A, R, G and B components into the drawing Color type
            // that ColorProperty holds.
            _Background.Value = Color.FromArgb(color.A, color.R, color.G, color.B);
            color = ea.Appearance.Messages.Foreground;
            _Foreground.Value = Color.FromArgb(color.A, color.R, color.G, color.B);
            color = ea.Appearance.Messages.Border;
            _Border.Value = Color.FromArgb(color.A, color.R, color.G, color.B);
            color = ea.Appearance.Messages.TitleText;
            _Title.Value = Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public void ShowMargin()
        {
            _MarginIsVisible = true;
            System.Collections.IEnumerator items = CodeRush.TextViews.GetEnumerator();
            items.Reset();
            // The loop is bounded by Count and by MoveNext, so it stops early if the enumerator
            // runs out; items that are not a TextView become null and AddTopMarginIfNeeded skips
            // them.
            for (int i = 0; i < CodeRush.TextViews.Count; i++)
            {
                if (items.MoveNext())
                {
                    DevExpress.CodeRush.Core.TextView view = items.Current as TextView;
                    AddTopMarginIfNeeded(view);
                }
            }

            // Every call resets ClosedByUser, including calls from document events while the
            // margin is visible.
            ClosedByUser = false;
            RefreshAdornments();
        }

        public void HideMargin()
        {
            _MarginIsVisible = false;
            System.Collections.IEnumerator items = CodeRush.TextViews.GetEnumerator();
            items.Reset();
            for (int i = 0; i < CodeRush.TextViews.Count; i++)
            {
                if (items.MoveNext())
                {
                    TextView view = items.Current as TextView;
                    if (view != null)
                    {
                        DeleteMargin(view);
                    }
                }
            }
        }

        private void AddTopMarginIfNeeded(TextView view)
        {
            if (view == null)
            {
                return;
            }

            if (!CodeRush.Margins.HasTopMargin(view))
            {
                CodeRush.Margins.AddTopMargin(view, MARGIN_SIZE);
                // Adds one EditorSizeChanged subscription per margin added, and
                // ehEditorSizeChanged removes one per call, so after margins go into three views
                // the next size change refreshes three times and leaves none attached.
                EventNexus.EditorSizeChanged += new EditorEventHandler(ehEditorSizeChanged);
            }
        }

        private void DeleteMargin(TextView view)
        {
            if (view == null)
            {
                return;
            }

            if (CodeRush.Margins.HasTopMargin(view))
            {
                CodeRush.Margins.RemoveTopMargin(view);
            }
        }

        private void ehDecorateEditor(object sender, DecorateEditorEventArgs args)
        {
            if (!_MarginIsVisible)
            {
                return;
            }

            // A fresh adornment is registered under the same key on every decoration pass while
            // the flag is set; when it is clear, nothing is added.
            var adornment = new TopMarginEditorAdornment();
            args.AddAdornment(@"CR_TopMargin", adornment);
        }

        private void ehTextViewCreated(TextViewEventArgs ea)
        {
            if (_MarginIsVisible && ea.TextView != null)
            {
                AddTopMarginIfNeeded(ea.TextView);
            }
        }

        private void ehEditorSizeChanged(EditorEventArgs ea)
        {
            EventNexus.EditorSizeChanged -= new EditorEventHandler(ehEditorSizeChanged);
            RefreshAdornments();
        }

        private void ehDocumentActivated(DocumentEventArgs ea)
        {
            // When hidden, HideMargin runs again so views that still carry a margin lose it;
            // otherwise ShowMargin adds any missing margins.
            if (!_MarginIsVisible)
            {
                HideMargin();
                return;
            }

            ShowMargin();
        }

        private void ehEditorSetCursor(EditorSetCursorEventArgs ea)
        {
            var view = CodeRush.TextViews.Active;
            if (view == null)
            {
                return;
            }

            // ea.Y is compared as it arrives, without subtracting the view's top, so with
            // MARGIN_SIZE 25 a Y of 10 inside the bounds sets the hand cursor and a Y of 30 leaves
            // it unchanged.
            if (view.Bounds.Contains(ea.X, ea.Y) && ea.Y < MARGIN_SIZE)
            {
                NativeMethods.SetCursor(System.Windows.Forms.Cursors.Hand.Handle);
            }
        }

        public void RefreshAdornments()
        {
            CodeRush.Adornments.RefreshAll();
        }
    }
}
