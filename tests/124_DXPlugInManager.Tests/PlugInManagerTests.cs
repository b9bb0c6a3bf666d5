using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraGrid;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid;
using DevExpress.ZenmeRix.Loader;
using DX_PlugInManager;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	public class PlugInManagerTests {
		[Fact]
		public void PageListsTheLoadersPlugIns_AndCommitsARowsLoadSettingsToItsAssembly() {
			Core.Start();
			if (!CodeRush.Options.IsRegistered(typeof(OptPlugInManager)))
				CodeRush.Options.Register(typeof(OptPlugInManager));
			// The loader's system plug-ins: the plug-in manager's own file.
			PlugInAssembly assembly = new PlugInAssembly(typeof(OptPlugInManager).Assembly.Location);
			InterfaceDouble systemPlugIns = new InterfaceDouble(typeof(IPlugInAssemblyCollection));
			systemPlugIns.Handler = (name, args) => name == "GetEnumerator" ? new IPlugInAssembly[] { assembly }.GetEnumerator() : null;
			Core.Loader.Answers["get_SystemPlugIns"] = systemPlugIns.GetTransparentProxy();
			try {
				using (OptPlugInManager page = new OptPlugInManager()) {
					page.OnPreparePage(string.Empty);
					GridView view = (GridView)((GridControl)page.Controls.Find("gridAssembly", true)[0]).MainView;
					Assert.Equal(1, view.RowCount);
					Assert.Equal("DXPlugInManager", view.GetRowCellValue(0, "Name"));
					view.SetRowCellValue(0, view.Columns.ColumnByFieldName("LoadDisableAfterRestart"), true);
					view.SetRowCellValue(0, view.Columns.ColumnByFieldName("LoadType"), PlugInLoadType.OnIdle);
					bool close = true;
					page.OnCommitChanges(ref close);
				}
				Assert.Equal(LoadAbilityType.Disable, assembly.LoadAbilityAfterRestart);
				Assert.Equal(LoadAbilityType.Enable, assembly.LoadAbility);
				Assert.Equal(PlugInLoadType.OnIdle, assembly.LoadType);
			}
			finally {
				Core.Loader.Answers.Remove("get_SystemPlugIns");
			}
		}

		[Fact]
		public void CancellingARowEditRestoresItsLoadSettings() {
			GridIBindingListRecord record = new GridIBindingListRecord();
			record.BeginEdit();
			record.LoadDisable = true;
			record.LoadDisableAfterRestart = true;
			record.CancelEdit();
			Assert.False(record.LoadDisable);
			Assert.False(record.LoadDisableAfterRestart);
		}
	}
}
