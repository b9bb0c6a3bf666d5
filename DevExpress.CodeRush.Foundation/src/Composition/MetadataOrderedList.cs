using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.CodeRush.Platform.Composition {
	/// <summary>
	/// Imported exports with their ordering metadata. Sort puts each one after the exports it names in "After" and
	/// before those it names in "Before"; exports that no rule relates keep their order. A cycle leaves the exports
	/// that take part in it in their order after the others.
	/// </summary>
	public class MetadataOrderedList<T> : List<Lazy<T, OrderableMetadata>> {
		public new void Sort() {
			List<Lazy<T, OrderableMetadata>> items = this.ToList();
			int count = items.Count;
			List<int>[] successors = new List<int>[count];
			int[] predecessorCount = new int[count];
			for (int i = 0; i < count; i++)
				successors[i] = new List<int>();
			Action<int, int> addEdge = (from, to) => {
				if (from == to || successors[from].Contains(to))
					return;
				successors[from].Add(to);
				predecessorCount[to]++;
			};
			for (int i = 0; i < count; i++) {
				OrderableMetadata metadata = items[i].Metadata;
				if (metadata == null)
					continue;
				for (int j = 0; j < count; j++) {
					string otherName = items[j].Metadata?.Name;
					if (string.IsNullOrEmpty(otherName))
						continue;
					if (metadata.Before.Contains(otherName))
						addEdge(i, j);
					if (metadata.After.Contains(otherName))
						addEdge(j, i);
				}
			}
			List<int> sorted = new List<int>();
			bool[] done = new bool[count];
			while (sorted.Count < count) {
				int next = -1;
				for (int i = 0; i < count && next < 0; i++)
					if (!done[i] && predecessorCount[i] == 0)
						next = i;
				for (int i = 0; i < count && next < 0; i++)
					if (!done[i])
						next = i;
				done[next] = true;
				sorted.Add(next);
				foreach (int successor in successors[next])
					predecessorCount[successor]--;
			}
			Clear();
			AddRange(sorted.Select(i => items[i]));
		}
	}
}
