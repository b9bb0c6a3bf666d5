using System;
using System.Drawing;
using System.Windows.Forms;

namespace DecompilerApp {
    /// <summary>
    /// The window that tells of an exception the program didn't handle (its caller is Program.Main): the
    /// exception's message and stack, in a read-only text box that can be copied.
    /// </summary>
    public class UnhandledExceptionForm : Form {
        public UnhandledExceptionForm(Exception exception) {
            Text = "Decompiler: unhandled exception";
            Size = new Size(700, 450);
            StartPosition = FormStartPosition.CenterScreen;
            var text = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Text = exception.ToString() };
            var close = new Button { Text = "Close", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            Controls.Add(text);
            Controls.Add(close);
            AcceptButton = close;
        }
        public static void ShowException(Exception exception) {
            using (var form = new UnhandledExceptionForm(exception))
                form.ShowDialog();
        }
    }
}
