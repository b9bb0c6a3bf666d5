/*
 * Holds a fixed list of language names behind a lazily created single instance, and lets callers
 * enumerate the list or test whether a name is in it without regard to case.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.CodeRush.Intellisense {
	public class KnownLanguages : IEnumerable<string> {
		static KnownLanguages instance;
		string[] knownLanguages = new string[] { "xml", "TypeScript", "JSON", "css", "CoffeeScript", "CSharp", 
			"Basic", "PowerShell.v3", "ASP.NET","Razor",  "JavaScript", "vbscript", "ResJSON", "BreakpointFilterExpression", 
			"C/C++", "ENC", "F#", "HTML", "XAML", "XOML" };

		KnownLanguages() {
		}

		public static KnownLanguages Instance {
			get {
				if(instance == null)
					instance = new KnownLanguages();
				return instance;
			}
		}

		public IEnumerator<string> GetEnumerator() {
			return knownLanguages.AsEnumerable().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return knownLanguages.GetEnumerator();
		}

		public static bool Contains(string language) {
			// The invariant-culture, ignore-case comparison makes "csharp" match "CSharp"; a null
			// language matches nothing, since every listed name is non-null and compares greater
			// than null.
			return Instance.Any(x => string.Compare(x, language, StringComparison.InvariantCultureIgnoreCase) == 0);
		}
	}
}
