/*
 * Shows the debugger visualizer settings on an options page, with check boxes, a node-map radio
 * group and a disabled-language list, and saves them when the page commits. PreparePage and
 * HandleOptionsChanged both call Reload, which loads a DebuggerVisualizerOptions from storage and
 * passes it to TransferOptionsToUI. CommitChanges goes the other way: GetOptionsFromUI builds a
 * new options object and SaveOptions writes it. The three value-mode check boxes act as one
 * exclusive choice through their CheckedChanged handlers. The historical-values box is disabled
 * and cleared whenever the on-demand mode is chosen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;

namespace CR_DebuggerVisualizer.Options
{
    [UserLevel(UserLevel.NewUser)]
    public partial class OptDebuggerVisualizer : OptionsPage
    {
        /// <summary>
        /// Gives each radio item its ShowNodeMap value, so rgNodeMap.EditValue maps straight to and
        /// from the enum. The order Always, OnlyForWrappedExpressions, Never must match the item
        /// captions added in InitializeComponent.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            rgNodeMap.Properties.Items[0].Value = ShowNodeMap.Always;
            rgNodeMap.Properties.Items[1].Value = ShowNodeMap.OnlyForWrappedExpressions;
            rgNodeMap.Properties.Items[2].Value = ShowNodeMap.Never;
        }

        public OptDebuggerVisualizer()
        {
            InitializeComponent();
        }
        public static string GetCategory()
        {
            return @"Editor\Debug";
        }

        public static string GetPageName()
        {
            return "Visualizer";
        }
        #region Form Interaction
        /// <summary>
        /// Shared by PreparePage and HandleOptionsChanged, so the page is refilled from storage
        /// when it opens and again when the stored options change.
        /// </summary>
        private void Reload(DecoupledStorage storage)
        {
            DebuggerVisualizerOptions storedOptions = DebuggerVisualizerOptions.LoadOptions(storage); TransferOptionsToUI(storedOptions);
        }
        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
        {
            Reload(ea.Storage);
        }
        /// <summary>
        /// Sets every control from the options object. RestoreDefaults also uses it, so it must not
        /// depend on what the controls showed before.
        /// </summary>
        private void TransferOptionsToUI(DebuggerVisualizerOptions options)
        {
            chkEnabled.Checked = options.Enabled;
            ceShowBooleanConditionIcons.Checked = options.ShowBooleanConditionIcons;
            ceShowLoopCounters.Checked = options.ShowLoopCounters;
            ceShowRecurrentCallCounters.Checked = options.ShowRecurrentCallCounters;
            ceShowExpressionValues.Checked = options.ShowVariableAndExpressionValues;
            ceShowHistoricalValues.Checked = options.ShowHistoricalVariableAndExpressionValues;
            rgNodeMap.EditValue = options.ShowNodeMap;
            ceBoldBooleanExpression.Checked = options.HighlightConclusiveBooleanSubexpressions;
            ceAnimateLineTransformations.Checked = options.AnimateLineTransformations;
            ceFadeOutOtherCodePaths.Checked = options.FadeOutOtherCodePaths;

            // Each mode box is checked only when the stored mode equals its value, so at most one
            // of the three ends up checked.
            ceShowValuesAlways.Checked = options.ShowVariableAndExpressionValuesMode == ShowExpressionValues.UseLineTransformation;
            ceShowValuesWhenThereIsRoom.Checked = options.ShowVariableAndExpressionValuesMode == ShowExpressionValues.OnlyWhenThereIsPlace;
            ceShowValuesOnDemand.Checked = options.ShowVariableAndExpressionValuesMode == ShowExpressionValues.OnDemand;
            // In OnDemand mode the history box is disabled and forced to false. For example, a
            // stored OnDemand mode with history true shows an unchecked, disabled box, and the
            // next commit saves false.
            ceShowHistoricalValues.Enabled = options.ShowVariableAndExpressionValuesMode != ShowExpressionValues.OnDemand;
            if (!ceShowHistoricalValues.Enabled)
            {
                ceShowHistoricalValues.Checked = false;
            }
            // The panels are enabled here directly because setting Checked to its current value
            // does not raise CheckedChanged, so the handlers cannot be relied on to sync them.
            pnlDebuggerVisualizerOptions.Enabled = options.Enabled;
            pnlExpressionVisualizerOptions.Enabled = options.ShowVariableAndExpressionValues;

            // Rebuilding the list clears all old check marks first, so only the stored languages
            // end up checked.
            LoadAllKnownLanguages();
            SetDisabledLanguages(options.DisabledLanguages);
        }
        /// <summary>
        /// Starts from a new options object, so any mode not matched by a checked box keeps the
        /// value that the constructor sets.
        /// </summary>
        private DebuggerVisualizerOptions GetOptionsFromUI()
        {
            DebuggerVisualizerOptions options = new DebuggerVisualizerOptions();
            options.Enabled = chkEnabled.Checked;
            options.ShowBooleanConditionIcons = ceShowBooleanConditionIcons.Checked;
            options.ShowLoopCounters = ceShowLoopCounters.Checked;
            options.ShowRecurrentCallCounters = ceShowRecurrentCallCounters.Checked;
            options.ShowVariableAndExpressionValues = ceShowExpressionValues.Checked;
            options.ShowHistoricalVariableAndExpressionValues = ceShowHistoricalValues.Checked;
            // This cast works because Initialize stored ShowNodeMap values in the radio items.
            options.ShowNodeMap = (ShowNodeMap)rgNodeMap.EditValue;
            options.HighlightConclusiveBooleanSubexpressions = ceBoldBooleanExpression.Checked;
            options.AnimateLineTransformations = ceAnimateLineTransformations.Checked;
            options.FadeOutOtherCodePaths = ceFadeOutOtherCodePaths.Checked;

            if (ceShowValuesAlways.Checked)
                options.ShowVariableAndExpressionValuesMode = ShowExpressionValues.UseLineTransformation;
            else if (ceShowValuesWhenThereIsRoom.Checked)
                options.ShowVariableAndExpressionValuesMode = ShowExpressionValues.OnlyWhenThereIsPlace;
            else if (ceShowValuesOnDemand.Checked)
                options.ShowVariableAndExpressionValuesMode = ShowExpressionValues.OnDemand;
            UpdateDisabledLanguages(options);
            return options;
        }
        /// <summary>
        /// After reloading, takes the first ToggleHiddenExpressionValues binding whose first key is
        /// not Escape and puts its shortcut into two captions. If no such binding exists, the
        /// designer captions that mention Ctrl stay.
        /// </summary>
        private void OptDebuggerVisualizer_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            Reload(ea.Storage);

            foreach (DevExpress.CodeRush.Core.ICommandKeyBinding binding in DevExpress.CodeRush.Core.CodeRush.Key.GetAllBindings(delegate(ICommandKeyBinding b) { return b.Command == "ToggleHiddenExpressionValues" && b.Key1.KeyCode != (int)System.Windows.Forms.Keys.Escape; }))
            {
                ceShowValuesOnDemand.Text = string.Format("Only on demand ({0} to reveal expression previews)", binding.DisplayShortcut);
                ceShowValuesWhenThereIsRoom.Text = string.Format("Only when room is available ({0} to reveal expression previews)", binding.DisplayShortcut);
                break;
            }
        }
        private void OptDebuggerVisualizer_CommitChanges(object sender, CommitChangesEventArgs ea)
        {
            DebuggerVisualizerOptions options = GetOptionsFromUI();
            DebuggerVisualizerOptions.SaveOptions(ea.Storage, options);
        }
        /// <summary>
        /// Only the controls are reset; storage is unchanged until the page commits.
        /// </summary>
        private void OptDebuggerVisualizer_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            DebuggerVisualizerOptions defaults = DebuggerVisualizerOptions.Default;
            TransferOptionsToUI(defaults);
        }
        /// <summary>
        /// Turns the whole settings panel on or off to follow the master Enabled box.
        /// </summary>
        private void chkEnabled_CheckedChanged(object sender, EventArgs e)
        {
            pnlDebuggerVisualizerOptions.Enabled = chkEnabled.Checked;
        }

        private void ceShowExpressionValues_CheckedChanged(object sender, EventArgs e)
        {
            pnlExpressionVisualizerOptions.Enabled = ceShowExpressionValues.Checked;
        }
        /// <summary>
        /// Only reacts to becoming checked, so clearing the other two boxes from here runs their
        /// handlers, which return at once and so cannot loop. Checking this box clears and disables
        /// historical values.
        /// </summary>
        private void ceShowValuesOnDemand_CheckedChanged(object sender, EventArgs e)
        {
            if (!ceShowValuesOnDemand.Checked)
                return;
            ceShowHistoricalValues.Checked = false;
            ceShowHistoricalValues.Enabled = false;
            ceShowValuesAlways.Checked = false;
            ceShowValuesWhenThereIsRoom.Checked = false;
        }
        /// <summary>
        /// Checking this box enables historical values again and clears the other two mode boxes.
        /// </summary>
        private void ceShowValuesWhenThereIsRoom_CheckedChanged(object sender, EventArgs e)
        {
            if (!ceShowValuesWhenThereIsRoom.Checked)
                return;
            ceShowHistoricalValues.Enabled = true;
            ceShowValuesAlways.Checked = false;
            ceShowValuesOnDemand.Checked = false;
        }
        /// <summary>
        /// Works the same way as the room-available handler, with this box as the one that stays
        /// checked.
        /// </summary>
        private void ceShowValuesAlways_CheckedChanged(object sender, EventArgs e)
        {
            if (!ceShowValuesAlways.Checked)
                return;
            ceShowHistoricalValues.Enabled = true;
            ceShowValuesWhenThereIsRoom.Checked = false;
            ceShowValuesOnDemand.Checked = false;
        }
        /// <summary>
        /// Always lists the same three names. SetDisabledLanguages matches stored names against
        /// these item values by exact string comparison.
        /// </summary>
        private void LoadAllKnownLanguages()
        {
            clbDisabledLanguages.Items.Clear();
            string[] knownLanguages = new string[] { "CSharp", "Basic", "XAML" };
            foreach (string language in knownLanguages)
            {
                clbDisabledLanguages.Items.Add(language);
            }
        }
        /// <summary>
        /// A null or empty list leaves every item unchecked. A stored name that is not in the list
        /// is skipped, and a repeated name just checks the same item again.
        /// </summary>
        private void SetDisabledLanguages(List<string> disabledLanguages)
        {
            if (disabledLanguages == null || disabledLanguages.Count == 0)
                return;
            foreach (string language in disabledLanguages)
            {
                for (int index = 0; index < clbDisabledLanguages.Items.Count; index++)
                {
                    if (clbDisabledLanguages.Items[index].Value as string == language)
                    {
                        clbDisabledLanguages.Items[index].CheckState = CheckState.Checked;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Replaces the contents of the list with the text of each checked item, in list order.
        /// </summary>
        private void UpdateDisabledLanguages(DebuggerVisualizerOptions options)
        {
            options.DisabledLanguages.Clear();
            for (int index = 0; index < clbDisabledLanguages.CheckedItems.Count; index++)
            {
                string language = clbDisabledLanguages.CheckedItems[index].ToString();
                options.DisabledLanguages.Add(language);
            }
        }
        #endregion Form interaction
        #region Public access to options data

        /// <summary>
        /// Static, so other code can read the saved options without a page instance. It uses the
        /// same category and page name as the page itself.
        /// </summary>
        public static DecoupledStorage Storage
        {
            get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
        }
        public override string Category
        {
            get { return GetCategory(); }
        }
        public override string PageName
        {
            get { return GetPageName(); }
        }
        /// <summary>
        /// Joins category and page name, giving Editor\Debug\Visualizer. Show passes this to the
        /// Options command to open the page.
        /// </summary>
        public static string FullPath
        {
            get { return GetCategory() + "\\" + GetPageName(); }
        }
        public static void Show()
        {
            CodeRush.Command.Execute("Options", FullPath);
        }
        #endregion
    }
}
