/*
 * Describes one casing style for the parts of a name: capitalization flags, an optional separator
 * between parts and extra characters allowed besides letters and digits. AppendPart builds a name
 * one part at a time for a caller that tracks partIndex, and AreValid checks a whole split name.
 * Both apply the same rules for acronyms, illegal characters and per-letter case through
 * CapitalizeFirstLetter.
 */
using System;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Common;

namespace CR_DebuggerVisualizer
{
	internal class NamingConventionFormat
	{
		private List<char> _AllowedNonLetterCharacters;

		public NamingConventionFormat()
		{
			_AllowedNonLetterCharacters = new List<char>();
		}

		public string Name { get; set; }
		public bool CapitalizeFirstPart { get; set; }
		public bool CapitalizeSubsequentParts { get; set; }
		public bool CapitalizeAllLetters { get; set; }
		public string InterPartString { get; set; }
		public IList<char> AllowedNonLetterCharacters { get { return _AllowedNonLetterCharacters; } }

		public bool SupportsLanguage(string language)
		{
			// Uses none of this format's settings; the result depends only on whether CodeRush
			// returns a language extension for the given name.
			var support = CodeRush.Language.GetLanguageExtension(language);

			if(support == null)
				return false;

			return true;
		}

		public void AppendPart(StringBuilder sb, string part, int partIndex, int maxAcronymLength)
		{
			if(string.IsNullOrEmpty(part))
				return;

			if(this.IsInterPart(part))
				return;

			if(!string.IsNullOrEmpty(this.InterPartString))
				{
				if(partIndex > 0)
					sb.Append(this.InterPartString);
				}

			if(this.IsAcronym(part, maxAcronymLength))
				{
				sb.Append(part);
				return;
				}

			// letterIndex counts positions in the part, dropped characters included, so if the
			// first character is illegal the next one gets the later-letter casing.
			for(int letterIndex = 0; letterIndex < part.Length; letterIndex++)
				{
				var c = part[letterIndex];

				if(this.IsIllegal(c))
					continue;

				if(letterIndex == 0 ? this.CapitalizeFirstLetter(partIndex) : this.CapitalizeAllLetters)
					sb.Append(char.ToUpper(c, CultureInfo.CurrentCulture));
				else
					sb.Append(char.ToLower(c, CultureInfo.CurrentCulture));
				}
		}

		public bool AreValid(string[] parts, int maxAcronymLength)
		{
			if(parts == null || parts.Length == 0)
				return false;

			var i = 0;
			var partIndex = 0;

			// With a separator set, the parts must alternate word, separator, word. For "_" and
			// ["Foo", "_", "Bar"], "Bar" is checked as word 1, while ["Foo", "Bar"] fails because
			// "Bar" sits where a separator belongs. partIndex counts only words.
			while(i < parts.Length)
				{
				if(!this.IsValid(parts[i], partIndex, maxAcronymLength))
					return false;

				if(!string.IsNullOrEmpty(this.InterPartString))
					{
					if(i < parts.Length - 1)
						{
						i++;
						if(!this.IsInterPart(parts[i]))
							return false;
						}
					}

				i++;
				partIndex++;
				}

			return true;
		}

		private bool IsValid(string part, int partIndex, int maxAcronymLength)
		{
			if(string.IsNullOrEmpty(part))
				return true;

			if(this.IsInterPart(part))
				return false;

			if(this.ContainsIllegalCharacters(part))
				return false;

			// Acronyms skip the case checks. IsUpper and IsLower both accept non-letters, so
			// digits pass in any position.
			if(this.IsAcronym(part, maxAcronymLength))
				return true;

			for(int i = 0; i < part.Length; i++)
				{
				var isFirstLetter = i == 0;
				var shouldBeUpper = isFirstLetter ? this.CapitalizeFirstLetter(partIndex) : this.CapitalizeAllLetters;
				var c = part[i];

				if(!this.IsUpper(c) && shouldBeUpper)
					return false;

				if(!this.IsLower(c) && !shouldBeUpper)
					return false;		
				}

			return true;
		}

		private bool CapitalizeFirstLetter(int partIndex)
		{
			// if we should upper-case all letters, it doesn't matter what part number is... we upper case them all
			if(this.CapitalizeAllLetters)
				return true;

			if(partIndex == 0)
				return this.CapitalizeFirstPart;

			if(partIndex > 0)
				return this.CapitalizeSubsequentParts;

			return false;
		}

		private bool ContainsIllegalCharacters(string part)
		{
			foreach(var c in part)
				{
				if(this.IsIllegal(c))
					return true;
				}

			return false;
		}

		/// <summary>
		/// Letters and digits are always legal; '_' and every other symbol is legal only if it is
		/// listed in AllowedNonLetterCharacters.
		/// </summary>
		private bool IsIllegal(char character)
		{
			return !char.IsLetterOrDigit(character) && !_AllowedNonLetterCharacters.Contains(character);
		}

		/// <summary>
		/// Needs a length of at most maxAcronymLength and every character upper case or a
		/// non-letter, so with 2, "ID" and "42" qualify and "IDS" does not.
		/// </summary>
		private bool IsAcronym(string part, int maxAcronymLength)
		{
			return part.Length <= maxAcronymLength && this.IsAllUpper(part);
		}

		private bool IsInterPart(string part)
		{
			return part != null && this.InterPartString != null && part == this.InterPartString;
		}

		private bool IsAllUpper(string part)
		{
			foreach(var letter in part)
				{
				if(!this.IsUpper(letter))
					return false;
				}

			return true;
		}

		/// <summary>
		/// Also true for non-letters and for letters whose upper-case form is the letter itself.
		/// </summary>
		private bool IsUpper(char character)
		{
			return char.IsUpper(character) || !char.IsLetter(character) || character == char.ToUpper(character);
		}

		private bool IsLower(char character)
		{
			return char.IsLower(character) || !char.IsLetter(character) || character == char.ToLower(character);
		}
	}
}
