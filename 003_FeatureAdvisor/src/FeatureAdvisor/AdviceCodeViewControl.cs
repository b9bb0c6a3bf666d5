/*
 * Shows one piece of advice's code in a CodeRush code view that sizes to its content, and offers a
 * context menu for the advice on click. UpdateInfo sets the code text and language, then fits the
 * view and the control's height. Resizing the control calls UpdateInfo again unless UpdateInfo
 * itself caused the resize. When the advice is bound, the menu's go-to-code action opens or
 * activates its file, scrolls to the first binding range and highlights all the ranges.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;

using DevExpress.CodeRush.UserControls;
using DevExpress.CodeRush.Core;

namespace FeatureAdvisor
{
    public partial class AdviceCodeViewControl : UserControl
    {
        /// <summary>
        /// Set while UpdateInfo runs, because its Height change raises SizeChanged, which would
        /// otherwise call UpdateInfo again.
        /// </summary>
        private bool _FromUpdateInfo = false;

        public FeatureAdvice Advice
        {
            get;
            set;
        }

        public void UpdateInfo()
        {     
            try
            {
                // The finally block clears the flag on every path, including the early return when
                // Advice is null.
                _FromUpdateInfo = true;

                if (Advice == null)
                {
                    return;
                }

                codeView.Text = this.Advice.UserElementCode;
                codeView.LanguageID = this.Advice.LanguageID;
                Size idealSize = codeView.GetIdealSize();

                int panelHeight = idealSize.Height;

                // A horizontal scroll bar appears only when the code is wider than the view, and
                // its height is added so it doesn't cover the last line. For example, an ideal
                // height of 40 with a 17-pixel bar gives 57.
                if (codeView.Width < idealSize.Width)
                {
                    codeView.ScrollBars = ScrollBars.Horizontal;
                    panelHeight += SystemInformation.HorizontalScrollBarHeight;
                }
                else
                {
                    codeView.ScrollBars = ScrollBars.None;
                }

                codeView.Size = new Size(codeView.Width, panelHeight);
                // With the designer's margin of 0 and padding of 3, a panel height of 57 makes the
                // control 63 high.
                this.Height = panelHeight + this.Margin.Vertical + this.Padding.Vertical;
            }
            finally
            {
                _FromUpdateInfo = false;
            }
        }

        public AdviceCodeViewControl(FeatureAdvice advice)
            : this()
        {
            this.Advice = advice;
        }

        public AdviceCodeViewControl()
        {
            InitializeComponent();
        }

        private void codeView_MouseClick(object sender, MouseEventArgs e)
        {  
            bool isBinded = AdviceCodeBinder.Instance.IsBinded(Advice);
            Point screenPoint = this.PointToScreen(e.Location);
            // Only bound advice gets the go-to-code handler; unbound advice gets the ExceptAdvice
            // item set and no handler.
            if (isBinded)
            {
                FeatureAdvisorHistoryWindow.Instance.ShowContextMenu(
                    screenPoint, 
                    this.Advice, 
                    ContextMenuItems.All, 
                    ContextMenuItems.All, 
                    new EventHandler(goToCodeToolStripMenuItem_Click));
            }
            else
            {                               
                FeatureAdvisorHistoryWindow.Instance.ShowContextMenu(
                    screenPoint, 
                    this.Advice, 
                    ContextMenuItems.ExceptAdvice,
                    ContextMenuItems.All,
                    null);
            }             
        }

        private void ActivateView(string fileName)
        {                        
            //есть ли активный документ
            TextDocument activeDoc = CodeRush.Documents.ActiveTextDocument;
            if (activeDoc != null && activeDoc.FullName == fileName)
            { return; }
            
            //есть ли открытый документ
            activeDoc = CodeRush.Documents.GetTextDocument(Advice.FileName);
            if (activeDoc != null)
            {                
                activeDoc.Activate();
                return;
            }

            // The file is neither active nor open, so CodeRush is asked to activate it by name.
            CodeRush.File.Activate(Advice.FileName);
        }


        private void goToCodeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!AdviceCodeBinder.Instance.IsBinded(Advice))
            { return; }

            // Clears the previous highlight first, so only this advice's ranges stay marked.
            RangeHighlighter.Instance.Remove();

            TextView topmost = CodeRush.TextViews.Active;
            if (topmost == null || topmost.TextDocument.FullName != Advice.FileName)
            {
                ActivateView(Advice.FileName);
            }

            // The active view is read again because ActivateView may have changed it. Scrolling
            // and highlighting happen only if the view now shows the advice's file.
            topmost = CodeRush.TextViews.Active;
            if (topmost != null && topmost.TextDocument.FullName == Advice.FileName)
            {
                if (Advice.BindingRanges == null || Advice.BindingRanges.Length == 0)
                {
                    return;
                }

                topmost.MakeVisible(Advice.BindingRanges[0]);
                RangeHighlighter.Instance.Add(topmost, Advice.BindingRanges);
            }
        }

        private void AdviceCodeViewControl_SizeChanged(object sender, EventArgs e)
        {
            if (!_FromUpdateInfo)
            {
                UpdateInfo();
            }
        }

        public void ehHintsAppearanceChanged(HintsAppearanceChangedEventArgs ea)
        {
            // Appearance changes apply only when the event says this control must handle them.
            if (!ea.MustHandleBy(this))
                return;

            this.BackColor = ea.Appearance.Messages.Background;
            this.ForeColor = ea.Appearance.Messages.Foreground;
        }
    }
}
