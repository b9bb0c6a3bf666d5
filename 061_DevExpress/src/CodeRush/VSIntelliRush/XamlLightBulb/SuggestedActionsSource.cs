using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.LightBulb;
using DevExpress.CodeRush.Platform.Diagnostics;
using Microsoft.VisualStudio.Imaging.Interop;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text;
using TextSpan = Microsoft.CodeAnalysis.Text.TextSpan;

namespace DevExpress.CodeRush.VSIntelliRush.XamlLightBulb {
	/// <summary>
	/// The editor's light-bulb source over the engine's action providers: for the span asked about in the active
	/// document, the actions the providers offer that say they are available, in the providers' order, a new set
	/// starting at each action that begins a group. Markup (XAML) documents have no code workspace, so their
	/// providers get no workspace kind.
	/// </summary>
	public class SuggestedActionsSource : ISuggestedActionsSource {
		readonly IActiveContextServices activeContext;
		readonly IEnumerable<ILightBulbActionProvider> providers;
		readonly bool isMarkup;

		public SuggestedActionsSource(IActiveContextServices activeContext, IEnumerable<ILightBulbActionProvider> providers, bool isMarkup) {
			this.activeContext = activeContext;
			this.providers = providers ?? Enumerable.Empty<ILightBulbActionProvider>();
			this.isMarkup = isMarkup;
		}

		public event EventHandler<EventArgs> SuggestedActionsChanged { add { } remove { } }

		async Task<List<(ILightBulbAction action, LightBulbActionContext context)>> GetAvailableActions(SnapshotSpan range, CancellationToken cancellationToken) {
			var result = new List<(ILightBulbAction, LightBulbActionContext)>();
			var document = activeContext?.GetActiveTextDocument();
			if(document == null)
				return result;
			var span = TextSpan.FromBounds(range.Start.Position, range.End.Position);
			string workspaceKind = isMarkup ? null : activeContext.GetActiveDocument()?.Project.Solution.Workspace.Kind;
			var context = new LightBulbActionContext(document, span, workspaceKind);
			foreach(var provider in providers) {
				try {
					var actions = await provider.GetAvailableActions(context, cancellationToken).ConfigureAwait(false);
					if(actions == null)
						continue;
					foreach(var action in actions)
						if(await action.IsAvailable(document, span, cancellationToken).ConfigureAwait(false))
							result.Add((action, context));
				}
				catch(Exception ex) when(!(ex is OperationCanceledException)) {
					Log.SendException(ex);
				}
			}
			return result;
		}

		public IEnumerable<SuggestedActionSet> GetSuggestedActions(ISuggestedActionCategorySet requestedActionCategories, SnapshotSpan range, CancellationToken cancellationToken) {
			var sets = new List<SuggestedActionSet>();
			var group = new List<ISuggestedAction>();
			foreach(var (action, context) in GetAvailableActions(range, cancellationToken).Result) {
				if(action.BeginGroup && group.Count > 0) {
					sets.Add(new SuggestedActionSet(PredefinedSuggestedActionCategoryNames.Refactoring, group));
					group = new List<ISuggestedAction>();
				}
				group.Add(new LightBulbSuggestedAction(action, context));
			}
			if(group.Count > 0)
				sets.Add(new SuggestedActionSet(PredefinedSuggestedActionCategoryNames.Refactoring, group));
			return sets;
		}

		public async Task<bool> HasSuggestedActionsAsync(ISuggestedActionCategorySet requestedActionCategories, SnapshotSpan range, CancellationToken cancellationToken) {
			return (await GetAvailableActions(range, cancellationToken).ConfigureAwait(false)).Count > 0;
		}

		public bool TryGetTelemetryId(out Guid telemetryId) {
			telemetryId = Guid.Empty;
			return false;
		}

		public void Dispose() {
		}

		/// <summary>One engine action as a light-bulb item: invoking it applies the action to the span it was offered for.</summary>
		class LightBulbSuggestedAction : ISuggestedAction {
			readonly ILightBulbAction action;
			readonly LightBulbActionContext context;
			public LightBulbSuggestedAction(ILightBulbAction action, LightBulbActionContext context) {
				this.action = action;
				this.context = context;
			}
			public string DisplayText => action.DisplayText;
			public ImageMoniker IconMoniker => default(ImageMoniker);
			public string IconAutomationText => null;
			public string InputGestureText => null;
			public bool HasActionSets => false;
			public bool HasPreview => false;
			public Task<IEnumerable<SuggestedActionSet>> GetActionSetsAsync(CancellationToken cancellationToken) => Task.FromResult<IEnumerable<SuggestedActionSet>>(null);
			public Task<object> GetPreviewAsync(CancellationToken cancellationToken) => Task.FromResult<object>(null);
			public void Invoke(CancellationToken cancellationToken) {
				action.Apply(context.Document, context.Span, cancellationToken).Wait(cancellationToken);
			}
			public bool TryGetTelemetryId(out Guid telemetryId) {
				telemetryId = Guid.Empty;
				return false;
			}
			public void Dispose() {
			}
		}
	}
}
