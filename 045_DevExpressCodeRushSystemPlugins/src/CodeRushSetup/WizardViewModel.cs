/*
 * Root view model of the setup wizard. Its constructor loads the setup script and builds one page
 * view model per SetupOption, plus a final summary page; all pages share the script and have this
 * object as parent. UpdatePagesFromOptions and UpdateOptionsFromPages translate both ways between
 * each option's Decision flags and the options container it names, through the options storage
 * service. Assigning OptionsService runs the first; a finishing page runs the second.
 */
using System;
using System.Linq;
using DevExpress.Mvvm.POCO;
using System.Collections.ObjectModel;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Foundation.Markers.Options;

namespace DevExpress.CodeRush.SystemPlugins.CodeRushSetup {
	/// <summary>
	/// Bit flags, so a page can hold several choices. UpdatePagesFromOptions builds combinations
	/// such as Action1|Skip = 5.
	/// </summary>
	[Flags]
	public enum Decision : short {
		None = 0x0,
		Action1 = 0x1,
		Action2 = 0x2,
		Skip = 0x4,
		Action3 = 0x8
	}
	public class WizardViewModel {
		public WizardViewModel() {
			setupScript = SetupScript.Load("SetupOptions.xml");
			Items = new ObservableCollection<object>();
			foreach (SetupOption option in setupScript.SetupOptions) {
				WizardPageBase viewModel = null;
				// These two titles get the radio subclass; every other option gets the plain
				// animated page.
				if ((option.Title == "Code Template Expansion") || (option.Title == "Markers")) {
					viewModel = ViewModelSource.Create<AnimatedWizardPageViewModelWithRadio>();
				}
				else {
					viewModel = ViewModelSource.Create<AnimatedWizardPageViewModel>();
				}
				viewModel.OptionsPage = option;
				viewModel.SetupScript = setupScript;
				viewModel.SetParentViewModel(this);
				Items.Add(viewModel);
			}
			// The summary page has no OptionsPage, so it gets a fixed StepName and is appended
			// last.
			FinalSettings = ViewModelSource.Create<FinalSettingsWizardPageViewModel>();
			FinalSettings.StepName = "FinalPage";
			FinalSettings.SetParentViewModel(this);
			FinalSettings.SetupScript = setupScript;
			Items.Add(FinalSettings);
		}
		IOptionsStorageService optionsServiceCore;
		SetupScript setupScript;
		private void ManageOptions(Action<SetupOption, OptionsContainer> action) {
			foreach (SetupOption option in setupScript.SetupOptions) {
				// Each option names its container by assembly and type. The full assembly name
				// adds a fixed version and public key token.
				string assemblyNameTemplate = "{0}, Version = {1}, Culture = neutral, PublicKeyToken = 79868b8147b5eae4";
				string assemblyName = String.Format(assemblyNameTemplate, option.OptionsContainerAssemblyName, "17.1.7.0");
				OptionsContainer container = AppDomain.CurrentDomain.CreateInstanceAndUnwrap(assemblyName, option.OptionsContainerTypeName) as OptionsContainer;
				// The freshly created instance only supplies its type. The stored Neutral instance
				// from OptionsService replaces it, and that instance is what the action edits and
				// saves.
				container = OptionsService.GetOptions(container.GetType(), "Neutral");
				ISupportOptionService supportOptionsService = container as ISupportOptionService;
				if (supportOptionsService != null)
					supportOptionsService.OptionsService = OptionsService;
				if (container != null)
					action.Invoke(option, container);
			}
		}
		public static WizardViewModel Create() {
			return ViewModelSource.Create<WizardViewModel>(() => new WizardViewModel());
		}
		public void UpdateOptionsFromPages() {
			ManageOptions((page, optionsContainer) => {
				IComplexQuickOptionDisable complexPropertySetter = optionsContainer as IComplexQuickOptionDisable;
				// A plain setting is on only for exactly Action1: Action1|Skip (5) or Skip alone
				// gives false.
				bool value = page.Decision == Decision.Action1;
				if (complexPropertySetter != null) {
					// A '#' in the property name marks an option whose state is spread over its
					// Action and Skip commands.
					if (page.OptionsContainerPropertyName.Contains("#")) {
						// For these two steps the choice is single: exactly one flag turns its
						// command on. A combined value such as Action1|Skip matches no case and
						// changes nothing, and other commands are not switched off.
						if (page.StepName == "TemplateExpansionKey" || page.StepName == "Markers") {
							switch (page.Decision) {
								case Decision.Action1:
									complexPropertySetter.ChangeStatus(page.Action1.Command, true);
									break;
								case Decision.Action2:
									complexPropertySetter.ChangeStatus(page.Action2.Command, true);
									break;
								case Decision.Action3:
									complexPropertySetter.ChangeStatus(page.Action3.Command, true);
									break;
								case Decision.Skip:
									complexPropertySetter.ChangeStatus(page.Skip.Command, true);
									break;
							}
						}
						else {
							// None disables the whole option through "Enable". Any other value
							// sets each command to whether its flag is present; Enum.GetValues
							// also yields None, which matches no case. For Action1|Skip, the
							// Action1 and Skip commands go on and Action2 and Action3 go off.
							if (page.Decision == Decision.None)
								complexPropertySetter.ChangeStatus("Enable", false);
							else {
								foreach (Decision decision in Enum.GetValues(typeof(Decision))) {
									value = (page.Decision & decision) > 0;
									switch (decision) {
										case Decision.Action1:
											complexPropertySetter.ChangeStatus(page.Action1.Command, value);
											break;
										case Decision.Action2:
											complexPropertySetter.ChangeStatus(page.Action2.Command, value);
											break;
										case Decision.Action3:
											complexPropertySetter.ChangeStatus(page.Action3.Command, value);
											break;
										case Decision.Skip:
											complexPropertySetter.ChangeStatus(page.Skip.Command, value);
											break;
									}
								}
							}
						}
					}
					else {
						complexPropertySetter.ChangeStatus(page.OptionsContainerPropertyName, value);
					}
				}
				else {
					optionsContainer.SetProperty<object>(page.OptionsContainerPropertyName, value);
				}
				// Every container is saved, whether or not its page changed.
				OptionsService.SaveOptions(optionsContainer, "Neutral");
			});
		}
		public void UpdatePagesFromOptions() {
			using (new InputLanguageHelper()) {
				ManageOptions((page, optionsContainer) => {
					bool value;
					IComplexQuickOptionDisable complexPropertySetter = optionsContainer as IComplexQuickOptionDisable;
					if (complexPropertySetter != null) {
						if (page.OptionsContainerPropertyName.Contains("#")) {
							bool action1Status = complexPropertySetter.Status(page.Action1.Command);
							bool action2Status = complexPropertySetter.Status(page.Action2.Command);
							bool action3Status = complexPropertySetter.Status(page.Action3.Command);
							bool skipStatus = complexPropertySetter.Status(page.Skip.Command);
							// Each enabled command contributes its flag: Action1 and Skip enabled
							// give 1 + 4 = 5, Action1|Skip. The return skips the bool mapping
							// below.
							Decision value1 = (Decision)(
								(action3Status ? (short)Decision.Action3 : 0) + 
								(skipStatus ? (short)Decision.Skip : 0) + 
								(action2Status ? (short)Decision.Action2 : 0) + 
								(action1Status ? (short)Decision.Action1 : 0));
							page.Decision = value1;
							return;
						}
						else {
							value = complexPropertySetter.Status(page.OptionsContainerPropertyName);
						}
					}
					else {
						value = optionsContainer.GetProperty<bool>(page.OptionsContainerPropertyName);
					}
					// A bool setting maps only to Action1 or None, mirroring
					// UpdateOptionsFromPages.
					if (value) {
						page.Decision = Decision.Action1;
						return;
					}
					page.Decision = Decision.None;
				});
			}
		}
		public FinalSettingsWizardPageViewModel FinalSettings{get; private set;}
		public virtual bool IsDisposed { get; set; }
		public ObservableCollection<object> Items { get; private set; }
		public IOptionsStorageService OptionsService {
			get { return optionsServiceCore; }
			// Setting the service immediately reloads every page's Decision from stored options,
			// overwriting choices already made on the pages.
			set {
				optionsServiceCore = value;
				UpdatePagesFromOptions();
			}
		}
	}
}
