using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.CodeAnalysis.TextFields;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.Refactorings {
	/// <summary>
	/// Binds the text fields of a change to its syntax: each field is an annotation (made by
	/// <see cref="CreateFieldAnnotation"/>) put on the node or token the user types into. Once the change is applied,
	/// <see cref="Bind"/> finds the annotated spans in the applied solution; the editor then activates, validates,
	/// accepts or leaves each field through this binder, which runs the field's actions and those of its document's
	/// field group.
	/// </summary>
	public class AnnotationBinder {
		public const string FieldKind = "DevExpress.TextField";
		readonly Dictionary<SyntaxAnnotation, FieldInfo> fields = new Dictionary<SyntaxAnnotation, FieldInfo>();
		readonly List<FieldInfo> order = new List<FieldInfo>();
		readonly Dictionary<string, List<Action<FieldInfoEventArgs>>> acceptGroups = new Dictionary<string, List<Action<FieldInfoEventArgs>>>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, List<Action<FieldInfoEventArgs>>> deactivateGroups = new Dictionary<string, List<Action<FieldInfoEventArgs>>>(StringComparer.OrdinalIgnoreCase);

		/// <summary>The undo step the change was applied in, set by the editor that applied it.</summary>
		public UndoPoint StartParentUndo { get; set; }

		public IReadOnlyList<FieldInfo> Fields => order;

		public SyntaxAnnotation CreateFieldAnnotation(Action<FieldInfoEventArgs> accept, Action<FieldInfoEventArgs> deactivate, string toolTip, Action<FieldInfoEventArgs> activate = null, Func<FieldInfoEventArgs, Task<bool>> validate = null) {
			var annotation = new SyntaxAnnotation(FieldKind, (order.Count + 1).ToString());
			var field = new FieldInfo(annotation, toolTip) { Accept = accept, Deactivate = deactivate, Activate = activate, Validate = validate };
			fields.Add(annotation, field);
			order.Add(field);
			return annotation;
		}

		static void AddToGroup(Dictionary<string, List<Action<FieldInfoEventArgs>>> groups, string filePath, Action<FieldInfoEventArgs> action) {
			if(action == null)
				return;
			string key = filePath ?? string.Empty;
			if(!groups.TryGetValue(key, out var actions))
				groups.Add(key, actions = new List<Action<FieldInfoEventArgs>>());
			actions.Add(action);
		}
		public void AddAcceptFieldGroup(string filePath, Action<FieldInfoEventArgs> accept) => AddToGroup(acceptGroups, filePath, accept);
		public void AddDeactivateFieldGroup(string filePath, Action<FieldInfoEventArgs> deactivate) => AddToGroup(deactivateGroups, filePath, deactivate);

		/// <summary>
		/// Finds each field's annotated node or token in the documents of the solution and records its span and
		/// document; returns the fields found, in the order they were created.
		/// </summary>
		public IReadOnlyList<FieldInfo> Bind(Solution solution) {
			var found = new List<FieldInfo>();
			if(solution == null)
				return found;
			foreach(var document in solution.Projects.SelectMany(p => p.Documents)) {
				if(!document.TryGetSyntaxRoot(out SyntaxNode root) && (root = document.GetSyntaxRootAsync().Result) == null)
					continue;
				if(!root.ContainsAnnotations)
					continue;
				foreach(var nodeOrToken in root.GetAnnotatedNodesAndTokens(FieldKind)) {
					foreach(var annotation in nodeOrToken.GetAnnotations(FieldKind)) {
						if(!fields.TryGetValue(annotation, out var field))
							continue;
						field.Span = nodeOrToken.Span;
						field.DocumentId = document.Id;
						field.FilePath = document.FilePath;
						found.Add(field);
					}
				}
			}
			return found.OrderBy(f => order.IndexOf(f)).ToList();
		}

		public void Activate(FieldInfo field) {
			field?.Activate?.Invoke(new FieldInfoEventArgs(field));
		}

		/// <summary>
		/// Commits a field: false (and nothing run) when its validation refuses; else its accept action and those of
		/// its document's group run.
		/// </summary>
		public async Task<bool> Accept(FieldInfo field) {
			if(field == null)
				return false;
			var args = new FieldInfoEventArgs(field);
			if(field.Validate != null && !await field.Validate(args).ConfigureAwait(false))
				return false;
			field.Accept?.Invoke(args);
			RunGroup(acceptGroups, args);
			return true;
		}

		public void Deactivate(FieldInfo field) {
			if(field == null)
				return;
			var args = new FieldInfoEventArgs(field);
			field.Deactivate?.Invoke(args);
			RunGroup(deactivateGroups, args);
		}

		static void RunGroup(Dictionary<string, List<Action<FieldInfoEventArgs>>> groups, FieldInfoEventArgs args) {
			if(groups.TryGetValue(args.FieldInfo.FilePath ?? string.Empty, out var actions))
				foreach(var action in actions.ToArray())
					action(args);
		}
	}
}
