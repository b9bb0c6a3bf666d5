/*
 * Gives the hidden-items list box a handler whose state is always a single-select state with an
 * empty timer callback.
 */
namespace DevExpress.ZenmeRix.Controls.XtraLayout.Customization.Controls {
	using System.Windows.Forms;
	using System;
	using DevExpress.ZenmeRix.Controls.XtraEditors;
	using System.ComponentModel.Design;
	public class HiddenItemsListHandler : ListBoxControlHandler {
		public HiddenItemsListHandler(HiddenItemsList listBox) : base(listBox) { }
		/// <summary>
		/// Ignores the requested state, so every state change yields a new single-select state.
		/// </summary>
		protected override ListBoxControlHandler.ListBoxControlState CreateState(ListBoxControlHandler.HandlerState state) {
			return new HiddenItemsListSingleSelectState(this);
		}
		public class HiddenItemsListSingleSelectState : SingleSelectState {	
			public HiddenItemsListSingleSelectState(HiddenItemsListHandler handler) : base(handler) { }
			/// <summary>
			/// Empty override: timer ticks do nothing in this list.
			/// </summary>
			protected override void OnTimer(object sender, EventArgs e) { }
		}		
	}
}
