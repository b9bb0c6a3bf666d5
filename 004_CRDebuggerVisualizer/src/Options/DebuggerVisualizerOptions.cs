/*
 * Holds the debugger visualizer's general switches, display mode, node map mode and disabled
 * languages, persisted under one storage section. Current is loaded lazily from storage on first
 * read. SaveOptions writes every persisted property and then makes the saved object Current. The
 * Default instance supplies the fallback for each read. DisplayStrategy maps the selected
 * value-display mode to one of three shared strategy objects.
 */
using DevExpress.CodeRush.Core;
using System.Collections.Generic;

namespace CR_DebuggerVisualizer.Options
{
	internal class DebuggerVisualizerOptions
	{
		#region Static

		/// <summary>
		/// Every key is stored under this single section. Changing a key string means values saved
		/// earlier are no longer found.
		/// </summary>
		private const string STR_General = "General";

		private const string STR_Enabled = "Enabled";
		private const string STR_HighlightBoolean = "HighlightConclusiveBooleanSubexpressions";
		private const string STR_ShowBooleanConditionIcons = "ShowBooleanConditionIcons";
		private const string STR_ShowExpressions = "ShowExpressionValues";
		private const string STR_ShowExpressionsMode = "ShowExpressionValuesMode";
		private const string STR_ShowHistoricalExpressions = "ShowHistoricalExpressionValues";
		private const string STR_ShowLoopCounters = "ShowLoopCounters";
		private const string STR_ShowRecurrentCallCounters = "ShowRecurrentCallCounters";
		private const string STR_ShowNodeMap = "ShowNodeMap";
		private const string STR_AnimateLineTransformations = "AnimateLineTransformations";
		private const string STR_FadeOutOtherCodePaths = "FadeOutOtherCodePaths";
		private const string STR_DisabledLanguages = "DisabledLanguages";

		private static DebuggerVisualizerOptions _Current = null;
		/// <summary>
		/// The strategy objects are static and shared by all options instances, so DisplayStrategy
		/// returns the same object for a given mode.
		/// </summary>
		private static ShowAllValuesOnDemandDisplayStrategy _ShowAllValuesOnDemandDisplayStrategy = new ShowAllValuesOnDemandDisplayStrategy();
		private static ShowValuesIfEmptySpaceDisplayStrategy _ShowValuesIfEmptySpaceDisplayStrategy = new ShowValuesIfEmptySpaceDisplayStrategy();
		private static UseLineTransformationsDisplayStrategy _UseLineTransformationsDisplayStrategy = new UseLineTransformationsDisplayStrategy();

		/// <summary>
		/// Its SetDefaults values serve as the fallback for each read in LoadOptions.
		/// </summary>
		public static readonly DebuggerVisualizerOptions Default = new DebuggerVisualizerOptions(); // This is used on a new install when there are no user settings

		// Properties

		public static DebuggerVisualizerOptions Current
		{
			get
			{
				// Loaded once. Later changes in storage are not seen until SaveOptions replaces
				// _Current.
				if (_Current == null)
					_Current = LoadOptions(OptDebuggerVisualizer.Storage);
				return _Current;
			}
		}

		#endregion

		#region Construction + Destruction

		public DebuggerVisualizerOptions()
		{
			// The list must exist before SetDefaults runs, because SetDefaults clears it.
			this.DisabledLanguages = new List<string>();
			SetDefaults();
		}

		#endregion

		#region Methods

		private void SetDefaults()
		{
			this.Enabled = true;
			this.ShowVariableAndExpressionValues = true;
			this.ShowVariableAndExpressionValuesMode = ShowExpressionValues.UseLineTransformation;
			this.ShowHistoricalVariableAndExpressionValues = true;
			this.ShowLoopCounters = false;
			this.ShowRecurrentCallCounters = true;
			this.ShowBooleanConditionIcons = true;
			this.ShowNodeMap = CR_DebuggerVisualizer.Options.ShowNodeMap.Always;
			this.HighlightConclusiveBooleanSubexpressions = true;
			this.AnimateLineTransformations = true;
			this.FadeOutOtherCodePaths = true;
			// SmartLineTransformations is set here but is neither read nor written by LoadOptions
			// or SaveOptions, so a loaded instance holds true.
			this.SmartLineTransformations = true;
			this.DisabledLanguages.Clear();
		}

		/// <summary>
		/// Each read falls back to Default's value when its key is missing, so a new install gets
		/// the SetDefaults values.
		/// </summary>
		public static DebuggerVisualizerOptions LoadOptions(DecoupledStorage storage)
		{
			DebuggerVisualizerOptions options = new DebuggerVisualizerOptions();

			options.Enabled = storage.ReadBoolean(STR_General, STR_Enabled, Default.Enabled);
			options.ShowBooleanConditionIcons = storage.ReadBoolean(STR_General, STR_ShowBooleanConditionIcons, Default.ShowBooleanConditionIcons);
			options.ShowLoopCounters = storage.ReadBoolean(STR_General, STR_ShowLoopCounters, Default.ShowLoopCounters);
			options.ShowRecurrentCallCounters = storage.ReadBoolean(STR_General, STR_ShowRecurrentCallCounters, Default.ShowRecurrentCallCounters);
			options.ShowVariableAndExpressionValues = storage.ReadBoolean(STR_General, STR_ShowExpressions, Default.ShowVariableAndExpressionValues);
			options.ShowVariableAndExpressionValuesMode = storage.ReadEnum<ShowExpressionValues>(STR_General, STR_ShowExpressionsMode, Default.ShowVariableAndExpressionValuesMode);
			options.ShowHistoricalVariableAndExpressionValues = storage.ReadBoolean(STR_General, STR_ShowHistoricalExpressions, Default.ShowHistoricalVariableAndExpressionValues);
			options.HighlightConclusiveBooleanSubexpressions = storage.ReadBoolean(STR_General, STR_HighlightBoolean, Default.HighlightConclusiveBooleanSubexpressions);
			options.ShowNodeMap = storage.ReadEnum<ShowNodeMap>(STR_General, STR_ShowNodeMap, Default.ShowNodeMap);
			options.AnimateLineTransformations = storage.ReadBoolean(STR_General, STR_AnimateLineTransformations, Default.AnimateLineTransformations);
			options.FadeOutOtherCodePaths = storage.ReadBoolean(STR_General, STR_FadeOutOtherCodePaths, Default.FadeOutOtherCodePaths);

			// A missing key reads as an empty array. After the clear, the list holds exactly the
			// stored names, duplicates included.
			string [] disabledLanguages = storage.ReadStrings(STR_General, STR_DisabledLanguages, new string[]{});
			options.DisabledLanguages.Clear();
			options.DisabledLanguages.AddRange(disabledLanguages);

			return options;
		}

		public static void SaveOptions(DecoupledStorage storage, DebuggerVisualizerOptions options)
		{
			storage.WriteBoolean(STR_General, STR_Enabled, options.Enabled);
			storage.WriteBoolean(STR_General, STR_ShowBooleanConditionIcons, options.ShowBooleanConditionIcons);
			storage.WriteBoolean(STR_General, STR_ShowLoopCounters, options.ShowLoopCounters);
			storage.WriteBoolean(STR_General, STR_ShowRecurrentCallCounters, options.ShowRecurrentCallCounters);
			storage.WriteBoolean(STR_General, STR_ShowExpressions, options.ShowVariableAndExpressionValues);
			storage.WriteEnum(STR_General, STR_ShowExpressionsMode, options.ShowVariableAndExpressionValuesMode);
			storage.WriteBoolean(STR_General, STR_ShowHistoricalExpressions, options.ShowHistoricalVariableAndExpressionValues);
			storage.WriteBoolean(STR_General, STR_HighlightBoolean, options.HighlightConclusiveBooleanSubexpressions);
			storage.WriteEnum(STR_General, STR_ShowNodeMap, options.ShowNodeMap);
			storage.WriteBoolean(STR_General, STR_AnimateLineTransformations, options.AnimateLineTransformations);
			storage.WriteBoolean(STR_General, STR_FadeOutOtherCodePaths, options.FadeOutOtherCodePaths);
			// Written as an array copy of the list. A null DisabledLanguages would throw
			// NullReferenceException at ToArray.
			storage.WriteStrings(STR_General, STR_DisabledLanguages, options.DisabledLanguages.ToArray());

			// Later Current reads return this same object, so changes made to it after saving are
			// visible but not persisted until the next save.
			_Current = options;
		}

		#endregion

		#region Properties

		public bool Enabled { get; set; }
		public bool ShowBooleanConditionIcons { get; set; }
		public bool ShowLoopCounters { get; set; }
		public bool ShowRecurrentCallCounters { get; set; }
		public bool ShowVariableAndExpressionValues { get; set; }
		public ShowExpressionValues ShowVariableAndExpressionValuesMode { get; set; }
		public bool ShowHistoricalVariableAndExpressionValues { get; set; }
		public bool HighlightConclusiveBooleanSubexpressions { get; set; }
		public ShowNodeMap ShowNodeMap { get; set; }
		public bool AnimateLineTransformations { get; set; }
		public bool SmartLineTransformations { get; set; }
		public bool FadeOutOtherCodePaths { get; set; }
		public IVisualInfoDisplayStrategy DisplayStrategy
		{
			get
			{
				// Any ShowExpressionValues value other than the three handled cases yields null,
				// so callers receive no strategy in that case.
				switch (ShowVariableAndExpressionValuesMode)
				{
					case ShowExpressionValues.UseLineTransformation:
						return _UseLineTransformationsDisplayStrategy;
					case ShowExpressionValues.OnlyWhenThereIsPlace:
						return _ShowValuesIfEmptySpaceDisplayStrategy;
					case ShowExpressionValues.OnDemand:
						return _ShowAllValuesOnDemandDisplayStrategy;
					default:
						return null;
				}
			}
		}
		/// <summary>
		/// The public setter allows replacing the whole list. SaveOptions and LoadOptions use
		/// whichever list is assigned at that time.
		/// </summary>
		public List<string> DisabledLanguages { get; set; }
		#endregion
	}
}
