/*
 * Tracks the performance tip control shown while debugging and reports it through
 * PerformanceTipChanged. Start subscribes to text view registration and to debugger start and
 * stop, and each registered view's PinnableTips visualizer is then watched for layout updates. On
 * a layout update in break mode, in the file of the top call stack frame, the visualizer is
 * searched for the tip control. The PerformanceTip property is then swapped to a wrapper for that
 * control, and the wrapper is also stored in the view's properties. Changes in the tip are relayed
 * as PerformanceTipChanged, and losing the tip raises it with a null tip.
 */
using System;
using System.Collections.Immutable;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.Foundation.Debugger;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.CallStack;
using DevExpress.CodeRush.Platform.Debugger;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.TextEditor.Events;

namespace DevExpress.CodeRush.VisualStudio.Debugger.PerformanceTip
{
    // The editor layer's view services and view events, not 052's own of the same names.
    using ITextViewServices = DevExpress.CodeRush.TextEditor.ITextViewServices;
    using TextViewEventArgs = DevExpress.CodeRush.TextEditor.Events.TextViewEventArgs;

    [Export(typeof(IPerformanceTipServices))]
    [Export(typeof(IStartable))]
    class PerformanceTipService : IPerformanceTipServices, IStartable
    {
        const string PerformanceTipAdornmentLayerName = "PinnableTips";
        const string PerformanceTipControlTypeName = "PerformanceTipControl";
        
        [Import]
        public ITextViewAdornmentServices AdornmentService { get; set; }
        [Import]
        public ITextViewServices TextViewService { get; set; }
        
        [Import]
        public IDebuggerServices DebuggerService { get; set; }

        public int Order => 800;

        /// <summary>
        /// The single tip tracked across all views; it also sits in its own view's properties under
        /// the key "PerformanceTip".
        /// </summary>
        public PerformanceTip PerformanceTip { get; set; }

        /// <summary>
        /// Set by DebuggerStarted and cleared by DebuggerStopped; layout updates are ignored while
        /// it is false.
        /// </summary>
        bool watchPerformanceTipsChanges;

        public event EventHandler<PerformanceTipChangedEventArgs> PerformanceTipChanged;

        public void Start()
        {
            TextViewService.TextViewRegistered += TextViewService_TextViewRegistered;
            TextViewService.TextViewUnregistered += TextViewService_TextViewUnregistered;
            DebuggerService.DebuggerStarted += DebuggerService_DebuggerStarted;
            DebuggerService.DebuggerStopped += DebuggerService_DebuggerStopped;
        }

        public void Stop()
        {
            TextViewService.TextViewRegistered -= TextViewService_TextViewRegistered;
            TextViewService.TextViewUnregistered -= TextViewService_TextViewUnregistered;
            DebuggerService.DebuggerStarted -= DebuggerService_DebuggerStarted;
            DebuggerService.DebuggerStopped -= DebuggerService_DebuggerStopped;
        }

        private void TextViewService_TextViewRegistered(object sender, TextViewEventArgs e)
        {
            try
            {
                RegisterTextView(e.TextView); 
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        private void TextViewService_TextViewUnregistered(object sender, TextViewEventArgs e)
        {
            try
            {
                UnregisterTextView(e.TextView);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        private void DebuggerService_DebuggerStarted(object sender, EventArgs e)
        {
            watchPerformanceTipsChanges = true;
        }


        private void DebuggerService_DebuggerStopped(object sender, EventArgs e)
        {
            watchPerformanceTipsChanges = false;
        }

        private void RegisterTextView(ITextView textView)
        {
            IAdornmentVisualizer visualizer = AdornmentService.GetAdornmentsVisualizer(textView, PerformanceTipAdornmentLayerName);
            // Views that have no visualizer for this layer when they are registered are never
            // watched.
            if (visualizer != null)
                visualizer.LayoutUpdated += Visualizer_LayoutUpdated;
        }

        private void UnregisterTextView(ITextView textView)
        {
            IAdornmentVisualizer visualizer = AdornmentService.GetAdornmentsVisualizer(textView, PerformanceTipAdornmentLayerName);
            if (visualizer != null)
                visualizer.LayoutUpdated -= Visualizer_LayoutUpdated;
        }
        private void Visualizer_LayoutUpdated(object sender, TextViewEventArgs e)
        {
            try
            {
                if (!watchPerformanceTipsChanges)
                    return;
                if (DebuggerService == null)
                    return;
                if (!DebuggerService.InBreakMode)
                    return;
                if (e.TextView?.TextDocument == null)
                    return;
                IStackFrame current = DebuggerService.CurrentCallStack?.FirstFrame;
                if (current == null)
                    return;
                // Case-insensitive path match: when the view shows a different file than the
                // current frame, the handler returns, so only a tip in the stopped file is
                // tracked.
                if (String.Compare(e.TextView.TextDocument.FilePath, current.SourceFileName, true) != 0)
                    return;
                var contentControl =
                    (IAdornmentVisualizer)sender;
                // Matched by the runtime type's short name; the result is null when the visualizer
                // holds no such adornment.
                var pt = (System.Windows.Controls.ContentControl)contentControl.FindAdornment(a => a.GetType().Name == PerformanceTipControlTypeName);
                var oldPerformanceTip = PerformanceTip;
                // The same control as before needs no work. This also covers both being null, so
                // repeated layouts without a tip raise nothing.
                if (oldPerformanceTip?.Visual == pt)
                    return;
                if (oldPerformanceTip != null)
                {
                    // The key is removed before a new wrapper is added, since
                    // PropertyCollection.AddProperty throws when the key is already present. The
                    // old tip's handler is also detached and its watcher disposed.
                    oldPerformanceTip.TextView.Properties.RemoveProperty("PerformanceTip");
                    oldPerformanceTip.Changed -= PerformanceTip_Changed;
                    oldPerformanceTip.Dispose();
                    PerformanceTip = null;
                }

                // A found control gets a new wrapper but no PerformanceTipChanged yet, since its
                // first report comes from its Changed event. When no control is found, a null tip
                // is reported at once for this view.
                if (pt != null)
                {
                    var newPerformanceTip = new PerformanceTip(pt, e.TextView);
                    newPerformanceTip.Changed += PerformanceTip_Changed;
                    e.TextView.Properties.AddProperty("PerformanceTip", newPerformanceTip);
                    PerformanceTip = newPerformanceTip;
                }
                else
                    PerformanceTipChanged?.Invoke(this,
                        new PerformanceTipChangedEventArgs(null, e.TextView));
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }
        private void PerformanceTip_Changed(object sender, EventArgs e)
        {
            try
            {
                // The sender is always a PerformanceTip, because this handler is attached only to
                // new PerformanceTip instances in Visualizer_LayoutUpdated.
                var pip = (PerformanceTip)sender;
                PerformanceTipChanged?.Invoke(this,
                    new PerformanceTipChangedEventArgs(pip, pip.TextView));
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

    }
}
