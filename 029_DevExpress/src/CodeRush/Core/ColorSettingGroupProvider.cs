using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// The colour setting group as a plug-in's designer drops it on its surface: a ColorSettingGroup
	/// that the toolbox offers and that the plug-in's container owns. It registers, as every
	/// plug-in extension does, when the designer code ends its initialization.
	/// </summary>
	[ToolboxItem(true)]
	public class ColorSettingGroupProvider : ColorSettingGroup {
		public ColorSettingGroupProvider()
			: base() {
		}
		public ColorSettingGroupProvider(IContainer container)
			: base(container) {
		}
		/// <summary>
		/// The group's name, under which its colours are stored; the designer code sets it.
		/// </summary>
		public new string Name {
			get { return base.Name; }
			set { SetName(value); }
		}
	}
}
