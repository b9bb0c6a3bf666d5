/*
 * Turns an editor notification description into a Visual Studio info bar and shows it in the
 * active document window or in a tool window chosen by Guid. ShowNotification finds the window
 * frame and asks it for its info bar host. It builds an InfoBarModel with CreateInfoBarModel and
 * creates the UI element through the global SVsInfoBarUIFactory. It then subscribes InfoBarEvents
 * sinks before adding the element to the host. Clicks on buttons and on hyperlink spans are
 * matched back to notification actions by their text. A null info, a missing frame, a failed host
 * query or a missing factory each make the call return without showing anything.
 */
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualStudio.Helpers;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Imaging.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace DevExpress.CodeRush.VisualStudio.EditorNotifications {
    [Export(typeof(IEditorNotificationService))]
    [Export(typeof(IStartable))]
    class EditorNotificationService : IEditorNotificationService, IStartable {
        /// <summary>
        /// Span and action order is kept. A span becomes a hyperlink only when it is an
        /// EditorNotificationHyperlinkTextSpan; any other span becomes plain text carrying its
        /// IsBold flag. Each action becomes a button labelled with its Text, and that label is
        /// later the only key used to find the action again.
        /// </summary>
        InfoBarModel CreateInfoBarModel(IEditorNotificationInfo info) {
            var mainText = info.Text;
            var spans = new List<IVsInfoBarTextSpan>();

            if (mainText?.Spans != null) {
                foreach (var x in info.Text.Spans) {
                    if (x is EditorNotificationHyperlinkTextSpan) {
                        var infoBarHyperlink = new InfoBarHyperlink(x.Text);
                        spans.Add(infoBarHyperlink);
                    } else {
                        var infoBarTextSpan = new InfoBarTextSpan(x.Text, x.IsBold, false, false);
                        spans.Add(infoBarTextSpan);
                    }
                }
            }

            var actions = new List<IVsInfoBarActionItem>();

            if (info.Actions != null) {
                foreach (var x in info.Actions) {
                    var infoBarButton = new InfoBarButton(x.Text);
                    actions.Add(infoBarButton);
                }
            }

            // An empty ImageGuid leaves the default moniker, so the bar has no icon; otherwise the
            // moniker uses that Guid with Id 1.
            var moniker = default(ImageMoniker);

            if (info.ImageGuid != default(Guid)) {
                moniker = new ImageMoniker {
                    Guid = info.ImageGuid,
                    Id = 1
                };
            }

            // The close button is always shown, so the user can dismiss a bar that has no buttons.
            var model = new InfoBarModel(spans, actions, moniker, isCloseButtonVisible: true);
            return model;
        }

        /// <summary>
        /// Returns false when the factory service cannot be obtained or CreateInfoBar returns null.
        /// </summary>
        bool TryCreateInfoBarUI(IVsInfoBar infoBar, out IVsInfoBarUIElement uiElement) {
            var provider = ServiceProviderFactory.GetGlobalServiceProvider();
            var infoBarUIFactory = provider.GetService(typeof(SVsInfoBarUIFactory)) as IVsInfoBarUIFactory;

            if (infoBarUIFactory == null) {
                uiElement = null;
                return false;
            }

            uiElement = infoBarUIFactory.CreateInfoBar(infoBar);
            return uiElement != null;
        }

        [Import]
        internal IServiceProviderFactory ServiceProviderFactory { get; set; }

        [Import]
        internal IVsServices VsServices { get; set; }

        public int Order { get { return 700; } }

        public void ShowNotification(IEditorNotificationInfo info, Guid windowGuid = default(Guid)) {
            if (info == null)
                return;

            IVsWindowFrame windowFrame;

            // A default Guid means the active document frame; any other value is looked up as a
            // tool window.
            if (windowGuid == default(Guid))
                windowFrame = VsServices.GetActiveDocumentFrame();
            else
                windowFrame = WndHelper.FindToolWindowFrame(windowGuid);

            if (windowFrame == null)
                return;

            // A frame that cannot supply an info bar host gets no notification.
            if (ErrorHandler.Failed(windowFrame.GetProperty((int)__VSFPROPID7.VSFPROPID_InfoBarHost, out var infoBarHost)))
                return;

            var model = CreateInfoBarModel(info);

            if (model == null)
                return;

            IVsInfoBarUIElement infoBarUI = null;
            if (!TryCreateInfoBarUI(model, out infoBarUI))
                return;

            // Only this sink calls info.OnClosed, so OnClosed is reached only when Actions is
            // non-null. It passes true for closeOnItemClicked, so clicking any button closes the
            // bar. The local Closed function captures closeCookie, which is assigned only after
            // Advise returns; the null check covers a close that arrives before that.
            if (info.Actions != null) {
                uint? closeCookie = null;

                void Closed() {
                    if (closeCookie != null)
                        infoBarUI.Unadvise(closeCookie.Value);

                    info.OnClosed();
                }

                var events = new InfoBarEvents(info.Actions, Closed, true);
                infoBarUI.Advise(events, out uint cookie);
                closeCookie = cookie;
            }

            var actions = default(IEditorNotificationAction[]);

            // Hyperlink spans that also implement IEditorNotificationAction get a second sink. It
            // has no close callback and does not close the bar on click, so OnClosed still runs
            // once, through the first sink.
            if (info.Text?.Spans != null) {
                actions = info.Text.Spans.OfType<IEditorNotificationAction>().ToArray();

                if (actions != null && actions.Length > 0) {
                    var notificationEvents = new InfoBarEvents(actions, null, false);
                    infoBarUI.Advise(notificationEvents, out uint notificationEventsCookie);
                }
            }

            ((IVsInfoBarHost)infoBarHost).AddInfoBar(infoBarUI);
        }

        public void Start() {
        }

        public void Stop() {
        }

        class InfoBarEvents : IVsInfoBarUIEvents {
            readonly IEditorNotificationAction[] actions;
            readonly Action onClose;
            readonly bool closeOnItemClicked;

            public InfoBarEvents(IEditorNotificationAction[] actions, Action onClose, bool closeOnItemClicked) {
                this.actions = actions;
                this.onClose = onClose;
                this.closeOnItemClicked = closeOnItemClicked;
            }

            public void OnActionItemClicked(IVsInfoBarUIElement infoBarUIElement, IVsInfoBarActionItem actionItem) {
                if (this.actions == null)
                    return;

                // Actions are matched to the clicked item by text; if two actions share a label,
                // the first one wins.
                var action = this.actions.FirstOrDefault(a => a.Text == actionItem.Text);

                if (action == null)
                    return;

                // The finally block still closes the bar when the action throws; the exception
                // then propagates to the caller.
                try {
                    action.Invoke();
                } finally {
                    if (this.closeOnItemClicked)
                        infoBarUIElement.Close();
                }
            }

            public void OnClosed(IVsInfoBarUIElement infoBarUIElement) {
                onClose?.Invoke();
            }
        }
    }
}
