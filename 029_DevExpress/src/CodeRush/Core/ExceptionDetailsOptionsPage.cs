using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Shown in place of an options page whose creation threw: names the page and shows the
    /// exception, read-only.
    /// </summary>
    [ToolboxItem(false)]
    public class ExceptionDetailsOptionsPage : OptionsPage
    {
        readonly TextBox _Details;

        public ExceptionDetailsOptionsPage()
        {
            _Details = new TextBox();
            _Details.Multiline = true;
            _Details.ReadOnly = true;
            _Details.WordWrap = false;
            _Details.ScrollBars = ScrollBars.Both;
            _Details.Dock = DockStyle.Fill;
            Controls.Add(_Details);
        }

        public void SetExceptionDetails(Exception exception, string pageName)
        {
            _Details.Text = String.Format("The options page \"{0}\" could not be created.{1}{1}{2}", pageName, Environment.NewLine, exception);
        }
    }
}
