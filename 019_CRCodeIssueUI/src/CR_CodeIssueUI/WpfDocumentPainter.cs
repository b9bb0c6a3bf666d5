/*
 * Builds and refreshes the code-issue adornments drawn in each text view's right margin. For a
 * view, it finds the margin and the adornment holder by name, clears the holder and adds five
 * adornments in a fixed order: document background, issue background, view outline, issue marks
 * and summary. InvalidateViewIssuesIfNeeded rebuilds only when the margin height no longer matches
 * the drawn issue adornment; otherwise it just moves the outline. The document-level methods apply
 * this to every view of a document. The static constructor converts five embedded bitmaps into
 * platform images and logs a failure.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Margins;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.CodeRush.Diagnostics.General;

namespace CR_CodeIssueUI
{
    public class WpfDocumentPainter
    {
        /// <summary>
        /// Five status images converted from embedded bitmaps. A failed load leaves the failing
        /// field and all later fields null.
        /// </summary>
        internal static Image _FileHasErrors;
        internal static Image _FileHasWarnings;
        internal static Image _FileHasHints;
        internal static Image _FileIsGood;
        internal static Image _FileIsChecking;

        /// <summary>
        /// Initializes the <see cref="WpfDocumentPainter"/> class.
        /// </summary>
        static WpfDocumentPainter()
        {
            try
            {
                _FileHasErrors = Image.ConvertFrom(new System.Drawing.Bitmap(typeof(CodeSmellEnginePlugIn), "Images.FileHasErrors.png"));
                _FileHasWarnings = Image.ConvertFrom(new System.Drawing.Bitmap(typeof(CodeSmellEnginePlugIn), "Images.FileHasWarnings.png"));
                _FileHasHints = Image.ConvertFrom(new System.Drawing.Bitmap(typeof(CodeSmellEnginePlugIn), "Images.FileHasHints.png"));
                _FileIsGood = Image.ConvertFrom(new System.Drawing.Bitmap(typeof(CodeSmellEnginePlugIn), "Images.FileIsGood.png"));
                _FileIsChecking = Image.ConvertFrom(new System.Drawing.Bitmap(typeof(CodeSmellEnginePlugIn), "Images.FileIsChecking.png"));
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// The margin and its adornment holder are both looked up under this one name.
        /// WpfDocumentSummaryPainter uses the same name, so both classes draw into one holder.
        /// </summary>
        const string STR_RightMarginName = "CR_RightMargin";
        const string STR_RightMarginHolderName = "CR_RightMargin";

        /// <summary>
        /// Paints the issues.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="view">The view.</param>
        /// <param name="holder">The holder.</param>
        /// <param name="margin">The margin.</param>
        private static void PaintIssues(IssuePainterOptions type, TextDocument document, TextView view, IAdornmentsHolder holder, IComplexMarginPart margin)
        {
            // Every adornment in this class is bound at point (0, 0) of the view and is handed the
            // margin. Here, type selects the painter option passed to DocumentIssuesAdornment.
            IElementFrame bounds = CodeRush.Adornments.BindingManager.CreatePointBinding(view, new Point(0, 0), false);
            DocumentIssuesAdornment DocumentIssues = new DocumentIssuesAdornment("Code Issues", bounds, type, document, view, margin);
            holder.AddAdornment(DocumentIssues);
        }

        /// <summary>
        /// The default overload uses the Gap option, the same option PaintIssuesBackground passes
        /// to its background adornment.
        /// </summary>
        private static void PaintIssues(TextDocument document, TextView view, IAdornmentsHolder holder, IComplexMarginPart margin)
        {
            PaintIssues(IssuePainterOptions.Gap, document, view, holder, margin);
        }

        private static void PaintViewOutline(TextDocument document, TextView view, IAdornmentsHolder holder, IComplexMarginPart margin)
        {
            IElementFrame bounds = CodeRush.Adornments.BindingManager.CreatePointBinding(view, new Point(0, 0), false);
            ViewOutlineAdornment locator = new ViewOutlineAdornment("Code Issues", bounds, document, view, margin);
            holder.AddAdornment(locator);
        }

        private static void PaintDocumentBackground(TextView view, IAdornmentsHolder holder, IComplexMarginPart margin)
        {
            IElementFrame bounds = CodeRush.Adornments.BindingManager.CreatePointBinding(view, new Point(0, 0), false);
            DocumentBackgroundAdornment background = new DocumentBackgroundAdornment("Code Issues", bounds, margin);
            holder.AddAdornment(background);
        }

        private static void PaintIssuesBackground(TextDocument document, TextView view, IAdornmentsHolder holder, IComplexMarginPart margin)
        {
            IElementFrame bounds = CodeRush.Adornments.BindingManager.CreatePointBinding(view, new Point(0, 0), false);
            DocumentIssuesBackgroundAdornment background = new DocumentIssuesBackgroundAdornment("Code Issues", bounds, IssuePainterOptions.Gap, document, view, margin);
            holder.AddAdornment(background);
        }

        /// <summary>
        /// isBelow is passed straight to DocumentSummaryAdornment; InvalidateViewIssues always
        /// passes false.
        /// </summary>
        private static void PaintDocumentSummary(TextDocument document, TextView view, IAdornmentsHolder holder, IComplexMarginPart margin, bool isBelow)
        {
            IElementFrame bounds = CodeRush.Adornments.BindingManager.CreatePointBinding(view, new Point(0, 0), false);
            DocumentSummaryAdornment summary = new DocumentSummaryAdornment("Code Issues", bounds, margin, document, isBelow);
            holder.AddAdornment(summary);
        }

        /// <summary>
        /// Requires a non-null view and returns null when the view has no document.
        /// </summary>
        public static DocumentAdornmentsHost GetDocumentAdornmentsHost(TextView view)
        {
            TextDocument document = view.TextDocument;
            return document == null ? null : document.GetAdornmentsHost();
        }

        public static DocumentAdornmentsHolder GetDocumentAdornmentsHolder(TextView view, string holderName)
        {
            DocumentAdornmentsHost documentAdornmentsHost = GetDocumentAdornmentsHost(view);
            return documentAdornmentsHost == null ? null : documentAdornmentsHost.FindHolder(holderName);
        }

        public static AdornmentsHost GetAdornmentsHost(TextView view)
        {
            return view == null ? null : view.GetAdornmentsHost();
        }

        public static IAdornmentsHolder GetAdornmentsHolder(TextView view, string holderName)
        {
            AdornmentsHost adornmentHost = GetAdornmentsHost(view);
            return adornmentHost == null ? null : adornmentHost.FindHolder(holderName);
        }

        public static IComplexMarginPart GetMargin(TextView view, string name)
        {
            return CodeRush.Margins.FindMargin(view, name);
        }

        /// <summary>
        /// Compares the height of the first DocumentIssuesAdornment in the holder with the margin
        /// height minus its width minus 2. For a margin 500 high and 14 wide, the expected height
        /// is 484, so an adornment 484 high gives false. With no such adornment the height counts
        /// as 0, which normally reads as changed. A missing margin or holder reads as unchanged.
        /// </summary>
        public static bool ViewHeightWasChanged(TextView view)
        {
            IComplexMarginPart margin = GetMargin(view, STR_RightMarginName);
            IAdornmentsHolder holder = GetAdornmentsHolder(view, STR_RightMarginHolderName);
            if (margin == null || holder == null)
                return false;

            int height = 0;

            List<TextViewAdornment> adornments = new List<TextViewAdornment>();
            adornments.AddRange(holder.GetAllAdornments());
            foreach (TextViewAdornment adornment in adornments)
            {
                if (adornment is DocumentIssuesAdornment)
                {
                    height = ((DocumentIssuesAdornment)adornment).Size.Height;
                    break;
                }
            }

            return !(((double) margin.Size.Height) - (margin.Size.Width + 2) == height);
        }

        /// <summary>
        /// Matches the exact runtime type, so subclasses of adornmentType are not found, and
        /// returns the first match in holder order.
        /// </summary>
        private static TextViewAdornment GetAdornment(IAdornmentsHolder holder, Type adornmentType)
        {
            List<TextViewAdornment> adornments = new List<TextViewAdornment>();
            adornments.AddRange(holder.GetAllAdornments());
            foreach (TextViewAdornment adornment in adornments)
            {
                if (adornment.GetType() == adornmentType)
                    return adornment;
            }

            return null;
        }

        /// <summary>
        /// Only repositions an existing ViewOutlineAdornment and adds nothing if the outline is
        /// absent. It returns without action when the view, document, margin or holder is missing.
        /// </summary>
        public static void InvalidateIssuesViewOutline(TextView view)
        {
            if (view == null)
                return;

            if (view.TextDocument == null)
                return;

            IComplexMarginPart margin = GetMargin(view, STR_RightMarginName);
            IAdornmentsHolder holder = GetAdornmentsHolder(view, STR_RightMarginHolderName);
            if (margin == null || holder == null)
                return;

            ViewOutlineAdornment DocumentLocator = GetAdornment(holder, typeof(ViewOutlineAdornment)) as ViewOutlineAdornment;
            if (DocumentLocator != null)
                DocumentLocator.UpdateLocation();
        }

        /// <summary>
        /// Adds the visualization elements to the view.
        /// </summary>
        /// <param name="view">The view.</param>
        public static void InvalidateViewIssuesIfNeeded(TextDocument document, TextView view)
        {
            // When the margin size still matches, only the outline position is refreshed; a
            // mismatch rebuilds every adornment. A missing margin or holder also takes this first
            // branch, where InvalidateIssuesViewOutline returns early.
            if (!ViewHeightWasChanged(view))
            {
                InvalidateIssuesViewOutline(view);
                return;
            }

            InvalidateViewIssues(document, view);
        }

        public static void InvalidateViewIssues(TextDocument document, TextView view)
        {
            if (document == null || view == null)
                return;

            IComplexMarginPart margin = GetMargin(view, STR_RightMarginName);
            IAdornmentsHolder holder = GetAdornmentsHolder(view, STR_RightMarginHolderName);
            if (margin == null || holder == null)
                return;

            // Clearing first removes every adornment in the shared holder, including summaries
            // added by WpfDocumentSummaryPainter, so repeated rebuilds do not stack duplicates.
            // The five adornments are then added in this order.
            holder.Clear();
            PaintDocumentBackground(view, holder, margin);
            PaintIssuesBackground(document, view, holder, margin);
            PaintViewOutline(document, view, holder, margin);
            PaintIssues(document, view, holder, margin);
            PaintDocumentSummary(document, view, holder, margin, false);
        }

        /// <summary>
        /// Checks each view of the document separately, so only views whose margin height changed
        /// are rebuilt. A null document or view array does nothing.
        /// </summary>
        public static void InvalidateDocumentIssuesIfNeeded(TextDocument document)
        {
            if (document == null)
                return;

            TextView[] views = document.GetTextViews();
            if (views == null)
                return;

            for (int i = 0; i < views.Length; i++)
                InvalidateViewIssuesIfNeeded(document, views[i]);
        }

        /// <summary>
        /// Rebuilds all views unconditionally, skipping the height check.
        /// </summary>
        public static void InvalidateDocumentIssues(TextDocument document)
        {
            if (document == null)
                return;

            TextView[] views = document.GetTextViews();
            if (views == null)
                return;

            for (int i = 0; i < views.Length; i++)
                InvalidateViewIssues(document, views[i]);
        }
    }
}
