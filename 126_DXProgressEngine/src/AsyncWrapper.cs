/*
 * Adapts a progress visualizer so that callers never call it directly. The base WindowBox is built
 * from the visualizer type and its arguments. Every state-changing member wraps a private ...Send
 * method in a delegate and passes it, with its arguments, to the base InvokeCallback. Each Send
 * method looks up ContainerObject as an IProgressVisualizer and forwards the call, doing nothing
 * when that lookup gives null. Reads of Form, Description and ProcessingAborted go straight to
 * ContainerObject instead. Activate raises BeforeShown before handing over its call, and
 * ProcessingFinished raises BeforeClose after; the engine uses these to position the visualizer
 * and later release it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common.Processing;
using EnvDTE;

namespace DX_ProgressEngine
{
    //------------------------------------------------------------------------------
    public class AsyncWrapper : WindowBox, IProgressVisualizer
    {
        //---------------------------------------------------------------------------
        private HWND _IDEWindowHandle;

        //---------------------------------------------------------------------------
        public AsyncWrapper(Type visualizerType)
            : this(visualizerType, null)
        {
        }

        //---------------------------------------------------------------------------
        public AsyncWrapper(Type visualizerType, object[] args)
            : base(visualizerType, args)
        {
            // The base constructor has already run with these arguments by the time this check
            // executes. The interface is matched by its simple name with case ignored. A type
            // lacking it is rejected with ArgumentException, which the engine catches and turns
            // into a null visualizer.
            if (visualizerType.GetInterface(typeof(IAsyncProgressVisualizer).Name, true) == null)
            {
                throw new ArgumentException("visualizerType is not implement type IAsyncProgressVisualizer.");
            }
            _IDEWindowHandle = CodeRush.IDE.Handle;
        }

        //---------------------------------------------------------------------------
        private delegate void ProcessingStartedSender(int totalCount);
        /// <summary>
        /// The typed delegate lets InvokeCallback take the arguments as a loose object list, so
        /// totalCount reaches ProcessingStartedSend unchanged.
        /// </summary>
        public void ProcessingStarted(int totalCount)
        {
            Delegate asyncDelegate = new ProcessingStartedSender(ProcessingStartedSend);
            InvokeCallback(asyncDelegate, false, totalCount);
        }

        private void ProcessingStartedSend(int totalCount)
        {
            // ContainerObject comes from WindowBox. When it is not an IProgressVisualizer the call
            // is dropped silently, and every Send method below uses this same guard.
            IProgressVisualizer visualizer = ContainerObject as IProgressVisualizer;
            if (visualizer == null)
            {
                return;
            }
            visualizer.ProcessingStarted(totalCount);
        }

        //---------------------------------------------------------------------------
        private delegate void ActivateSender();
        public void Activate()
        {
            // BeforeShown fires on the caller's thread before ActivateSend is handed to
            // InvokeCallback. The engine's handler calls SetStartLocation from it, so the location
            // call is handed over ahead of the activation call.
            OnBeforeShown();
            Delegate asyncDelegate = new ActivateSender(ActivateSend);
            InvokeCallback(asyncDelegate, false);
        }

        private void ActivateSend()
        {
            IProgressVisualizer visualizer = ContainerObject as IProgressVisualizer;
            if (visualizer == null)
            {
                return;
            }
            visualizer.Activate();
        }

        //---------------------------------------------------------------------------
        private delegate void IncrementSender();
        public void Increment()
        {
            Delegate asyncDelegate = new IncrementSender(IncrementSend);
            InvokeCallback(asyncDelegate, false);
            // After each step the visibility check is handed over as well, so the window follows
            // the IDE's minimized or foreground state as progress advances.
            SetVisibility();
        }

        private void IncrementSend()
        {
            IProgressVisualizer visualizer = ContainerObject as IProgressVisualizer;
            if (visualizer == null)
            {
                return;
            }
            visualizer.Increment();
        }

        //---------------------------------------------------------------------------
        private delegate void ItemProcessedSender(object item, int totalCount, int itemsRemaining);
        public void ItemProcessed(object item, int totalCount, int itemsRemaining)
        {
            Delegate asyncDelegate = new ItemProcessedSender(ItemProcessedSend);
            InvokeCallback(asyncDelegate, false, item, totalCount, itemsRemaining);
            // Same as Increment: every processed item also triggers a visibility check.
            SetVisibility();
        }

        private void ItemProcessedSend(object item, int totalCount, int itemsRemaining)
        {
            IProgressVisualizer visualizer = ContainerObject as IProgressVisualizer;
            if (visualizer == null)
            {
                return;
            }
            visualizer.ItemProcessed(item, totalCount, itemsRemaining);
        }

        //---------------------------------------------------------------------------
        private void SetVisibility()
        {
            Delegate asyncDelegate = new SetVisibilitySender(SetVisibilitySend);
            // WindowState and Handle are read from CodeRush.IDE here, at call time, and passed as
            // values. SetVisibilitySend therefore works from that snapshot rather than querying
            // the IDE itself.
            InvokeCallback(asyncDelegate, false, CodeRush.IDE.WindowState, CodeRush.IDE.Handle);
        }

        private delegate void SetVisibilitySender(vsWindowState pIDEWindowState, IntPtr pIDEWindowHandle);
        private void SetVisibilitySend(vsWindowState pIDEWindowState, IntPtr pIDEWindowHandle)
        {
            IProgressVisualizer visualizer = ContainerObject as IProgressVisualizer;

            // Without a form there is nothing to show or hide.
            if (visualizer == null || visualizer.Form == null)
            {
                return;
            }

            // A minimized IDE hides the visualizer whatever window is in front.
            if (pIDEWindowState == vsWindowState.vsWindowStateMinimize)
            {
                visualizer.Visible = false;
            }
            else
            {
                // The foreground window decides the result. If it is the IDE window or the
                // visualizer's own form, the visualizer is shown. If it is any other window, the
                // visualizer is hidden. If there is no foreground window (zero handle), Visible is
                // left as it was. For example, with another application in front and the IDE not
                // minimized, the else-if branch hides it.
                HWND hWnd = NativeMethods.GetForegroundWindow();
                if (pIDEWindowHandle == hWnd.Handle || hWnd.Handle == visualizer.Form.Handle)
                {
                    visualizer.Visible = true;
                }
                else if (hWnd.Handle != IntPtr.Zero)
                {
                    visualizer.Visible = false;
                }
            }
        }

        //---------------------------------------------------------------------------
        private delegate void ProcessingFinishedSender();
        public void ProcessingFinished()
        {
            Delegate asyncDelegate = new ProcessingFinishedSender(ProcessingFinishedSend);
            InvokeCallback(asyncDelegate, false);
            // BeforeClose is raised after ProcessingFinishedSend is handed over. The engine's
            // handler then unhooks this wrapper and stops treating it as the active visualizer.
            OnBeforeClose();
        }

        private void ProcessingFinishedSend()
        {
            IProgressVisualizer visualizer = ContainerObject as IProgressVisualizer;
            if (visualizer == null)
            {
                return;
            }
            visualizer.ProcessingFinished();
        }

        //---------------------------------------------------------------------------
        private delegate void SetStartLocationSender(Point location,
            HorizontalAlignment horizontalAlignment,
            System.Windows.Forms.VisualStyles.VerticalAlignment verticalAlignment);
        public void SetStartLocation(Point location,
            HorizontalAlignment horizontalAlignment,
            System.Windows.Forms.VisualStyles.VerticalAlignment verticalAlignment)
        {
            Delegate asyncDelegate = new SetStartLocationSender(SetStartLocationSend);
            InvokeCallback(asyncDelegate, false, location, horizontalAlignment, verticalAlignment);
        }

        private void SetStartLocationSend(Point location,
            HorizontalAlignment horizontalAlignment,
            System.Windows.Forms.VisualStyles.VerticalAlignment verticalAlignment)
        {
            IProgressVisualizer visualizer = ContainerObject as IProgressVisualizer;
            if (visualizer == null)
            {
                return;
            }
            visualizer.SetStartLocation(location, horizontalAlignment, verticalAlignment);
        }

        //---------------------------------------------------------------------------
        #region BeforeClose
        public event EventHandler BeforeClose;
        public virtual void OnBeforeClose()
        {
            // Both events are raised synchronously on whichever thread calls Activate or
            // ProcessingFinished, not through InvokeCallback; with no subscribers nothing happens.
            if (BeforeClose != null)
                BeforeClose(this, new EventArgs());
        }
        #endregion
        //-------------------------------------------------------------
        #region BeforeShown
        public event EventHandler BeforeShown;
        public void OnBeforeShown()
        {
            if (BeforeShown != null)
                BeforeShown(this, new EventArgs());
        }
        #endregion
        //---------------------------------------------------------------------------
        public bool ProcessingAborted
        {
            get
            {
                // Reading goes straight to ContainerObject without InvokeCallback and gives false
                // when there is no visualizer.
                IProgressVisualizer visualizer = ContainerObject as IProgressVisualizer;
                if (visualizer == null)
                {
                    return false;
                }
                return visualizer.ProcessingAborted;
            }
            set
            {
                // Setting, unlike reading, goes through InvokeCallback, so a value written here
                // may not show in the getter until SetProcessingAbortedSend has run.
                Delegate asyncDelegate = new SetProcessingAbortedSender(SetProcessingAbortedSend);
                InvokeCallback(asyncDelegate, false, value);
            }
        }

        private delegate void SetProcessingAbortedSender(bool value);
        private void SetProcessingAbortedSend(bool value)
        {
            IProgressVisualizer visualizer = ContainerObject as IProgressVisualizer;
            if (visualizer == null)
            {
                return;
            }
            visualizer.ProcessingAborted = value;
        }

        //---------------------------------------------------------------------------
        public Form Form
        {
            get
            {
                // Null when ContainerObject is not a visualizer; SetVisibilitySend treats a null
                // Form as nothing to manage.
                IProgressVisualizer visualizer = ContainerObject as IProgressVisualizer;
                if (visualizer != null)
                {
                    return visualizer.Form;
                }
                else
                {
                    return null;
                }
            }
        }

        //---------------------------------------------------------------------------
        public bool Visible
        {
            get
            {
                return true;
            }
            set
            {
                //dont call
            }
        }

        //---------------------------------------------------------------------------
        public string Description
        {
            get
            {
                // Gives an empty string rather than null when there is no visualizer. As with
                // ProcessingAborted, reads are direct and writes go through InvokeCallback.
                IProgressVisualizer visualizer = ContainerObject as IProgressVisualizer;
                if (visualizer == null)
                {
                    return string.Empty;
                }
                return visualizer.Description;
            }
            set
            {
                Delegate asyncDelegate = new SetDescriptionSender(SetDescriptionSend);
                InvokeCallback(asyncDelegate, false, value);
            }
        }

        private delegate void SetDescriptionSender(string value);
        private void SetDescriptionSend(string value)
        {
            IProgressVisualizer visualizer = ContainerObject as IProgressVisualizer;
            if (visualizer == null)
            {
                return;
            }
            visualizer.Description = value;
        }
    }
}
