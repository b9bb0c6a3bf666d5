/*
 * Paints one tree-list node into a rectangle. It fills the background, draws the focus selector,
 * indents by Offset, draws up to two icons, then draws the signature text with an optional gray
 * qualifier prefix and " [info]" suffix. Every drawing step takes the bounds by ref and moves them
 * right by the width it used, so later text follows earlier text. When filtering is active, parts
 * of the signature are colored either from regex matches or from camel-case capital positions.
 * Both kinds of index are shifted by NameIndex into the signature. Draw retries once without
 * highlighting if the first attempt throws.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Drawing;
using System.IO;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.UserControls
{
	public abstract class TreeListNodePainterBase
	{
		private string _Name;
		private string _Qualifier;
		private string _NodeInfo;
		private string _Signature;
		/// <summary>
		/// Position of the name inside _Signature. It is added to every match or capital index,
		/// because those indexes are counted within the name.
		/// </summary>
		private int _NameIndex;
		private int _Offset;
		private string _UpperCaseLetters;
		/// <summary>
		/// Indexes of the capital letters within _Name, filled from the cache. They stay null when
		/// no cache is given, and camel-case drawing then falls back to plain text.
		/// </summary>
		private List<int> _UpperCaseCharIndexes;
		private int _IconIndex;
		private int _AdditionalIconIndex;
		private MatchCollection _MatchColl;
		private bool _DrawUpperCaseLetters;
		private bool _DrawSelector;
		private StringFormat _StringFormat;
        private Color _FocucedNodeColor;
        private Color _NodeColor;
        private Color _FilterTextColor;
        private Color _NodeTextColor;
        private Color _NotExistsNodeTextColor;
        private Color _NotMatchedUpperCharColor;

		/// <summary>
		/// An icon index of -1 means no icon, because the image lookup returns null for negative
		/// indexes and a null image is neither drawn nor shifts the text. The format does not wrap
		/// or clip, aligns left and centers vertically.
		/// </summary>
		public TreeListNodePainterBase()
		{
			_FocucedNodeColor = Color.Lavender;
            _NodeColor = SystemColors.Control;
            _NodeTextColor = Color.Black;
            _FilterTextColor = Color.Red;
            _NotExistsNodeTextColor = Color.Gray;
            _NotMatchedUpperCharColor = Color.FromArgb(0, 100, 242);
			_DrawSelector = true;

			_IconIndex = -1;
			_AdditionalIconIndex = -1;

            _StringFormat = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.NoClip);
			_StringFormat.Alignment = StringAlignment.Near;
			_StringFormat.LineAlignment = StringAlignment.Center;
		}

		public TreeListNodePainterBase(string name) : this(null, name)
		{
		}

		/// <summary>
		/// Signature starts equal to the name, with NameIndex 0. LoadUpperCaseLetters is virtual
		/// and runs here, before the body of any derived constructor.
		/// </summary>
		public TreeListNodePainterBase(UpperCaseLettersCache cache, string name) : this()
		{
			_Name = name;
			_Signature = name;
			_NameIndex = 0;
			_Qualifier = "";
			_NodeInfo = "";
			LoadUpperCaseLetters(cache);
		}

        /// <summary>
        /// Centers the image vertically with a 2px allowance. Height 20 with a 16px image gives
        /// (20-16-2)/2 = 1, so the image is drawn at Top+1. Then the rectangle moves right by the
        /// image width.
        /// </summary>
        private void DrawIconInternal(Graphics gr, bool isFocused, Image image, ref Rectangle bounds)
		{
			if (image == null)
				return;

			Size imageSize = image.Size;
			float top = ((float)((float)bounds.Height - (float)imageSize.Height - 2)) / 2;
			gr.DrawImage(image, bounds.Left, bounds.Top + (int)top, imageSize.Width, imageSize.Height);
			bounds.Offset(imageSize.Width, 0);
        }

        private void DrawIcon(Graphics gr, bool isFocused, ref Rectangle bounds)
        {
            DrawIconInternal(gr, isFocused, GetImage(), ref bounds);
        }

        protected virtual bool CanDrawQualifier()
		{
            return !String.IsNullOrEmpty(_Qualifier);
		}

        protected virtual bool CanDrawNodeInfo()
        {
            return !String.IsNullOrEmpty(_NodeInfo);
        }

		/// <summary>
		/// Measures the string as drawn with the given format. The format is cloned so that setting
		/// measurable ranges does not change the shared _StringFormat. An empty string returns a
		/// zero-size rectangle without measuring.
		/// </summary>
		private RectangleF StringRectF(Graphics aGraphics, string aStr, Font aFont, Rectangle aRectangle, StringFormat aStringFormat)
		{
            RectangleF area = new RectangleF(aRectangle.X, aRectangle.Y, aRectangle.Width, aRectangle.Height);
			if (aStr == "")
			{
                area.Width = 0;
                area.Height = 0;
                return area;
			}

			CharacterRange[] charRng = new CharacterRange[1] { new CharacterRange(0, aStr.Length) };
			using (StringFormat tmpStrFormat = (StringFormat)aStringFormat.Clone())
			{
				tmpStrFormat.SetMeasurableCharacterRanges(charRng);
				Region[] rng = new Region[1];

				rng = aGraphics.MeasureCharacterRanges(aStr, aFont, area, tmpStrFormat);
				RectangleF result = rng[0].GetBounds(aGraphics);
				foreach (Region region in rng)
					region.Dispose();
				return result;
			}
		}

		/// <summary>
		/// Draws the text, then advances X and shrinks Width by the measured width truncated to
		/// int. A width of 42.7 moves the next text 42px right.
		/// </summary>
		private void DrawSubText(Graphics gr, string text, Font font, Brush brush, ref Rectangle rectangle)
		{
			if (string.IsNullOrEmpty(text))
				return;
			gr.DrawString(text, font, brush, rectangle, _StringFormat);
			RectangleF rect = StringRectF(gr, text, font, rectangle, _StringFormat);
			int width = (int)rect.Width;
			rectangle.X += width;
			rectangle.Width -= width;
		}

		private void DrawQualifier(Graphics gr, Font font, ref Rectangle bounds)
		{
			if (!CanDrawQualifier())
				return;

			// A qualifier that is an existing directory path is drawn as is. Any other qualifier
			// gets a trailing dot, so "Ns" followed by the name "Type" reads "Ns.Type".
			string qualifier = _Qualifier;
			if (!Directory.Exists(qualifier))
				qualifier += ".";
            using (Brush brush = new SolidBrush(Color.Gray))
            {
                DrawSubText(gr, qualifier, font, brush, ref bounds);
            }
		}

		private void DrawNodeInfo(Graphics gr, Font font, ref Rectangle bounds)
		{
            if (!CanDrawNodeInfo())
                return;

            string nodeInfo = " [" + NodeInfo + "]";
            using (Brush brush = new SolidBrush(Color.Gray))
            {
                DrawSubText(gr, nodeInfo, font, brush, ref bounds);
            }
		}

        /// <summary>
        /// Draws the signature in pieces: normal text up to each match, then the match in the
        /// filter color. Signature "Foo.BarBaz" with NameIndex 4 and matches "Ba" at 0 and 3 draws
        /// "Foo." normal, "Ba" red, "r" normal, "Ba" red and "z" normal. Matches whose last index
        /// lies past the signature fall back to plain text.
        /// </summary>
        private void DrawFilteredText(Graphics gr, Font font, MatchCollection matches, bool drawQualifier, ref Rectangle bounds)
		{
			if (drawQualifier)
				DrawQualifier(gr, font, ref bounds);
			string sourceSignature = _Signature;
			int offset = _NameIndex;
			int prevIndex = 0;
			string normalString = "";

            using (Brush normalBrush = new SolidBrush(_NodeTextColor))
            using (Brush filteredBrush = new SolidBrush(_FilterTextColor))
			{
				if (matches == null || matches.Count == 0 || matches[matches.Count - 1].Index > sourceSignature.Length)
				{
					DrawSubText(gr, sourceSignature, font, normalBrush, ref bounds);
					if (drawQualifier)
						DrawNodeInfo(gr, font, ref bounds);
                    return;
				}

				for (int index = 0; index < matches.Count; index++)
				{
					Match match = matches[index];
					string value = match.Value;
					// Match indexes are relative to the name, so NameIndex shifts them into the
					// signature.
					int i = match.Index + offset;
					// Overlapping or out-of-order matches would give a negative length to
					// Substring. Pulling prevIndex back to i keeps the length at zero or above.
					if (i < prevIndex)
						prevIndex = i;
					normalString = sourceSignature.Substring(prevIndex, i - prevIndex);
					if (normalString.Length > 0)
						DrawSubText(gr, normalString, font, normalBrush, ref bounds);
					if (value.Length > 0)
						DrawSubText(gr, value, font, filteredBrush, ref bounds);


					prevIndex = i + value.Length;
				}
				// Draws whatever follows the last match in normal color.
				normalString = sourceSignature.Substring(prevIndex, sourceSignature.Length - prevIndex);
				if (normalString.Length > 0)
					DrawSubText(gr, normalString, font, normalBrush, ref bounds);
			}
			if (drawQualifier)
				DrawNodeInfo(gr, font, ref bounds);
		}

        /// <summary>
        /// Colors each capital of the name. A capital equal, ignoring case, to the next unused mask
        /// character is drawn in the filter color and consumes that character. Any other capital is
        /// drawn in the not-matched color. The lowercase run after each capital is drawn normally.
        /// Name "GetValue" with capitals [0,3] and mask "gv" draws G red, "et" normal, V red,
        /// "alue" normal. With mask "gx", V is drawn in the not-matched color instead.
        /// </summary>
        private void DrawCamelCaseFilteredText(Graphics gr, Font font, string mask, bool drawQualifier, ref Rectangle bounds)
        {
			if (drawQualifier)
				DrawQualifier(gr, font, ref bounds);
			string sourceSignature = _Signature;
			int offset = _NameIndex;
            List<int> indexes = _UpperCaseCharIndexes;
            string filteredMask = mask;

			using (Brush normalBrush = new SolidBrush(_NodeTextColor))
			using (Brush filteredBrush = new SolidBrush(_FilterTextColor))
            using (Brush notMatchedUpperCharBrush = new SolidBrush(_NotMatchedUpperCharColor))
			{
                // With no capital indexes, or when the last one lies beyond the signature, the
                // whole signature is drawn plainly.
                if (indexes == null || indexes.Count == 0 || indexes[indexes.Count - 1] > _Signature.Length - 1)
                {
					DrawSubText(gr, sourceSignature, font, normalBrush, ref bounds);
					if (drawQualifier)
						DrawNodeInfo(gr, font, ref bounds);
                    return;
                }
                int count = indexes.Count;
                for (int index = 0; index < count; index++)
                {
                    int charIndex = indexes[index] + offset;
                    // Text in front of the first capital, such as a qualifier prefix inside the
                    // signature, is drawn once in normal color.
                    if ((index == 0) && (charIndex > 0))
                    {
                        string firstPart = sourceSignature.Substring(0, charIndex);
                        DrawSubText(gr, firstPart, font, normalBrush, ref bounds);
                    }

                    char upperChar = sourceSignature[charIndex];

                    // The run after a capital ends just before the next capital, or at the end of
                    // the signature after the last one.
                    int endCharIndex = sourceSignature.Length - 1;
                    if (index < count - 1)
                        endCharIndex = indexes[index + 1] + offset - 1;

                    string restOfWord = endCharIndex > charIndex ? sourceSignature.Substring(charIndex + 1, endCharIndex - charIndex) : String.Empty;

                    if (!string.IsNullOrEmpty(filteredMask) && CharsAreEqual(filteredMask[0], upperChar, true))
                    {
                        DrawSubText(gr, Char.ToString(upperChar), font, filteredBrush, ref bounds);
                        filteredMask = filteredMask.Remove(0, 1);
                    }
                    else
                        DrawSubText(gr, Char.ToString(upperChar), font, notMatchedUpperCharBrush, ref bounds);

                    if (!string.IsNullOrEmpty(restOfWord))
                        DrawSubText(gr, restOfWord, font, normalBrush, ref bounds);
                }
			}
			if (drawQualifier)
				DrawNodeInfo(gr, font, ref bounds);
        }

        private bool CharsAreEqual(char first, char second, bool ignoreCase)
        {
            if (!ignoreCase)
            {
                return first == second;
            }
            else
            {
                return Char.ToUpperInvariant(first) == Char.ToUpperInvariant(second);
            }
        }

        /// <summary>
        /// With a null cache, _UpperCaseLetters becomes null and the capital indexes keep their
        /// previous value (null for a new painter).
        /// </summary>
        protected virtual void LoadUpperCaseLetters(UpperCaseLettersCache cache)
		{
            _UpperCaseLetters = null;
            if (cache != null)
                _UpperCaseLetters = cache.GetUpperCaseLetters(_Name, out _UpperCaseCharIndexes);
		}

		/// <summary>
		/// True when either highlighting source is available: regex matches or camel-case mode.
		/// </summary>
		private bool HasMatchCollection()
		{
			return _MatchColl != null || _DrawUpperCaseLetters;
		}

        private void DrawHighlightedSignature(Graphics gr, Rectangle bounds, Font font, string filterMask, bool drawQualifier)
		{
			if (gr == null)
				return;
			if (bounds.IsEmpty)
				return;

			if (_Signature == null)
				_Signature = string.Empty;
			// Camel-case mode takes precedence over any regex matches.
			if (_DrawUpperCaseLetters)
				DrawCamelCaseFilteredText(gr, font, filterMask, drawQualifier, ref bounds);
			else
				DrawFilteredText(gr, font, _MatchColl, drawQualifier, ref bounds);
		}

        private void DrawSimpleSignature(Graphics gr, ref Rectangle bounds, bool drawQualifier, Font font, Brush textBrush)
		{
			if (drawQualifier)
				DrawQualifier(gr, font, ref bounds);
			DrawSubText(gr, _Signature, font, textBrush, ref bounds);
			if (drawQualifier)
				DrawNodeInfo(gr, font, ref bounds);
		}

        /// <summary>
        /// Shrinks the area by 1px at top and bottom. Highlighting needs painting to be allowed,
        /// the node to be filtered, a non-negative NameIndex and some match data. Otherwise the
        /// signature is drawn in one color. The font is created and disposed on each call.
        /// </summary>
        private void DrawSignature(Graphics gr, Rectangle bounds, string filterMask, bool drawQualifier, bool isFiltered, bool paintFilter)
		{
			bounds.Inflate(0, -1);
			if (String.IsNullOrEmpty(_Signature))
				return;

            using (Font font = new Font("Arial", 8.25f))
            using (Brush normalTextBrush = new SolidBrush(_NodeTextColor))
            {
                if (paintFilter && isFiltered && _NameIndex >= 0 && HasMatchCollection())
                    DrawHighlightedSignature(gr, bounds, font, filterMask, drawQualifier);
                else
                    DrawSimpleSignature(gr, ref bounds, drawQualifier, font, normalTextBrush);
            }
		}

		private void PaintSelector(Graphics gr, Rectangle bounds)
		{
            DevExpress.ZenmeRix.Controls.Utils.Paint.XPaint.Graphics.DrawFocusRectangle(gr, bounds, _NodeTextColor, _NodeColor);
		}

        /// <summary>
        /// The background and focus selector cover the full bounds before the indent is applied.
        /// After that, each icon and then the text draws where the previous step stopped.
        /// </summary>
        private void DrawInternal(Graphics gr, Rectangle bounds, string filterMask, bool drawQualifier, bool isFocused, bool isFiltered, bool paintFilter)
		{
            using (Brush backBrush = new SolidBrush(_NodeColor))
            {
                gr.FillRectangle(backBrush, bounds);
            }

			if (isFocused && _DrawSelector)
				PaintSelector(gr, bounds);

            bounds.Location = new Point(bounds.Left + _Offset, bounds.Top);
			bounds.Width = bounds.Width - _Offset;
            DrawIcon(gr, isFocused, ref bounds);
            DrawAdditionalIcon(gr, isFocused, ref bounds);
            DrawSignature(gr, bounds, filterMask, drawQualifier, isFiltered, paintFilter);
		}

        protected abstract Image GetImage();

        protected abstract Image GetAdditionalImage();

        private void DrawAdditionalIcon(Graphics gr, bool isFocused, ref Rectangle bounds)
        {
            Image additionalImage = GetAdditionalImage();
            DrawIconInternal(gr, isFocused, additionalImage, ref bounds);
        }

		#region Properties
		public string Name { get { return _Name; } set { _Name = value; } }
		public string Qualifier { get { return _Qualifier; } set { _Qualifier = value; } }
		public string NodeInfo
		{
			get
			{
				return _NodeInfo;
			}
			set
			{
				_NodeInfo = value;
			}
		}
		public int IconIndex { get { return _IconIndex; } set { _IconIndex = value; } }
		public int AdditionalIconIndex { get { return _AdditionalIconIndex; } set { _AdditionalIconIndex = value; } }
		public Color NodeBackgroundColor { get { return _NodeColor; } set { _NodeColor = value; } }
		public Color NodeTextColor { get { return _NodeTextColor; } set { _NodeTextColor = value; } }
		public bool DrawSelector { get { return _DrawSelector; } set { _DrawSelector = value; } }
		public MatchCollection MatchColl { get { return _MatchColl; } set { _MatchColl = value; } }

		public bool DrawUpperCaseLetters
		{
            get { return _DrawUpperCaseLetters; }
            set { _DrawUpperCaseLetters = value; }
		}

        [Obsolete("Use DrawUpperCaseLetters property instead"), EditorBrowsable(EditorBrowsableState.Never)]
		public bool HasUpperCaseMatch { get { return DrawUpperCaseLetters; } set { DrawUpperCaseLetters = value; } }
		public string UpperCaseLetters { get { return _UpperCaseLetters; } }
		public string Signature { get { return _Signature; } set { _Signature = value; } }
		public int NameIndex { get { return _NameIndex; } set { _NameIndex = value; } }
		public int Offset { get { return _Offset; } set { _Offset = value; } }
		#endregion

		#region Method
		/// <summary>
		/// Unfiltered draw with no mask and no qualifier.
		/// </summary>
		public void Draw(Graphics gr, Rectangle bounds, bool isFocused)
		{
			Draw(gr, bounds, isFocused, false);
		}

		public void Draw(Graphics gr, Rectangle bounds, bool isFocused, bool isFiltered)
		{
			Draw(gr, bounds, "", false, isFocused, isFiltered);
		}

		/// <summary>
		/// If highlighted drawing throws, for example from a Substring on indexes that do not fit
		/// the signature, the node is drawn again without highlighting. The background fill
		/// repaints over any partial output. An exception in the second pass is not caught.
		/// </summary>
		public void Draw(Graphics gr, Rectangle bounds, string filterMask, bool drawQualifier, bool isFocused, bool isFiltered)
		{
			try
			{
				DrawInternal(gr, bounds, filterMask, drawQualifier, isFocused, isFiltered, true);
			}
			catch
			{
				DrawInternal(gr, bounds, filterMask, drawQualifier, isFocused, isFiltered, false);
			}
		}

        /// <summary>
        /// Takes the back and fore colors from the appearance. Both the focused and normal
        /// backgrounds get the same back color, and the filter colors stay unchanged.
        /// </summary>
        public void UseColorsFromAppearance(DevExpress.ZenmeRix.Controls.Utils.AppearanceObject appearance)
        {
            _FocucedNodeColor = appearance.BackColor;
            _NodeColor = appearance.BackColor;
            _NodeTextColor = appearance.ForeColor;
        }
		#endregion
	}
}
