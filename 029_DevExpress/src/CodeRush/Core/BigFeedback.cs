/*
 * A component that can be placed on a designer surface, stores a short message text and hands that
 * text to the hint service when Show is called, optionally for a given window handle. The inner
 * components container is created in InitializeComponent and disposed along with this component.
 */
using System.ComponentModel;

using DevExpress.CodeRush.Win32;

namespace DevExpress.CodeRush.Core
{
    [Designer(typeof(BigFeedbackDesigner)), ToolboxItem(true)]
    public class BigFeedback : System.ComponentModel.Component
    {
        private System.ComponentModel.Container components;

        /// <summary>
        /// Adding this component to the supplied container makes the container dispose it. A null
        /// container throws before InitializeComponent runs.
        /// </summary>
        public BigFeedback(System.ComponentModel.IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }

        public BigFeedback()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private string _Text;
        [Editor(typeof(Design.TextEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Category("Appearance"), Localizable(true)]
        [Description("The text of the BigFeedback message. This message should be kept short.")]
        public string Text
        {
            get {return _Text;}
            set
        {
            // Assigning the same string again leaves the field unchanged.
            if (_Text == value)
                return;
            else
                _Text = value;
        }
    }

    /// <summary>
    /// Text is passed as it currently stands, so it is null if it was never assigned.
    /// </summary>
    public void Show()
    {
        CodeRush.Hints.ShowBigFeedback(Text);
    }

    public void Show(HWND hWND)
    {
        CodeRush.Hints.ShowBigFeedback(hWND, Text);
    }

    #region Component Designer generated code

    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
    }
    #endregion
  }
}
