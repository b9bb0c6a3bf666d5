using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Mvvm;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.Foundation.References {
	/// <summary>Hands the references window's document manager to a view model as one of its services.</summary>
	public static class DocumentManagerExt {
		public static void RegisterServices(this DevExpress.CodeRush.References.IDocumentManager manager, object viewModel) {
			(viewModel as ISupportServices)?.ServiceContainer.RegisterService(manager);
		}
	}
}

namespace DevExpress.CodeRush.Foundation.References.Extensions {
	public static class LocationsExt {
		/// <summary>
		/// The locations in the solution's order: by project, then by document within its project, then by place in
		/// the document; locations of no document of the solution come last, by file and place.
		/// </summary>
		public static IEnumerable<Location> Sort(this IEnumerable<Location> locations, Solution solution) {
			var order = new Dictionary<SyntaxTree, Tuple<int, int>>();
			Tuple<int, int> GetOrder(SyntaxTree tree) {
				if (tree == null)
					return Tuple.Create(int.MaxValue, int.MaxValue);
				if (order.TryGetValue(tree, out var result))
					return result;
				result = Tuple.Create(int.MaxValue, int.MaxValue);
				Document document = solution?.GetDocument(tree);
				if (document != null) {
					var projects = solution.ProjectIds.ToList();
					result = Tuple.Create(projects.IndexOf(document.Project.Id), document.Project.DocumentIds.ToList().IndexOf(document.Id));
				}
				order[tree] = result;
				return result;
			}
			return locations.OrderBy(l => GetOrder(l.SourceTree).Item1).ThenBy(l => GetOrder(l.SourceTree).Item2)
				.ThenBy(l => l.SourceTree?.FilePath, StringComparer.OrdinalIgnoreCase).ThenBy(l => l.SourceSpan.Start).ToList();
		}
	}
}
