/*
 * Indexes CSS style rules by source file path and by class or id selector name, and answers
 * lookups for the styles that apply to a page. Add walks each selector chain and files the rule
 * under its lowercased file path, then under each class name in the class index or each hash name
 * in the id index. A lookup searches the page's own path, then its included style sheets, then its
 * chain of master pages, and merges the matches. Remove drops one file's entries and Clear empties
 * both indexes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
namespace DevExpress.CodeRush.StructuralParser {
	public class CssStyleCollection {
		#region Inner classes

		/// <summary>
		/// Holds the rules stored under one selector name in one file. Subclasses decide which
		/// selectors of those rules count as a match.
		/// </summary>
		private abstract class StyleCollection {
			private IElementCollection _Styles;
			private IElementCollection Styles {
				get {
					if (this._Styles == null)
						this._Styles = new IElementCollection();
					return this._Styles;
				}
			}

			public void Add(ICssStyleRule style) {
				this.Styles.Add(style);
			}

			/// <summary>
			/// Returns a new collection of the matching selectors, not whole rules, taken from
			/// every stored rule. Null rules, null selector lists and null selectors are skipped.
			/// When nothing matches, the collection comes back empty rather than null.
			/// </summary>
			public IElementCollection GetStyles(string styleIdentifier, string ancestorName) {
				IElementCollection collection = new IElementCollection();
				foreach (IElement iElement in this.Styles) {
					ICssStyleRule style = iElement as ICssStyleRule;
					if (style == null)
						continue;
					ICssSelectorCollection selectorCollection = style.Selectors;
					if (selectorCollection == null)
						continue;
					foreach (ICssSelector selector in selectorCollection) {
						if (selector == null)
							continue;
						if (!this.IsRequiredSelector(selector, styleIdentifier, ancestorName))
							continue;
						collection.Add(selector);
					}
				}
				return collection;
			}

			/// <summary>
			/// An empty or null ancestorName means no ancestor filter is applied.
			/// </summary>
			protected abstract bool IsRequiredSelector(ICssSelector selector, string identifier, string ancestorName);
		}

		private class ClassStyleCollection : CssStyleCollection.StyleCollection {
			/// <summary>
			/// Matches when the class selector name equals the identifier and, if an ancestor is
			/// given, LiteModelUtils.GetCssNameSelectorName also returns it. For example,
			/// identifier "menu" with ancestor "div" keeps a selector whose name part is "div" and
			/// drops one whose name part is "ul".
			/// </summary>
			protected override bool IsRequiredSelector(ICssSelector selector, string identifier, string ancestorName) {
				if (LiteModelUtils.GetCssClassSelectorName(selector) != identifier)
					return false;
				if (String.IsNullOrEmpty(ancestorName))
					return true;
				return (LiteModelUtils.GetCssNameSelectorName(selector) == ancestorName);
			}
		}

		private class IdStyleCollection : CssStyleCollection.StyleCollection {
			/// <summary>
			/// Same rule as the class collection, but keyed on the hash selector name.
			/// </summary>
			protected override bool IsRequiredSelector(ICssSelector selector, string identifier, string ancestorName) {
				if (LiteModelUtils.GetCssHashSelectorName(selector) != identifier)
					return false;
				if (String.IsNullOrEmpty(ancestorName))
					return true;
				return (LiteModelUtils.GetCssNameSelectorName(selector) == ancestorName);
			}
		}

		/// <summary>
		/// Maps a selector name to its rules within one file.
		/// </summary>
		private class StyleSheet : Dictionary<string, CssStyleCollection.StyleCollection> {
		}

		/// <summary>
		/// Maps a lowercased file path to that file's StyleSheet. Keys are lowercased by
		/// GetSourceFilePath, so every lookup must lowercase its path too.
		/// </summary>
		private class StyleSheetCollection : Dictionary<string, CssStyleCollection.StyleSheet> {
		}
		#endregion

		#region Fields
		/// <summary>
		/// Class-selector index and id-selector index. Each is created on first access through its
		/// property.
		/// </summary>
		private StyleSheetCollection _ClassStyleSheets;
		private StyleSheetCollection _IdStyleSheets;
		#endregion

		#region Properties

		private StyleSheetCollection ClassStyleSheets {
			get {
				if (this._ClassStyleSheets == null)
					this._ClassStyleSheets = new StyleSheetCollection();
				return this._ClassStyleSheets;
			}
		}

		private StyleSheetCollection IdStyleSheets {
			get {
				if (this._IdStyleSheets == null)
					this._IdStyleSheets = new StyleSheetCollection();
				return this._IdStyleSheets;
			}
		}
		#endregion

		#region Internals

		/// <summary>
		/// Follows the ChildSelector chain and returns the name of the first Class selector.
		/// Returns an empty string when the chain ends without one.
		/// </summary>
		private string GetSelectorName(ICssSelector selector) {
			if (selector == null)
				return String.Empty;
			if (selector.SelectorType == CssSelectorType.Class)
				return selector.Name;
			return this.GetSelectorName(selector.ChildSelector);
		}

		/// <summary>
		/// Lowercases the path so paths that differ only in case share one key. A null file or an
		/// empty path yields an empty string, which callers treat as no file.
		/// </summary>
		private string GetSourceFilePath(SourceFile file) {
			if (file == null)
				return String.Empty;
			string result = file.FilePath;
			if (String.IsNullOrEmpty(result))
				return String.Empty;
			return result.ToLower();
		}

		/// <summary>
		/// Only ASP source files carry a list of included style sheets. Any other file yields null,
		/// which the string-list FindStyles treats as nothing found.
		/// </summary>
		private StringCollection GetIncludedStyleSheetFiles(ISourceFile file) {
			IAspSourceFile aspFile = file as IAspSourceFile;
			if (aspFile == null)
				return null;
			return aspFile.IncludedStyleSheetFiles;
		}

		#region FindStyles
		/// <summary>
		/// Starts the recursive search with an empty list of visited files.
		/// </summary>
		private IElementCollection FindStyles(ISourceFile file, StyleSheetCollection styleSheets, string styleIdentifier, string ancestorName) {
			return this.FindStyles(file, styleSheets, styleIdentifier, ancestorName, new List<ISourceFile>());
		}

		/// <summary>
		/// Collects matches from the file itself, then from its included sheets, then recursively
		/// from its master page. The file is recorded before its master page is followed, so a
		/// chain that loops back, such as A to B to A, stops instead of recursing forever.
		/// </summary>
		private IElementCollection FindStyles(ISourceFile file, StyleSheetCollection styleSheets, string styleIdentifier, string ancestorName, List<ISourceFile> checkedFiles) {
			IElementCollection collection = new IElementCollection();
			IElementCollection styles = this.FindStyles(this.GetSourceFilePath(file as SourceFile), styleSheets, styleIdentifier, ancestorName);
			if (styles != null && styles.Count > 0)
				collection.AddRange(styles);
			styles = this.FindStyles(this.GetIncludedStyleSheetFiles(file), styleSheets, styleIdentifier, ancestorName);
			if (styles != null && styles.Count > 0)
				collection.AddRange(styles);

			checkedFiles.Add(file);
			ISourceFile masterPage = LiteModelUtils.GetMasterPageFile(file);
			if (masterPage == null)
				return collection;
			if (checkedFiles.Contains(masterPage))
				return collection;
			styles = this.FindStyles(masterPage, styleSheets, styleIdentifier, ancestorName, checkedFiles);
			if (styles != null && styles.Count > 0)
				collection.AddRange(styles);
			return collection;
		}

		/// <summary>
		/// Returns the matches of the first included sheet that has any, in list order, instead of
		/// merging all sheets. Returns null when the list is null or empty, the identifier is
		/// empty, or no sheet matches.
		/// </summary>
		private IElementCollection FindStyles(StringCollection files, StyleSheetCollection styleSheets, string styleIdentifier, string ancestorName) {
			if (files == null || files.Count == 0 || String.IsNullOrEmpty(styleIdentifier))
				return null;
			foreach (string path in files) {
				IElementCollection result = this.FindStyles(path, styleSheets, styleIdentifier, ancestorName);
				if (result != null && result.Count > 0)
					return result;
			}
			return null;
		}

		/// <summary>
		/// Looks up the path, then the selector name, and returns null if either level is missing.
		/// The path is lowercased here because index keys are lowercased when rules are added.
		/// </summary>
		private IElementCollection FindStyles(string filePath, StyleSheetCollection styleSheets, string styleIdentifier, string ancestorName) {
			if (String.IsNullOrEmpty(filePath))
				return null;
			string filePathLow = filePath.ToLower();
			if (!styleSheets.ContainsKey(filePathLow))
				return null;
			StyleSheet styleSheet = styleSheets[filePathLow];
			if (styleSheet == null || styleSheet.Count == 0)
				return null;
			if (!styleSheet.ContainsKey(styleIdentifier))
				return null;
			StyleCollection styleCollection = styleSheet[styleIdentifier];
			if (styleCollection == null)
				return null;
			return styleCollection.GetStyles(styleIdentifier, ancestorName);
		}

		private IElementCollection FindStylesByClassName(ISourceFile file, string styleName, string ancestorName) {
			return this.FindStyles(file, this.ClassStyleSheets, styleName, ancestorName);
		}

		private IElementCollection FindStylesById(ISourceFile file, string id, string ancestorName) {
			return this.FindStyles(file, this.IdStyleSheets, id, ancestorName);
		}
		#endregion

		#region AddStyle
		/// <summary>
		/// Files a rule under its first file's lowercased path and the given selector name,
		/// creating the per-file sheet and the per-name collection as needed. A rule with no file
		/// path, or a call with an empty name, adds nothing.
		/// </summary>
		private void AddStyle<T>(StyleSheetCollection styleSheets, ICssStyleRule style, string selectorName) where T : StyleCollection, new() {
			if (style == null || String.IsNullOrEmpty(selectorName))
				return;
			string filePath = this.GetSourceFilePath(style.FirstFile as SourceFile);
			if (String.IsNullOrEmpty(filePath))
				return;
			StyleSheet styleSheet;
			if (styleSheets.ContainsKey(filePath))
				styleSheet = styleSheets[filePath];
			else {
				styleSheet = new StyleSheet();
				styleSheets.Add(filePath, styleSheet);
			}
			T styleCollection;
			// Each index only ever receives collections of one type, so this cast finds the
			// existing collection.
			if (styleSheet.ContainsKey(selectorName))
				styleCollection = styleSheet[selectorName] as T;
			else {
				styleCollection = new T();
				styleSheet.Add(selectorName, styleCollection);
			}
			if (styleCollection != null)
				styleCollection.Add(style);
		}

		private void AddIdStyle(ICssStyleRule style, ICssSelector selector) {
			this.AddStyle<IdStyleCollection>(this.IdStyleSheets, style, LiteModelUtils.GetCssHashSelectorName(selector));
		}

		private void AddClassStyle(ICssStyleRule style, ICssSelector selector) {
			this.AddStyle<ClassStyleCollection>(this.ClassStyleSheets, style, LiteModelUtils.GetCssClassSelectorName(selector));
		}

		private bool IsIdStyle(ICssSelector selector) {
			return (!String.IsNullOrEmpty(LiteModelUtils.GetCssHashSelectorName(selector)));
		}

		private bool IsClassStyle(ICssSelector selector) {
			return (!String.IsNullOrEmpty(LiteModelUtils.GetCssClassSelectorName(selector)));
		}
		#endregion

		#region RemoveStyle
		/// <summary>
		/// Empties each per-file sheet and then the outer dictionary. A null or empty collection is
		/// left untouched.
		/// </summary>
		private void ClearStyleSheetCollection(StyleSheetCollection styleSheets) {
			if (styleSheets == null)
				return;
			Dictionary<string, StyleSheet>.KeyCollection keys = styleSheets.Keys;
			if (keys == null || keys.Count == 0)
				return;
			foreach (string key in keys) {
				StyleSheet value = styleSheets[key];
				if (value != null) {
					value.Clear();
					value = null;
				}
			}
			styleSheets.Clear();
			styleSheets = null;
		}
		#endregion
		#endregion

		#region Public methods
		/// <summary>
		/// Registers a rule under every class and hash selector it contains. For each top-level
		/// selector, a queue walks the ChildSelector chain so nested class and hash parts are
		/// indexed as well as the outer one. After the walk, the top-level selector also goes
		/// through the id helper or else the class helper, with id checked first.
		/// </summary>
		public void Add(ICssStyleRule style) {
			if (style == null)
				return;
			ICssSelectorCollection selectors = style.Selectors;
			if (selectors == null)
				return;
			foreach (ICssSelector selector in selectors)
				if (selector != null) {
					Queue<ICssSelector> queue = new Queue<ICssSelector>();
					queue.Enqueue(selector);
					while (queue.Count > 0) {
						ICssSelector currSelector = queue.Dequeue();
						if (currSelector == null)
							continue;
						if (currSelector.SelectorType == CssSelectorType.Class)
							this.AddStyle<ClassStyleCollection>(this.ClassStyleSheets, style, currSelector.Name);
						else
							if (currSelector.SelectorType == CssSelectorType.Hash)
								this.AddStyle<IdStyleCollection>(this.IdStyleSheets, style, currSelector.Name);
						ICssSelector childSelector = currSelector.ChildSelector;
						if (childSelector != null)
							queue.Enqueue(childSelector);
					}
					if (this.IsIdStyle(selector))
						this.AddIdStyle(style, selector);
					else
						if (this.IsClassStyle(selector))
							this.AddClassStyle(style, selector);
				}
		}

		/// <summary>
		/// Drops both index entries for the file's lowercased path. A file with no path is ignored.
		/// </summary>
		public void Remove(SourceFile file) {
			string filePath = this.GetSourceFilePath(file);
			if (String.IsNullOrEmpty(filePath))
				return;
			if (this.ClassStyleSheets.ContainsKey(filePath))
				this.ClassStyleSheets.Remove(filePath);
			if (this.IdStyleSheets.ContainsKey(filePath))
				this.IdStyleSheets.Remove(filePath);
		}

		/// <summary>
		/// Uses the backing fields so that clearing does not create indexes that were never used.
		/// </summary>
		public void Clear() {
			this.ClearStyleSheetCollection(this._ClassStyleSheets);
			this.ClearStyleSheetCollection(this._IdStyleSheets);
		}

		public IElementCollection FindStyles(ISourceFile file, string styleIdentifier, CssStyleFindingMode mode) {
			return this.FindStyles(file, styleIdentifier, String.Empty, mode);
		}

		/// <summary>
		/// Dispatches on mode to the id index or the class index, and returns null for any other
		/// mode.
		/// </summary>
		public IElementCollection FindStyles(ISourceFile file, string styleIdentifier, string ancestorName, CssStyleFindingMode mode) {
			switch (mode) {
				case CssStyleFindingMode.ById:
					return this.FindStylesById(file, styleIdentifier, ancestorName);
				case CssStyleFindingMode.ByClassName:
					return this.FindStylesByClassName(file, styleIdentifier, ancestorName);
			}
			return null;
		}
		#endregion
	}
}
