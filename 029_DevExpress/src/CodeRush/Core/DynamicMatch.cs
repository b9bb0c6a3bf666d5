/*
 * Matches a typed name against a template made of literal segments and ?ListName? placeholders,
 * and records which dynamic list entry filled each placeholder. A DynamicMatch is sized from the
 * template, filled by BuildMatchSequence, then tested by Matches. Matches walks the segments left
 * to right and consumes the name from the front. After a successful match, PrepareForExpansion
 * publishes each placeholder's value as a named string and gathers namespaces. DeclareNamespaces
 * then adds those namespace references and resets that state, so the three calls must run in that
 * order.
 */
namespace DevExpress.CodeRush.Core{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using DevExpress.CodeRush.Diagnostics.Templates;

	public class DynamicMatch{
		/// <summary>
		/// Serves both as the category passed to the first list lookup in Matches and as a list
		/// name that is never retried by the fallback lookup.
		/// </summary>
		const string STR_CoreLists = "Core Lists";
#region Private Fields
		/// <summary>
		/// One flag for the whole match, overwritten by each list hit, so its final value comes
		/// from the placeholder matched last; PrepareForExpansion applies it to every segment.
		/// </summary>
		bool _ShouldAddNamespaces;
		/// <summary>
		/// Template segments as written; placeholder segments keep their question marks, which
		/// PrepareForExpansion relies on to tell them apart.
		/// </summary>
		string[] _OriginalSequence;
		/// <summary>
		/// The same segments, with literal ones upper-cased for case-insensitive matching; slots
		/// stay null until BuildMatchSequence runs, and Matches reads every slot.
		/// </summary>
		string[] _MatchSequence;
		/// <summary>
		/// Per-segment delegates that produce a placeholder's replacement on demand; literal
		/// segments stay null.
		/// </summary>
		ReplaceSequenceItemHandler[] _ReplaceSequence;
		string[] _FullNameReplaceSequence;
		/// <summary>
		/// The exact prefix of the name that hit a list entry, per placeholder.
		/// </summary>
		string[] _KeySequence;
		ArrayList _Namespaces = new ArrayList();
#endregion
		public DynamicMatch(string templateName){
			int count = GetNumSegmentsNeeded(templateName);
			_MatchSequence = new string[count];
			_OriginalSequence = new string[count];
			_FullNameReplaceSequence = new string[count];
			_KeySequence = new string[count];
			_ReplaceSequence = new ReplaceSequenceItemHandler[count];
		}
		/// <summary>
		/// Each question mark opens or closes a placeholder, so n marks separate n+1 pieces, less
		/// any empty piece at either end: "a?Type?b" gives 3, "?Type?x" gives 3-1=2, "?Type?" gives
		/// 3-2=1.
		/// </summary>
		int GetNumSegmentsNeeded(string templateName){
			int result = 1;
			for (int i = 0; i < templateName.Length; i++)
				if (templateName[i] == '?')
					result++;
			if (templateName.StartsWith("?"))
				result--;
			if (templateName.EndsWith("?"))
				result--;
			return result;
		}
		/// <summary>
		/// Evaluates each stored delegate now and drops null slots and null results, so the array
		/// can be shorter than MatchSequence and is not aligned to segment indexes.
		/// </summary>
		string[] GetAllReplaceSequenceItems(){
			List<string> buildingResult = new List<string>();
			if(_ReplaceSequence == null)
				return buildingResult.ToArray();
			foreach(ReplaceSequenceItemHandler itemGetter in _ReplaceSequence){
				string item = itemGetter == null ? null : itemGetter();
				if(item != null)
					buildingResult.Add(item);
			}
			return buildingResult.ToArray();
		}
		/// <summary>
		/// firstQuestionMark must be the index of the first '?' in templateName, or -1 when there
		/// is none. For "a?Type?b" with 1, "a" is cut before the mark, "?Type?" runs to its closing
		/// mark inclusive, and "b" takes the rest; literals are upper-cased when caseSensitive is
		/// false, placeholders never are.
		/// </summary>
		internal void BuildMatchSequence(string templateName, int firstQuestionMark, bool caseSensitive){
			int index = firstQuestionMark;
			int arrayIndex = 0;
			string tempName = templateName;
			while(tempName.Length > 0){
				int sectionLength;
				bool needsUpperCase = !caseSensitive;
                if (index == -1)
                    sectionLength = tempName.Length;
                else if (index > 0)
                    sectionLength = index;
                else {
                    needsUpperCase = false;
                    // Placeholder section: from the opening mark through the next mark, found by
                    // searching from position 1.
                    sectionLength = tempName.IndexOf("?", 1) + 1;
                }
                string section = tempName.Substring(0, sectionLength);
				if (arrayIndex >= _OriginalSequence.Length){
					break;
                }
				_OriginalSequence[arrayIndex] = section;
				if(needsUpperCase) section = section.ToUpper();
				if (arrayIndex >= _MatchSequence.Length){
					break;
				}
				_MatchSequence[arrayIndex] = section;
				arrayIndex++;
				// Stops once every slot is filled, so text beyond the counted segments is not
				// split further.
				if(arrayIndex >= _MatchSequence.Length)
					break;
				tempName = tempName.Remove(0, sectionLength);
				index = tempName.IndexOf("?");
			}
		}
		/// <summary>
		/// Tries every list in the collection from the same starting text and keeps the one that
		/// consumes the most, that is, leaves the shortest remainder; a list that consumes
		/// everything wins at once with its own state left in place.
		/// </summary>
		bool FoundMatchInList(DynamicListCollection dynamicLists, ref string textToMatch, ref string originalTextToMatch, int index, bool caseSensitive){
			// Starts above any realistic remainder length, so the first hit always becomes the
			// best so far.
			int largest1stWordSize = 999999;
			string newTextToMatch = string.Empty, newOriginalTextToMatch = string.Empty;
			// What the best list stored at index, put back once every list has been tried.
			ReplaceSequenceItemHandler newReplace = null;
			string newFullName = null, newKey = null;
			bool newShouldAddNamespaces = false;
			string originalMatchText = textToMatch;
			string originalOriginalMatchText = originalTextToMatch;
			bool gotMatch = false;
			foreach(DynamicList dynamicList in dynamicLists){
				if(FoundMatchInList(dynamicList, ref textToMatch, ref originalTextToMatch, index, caseSensitive)){
					// Get smallest original textToMatch
					int newSize = textToMatch.Length;
					if(newSize == 0) return true;
					if(newSize < largest1stWordSize){
						largest1stWordSize = newSize;
						newOriginalTextToMatch = originalTextToMatch;
						newTextToMatch = textToMatch;
						newReplace = _ReplaceSequence[index];
						newFullName = _FullNameReplaceSequence[index];
						newKey = _KeySequence[index];
						newShouldAddNamespaces = _ShouldAddNamespaces;
					}
					gotMatch = true;
				}
				// Each attempt must start from the unconsumed text, because a successful attempt
				// has already trimmed both strings.
				originalTextToMatch = originalOriginalMatchText;
				textToMatch = originalMatchText;
			}
			if(gotMatch){
				originalTextToMatch = newOriginalTextToMatch;
				textToMatch = newTextToMatch;
				_ReplaceSequence[index] = newReplace;
				_FullNameReplaceSequence[index] = newFullName;
				_KeySequence[index] = newKey;
				_ShouldAddNamespaces = newShouldAddNamespaces;
				return true;
			}
			return false;
		}
		/// <summary>
		/// Tries prefixes of the remaining name from longest to shortest and takes the first one
		/// that is an entry of the list. The upper bound is the list's longest entry or the
		/// remaining length; the lower bound is where the next segment appears in the text, or 1.
		/// Example: with remaining "ib" and next segment "B", length 2 is tried as "ib" (it ends
		/// the text, so no follow-on check), then length 1 as "i", since the rest "b" starts with
		/// "B".
		/// </summary>
		bool FoundMatchInList(DynamicList dynamicList, ref string textToMatch, ref string originalTextToMatch, int index, bool caseSensitive){
			if (dynamicList == null)
				return false;
			int matchLength = dynamicList.LongestEntry;
			if (textToMatch.Length < matchLength)
				matchLength = textToMatch.Length;
			int nextIndex = index + 1;
			int minMatchLength = 0;
			int matchSequenceLength = _MatchSequence.Length;
			string nextMatchSequence = null;
			if (nextIndex < matchSequenceLength) {
				nextMatchSequence = _MatchSequence[nextIndex];
				nextMatchSequence = nextMatchSequence.ToUpper();
				minMatchLength = textToMatch.IndexOf(nextMatchSequence);
			}
			if (minMatchLength <= 0)
				minMatchLength = 1;
			string validMatch = string.Empty;
			for (int i = matchLength; i >= minMatchLength; i--) {
				if (originalTextToMatch.Length >= i) {
					// A prefix that leaves text over is accepted only when that text begins with
					// the next segment, compared in upper case.
					if (!string.IsNullOrEmpty(nextMatchSequence) && originalTextToMatch.Length != i) {
						string nextChar = originalTextToMatch.Substring(i);
						nextChar = nextChar.ToUpper();
						if (!nextChar.StartsWith(nextMatchSequence))
							continue;
					}
					validMatch = originalTextToMatch.Substring(0, i);
					DynamicEntry dynamicEntry = dynamicList.GetDynamicEntry(validMatch, caseSensitive);
					if (dynamicEntry != null) {
						// On a hit the prefix is removed from both the comparison text and the
						// original-case text, so the two stay aligned.
						textToMatch = textToMatch.Remove(0, validMatch.Length);
						_ShouldAddNamespaces = dynamicList.HoldsTypes && dynamicEntry.ExpansionText != string.Empty;
						originalTextToMatch = originalTextToMatch.Remove(0, validMatch.Length);
						// Recreates any per-segment array whose length no longer equals the
						// segment count, which drops its earlier values.
						if (_ReplaceSequence == null || _ReplaceSequence.Length != _MatchSequence.Length)
							_ReplaceSequence = new ReplaceSequenceItemHandler[_MatchSequence.Length];
						if(_FullNameReplaceSequence == null || _FullNameReplaceSequence.Length != _MatchSequence.Length)
						   _FullNameReplaceSequence = new string[_MatchSequence.Length];
						if(_KeySequence == null || _KeySequence.Length != _MatchSequence.Length)
						   _KeySequence = new string[_MatchSequence.Length];
						string replaceText = CodeRush.Strings.Expand(dynamicEntry.ExpansionText);
                        _FullNameReplaceSequence[index] = replaceText;
						// Type lists resolve the expansion plus the list's generic suffix to a
						// full type name; the delegate returns its type part when there is one,
						// else the full name, and recomputes this on each call.
						if(dynamicList.HoldsTypes){
							replaceText += dynamicList.GenericAddition;
							string fullTypeName = CodeRush.Language.GetFullTypeName(replaceText);
							_FullNameReplaceSequence[index] = fullTypeName;
							_ReplaceSequence[index] = delegate(){
								string typePart = CodeRush.Source.GetTypePart(fullTypeName); 
                                if (!string.IsNullOrEmpty(typePart))
									return typePart;
                                return fullTypeName;
                            };
						} else
							_ReplaceSequence[index] = delegate(){
							    return replaceText; 
                            };
						_KeySequence[index] = validMatch;
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Literal segments must be an exact prefix of what is left, and placeholders must hit a
		/// list; the match succeeds only if nothing of the name remains. BuildMatchSequence must
		/// have run first with the same case setting, since upper-cased literals are compared
		/// against the upper-cased name.
		/// </summary>
		public bool Matches(string nameToCheck, string templateName, bool caseSensitiveName){
			string originalMatchText = nameToCheck;
			string matchText;
			if (caseSensitiveName)
				matchText = nameToCheck;
			else
				matchText = nameToCheck.ToUpper();
			for (int i = 0; i < _MatchSequence.Length; i++) {
				string wildCardToken = _MatchSequence[i];
				int length = wildCardToken.Length;
				if (wildCardToken.StartsWith("?") && wildCardToken.EndsWith("?") && length > 1) {
					string cleanListName = CodeRush.StrUtil.RemoveTrailingDigits(wildCardToken.Substring(1, length - 2));
					// Lists are looked up first under the core category for the active language.
					DynamicListCollection dynamicLists = CodeRush.DynamicLists.Get(STR_CoreLists, cleanListName, CodeRush.Language.Active);
					bool matchFound = false;
					matchFound = FoundMatchInList(dynamicLists, ref matchText, ref originalMatchText, i, caseSensitiveName);
					if (!matchFound) {
						// Fallback: the same list name is looked up with no category or language;
						// the error is logged only when the first lookup held no entries, and one
						// failed placeholder fails the whole match.
						if(cleanListName != STR_CoreLists){
							DynamicListCollection dynamicCoreLists = CodeRush.DynamicLists.Get(cleanListName);
							if(dynamicCoreLists != null && FoundMatchInList(dynamicCoreLists, ref matchText, ref originalMatchText, i, caseSensitiveName))
								continue;
							if(!dynamicLists.HasEntries)
								DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.Templates.Log>.SendError(string.Format("Dynamic list \"{0}\" not found for the \"{1}\" template.", cleanListName, templateName));
						}
						return false;
					}
				}else {
					if (matchText.StartsWith(wildCardToken)){
						matchText = matchText.Remove(0, length);
                        originalMatchText = originalMatchText.Remove(0, length);
                    }
                    else
						return false;
				}
			}
			return matchText.Length == 0;
		}
		/// <summary>
		/// For each placeholder, sets a string variable named by the token without its marks (such
		/// as "Type1" for "?Type1?") to the replacement, and "Type1.FullName" to the full name.
		/// When the namespace flag is set, it also gathers each distinct, non-empty namespace part
		/// of the full names, in segment order, for DeclareNamespaces.
		/// </summary>
		public void PrepareForExpansion(){
			_Namespaces.Clear();
			Hashtable dupeChecker = new Hashtable();
			for (int i = 0; i < _OriginalSequence.Length; i++) {
				string originalString = _OriginalSequence[i];
				if (originalString.StartsWith("?")) {
					string trimmedString = originalString.Substring(1, originalString.Length - 2);
					string replaceString = string.Empty;
					ReplaceSequenceItemHandler replaceGetter = _ReplaceSequence[i];
					if(replaceGetter != null){
						replaceString = replaceGetter();
					}
					if(!string.IsNullOrEmpty(replaceString))
						CodeRush.Strings.Get("Set", trimmedString + "," + replaceString);
					if(!string.IsNullOrEmpty(_FullNameReplaceSequence[i]))
						CodeRush.Strings.Get("Set", trimmedString + ".FullName," + _FullNameReplaceSequence[i]);
				}
				if(_ShouldAddNamespaces && _FullNameReplaceSequence[i] != null && _FullNameReplaceSequence[i] != string.Empty){
					string referenceToAdd = CodeRush.Source.GetNamespacePart(_FullNameReplaceSequence[i]);
					if (referenceToAdd != null && referenceToAdd.Length > 0 && !dupeChecker.ContainsKey(referenceToAdd)) {
						dupeChecker.Add(referenceToAdd, referenceToAdd);
						_Namespaces.Add(referenceToAdd);
					}
				}
			}
		}
		/// <summary>
		/// Declares each namespace gathered by the last PrepareForExpansion, then clears them and
		/// the flag, so a second call declares nothing until the next preparation.
		/// </summary>
		public virtual void DeclareNamespaces(){
			for (int i = 0; i < _Namespaces.Count; i++){
				string namespaceString = (string)_Namespaces[i];
				if(namespaceString != null && namespaceString != string.Empty)
					CodeRush.Source.DeclareNamespaceReference(namespaceString);
			}
			_Namespaces.Clear();
			_ShouldAddNamespaces = false;
		}
#region Public Properties
		public string[] OriginalSequence{
			get{return _OriginalSequence;}
		}
		public string[] MatchSequence{
			get{return _MatchSequence;}
		}
		/// <summary>
		/// Runs the delegates on every read; see GetAllReplaceSequenceItems for why the result is
		/// not index-aligned.
		/// </summary>
		public string[] ReplaceSequence{
			get{return GetAllReplaceSequenceItems();}
		}
		public string[] KeySequence{
			get{return _KeySequence;}
		}
		delegate string ReplaceSequenceItemHandler();
#endregion
	}
}
