/*
 * Builds the stylesheet text for the window's HTML and keeps the class names the markup must use.
 * The public constants hold the selector names, and the HTML must use their string values, which
 * can differ from the constant names. GetTemplateStyle builds the whole stylesheet again on each
 * call, reading colors from Settings and turning them into CSS through GetRGB. It builds image
 * URLs from a folder under the install path, which GetImagesFolder works out once and keeps in a
 * static field. Because the sheet is rebuilt each time, changed color settings show up in the next
 * stylesheet without any cache to clear.
 */
namespace CR_TrainingWindow {
    using System.Drawing;
    using System.IO;
    using System.Text;
    using DevExpress.CodeRush.Core;
    
    public class CssStyles {
        public const string SchemeStyle = "SchemeStyle";
        public const string StartTemplateNameStyle = "StartTemplateName";
        public const string TailTemplateNameStyle = "TailTemplateName";
        public const string CommentTemplateStyle = "CommentTemplate";
        public const string ClearLeftStyle = "ClearFloatLeft";
        public const string ButtonStyle = "ButtonStyle";
        public const string ButtonSpaceStyle = "ButtonSpaceStyle";
        public const string ExpansionTemplateName = "ExpansionTemplateName";
        public const string Border = "Border";
        public const string ExpansionWord = "ExpansionWord";
        public const string Header = "Header";
        public const string ExpansionText = "ExpansionText";
        public const string PressToExpandStyle = "PressToExpandStyle";


        public const string RefactorBlockCaptionStyle = "RefactorBlockCaptionStyle";
        public const string CodeBlockCaptionStyle = "CodeBlockCaptionStyle";
        public const string JumpToBlockCaptionStyle = "JumpToBlockCaptionStyle";
        public const string ShortcutsBlockCaptionStyle = "ShortcutsBlockCaptionStyle";

        public const string RefactorBlockStyle = "RefactorBlockStyle";
        public const string CodeBlockStyle = "CodeBlockStyle";
        public const string JumpToBlockStyle = "JumpToBlockStyle";
        public const string ShortcutsBlockStyle = "ShortcutsBlockStyle";
        
        /// <summary>
        /// The value is "OptMnemonicLetter", without the "s" in the constant name; the markup must
        /// use the value.
        /// </summary>
        public const string OptMnemonicsLetter = "OptMnemonicLetter";
        public const string OptDynamicTypeLetter = "OptDynamicTypeLetter";

        /// <summary>
        /// These four values end in "Style" without "Color", for example "CategoryStyle", so the
        /// selectors differ from the constant names.
        /// </summary>
        public const string CategoryColorStyle = "CategoryStyle";
        public const string ItemColorStyle = "ItemStyle";
        public const string DescriptionColorStyle = "DescriptionStyle";
        public const string SelectedLetterColorStyle = "SelectedLetterStyle";

        /// <summary>
        /// Static cache shared by all callers; once set, it is never cleared for the life of the
        /// process.
        /// </summary>
        private static string _ImagesFolder;

        private static string GetImagesFolder()
        {
            // Returns the cached folder on every call after the first success.
            if (!string.IsNullOrEmpty(_ImagesFolder))
                return _ImagesFolder;

            string folderForSearch = @"Images\CodeRush";

            // With no options available, nothing is cached, so a later call tries again. The value
            // returned here is null or empty, so GetImagePath gives an empty string.
            if (CodeRush.Options == null)
                return _ImagesFolder;

            string installFolder = CodeRush.Options.Paths.InstallPath;
            // An empty install path also leaves the cache unset, so the next call tries again.
            if (string.IsNullOrEmpty(installFolder))
                return null;

            _ImagesFolder = Path.Combine(installFolder, folderForSearch);
            return _ImagesFolder;

        }


        /// <summary>
        /// Drops the alpha channel. Example: Color.FromArgb(128, 10, 20, 30) gives "RGB(10,20,30)".
        /// </summary>
        private static string GetRGB(Color color)
        {
            StringBuilder result = new StringBuilder("RGB(");
            result.Append(color.R);
            result.Append(",");
            result.Append(color.G);
            result.Append(",");
            result.Append(color.B);
            result.Append(")");

            return result.ToString();
        }

        /// <summary>
        /// Returns the full path wrapped in double quotes so it can sit inside url(...). Example:
        /// with the folder C:\App\Images\CodeRush and "left.png", it gives
        /// "C:\App\Images\CodeRush\left.png" in quotes. When no folder can be found it returns an
        /// empty string, and the rule then reads url().
        /// </summary>
        public static string GetImagePath(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return string.Empty;

            string folder = GetImagesFolder();
            if (string.IsNullOrEmpty(folder))
                return string.Empty;

            return string.Format("\"{0}\"", Path.Combine(folder, fileName));

        }

        /// <summary>
        /// Each literal ends with "\r\n." and the next Append writes a class name, which produces
        /// ".Name { ... }" rules one after another. Moving or removing an Append breaks the
        /// selector that follows. The colors are read from Settings at the moment of the call.
        /// </summary>
        public static string GetTemplateStyle()
        {
			ProfilingHelper.Enter();
            StringBuilder result = new StringBuilder();        





            result.Append("\r\n.");
            result.Append(SchemeStyle);
            result.Append("\r\n  {\r\n    color:");
            // PlainTextColor is used here and again for ExpansionText, so one setting colors both
            // rules.
            result.Append(GetRGB(Settings.PlainTextColor));
            result.Append(";\r\n    background-color:");
            result.Append(GetRGB(Settings.BackgroundColor));
            result.Append(";\r\n  }\r\n.");
            result.Append(StartTemplateNameStyle);
            result.Append("\r\n  {\r\n    color:");
            // TypedPartColor is also the color of ItemColorStyle further down.
            result.Append(GetRGB(Settings.TypedPartColor));
            result.Append(";\r\n    float: left;\r\n  }\r\n.");
            result.Append(TailTemplateNameStyle);
            result.Append("\r\n  {\r\n    color:");
            result.Append(GetRGB(Settings.ContinuePartColor));
            result.Append(";\r\n    float: left;\r\n    font-weight: bold;\r\n  }\r\n.");
            result.Append(CommentTemplateStyle);
            result.Append("\r\n  {\r\n    color:");
            result.Append(GetRGB(Settings.DescriptionColor));
            result.Append(";\r\n    float: left;\r\n  }\r\n.");
            result.Append(ClearLeftStyle);
            result.Append("\r\n{\r\n  clear: left;\r\n}\r\n.");
            result.Append(ExpansionTemplateName);
            // The hex colors in these literals are fixed and do not follow Settings.
            result.Append("\r\n{\r\n\tbackground-color:#E1FFF3;\r\n\tfloat: left;\r\n\tpadding-left: 3px;\r\n\tpadding-right: 3px;\r\n\tmargin-top: 4px;\r\n\tmargin-left: 3px;\r\n\tcolor: #2E8965;\r\n\twhite-space: nowrap;\r\n}\r\n.");
            result.Append(Border);
            result.Append("\r\n{\r\n\tborder: solid 2px #85D6B6;\r\n\tfloat: left;\r\n}\r\n.");
            result.Append(ExpansionWord);
            result.Append("\r\n{\r\n\tpadding: 4px;\r\n\tcolor: #E1FFF3;\r\n\twhite-space: nowrap;\r\n}\r\n\r\n.");
            result.Append(Header);
            result.Append("\r\n{\r\n\tbackground-color: #85D6B6;\r\n\tfont-size: small;\r\n\ttext-align: right;\r\n\tfont-family: \"Arial Black\";\r\n\twhite-space: nowrap;\r\n}\r\n.");
            // This class name is written as a literal and has no constant, so markup must spell it
            // as written here.
            result.Append("ExpansionBreak\r\n{\r\n  font-weight: bold;\r\n}\r\n.");
            result.Append(ExpansionText);
            result.Append("\r\n{\r\n  color:");
            result.Append(GetRGB(Settings.PlainTextColor));
            result.Append(";\r\n\twhite-space: nowrap;\r\n\tfont-family: \"Courier New\";\r\n  font-size: \"x-small\";\r\n  margin: 4px;\r\n}\r\n.");
            result.Append(PressToExpandStyle);
            // This literal holds several complete rules: TransparentBorder, SelectMnemonic,
            // AlignLeft, and the start of MnemonicLetter, whose color is appended next. None of
            // these names has a constant.
            result.Append("\r\n  {\r\n    color: #2E8965;\r\n    background-color: #E1FFF3;\r\n  }\r\n  .TransparentBorder\r\n  {\r\n    border-bottom: 1px solid transparent;\r\n  }\r\n  .SelectMnemonic\r\n  {\r\n    border-bottom:1px solid;\r\n    border-color: blue;\r\n    float:left;\r\n  }\r\n  .AlignLeft\r\n  {\r\n    float:left;\r\n  }\r\n  .MnemonicLetter\r\n  {\r\n    color:");
            result.Append(GetRGB(Settings.MnemonicLetterColor));
            result.Append(";\r\n    float:left;\r\n  }\r\n  .DynamicTypeLetter\r\n  {\r\n    color:");
            result.Append(GetRGB(Settings.DynamicTypeLetterColor));
            result.Append(";\r\n    float:left;\r\n  }\r\n  .FeatureShortcut\r\n  {\r\n    font-size: 1em;\r\n     color:");
            result.Append(GetRGB(Settings.ShortcutColor));
            result.Append(";\r\n  }\r\n  .ShortcutButtonLeft\r\n  {\r\n    background-image: url(");
            // The three button images are looked up in the cached images folder; if the folder
            // cannot be found, each url() ends up empty.
            result.Append(GetImagePath("left.png"));
            result.Append(");\r\n    line-height: 25px;\r\n    width: 13px;\r\n    float: left;\r\n  }\r\n  .ShortcutButtonCenter\r\n  {\r\n    background-image: url(");
            result.Append(GetImagePath("center.png"));
            result.Append(");\r\n    background-repeat: repeat-x;\r\n    line-height: 25px;\r\n    float: left;\r\n    color: black;\r\n  }\r\n  .ShortcutButtonRight\r\n  {\r\n    background-image: url(");
            result.Append(GetImagePath("right.png"));
            // The td rule has no leading dot, so it applies to every table cell in the page, not
            // to one class.
            result.Append(");\r\n    line-height: 25px;\r\n    width: 13px;\r\n    float: left;\r\n  }\r\n    \r\n  td\r\n  {\r\n    vertical-align: bottom;\r\n    white-space: nowrap;\r\n  }\r\n.");
            result.Append(RefactorBlockCaptionStyle);
            result.Append("\r\n  {\r\n    font-family: 'Times New Roman';\r\n    font-size: 1.5em;\r\n    color: ");
            result.Append(GetRGB(Settings.RefactorBlockCaptionColor));
            result.Append(";\r\n  }\r\n.");
            result.Append(CodeBlockCaptionStyle);
            result.Append("\r\n{\r\n    font-family: 'Times New Roman';\r\n    font-size: 1.5em;\r\n    color: ");
            result.Append(GetRGB(Settings.CodeBlockCaptionColor));
            result.Append(";\r\n  }\r\n.");
            result.Append(JumpToBlockCaptionStyle);
            result.Append("\r\n   {\r\n    font-family: 'Times New Roman';\r\n    font-size: 1.5em;\r\n    color:");
            result.Append(GetRGB(Settings.JumpToBlockCaptionColor));
            result.Append(";\r\n  }\r\n.");
            result.Append(ShortcutsBlockCaptionStyle);
            result.Append("\r\n  { \r\n    font-family: 'Times New Roman';\r\n    font-size:  1.5em;\r\n    color:");
            result.Append(GetRGB(Settings.ShortcutBlockCaptionColor));
            result.Append(";\r\n  }\r\n\r\n.");
            result.Append(RefactorBlockStyle);
            result.Append("\r\n  {\r\n    font-size: 1em;\r\n    float: left;\r\n    color:");
            result.Append(GetRGB(Settings.RefactorBlockColor));
            result.Append(";\r\n  }\r\n.");
            result.Append(CodeBlockStyle);
            result.Append("\r\n  {\r\n    font-size: 1em;\r\n    float: left;\r\n    color: ");
            result.Append(GetRGB(Settings.CodeBlockColor));
            result.Append(";\r\n  }\r\n.");
            result.Append(JumpToBlockStyle);
            result.Append("\r\n  {\r\n    font-size: 1em;\r\n    float: left;\r\n    color: ");
            result.Append(GetRGB(Settings.JumpToBlockColor));
            result.Append(";\r\n  }\r\n.");
            result.Append(ShortcutsBlockStyle);
            result.Append("\r\n  {\r\n   font-size: 1em;\r\n    float: left;\r\n    color: ");
            result.Append(GetRGB(Settings.ShortcutBlockColor));
            // This literal closes ShortcutsBlockStyle and then adds TitleStyle, TitleBodyStyle,
            // container and DefaultChar with fixed colors, before the dot for OptMnemonicsLetter.
            result.Append(";\r\n  }\r\n  .TitleStyle\r\n  {\r\n    font-size: 1.5em;\r\n    color: #4479D0;\r\n  }\r\n  .TitleBodyStyle\r\n  {\r\n    font-size: 1em;\r\n    float: left;\r\n    color: #2E3C89;\r\n  }\r\n  .container\r\n  {\r\n    width: 900px;\r\n  }\r\n  .DefaultChar\r\n  {\r\n    font-size: 1.2em;\r\n    color: #2E3C89;\r\n    font-weight: bold;\r\n    float: left;\r\n  }\r\n\r\n.");
            result.Append(OptMnemonicsLetter);
            result.Append("\r\n  {\r\n    font-size: 1em;\r\n    font-family: Calibri;\r\n    float: left;\r\n    color: ");
            result.Append(GetRGB(Settings.MnemonicLetterOptColor));
            result.Append(";\r\n  }\r\n.");
            result.Append(OptDynamicTypeLetter);
            result.Append("\r\n  {\r\n    font-size: 1em;\r\n    font-family: Calibri;\r\n    float: left;\r\n    color: ");
            result.Append(GetRGB(Settings.DynamicTypeLetterOptColor));
            result.Append(";\r\n  }\r\n.");
            result.Append(CategoryColorStyle);
            result.Append("\r\n  {\r\n    font-size: 1.5em;\r\n    color: ");
            result.Append(GetRGB(Settings.CategoryColor));
            result.Append(";\r\n  }\r\n.");
            result.Append(ItemColorStyle);
            result.Append("\r\n  {\r\n    font-size: 1em;\r\n    float: left;\r\n    font-weight: bold;\r\n    color: ");
            result.Append(GetRGB(Settings.TypedPartColor));
            result.Append(";\r\n  }\r\n.");
            result.Append(DescriptionColorStyle);
            result.Append("\r\n  {\r\n    font-size: 1em;\r\n    float: left;\r\n    color: ");
            // DescriptionColorStyle takes Settings.DynamicTypeLetterColor, the same setting as the
            // DynamicTypeLetter rule, so changing that one setting changes both.
            result.Append(GetRGB(Settings.DynamicTypeLetterColor));
            result.Append(";\r\n  }\r\n.");
            result.Append(SelectedLetterColorStyle);
            result.Append("\r\n  {\r\n    font-size: 1em;\r\n    float: left;\r\n    color: ");
            result.Append(GetRGB(Settings.SelectedLetterColor));
            // The last rule closes without a trailing dot, so the sheet ends cleanly after the
            // final brace.
            result.Append(";\r\n  }");
			ProfilingHelper.Exit();
            return result.ToString();

        }
    }
    
}
