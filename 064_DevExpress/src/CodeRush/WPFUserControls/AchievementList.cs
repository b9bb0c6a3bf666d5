/*
 * A WPF list box of AchievementPresenter items that shows the selected item's Hint text in a
 * template part named "tbDetails". The part is looked up when the template is applied, and both
 * template application and selection changes refresh that text, while changes to the item
 * collection raise PropertyChanged for "Items".
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace DevExpress.CodeRush.WPFUserControls {
	public class AchievementList : ListBox, INotifyPropertyChanged {

		private TextBlock _DetailsBlock;

		public AchievementList() : base(){
			DefaultStyleKey = typeof(AchievementList);
		}
		private String GetAchievementDescription(AchievementPresenter presenter) {
			if (presenter == null)
				return String.Empty;
			return presenter.Hint;
		}
		void UpdateDetails() {
			AchievementPresenter ach = this.SelectedValue as AchievementPresenter;
			// When nothing is selected, the details text keeps its previous value instead of being
			// cleared.
			if(_DetailsBlock != null && ach != null)
				_DetailsBlock.Text = GetAchievementDescription(ach);
		}
		protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
			base.OnItemsChanged(e);
			if(PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs("Items"));
		}
		protected override void OnSelectionChanged(SelectionChangedEventArgs e) {
			base.OnSelectionChanged(e);
			UpdateDetails();
		}
		public static readonly DependencyProperty ShowCaptionProperty =
									DependencyProperty.Register("ShowCaption", typeof(Boolean), typeof(AchievementList), null);
		public bool ShowCaption {
			get { return (bool)GetValue(ShowCaptionProperty); }
			set { SetValue(ShowCaptionProperty, value); }
		}
		public override void OnApplyTemplate() {
			base.OnApplyTemplate();
			// This is null when the template has no TextBlock named tbDetails, and UpdateDetails
			// then does nothing.
			_DetailsBlock = GetTemplateChild("tbDetails") as TextBlock;
			UpdateDetails();
		}
		public void AddAchievement(AchievementPresenter ach) {
			if(ach == null)
				return;
			Items.Add(ach);
			ach.ApplyTemplate();
		}
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
	}
}
