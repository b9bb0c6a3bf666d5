/*
 * Keeps a typed list of SmartPasteRegex entries, rejects nulls and other types, finds entries by
 * name or by equal settings, and persists itself through DecoupledStorage. Load and Save share one
 * layout: a "Header" section holding Count, then one section per entry named "Regex0", "Regex1"
 * and so on.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.Core;

namespace CR_SmartPaste
{
	public class SmartPasteRegexCollection : CollectionBase, IStorable
	{
		public SmartPasteRegexCollection()
			: base()
		{
		}
		public SmartPasteRegexCollection(DecoupledStorage storage)
			: this()
		{
			Load(storage);
		}
		#region CollectionBase implementation
		protected override void OnValidate(object value)
		{
			if (value == null)
				throw new ArgumentNullException("value");
			// The exact type is compared, so subclasses of SmartPasteRegex are rejected as well.
			if (value.GetType() != typeof(SmartPasteRegex))
				throw new ArgumentException(string.Format("'value' must be of type '{0}'", typeof(SmartPasteRegex).FullName), "value");
		}
		#endregion
		public int Add(SmartPasteRegex value)
		{
			// Use base class' functionality
			return base.List.Add(value);
		}
		public bool Contains(SmartPasteRegex value)
		{
			return (Find(value) != null);
		}
		/// <summary>
		/// Matches by value, not by reference: it returns the first entry whose fourteen listed
		/// properties all equal those of value, or null if none does, so Contains is true for a
		/// separate object with identical settings.
		/// </summary>
		public SmartPasteRegex Find(SmartPasteRegex value)
		{
			foreach(SmartPasteRegex sp in this)
				if (sp.AllowPartialLine == value.AllowPartialLine
					&& sp.FormatAfterPaste == value.FormatAfterPaste
					&& sp.Name == value.Name
					&& sp.Enabled == value.Enabled
					&& sp.MatchWith == value.MatchWith
					&& sp.MultiLine == value.MultiLine
					&& sp.ReadableContext == value.ReadableContext
					&& sp.ReplaceWith == value.ReplaceWith
					&& sp.Comment == value.Comment
					&& sp.IsRegEx == value.IsRegEx
					&& sp.PreserveWhiteSpace == value.PreserveWhiteSpace
					&& sp.OptionalWhiteSpace == value.OptionalWhiteSpace
					&& sp.StripWhiteSpace == value.StripWhiteSpace
					&& sp.StripComment == value.StripComment)
					return sp;
			return null;
		}

		public int IndexOf(SmartPasteRegex value)
		{
			// Use base class' functionality
			return base.List.IndexOf(value);
		}
		public void Insert(int index, SmartPasteRegex value)
		{
			// Use base class' functionality
			base.List.Insert(index, value);
		}
		public void Remove(SmartPasteRegex value)
		{
			// Use base class' functionality
			base.List.Remove(value);
		}
		// Indexer 
		public SmartPasteRegex this[int index]
		{
			get { return (SmartPasteRegex)List[index]; }
		}
		/// <summary>
		/// A linear scan using case-sensitive string equality; with duplicate names the lowest
		/// index wins, and a missing name gives null.
		/// </summary>
		public SmartPasteRegex this[String name]
		{
			get
			{
				for (int i = 0; i < this.Count; i++)
					if (this[i].Name == name)
						return this[i];
				return null;
			}
		}
		#region IStorable implementation
		public void Load(DecoupledStorage storage)
		{
			Clear();
			// After Clear, base.Count is 0, so a storage with no count yields an empty list.
			int count = storage.ReadInt32("Header", "Count", base.Count);
			for (int i = 0; i < count; i++)
				Add(SmartPasteRegex.FromStorage(storage, "Regex" + i.ToString()));
		}
		public void Save(DecoupledStorage storage)
		{
			// Clearing first leaves no sections from an earlier, longer list behind.
			storage.Clear();
			storage.WriteInt32("Header", "Count", Count);
			for (int i = 0; i < Count; i++)
				this[i].SaveToStorage(storage, "Regex" + i.ToString());
		}
		#endregion IStorable implementation
	}
}
