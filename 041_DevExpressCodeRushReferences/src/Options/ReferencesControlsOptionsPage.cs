/*
 * Registers an options page under the IDE category as "References Window", loading its settings as
 * a ReferencesControlOptions container.
 */
using DevExpress.CodeRush.Foundation.Options;
using DevExpress.CodeRush.Platform.Options;

namespace DevExpress.CodeRush.References.Options {
    [RegisterOptionsPage("IDE", "References Window")]
    public partial class ReferencesControlsOptionsPage : OptionsPage {
        public ReferencesControlsOptionsPage() {
            InitializeComponent();
        }
        /// <summary>
        /// Delegates to the generic LoadOptions overload, so the type argument alone decides which
        /// container the page gets.
        /// </summary>
        protected override OptionsContainer LoadOptions() => LoadOptions<ReferencesControlOptions>();
    }
}
