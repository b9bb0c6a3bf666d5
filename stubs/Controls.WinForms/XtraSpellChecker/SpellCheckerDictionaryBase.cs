// Stand-in for the control suite's spell checker (not served by any registry): only the members the parts call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker {
	/// <summary>
	/// A dictionary read from a plain word-list file (one word a line, in the dictionary's encoding).
	/// Case is ignored unless CaseSensitive is set.
	/// </summary>
	public class SpellCheckerDictionaryBase : ISpellCheckerDictionary {
		HashSet<string> _Words = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		bool _CaseSensitive;

		public SpellCheckerDictionaryBase() {
			Encoding = Encoding.UTF8;
			Culture = CultureInfo.InvariantCulture;
		}
		public SpellCheckerDictionaryBase(string dictionaryPath, CultureInfo culture) : this() {
			DictionaryPath = dictionaryPath;
			if (culture != null)
				Culture = culture;
		}

		public string DictionaryPath { get; set; }
		public CultureInfo Culture { get; set; }
		public Encoding Encoding { get; set; }
		public bool Loaded { get; private set; }
		public bool CaseSensitive {
			get { return _CaseSensitive; }
			set {
				_CaseSensitive = value;
				_Words = new HashSet<string>(_Words, value ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase);
			}
		}
		/// <summary>The words the dictionary holds.</summary>
		public IEnumerable<string> Words { get { return _Words; } }

		public virtual void Load() {
			_Words.Clear();
			if (!string.IsNullOrEmpty(DictionaryPath) && File.Exists(DictionaryPath))
				foreach (string line in File.ReadAllLines(DictionaryPath, Encoding ?? Encoding.UTF8))
					AddLoadedWord(ReadWord(line));
			Loaded = true;
		}
		/// <summary>The word a line of the file holds (the whole line, trimmed).</summary>
		protected virtual string ReadWord(string line) {
			return line.Trim();
		}
		protected void AddLoadedWord(string word) {
			if (!string.IsNullOrEmpty(word))
				_Words.Add(word);
		}
		public virtual bool Contains(string word) {
			if (!Loaded)
				Load();
			return _Words.Contains(word);
		}
	}
}
