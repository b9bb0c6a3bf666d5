/*
 * Exports a MEF margin provider that adds a vertical ComplexMargin to the editor's left margin
 * container, before the glyph margin, for interactive views of code content. CreateMargin hands
 * off to RegisterMargin, so the base factory stores the new margin and forgets it when its view
 * host closes.
 */
using Microsoft.VisualStudio.Utilities;
using DevExpress.ZenmeRix.Margins;
using Microsoft.VisualStudio.Text.Editor;
using System.ComponentModel.Composition;

namespace DevExpress.ZenmeRix.MefComponents {
    [Export(typeof(IWpfTextViewMarginProvider))]
    [Name(ZenmeRixLeftMarginFactory.ZenmeRixLeftMargin.MarginName)]
    [Order(Before = PredefinedMarginNames.Glyph)]
    [MarginContainer(PredefinedMarginNames.Left)]
    [ContentType("code")]
    [TextViewRole("interactive")]
    public class ZenmeRixLeftMarginFactory : AbstractMarginFactory, IWpfTextViewMarginProvider {
        protected override ComplexMargin BuildMargin(IWpfTextViewHost wpfTextViewHost, IWpfTextViewMargin marginContainer) {
            return new ZenmeRixLeftMargin(wpfTextViewHost);
        }
        #region IWpfTextViewMarginProvider Members
        /// <summary>
        /// Each call builds a new margin, and Margin then refers to this newest one.
        /// </summary>
        public IWpfTextViewMargin CreateMargin(IWpfTextViewHost wpfTextViewHost, IWpfTextViewMargin marginContainer) {
            return RegisterMargin(wpfTextViewHost, marginContainer);
        }
        #endregion
        private class ZenmeRixLeftMargin : ComplexMargin {
            /// <summary>
            /// This constant feeds both the Name attribute on the factory and the name
            /// GetTextViewMargin matches, so the two always agree.
            /// </summary>
            public const string MarginName = "CR_LeftMarginContainer";
            public ZenmeRixLeftMargin(IWpfTextViewHost host)
                : base(host, MarginName, MarginOrientation.Vertical) {
            }
        }
    }
}
