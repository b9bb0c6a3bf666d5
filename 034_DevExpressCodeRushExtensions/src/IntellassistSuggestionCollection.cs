using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Extensions
{
	/// <summary>
	/// The suggestions an Intellassist request collects, in the order they are shown. Suggestions
	/// are found by their text, case-sensitively.
	/// </summary>
	public class IntellassistSuggestionCollection : CollectionBase
	{
		public int Add(IntellassistSuggestion suggestion)
		{
			return InnerList.Add(suggestion);
		}
		public void AddRange(IntellassistSuggestionCollection suggestions)
		{
			InnerList.AddRange(suggestions);
		}
		public int IndexOf(string text)
		{
			for (int i = 0; i < Count; i++)
				if (this[i].Text == text)
					return i;
			return -1;
		}
		/// <summary>
		/// Puts the suggestion with the same text first; a suggestion not in the list is added there.
		/// </summary>
		public void MoveToTop(IntellassistSuggestion suggestion)
		{
			if (suggestion == null)
				return;
			int index = IndexOf(suggestion.Text);
			if (index >= 0)
			{
				suggestion = this[index];
				InnerList.RemoveAt(index);
			}
			InnerList.Insert(0, suggestion);
		}
		/// <summary>
		/// Suggestions that continue the typed text in its case come first; within each group they
		/// are ordered alphabetically (ignoring case) or shortest first. Equal ones keep their order.
		/// </summary>
		public void Sort(IntellassistOrder order, string typedText)
		{
			List<KeyValuePair<int, IntellassistSuggestion>> items = new List<KeyValuePair<int, IntellassistSuggestion>>();
			for (int i = 0; i < Count; i++)
				items.Add(new KeyValuePair<int, IntellassistSuggestion>(i, this[i]));
			items.Sort(delegate(KeyValuePair<int, IntellassistSuggestion> x, KeyValuePair<int, IntellassistSuggestion> y)
			{
				int result = ContinuesTypedText(y.Value, typedText).CompareTo(ContinuesTypedText(x.Value, typedText));
				if (result == 0)
					result = order == IntellassistOrder.Length ? x.Value.Text.Length.CompareTo(y.Value.Text.Length) : x.Value.CompareTo(y.Value);
				return result != 0 ? result : x.Key.CompareTo(y.Key);
			});
			InnerList.Clear();
			foreach (KeyValuePair<int, IntellassistSuggestion> item in items)
				InnerList.Add(item.Value);
		}
		static bool ContinuesTypedText(IntellassistSuggestion suggestion, string typedText)
		{
			return !string.IsNullOrEmpty(typedText) && suggestion.Text.StartsWith(typedText, StringComparison.Ordinal);
		}
		public IntellassistSuggestion this[int index]
		{
			get { return (IntellassistSuggestion)InnerList[index]; }
		}
	}
}
