/*
 * Checks and rewrites identifiers against a configured convention. IsValid, FormatName and
 * ExtractFirstPart strip affixes with CleanName and split what is left into parts with a lazily
 * built append strategy. Casing and separators are then left to the NamingConventionFormat in
 * Format, which must be set before IsValid or FormatName runs. FormatName puts the prefix and
 * suffix back around the rebuilt parts.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer
{
	internal class NamingConvention
	{
		private const char CHAR_Underscore = '_';
		private const char CHAR_Hyphen = '-';
		private AppendStrategyBase _Strategy;
		private List<string> _IllegalPrefixes;

		public NamingConvention()
		{
			// With the default of 2, a part "ID" is kept as an acronym while "URL" is checked and
			// recased like any other word.
			MaxAcronymLength = 2;

			_IllegalPrefixes = new List<string>();
		}

		public string Prefix { get; set; }
		public string Suffix { get; set; }
		public int MaxAcronymLength { get; set; }
		public NamingConventionFormat Format { get; set; }
		public IList<string> IllegalPrefixes { get { return _IllegalPrefixes; } }

		public bool IsValid(string name)
		{
			// Null or empty names count as valid. A name with an illegal prefix fails here rather
			// than being stripped, so CleanName below only removes the prefix and suffix.
			if(string.IsNullOrEmpty(name))
				return true;

			if(!string.IsNullOrEmpty(Prefix) && !name.StartsWith(Prefix))
				return false;

			if(!string.IsNullOrEmpty(Suffix) && !name.EndsWith(Suffix))
				return false;

			if(StartsWithIllegalPrefix(name))
				return false;

			var appendStrategy = GetAppendStrategy();

			name = CleanName(name);

			var parts = appendStrategy.GetParts(name);

			return Format.AreValid(parts, MaxAcronymLength);
		}

		public string FormatName(string name)
		{
			if(string.IsNullOrEmpty(name))
				return name;

			name = CleanName(name);

			var parts = GetAppendStrategy().GetParts(name);
			var sb = new StringBuilder(CalculateExpectedNameLength(name, parts));
			var partIndex = 0;

			if(!string.IsNullOrEmpty(Prefix))
				sb.Append(Prefix);

			foreach(var part in parts)
				{
				var lengthBefore = sb.Length;
				Format.AppendPart(sb, part, partIndex, MaxAcronymLength);
				// partIndex advances only when AppendPart wrote something, so skipped empty or
				// separator parts neither add a separator nor use up the first-part
				// capitalization.
				if(sb.Length != lengthBefore)
					partIndex++;
				}

			if(!string.IsNullOrEmpty(Suffix))
				sb.Append(Suffix);

			return sb.ToString();
		}

		public string ExtractFirstPart(string name)
		{
			if(string.IsNullOrEmpty(name))
				return name;

			name = CleanName(name);

			var parts = GetAppendStrategy().GetParts(name);

			if(parts.Length == 0)
				return string.Empty;

			return parts[0];
		}

		private int CalculateExpectedNameLength(string name, string[] parts)
		{
			// Assumes one InterPartString between each pair of parts; with zero parts the middle
			// term is zero, and the capacity is only an estimate.
			return
				name.Length
				+ (string.IsNullOrEmpty(Format.InterPartString) ? 0 : Format.InterPartString.Length * Math.Max(0, parts.Length - 1))
				+ (string.IsNullOrEmpty(Prefix) ? 0 : Prefix.Length)
				+ (string.IsNullOrEmpty(Suffix) ? 0 : Suffix.Length);
		}

		private string CleanName(string name)
		{
			if(string.IsNullOrEmpty(name))
				return name;

			if(StartsWithIllegalPrefix(name))
				name = CleanIllegalPrefix(name);

			bool hasPrefix = !string.IsNullOrEmpty(Prefix) && name.StartsWith(Prefix);
			bool hasSuffix = !string.IsNullOrEmpty(Suffix) && name.EndsWith(Suffix);

			// don't have affix, don't worry
			if(!hasPrefix && !hasSuffix)
				return name;

			if(!hasPrefix & hasSuffix)
				return name.Substring(0, name.Length - Suffix.Length);

			if(hasPrefix && !hasSuffix)
				return name.Substring(Prefix.Length);

			// Math.Max covers a prefix and suffix that overlap: with Prefix "ab", Suffix "ba" and
			// name "aba" the length would be -1, so the result is the empty string.
			return name.Substring(Prefix.Length, Math.Max(0, name.Length - Prefix.Length - Suffix.Length));
		}

		private string CleanIllegalPrefix(string name)
		{
			// Repeats until no illegal prefix is left: with IllegalPrefixes "m_" and "_", the name
			// "m_m_x" loses "m_" on each of two passes and ends as "x". An illegal prefix equal to
			// Prefix is never stripped.
			do
				{
				foreach(var prefix in IllegalPrefixes)
					{
					if(!string.IsNullOrEmpty(prefix) && prefix != Prefix && name.StartsWith(prefix))
						name = name.Substring(prefix.Length);
					}
				}
			while(StartsWithIllegalPrefix(name));

			return name;
		}

		private bool StartsWithIllegalPrefix(string name)
		{
			if(string.IsNullOrEmpty(name))
				return false;

			foreach(var prefix in IllegalPrefixes)
				{
				if(!string.IsNullOrEmpty(prefix) && prefix != Prefix && name.StartsWith(prefix))
					return true;
				}

			return false;
		}

		private AppendStrategyBase GetAppendStrategy()
		{
			if(_Strategy == null)
				{
				_Strategy = new DefaultAppendStrategy();
				_Strategy.AddRule(CanAddUnderscore);
				_Strategy.AddRule(CanAddHyphen);
				_Strategy.AddRule(CanAddNumber);
				}

			return _Strategy;
		}

		private static bool CanAddUnderscore(AppendContext c)
		{
			return CanAddChar(c, CHAR_Underscore);
		}

		private static bool CanAddHyphen(AppendContext c)
		{
			return CanAddChar(c, CHAR_Hyphen);
		}

		private static bool CanAddChar(AppendContext c, char character)
		{
			// True when the appended character is this character and the current part is empty or
			// already starts with it; "__" accepts another "_", but "ab" does not.
			char? headChar = (c.CurrentPart.Length > 0) ? c.CurrentPart[0] : (char?)null;

			if(c.CharToAppend != character)
				return false;

			if(headChar == null)
				return true;

			if(headChar == character)
				return true;

			return false;
		}

		private static bool CanAddNumber(AppendContext c)
		{
			// Accepts a digit only into an empty part or one that starts with a digit, so "12"
			// takes "3" but "a" does not take "5"; letters and all other characters are refused.
			char headChar = (c.CurrentPart.Length > 0) ? c.CurrentPart[0] : '\0';

			if(char.IsLetter(c.CharToAppend))
				return false;

			if(char.IsNumber(c.CharToAppend))
				{
				if(headChar == '\0')
					return true;

				if(char.IsNumber(headChar))
					return true;
				}

			return false;
		}
	}
}
