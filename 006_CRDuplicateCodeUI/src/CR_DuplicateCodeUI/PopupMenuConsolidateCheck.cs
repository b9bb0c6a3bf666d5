using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.StaticAnalysisTools;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using Refactor_Consolidation;

namespace CR_DuplicateCodeUI {
	/// <summary>
	/// The Consolidate submenu of the duplicate-code window: checks on a background thread whether
	/// the focused cluster can be consolidated and lists the positions it can go to; picking one
	/// applies the consolidation. The check's messages go to the window's log.
	/// </summary>
	public class PopupMenuConsolidateCheck : AsyncPopupMenuLoader {
		readonly ITaskProgress _Log;

		public PopupMenuConsolidateCheck(ISynchronizeInvoke syncInvoke, ITaskProgress log, BarManager barManager, BarSubItem subItem)
			: base(syncInvoke, barManager, subItem) {
			_Log = log;
		}

		/// <summary>
		/// A node that is no cluster shows the submenu as not available. The done callback runs
		/// once a chosen consolidation is applied.
		/// </summary>
		public void CheckConsolidationAvailability(TreeListNode node, SimpleAction doneCallback) {
			DuplicateCodeClusterTreeListNodeTag tag = node == null ? null : node.Tag as DuplicateCodeClusterTreeListNodeTag;
			if (tag == null) {
				SubMenuItemsNotAvailable();
				return;
			}
			CalculateMenuItemsAsync(delegate {
				ConsolidateCodeAvailabilityCheckResult result = tag.CalculateConsolidationAvailability();
				if (IsStopping)
					return;
				if (result == null || !result.Available) {
					SubMenuItemsNotAvailable();
					return;
				}
				List<BarItem> items = new List<BarItem>();
				// The loading entry becomes the first position, so it is replaced in place; items
				// are made on the menu's thread.
				Invoke(delegate {
					foreach (SubMenuItem option in result.GetSubMenuItems()) {
						BarButtonItem item = items.Count == 0 ? GetCalculationItem() : null;
						if (item == null)
							item = new BarButtonItem(BarManager, string.Empty);
						item.Caption = option.Caption;
						item.Hint = option.HintText;
						SubMenuItem selected = option;
						item.ItemClick += delegate {
							ConsolidateCodePlugIn.Instance.ApplyConsolidation(tag.DuplicateCodeCluster, result, selected, doneCallback);
						};
						items.Add(item);
					}
				});
				SubMenuItemsLoaded(items);
			});
		}

		protected override void LogInfo(string msg, params object[] args) {
			if (_Log != null)
				_Log.ShowMessage(args == null || args.Length == 0 ? msg : string.Format(msg, args));
		}
		protected override void LogException(Exception ex) {
			if (_Log != null && ex != null)
				_Log.ShowMessage(ex.Message);
		}
	}
}
