namespace CR_Embedding {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using DevExpress.CodeRush.Core;

    /// <summary>
    /// The embedding page's text editor: the lines written above and below the selection (top/bottom, or start/end)
    /// and the text written left and right of each line, of the embedding the page has selected. Which boxes are
    /// open follows the style; an edit is written into the embedding at once.
    /// </summary>
    internal class CtlEmbeddingEditor : UserControl, ISupportInitialize {
        private readonly Label lblTop = new Label();
        private readonly Label lblBottom = new Label();
        private readonly Label lblLeft = new Label();
        private readonly Label lblRight = new Label();
        private readonly TextBox txtTop = new TextBox();
        private readonly TextBox txtBottom = new TextBox();
        private readonly TextBox txtLeft = new TextBox();
        private readonly TextBox txtRight = new TextBox();
        private Embedding _Embedding;
        private EmbeddingStyle _Style;
        private string _LanguageID;
        private int _UpdateCount;

        public CtlEmbeddingEditor() {
            txtTop.Multiline = txtBottom.Multiline = true;
            txtTop.ScrollBars = txtBottom.ScrollBars = ScrollBars.Both;
            txtTop.WordWrap = txtBottom.WordWrap = false;
            TableLayoutPanel layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 4 };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            layout.RowStyles.Add(new System.Windows.Forms.RowStyle(SizeType.Percent, 50));
            layout.RowStyles.Add(new System.Windows.Forms.RowStyle(SizeType.AutoSize));
            layout.RowStyles.Add(new System.Windows.Forms.RowStyle(SizeType.AutoSize));
            layout.RowStyles.Add(new System.Windows.Forms.RowStyle(SizeType.Percent, 50));
            AddRow(layout, 0, lblTop, txtTop);
            AddRow(layout, 1, lblLeft, txtLeft);
            AddRow(layout, 2, lblRight, txtRight);
            AddRow(layout, 3, lblBottom, txtBottom);
            Controls.Add(layout);
            txtTop.TextChanged += delegate { if (CanWrite) _Embedding.Top = SplitLines(txtTop.Text); };
            txtBottom.TextChanged += delegate { if (CanWrite) _Embedding.Bottom = SplitLines(txtBottom.Text); };
            txtLeft.TextChanged += delegate { if (CanWrite) _Embedding.Left = txtLeft.Text; };
            txtRight.TextChanged += delegate { if (CanWrite) _Embedding.Right = txtRight.Text; };
            UpdateLabels();
        }

        static void AddRow(TableLayoutPanel layout, int row, Label label, TextBox box) {
            label.AutoSize = true;
            box.Dock = DockStyle.Fill;
            layout.Controls.Add(label, 0, row);
            layout.Controls.Add(box, 1, row);
        }

        static string[] SplitLines(string text) {
            return text.Replace("\r\n", "\n").Split('\n');
        }

        bool CanWrite {
            get { return _UpdateCount == 0 && _Embedding != null; }
        }

        /// <summary>Shows the embedding's texts; later edits change this embedding.</summary>
        public void SetEmbedding(Embedding embedding) {
            _Embedding = embedding;
            _UpdateCount++;
            try {
                txtTop.Text = JoinLines(embedding == null ? null : embedding.Top);
                txtBottom.Text = JoinLines(embedding == null ? null : embedding.Bottom);
                txtLeft.Text = embedding == null ? string.Empty : embedding.Left ?? string.Empty;
                txtRight.Text = embedding == null ? string.Empty : embedding.Right ?? string.Empty;
                if (embedding != null)
                    Style = embedding.Style;
            } finally {
                _UpdateCount--;
            }
        }

        static string JoinLines(string[] lines) {
            return lines == null ? string.Empty : string.Join(Environment.NewLine, lines);
        }

        /// <summary>The language whose embeddings are edited (the page's language).</summary>
        public void LanguageChanged(string languageID) {
            _LanguageID = languageID;
        }

        /// <summary>The text boxes take the IDE editor's font, so the code looks as it will in the editor.</summary>
        public void SetFonts() {
            Font font = CodeRush.VSSettings == null ? null : CodeRush.VSSettings.Font;
            if (font == null)
                return;
            txtTop.Font = txtBottom.Font = txtLeft.Font = txtRight.Font = font;
        }

        /// <summary>The style decides which texts the embedding writes, so only those boxes are open.</summary>
        public EmbeddingStyle Style {
            get { return _Style; }
            set {
                _Style = value;
                Embedding shape = new Embedding { Style = value };
                txtTop.Enabled = txtBottom.Enabled = lblTop.Enabled = lblBottom.Enabled = shape.HasTopBottomOrStartEndSupport;
                txtLeft.Enabled = txtRight.Enabled = lblLeft.Enabled = lblRight.Enabled = shape.HasLeftRightSupport;
                UpdateLabels();
            }
        }

        void UpdateLabels() {
            bool startEnd = _Style == EmbeddingStyle.StartEnd || _Style == EmbeddingStyle.LeftRightWithStartEnd;
            lblTop.Text = startEnd ? "Start:" : "Top:";
            lblBottom.Text = startEnd ? "End:" : "Bottom:";
            lblLeft.Text = "Left:";
            lblRight.Text = "Right:";
        }

        void ISupportInitialize.BeginInit() {
            SuspendLayout();
        }

        void ISupportInitialize.EndInit() {
            ResumeLayout(true);
        }
    }
}
