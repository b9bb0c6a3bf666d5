/*
 * Base view model for one setup wizard page. It exposes the bound SetupOption's texts and Decision
 * for binding, writing the Decision back into the option. It reports usage events named
 * step_event. On finish, it reports every option's decision, then has the parent WizardViewModel
 * write all decisions into stored options. Last, it marks every page and the parent disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Mvvm.POCO;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Xpf.Core.Native;
using System.ComponentModel;
using DevExpress.Xpf.Core;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Foundation.Shortcuts;

namespace DevExpress.CodeRush.SystemPlugins.CodeRushSetup {
	public abstract class WizardPageBase : ISupportWizardFinishCommand {
		public WizardPageBase() {
			CanFinish = true;
			ShowFinish = true;
		}
		/// <summary>
		/// Lists the chosen parts in a fixed order, Skip first and then each action's button text,
		/// joined by '|'; None gives "None". For example, Action1|Skip gives "Skip|" followed by
		/// the Action1 button text.
		/// </summary>
		private string GetDecisionEventName(SetupOption page) {
			if (page == null)
				return null;
			List<string> items = new List<string>();
			if ((page.Decision & Decision.Skip) != 0)
				items.Add("Skip");
			if ((page.Decision & Decision.Action1) != 0)
				items.Add(page.Action1.ButtonText);
			if ((page.Decision & Decision.Action2) != 0)
				items.Add(page.Action2.ButtonText);
			if ((page.Decision & Decision.Action3) != 0)
				items.Add(page.Action3.ButtonText);
			if (items.Count == 0)
				items.Add("None");
			return String.Join("|", items.ToArray());
		}
		private string GetEventText(string stepName, string eventName) {
			// Missing parts become UnknownStep or UnknownEvent, so the result always has both
			// halves.
			if (string.IsNullOrEmpty(stepName))
				stepName = "UnknownStep";
			if (string.IsNullOrEmpty(eventName))
				eventName = "UnknownEvent";
			return string.Format("{0}_{1}", stepName, eventName);
		}
		/// <summary>
		/// These getters dereference OptionsPage, so it must be assigned before the view binds to
		/// them.
		/// </summary>
		public virtual string Header { get { return OptionsPage.Title; } }
		public virtual string RTFUri { get { return OptionsPage.Description; } }
		public virtual string LearnMoreUri { get { return OptionsPage.LearnMoreLink; } }
		public virtual string Action1Text { get { return OptionsPage.Action1.ButtonText; } }
		public virtual string Action1HintText { get { return OptionsPage.Action1.HintText; } }
		public virtual string Action2Text { get { return OptionsPage.Action2.ButtonText; } }
		public virtual string Action2HintText { get { return OptionsPage.Action2.HintText; } }
		public virtual string Action3Text { get { return OptionsPage.Action3.ButtonText; } }
		public virtual string SkipText { get { return OptionsPage.Skip.ButtonText; } }
		public virtual string SkipHintText { get { return OptionsPage.Skip.HintText; } }
		public SetupOption OptionsPage { get; set; }
		[BindableProperty(true)]
		public virtual Decision Decision { get { return OptionsPage.Decision; } set { OptionsPage.Decision = value; } }
		public virtual bool CanFinish{get; set;}
		public virtual bool ShowFinish { get; set; }
		internal void SendEvent(string eventName) {
			SendEvent(StepName, eventName);
		}
		protected void SendEvent(string stepName, string eventName) {
			string eventText = GetEventText(stepName, eventName);
			if (string.IsNullOrEmpty(eventText))
				return;
			WizardUsageStats.SendWindows(eventText);
		}
		private void SendDecisionEvent(SetupOption page) {
			string eventName = GetDecisionEventName(page);
			if (string.IsNullOrEmpty(eventName))
				return;
			// Decision events use "Decision_" plus the option's own step name as their step, for
			// example Decision_Markers_None.
			SendEvent("Decision_" + page.StepName, eventName);
		}
		private void SendEventsForOptions(WizardViewModel viewModel) {
			if (viewModel == null)
				return;
			if (SetupScript == null)
				return;
			// Reports every option in the shared script, not just this page's, so one finishing
			// page covers the whole wizard.
			foreach (SetupOption option in SetupScript.SetupOptions) {
				SendDecisionEvent(option);
			}
		}
		/// <summary>
		/// Order matters here. Decision events go out before UpdateOptionsFromPages saves the
		/// options. Disposal flags are set before the finish event for this page's step. Without a
		/// parent view model, only the finish event is sent.
		/// </summary>
		internal void SendFinished(string eventText) {
			using (new InputLanguageHelper()) {
				WizardViewModel viewModel = this.GetParentViewModel<WizardViewModel>();
				if (viewModel != null) {
					SendEventsForOptions(viewModel);
					viewModel.UpdateOptionsFromPages();
					foreach (object item in viewModel.Items) {
						((WizardPageBase)item).IsDisposed = true;
					}
					viewModel.IsDisposed = true;
				}
				SendEvent(eventText);
			};
		}
		public void OnFinish(CancelEventArgs e) {
			try {
				SendFinished("Finished");
			} catch (Exception ex) {
				Log.SendException(ex);
			}
		}
		public SetupScript SetupScript { get; set; }
		/// <summary>
		/// The setter discards values. FinalSettingsWizardPageViewModel overrides StepName with a
		/// storable property, so its step can be named without an OptionsPage.
		/// </summary>
		public virtual string StepName { get { return OptionsPage.StepName; } set { } }
		public virtual bool IsDisposed { get; set; }
	}
}
