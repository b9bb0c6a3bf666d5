/*
 * Two services forward view-model commands to a list box. The base service attaches to an
 * IRListBox directly, and the derived one attaches to an IntelliRushMenu and uses its RootListBox.
 * Each member first resolves Control, and it does nothing or returns false when that is null, as
 * before attachment. The submenu calls run the list box's container validation before using the
 * selected container.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using DevExpress.Mvvm.UI;

namespace DevExpress.CodeRush.Intellisense.UI {
	public class ListBoxMouseProcessorService: ServiceBase, IListBoxMouseProcessorService {
		protected override Type AssociatedType { get { return typeof(IRListBox); } }
		/// <summary>
		/// Virtual so that the navigation service can resolve the list box from a menu instead.
		/// </summary>
		public virtual IRListBox Control { get { return AssociatedObject as IRListBox; } }
		public void PreprocessMouseWheel(MouseWheelEventArgs e)
		{
			if(Control != null)
				Control.PreprocessMouseWheel(e);
		}
		public bool PreprocessMouseWheel(int delta) {
			return Control != null && Control.PreprocessMouseWheel(delta);
		}
		public void SetUserSelectionInvoked(bool value) {
			if(Control == null)
				return;
			Control.UserSelectionInvoked = value;
		}
	}
	public class ListBoxNavigationService: ListBoxMouseProcessorService, IListBoxNavigationService {
		void ValidateSelectedItemContainer() {
			if(Control == null)
				return;
			Control.ValidateSelectedItemContainer();
		}
		protected override Type AssociatedType { get { return typeof(IntelliRushMenu); } }
		public override IRListBox Control {
			get { 
				IntelliRushMenu menu = AssociatedObject as IntelliRushMenu;
				if(menu == null)
					return null;
				return menu.RootListBox;
			}
		}
		public bool IsContainersGenerated { get { return Control != null && Control.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated; } }
		public bool IsLoaded { get { return Control != null && Control.IsLoaded; } }
		public bool IsSubmenuOpen {
			get {
				// Submenu state is read only after the list box is loaded and its containers
				// exist, because ContainerFromItem returns null for items without a generated
				// container.
				if(!IsLoaded || !IsContainersGenerated)
					return false;
				IRListBoxItem listBoxItem =  Control.ItemContainerGenerator.ContainerFromItem(Control.SelectedItem) as IRListBoxItem;
				return listBoxItem != null && listBoxItem.IsSubmenuOpen;
			}
		}
		public void CloseSubMenu() {
			// Runs the list box's ValidateSelectedItemContainer before reading
			// SelectedItemContainer; if that is still null, nothing happens.
			ValidateSelectedItemContainer();
			if(Control == null || Control.SelectedItemContainer == null)
				return;
			Control.SelectedItemContainer.CloseSubMenu();
		}
		public void OpenSubMenu() {
			ValidateSelectedItemContainer();
			if(Control == null || Control.SelectedItemContainer == null)
				return;
			Control.SelectedItemContainer.OpenSubMenu();
		}
		public void EnsureSelectedItemIsVisible(bool centerItem) {
			if(Control == null)
				return;
			Control.EnsureSelectedItemIsVisible(centerItem);
		}
		public void BeginBulkOperation() {
			if(Control == null)
				return;
			Control.BeginBulkOperation();
		}
	}
}
