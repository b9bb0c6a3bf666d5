using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.CodeRush.PlugInCore
{
    /// <summary>
    /// The buttons of the change selector (replace, previous, next, suspend or resume, stop,
    /// replace all) over a progress bar showing which change of how many is shown. A subclass
    /// gives the button texts (LoadUserInterfaceText) and the progress bar.
    /// </summary>
    public class TextChangeControlPanel : Panel
    {
        const int INT_ButtonWidth = 76;
        const int INT_ButtonHeight = 24;
        const int INT_Margin = 4;

        protected string _ReplaceButtonText;
        protected string _PreviousButtonText;
        protected string _NextButton;
        protected string _SuspendButtonText;
        protected string _StopButtonText;
        protected string _ReplaceAllButtonText;
        protected string _LockedFileShortInformation;
        protected string _ResumeButtonText;

        private readonly Button _Replace;
        private readonly Button _Previous;
        private readonly Button _Next;
        private readonly Button _Suspend;
        private readonly Button _Stop;
        private readonly Button _ReplaceAll;
        private readonly Label _Information;
        private readonly HintProgressBar _ProgressBar;
        private bool _Suspended;

        public event EventHandler ReplaceClicked;
        public event EventHandler PreviousClicked;
        public event EventHandler NextClicked;
        public event EventHandler SuspendClicked;
        public event EventHandler ResumeClicked;
        public event EventHandler StopClicked;
        public event EventHandler ReplaceAllClicked;

        public TextChangeControlPanel()
        {
            LoadUserInterfaceText();
            _Replace = AddButton(_ReplaceButtonText, 0, delegate { Raise(ReplaceClicked); });
            _Previous = AddButton(_PreviousButtonText, 1, delegate { Raise(PreviousClicked); });
            _Next = AddButton(_NextButton, 2, delegate { Raise(NextClicked); });
            _Suspend = AddButton(_SuspendButtonText, 3, delegate { Raise(_Suspended ? ResumeClicked : SuspendClicked); });
            _Stop = AddButton(_StopButtonText, 4, delegate { Raise(StopClicked); });
            _ReplaceAll = AddButton(_ReplaceAllButtonText, 5, delegate { Raise(ReplaceAllClicked); });
            _ProgressBar = CreateProgressBar(3 * INT_ButtonWidth, 10);
            _Information = new Label();
            _Information.AutoSize = false;
            _Information.SetBounds(INT_Margin, 2 * INT_Margin + INT_ButtonHeight, 6 * INT_ButtonWidth, 16);
            Controls.Add(_Information);
            ClientSize = new Size(6 * INT_ButtonWidth + 2 * INT_Margin, 3 * INT_Margin + INT_ButtonHeight + 40);
            BorderStyle = BorderStyle.FixedSingle;
        }

        Button AddButton(string text, int index, EventHandler click)
        {
            Button button = new Button();
            button.Text = text;
            button.SetBounds(INT_Margin + index * INT_ButtonWidth, INT_Margin, INT_ButtonWidth - 2, INT_ButtonHeight);
            button.Click += click;
            Controls.Add(button);
            return button;
        }

        void Raise(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        protected virtual void LoadUserInterfaceText()
        {
            _ReplaceButtonText = "Replace";
            _PreviousButtonText = "Previous";
            _NextButton = "Next";
            _SuspendButtonText = "Suspend";
            _ResumeButtonText = "Resume";
            _StopButtonText = "Stop";
            _ReplaceAllButtonText = "Replace All";
            _LockedFileShortInformation = "The file is read-only.";
        }

        protected virtual HintProgressBar CreateProgressBar(int width, int height)
        {
            return new HintProgressBar(width, height);
        }

        /// <summary>
        /// Shows change <paramref name="number"/> of <paramref name="count"/>: the previous button
        /// is off at the first, next at the last, replace once the change is applied or the file
        /// is locked (then the locked-file note shows).
        /// </summary>
        public void UpdateState(int number, int count, bool textWasChanged, bool fileLocked)
        {
            _ProgressBar.MaxValue = count;
            _ProgressBar.Value = number;
            _Previous.Enabled = number > 1;
            _Next.Enabled = number < count;
            _Replace.Enabled = !textWasChanged && !fileLocked;
            _ReplaceAll.Enabled = !fileLocked;
            _Information.Text = fileLocked ? _LockedFileShortInformation : string.Empty;
            Invalidate();
        }

        /// <summary>While suspended, the suspend button resumes and the others are off.</summary>
        public bool Suspended
        {
            get { return _Suspended; }
            set
            {
                _Suspended = value;
                _Suspend.Text = value ? (_ResumeButtonText ?? "Resume") : _SuspendButtonText;
                _Replace.Enabled = _Previous.Enabled = _Next.Enabled = _ReplaceAll.Enabled = !value;
            }
        }

        public HintProgressBar ProgressBar
        {
            get { return _ProgressBar; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Size size = _ProgressBar.GetOptimalSize(e.Graphics);
            _ProgressBar.Draw(e.Graphics, new Rectangle(new Point(INT_Margin, 2 * INT_Margin + INT_ButtonHeight + 16), size));
        }
    }
}
