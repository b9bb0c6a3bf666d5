/*
 * Rule for the Enumerable Type Overrides page that writes Header\Count from the sections named
 * Record followed by a number.
 */
using System;

namespace DevExpress.CodeRush.Core.Settings {
	class CoreEnumTypeOverridesRule : BaseSettingsRule {
		public override string PagePath {
			get { return @"Core\Enumerable Type Overrides"; }
		}
		public override string SettingToChange {
			get { return @"Header\Count"; }
		}
		public override string SettingToCount {
			get { return @"Record"; }
		}
	}
}
