/*
 * Plans adding CSS to a scope: either a new rule with the given selectors and properties, or only
 * the properties that an existing rule for one of those selectors lacks. The constructor stores
 * its inputs and calls FillFields, which runs the optional searches and decides CanInsert. It then
 * builds the text, the insertion point and a range, in that order, since each step reads the
 * fields set before it. Insert writes the text into the scope's TextDocument, while GetFileChange
 * describes the same insertion as a FileChange. When the point or text is empty, Insert returns an
 * empty range and GetFileChange returns null.
 */
using System;
using System.Collections.Generic;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.Refactor.Core.ASP.ASPHelpers {
	using CodeRush = DevExpress.CodeRush.Core.CodeRush;
	#region CssStyleRuleInsertion class
	public class CssStyleRuleInsertion {
		private LanguageElement _Scope;
		private string[] _Selectors;
		private Dictionary<string, string> _Properties;

		/// <summary>
		/// When set, any selector in the scope that declares all of _Properties blocks insertion
		/// altogether.
		/// </summary>
		private bool _SearchForSame;
		/// <summary>
		/// When set, a rule for one of _Selectors gets the missing properties appended instead of a
		/// new rule being written.
		/// </summary>
		private bool _SearchForExisting;

		private CssStyleRule _SameStyle;
		private CssStyleRule _ExistingStyle;

		private bool _CanInsert;
		private string _InsertionText;

		private SourcePoint _InsertionPoint;
		private SourceRange _InsertionRange;

		private void FillFields() {
			if (_SearchForExisting) {
				// Selectors are tried in order and the first one that yields a rule wins; if none
				// does, _ExistingStyle ends up null.
				foreach (string selector in _Selectors) {
					CssSelectorsSearchParameter param = new CssSelectorsSearchParameter(selector, string.Empty, 
																						string.Empty,
																						null);
					CssSelector curSelector = StyleHelper.SearchFirstSelectorSpecified(_Scope.Nodes, param);
					_ExistingStyle = StyleHelper.GetStyleRuleForSelector(curSelector);
					if (_ExistingStyle != null)
						break;
				}
			}
			if (_SearchForSame) {
				// Empty names and no type check mean any selector matches as long as it declares
				// every entry of _Properties, with values compared case-insensitively.
				CssSelectorsSearchParameter param = new CssSelectorsSearchParameter(string.Empty, string.Empty,
				                                                                    string.Empty, _Properties);
				CssSelector selector = StyleHelper.SearchFirstSelectorSpecified(_Scope.Nodes, param);
				_SameStyle = StyleHelper.GetStyleRuleForSelector(selector);
			}
			FillInsertionAvailability();
			if (_CanInsert) {
				FillInsertionText();
				FillInsertionPoint();
				FillInsertionRange();
			}
		}

		/// <summary>
		/// Writes a line terminator, then "key:value;" and a terminator for each property whose key
		/// is not in existingProps; with null every property is written. Example, with LT for the
		/// terminator: {color:red, width:10px} against an existing color gives LT + "width:10px;" +
		/// LT.
		/// </summary>
		private string GetPropertiesString(Dictionary<string,string> existingProps) {
			string res = string.Empty;
			res += CodeRush.StrUtil.LineTerminator;
			foreach (KeyValuePair<string, string> pair in _Properties) {
				if (existingProps != null && existingProps.ContainsKey(pair.Key))
					continue;
				res += pair.Key + ":" + pair.Value + ";";
				res += CodeRush.StrUtil.LineTerminator;
			}
			return res;
		}

		/// <summary>
		/// Reports false when the existing rule has no properties, so that rule then blocks
		/// insertion. The later check also reports false when every property already exists.
		/// </summary>
		private bool TtyToGetMissingProperties(out string missingProperties) {
			missingProperties = string.Empty;
			Dictionary<string, string> existingProps = StyleHelper.GetCssPropertiesAsStringDictionary(_ExistingStyle.Properties);
			if (existingProps == null || existingProps.Count <= 0)
				return false;

			missingProperties = GetPropertiesString(existingProps);
			// A result of only the leading terminator means every property already exists.
			if (string.IsNullOrEmpty(missingProperties) || missingProperties == CodeRush.StrUtil.LineTerminator)
				return false;
			return true;
		}

		/// <summary>
		/// Example: selectors {".a","p"} with {color:red} give LT + ".a p " + LT + "{" + LT +
		/// "color:red;" + LT + "}" + LT, with the selectors joined by spaces.
		/// </summary>
		private string GetStyleCode() {
			string style = string.Empty;
			style += CodeRush.StrUtil.LineTerminator;
			foreach (string selector in _Selectors) {
				style += selector + " ";
			}
			style += CodeRush.StrUtil.LineTerminator + "{";
			style += GetPropertiesString(null);
			style += "}" + CodeRush.StrUtil.LineTerminator;
			return style;
		}

		private void FillInsertionAvailability() {
			// A matching rule takes precedence over an existing one, so nothing is inserted even
			// if the existing rule lacks properties.
			if (_SameStyle != null) {
				_CanInsert = false;
				return;
			}
			if (_ExistingStyle != null) {
				string missingProps;
				if (!TtyToGetMissingProperties(out missingProps)) {
					_CanInsert = false;
					return;
				}
			}
			_CanInsert = true;
		}

		private void FillInsertionText() {
			if (_ExistingStyle != null) {
				string missingProps;
				// Recomputes the string that FillInsertionAvailability already checked; this runs
				// only when CanInsert is true, so missingProps is not empty here.
				TtyToGetMissingProperties(out missingProps);
				_InsertionText = CodeRush.StrUtil.RemoveLastLineTerminator(missingProps);
			}
			else {
				_InsertionText = CodeRush.StrUtil.RemoveLastLineTerminator(GetStyleCode());
			}
		}

		/// <summary>
		/// Gives the start of the scope's first child only when that child is a style rule;
		/// otherwise the point stays empty and nothing can be inserted.
		/// </summary>
		private SourcePoint GetInsertionPointForIdleScope() {
			if (_Scope.FirstChild is CssStyleRule)
				return _Scope.FirstChild.Range.Start;
			return SourcePoint.Empty;
		}

		private void FillInsertionPoint() {
			if (_ExistingStyle != null) {
				// Reached only when CanInsert is true, which required this rule's property
				// dictionary to be non-empty. An empty range leaves _InsertionPoint empty, so
				// Insert and GetFileChange then do nothing.
				SourceRange range = _ExistingStyle.Properties[_ExistingStyle.PropertyCount - 1].Range;
				if (range.IsEmpty)
					return;
				// Inserts right after the end of the last property or rule.
				_InsertionPoint = range.End;
				return;
			}
			List<CssStyleRule> styles = new List<CssStyleRule>();
			StyleHelper.SearchStyleRules(styles, _Scope.Nodes);
			if ((styles == null) || (styles.Count <= 0)) {
				//nothing to append after, need set to the top of the scope
				_InsertionPoint = GetInsertionPointForIdleScope();
				return;
			}
			// A new rule goes after the end of the last rule that SearchStyleRules collected from
			// the scope tree.
			SourceRange range1 = styles[styles.Count - 1].Range;
			if (range1.IsEmpty)
				return;
			_InsertionPoint = range1.End;
		}

		private void FillInsertionRange() {
			if (_InsertionPoint.IsEmpty || string.IsNullOrEmpty(_InsertionText))
				return;
			// The end stays on the start line with its offset moved by the text length;
			// GetFileChange uses this range only as an emptiness test.
			_InsertionRange = new SourceRange(_InsertionPoint, new SourcePoint(_InsertionPoint.Line, 
			                                                                   _InsertionPoint.Offset + _InsertionText.Length));
		}

		public SourceRange Insert() {
			TextDocument document = _Scope.Document as TextDocument;
			if (document == null || _InsertionPoint.IsEmpty || string.IsNullOrEmpty(_InsertionText))
				return SourceRange.Empty;
			return document.InsertText(_InsertionPoint, _InsertionText);
		}

		public FileChange GetFileChange() {
			SourceFile fileNode = _Scope.FileNode;
			if (fileNode == null || _InsertionRange.IsEmpty)
				return null;
			// A zero-width range at the insertion point makes the change an insertion that
			// replaces no text.
			return new FileChange(fileNode.Name, new SourceRange(_InsertionPoint, _InsertionPoint), _InsertionText);
		}

		public CssStyleRuleInsertion(LanguageElement scope,
								  string[] selectors, Dictionary<string,string> properties,
								  bool searchForSame, bool searchForExisting) {
			_Scope = scope;
			_Selectors = selectors;
			_Properties = properties;

			_SearchForExisting = searchForExisting;
			_SearchForSame = searchForSame;

			_CanInsert = false;
			_InsertionPoint = SourcePoint.Empty;
			_InsertionRange = SourceRange.Empty;
			_InsertionText = string.Empty;
			_ExistingStyle = null;
			_SameStyle = null;

			// All searching and text building happens here once; the stored results do not follow
			// later edits to the scope.
			FillFields();
		}

		public bool CanInsert {
			get {
				return _CanInsert;
			}
		}

		public CssStyleRule ExistingStyle {
			get {
				return _ExistingStyle;
			}
		}

		public string InsertionText {
			get {
				return _InsertionText;
			}
		}

		public SourceRange InsertionRange {
			get {
				return _InsertionRange;
			}
		}

		public SourcePoint InsertionPoint {
			get {
				return _InsertionPoint;
			}
		}

		public CssStyleRule SameStyle {
			get {
				return _SameStyle;
			}
		}
	}
	#endregion
}
