/*
 * Turns tagged spans of text into linked identifier groups in the active document. SaveTagsAsLinks
 * maps each tag's character span to a document range via GetTagTextRange and groups the ranges in
 * a Hashtable keyed by tag text, each value an ArrayList. RestoreLinksToDocument then walks that
 * table and registers each group of two or more ranges as a new linked identifier list. The table
 * is the only state passed between the two calls, so SaveTagsAsLinks must run first.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using Text = DevExpress.CodeRush.Text;

namespace Refactor_CreateOverload {
	public sealed class ExpansionUtils {
		private ExpansionUtils() {
		}
		/// <summary>
		/// Converts the tag's start and end indexes in sourceText to a range, then places it
		/// relative to restorePoint; returns SourceRange.Empty when it has nothing to work with,
		/// which SaveTagsAsLinks treats as "skip this tag".
		/// </summary>
		public static SourceRange GetTagTextRange(string sourceText, Text.TagText tagText, SourcePoint restorePoint) {
			if((sourceText == null) || (sourceText.Length == 0) || (restorePoint == SourcePoint.Empty)) {
				return SourceRange.Empty;
			}
			SourceRange sourceRange = CodeRush.StrUtil.ToSourceRange(sourceText, tagText.StartIndex, tagText.EndIndex);
			sourceRange = sourceRange.RestoreToDocument(restorePoint);
			return sourceRange;
		}
		public static void AddRangeToHashtable(Hashtable links, String linkText, SourceRange linkRange) {
			if((links == null) || (linkText == null) || (linkText.Length == 0) || (linkRange == SourceRange.Empty)) {
				return;
			}
			// An unknown key is silently ignored, so a key's list must first be created by
			// AddLinkToHashtable.
			ArrayList linkRanges = links[linkText] as ArrayList;
			if(linkRanges == null) {
				return;
			}
			linkRanges.Add(linkRange);
		}
		public static void AddLinkToHashtable(Hashtable links, String linkText, SourceRange linkRange) {
			if((links == null) || (linkText == null) || (linkText.Length == 0) || (linkRange == SourceRange.Empty)) {
				return;
			}
			// Hashtable.Add throws if the key already exists, so callers must check ContainsKey
			// first, as SaveTagsAsLinks does.
			links.Add(linkText, new ArrayList());
			AddRangeToHashtable(links, linkText, linkRange);
		}
		public static Hashtable SaveTagsAsLinks(string sourceText, ArrayList tags, SourcePoint restorePoint) {
			if((tags == null) || (tags.Count == 0)) {
				// No tags gives null, but tags that all yield empty ranges give an empty table;
				// RestoreLinksToDocument accepts both.
				return null;
			}
			Hashtable links = new Hashtable();
			for(int i = 0; i < tags.Count; i++) {
				Text.TagText tagText = (Text.TagText)tags[i];
				SourceRange sourceRange = GetTagTextRange(sourceText, tagText, restorePoint);
				if(sourceRange != SourceRange.Empty) {
					if(links.ContainsKey(tagText.Text)) {
						AddRangeToHashtable(links, tagText.Text, sourceRange);
					}
					else {
						AddLinkToHashtable(links, tagText.Text, sourceRange);
					}
				}
			}
			return links;
		}
		public static void StoreLinkRangesToLinkList(ArrayList linkRanges) {
			// A tag text found only once has nothing to link to, so groups of fewer than two
			// ranges are skipped.
			if((linkRanges == null) || (linkRanges.Count < 2)) {
				return;
			}
			ILinkedIdentifierList linkedIdentifierList = CodeRush.LinkedIdentifiers.ActiveStorage.NewList();
			for(int j = 0; j < linkRanges.Count; j++) {
				SourceRange sourceRange = (SourceRange)linkRanges[j];
				if(sourceRange != SourceRange.Empty) {
					linkedIdentifierList.Add(sourceRange, true);
				}
			}
		}
		public static void RestoreLinksToDocument(Hashtable links) {
			if((links == null) || (links.Count == 0)) {
				return;
			}
			IDictionaryEnumerator enumerator = links.GetEnumerator();
			while(enumerator.MoveNext()) {
				DictionaryEntry entry = (DictionaryEntry)enumerator.Current;
				ArrayList linkRanges = entry.Value as ArrayList;
				string linkText = (string)entry.Key;
				if((linkText != null) && (linkText.Length != 0)) {
					StoreLinkRangesToLinkList(linkRanges);
				}
			}
		}
		public static string AddTypeTagsToText(string text) {
			return CodeRush.StrUtil.AddTypeTagsToText(text);
		}
		public static ArrayList RemoveLinkTags(ref string text) {
			// Strips the link markers from text in place and copies the returned tags into an
			// ArrayList, the type SaveTagsAsLinks takes.
			return new ArrayList(CodeRush.StrUtil.RemoveTextTags(ref text, "«Link(", ")»"));
		}
		public static ArrayList RemoveTypeTags(ref string text) {
			return CodeRush.StrUtil.RemoveTypeTags(ref text);
		}
		public static string TypeStartTag = "««type";
		public static string TypeEndTag = "type»»";
	}
}
