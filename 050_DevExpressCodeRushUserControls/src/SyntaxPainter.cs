/*
 * Paints syntax-colored lines of source text onto a GDI+ Graphics. It also paints the line
 * backgrounds behind them, with optional emphasis spans and semi-transparent transition states.
 * Foreground painting walks a token list left to right. For each token it looks up a cached
 * TextPalette by category, measures the token text with a shared typographic StringFormat and
 * draws it, then advances the x position by the measured width plus any column gaps. Fonts, border
 * pens, the measured space width and the palette cache are static state shared by all callers. The
 * font/color and options events rebuild that state. After the unloading event, the next call that
 * passes through Validate resubscribes and rebuilds it.
 */
using System.Drawing;
using DevExpress.CodeRush.Core;
using System;
using System.Collections;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Text;
using System.Windows.Forms;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.General;
using System.IO;
using DevExpress.ZenmeRix.Collections;

namespace DevExpress.CodeRush.UserControls
{
    using CodeRush = DevExpress.CodeRush.Core.CodeRush;

    public class SyntaxPainter
    {

        #region Fields
        /// <summary>
        /// Shared format used for both measuring and drawing. PaintForegroundTokens rewrites its
        /// tab stops on every call, so any user of TabbedFormat sees the tab stops of the most
        /// recently painted language.
        /// </summary>
        static StringFormat _TabbedFormat;

        /// <summary>
        /// Either the editor font from the IDE settings or a Courier New 10 fallback. Set lazily
        /// and replaced by ResetSettings.
        /// </summary>
        static System.Drawing.Font _EditorFont;
        /// <summary>
        /// Bold variant of _EditorFont. If the bold font cannot be constructed, this holds the same
        /// object as _EditorFont.
        /// </summary>
        static System.Drawing.Font _EditorBoldFont;

        /// <summary>
        /// Maps a token category string to its TextPalette so palettes are built once per category.
        /// It is cleared whenever colors, fonts or the painter options change.
        /// </summary>
        static Hashtable _TextPalettes = DictionaryFactory.CreateAdaptiveHash();

        /// <summary>
        /// Pixel width of one space in the editor font. The value -1 means it has not been measured
        /// yet. It is computed on first paint and reset to -1 when the font is reloaded.
        /// </summary>
        static int _EditorSpaceWidth = -1;

        /// <summary>
        /// Full-opacity border pen, created on demand in GetBorderPen and reused until
        /// ResetSettings or InvalidatePens clears it.
        /// </summary>
        static Pen _BorderPen;
        /// <summary>
        /// Border pen for the transition state. It is rebuilt whenever the requested opacity
        /// differs from the caller's last one.
        /// </summary>
        static Pen _TransitionBorderPen;

        /// <summary>
        /// Becomes false on the unloading event. While it is false, Validate reruns Start and
        /// ResetSettings before any painting or palette lookup.
        /// </summary>
        static bool _Valid;
        /// <summary>
        /// Passed to every TextPalette built from a known category setting. It stays at the field
        /// default of false until LoadOptions can read storage.
        /// </summary>
        static bool _UseMonoColoredBackgroundPainting;
        #endregion
        #region STR Constants
        /// <summary>
        /// Category names returned by the language service's GetTokenCategory. They are matched by
        /// exact, case-sensitive string comparison in GetFontAndColorSetting, and STR_PlainText
        /// also serves as a languageID in GetTabSize.
        /// </summary>
        public const string STR_PlainText = "Plain Text";
        public const string STR_XMLDocComment = "XML Doc Comment";
        public const string STR_XMLDocTag = "XML Doc Tag";
        public const string STR_XMLTag = "XML Tag";
        public const string STR_Comment = "Comment";
        public const string STR_Number = "Number";
        public const string STR_String = "String";
        public const string STR_Operator = "Operator";
        public const string STR_PreprocessorKeyword = "Preprocessor Keyword";
        public const string STR_Identifier = "Identifier";
        public const string STR_Keyword = "Keyword";

        public const string STR_HTMLAttributeName = "HTML Attribute Name";
        public const string STR_HTMLTagDelimiter = "HTML Tag Delimiter";
        public const string STR_HTMLElementName = "HTML Element Name";
        public const string STR_HTMLAttributeValue = "HTML Attribute Value";
        public const string STR_HTMLString = "HTML String";
        public const string STR_HTMLComment = "HTML Comment";
        public const string STR_HTMLServerSideScript = "HTML Server-Side Script";
        public const string STR_HTMLOperator = "HTML Operator";
        public const string STR_HTMLEntity = "HTML Entity";
        public const string STR_UserTypes = "User Types";
        public const string STR_UserTypesDelegates = "User Types (Delegates)";
        public const string STR_UserTypesInterfaces = "User Types (Interfaces)";
        public const string STR_UserTypesEnums = "User Types (Enums)";
        public const string STR_UserTypesValueTypes = "User Types (Value types)";

        public const string STR_CSSSelector = "CSS Selector";
        public const string STR_CSSPropertyName = "CSS Property Name";
        public const string STR_CSSPropertyValue = "CSS Property Value";
        public const string STR_CSSStringValue = "CSS String Value";
        public const string STR_CSSComment = "CSS Comment";
        public const string STR_CSSKeyword = "CSS Keyword";
        #endregion
        /// <summary>
        /// Joined with STR_SyntaxPainting by OptionsPageFullName to form the options page path used
        /// for storage and for change notifications.
        /// </summary>
        private const string STR_Core = @"Editor\Painting";
        private const string STR_SyntaxPainting = "Syntax Painter";
        /// <summary>
        /// Default used when the stored UseMonoColoredBackgroundPainting value is absent.
        /// </summary>
        public const bool BOOL_UseMonoColoredBackgroundPainting = true;

        #region Constructors

        /// <summary>
        /// Runs once before the first static member is used, so the format and event subscriptions
        /// exist before any painting.
        /// </summary>
        static SyntaxPainter()
        {
            // The typographic format omits the extra padding that the default format adds to
            // measurements. Without that padding, the widths of consecutive tokens add up to the
            // width of the whole line.
            _TabbedFormat = StringFormat.GenericTypographic;
            _TabbedFormat.Trimming = StringTrimming.None;
            // MeasureTrailingSpaces is required because MeasureString otherwise ignores trailing
            // spaces. Without it, the single-space measurement and the leading-whitespace
            // measurement would come out near zero. NoWrap keeps each segment on one row.
            _TabbedFormat.FormatFlags = StringFormatFlags.MeasureTrailingSpaces |
                                        StringFormatFlags.NoWrap |
                                        StringFormatFlags.NoClip;
            Start();
        }

        /// <summary>
        /// Reads the options, hooks the three change events and only then marks the painter valid.
        /// Validate calls it again after unloading.
        /// </summary>
        private static void Start()
        {
            LoadOptions();
            EventNexus.FontAndColorPrefsChanged += EventNexus_FontAndColorPrefsChanged;
            EventNexus.ZenmeRixUnloading += EventNexus_ZenmeRixUnloading;
            EventNexus.OptionsChanged += ehOptionsChanged;
            _Valid = true;
        }
        #endregion


        /// <summary>
        /// Any font or color preference change discards the cached fonts, the border pen and every
        /// cached palette.
        /// </summary>
        private static void EventNexus_FontAndColorPrefsChanged(System.EventArgs ea)
        {
            ResetSettings();
        }

        /// <summary>
        /// Only clears the flag. The actual rebuild happens lazily the next time Validate runs.
        /// </summary>
        private static void EventNexus_ZenmeRixUnloading(ZenmeRixUnloadingEventArgs ea)
        {
            _Valid = false;
        }

        private static void ehOptionsChanged(OptionsChangedEventArgs ea)
        {
            // Reacts only when this painter's own page is among the changed pages. It reloads the
            // options first so that the palettes rebuilt by ResetSettings use the new mono-colored
            // setting.
            if (ea.OptionsPages.Contains(OptionsPageFullName))
            {
                LoadOptions();
                ResetSettings();
            }
        }

        /// <summary>
        /// Called at the start of the painting entry points, the palette lookups and the font
        /// getters. When the painter is already valid this is a single flag check.
        /// </summary>
        private static void Validate()
        {
            if (_Valid)
                return;
            Start();
            ResetSettings();

        }

        private static void LoadOptions()
        {
            // Storage cannot be read before the core is initialized. In that case the field keeps
            // its current value, which is false on first use.
            if (!CodeRush.Initialized)
                return;
            // The using block disposes the storage object as soon as the single value has been
            // read.
            using (DecoupledStorage store = new DecoupledStorage(OptionsPageFullName))
            {
                _UseMonoColoredBackgroundPainting = store.ReadBoolean("General", "UseMonoColoredBackgroundPainting", BOOL_UseMonoColoredBackgroundPainting);
            }

        }

        /// <summary>
        /// The order matters. The pen is disposed, then the fonts are reloaded (which also
        /// invalidates the space width), and finally the palette cache and shared brushes are
        /// dropped so the next lookups rebuild them.
        /// </summary>
        static void ResetSettings()
        {
            if (_BorderPen != null)
                _BorderPen.Dispose();
            _BorderPen = null;

            SetFontFromEditor();
            VSColorSettingsChanged();
        }

        private static void VSColorSettingsChanged()
        {
            // Clearing the cache forces GetTextPalette(Token, string) to rebuild each palette from
            // the current font and color settings on first use.
            _TextPalettes.Clear();
            TextPalette.InvalidateSharedBrushes();
        }

        /// <summary>
        /// Without initialized IDE settings, each call creates a fresh Courier New 10 font.
        /// </summary>
        private static void SetEditorFont()
        {
            if (CodeRush.Initialized)
            {
                _EditorFont = CodeRush.VSSettings.Font;
            }
            else
            {
                _EditorFont = new System.Drawing.Font("Courier New", 10);
            }
        }

        /// <summary>
        /// Disposes any previous bold font before building the new one, and loads the regular font
        /// first if it is missing, because the bold font is derived from it.
        /// </summary>
        static void CreateBoldFont()
        {
            if (_EditorBoldFont != null)
            {
                _EditorBoldFont.Dispose();
                _EditorBoldFont = null;
            }

            if (_EditorFont == null)
                SetEditorFont();

            // If constructing the bold style throws, the regular font object is reused. Bold
            // tokens then simply render in the regular weight.
            try
            {
                _EditorBoldFont = new System.Drawing.Font(_EditorFont, FontStyle.Bold);
            }
            catch
            {
                _EditorBoldFont = _EditorFont;
            }
        }

        /// <summary>
        /// The editor font must be set before CreateBoldFont runs. Resetting the space width to -1
        /// makes the next paint remeasure it with the new font.
        /// </summary>
        private static void SetFontFromEditor()
        {
            SetEditorFont();

            CreateBoldFont();
            _EditorSpaceWidth = -1;
        }

        private static Brush GetBackBrush(TextPalette textPalette, CodeEmphasis codeEmphasis, bool isTransitioning, int transitionOpacity)
        {
            return GetEmphasisBrush(textPalette.BackBrush, codeEmphasis, isTransitioning, transitionOpacity, TextLayer.Background);
        }

        /// <summary>
        /// Swaps in the decreased or increased variant of the brush for the given text layer. Any
        /// other emphasis value keeps the palette's own brush. The result is then made transparent
        /// or opaque according to the transition state.
        /// </summary>
        private static Brush GetEmphasisBrush(CodeBrush codeBrush, CodeEmphasis codeEmphasis, bool isTransitioning, int transitionOpacity, TextLayer textLayer)
        {
            CodeBrush decreasedBrush = codeBrush;
            if (codeBrush != null)
            {
                if (codeEmphasis == CodeEmphasis.DecreaseEmphasis)
                {
                    decreasedBrush = codeBrush.GetDecreasedEmphasisBrush(textLayer);
                }
                else if (codeEmphasis == CodeEmphasis.IncreaseEmphasis)
                {
                    decreasedBrush = codeBrush.GetIncreasedEmphasisBrush(textLayer);
                }
            }
            return GetTransitionBrush(decreasedBrush, isTransitioning, transitionOpacity);
        }

        private static Brush GetTextBrush(TextPalette textPalette, CodeEmphasis codeEmphasis, bool isTransitioning, int transitionOpacity)
        {
            return GetEmphasisBrush(textPalette.TextBrush, codeEmphasis, isTransitioning, transitionOpacity, TextLayer.Foreground);
        }

        /// <summary>
        /// During a transition the brush is returned at transitionOpacity. Otherwise the opaque
        /// form is returned.
        /// </summary>
        private static Brush GetTransitionBrush(CodeBrush codeBrush, bool isTransitioning, int transitionOpacity)
        {
            Brush transitionBrush;
            if (isTransitioning)
            {
                transitionBrush = codeBrush.GetTransparentBrush(transitionOpacity);
            }
            else
            {
                transitionBrush = codeBrush.GetOpaqueBrush();
            }
            return transitionBrush;
        }

        /// <summary>
        /// Fills from the line's left edge across emphasisStartPos pixels with the
        /// decreased-emphasis brush. For example, a lineRect.Left of 10 and a start of 40 fill x
        /// from 10 to 50. A start of zero or less paints nothing.
        /// </summary>
        private static void PaintLeftBackground(Graphics graphics, Brush backgroundBrush, Rectangle lineRect, int leftPixel, float emphasisStartPos, bool isTransitioning, int transitionOpacity)
        {
            if (emphasisStartPos <= 0)
                return;

            RectangleF leftRect = new RectangleF(lineRect.Left,
                                                 lineRect.Top,
                                                 emphasisStartPos,
                                                 lineRect.Height);

            graphics.FillRectangle(GetDecreasedEmphasisBackBrush(backgroundBrush, isTransitioning, transitionOpacity), leftRect);
        }

        /// <summary>
        /// Fills the emphasized span with the increased-emphasis brush. A zero or negative width,
        /// as when the end is not past the start, draws nothing.
        /// </summary>
        private static void PaintMiddleBackground(Graphics graphics, Brush backgroundBrush, float leftEdge, float topEdge, float fillWidth, float lineHeight, bool isTransitioning, int transitionOpacity)
        {
            if (fillWidth <= 0)
                return;

            RectangleF rect = new RectangleF(leftEdge,
                                             topEdge,
                                             fillWidth,
                                             lineHeight);

            graphics.FillRectangle(GetIncreasedEmphasisBackBrush(backgroundBrush, isTransitioning, transitionOpacity), rect);
        }

        /// <summary>
        /// Fills from the emphasis end to the right edge. For example, with Left 10, Width 300 and
        /// an end of 120, it fills from x 130 with a width of 180, which ends exactly at 310.
        /// </summary>
        private static void PaintRightBackground(Graphics graphics, Brush backgroundBrush, Rectangle lineRect, int leftPixel, float emphasisEndPos, bool isTransitioning, int transitionOpacity)
        {
            float emphasisEnd = emphasisEndPos;
            RectangleF leftRect = new RectangleF(lineRect.Left + emphasisEnd,
                                                 lineRect.Top,
                                                 (lineRect.Width) - emphasisEnd,
                                                 lineRect.Height);

            graphics.FillRectangle(GetDecreasedEmphasisBackBrush(backgroundBrush, isTransitioning, transitionOpacity), leftRect);
        }

        /// <summary>
        /// Draws one token and returns its measured width, which the caller adds to its x position.
        /// Bold comes either from the palette or from Bold emphasis. The background is filled only
        /// when the args report an emphasis change, and only if the palette paints no background of
        /// its own or a distinct highlight color applies.
        /// </summary>
        private static float PaintTextSegment(
            EmphasisCallbackArgs args,
            string text,
            TextPalette textPalette,
            System.Drawing.Font font, System.Drawing.Font boldFont,
            float xPos, float yPos,
            int lineHeight,
            bool isTransitioning,
            int transitionOpacity,
            StringFormat stringFormat)
        {
            System.Drawing.Font segmentFont;
            if (textPalette.IsBold || args.CodeEmphasis == CodeEmphasis.Bold)
                segmentFont = boldFont;
            else
                segmentFont = font;


            // The width is measured with the same font used to draw, so bold tokens advance the x
            // position by their bold width.
            float textWidth = GetTextWidth(args.Graphics, text, segmentFont, stringFormat);



            if (args.CodeEmphasisChanged)
            {
                if (!textPalette.UsesBackgroundColor || HasBackgroundHighlightColor(args.CodeEmphasis))
                {
                    // Without emphasis coordinates, the fill covers just this token, from xPos
                    // across its measured width. Otherwise it spans from EmphasisStartX to
                    // EmphasisEndX, whatever token is being drawn.
                    bool useXPosEndPos = !args.HasEmphasisCoordinates();
                    float xPosition = (useXPosEndPos) ? xPos : args.EmphasisStartX;
                    float width = (useXPosEndPos) ? textWidth : (args.EmphasisEndX - args.EmphasisStartX);
                    RectangleF textRect = new RectangleF(xPosition,
                                                         yPos,
                                                         width,
                                                         lineHeight);
                    args.Graphics.FillRectangle(GetBackBrush(textPalette, args.CodeEmphasis, isTransitioning, transitionOpacity), textRect);
                }
            }
            args.Graphics.DrawString(text, segmentFont, GetTextBrush(textPalette, args.CodeEmphasis, isTransitioning, transitionOpacity), xPos, yPos, stringFormat);

            return textWidth;
        }

        /// <summary>
        /// Returns true only for IncreaseEmphasis in the Highlight style with a non-empty highlight
        /// color. The color must also differ from the editor background, unless the IDE settings
        /// are unavailable. A fill identical to the background would be invisible, so it is
        /// skipped.
        /// </summary>
        public static bool HasBackgroundHighlightColor(CodeEmphasis codeEmphasis)
        {
            if (codeEmphasis != CodeEmphasis.IncreaseEmphasis
                || CodeEmphasisSettings.Instance.Style != EmphasisStyle.Highlight
                || CodeEmphasisSettings.Instance.BackgroundHighlightColor == Color.Empty)
                return false;

            return !CodeRush.IsLoaded || CodeRush.VSSettings == null ||
                   CodeEmphasisSettings.Instance.BackgroundHighlightColor != CodeRush.VSSettings.BackgroundColor;
        }

        #region Public Methods

        /// <summary>
        /// Clears both cached pens so the next GetBorderPen call recreates them with current
        /// colors.
        /// </summary>
        public static void InvalidatePens()
        {
            _BorderPen = null;
            _TransitionBorderPen = null;
        }

        /// <summary>
        /// Converts a highlighted column range into pixel x offsets by walking the tokens the same
        /// way PaintForegroundTokens lays them out. Offsets are measured from the first token,
        /// because currentX starts at 0 and leading whitespace is not added. Both outputs stay -1
        /// when the inputs are missing or no token reaches the start column.
        /// </summary>
        public static void GetEmphasisCoordinates(
            Graphics graphics, TokenCollection tokens,
            string lineText, string languageID,
            int highlightColumStart, int highlightColumEnd,
            System.Drawing.Font font, System.Drawing.Font boldFont,
            StringFormat stringFormat, int spaceWidth,
            out int emphasisStartX, out int emphasisEndX)
        {
            // Assigned before the argument checks so the out parameters hold -1 on every early
            // return.
            emphasisStartX = emphasisEndX = -1;

            float currentX = 0;
            // With int.MaxValue as the end of the previous token, the first token's gap comes out
            // negative and adds no space.
            int lastPos = int.MaxValue;

            if ((graphics == null) || (tokens == null) || (lineText == null) || (font == null) || (boldFont == null))
                return;

            int lineLength = lineText.Length;
            for (int i = 0; i < tokens.Count; ++i)
            {
                Token token = tokens[i];
                // Token columns are 1-based. Tokens that start or end beyond the supplied line
                // text are skipped rather than cut.
                int start = token.Column - 1;
                if ((start >= lineLength) || (start + token.Length > lineLength))
                    continue;

                int leadingSpaceWidth = 0;
                // The gap is counted in columns and each skipped column is converted as one space.
                // For example, a previous token ending before column 8 and the next token at
                // column 10 add 2 × spaceWidth.
                int leadingSpaces = token.Column - lastPos;
                if (leadingSpaces > 0)
                    leadingSpaceWidth = spaceWidth * leadingSpaces;

                currentX += leadingSpaceWidth;
                string text;
                // Zero-length tokens take their text from Column to EndColumn, clamped to the line
                // end. For example, Column 5, EndColumn 9 and a line length of 7 give start 4 and
                // length 4, clamped to 3.
                if (token.Length == 0)
                {
                    int length = token.EndColumn - token.Column;
                    if (length < 0)
                        continue;
                    if (start + length > lineLength)
                        length = lineLength - start;
                    text = lineText.Substring(start, length);
                }
                else
                    text = lineText.Substring(start, token.Length);

                TextPalette textPalette = GetTextPalette(token, languageID);
                System.Drawing.Font textFont = textPalette.IsBold ? boldFont : font;
                float tokenWidth = GetTextWidth(graphics, text, textFont, stringFormat);

                // The start falls in the first token whose EndColumn reaches the highlight start.
                // The token's text is measured up to and including that column. For example, a
                // token at column 3 with the highlight starting at column 5 measures columns 3 to
                // 5 and adds that width to currentX.
                if ((emphasisStartX == -1) && (token.EndColumn >= highlightColumStart))
                {
                    string segement = lineText.Substring(token.Column - 1, highlightColumStart - token.Column + 1);
                    float segementWidth = GetTextWidth(graphics, segement, textFont, stringFormat);
                    emphasisStartX = (int)Math.Round(currentX + segementWidth);
                }

                // The end falls in the first token reaching highlightColumEnd. If that token
                // begins at or after the end column, the previous token is used instead. The part
                // of the token after the end column is measured and subtracted from the token's
                // full right edge.
                if (token.EndColumn >= highlightColumEnd)
                {
                    if (token.Column >= highlightColumEnd)
                        token = tokens[i - 1];
                    string segement = String.Empty;
                    if (highlightColumEnd <= lineText.Length)
                        segement = token.EndColumn <= lineText.Length ? lineText.Substring(highlightColumEnd, token.EndColumn - highlightColumEnd) : lineText.Substring(highlightColumEnd - 1);
                    float segementWidth = GetTextWidth(graphics, segement, textFont, stringFormat);
                    emphasisEndX = (int)Math.Round(currentX + tokenWidth - segementWidth);
                    // Stops the walk once the end is known, so currentX is no longer advanced.
                    break;
                }

                currentX += tokenWidth;
                lastPos = token.Column + token.Length;
            }

            // If the start was found but no token reached the end column, the end is placed after
            // the last measured token.
            if ((emphasisStartX >= 0) && (emphasisEndX == -1))
                emphasisEndX = (int)Math.Round(currentX);
        }

        /// <summary>
        /// Returns the tab size in columns for the language. It falls back to 4 when the IDE is not
        /// initialized or when reading the settings throws.
        /// </summary>
        public static int GetTabSize(string languageID)
        {
            if (!CodeRush.Initialized)
                return 4;

            int tabSize;
            try
            {
                if (languageID == "Basic")
                {
                    tabSize = CodeRush.VSSettings.TextEditor.Basic.TabSize;
                }
                else if (languageID == "CSharp")
                {
                    tabSize = CodeRush.VSSettings.TextEditor.CSharp.TabSize;
                }
                else if (languageID == "C/C++")
                {
                    tabSize = CodeRush.VSSettings.TextEditor.CSharp.TabSize;
                }
                else if (languageID == "Visual JSharp")
                {
                    tabSize = CodeRush.VSSettings.TextEditor.VisualJSharp.TabSize;
                }
                else if (languageID == "HTML")
                {
                    tabSize = CodeRush.VSSettings.TextEditor.HTML.TabSize;
                }
                else if (languageID == "HTML/XML")
                {
                    tabSize = CodeRush.VSSettings.TextEditor.HTML_XML.TabSize;
                }
                else if (languageID == STR_PlainText)
                {
                    tabSize = CodeRush.VSSettings.TextEditor.PlainText.TabSize;
                }
                else
                {
                    // Unrecognised language ids use the active editor language, then the
                    // plain-text setting if there is no active language.
                    TextEditorLanguageSettings language = CodeRush.VSSettings.TextEditor.ActiveLanguage;
                    if (language != null)
                    {
                        tabSize = language.TabSize;
                    }
                    else
                    {
                        tabSize = CodeRush.VSSettings.TextEditor.PlainText.TabSize;
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is logged with the language id and painting continues with the
                // default size instead of throwing.
                Log.SendException(String.Format("SyntaxPainter: exception while retrieving TabSize value for {0} language.", languageID), ex);
                tabSize = 4;    // Common default value.
            }

            return tabSize;
        }

        /// <summary>
        /// The int.MaxValue layout width removes any wrapping limit. The result still depends on
        /// the format's tab stops and on MeasureTrailingSpaces.
        /// </summary>
        public static float GetTextWidth(Graphics graphics, string text, System.Drawing.Font font, StringFormat stringFormat)
        {
            return graphics.MeasureString(text, font, int.MaxValue, stringFormat).Width;
        }

        /// <summary>
        /// The PaintLineBackground overloads each fill in default arguments (no emphasis, no brush
        /// overrides, no transition) and forward to the array-based overload.
        /// </summary>
        public static void PaintLineBackground(Graphics graphics, Rectangle lineRect)
        {
            int leftPixel = 0;
            PaintLineBackground(graphics, lineRect, leftPixel);
        }
        public static void PaintLineBackground(Graphics graphics, Rectangle lineRect, int leftPixel)
        {
            LineEmphasis lineEmphasis = LineEmphasis.Normal;
            int emphasisStartPos = 0;
            int emphasisEndPos = 0;
            PaintLineBackground(graphics, lineRect, leftPixel, lineEmphasis, emphasisStartPos, emphasisEndPos);
        }
        public static void PaintLineBackground(Graphics graphics, Rectangle lineRect, int leftPixel, LineEmphasis lineEmphasis, int emphasisStartPos, int emphasisEndPos)
        {
            Brush lowContrastBrush = null;
            Brush emphasisBrush = null;
            PaintLineBackground(graphics, lineRect, leftPixel, lineEmphasis, emphasisStartPos, emphasisEndPos, lowContrastBrush, emphasisBrush);
        }
        public static void PaintLineBackground(Graphics graphics, Rectangle lineRect, int leftPixel, LineEmphasis lineEmphasis, int emphasisStartPos, int emphasisEndPos, Brush lowContrastBrush, Brush emphasisBrush)
        {
            bool isTransitioning = false;
            int transitionOpacity = 0;
            PaintLineBackground(graphics, lineRect, leftPixel, lineEmphasis, emphasisStartPos, emphasisEndPos, lowContrastBrush, emphasisBrush, isTransitioning, transitionOpacity);
        }
        public static void PaintLineBackground(Graphics graphics, Rectangle lineRect, int leftPixel, LineEmphasis lineEmphasis, int emphasisStartPos, int emphasisEndPos, bool isTransitioning, int transitionOpacity)
        {
            Brush emphasisBrush = null;
            Brush lowContrastBrush = null;
            PaintLineBackground(graphics, lineRect, leftPixel, lineEmphasis, emphasisStartPos, emphasisEndPos, emphasisBrush, lowContrastBrush, isTransitioning, transitionOpacity);
        }
        /// <summary>
        /// Wraps the single emphasis span into one-element arrays.
        /// </summary>
        public static void PaintLineBackground(Graphics graphics, Rectangle lineRect, int leftPixel, LineEmphasis lineEmphasis, int emphasisStartPos, int emphasisEndPos, Brush decreaseEmphasisBrush, Brush emphasisBrush, bool isTransitioning, int transitionOpacity)
        {

            PaintLineBackground(graphics, lineRect, leftPixel, lineEmphasis, new int[] { emphasisStartPos }, new int[] { emphasisEndPos }, decreaseEmphasisBrush, emphasisBrush, isTransitioning, transitionOpacity);
        }
        /// <summary>
        /// Start and end positions are pixel offsets from lineRect.Left. Normal fills the whole
        /// line with the default brush, or with emphasisBrush when one is supplied. Mixed paints
        /// each span as decreased, increased and decreased. Any other emphasis fills the whole line
        /// with the decreased brush.
        /// </summary>
        public static void PaintLineBackground(Graphics graphics, Rectangle lineRect, int leftPixel, LineEmphasis lineEmphasis, int[] emphasisStartPos, int[] emphasisEndPos, Brush decreaseEmphasisBrush, Brush emphasisBrush, bool isTransitioning, int transitionOpacity)
        {
            if (lineEmphasis == LineEmphasis.Normal)
            {
                graphics.FillRectangle(GetDefaultBackBrush(emphasisBrush, isTransitioning, transitionOpacity), lineRect);
                return;
            }

            if (lineEmphasis == LineEmphasis.Mixed)
            {
                Rectangle zeroRect = lineRect;

                // Extra entries in the longer array are ignored.
                int count = Math.Min(emphasisStartPos.Length, emphasisEndPos.Length);
                for(int index = 0; index < count; index++)
                {
                    PaintLeftBackground(graphics, decreaseEmphasisBrush, zeroRect, leftPixel, emphasisStartPos[index], isTransitioning, transitionOpacity);
                    PaintRightBackground(graphics, decreaseEmphasisBrush, zeroRect, leftPixel, emphasisEndPos[index], isTransitioning, transitionOpacity);
                    float fillWidth = (emphasisEndPos[index] - emphasisStartPos[index]);
                    float leftEdge = lineRect.Left + emphasisStartPos[index];
                    float topEdge = lineRect.Top;

                    // Each span's increased fill is drawn after its decreased fills, so where they
                    // overlap the increased fill is what remains visible.
                    PaintMiddleBackground(graphics, emphasisBrush, leftEdge, topEdge, fillWidth, zeroRect.Height, isTransitioning, transitionOpacity);
                    // The rectangle is rebuilt starting at this span's end offset. The next span's
                    // left and right fills are positioned from it rather than from lineRect.Left.
                    zeroRect = new Rectangle(emphasisEndPos[index], zeroRect.Top, lineRect.Width - emphasisEndPos[index], lineRect.Height);
                }
            }
            else
            {
                graphics.FillRectangle(GetDecreasedEmphasisBackBrush(decreaseEmphasisBrush, isTransitioning, transitionOpacity), lineRect);
            }
        }

        /// <summary>
        /// When no language service is available, the whole line is drawn as a single string in the
        /// system window text color, clipped to rect.
        /// </summary>
        public static void PaintForeground(Graphics graphics, Rectangle rect, string lineText, string languageID)
        {
            if (ParserServices.HasLanguageService)
            {
                ILanguageService languageService = ParserServices.LanguageService;
                TokenCollection tokens = languageService.GetTokens(lineText, languageID);
                PaintForegroundTokens(graphics, rect, tokens, lineText, languageID);
            }
            else
            {
                graphics.DrawString(lineText, EditorFont, SystemBrushes.WindowText, rect);
            }
        }

        public static void PaintForegroundTokens(Graphics graphics, Rectangle rect, TokenCollection tokens, string lineText, string languageID)
        {
            PaintForegroundTokens(graphics, rect, tokens, lineText, languageID, EditorFont, EditorBoldFont);
        }


        /// <summary>
        /// Validates the painter and measures the space width once, using the font of the first
        /// call that needs it. That width is reused until the font is reloaded.
        /// </summary>
        public static void PaintForegroundTokens(
            Graphics graphics,
            Rectangle rect,
            TokenCollection tokens,
            string lineText,
            string languageID, System.Drawing.Font font,
            System.Drawing.Font boldFont)
        {
            Validate();

            if (_EditorSpaceWidth == -1)
            {
                if (graphics != null)
                    _EditorSpaceWidth = (int)GetTextWidth(graphics, " ", font, _TabbedFormat);
                else
                    _EditorSpaceWidth = 8;
            }

            PaintForegroundTokens(graphics, rect, tokens, lineText, languageID, font, boldFont, _EditorSpaceWidth);
        }

        public static void PaintForegroundTokens(Graphics graphics, Rectangle rect, TokenCollection tokens, string lineText, string languageID, System.Drawing.Font font, System.Drawing.Font boldFont, float spaceWidth)
        {
            // Tab stops are spaced at tab size × space width. For example, 4 columns × 7 pixels
            // put the stops every 28 pixels.
            float tabSize = GetTabSize(languageID) * spaceWidth;
            _TabbedFormat.SetTabStops(0, new Single[] { tabSize });
            PaintForegroundTokens(graphics, rect, tokens, lineText, languageID, font, boldFont, spaceWidth, false, 0, _TabbedFormat, null);
        }

        public static void PaintForegroundTokens(Graphics graphics, Rectangle rect, TokenCollection tokens, string lineText, string languageID, System.Drawing.Font font, System.Drawing.Font boldFont, float spaceWidth, bool isTransitioning, int transitionOpacity, StringFormat stringFormat, EmphasisCallback emphasisCallback)
        {
            PaintForegroundTokens(graphics, rect, tokens, lineText, languageID, font, boldFont, spaceWidth, isTransitioning, transitionOpacity, stringFormat,int.MinValue, int.MinValue, emphasisCallback);
        }

        /// <summary>
        /// Lays the line out left to right from rect's origin. Null tokens paint the whole line as
        /// plain text, without measuring leading whitespace. Otherwise x starts after the measured
        /// leading whitespace. Each token then adds its column gap and its drawn width.
        /// </summary>
        public static void PaintForegroundTokens(Graphics graphics, Rectangle rect, TokenCollection tokens, string lineText, string languageID, System.Drawing.Font font, System.Drawing.Font boldFont, float spaceWidth, bool isTransitioning, int transitionOpacity, StringFormat stringFormat, int emphasisStartX, int emphasisEndX, EmphasisCallback emphasisCallback)
        {

            float xPos = rect.X;
            float yPos = rect.Y;


            if (tokens == null)
            {
                EmphasisCallbackArgs args = new EmphasisCallbackArgs(CodeEmphasis.Normal)
                {
                    Graphics = graphics,
                    Bounds = rect,
                    EmphasisStartX = emphasisStartX,
                    EmphasisEndX = emphasisEndX
                };
                PaintTextSegment(args, lineText, GetTextPalette(SyntaxPainter.STR_PlainText), font, boldFont, xPos, yPos, rect.Height, isTransitioning, transitionOpacity, stringFormat);
                return;
            }

            string leadingWhiteSpace = StringUtils.GetLeadingWhiteSpace(lineText);
            // Leading whitespace is measured with _TabbedFormat so that tabs expand to the tab
            // stops set just before.
            xPos += GetTextWidth(graphics, leadingWhiteSpace, font, _TabbedFormat);

            // int.MaxValue suppresses a gap before the first token, because its indentation was
            // already measured above.
            int lastPos = int.MaxValue;
            CodeEmphasis codeEmphasis = CodeEmphasis.Normal;

            int lineLength = lineText.Length;
            foreach (Token token in tokens)
            {
                int start = token.Column - 1;
                // Tokens starting or ending past the line text are skipped, which keeps Substring
                // within range.
                if ((start >= lineLength) || (start + token.Length > lineLength))
                    continue;

                string text;
                if (token.Length == 0)
                {
                    int length = token.EndColumn - token.Column;
                    if (length < 0)
                        continue;
                    if (start + length > lineLength)
                        length = lineLength - start;
                    text = lineText.Substring(start, length);
                }
                else
                    text = lineText.Substring(start, token.Length);

                // For example, a previous token at column 5 with length 3 sets lastPos to 8. A
                // next token at column 10 then adds 2 × spaceWidth.
                int leadingSpaces = token.Column - lastPos;
                if (leadingSpaces > 0)
                    xPos += spaceWidth * leadingSpaces;

                // The args carry the emphasis returned by the callback for the previous token,
                // which is Normal for the first token. The value returned now is only used when
                // building the next token's args.
                EmphasisCallbackArgs args = new EmphasisCallbackArgs(codeEmphasis)
                {
                    Graphics = graphics,
                    Bounds = rect,
                    StartColumn = token.Column,
                    EndColumn = token.EndColumn,
                    EmphasisStartX = emphasisStartX,
                    EmphasisEndX = emphasisEndX
                };

                if (emphasisCallback != null)
                    codeEmphasis = emphasisCallback(args);
                else
                    codeEmphasis = CodeEmphasis.Normal;

                TextPalette textPalette = GetTextPalette(token, languageID);
                float textWidth = PaintTextSegment(args, text, textPalette, font, boldFont, xPos, yPos, rect.Height, isTransitioning, transitionOpacity, stringFormat);
                // Records the column just after this token, for the next token's gap calculation.
                lastPos = token.Column + token.Length;
                xPos += textWidth;
            }
        }

        /// <summary>
        /// The ref opacity lets the caller track which opacity the cached transition pen was built
        /// for, so a new pen is created only when the opacity changes.
        /// </summary>
        public static void HorizontalLine(Graphics graphics, float yPos, float left, float right, bool isTransitioning, int transitionOpacity, ref int lastTransitionOpacity)
        {
            graphics.DrawLine(GetBorderPen(isTransitioning, transitionOpacity, ref lastTransitionOpacity), left, yPos, right, yPos);
        }

        public static void VerticalLine(Graphics graphics, float xPos, float top, float bottom, bool isTransitioning, int transitionOpacity, ref int lastTransitionOpacity)
        {
            graphics.DrawLine(GetBorderPen(isTransitioning, transitionOpacity, ref lastTransitionOpacity), xPos, top, xPos, bottom);

        }

        public static Pen GetBorderPen()
        {
            bool isTransitioning = false;
            int transitionOpacity = 0;
            int lastTransitionOpacity = 0;
            return GetBorderPen(isTransitioning, transitionOpacity, ref lastTransitionOpacity);
        }

        /// <summary>
        /// The border color is derived from the editor background, or from the system window color
        /// before initialization. The returned pen is cached and shared, so callers must not
        /// dispose it.
        /// </summary>
        public static Pen GetBorderPen(bool isTransitioning, int transitionOpacity, ref int lastTransitionOpacity)
        {
            Color editorBackground;
            if (CodeRush.Initialized)
                editorBackground = CodeRush.VSSettings.BackgroundColor;
            else
                editorBackground = SystemColors.Window;


            if (isTransitioning)
            {
                // The transition pen is recreated, after disposing the old one, when it is missing
                // or when the opacity changed. For example, moving from 64 to 128 builds a new pen
                // and sets lastTransitionOpacity to 128.
                if (_TransitionBorderPen == null || (transitionOpacity != lastTransitionOpacity))
                {
                    if (_TransitionBorderPen != null)
                        _TransitionBorderPen.Dispose();
                    lastTransitionOpacity = transitionOpacity;
                    _TransitionBorderPen = new Pen(CodeEmphasisSettings.Instance.GetBorderColor(editorBackground, transitionOpacity));
                }

                return _TransitionBorderPen;
            }
            else
            {
                // The non-transition pen is built at full opacity, 255, and kept until
                // ResetSettings or InvalidatePens clears it.
                if (_BorderPen == null)
                    _BorderPen = new Pen(CodeEmphasisSettings.Instance.GetBorderColor(editorBackground, 255));
                return _BorderPen;
            }

        }

        public static Brush GetDefaultBackBrush(bool transitioning, int transitionOpacity)
        {
            Brush overrideBrush = null;
            return GetDefaultBackBrush(overrideBrush, transitioning, transitionOpacity);

        }

        /// <summary>
        /// A non-null override brush is returned unchanged, ignoring the transition state.
        /// Otherwise the shared default background brush is used, transparent during a transition.
        /// </summary>
        public static Brush GetDefaultBackBrush(Brush overrideBrush, bool transitioning, int transitionOpacity)
        {
            if (overrideBrush != null)
                return overrideBrush;

            if (transitioning)
                return TextPalette.DefaultBackBrush.GetTransparentBrush(transitionOpacity);
            else
                return TextPalette.DefaultBackBrush.GetOpaqueBrush();

        }

        public static Brush GetDecreasedEmphasisBackBrush(bool isTransitioning, int transitionOpacity)
        {
            Brush overrideBrush = null;
            return GetDecreasedEmphasisBackBrush(overrideBrush, isTransitioning, transitionOpacity);
        }

        /// <summary>
        /// Same override rule as GetDefaultBackBrush, but the fallback is the decreased-emphasis
        /// variant of the default background.
        /// </summary>
        public static Brush GetDecreasedEmphasisBackBrush(Brush overrideBrush, bool isTransitioning, int transitionOpacity)
        {

            if (overrideBrush != null)
                return overrideBrush;

            if (isTransitioning)
                return TextPalette.DefaultBackBrush.GetDecreasedEmphasisBrush(TextLayer.Background).GetTransparentBrush(transitionOpacity);
            else
                return TextPalette.DefaultBackBrush.GetDecreasedEmphasisBrush(TextLayer.Background).GetOpaqueBrush();
        }

        public static Brush GetIncreasedEmphasisBackBrush(bool isTransitioning, int transitionOpacity)
        {
            Brush overrideBrush = null;
            return GetIncreasedEmphasisBackBrush(overrideBrush, isTransitioning, transitionOpacity);
        }

        /// <summary>
        /// Same override rule, with the increased-emphasis variant of the default background as the
        /// fallback.
        /// </summary>
        public static Brush GetIncreasedEmphasisBackBrush(Brush overrideBrush, bool isTransitioning, int transitionOpacity)
        {
            if (overrideBrush != null)
                return overrideBrush;

            if (isTransitioning)
                return TextPalette.DefaultBackBrush.GetIncreasedEmphasisBrush(TextLayer.Background).GetTransparentBrush(transitionOpacity);
            else
                return TextPalette.DefaultBackBrush.GetIncreasedEmphasisBrush(TextLayer.Background).GetOpaqueBrush();
        }

        /// <summary>
        /// Maps a category name to its font and color setting, returning null for unknown names.
        /// XML doc tags and XML tags share one setting.
        /// </summary>
        private static IFontAndColorSetting GetFontAndColorSetting(string highlightCategory)
        {
            if (highlightCategory == SyntaxPainter.STR_Keyword)
                return SyntaxPainterFontAndColorProvider.Keyword;
            else if (highlightCategory == SyntaxPainter.STR_Identifier)
            {
                IFontAndColorSetting identifierSetting = SyntaxPainterFontAndColorProvider.Identifier;
                // An identifier color whose foreground equals its background would make the text
                // invisible, so the plain-text setting is used instead.
                if (identifierSetting.ForegroundColor == identifierSetting.BackgroundColor)
                    identifierSetting = SyntaxPainterFontAndColorProvider.PlainText;
                return identifierSetting;
            }
            else if (highlightCategory == SyntaxPainter.STR_PreprocessorKeyword)
                return SyntaxPainterFontAndColorProvider.PreprocessorKeyword;
            else if (highlightCategory == SyntaxPainter.STR_Operator)
                return SyntaxPainterFontAndColorProvider.Operator;
            else if (highlightCategory == SyntaxPainter.STR_String)
                return SyntaxPainterFontAndColorProvider.String;
            else if (highlightCategory == SyntaxPainter.STR_Number)
                return SyntaxPainterFontAndColorProvider.Number;
            else if (highlightCategory == SyntaxPainter.STR_Comment)
                return SyntaxPainterFontAndColorProvider.Comment;
            else if (highlightCategory == SyntaxPainter.STR_XMLDocComment)
                return SyntaxPainterFontAndColorProvider.XMLDocComment;
            else if (highlightCategory == SyntaxPainter.STR_XMLDocTag ||
                     highlightCategory == SyntaxPainter.STR_XMLTag)
                return SyntaxPainterFontAndColorProvider.XMLTag;

            else if (highlightCategory == SyntaxPainter.STR_HTMLElementName)
                return SyntaxPainterFontAndColorProvider.HTMLElementName;
            else if (highlightCategory == SyntaxPainter.STR_HTMLTagDelimiter)
                return SyntaxPainterFontAndColorProvider.HTMLTagDelimiter;
            else if (highlightCategory == SyntaxPainter.STR_HTMLAttributeName)
                return SyntaxPainterFontAndColorProvider.HTMLAttributeName;
            else if (highlightCategory == SyntaxPainter.STR_HTMLAttributeValue)
                return SyntaxPainterFontAndColorProvider.HTMLAttributeValue;
            else if (highlightCategory == SyntaxPainter.STR_HTMLString)
                return SyntaxPainterFontAndColorProvider.HTMLString;
            else if (highlightCategory == SyntaxPainter.STR_HTMLComment)
                return SyntaxPainterFontAndColorProvider.HTMLComment;
            else if (highlightCategory == SyntaxPainter.STR_HTMLServerSideScript)
                return SyntaxPainterFontAndColorProvider.HTMLServerSideScript;
            else if (highlightCategory == SyntaxPainter.STR_HTMLOperator)
                return SyntaxPainterFontAndColorProvider.HTMLOperator;
            else if (highlightCategory == SyntaxPainter.STR_HTMLEntity)
                return SyntaxPainterFontAndColorProvider.HTMLEntity;

            else if (highlightCategory == SyntaxPainter.STR_UserTypes)
                return SyntaxPainterFontAndColorProvider.UserTypes;
            else if (highlightCategory == SyntaxPainter.STR_UserTypesDelegates)
                return SyntaxPainterFontAndColorProvider.UserTypesDelegates;
            else if (highlightCategory == SyntaxPainter.STR_UserTypesInterfaces)
                return SyntaxPainterFontAndColorProvider.UserTypesInterfaces;
            else if (highlightCategory == SyntaxPainter.STR_UserTypesEnums)
                return SyntaxPainterFontAndColorProvider.UserTypesEnums;
            else if (highlightCategory == SyntaxPainter.STR_UserTypesValueTypes)
                return SyntaxPainterFontAndColorProvider.UserTypesValueTypes;

            else if (highlightCategory == SyntaxPainter.STR_CSSSelector)
                return SyntaxPainterFontAndColorProvider.CSSSelector;
            else if (highlightCategory == SyntaxPainter.STR_CSSPropertyName)
                return SyntaxPainterFontAndColorProvider.CSSPropertyName;
            else if (highlightCategory == SyntaxPainter.STR_CSSPropertyValue)
                return SyntaxPainterFontAndColorProvider.CSSPropertyValue;
            else if (highlightCategory == SyntaxPainter.STR_CSSStringValue)
                return SyntaxPainterFontAndColorProvider.CSSStringValue;
            else if (highlightCategory == SyntaxPainter.STR_CSSComment)
                return SyntaxPainterFontAndColorProvider.CSSComment;
            else if (highlightCategory == SyntaxPainter.STR_CSSKeyword)
                return SyntaxPainterFontAndColorProvider.CSSKeyword;

            return null;
        }

        /// <summary>
        /// Known categories get a newly built palette on every call. Caching happens only in the
        /// token overload. Unknown categories reuse the cached Plain Text palette if one exists.
        /// </summary>
        public static TextPalette GetTextPalette(string highlightCategory)
        {

            IFontAndColorSetting setting = GetFontAndColorSetting(highlightCategory);
            if (setting != null)
            {
                return new TextPalette(setting, _UseMonoColoredBackgroundPainting);
            }
            Validate();
            if (_TextPalettes.ContainsKey(SyntaxPainter.STR_PlainText))
                return (TextPalette)_TextPalettes[SyntaxPainter.STR_PlainText];
            else
                return new TextPalette(SyntaxPainterFontAndColorProvider.PlainText);


        }

        /// <summary>
        /// Looks up the token's category in the cache and builds and stores the palette on a miss.
        /// Later lookups for the same category then reuse that palette object.
        /// </summary>
        public static TextPalette GetTextPalette(Token token, string languageID)
        {
            Validate();
            string tokenCategory = GetTokenCategory(token, languageID);
            if (_TextPalettes.ContainsKey(tokenCategory))
                return (TextPalette)_TextPalettes[tokenCategory];
            else
            {
                TextPalette palette = GetTextPalette(tokenCategory);
                // Guards the Add, since Hashtable.Add throws on a duplicate key.
                if (!_TextPalettes.Contains(tokenCategory))
                    _TextPalettes.Add(tokenCategory, palette);
                return palette;
            }
        }

        public static string GetTokenCategory(Token token, string languageID)
        {
            // Without a language service, every token is categorised as plain text.
            if (!ParserServices.HasLanguageService)
                return SyntaxPainter.STR_PlainText;

            ILanguageService languageService = ParserServices.LanguageService;
            return languageService.GetTokenCategory(token, languageID);
        }
        #endregion



        #region Public Static Properties
        /// <summary>
        /// Validates first, then loads the font lazily if ResetSettings has not yet set it.
        /// </summary>
        public static System.Drawing.Font EditorFont
        {
            get
            {
                Validate();
                if (_EditorFont == null)
                    SetFontFromEditor();
                return _EditorFont;
            }
        }

        /// <summary>
        /// Goes through the same validation and lazy loading as EditorFont. This may return the
        /// regular font object when no bold variant could be created.
        /// </summary>
        public static System.Drawing.Font EditorBoldFont
        {
            get
            {
                Validate();
                if (_EditorBoldFont == null)
                    SetFontFromEditor();
                return _EditorBoldFont;
            }
        }

        /// <summary>
        /// Exposes the shared instance. Its tab stops are whatever the last PaintForegroundTokens
        /// call set.
        /// </summary>
        public static StringFormat TabbedFormat
        {
            get { return _TabbedFormat; }
        }

        /// <summary>
        /// The page name is compared against the pages listed in OptionsChangedEventArgs and used
        /// as the storage path.
        /// </summary>
        public static string OptionsPageFullName
        {
            get
            {
                return Path.Combine(STR_Core, STR_SyntaxPainting);
            }
        }
        #endregion

    }
}
