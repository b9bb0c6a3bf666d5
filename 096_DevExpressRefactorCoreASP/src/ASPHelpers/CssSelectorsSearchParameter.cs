/*
 * Decides whether a parsed CSS selector meets a set of optional criteria: its type, its name, its
 * ancestor's name, its child selector's name and a set of property requirements. Match runs the
 * checks in a fixed order over one shared hit flag, so every given criterion must hold. An empty
 * string, or a null or empty dictionary, leaves that criterion out. The constructor without a type
 * turns the type check off, while the other always checks it. Properties are fetched through
 * StyleHelper only when the earlier checks passed and a property requirement exists.
 */
using System;
using System.Collections.Generic;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.Refactor.Core.ASP.ASPHelpers {
	public class CssSelectorsSearchParameter {
		private CssSelectorType _SearchType;
		private string _SearchName;
		private string _SearchAncestorName;
		private string _SearchChildSelectorName;
		/// <summary>
		/// Property requirements: a key maps to a required value, an empty value means only the key
		/// must be present, and an empty key means the value must appear under some property.
		/// </summary>
		private Dictionary<string, string> _SearchExistProperties;
		/// <summary>
		/// Set to true only by the constructor without a type, so Match then ignores SearchType.
		/// </summary>
		private bool _SkipTypeValidation;

		public CssSelectorsSearchParameter(CssSelectorType type, 
										string name, string ancestorName, string childSelectorName, 
										Dictionary<string, string> existProperties) {
			_SearchType = type;
			_SearchName = name;
			_SearchAncestorName = ancestorName;
			_SearchChildSelectorName = childSelectorName;
			_SearchExistProperties = existProperties;
			_SkipTypeValidation = false;
		}

		public CssSelectorsSearchParameter(string name, string ancestorName, string childSelectorName,
										   Dictionary<string, string> existProperties) {
			_SearchType = CssSelectorType.None;
			_SearchName = name;
			_SearchAncestorName = ancestorName;
			_SearchChildSelectorName = childSelectorName;
			_SearchExistProperties = existProperties;
			_SkipTypeValidation = true;
		}

		/// <summary>
		/// Unlike the other checks this one has no unset value: CssSelectorType.None is compared
		/// like any other type.
		/// </summary>
		private void MatchType(CssSelector element, ref bool hit) {
			if (!hit)
				return;

			if (element.SelectorType != _SearchType)
				hit = false;
		}

		private void MatchName(CssSelector selector, ref bool hit) {
			if (String.IsNullOrEmpty(_SearchName) || !hit)
				return;
			// The != operator on strings compares ordinally, so names are case-sensitive.
			if (_SearchName != selector.Name)
				hit = false;
		}

		private void MatchAncestorName(CssSelector selector, ref bool hit) {
			if (String.IsNullOrEmpty(_SearchAncestorName) || !hit)
				return;
			CssSelector ancestor = selector.Ancestor;
			// A selector with no ancestor fails whenever an ancestor name is required.
			if (ancestor == null || ancestor.Name != _SearchAncestorName)
				hit = false;
		}

		private void MatchChildSelectorName(CssSelector selector, ref bool hit) {
			if (String.IsNullOrEmpty(_SearchChildSelectorName) || !hit)
				return;
			CssSelector childSelector = selector.ChildSelector;
			if (childSelector == null || childSelector.Name != _SearchChildSelectorName)
				hit = false;
		}

		private void MatchExistProperties(CssSelector selector, ref bool hit) {
			if (SearchExistProperties == null || SearchExistProperties.Count <= 0 || !hit)
				return;

			Dictionary<string, string> selectorProperties = StyleHelper.GetCssPropertiesForSelectorAsStringDictionary(selector);
			// Any property requirement fails a selector that declares no properties at all.
			if (selectorProperties == null || selectorProperties.Count <= 0) {
				hit = false;
				return;
			}
			foreach (KeyValuePair<string, string> pair in _SearchExistProperties) {
				//key is not empty
				if (!string.IsNullOrEmpty(pair.Key)) {
					if (!selectorProperties.ContainsKey(pair.Key)) {
						hit = false;
						return;
					}
					string value;
					// Values compare case-insensitively, so {"color":"Red"} matches color:red; an
					// empty required value accepts any value for that key.
					if (string.IsNullOrEmpty(pair.Value) || 
					   (selectorProperties.TryGetValue(pair.Key, out value) && string.Compare(value, pair.Value, true) == 0))
						continue;
					hit = false;
					return;
				}
				else { //key is empty
					if (string.IsNullOrEmpty(pair.Value))
						continue;
					// ContainsValue uses the default string equality, so this value-only match is
					// case-sensitive, unlike the keyed case above.
					if (!selectorProperties.ContainsValue(pair.Value)) {
						hit = false;
						return;
					}
				}
			}
		}

		public bool Match(CssSelector selector) {
			// Starts true and each check can only clear it, so the criteria combine as AND; a
			// check that finds hit already false returns at once, which skips, for example, the
			// property lookup.
			bool hit = true;
			if (selector == null)
				return hit;
			if (!_SkipTypeValidation)
				MatchType(selector, ref hit);
			MatchName(selector, ref hit);
			MatchAncestorName(selector, ref hit);
			MatchChildSelectorName(selector, ref hit);
			MatchExistProperties(selector, ref hit);
			return hit;
		}

		public string SearchAncestorName {
			get { return _SearchAncestorName; }
			set { _SearchAncestorName = value; }
		}

		public string SearchChildSelectorName {
			get { return _SearchChildSelectorName; }
			set { _SearchChildSelectorName = value; }
		}

		public Dictionary<string, string> SearchExistProperties {
			get { return _SearchExistProperties; }
			set { _SearchExistProperties = value; }
		}

		public string SearchName {
			get { return _SearchName; }
			set { _SearchName = value; }
		}

		public CssSelectorType SearchType {
			get { return _SearchType; }
			set { _SearchType = value; }
		}
	}
}
