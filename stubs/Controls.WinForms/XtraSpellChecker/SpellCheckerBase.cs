// Stand-in for the control suite's spell checker (not served by any registry): only the members the parts call.
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Parser;

namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker {
	/// <summary>
	/// Checks text against its dictionaries: each word that no dictionary and no entry of the ignore list holds is
	/// wrong, with the dictionary words one edit away as suggestions; a word that repeats the one before it is
	/// reported as repeated. The spelling options pass over e-mail addresses, URLs, words with digits, upper-case
	/// and mixed-case words, and repeats.
	/// </summary>
	public class SpellCheckerBase {
		static readonly Regex Token = new Regex(@"[\w.@:/\-']+", RegexOptions.Compiled);
		static readonly Regex WordPart = new Regex(@"[\p{L}\d']+", RegexOptions.Compiled);
		const string DefaultAlphabet = "abcdefghijklmnopqrstuvwxyz";

		public SpellCheckerBase() {
			Dictionaries = new DictionaryCollection();
			OptionsSpelling = new OptionsSpelling();
			IgnoreList = new List<string>();
			Culture = CultureInfo.InvariantCulture;
		}

		public DictionaryCollection Dictionaries { get; private set; }
		public OptionsSpelling OptionsSpelling { get; private set; }
		public CultureInfo Culture { get; set; }
		public List<string> IgnoreList { get; private set; }

		public List<WrongWordRecord> CheckText(string text) {
			List<WrongWordRecord> result = new List<WrongWordRecord>();
			if (string.IsNullOrEmpty(text))
				return result;
			string previous = null;
			foreach (Match token in Token.Matches(text)) {
				if (SkipToken(token.Value)) {
					previous = null;
					continue;
				}
				foreach (Match part in WordPart.Matches(token.Value)) {
					string word = part.Value.Trim('\'');
					if (word.Length == 0)
						continue;
					int position = token.Index + part.Index + part.Value.IndexOf(word);
					if (previous != null && string.Compare(previous, word, true, Culture) == 0) {
						if (!OptionsSpelling.IsSet(OptionsSpelling.IgnoreRepeatedWords))
							result.Add(new WrongWordRecord(word, new IntPosition(position), true, null));
					}
					else if (!SkipWord(word) && !IsKnown(word))
						result.Add(new WrongWordRecord(word, new IntPosition(position), false, GetSuggestions(word)));
					previous = word;
				}
			}
			return result;
		}

		bool SkipToken(string token) {
			if (token.IndexOf('@') > 0 && OptionsSpelling.IsSet(OptionsSpelling.IgnoreEmails))
				return true;
			return (token.Contains("://") || token.StartsWith("www.")) && OptionsSpelling.IsSet(OptionsSpelling.IgnoreUrls);
		}
		bool SkipWord(string word) {
			bool hasDigit = false, hasUpper = false, hasLower = false, upperAfterFirst = false;
			for (int i = 0; i < word.Length; i++) {
				char c = word[i];
				hasDigit |= char.IsDigit(c);
				hasUpper |= char.IsUpper(c);
				hasLower |= char.IsLower(c);
				upperAfterFirst |= i > 0 && char.IsUpper(c);
			}
			if (hasDigit)
				return OptionsSpelling.IsSet(OptionsSpelling.IgnoreWordsWithNumbers);
			if (hasUpper && !hasLower)
				return OptionsSpelling.IsSet(OptionsSpelling.IgnoreUpperCaseWords);
			return upperAfterFirst && hasLower && OptionsSpelling.IsSet(OptionsSpelling.IgnoreMixedCaseWords);
		}
		bool IsKnown(string word) {
			foreach (string ignored in IgnoreList)
				if (string.Compare(ignored, word, true, Culture) == 0)
					return true;
			foreach (ISpellCheckerDictionary dictionary in Dictionaries) {
				if (dictionary.Contains(word))
					return true;
				// A capitalized word at the start of a sentence is the same word in lower case.
				if (dictionary.CaseSensitive && char.IsUpper(word[0]) && dictionary.Contains(word.ToLower(Culture)))
					return true;
			}
			return false;
		}
		List<string> GetSuggestions(string word) {
			List<string> result = new List<string>();
			string alphabet = null;
			foreach (ISpellCheckerDictionary dictionary in Dictionaries)
				if (dictionary is SpellCheckerISpellDictionary && (alphabet = ((SpellCheckerISpellDictionary)dictionary).Alphabet) != null)
					break;
			alphabet = alphabet ?? DefaultAlphabet;
			string lower = word.ToLower(Culture);
			List<string> edits = new List<string>();
			for (int i = 0; i <= lower.Length; i++) {
				if (i < lower.Length)
					edits.Add(lower.Remove(i, 1));
				if (i < lower.Length - 1)
					edits.Add(lower.Substring(0, i) + lower[i + 1] + lower[i] + lower.Substring(i + 2));
				foreach (char c in alphabet) {
					if (i < lower.Length)
						edits.Add(lower.Substring(0, i) + c + lower.Substring(i + 1));
					edits.Add(lower.Insert(i, c.ToString()));
				}
			}
			foreach (string edit in edits)
				if (edit.Length > 0 && edit != lower && !result.Contains(edit) && IsKnown(edit))
					result.Add(edit);
			return result;
		}
	}
}
