/*
 * Wraps either an existing language element or just a name for an item still to be created. New
 * items are shown with a "(New) " prefix, and equality compares the name and whether the item
 * exists.
 */
using System;

using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer
{
	class TestItem<T> : IEquatable<TestItem<T>> where T : LanguageElement
	{
		private T _Item;
		private string _Name;
		public TestItem(T item)
		{
			_Item = item;
		}
		public string DisplayName
		{
			// Example: with no element and a name of "FooTests", this shows "(New) FooTests"; an
			// existing element shows its own name and ignores _Name.
			get { return Existing == null ? "(New) " + (_Name ?? string.Empty) : Existing.Name ?? string.Empty; }
			// Strips the six-character "(New) " prefix so that assigning a displayed name back
			// does not store the prefix.
			set { _Name = value != null && value.StartsWith("(New) ") ? value.Substring(6) : value; }
		}
		public string Name { get { return Existing == null ? (_Name ?? string.Empty) : Existing.Name ?? string.Empty; } set { _Name = value; } }
		public T Existing { get { return _Item; } }
		public bool Equals(TestItem<T> other)
		{
			if (other == null)
				return false;
			// An existing item and a new item are never equal, even when their names match.
			if ((other.Existing != null) != (Existing != null))
				return false;
			return Name == other.Name;
		}
		public override bool Equals(object obj)
		{
			return Equals(obj as TestItem<T>);
		}
		public override int GetHashCode()
		{
			// Name never returns null, so this does not throw, and equal items share a Name.
			return Name.GetHashCode();
		}
	}
}
