/*
 * Static helpers that treat DisplayOptions as bit flags: testing, setting, clearing, and forcing a
 * flag to a given boolean state.
 */
namespace DevExpress.CodeRush.UserControls {
		public class OptionUtils {
				private OptionUtils() { }

				public static bool DisplayOptionIsSet(DisplayOptions options, DisplayOptions option) {
						// True only when every bit of option is set, so a multi-bit option with
						// some bits missing gives false, and a zero option always gives true.
						return (options & option) == option;
				}

				public static void IncludeDisplayOption(ref DisplayOptions options, DisplayOptions option) {
						options = options | option;
				}

				public static void ExcludeDisplayOption(ref DisplayOptions options, DisplayOptions option) {
						options = options & ~option;
				}

				/// <summary>
				/// Changes options only when the current state differs from flag.
				/// </summary>
				public static void ToggleDisplayOption(ref DisplayOptions options, DisplayOptions option, bool flag) {
						if (flag && !OptionUtils.DisplayOptionIsSet(options, option)) {
								OptionUtils.IncludeDisplayOption(ref options, option);
						} else if (!flag && OptionUtils.DisplayOptionIsSet(options, option)) {
								OptionUtils.ExcludeDisplayOption(ref options, option);
						}
				}
		}
}
