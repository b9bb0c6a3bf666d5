/*
 * Keeps editor adornments in step with the text views of one document. CalculateAdornments asks
 * the CodeRush adornment service for the document's editor adornments. DecorateView hands the
 * given view to every stored EditorAdornment so it can refresh its own view adornment. View
 * activation, caret moves, scrolling and editor resizing each rerun that refresh for the open
 * views of the document, and Invalidate first strips the old adornments from their views.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.ZenmeRix.Adornments
{
    using CodeRush = DevExpress.CodeRush.Core.CodeRush;
    public class EditorAdornmentDecorator : AdornmentDecorator
    {
        public EditorAdornmentDecorator(DocumentAdornmentsHost host)
            : base(host)
        {
        }

        /// <summary>
        /// Every list entry must be an EditorAdornment, because the foreach casts it. Removing the
        /// view adornments before clearing the set keeps them from lingering in the views.
        /// </summary>
        private void RemoveOldAdornments()
        {
            if (Adornments == null)
                return;
            if (Adornments.Holders == null || Adornments.Holders.Length == 0)
                return;
            foreach (string holder in Adornments.Holders)
            {
                AdornmentList list = Adornments[holder];
                if (list == null || list.Count == 0)
                    continue;
                foreach (EditorAdornment adornment in list)
                    adornment.RemoveViewAdornments();
            }
            Adornments.Clear();
        }

        /// <summary>
        /// Only views that can be decorated and that show this decorator's document are refreshed.
        /// Any exception, including one caused by a missing Host, is swallowed so that the event
        /// handlers never throw.
        /// </summary>
        private void ProcessAdornmentsForOpenViews()
        {
            try
            {
                int count = CodeRush.TextViews.Count;
                for (int viewIndex = 0; viewIndex < count; ++viewIndex)
                {
                    TextView view = CodeRush.TextViews[viewIndex];
                    if (view.CanBeDecorated && view.TextDocument == Host.Document)
                        DecorateView(view);
                }
            }
            catch
            {
            }
        }

        private void ehTextViewActivated(TextViewEventArgs ea)
        {
            ProcessAdornmentsForOpenViews();
        }

        private void ehCaretMoved(CaretMovedEventArgs ea)
        {
            ProcessAdornmentsForOpenViews();
        }

        private void ehEditorScrolled(EditorScrolledEventArgs ea)
        {
            ProcessAdornmentsForOpenViews();
        }

        private void ehSizeChanged(EditorEventArgs ea)
        {
            ProcessAdornmentsForOpenViews();
        }

        protected override void SetUp
            ()
        {
            EventNexus.TextViewActivated += new TextViewHandler(ehTextViewActivated);
            EventNexus.EditorSizeChanged += new EditorEventHandler(ehSizeChanged);
            EventNexus.CaretMoved += new CaretMovedEventHandler(ehCaretMoved);
            EventNexus.EditorScrolled += new EditorScrolledEventHandler(ehEditorScrolled);
        }

        protected override void TearDown()
        {
            EventNexus.TextViewActivated -= new TextViewHandler(ehTextViewActivated);
            EventNexus.EditorSizeChanged -= new EditorEventHandler(ehSizeChanged);
            EventNexus.CaretMoved -= new CaretMovedEventHandler(ehCaretMoved);
            EventNexus.EditorScrolled -= new EditorScrolledEventHandler(ehEditorScrolled);
        }

        /// <summary>
        /// A null result from the service yields an empty set rather than null.
        /// </summary>
        protected override AdornmentSet CalculateAdornments()
        {
            AdornmentSet result = new AdornmentSet();
            if (Host == null || Host.Document == null)
                return result;

            TextDocument document = Host.Document;

            AdornmentSet editors = CodeRush.Adornments.DecorateEditor(document);
            if (editors != null)
                result.CombineWith(editors);
            return result;
        }

        /// <summary>
        /// Views of other documents are ignored, and nothing happens until the adornment set has
        /// holders.
        /// </summary>
        public override void DecorateView(TextView view)
        {
            if (view == null || view.TextDocument != Host.Document)
                return;

            if (Adornments == null || Adornments.Holders == null || Adornments.Holders.Length == 0)
                return;
            foreach (string holder in Adornments.Holders)
            {
                AdornmentList list = Adornments[holder];
                if (list == null || list.Count == 0)
                    continue;
                foreach (EditorAdornment adornment in list)
                    adornment.RefreshViewAdornments(view);
            }
        }

        /// <summary>
        /// The order matters: old view adornments are removed while the set still lists them, then
        /// the base invalidation runs, and then the open views are decorated again.
        /// </summary>
        public override void Invalidate()
        {
            RemoveOldAdornments();
            base.Invalidate();
            ProcessAdornmentsForOpenViews();
        }

    }
}
