/*
 * Adds a document summary adornment to the right-margin holder of one text view or of every open
 * view, without clearing what the holder already contains. It looks up the margin and holder under
 * the same name WpfDocumentPainter uses. Its static constructor loads the same five images into
 * its own fields and logs any failure.
 */
using System;
using System.Linq;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.ZenmeRix.Margins;

namespace CR_CodeIssueUI
{
    public class WpfDocumentSummaryPainter
    {
        internal static Image _FileHasErrors;
        internal static Image _FileHasWarnings;
        internal static Image _FileHasHints;
        internal static Image _FileIsGood;
        internal static Image _FileIsChecking;

        /// <summary>
        /// Initializes the <see cref="WpfDocumentSummaryPainter"/> class.
        /// </summary>
        static WpfDocumentSummaryPainter()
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
        /// Same value as WpfDocumentPainter's margin and holder name, so both classes share one
        /// margin and holder.
        /// </summary>
        const string STR_BottomMarginName = "CR_RightMargin";
        const string STR_BottomMarginHolderName = "CR_RightMargin";

        private static IComplexMarginPart GetMargin(TextView view, string name)
        {
            return CodeRush.Margins.FindMargin(view, name);
        }

        private static AdornmentsHost GetAdornmentsHost(TextView view)
        {
            return view == null ? null : view.GetAdornmentsHost();
        }

        private static IAdornmentsHolder GetAdornmentsHolder(TextView view, string holderName)
        {
            AdornmentsHost adornmentHost = GetAdornmentsHost(view);
            return adornmentHost == null ? null : adornmentHost.FindHolder(holderName);
        }

        /// <summary>
        /// Does nothing when no text views are open; otherwise paints each view in turn with the
        /// same isBelow setting.
        /// </summary>
        public static void Paint(bool isBelow)
        {
            if (CodeRush.TextViews == null || CodeRush.TextViews.Count <= 0)
                return;

            foreach (TextView view in CodeRush.TextViews)
                Paint(view, isBelow);
        }

        public static void Paint(TextView view, bool isBelow)
        {
            if (view == null)
                return;

            IComplexMarginPart margin = GetMargin(view, STR_BottomMarginName);
            IAdornmentsHolder holder = GetAdornmentsHolder(view, STR_BottomMarginHolderName);
            TextDocument document = view.TextDocument;
            // Skips the view when the margin, holder or document is missing. Each successful call
            // adds a new summary and nothing here removes an earlier one, so summaries accumulate
            // until the holder is cleared, as WpfDocumentPainter.InvalidateViewIssues does.
            if (margin == null || holder == null || document == null)
                return;

            IElementFrame bounds = CodeRush.Adornments.BindingManager.CreatePointBinding(view, new Point(0, 0), false);
            DocumentSummaryAdornment summary = new DocumentSummaryAdornment("Code Issues", bounds, margin, document, isBelow);
            holder.AddAdornment(summary);
        }
    } 
}
