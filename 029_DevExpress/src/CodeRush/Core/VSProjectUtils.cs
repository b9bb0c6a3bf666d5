/*
 * Walks an EnvDTE ProjectItems collection, optionally descending into each item's child items, and
 * appends the wrapped items that pass a predicate to the caller's list.
 */
using System;
using System.Collections.Generic;
using EnvDTE;

namespace DevExpress.CodeRush.Core {
	class VSProjectUtils {

		internal static void CollectProjectItems(List<VSProjectItem> collection, ProjectItems projItems, bool recursive, Predicate<VSProjectItem> filter) {
			if (projItems == null || projItems.Count <= 0)
				return;

			// Entries that are not ProjectItem objects are skipped along with their children.
			foreach (Object item in projItems) {
				ProjectItem pi = item as ProjectItem;
				if (pi == null)
					continue;

				VSProjectItem projItem = new VSProjectItem(pi);
				// A null filter adds nothing but still lets recursion run; a parent is tested
				// before its children, so the list comes out in depth-first pre-order.
				if (filter != null && filter(projItem))
					collection.Add(projItem);

				if (recursive)
					CollectProjectItems(collection, pi.ProjectItems, recursive, filter);
			}
		}
	}

}
