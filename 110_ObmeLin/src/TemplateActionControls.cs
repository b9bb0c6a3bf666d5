/*
 * Builds the panel for a CodeRush template that was expanded or suppressed. It holds a header, a
 * row with the quoted template name and an optional options link, optional comments, a preview of
 * the expansion and two action links. The preview text first goes through
 * TextExpansionPreviewHelper and is then shown in an FUICodeView sized to its text. When an active
 * text view exists, the preview is limited to three eighths of that view's width and about a third
 * of its visible lines, with a generated comment standing in for the cut lines.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;

namespace ObmeLin {
    internal class TemplateActionControls : ActionControls {
        const string STR_AlwaysUseThisTemplate = "Always use this template";
        const string STR_NeverDoThisTemplate = "Never expand this template";
        const string STR_Enable = "Enable";
        const string STR_Disable = "Disable";
        const string STR_Ok = "OK";
        const string STR_GoToOptionPage = "Go to options page";
        const string STR_LeftAngle = "«";
        const string STR_RightAngle = "»";
        private ActionLink _NeverDoThisLink;
        private ActionLink _AlwaysDoThisLink;
        private ActionLink _OptionPageLink;

        public TemplateActionControls(string templateName, string comments,
                             string expansionText, string optionPage, bool executed) {
            AddControlToTable(CreateHeader(executed), 0, 3);
            AddTemplateNameLine(templateName, optionPage);
            if (!String.IsNullOrEmpty(comments))
                AddControlToTable(CreateMultilineLabel(comments), 1, 2);
            // Expands the text in place before the emptiness check, so no preview is added when
            // expansion yields nothing.
            ExpandTextForPreView(ref expansionText);
            if(!String.IsNullOrEmpty(expansionText))
                AddControlToTable(CreateCodeView(expansionText), 1, 2);
            // With executed the pair reads OK / Disable; otherwise it reads Enable / OK.
            _AlwaysDoThisLink = CreateActionLink(executed ? STR_Ok : STR_Enable, STR_AlwaysUseThisTemplate, false);
            AddControlToTable(AlwaysDoThisLink, 1, 2);
            _NeverDoThisLink = CreateActionLink(executed ? STR_Disable : STR_Ok, STR_NeverDoThisTemplate, false);
            AddControlToTable(NeverDoThisLink, 1, 2);
        }
        private void AddTemplateNameLine(string templateName, string optionPage) {
            // Wraps the name in double quotes, so Foo becomes "Foo".
            templateName = String.Format("\"{0}\"", templateName);
            PictureBox pb = CreatePictureBox(ZenmeRixImage);
            Control label = this.CreateStdMultiFontLabel("Template name ", templateName);
            if (!String.IsNullOrEmpty(optionPage)) {
                // The options link shows the optionPage string itself as its text, and no
                // TargetObject is set on it.
                _OptionPageLink = CreateActionLink(optionPage, STR_GoToOptionPage, true);
                AddControlsToLine(new Control[] { pb, label, _OptionPageLink});
            } else
                AddControlsToLine(new Control[] { pb, label});
        }
        private Control CreateCodeView(string expansionText) {
            if (String.IsNullOrEmpty(expansionText))
                return null;
            FUICodeView codeViewer = new FUICodeView();
            codeViewer.BorderStyle = BorderStyle.None;
            codeViewer.LanguageID = null;
            codeViewer.LeftPixel = 0;
            codeViewer.Name = "CodeViewer";
            codeViewer.ScrollBars = ScrollBars.None;
            codeViewer.UseEditorFont = true;
            codeViewer.AutoSize = false;
            codeViewer.TextChangeEffect = DevExpress.CodeRush.UserControls.TextChangeEffect.None;
            codeViewer.TopLine = 0;
            codeViewer.TransitionTime = 900;
            codeViewer.Anchor = AnchorStyles.Left | AnchorStyles.Top;
            codeViewer.Text = expansionText;
            // The first size is the ideal size of the unwrapped text. Without an active text view,
            // the control is returned at that size.
            codeViewer.Size = codeViewer.GetIdealSize();
            codeViewer.Margin = new Padding(4, 0, 0, 0);
            DevExpress.CodeRush.Core.TextView textView = CodeRush.Documents.ActiveTextView;
            if (textView == null)
                return codeViewer;
            FormCodeViewWidth(ref codeViewer, textView);
            FormCodeViewHight(ref codeViewer, textView);
            return codeViewer;
        }
        private void FormCodeViewWidth(ref FUICodeView codeView, DevExpress.CodeRush.Core.TextView textView) {
            // Uses integer math, so a 1000-pixel view gives a 375-pixel cap. Wider code is
            // narrowed, wrapped and resized to its new ideal height.
            if (codeView.Size.Width > textView.Bounds.Width * 3 / 8) {
                codeView.Width = textView.Bounds.Width * 3 / 8;
                codeView.WrapLines();
                codeView.Size = codeView.GetIdealSize();
            }
        }
        private void FormCodeViewHight(ref FUICodeView codeView, DevExpress.CodeRush.Core.TextView textView) {
            if (textView == null || codeView == null)
                return;
            // Keeps a third of the visible lines, so 40 visible lines allow 13. Fewer than 3
            // visible lines gives 0, which is replaced by 3.
            int maxLines = textView.VisibleLineCount / 3;
            if (maxLines == 0) 
                maxLines = 3;
            string[] lines = codeView.Text.Split('\n');
            if (lines.Length <= maxLines)
                return;
            // Keeps the first maxLines lines, each ending in \n again, then appends a comment
            // reading " code goes here..." generated by CodeRush.Language. The final line
            // terminator is removed before the view is resized.
            string res = String.Empty;
            for (int i = 0; i < maxLines; i++)
                res += lines[i] + "\n";
            DevExpress.CodeRush.StructuralParser.Comment comment = new DevExpress.CodeRush.StructuralParser.Comment();
            comment.Name = " code goes here...";
            res += CodeRush.Language.GenerateElement(comment);
            codeView.Text = CodeRush.StrUtil.RemoveLastLineTerminator(res);
            codeView.Size = codeView.GetIdealSize();
        }
        private Control CreateHeader(bool executed) {
            string s = "This CodeRush template ";
            string s1 = "executed";
            if (!executed) {
                s += "was ";
                s1 = "suppressed";
            }
            return CreateStdMultiFontLabel(s, s1);
        }
        private void ExpandTextForPreView(ref string text) {
            TextExpansionPreviewHelper.ExpandTextForPreview(ref text);
        }
        #region Public Properties
        public ActionLink NeverDoThisLink {
            get { return _NeverDoThisLink; }
        }
        public ActionLink AlwaysDoThisLink {
            get { return _AlwaysDoThisLink; }
        }
        public ActionLink OptionPageLink {
            get { return _OptionPageLink; }
        }
        #endregion
    }
}
