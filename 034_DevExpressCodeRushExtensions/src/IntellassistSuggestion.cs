/*
 * Represents one Intellassist completion entry: display text, hint, image index, a free-form
 * CustomData payload and the owning extension. Built from a parsed LanguageElement, it takes the
 * element's name, location and image index and keeps the element itself as CustomData. Equality
 * and hashing use text, hint and image index, while sorting compares only the text, ignoring case.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Extensions
{
	public class IntellassistSuggestion : IComparable
	{
		private string _Text;
		private string _Hint;
		private int _ImageIndex;
		private int _RepeatCount;
		private object _CustomData;
		private IntellassistExtension _Owner;

		public IntellassistSuggestion(LanguageElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			_Text = element.Name;
			_Hint = element.Location;
			_ImageIndex = element.GetImageIndex();
			_CustomData = element;
		}
		public IntellassistSuggestion(string text)
			: this(text, string.Empty, -1, null)
		{ }
		public IntellassistSuggestion(string text, string hint)
			: this(text, hint, -1, null)
		{ }
		public IntellassistSuggestion(string text, string hint, int imageIndex)
			: this(text, hint, imageIndex, null)
		{ }
		/// <summary>
		/// Null text is rejected, but a null hint becomes an empty string. The shorter overloads
		/// pass -1 as the image index when none is given.
		/// </summary>
		public IntellassistSuggestion(string text, string hint, int imageIndex, object customData)
		{
			if (text == null)
				throw new ArgumentNullException("text");
			if (hint == null) hint = string.Empty;

			_Text = text;
			_Hint = hint;
			_ImageIndex = imageIndex;
			_CustomData = customData;
		}
		internal void SetOwner(IntellassistExtension owner)
		{
			_Owner = owner;
		}
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			// Because the type check is exact, an instance of a derived class never equals an
			// IntellassistSuggestion, even when the fields match.
			if (obj.GetType() == typeof(IntellassistSuggestion))
				return this.Equals((IntellassistSuggestion)obj);
			else
				return false;
		}
		/// <summary>
		/// RepeatCount, CustomData and Owner take no part, so suggestions from different extensions
		/// with the same text, hint and image compare equal.
		/// </summary>
		public bool Equals(IntellassistSuggestion suggestion)
		{
			if (suggestion == null)
				return false;
			if (string.Compare(_Text, suggestion._Text) != 0)
				return false;
			if (string.Compare(_Hint, suggestion._Hint) != 0)
				return false;
			if (!_ImageIndex.Equals(suggestion._ImageIndex))
				return false;
			return true;
		}
		/// <summary>
		/// Combines the same three fields Equals uses, multiplying by 31 between them; unchecked
		/// lets the multiplication wrap instead of throwing.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				int hash = _Text == null ? 0 : _Text.GetHashCode();
				hash = hash * 31 + (_Hint == null ? 0 : _Hint.GetHashCode());
				return hash * 31 + _ImageIndex;
			}
		}
		public override string ToString()
		{
			return Text;
		}
		public object CustomData { get { return _CustomData; } set { _CustomData = value; } }
		public string Hint { get { return _Hint; } set { if (value == null) value = string.Empty; _Hint = value; } }
		public int ImageIndex { get { return _ImageIndex; } set { _ImageIndex = value; } }
		public IntellassistExtension Owner { get { return _Owner; } }
		public int RepeatCount { get { return _RepeatCount; } set { _RepeatCount = value; } }
		public string Text { get { return _Text; } set { if (value == null) value = string.Empty; _Text = value; } }

		#region IComparable Members

		/// <summary>
		/// Compares Text case-insensitively with obj.ToString(), which for another suggestion is
		/// its Text. So "Foo" and "foo" sort as equal even though Equals calls them different; null
		/// sorts first.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (obj == null)
				return 1;
			return CaseInsensitiveComparer.Default.Compare(this.Text, obj.ToString());
		}
		#endregion
	}
}
