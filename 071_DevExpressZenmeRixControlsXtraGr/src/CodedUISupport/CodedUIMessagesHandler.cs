/*
 * Answers a coded UI identify-control window message by writing a code for the sender's
 * grid-related control type into the message result.
 */
using System;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.CodedUISupport;
namespace DevExpress.ZenmeRix.Controls.XtraGrid.CodedUISupport
{
	class CodedUIMessagesHandler
	{
		public static void ProcessMessage(ref Message message, object sender)
		{
			// Only identify-control messages get a result; other messages pass through unchanged.
			if (CodedUIUtils.IsIdentifyControlMessage(ref message, sender))
			{
				// None stays the answer when the sender matches none of the listed types.
				DXControlsSupported code = DXControlsSupported.None;
				// The first matching type wins, so the order of these checks decides the code.
				if (sender is DevExpress.ZenmeRix.Controls.XtraGrid.GridControl)
					code = DXControlsSupported.GridControl;
				else if (sender is DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.Customization.CustomizationForm)
					code = DXControlsSupported.CustomizationForm;
				else if (sender is DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.Customization.CustomCustomizationListBox)
					code = DXControlsSupported.CustomizationFormListBox;
				else if (sender is DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.ColumnFilterPopup.FilterComboBox || sender is DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.CheckedColumnFilterPopup.FilterComboBox)
					code = DXControlsSupported.ColumnsFilterDropDown;
				
				// The enum is cast to int and stored as the result pointer.
				message.Result = new IntPtr((int)code);
			}
		}
	}
}
