/*
 * Provides three helpers for a suggestion feature: a borderless hint window, a splitter for the
 * text around the caret, and a settings holder. The window keeps its text and image index in its
 * own fields. The Text and ImageIndex setters only store values, so a caller must then call Update
 * to resize the window and, if asked, repaint it; Paint draws from those same fields.
 * IntellassistMatch asks the caret for the text on either side, then cuts it into Left, Right and
 * FarLeft pieces. IntellassistSettings loads each value from an older Preferences key when one
 * exists and otherwise from its own section; it always stores into its own sections.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;

namespace BelvaVo {
    /// <summary>
    /// Borderless popup that shows one line of hint text in tooltip colors, with an optional
    /// source-model image drawn before the text.
    /// </summary>
    public class IntellassistHintWindow : BillboardWindow
	{
		/// <summary>
		/// Designer container released in Dispose; the shown code never assigns it, so the null
		/// check there matters.
		/// </summary>
		private System.ComponentModel.IContainer components;
        /// <summary>
        /// Backing text for the hiding Text property; the Text setter turns null into empty, so
        /// this field is never null.
        /// </summary>
        private string _Text = string.Empty;
        /// <summary>
        /// -1 means no image; the ImageIndex setter folds every negative value into -1, so a check
        /// for &gt;= 0 is enough to decide whether an image is drawn.
        /// </summary>
        private int _ImageIndex = -1;

		public IntellassistHintWindow() 
		{
			InitializeComponent();
		}

		/// <summary>
		/// Releases the designer container only on an explicit dispose, not from the finalizer
		/// path, then lets the base window clean up.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null) 
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Sets a starting size of 100x5 with no border. The real size is set later by Update(bool)
		/// from the measured text. The Text assignment here goes through this class's Text
		/// property, so it sets the hint field rather than the window caption.
		/// </summary>
		private void InitializeComponent()
		{
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(100, 5);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Size = new System.Drawing.Size(100, 5);
			this.Name = "IntellassistHintWindow";
			this.Text = "";
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.IntellassistHintWindow_Paint);
		}
		
		/// <summary>
		/// Paints in three steps: the background, then a one-pixel border, then the optional image
		/// and the text, all from a 2,2 inset.
		/// </summary>
		private void IntellassistHintWindow_Paint(object sender, PaintEventArgs e) {			
			int xPosition, yPosition;

			using (Brush infoBackgroundBrush = new SolidBrush(SystemColors.Info)) {
				// Fills the whole client area, so nothing left over from an earlier, larger hint
				// shows through.
				e.Graphics.FillRectangle(infoBackgroundBrush, 0, 0, this.Width, this.Height);
			}
			// The border color is a blend of the info text color and the info background color
			// with a weight of 25, so it is softer than the text.
			using (Pen borderPen = new Pen(CodeRush.Color.Blend(SystemColors.InfoText, SystemColors.Info, 25))) {
				// Width-1 and Height-1 keep the right and bottom edges of the border inside the
				// window; using the full size would draw them one pixel outside.
				e.Graphics.DrawRectangle(borderPen, 0, 0, this.Width-1, this.Height-1);
			}

			xPosition = 2;
			yPosition = 2;

			if (_ImageIndex >= 0) {
				CodeRush.Resources.SourceModelImages.Draw(e.Graphics, xPosition, yPosition, _ImageIndex);
				// Moves the text 18 pixels right so it starts after the image. Update reserves 20
				// pixels of width for the image, so the text still fits.
				xPosition += 18;
			}
			using (Brush infoTextBrush = new SolidBrush(SystemColors.InfoText)) {
				e.Graphics.DrawString(_Text, this.Font, infoTextBrush, xPosition, yPosition);
			}
		}

        /// <summary>
        /// A null suggestion is ignored, leaving the current text, image and size as they are.
        /// </summary>
        public void Update(IntellassistSuggestion suggestion, bool invalidate) {
            if (suggestion == null)
                return;

            Update(suggestion.Hint, suggestion.ImageIndex, invalidate);
        }

        /// <summary>
        /// Assigns through the properties so null text becomes empty and a negative index becomes
        /// -1 before the size is worked out.
        /// </summary>
        public void Update(string text, int imageIndex, bool invalidate) {
            this.Text = text;
            this.ImageIndex = imageIndex;
            Update(invalidate);
        }

        /// <summary>
        /// Text-only overload; passing -1 clears any image left over from an earlier suggestion.
        /// </summary>
        public void Update(string text, bool invalidate) {
            Update(text, -1, invalidate);
        }

		/// <summary>
		/// Resizes the window to fit _Text, then repaints only when invalidate is true. When the
		/// text is empty it returns at once: the window keeps its previous size and no repaint is
		/// requested, even if invalidate is true.
		/// </summary>
		public void Update(bool invalidate) {
			if (_Text == string.Empty)
				return;

			using (Graphics g = this.CreateGraphics()) {
				// Measures the text inside a 640x480 box, so a very long hint is limited by that
				// box rather than by the screen.
				RectangleF r = CodeRush.Graphics.StringRectF(g, _Text, this.Font, new System.Drawing.Rectangle(0,0, 640, 480), StringFormat.GenericDefault);
				int horzPadding = 6;
				int imageOffset = 0;
                if (_ImageIndex >= 0) {
                    imageOffset = 20;
                }
                // Width is the text width plus 6, plus 20 when an image is shown; height is the
                // text height plus 6. For example, text measured at 80.7 x 13.2 with an image
                // gives (int)80.7 + 6 + 20 = 106 wide and (int)13.2 + 6 = 19 high.
                this.Size = new System.Drawing.Size((int)r.Width + horzPadding + imageOffset, (int)r.Height + 6);
			}
			if (invalidate)
				this.Invalidate();
		}

		/// <summary>
		/// Hides the window's own Text. Values stored here live only in _Text and are what Paint
		/// draws; the window caption is not touched. Setting a value does not resize or repaint the
		/// window.
		/// </summary>
		public string Text {
			get {
				return _Text;
			}
			set {
				if (value == null) {
					value = string.Empty;
				}
				if (_Text == value) {
					return;
				}
				_Text = value;
			}
		}

		/// <summary>
		/// Image to draw from the CodeRush source-model image list. Like Text, setting it has no
		/// visible effect until Update is called.
		/// </summary>
		public int ImageIndex {
			get {
				return _ImageIndex;
			}
			set {
				if (value < 0) {
					value = -1;
				}
				if (_ImageIndex == value) {
					return;
				}
				_ImageIndex = value;
			}
		}
	}

    /// <summary>
    /// Holds the identifier fragments on both sides of the caret. Left, Right and FarLeft stay null
    /// until Calculate or the internal setters assign them.
    /// </summary>
    public class IntellassistMatch {		
		/// <summary>
		/// Inclusive on both ends, so InRange('a', 'a', 'z') is true.
		/// </summary>
		public bool InRange(char testChar, char lowChar, char highChar) {
			return ((testChar >= lowChar) && (testChar <= highChar));
		}

		/// <summary>
		/// Letters, digits, the underscore and the listed Latin accented ranges all count as
		/// identifier characters; the member access operator does not.
		/// </summary>
		private bool IsIdentifierChar(char ch) {
			return char.IsLetterOrDigit(ch) || (ch == '_') || IsAccentedIdentifierChar(ch);
		}

		/// <summary>
		/// Throws for null text; an index outside the string fails in the string indexer.
		/// </summary>
		private bool IsIdentifierChar(string text, int index) {
			if (text == null) {
				throw new ArgumentNullException("text");
			}
			return IsIdentifierChar(text[index]);
		}

		/// <summary>
		/// The three ranges cover À to ö and ø to ə but leave out the gaps between them, which hold
		/// the multiplication and division signs.
		/// </summary>
		public bool IsAccentedIdentifierChar(char ch) {		
			return InRange(ch, 'À', 'Ö') || InRange(ch, 'Ø', 'ö') || InRange(ch, 'ø', 'ə');
		}

		private bool IsFarLeftChar(char ch) {
			// Compares a single character against the language's member access operator string, so
			// this only matches when that operator is exactly one character long.
			return IsIdentifierChar(ch) || (ch.ToString() == CodeRush.Language.MemberAccessOperator);
		}

		/// <summary>
		/// Decides whether the FarLeft scan may include the character at index. Inside a string,
		/// every character passes except an unescaped quote.
		/// </summary>
		private bool IsFarLeftChar(string text, bool insideString, int index) {
			if (text == null) {
				throw new ArgumentNullException("text");
			}
			// Outside strings, FarLeft also accepts the member access operator.
			if (insideString == false) {
				return IsFarLeftChar(text[index]);
			}
			// honor escape character
			if ((text[index] == '"') || (text[index] == '\'')) {
				// A quote at index 0 has no character before it, so it is treated as unescaped and
				// ends the scan. A quote directly after a backslash counts as text.
				if (index == 0 || text[index - 1] != '\\') {
					return false;
				}
			}
			return true;
		}

		string _Left = null;
		string _FarLeft = null;
		string _Right = null;

		/// <summary>
		/// Splits the text around the caret into three pieces. Left is the run of identifier
		/// characters ending at the caret, Right is the run starting at the caret, and FarLeft is
		/// the run before the first non-identifier character to the left of the caret. In code,
		/// FarLeft also runs over the member access operator, so it can capture a qualifier. Inside
		/// a string, FarLeft takes everything back to the nearest unescaped quote. For example,
		/// with left = "\"ab cd" inside a string, Left becomes "cd". The scan for FarLeft starts at
		/// the space (index 3), counts 3 characters and stops at the quote at index 0, so FarLeft
		/// is "ab ".
		/// </summary>
		public void Calculate() {
			string left;
			string farLeft = string.Empty;
			string right;
			
			// Reads the string state before taking the surrounding text; this flag picks which
			// FarLeft rule applies for the whole scan.
			bool insideString = CodeRush.Caret.InsideString;
			CodeRush.Caret.GetSurroundingText(out left, out right);

			// If there's no text there's nothing we can do
			if (left == null) {
				left = string.Empty;
			}
			if (right == null) {
				right = string.Empty;
			}

			// Walks left from the caret to the nearest non-identifier character. If there is none,
			// Left remains the whole left text and FarLeft stays empty.
			for (int index = left.Length - 1; index >= 0; index--) {
				if (IsIdentifierChar(left, index) == false) {
					// Got it.
					int charCount = 0;
					// For example, in code with left = "x = obj.fo", the outer loop stops at the
					// '.' at index 7. This scan counts '.', 'j', 'b', 'o' (4 characters) and stops
					// at the space at index 3, so FarLeft becomes "obj." and Left becomes "fo".
					for (int i = index; i >= 0; i-- ) {
						// The scan starts on the stop character itself; in code it is counted
						// when it is the member access operator.
						if (IsFarLeftChar(left, insideString, i)) {
							charCount++;
						}
						else {
							// FarLeft is set only here, when the scan finds a character it
							// rejects. If the run reaches the start of the left text with no such
							// character, FarLeft stays empty. For example, left = "obj.fo" gives
							// an empty FarLeft.
							farLeft = left.Substring(i + 1, charCount);
							break;
						}
					}
					// Left is cut to the identifier run after the stop character. This happens
					// after FarLeft is taken, because the FarLeft scan reads the full left text.
					left = left.Substring(index + 1);
					break;
				}
			}

			// Keeps the identifier run that starts at the caret. For example, right = "o(x)"
			// becomes "o"; if every character belongs to an identifier, the whole right text is
			// kept.
			for (int index = 0; index < right.Length; index++) {
				if (IsIdentifierChar(right, index) == false) {
					// Got it.
					right = right.Substring(0, index);
					break;
				}
			}

			// All three fields are assigned together at the end, so a reader never sees Left from
			// one caret position and Right from another.
			_Left = left;
			_Right = right;
			_FarLeft = farLeft;
		}

		/// <summary>
		/// Let other code in the assembly supply the pieces directly, without reading the caret; no
		/// normalization is applied, so null can be stored.
		/// </summary>
		internal void SetLeft(string left) { _Left = left; }
		internal void SetRight(string right) { _Right = right; }
		internal void SetFarLeft(string farLeft) { _FarLeft = farLeft; }

		public string Left { get { return _Left; } }
		public string Right { get { return _Right; } }
		public string FarLeft { get { return _FarLeft; } }
	}

    /// <summary>
    /// Holds the per-language suggestion settings. Load reads them, Store writes them, and
    /// SetToDefaults resets them without touching storage.
    /// </summary>
    public class IntellassistSettings {
        public const string STR_Intellassist = "Intellassist";

        /// <summary>
        /// Older section that Load checks first for each value. Store writes only
        /// IgnoreCountToShowPicker back into it.
        /// </summary>
        private const string SECTION_Preferences = "Preferences";

        private const string SECTION_General = "General";
        private const string SECTION_Activate = "Activate";
        private const string SECTION_Deactivate = "Deactivate";
        private const string SECTION_CaseSensitivity = "Case Sensitivity";
        private const string SECTION_SuggestionOrder = "Suggestion Order";

        private const string KEY_Enabled = "Enabled";
        /// <summary>
        /// Key names in Preferences differ from those in the newer sections. Some names repeat
        /// across sections, such as "Interval" for both Activate and Deactivate, and
        /// "ExactMatchesOnly" for both Preferences and Case Sensitivity; the section name tells
        /// them apart.
        /// </summary>
        private const string KEY_AutoCompleteInterval = "Delay";
        private const string KEY_MinWordLengthInCode = "MinWordLengthInCode";
        private const string KEY_MinWordLengthInComments = "MinWordLengthInComments";
        private const string KEY_MinWordLengthInStrings = "MinWordLengthInStrings";
        private const string KEY_ActivateInterval = "Interval";
        private const string KEY_ActivateLengthInCode = "LengthInCode";
        private const string KEY_ActivateLengthInComments = "LengthInComments";
        private const string KEY_ActivateLengthInStrings = "LengthInStrings";
        private const string KEY_AllowCancel = "AllowCancel";
        private const string KEY_CancelDelay = "CancelDelay";
        private const string KEY_CancelWhenSuggestionsIgnored = "CancelWhenSuggestionsIgnored";
        private const string KEY_IgnoreCountToCancelIntellassist = "IgnoreCountToCancelIntellassist";
        private const string KEY_DeactivateByTime = "ByTime";
        private const string KEY_DeactivateInterval = "Interval";
        private const string KEY_DeactivateOnIgnore = "OnIgnore";
        private const string KEY_DeactivateIgnoreCount = "IgnoreCount";
        private const string KEY_CaseSensitive = "ExactMatchesOnly";
        private const string KEY_CaseSensitiveWhenUppercaseCharactersAppear = "ExactMatchesWhenUppercaseCharactersAppear";
        private const string KEY_HighlightColor = "HighlightColor";
        private const string KEY_ExactMatchesOnly = "ExactMatchesOnly";
        private const string KEY_ExactMatchesOnlyWhenUppercaseCharsExist = "ExactMatchesOnlyWhenUppercaseCharsExist";
        private const string KEY_InexactMatchHighlightColor = "InexactMatchHighlightColor";
        private const string KEY_IgnoreCountToShowPicker = "IgnoreCountToShowPicker";
        private const string KEY_SortAlpha = "SortAlpha";
        private const string KEY_RecentFirst = "RecentTop";
        private const string KEY_SortOrder = "SortOrder";
        private const string KEY_SortRecentFirst = "RecentFirst";

        // Defaults
        public static readonly bool DEFAULT_Enabled = true;
        /// <summary>
        /// Defaults for the older Preferences keys. Each one goes with a matching default for the
        /// newer key below, and most pairs hold the same value.
        /// </summary>
        public static readonly int DEFAULT_AutoCompleteInterval = 100;
        public static readonly int DEFAULT_MinWordLengthInCode = 2;
        public static readonly int DEFAULT_MinWordLengthInComments = 4;
        public static readonly int DEFAULT_MinWordLengthInStrings = 6;
        
        public static readonly int DEFAULT_ActivateInterval = 100;
        public static readonly int DEFAULT_ActivateLengthInCode = 2;
        public static readonly int DEFAULT_ActivateLengthInComments = 4;
        public static readonly int DEFAULT_ActivateLengthInStrings = 6;
        public static readonly bool DEFAULT_AllowCancel = true;
        public static readonly int DEFAULT_CancelDelay = 2500;
        public static readonly bool DEFAULT_CancelWhenSuggestionsIgnored = true;
        public static readonly int DEFAULT_IgnoreCountToCancelIntellassist = 5;

        public static readonly bool DEFAULT_DeactivateByTime = true;
        public static readonly int DEFAULT_DeactivateInterval = 2500;
        public static readonly bool DEFAULT_DeactivateOnIgnore = true;
        public static readonly int DEFAULT_DeactivateIgnoreCount = 5;
        public static readonly bool DEFAULT_CaseSensitive = false;
        public static readonly bool DEFAULT_CaseSensitiveWhenUppercaseCharactersApper = true;
        public static readonly Color DEFAULT_HighlightColor = Color.Red;
        public static readonly bool DEFAULT_ExactMatchesOnly = false;
        public static readonly bool DEFAULT_ExactMatchesOnlyWhenUppercaseCharsExist = true;
        public static readonly Color DEFAULT_InexactMatchHighlightColor = Color.Red;
        public static readonly int DEFAULT_IgnoreCountToShowPicker = 0;
        public static readonly bool DEFAULT_SortAlpha = false;
        public static readonly bool DEFAULT_RecentFirst = true;
        /// <summary>
        /// Kept as the enum name string so it can serve both as the ReadString default and as input
        /// to Enum.Parse in SetToDefaults.
        /// </summary>
        public static readonly string DEFAULT_SortOrder = Enum.GetName(typeof(IntellassistOrder), IntellassistOrder.Provider);
        public static readonly bool DEFAULT_SortRecentFirst = true;

        private bool _Enabled;
        private int _ActivateInterval;
        private int _ActivateLengthInCode;
        private int _ActivateLengthInComments;
        private int _ActivateLengthInStrings;
        private bool _DeactivateByTime;
        private int _DeactivateInterval;
        private bool _DeactivateOnIgnore;
        private int _DeactivateIgnoreCount;
        private bool _ExactMatchesOnly;
        private bool _ExactMatchesOnlyWhenUppercaseCharsExist;
        private Color _InexactMatchHighlightColor;
        private IntellassistOrder _SortOrder;
        private bool _SortRecentFirst;
        private int _IgnoreCountToShowPicker;
        /// <summary>
        /// Each Read method follows the same rule: if the older Preferences key exists, its value
        /// wins; otherwise the newer section is read, using its default when that key is missing
        /// too.
        /// </summary>
        private void ReadActivateInterval(DecoupledStorage storage)
        {
            if (storage.ValueExists(SECTION_Preferences, KEY_AutoCompleteInterval))
                _ActivateInterval = storage.ReadInt32(SECTION_Preferences, KEY_AutoCompleteInterval, DEFAULT_AutoCompleteInterval);
            else
                _ActivateInterval = storage.ReadInt32(SECTION_Activate, KEY_ActivateInterval, DEFAULT_ActivateInterval);

        }

        private void ReadActivateLengthInCode(DecoupledStorage storage)
        {
            if (storage.ValueExists(SECTION_Preferences, KEY_MinWordLengthInCode))
                _ActivateLengthInCode = storage.ReadInt32(SECTION_Preferences, KEY_MinWordLengthInCode, DEFAULT_MinWordLengthInCode);
            else
                _ActivateLengthInCode = storage.ReadInt32(SECTION_Activate, KEY_ActivateLengthInCode, DEFAULT_ActivateLengthInCode);

        }

        private void ReadActivateLengthInComments(DecoupledStorage storage)
        {
            if (storage.ValueExists(SECTION_Preferences, KEY_MinWordLengthInComments))
                _ActivateLengthInComments = storage.ReadInt32(SECTION_Preferences, KEY_MinWordLengthInComments, DEFAULT_MinWordLengthInComments);
            else
                _ActivateLengthInComments = storage.ReadInt32(SECTION_Activate, KEY_ActivateLengthInComments, DEFAULT_ActivateLengthInComments);

        }

        private void ReadActivateLengthInStrings(DecoupledStorage storage)
        {
            if (storage.ValueExists(SECTION_Preferences, KEY_MinWordLengthInStrings))
                _ActivateLengthInStrings = storage.ReadInt32(SECTION_Preferences, KEY_MinWordLengthInStrings, DEFAULT_MinWordLengthInStrings);
            else
                _ActivateLengthInStrings = storage.ReadInt32(SECTION_Activate, KEY_ActivateLengthInStrings, DEFAULT_ActivateLengthInStrings);
        }

        /// <summary>
        /// Takes the older AllowCancel setting as the value for deactivating on a timer.
        /// </summary>
        private void ReadDeactivateByTime(DecoupledStorage storage)
        {
            if (storage.ValueExists(SECTION_Preferences, KEY_AllowCancel))
                _DeactivateByTime = storage.ReadBoolean(SECTION_Preferences, KEY_AllowCancel, DEFAULT_AllowCancel);
            else
                _DeactivateByTime = storage.ReadBoolean(SECTION_Deactivate, KEY_DeactivateByTime, DEFAULT_DeactivateByTime);

        }

        private void ReadDeactivateByInterval(DecoupledStorage storage)
        {
            if (storage.ValueExists(SECTION_Preferences, KEY_CancelDelay))
                _DeactivateInterval = storage.ReadInt32(SECTION_Preferences, KEY_CancelDelay, DEFAULT_CancelDelay);
            else
                _DeactivateInterval = storage.ReadInt32(SECTION_Deactivate, KEY_DeactivateInterval, DEFAULT_DeactivateInterval);

        }

        private void ReadDeactivateOnIgnore(DecoupledStorage storage)
        {
            if (storage.ValueExists(SECTION_Preferences, KEY_CancelWhenSuggestionsIgnored))
                _DeactivateOnIgnore = storage.ReadBoolean(SECTION_Preferences, KEY_CancelWhenSuggestionsIgnored, DEFAULT_CancelWhenSuggestionsIgnored);
            else
                _DeactivateOnIgnore = storage.ReadBoolean(SECTION_Deactivate, KEY_DeactivateOnIgnore, DEFAULT_DeactivateOnIgnore);

        }

        private void ReadDeactivateIgnoreCount(DecoupledStorage storage)
        {
            if (storage.ValueExists(SECTION_Preferences, KEY_IgnoreCountToCancelIntellassist))
                _DeactivateIgnoreCount = storage.ReadInt32(SECTION_Preferences, KEY_IgnoreCountToCancelIntellassist, DEFAULT_IgnoreCountToCancelIntellassist);
            else
                _DeactivateIgnoreCount = storage.ReadInt32(SECTION_Deactivate, KEY_DeactivateIgnoreCount, DEFAULT_DeactivateIgnoreCount);

        }

        private void ReadEnabled(DecoupledStorage storage)
        {
            if (storage.ValueExists(SECTION_Preferences, KEY_Enabled))
                _Enabled = storage.ReadBoolean(SECTION_Preferences, KEY_Enabled, DEFAULT_Enabled);
            else
                _Enabled = storage.ReadBoolean(SECTION_General, KEY_Enabled, DEFAULT_Enabled);

        }

        private void ReadExactMatchesOnly(DecoupledStorage storage)
        {
            if (storage.ValueExists(SECTION_Preferences, KEY_CaseSensitive))
                _ExactMatchesOnly = storage.ReadBoolean(SECTION_Preferences, KEY_CaseSensitive, DEFAULT_CaseSensitive);
            else
                _ExactMatchesOnly = storage.ReadBoolean(SECTION_CaseSensitivity, KEY_ExactMatchesOnly, DEFAULT_ExactMatchesOnly);

        }

        private void ReadExactMatchesOnlyWhenUppercaseCharsExist(DecoupledStorage storage)
        {
            if (storage.ValueExists(SECTION_Preferences, KEY_CaseSensitiveWhenUppercaseCharactersAppear))
                _ExactMatchesOnlyWhenUppercaseCharsExist = storage.ReadBoolean(SECTION_Preferences, KEY_CaseSensitiveWhenUppercaseCharactersAppear, DEFAULT_CaseSensitiveWhenUppercaseCharactersApper);
            else
                _ExactMatchesOnlyWhenUppercaseCharsExist = storage.ReadBoolean(SECTION_CaseSensitivity, KEY_ExactMatchesOnlyWhenUppercaseCharsExist, DEFAULT_ExactMatchesOnlyWhenUppercaseCharsExist);

        }

        private void ReadInexactMatchHighlightColor(DecoupledStorage storage)
        {
            if (storage.ValueExists(SECTION_Preferences, KEY_HighlightColor))
                _InexactMatchHighlightColor = storage.ReadColor(SECTION_Preferences, KEY_HighlightColor, DEFAULT_HighlightColor);
            else
                _InexactMatchHighlightColor = storage.ReadColor(SECTION_CaseSensitivity, KEY_InexactMatchHighlightColor, DEFAULT_InexactMatchHighlightColor);

        }

        /// <summary>
        /// The older setting is a yes/no flag: true maps to Alphabetical and false to Provider. The
        /// newer setting is an enum name parsed without regard to case. A stored name that matches
        /// no member makes Enum.Parse throw.
        /// </summary>
        private void ReadSortOrder(DecoupledStorage storage)
        {
            if (storage.ValueExists(SECTION_Preferences, KEY_SortAlpha))
            {
                bool sortAlpha = storage.ReadBoolean(SECTION_Preferences, KEY_SortAlpha, DEFAULT_SortAlpha);
                if (sortAlpha)
                    _SortOrder = IntellassistOrder.Alphabetical;
                else
                    _SortOrder = IntellassistOrder.Provider;
            }
            else
                _SortOrder = (IntellassistOrder)Enum.Parse(typeof(IntellassistOrder), 
                    storage.ReadString(SECTION_SuggestionOrder, KEY_SortOrder, DEFAULT_SortOrder), true);
        }

        private void ReadSortRecentFirst(DecoupledStorage storage)
        {
            if (storage.ValueExists(SECTION_Preferences, KEY_RecentFirst))
                _SortRecentFirst = storage.ReadBoolean(SECTION_Preferences, KEY_RecentFirst, DEFAULT_RecentFirst);
            else
                _SortRecentFirst = storage.ReadBoolean(SECTION_SuggestionOrder, KEY_SortRecentFirst, DEFAULT_SortRecentFirst);
        }

        /// <summary>
        /// A null language ID is treated as empty, the same ID that Load() without arguments uses.
        /// The Read calls do not depend on each other, so their order does not matter.
        /// </summary>
        public void Load(string languageID) {
            if (languageID == null) {
                languageID = string.Empty;
            }
            // The storage is disposed when the block ends, so the language ID set on it lasts only
            // for this load.
            using (DecoupledStorage storage = OptIntellassistSetup.Storage) {
                storage.LanguageID = languageID;
                ReadEnabled(storage);
                ReadActivateInterval(storage);
                ReadActivateLengthInCode(storage);
                ReadActivateLengthInComments(storage);
                ReadActivateLengthInStrings(storage);
                ReadDeactivateByTime(storage);
                ReadDeactivateByInterval(storage);
                ReadDeactivateOnIgnore(storage);
                ReadDeactivateIgnoreCount(storage);
                ReadExactMatchesOnly(storage);
                ReadExactMatchesOnlyWhenUppercaseCharsExist(storage);
                ReadInexactMatchHighlightColor(storage);
                ReadSortOrder(storage);
                ReadSortRecentFirst(storage);
                // Read from Preferences with no fallback; it is the only value that has no entry
                // in any newer section.
                _IgnoreCountToShowPicker = storage.ReadInt32(SECTION_Preferences, KEY_IgnoreCountToShowPicker, DEFAULT_IgnoreCountToShowPicker);
            }
        }

        public void Load() {
            Load(string.Empty);
        }

        /// <summary>
        /// Writes every field into the newer sections after calling Clear. The older Preferences
        /// keys that Load prefers are not written here, so if any remain in storage, a later Load
        /// returns them instead of these values.
        /// </summary>
        public void Store(string languageID) {
            if (languageID == null) {
                languageID = string.Empty;
            }
            using (DecoupledStorage storage = OptIntellassistSetup.Storage) {
                storage.LanguageID = languageID;
                storage.Clear();
                storage.WriteBoolean(SECTION_General, KEY_Enabled, _Enabled);
                storage.WriteInt32(SECTION_Activate, KEY_ActivateInterval, _ActivateInterval);
                storage.WriteInt32(SECTION_Activate, KEY_ActivateLengthInCode, _ActivateLengthInCode);
                storage.WriteInt32(SECTION_Activate, KEY_ActivateLengthInComments, _ActivateLengthInComments);
                storage.WriteInt32(SECTION_Activate, KEY_ActivateLengthInStrings, _ActivateLengthInStrings);
                storage.WriteBoolean(SECTION_Deactivate, KEY_DeactivateByTime, _DeactivateByTime);
                storage.WriteInt32(SECTION_Deactivate, KEY_DeactivateInterval, _DeactivateInterval);
                storage.WriteBoolean(SECTION_Deactivate, KEY_DeactivateOnIgnore, _DeactivateOnIgnore);
                storage.WriteInt32(SECTION_Deactivate, KEY_DeactivateIgnoreCount, _DeactivateIgnoreCount);
                storage.WriteBoolean(SECTION_CaseSensitivity, KEY_ExactMatchesOnly, _ExactMatchesOnly);
                storage.WriteBoolean(SECTION_CaseSensitivity, KEY_ExactMatchesOnlyWhenUppercaseCharsExist, _ExactMatchesOnlyWhenUppercaseCharsExist);
                storage.WriteColor(SECTION_CaseSensitivity, KEY_InexactMatchHighlightColor, _InexactMatchHighlightColor);
                // Writes the enum name so that ReadSortOrder can parse it back.
                storage.WriteString(SECTION_SuggestionOrder, KEY_SortOrder, Enum.GetName(typeof(IntellassistOrder), _SortOrder));
                storage.WriteBoolean(SECTION_SuggestionOrder, KEY_SortRecentFirst, _SortRecentFirst);
                storage.WriteInt32(SECTION_Preferences, KEY_IgnoreCountToShowPicker, _IgnoreCountToShowPicker);
            }

        }

        public void Store() {
            Store(string.Empty);
        }

        /// <summary>
        /// Static and independent of any loaded settings: the counts come from the extension's
        /// activation overrides. Any activation type other than the three listed returns 0 without
        /// touching the extension.
        /// </summary>
        public static int GetActivationCharCount(ActivationType activationType, IntellassistExtension extension) {
            switch (activationType) {
                case ActivationType.InString:
                    return extension.ActivationOverrides.InStrings;

                case ActivationType.InComment:
                    return extension.ActivationOverrides.InComments;

                case ActivationType.InCode:
                    return extension.ActivationOverrides.InCode;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Resets fields in memory only; call Store to save them. It uses the defaults for the
        /// newer keys, and the sort order is parsed from its stored name, which gives Provider.
        /// </summary>
        public void SetToDefaults() {
            _Enabled = DEFAULT_Enabled;
            _ActivateInterval = DEFAULT_ActivateInterval;
            _ActivateLengthInCode = DEFAULT_ActivateLengthInCode;
            _ActivateLengthInComments = DEFAULT_ActivateLengthInComments;
            _ActivateLengthInStrings = DEFAULT_ActivateLengthInStrings;

            _DeactivateByTime = DEFAULT_DeactivateByTime;
            _DeactivateInterval = DEFAULT_DeactivateInterval;
            _DeactivateOnIgnore = DEFAULT_DeactivateOnIgnore;
            _DeactivateIgnoreCount = DEFAULT_DeactivateIgnoreCount;

            _ExactMatchesOnly = DEFAULT_ExactMatchesOnly;
            _ExactMatchesOnlyWhenUppercaseCharsExist = DEFAULT_ExactMatchesOnlyWhenUppercaseCharsExist;

            _InexactMatchHighlightColor = DEFAULT_InexactMatchHighlightColor;

            _SortOrder = (IntellassistOrder)Enum.Parse(typeof(IntellassistOrder), DEFAULT_SortOrder, true);
			_SortRecentFirst = DEFAULT_SortRecentFirst;

            _IgnoreCountToShowPicker = DEFAULT_IgnoreCountToShowPicker;
        }

        /// <summary>
        /// Like every property below, the setter skips assignment when the value is unchanged,
        /// raises no change notice and does no range checks, so negative counts or intervals are
        /// stored as given.
        /// </summary>
        public bool Enabled {
            get {
                return _Enabled;
            }
            set {
                if (_Enabled == value)
                    return;
                _Enabled = value;
            }
        }

        /// <summary>
        /// Delay value read from either Preferences "Delay" or Activate "Interval", whichever Load
        /// found.
        /// </summary>
        public int ActivateInterval {
            get {
                return _ActivateInterval;
            }
            set {
                if (_ActivateInterval == value)
                    return;
                _ActivateInterval = value;
            }
        }
        /// <summary>
        /// Minimum word length before suggestions start, one property per context: code, comments
        /// and strings. GetActivationCharCount does not read these; it uses the extension's
        /// overrides instead.
        /// </summary>
        public int ActivateLengthInCode {
            get {
                return _ActivateLengthInCode;
            }
            set {
                if (_ActivateLengthInCode == value)
                    return;
                _ActivateLengthInCode = value;
            }
        }
        public int ActivateLengthInComments {
            get {
                return _ActivateLengthInComments;
            }
            set {
                if (_ActivateLengthInComments == value)
                    return;
                _ActivateLengthInComments = value;
            }
        }
        public int ActivateLengthInStrings {
            get {
                return _ActivateLengthInStrings;
            }
            set {
                if (_ActivateLengthInStrings == value)
                    return;
                _ActivateLengthInStrings = value;
            }
        }

        /// <summary>
        /// Loaded from the older AllowCancel key when that key exists.
        /// </summary>
        public bool DeactivateByTime {
            get {
                return _DeactivateByTime;
            }
            set {
                if (_DeactivateByTime == value)
                    return;
                _DeactivateByTime = value;
            }
        }
        public int DeactivateInterval {
            get {
                return _DeactivateInterval;
            }
            set {
                if (_DeactivateInterval == value)
                    return;
                _DeactivateInterval = value;
            }
        }
        public bool DeactivateOnIgnore {
            get {
                return _DeactivateOnIgnore;
            }
            set {
                if (_DeactivateOnIgnore == value)
                    return;
                _DeactivateOnIgnore = value;
            }
        }
        public int DeactivateIgnoreCount {
            get {
                return _DeactivateIgnoreCount;
            }
            set {
                if (_DeactivateIgnoreCount == value)
                    return;
                _DeactivateIgnoreCount = value;
            }
        }


        /// <summary>
        /// Loaded from Preferences when that section still holds "ExactMatchesOnly", otherwise from
        /// Case Sensitivity.
        /// </summary>
        public bool ExactMatchesOnly {
            get {
                return _ExactMatchesOnly;
            }
            set {
                if (_ExactMatchesOnly == value)
                    return;
                _ExactMatchesOnly = value;
            }
        }
        public bool ExactMatchesOnlyWhenUppercaseCharsExist {
            get {
                return _ExactMatchesOnlyWhenUppercaseCharsExist;
            }
            set {
                if (_ExactMatchesOnlyWhenUppercaseCharsExist == value)
                    return;
                _ExactMatchesOnlyWhenUppercaseCharsExist = value;
            }
        }
        /// <summary>
        /// Color values are compared with ==, so a named color and an ARGB color with the same
        /// channels count as different and the setter assigns.
        /// </summary>
        public Color InexactMatchHighlightColor {
            get {
                return _InexactMatchHighlightColor;
            }
            set {
                if (_InexactMatchHighlightColor == value)
                    return;

                _InexactMatchHighlightColor = value;
            }
        }

        /// <summary>
        /// Stored by enum name, so renaming an IntellassistOrder member breaks parsing of settings
        /// already saved.
        /// </summary>
        public IntellassistOrder SortOrder {
            get {
                return _SortOrder;
            }
            set {
                if (_SortOrder == value)
                    return;
                _SortOrder = value;
            }
        }
        
		public bool SortRecentFirst {
			get {
				return _SortRecentFirst;
			}
			set {
				if (_SortRecentFirst == value)
					return;
				_SortRecentFirst = value;
			}
		}




        /// <summary>
        /// Defaults to 0; it is read from and written to Preferences, unlike the other values.
        /// </summary>
        public int IgnoreCountToShowPicker {
            get {
                return _IgnoreCountToShowPicker;
            }
            set {
                if (_IgnoreCountToShowPicker == value)
                    return;
                _IgnoreCountToShowPicker = value;
            }
        }
    }
}
