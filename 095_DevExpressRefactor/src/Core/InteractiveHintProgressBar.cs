
/*
 * Provides a hint progress bar that sets its rate caption template from the UI text replacer's
 * progress bar template.
 */
namespace DevExpress.Refactor.Core {
    using CodeRush = DevExpress.CodeRush.Core.CodeRush;
    public class InteractiveHintProgressBar : DevExpress.CodeRush.PlugInCore.HintProgressBar {
        /// <summary>
        /// Width and height go unchanged to the base bar.
        /// </summary>
        public InteractiveHintProgressBar(int width, int height) : base(width, height) { }
        protected override void LoadUserInterfaceText() {
            _RateCaptionTemplate = UI.TextReplacer.ProgressBarTemplate;
        }
    }
}
