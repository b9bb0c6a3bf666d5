using DevExpress.CodeRush.Core;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;
namespace DevExpress.ZenmeRix.MefComponents.SmartTags {
	[Export(typeof(ISmartTagSource))]
	[Name("ZenmeRixSmartTagSource")]
	[Order(Before = "default")]
	[ContentType("text")]
	class ZenmeRixSmartTagSource : ISmartTagSource {
		#region Instance Methods
		/// <summary>
		/// Gets a collection of SmartTagActionSets for the specified text view
		/// </summary>
		public static IEnumerable<SmartTagActionSet> GetSmartTagActionsSet(IWpfTextView wpfTextView) {
			// Always yields one set, even when it holds no actions.
			yield return new SmartTagActionSet(
				new ReadOnlyCollection<ISmartTagAction>(GetSmartTagActions(wpfTextView, false)
			));
		}
		/// <param name="wpfTextView"></param>
		/// <param name="parseIfNeeded">if this is false, we will return the list of existing SmartTagActionSets for the
		/// wpfTextView's current caret location.  Otherwise, we will ask CodeRush to run the Smart Tag calculation logic,
		/// which calls into the parse API, and may take some time.</param>
		public static IList<ISmartTagAction> GetSmartTagActions(IWpfTextView wpfTextView, bool parseIfNeeded) {
			var actions = new List<ISmartTagAction>();
			ContentProvider[] content = null;
			// Parsing may be slow, so it runs only when asked; otherwise the providers already
			// known for the caret are used.
			if (parseIfNeeded)
				content = DevExpress.CodeRush.Core.CodeRush.Content.GetAvailableContentProvidersAfterParse();
			else {
				content = DevExpress.CodeRush.Core.CodeRush.Content.AvailableProviders;
			}
			if (content != null && content.Length > 0)
				foreach (var item in content)
					actions.Add(new ZenmeRixSmartTagAction(item, wpfTextView));
			return actions;
		}
		/// <summary>
		/// Sets the applicable span of the session from its "applicability" property.
		/// </summary>
		/// <param name="session"></param>
		public void CalculateSmartTagSession(ISmartTagSession session) {
			ITrackingSpan trackingSpan;
			// Sessions without an "applicability" span are left alone; this source neither sets
			// the span nor adds actions to them.
			if (!session.Properties.TryGetProperty("applicability", out trackingSpan)) return;
			session.ApplicableToSpan = trackingSpan;
		}

		public void CancelCalculation(ISmartTagSession session) {
		}

		public void AugmentSmartTagSession(ISmartTagSession session, IList<SmartTagActionSet> smartTagActionSets) {
			ITrackingSpan trackingSpan;
			if (!session.Properties.TryGetProperty("applicability", out trackingSpan)) return;
			session.ApplicableToSpan = trackingSpan;
			// get smart tags and add to ActionSets
			var actionSets = GetSmartTagActionsSet(session.TextView as IWpfTextView);
			if (smartTagActionSets == null || actionSets == null)
				return;
			// Actions are appended to the shared list, so sets from other sources stay in place.
			foreach (SmartTagActionSet actionSet in actionSets)
				smartTagActionSets.Add(actionSet);
		}
		public void Dispose() {
			//nothing to do
		}
		#endregion
	}
}
