/*
 * Keeps the margin a factory built most recently and forgets it when that margin's text view host
 * closes. RegisterMargin subscribes to the host's Closed event, gets a new margin from the
 * subclass through BuildMargin, stores it and remembers the host. When a host closes, the handler
 * unsubscribes, runs the OnWpfTextViewHostClosed hook and only then clears the stored margin.
 */
using System;

using Microsoft.VisualStudio.Text.Editor;

namespace DevExpress.ZenmeRix.MefComponents {
    public abstract class AbstractMarginFactory {
        private ComplexMargin _Margin;
        private IWpfTextViewHost _MarginHost;
        protected abstract ComplexMargin BuildMargin(IWpfTextViewHost wpfTextViewHost, IWpfTextViewMargin marginContainer);
        private void AddMargin(ComplexMargin margin) {
            _Margin = margin;
        }
        private void RemoveMargin() {
            if (_Margin == null)
                return;
            _Margin = null;
        }
        private void ehWpfTextViewHostClosed(object sender, EventArgs e) {
            IWpfTextViewHost host = sender as IWpfTextViewHost;
            if (host != null)
                host.Closed -= new EventHandler(ehWpfTextViewHostClosed);
            OnWpfTextViewHostClosed(sender, e);
            // Only the last registered host is remembered, so an earlier host that closes leaves
            // the current margin in place.
            if (sender == _MarginHost)
                RemoveMargin();
        }
        protected virtual void OnWpfTextViewHostClosed(object sender, EventArgs e) {
        }
        public ComplexMargin RegisterMargin(IWpfTextViewHost wpfTextViewHost, IWpfTextViewMargin marginContainer) {
            wpfTextViewHost.Closed += new EventHandler(ehWpfTextViewHostClosed);
            ComplexMargin margin = BuildMargin(wpfTextViewHost, marginContainer);
            AddMargin(margin);
            _MarginHost = wpfTextViewHost;
            return margin;
        }
        public ComplexMargin Margin {
            get { return _Margin; }
        }
    }
}
