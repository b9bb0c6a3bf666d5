/*
 * The color group for the training window options page, named by OptTrainingWindow.GetPageName. It
 * holds one TWColorSetting per DefaultColor, in the order Settings supplies them. It takes its
 * preview from the options page and lets each setting supply its own defaults.
 */
namespace CR_TrainingWindow
{
    using System.Collections.Generic;
    using System.Drawing;
    using DevExpress.CodeRush.Core;

	/// <summary>
	/// Color Group for Training Window.
	/// </summary>
	public class TrainingWindowColorSettings : ColorSettingGroup
	{
		public TrainingWindowColorSettings(List<DefaultColor> defaultColors)
			: base(OptTrainingWindow.GetPageName())
		{
			this.Initialize(defaultColors);
		}

        void Initialize(List<DefaultColor> defaultColors)
        {
            foreach (DefaultColor defaultColor in defaultColors)
            {
                this.Items.Add(new TWColorSetting(defaultColor));
            }
        }

        /// <summary>
        /// Returns null until CodeRush is initialized and the integrated options dialog exists.
        /// Otherwise it returns the prepared OptTrainingWindow page, or null if that page does not
        /// implement the preview interface.
        /// </summary>
        protected override IColorSamplePreviewProvider GetPreviewProvider(ColorSetting setting)
        {
            if (!CodeRush.Initialized || CodeRush.Options.IntegratedOptionsDialog == null)
                return null;
            return CodeRush.Options.IntegratedOptionsDialog.GetPreparedPage(typeof(OptTrainingWindow)) as IColorSamplePreviewProvider;
        }

        /// <summary>
        /// The foreach casts each element to TWColorSetting, the only type Initialize adds.
        /// </summary>
        protected override void OnCollectDefaultSettings(CollectDefaultColorSettingsEventArgs ea)
        {
            using (DecoupledStorage storage = new DecoupledStorage(typeof(OptTrainingWindow)))
            {
                foreach (TWColorSetting item in this)
                    item.CollectDefaults(storage, ea);
            }
        }
	}
}
