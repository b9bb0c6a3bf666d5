/*
 * Analysis row for a single event. Its children are three fixed subgroups, for subscriptions,
 * unsubscriptions and raises. Each subgroup is its own analysis row and searches the scope when it
 * is expanded. The row takes the event's name, display text and icon from metadata, and it builds
 * a navigation path back to the event.
 */
using System.Collections.Generic;
using System.Reflection.Metadata;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.DisplayText;
using DevExpress.CodeRush.Wpf.TreeView.Navigation;

namespace DevExpress.CodeRush.Decompiler.DataModel.Analyze
{
	public class EventAnalyzeItem : AnalyzedItemBase, ISupportMetadataNavigation
	{
		static IEnumerable<IMetadataTreeListRow> ChildrenCollector(IAssemblyItem scope, IMetadataTreeListRow currentItem, IAssemblyItem assemblyItem)
		{
			// The subgroups are created only on the owning assembly's pass, so a scope of several
			// assemblies still gives exactly three children. The actual searching is deferred to
			// each child.
			if (scope != assemblyItem)
				yield break;
			var item = (EventAnalyzeItem)currentItem;
			yield return new EventSubscribedItem(assemblyItem, item.Definition, item.Provider);
			yield return new EventUnsubscribedItem(assemblyItem, item.Definition, item.Provider);
			yield return new EventRaisedUsagesItem(assemblyItem, item.Definition, item.Provider);
		}

		public EventAnalyzeItem(IAssemblyItem item, EventDefinition definition, IMetadataScopeProvider provider)
			: base(item, ChildrenCollector, provider)
		{
			Definition = definition;
		}
		public EventDefinition Definition { get; private set; }

		/// <summary>
		/// Raw metadata name, read from the owning assembly's string heap. The display name is
		/// formatted separately.
		/// </summary>
		protected override string GetName() { return Owner.Reader.GetString(Definition.Name); }
		protected override string GetDisplayName() { return Definition.GetDisplayName(Owner, DisplayTextOptions.DisplayName); }
		public override IconKind IconKind {
			get {
				return Definition.GetIconKind(Owner.Reader);
			}
		}
		public IAssemblyItem TargetAssembly { get { return Owner; } }

		/// <summary>
		/// The builder argument is not used. The path pairs the owning assembly with the event's
		/// verbose, full metadata name.
		/// </summary>
		public string NavigationPath(INavigationPathBuilder builder) {
			return NavigationPathBuilder.NavPath(TargetAssembly, Definition.NavName(TargetAssembly, DisplayTextOptions.FullNamesVerbose | DisplayTextOptions.Metadata));
		}
	}
}
