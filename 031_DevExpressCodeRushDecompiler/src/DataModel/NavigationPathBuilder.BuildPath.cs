using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;
using DevExpress.CodeRush.Wpf.TreeView.Navigation;
using DevExpress.CodeRush.Decompiler.DataModel.DisassemblerTreeList;

namespace DevExpress.CodeRush.Decompiler.DataModel {
	public partial class NavigationPathBuilder {
		/// <summary>The path of a link's target: its assembly's full name, a line break, its navigation name.</summary>
		public static string NavPath(string assemblyFullName, string navName) {
			return assemblyFullName + Environment.NewLine + navName;
		}
		/// <summary>
		/// The rows that lead to a navigation path (assembly full name, line break, navigation name) among the loaded
		/// assemblies' rows: the destination on top, its assembly at the bottom; empty when nothing matches. A path of an
		/// assembly alone gives its row.
		/// </summary>
		public Stack<ITreeListRow> BuildPath(string path, IEnumerable<ITreeListRow> rows) {
			var result = new Stack<ITreeListRow>();
			if (string.IsNullOrEmpty(path) || rows == null)
				return result;
			int split = path.IndexOf(Environment.NewLine, StringComparison.Ordinal);
			string assembly = split < 0 ? path : path.Substring(0, split);
			string navName = split < 0 ? null : path.Substring(split + Environment.NewLine.Length);
			ITreeListRow root = rows.FirstOrDefault(r => (r as IAssemblyItem)?.FullName == assembly);
			if (root == null)
				return result;
			var found = new List<ITreeListRow> { root };
			if (!string.IsNullOrEmpty(navName) && !Find(root, path, navName, found))
				return result;
			foreach (ITreeListRow row in found)
				result.Push(row);
			return result;
		}
		bool Find(ITreeListRow row, string path, string navName, List<ITreeListRow> found) {
			var children = (row as IHasChildRows)?.Children;
			if (children == null)
				return false;
			foreach (IMetadataTreeListRow child in children) {
				string childPath = (child as ISupportNavigation)?.NavigationPath(this);
				bool leads;
				if (child is NamespaceItem)
					leads = string.IsNullOrEmpty(child.Name) || navName.StartsWith(child.Name + ".", StringComparison.Ordinal);
				else if (childPath == null)
					continue;
				else if (childPath == path) {
					found.Add(child);
					return true;
				} else
					leads = child is TypeDefItem && path.StartsWith(childPath, StringComparison.Ordinal);
				if (!leads)
					continue;
				found.Add(child);
				if (Find(child, path, navName, found))
					return true;
				found.RemoveAt(found.Count - 1);
			}
			return false;
		}
	}
}
