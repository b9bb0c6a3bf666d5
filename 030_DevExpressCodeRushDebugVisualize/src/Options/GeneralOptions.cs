/*
 * Defines the stored Debug Visualizer settings under Editor / Debug Visualizer. Each option is
 * read and written through the base class's GetProperty and SetProperty, with a lambda naming the
 * property. Defaults come from OptionDefaultValue: the boolean features are on, the Output window
 * and VS-error diagnostics are off, expression values use line transformation, and the node map
 * defaults to Always. The class is also exported as a quick on/off switch, where Status mirrors
 * Enabled and ChangeStatus sets it.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.Foundation.Options;

namespace DevExpress.CodeRush.DebugVisualizer.Options {
	[OptionsContainer("Editor", "Debug Visualizer")]
	[Export(typeof(IQuickOptionDisable))]
	public class GeneralOptions : OptionsContainer, IQuickOptionDisable, IGeneralOptions {
		/// <summary>
		/// These are the same strings used in the OptionsContainer attribute and in the page
		/// registration; PageName also serves as OptionName.
		/// </summary>
		public const string CategoryName = "Editor";
		public const string PageName = "Debug Visualizer";
		[Option(Description = "Enable"), OptionDefaultValue(true)]
		public bool Enabled {
			// The expression picks which property to read or write, and the value itself lives in
			// the base container.
			get { return GetProperty<bool>(() => Enabled); }
			set { SetProperty<bool>(() => Enabled, value); }
		}
		[Option, OptionDefaultValue(true)]
		public bool ShowBooleanConditionIcons {
			get { return GetProperty<bool>(() => ShowBooleanConditionIcons); }
			set { SetProperty<bool>(() => ShowBooleanConditionIcons, value); }
		}
		[Option, OptionDefaultValue(true)]
		public bool ShowRecurrentCallCounters {
			get { return GetProperty<bool>(() => ShowRecurrentCallCounters); }
			set { SetProperty<bool>(() => ShowRecurrentCallCounters, value); }
		}
		[Option, OptionDefaultValue(true)]
		public bool ShowVariableAndExpressionValues {
			get { return GetProperty<bool>(() => ShowVariableAndExpressionValues); }
			set { SetProperty<bool>(() => ShowVariableAndExpressionValues, value); }
		}
		[Option, OptionDefaultValue(ShowExpressionValues.UseLineTransformation)]
		public ShowExpressionValues ShowVariableAndExpressionValuesMode {
			get { return GetProperty<ShowExpressionValues>(() => ShowVariableAndExpressionValuesMode); }
			set { SetProperty<ShowExpressionValues>(() => ShowVariableAndExpressionValuesMode, value); }
		}
		[Option, OptionDefaultValue(true)]
		public bool ShowHistoricalVariableAndExpressionValues {
			get { return GetProperty<bool>(() => ShowHistoricalVariableAndExpressionValues); }
			set { SetProperty<bool>(() => ShowHistoricalVariableAndExpressionValues, value); }
		}
		[Option, OptionDefaultValue(true)]
		public bool HighlightConclusiveBooleanSubexpressions {
			get { return GetProperty<bool>(() => HighlightConclusiveBooleanSubexpressions); }
			set { SetProperty<bool>(() => HighlightConclusiveBooleanSubexpressions, value); }
		}
		[Option, OptionDefaultValue(ShowNodeMap.Always)]
		public ShowNodeMap ShowNodeMap {
			get { return GetProperty<ShowNodeMap>(() => ShowNodeMap); }
			set { SetProperty<ShowNodeMap>(() => ShowNodeMap, value); }
		}
		[Option, OptionDefaultValue(true)]
		public bool AnimateLineTransformations {
			get { return GetProperty<bool>(() => AnimateLineTransformations); }
			// The generic argument is inferred as bool here, so this matches the explicit
			// SetProperty<bool> calls.
			set { SetProperty(() => AnimateLineTransformations, value); }
		}
		[Option, OptionDefaultValue(true)]
		public bool FadeOutDeadCodePaths {
			get { return GetProperty<bool>(() => FadeOutDeadCodePaths); }
			set { SetProperty<bool>(() => FadeOutDeadCodePaths, value); }
		}
		/// <summary>
		/// Off by default, like ShowDebuggerEngineErrors. These two options carry their own
		/// DisplayName and Description attributes.
		/// </summary>
		[Option, OptionDefaultValue(false)]
		[DisplayName("Use Output Window")]
		[Description("Display detailed diagnostic info in Debug Visualizer pane in Output window.")]
		public bool UseOutputWindow {
			get { return GetProperty<bool>(() => UseOutputWindow); }
			set { SetProperty(() => UseOutputWindow, value); }
		}
		[Option, OptionDefaultValue(false)]
		[DisplayName("Show VS Errors")]
		[Description("Show errors originated in VS evaluation engine.")]
		public bool ShowDebuggerEngineErrors {
			get { return GetProperty<bool>(() => ShowDebuggerEngineErrors); }
			set { SetProperty(() => ShowDebuggerEngineErrors, value); }
		}
		public string OptionName {
			get { return PageName; }
		}
		/// <summary>
		/// The quick-toggle state is just Enabled, so switching the toggle leaves every other
		/// option unchanged.
		/// </summary>
		public bool Status { get { return Enabled; } }
		/// <summary>
		/// Returns this same container after setting Enabled.
		/// </summary>
		public OptionsContainer ChangeStatus(bool newStatus) {
			this.Enabled = newStatus;
			return this;
		}
	}
}
