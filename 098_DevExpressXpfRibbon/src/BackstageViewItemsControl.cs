/*
 * An items control for backstage content: BackstageItemBase items serve as their own containers,
 * and a default style selector styles each BackstageItem from its Backstage's settings.
 */
namespace DevExpress.Xpf.Ribbon {
	using System.Windows;
	using System.Windows.Controls;
	using DevExpress.Mvvm.Native;
	using DevExpress.Xpf.Core;
	using DevExpress.Xpf.Utils;

	[DXToolboxBrowsable(false)]
	public class BackstageViewItemsControl : ItemsControl {
		public static readonly DependencyProperty ItemsPresenterStyleProperty =
			DependencyPropertyManager.Register("ItemsPresenterStyle", typeof(Style), typeof(BackstageViewItemsControl),
			new FrameworkPropertyMetadata(null));

		static BackstageViewItemsControl() {
			ItemContainerStyleSelectorProperty.OverrideMetadata(typeof(BackstageViewItemsControl), new FrameworkPropertyMetadata(new ItemsStyleSelector()));
		}
		public Style ItemsPresenterStyle {
			get { return (Style)GetValue(ItemsPresenterStyleProperty); }
			set { SetValue(ItemsPresenterStyleProperty, value); }
		}
		public BackstageViewControl Owner { get; set; }
		/// <summary>
		/// Items of this kind are used directly as containers; any other item gets a generated
		/// container.
		/// </summary>
		protected override bool IsItemItsOwnContainerOverride(object item) {
			return item is BackstageItemBase;
		}
		class ItemsStyleSelector : StyleSelector {
			public override Style SelectStyle(object item, DependencyObject container) {
				// The result is null when the item is not a BackstageItem or has no Backstage, so
				// those items get no style.
				var owner = (item as BackstageItem).With(x => x.Backstage);
				if (owner == null) return null;
				// A fixed ItemContainerStyle takes precedence over the selector.
				if (owner.ItemContainerStyle != null)
					return owner.ItemContainerStyle;
				if (owner.ItemContainerStyleSelector != null)
					return owner.ItemContainerStyleSelector.SelectStyle(item, container);
				return null;
			}
		}
	}
}
