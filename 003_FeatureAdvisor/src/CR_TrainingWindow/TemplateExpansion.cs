/*
 * Builds an HTML fragment that previews the active template: a bordered block with the template's
 * name and formatted expansion, the template's comment, and a sentence naming the shortcuts that
 * expand it. The public GetExpansionBlock(ReportArgs) drives the work. It passes the raw expansion
 * to the private overload, which formats it through FormatExpansionForHTML, and then adds
 * GetPressToExpandMessage. FormatExpansionForHTML escapes the text and turns «...» template
 * commands into icons from the install's Images\CodeRush folder, colored spans or red text, partly
 * through StrUtil.ReplaceInnerText callbacks. The tab replacement string is cached per instance,
 * and the main builders are bracketed by ProfilingHelper.Enter and Exit.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using C = DevExpress.CodeRush.Core.CodeRush;
using DevExpress.CodeRush.Common;

namespace CR_TrainingWindow
{
    /// <summary>
    /// Contains code used to generate HTML that describes the expansion of the current template.
    /// </summary>
	internal class TemplateExpansion
	{
        /// <summary>
        /// The literal guillemets delimit commands in the raw text. The entity forms are what
        /// ReplaceTextCommand writes back, so the displayed brackets are no longer raw guillemets.
        /// </summary>
        private const string STR_LeftAngle = "«";
        private const string STR_RightAngle = "»";
        private const string STR_LeftAngleHtml = "&laquo;";
        private const string STR_RightAngleHtml = "&raquo;";
        private const string STR_ArialBlack = "Arial Black";

        private System.Drawing.Color _ReadyToExpandForegroundColor = Color.FromArgb(46, 137, 101);
        private System.Drawing.Color _ReadyToExpandBackgroundColor = Color.FromArgb(225, 255, 243);
        /// <summary>
        /// Link and field colors fill the spans built by ReplaceLinkOrField and ReplaceFieldStart,
        /// and ReplaceFieldStart also compares against the link background to find a wrapping span
        /// to remove.
        /// </summary>
        private System.Drawing.Color _LinkBackgroundColor          = Color.FromArgb(188, 254, 193);
        private System.Drawing.Color _LinkForegroundColor          = Color.FromArgb(0, 0, 0);
        private System.Drawing.Color _FieldBackgroundColor         = Color.FromArgb(255, 237, 193);
        private System.Drawing.Color _FieldForegroundColor         = Color.FromArgb(0, 0, 0);
         
        /// <summary>
        /// Cached run of &amp;nbsp; entities standing in for one tab; it stays null until
        /// TabAsSpaces first builds it.
        /// </summary>
        private string _TabSize;
        private string _ImagesFolder;

        public TemplateExpansion()
		{
            SetImagesFolder();
		}

        /// <summary>
        /// Resolved once in the constructor from the CodeRush install path, so every icon shares
        /// this root.
        /// </summary>
        private void SetImagesFolder()
        {
            string imagesFolderName = @"Images\CodeRush";
            string installFolderName = C.Options.Paths.InstallPath;
            _ImagesFolder = System.IO.Path.Combine(installFolderName, imagesFolderName);
        }

        private string GetImgText(string imageName, int width, int height)
        {
            string fileName = System.IO.Path.Combine(_ImagesFolder, imageName);
            if (string.IsNullOrEmpty(fileName))
                return null;

            // The combined file path goes straight into src, and the caller's width and height fix
            // the icon size, e.g. 9 by 15 for markers and 13 by 15 for the caret.
            return string.Format("<img style = \"vertical-align: middle\" border=\"0\" src=\"{0}\" width=\"{1}\" height=\"{2}\" align=\"texttop\">", fileName, width, height);
        }

        /// <summary>
        /// Returns null when there are no args or no active template. Primary shortcuts are listed
        /// only for a primary-triggered template and secondary ones only for a secondary-triggered
        /// one, so a template triggered both ways shows both lists.
        /// </summary>
        private string GetPressToExpandMessage(ReportArgs args)
        {
            if (args == null) return null;
            Template activeTemplate = args.ActiveTemplate;
            if (activeTemplate == null) return null;

            ProfilingHelper.Enter();
            StringBuilder sb = new StringBuilder();
            sb.Append("<div class = \"");
            sb.Append("PressToExpandStyle");
            sb.Append("\">");
            sb.Append(GetPlayTemplate());
            sb.Append(" Press ");

            List<string> Shortcuts = new List<string>();
            if (args.PrimaryTriggerExpansionShortcuts != null && activeTemplate.IsPrimaryTriggered)
                Shortcuts.AddRange(args.PrimaryTriggerExpansionShortcuts);
            if (args.SecondaryTriggerExpansionShortcuts != null && activeTemplate.IsSecondaryTriggered)
                Shortcuts.AddRange(args.SecondaryTriggerExpansionShortcuts);

            for (int index = 0; index < Shortcuts.Count; index++)
            {
                string ShortcutName = Shortcuts[index];
                if (!string.IsNullOrEmpty(ShortcutName))
                {
                    // The separator depends on the position in the combined list: ["Space", "Tab"]
                    // gives "Press Space or Tab to expand this template.". An empty list still
                    // gives the sentence, with no key named.
                    if (index != 0) sb.Append(" or ");
                    sb.Append(ShortcutName);
                }
            }
            sb.Append(" to expand this template.</div>");

            ProfilingHelper.Exit();
            return sb.ToString();
        }

        /// <summary>
        /// Returns null for a null expansion, for an empty template name, or when formatting yields
        /// null; an empty expansion still produces a block.
        /// </summary>
        private string GetExpansionBlock(string templateName, string expansionText, System.Collections.Specialized.StringCollection dependentNamespaces)
        {
            if ((expansionText == null) || (string.IsNullOrEmpty(templateName)))
                return null;

            expansionText = FormatExpansionForHTML(expansionText);
            if (expansionText == null) return null;

            ProfilingHelper.Enter();

            // FormatExpansionForHTML returns empty text unchanged, so a lone &nbsp; keeps the
            // ExpansionText div from being empty.
            if (expansionText == string.Empty) expansionText = nbsp;

            // The markup only names CSS classes (Border, Header, ExpansionTemplateName,
            // ExpansionWord, ExpansionText, ClearFloatLeft) and defines no styles here.
            StringBuilder sb = new StringBuilder("<div class=\"Border\">");
            sb.Append("<div class=\"Header\">\r\n      <div class=\"ExpansionTemplateName\">");
            sb.Append(templateName);
            sb.Append("</div>\r\n");
            sb.Append("\t\t<div class=\"ExpansionWord\">\r\n\t\t  Expansion\r\n\t\t</div>\r\n\t</div>\r\n\r\n\t<div class=\"ExpansionText\">\r\n");
            sb.Append(expansionText);
            sb.Append("\r\n\t</div>\r\n</div>\r\n<div class=\"");
            sb.Append("ClearFloatLeft");
            sb.Append("\">\r\n</div>\r\n");

            ProfilingHelper.Exit();
            return sb.ToString();
        }

        /// <summary>
        /// Works in a fixed order: escape, whitespace, marker icons, links, fields, then any
        /// remaining command.
        /// </summary>
        private string FormatExpansionForHTML(string text)
        {
            if (text == string.Empty) return text;
            ProfilingHelper.Enter();

            // Make legal formatted HTML from the raw text		
            text = C.StrUtil.TextToXML(text);
            // Whitespace is converted before any markup goes in. The img and span tags added later
            // contain spaces, and replacing spaces afterwards would turn their attribute
            // separators into &nbsp; and break the tags. Escaping comes first for the same reason,
            // so inserted tags are not escaped.
            text = text.Replace("\t", TabAsSpaces);
            text = text.Replace("\n", "</br>");
            text = text.Replace(" ", nbsp);

            // Show embedded markers...
            text = text.Replace("«Marker»", GetImgText("BlueMarker.gif", 9, 15));
            text = text.Replace("«HardMarker»", GetImgText("RedMarker.gif", 9, 15));

            // For "a«SoftCaret»b«Caret»", only «Caret» becomes the caret icon and «SoftCaret»
            // vanishes; the anchor block below uses the same rule, with «BlockAnchor» winning over
            // «SoftAnchor».
            if (text.IndexOf("«Cursor»") >= 0 || text.IndexOf("«Caret»") >= 0)
            {
                // set position marker has priority...
                text = text.Replace("«Cursor»", GetImgText("Caret.gif", 13, 15));
                text = text.Replace("«Caret»", GetImgText("Caret.gif", 13, 15));
                text = text.Replace("«SoftCaret»", string.Empty);
            }
            else
            {
                // otherwise, use the soft caret
                text = text.Replace("«SoftCaret»", GetImgText("Caret.gif", 13, 15));
            }
            if (text.IndexOf("«BlockAnchor»") >= 0)
            {
                // If any BlockAnchors exist, use those
                text = text.Replace("«BlockAnchor»", GetImgText("Anchor.gif", 13, 15));
                text = text.Replace("«SoftAnchor»", string.Empty);
            }
            else
            {
                // Otherwise use SoftAnchors
                text = text.Replace("«SoftAnchor»", GetImgText("Anchor.gif", 13, 15));
            }
            text = text.Replace("«Paste»", GetImgText("Paste.gif", 12, 15));
            // This form only matches after escaping, because TextToXML has already turned the
            // quotes into &quot;.
            text = text.Replace("«DeleteRight(&quot;]&quot;)»", string.Empty);
            text = text.Replace("«Target»", GetImgText("Target.gif", 7, 17));
            text = text.Replace("«Field»", GetImgText("EmptyField.gif", 5, 17));

            // Process links...
            text = C.StrUtil.ReplaceInnerText(text, "«Link(", ")»", new ReplaceTextDelegate(ReplaceLink));
            text = C.StrUtil.ReplaceInnerText(text, "«TypeLink(", ")»", new ReplaceTextDelegate(ReplaceLink));

            // Process fields...
            text = C.StrUtil.ReplaceInnerText(text, "«FieldStart", "«FieldEnd»", new ReplaceTextDelegate(ReplaceFieldStart));
            text = C.StrUtil.ReplaceInnerText(text, "«Field(", ")»", new ReplaceTextDelegate(ReplaceField));

            // Process text commands...
            text = C.StrUtil.ReplaceInnerText(text, STR_LeftAngle, STR_RightAngle, new ReplaceTextDelegate(ReplaceTextCommand));

            ProfilingHelper.Exit();
            return text;
        }

        private string font(string text, Color color)
        {
            return tag("font", string.Format("color=\"{0}\"", GetColorString(color)), text);
        }

        private string tag(string tag, string attributes, string text)
        {
            return "<" + tag + " " + attributes + ">" + text + "</" + tag + ">";
        }

        private string span(string text, Color backgroundColor)
        {
            return string.Format("<span style=\"background-color: {0}\">{1}</span>", GetColorString(backgroundColor), text);
        }

        private string span(string text, Color backgroundColor, Color foreColor)
        {
            return string.Format("<span style=\"background-color: {0}; color: {1}\">{2}</span>", GetColorString(backgroundColor), GetColorString(foreColor), text);
        }

        private string GetColorString(Color color)
        {
            // Alpha is dropped: Color.FromArgb(188, 254, 193) gives "#BCFEC1".
            return "#" + color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
        }

        #region Delegate-Based StrUtil Tag Handlers

        private string ReplaceTextCommand(string contents)
        {
            return font(STR_LeftAngleHtml + contents + STR_RightAngleHtml, Color.Red);
        }

        /// <summary>
        /// Drops everything up to and including the first » and keeps what follows: "x»Name"
        /// becomes "Name", while "x»", where » is last, becomes empty and shows the empty-field
        /// icon. Text with no » is kept whole.
        /// </summary>
        private string ReplaceFieldStart(string contents)
        {
            int Position = contents.IndexOf(STR_RightAngle);
            if (Position >= 0)
            {
                if (Position >= contents.Length - 1)
                    contents = string.Empty;
                else
                    contents = contents.Substring(Position + 1);
            }
            if (contents == string.Empty)
                return GetImgText("EmptyField.gif", 5, 17);

            // strip outside span tags
            string spanStart = "<span style=\"background-color: " + GetColorString(_LinkBackgroundColor) + "\">";
            string spanEnd = "</span>";
            // Only a wrapper whose style is exactly the link background, as the two-argument span
            // builds it, is removed before the field background is applied.
            if (contents.StartsWith(spanStart) && contents.EndsWith(spanEnd))
                contents = contents.Substring(spanStart.Length, contents.Length - spanStart.Length - spanEnd.Length);
            return span(contents, _FieldBackgroundColor);
        }

        private string ReplaceLinkOrField(string contents, string imageFileName, Color backgroundColor, Color foreColor, bool isLink)
        {
            // Each &quot; is 6 characters, so 12 covers both quotes; the length check requires at
            // least one character between them, e.g. &quot;ab&quot; (14) becomes "ab".
            if (contents.StartsWith("&quot;") && contents.EndsWith("&quot;") && contents.Length > 12)
                contents = contents.Substring(6, contents.Length - 12);
            // Text before the first comma is kept and the rest becomes the format expression, so a
            // field "name,desc" shows "name". A leading comma leaves nothing, and text with no
            // comma is shown whole.
            int Position = contents.IndexOf(",");
            if (Position > 0)
            {
                string formatExpression = string.Empty;
                if (Position < contents.Length)
                {
                    formatExpression = contents.Substring(Position + 1);
                }
                contents = contents.Substring(0, Position);
                if (isLink)
                {
                    // For links, the language only counts when a second comma follows it:
                    // "List,CSharp,x" tries to expand «?CSharp(List)», but "List,CSharp" is shown
                    // as "List".
                    int FormatExpressionPosition = formatExpression.IndexOf(",");
                    if (FormatExpressionPosition > 0)
                    {
                        string language = formatExpression.Substring(0, FormatExpressionPosition);
                        if (C.StrUtil.IsNullOrEmpty(language) == false)
                        {
                            try
                            {
                                contents = C.Strings.Expand("«?" + language + "(" + contents + ")»");
                            }
                            catch // Fail silently. If there is no type link, preferred expansion, or other means for expansion... 
                            {
                                // just use the raw type name. It's better than nothing.
                            }
                        }
                    }
                }
            }
            else if (Position == 0) // type but no description
            {
                contents = string.Empty;
            }
            // Empty contents show the given placeholder icon at a fixed 5 by 17; otherwise the
            // text goes into a span with both colors.
            if (contents == string.Empty)
                return GetImgText(imageFileName, 5, 17);
            return span(contents, backgroundColor, foreColor);
        }

        /// <summary>
        /// Fields get the empty-field icon and field colors and never try a language expansion;
        /// ReplaceLink differs only in its icon, its link colors and allowing that expansion.
        /// </summary>
        private string ReplaceField(string contents)
        {
            return ReplaceLinkOrField(contents, "EmptyField.gif", _FieldBackgroundColor, _FieldForegroundColor, false);
        }

        private string ReplaceLink(string contents)
        {
            return ReplaceLinkOrField(contents, "EmptyLink.gif", _LinkBackgroundColor, _LinkForegroundColor, true);
        }

        #endregion

        private string GetPlayTemplate()
        {
            return GetImgText("PlayTemplate.png", 10, 14);
        }

        /// <summary>
        /// Returns null without args, an active template or an expansion. Otherwise it joins the
        /// expansion block, the template's comment as stored and the press-to-expand sentence,
        /// skipping any part that comes back empty, so the result may be an empty string.
        /// </summary>
        public string GetExpansionBlock(ReportArgs args)
        {
            if (args == null || !args.HasActiveTemplate)
                return null;

            string expansion = args.Expansion;
            System.Collections.Specialized.StringCollection usingClauseScript = args.UsingClause;
            Template activeTemplate = args.ActiveTemplate;
            if (expansion == null || activeTemplate == null)
            {
                return null;
            }
            ProfilingHelper.Enter();

            StringBuilder sb = new StringBuilder();

            // Add expansion HTML
            string strExpansionBlock = GetExpansionBlock(activeTemplate.MatchingName, expansion, usingClauseScript);
            if (string.IsNullOrEmpty(strExpansionBlock) == false)
                sb.Append(strExpansionBlock);


            string Comment = activeTemplate.Comment;
            if (string.IsNullOrEmpty(Comment) == false)
                sb.Append(Comment);


            string strPressToExpand = GetPressToExpandMessage(args);
            if (string.IsNullOrEmpty(strPressToExpand) == false)
            {
                sb.Append(strPressToExpand);
            }

            ProfilingHelper.Exit();
            return sb.ToString();
        }

        /// <summary>
        /// With no bindings found, the list holds only defaultName. Otherwise it holds the key
        /// names of enabled bindings that have non-empty names, so when every binding is disabled
        /// the list is empty and defaultName is not used.
        /// </summary>
        public static List<string> GetKeyName(string shortcutName, string defaultName)
        {
            ProfilingHelper.Enter();
            List<ICommandKeyBinding> keyBindings = C.Key.GetByCommandName(shortcutName);
            List<string> ret = new List<string>();
            if (keyBindings == null || keyBindings.Count == 0)
                ret.Add(defaultName);
            else
            {
                foreach (ICommandKeyBinding keyBinding in keyBindings)
                {
                    if (keyBinding.Enabled == false) continue;
                    string Name = keyBinding.KeyName;
                    if (string.IsNullOrEmpty(Name) == false)
                        ret.Add(Name);
                }
            }
            ProfilingHelper.Exit();
            return ret;
        }

        private string TabAsSpaces
        {
            get
            {
                // The string is built on first use and then reused, so later tab-size changes in
                // the document are not seen. A tab size of zero yields an empty string, which
                // fails this check and is rebuilt on every call.
                if (string.IsNullOrEmpty(_TabSize))
                {
                    StringBuilder sb = new StringBuilder();
                    // Two columns are used when no text document is active.
                    int tabSize = 2;

                    TextDocument activeDocument = C.Documents.ActiveTextDocument;
                    if (activeDocument != null)
                    {
                        tabSize = activeDocument.TabSize;
                    }
                    for (int space = 0; space < tabSize; space++)
                    {
                        sb.Append(nbsp);
                    }
                    _TabSize = sb.ToString();
                }
                return _TabSize;
            }
        }

        public static string nbsp
        {
            // Used for each space, for each tab column and to fill an empty expansion.
            get {return @"&nbsp;"; }
        }
    }
}
