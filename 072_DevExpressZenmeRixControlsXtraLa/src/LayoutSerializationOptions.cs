/*
 * Stores fifteen boolean switches for a layout's serialization options, each with a designer
 * default and a change notification. Every public property reads its own private field, and its
 * setter writes that field and then calls OnChanged with the old and new values, but only when the
 * value actually changes. Assign copies all fifteen fields from another instance inside one
 * BeginUpdate/EndUpdate bracket. ShouldSerializeCore makes the base class's serialization check
 * reachable from the rest of the assembly.
 */
using System.ComponentModel;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Controls;
using System.Runtime.CompilerServices;

namespace DevExpress.ZenmeRix.Controls.XtraLayout
{
	/// <summary>
	/// Extends BaseOptions, whose BeginUpdate, EndUpdate, OnChanged and Assign the members below
	/// rely on for batching and change notification.
	/// </summary>
	public class LayoutSerializationOptions : BaseOptions
	{
		/// <summary>
		/// Backing fields for the public properties. They are written directly only by the
		/// constructor, the field initializers and Assign, so those paths raise no per-property
		/// OnChanged.
		/// </summary>
		bool restoreAppearanceTabPageCore;
		bool restoreLayoutGroupAppearanceGroupCore;
		bool restoreLayoutItemAppearanceCore;
		bool restoreLayoutItemTextCore;
		bool restoreLayoutItemCustomizationFormTextCore;
		bool discardOldItemsCore;
		/// <summary>
		/// These nine flags start false through initializers; the six above get their start values
		/// in the constructor, and together they match each property's DefaultValue attribute.
		/// </summary>
		bool restoreGroupPaddingCore = false;
		bool restoreGroupSpacingCore = false;
		bool restoreLayoutItemPaddingCore = false;
		bool restoreLayoutItemSpacingCore = false;
		bool restoreRootGroupPaddingCore = false;
		bool restoreRootGroupSpacingCore = false;
		bool restoreTabbedGroupPaddingCore = false;
		bool restoreTabbedGroupSpacingCore = false;
		bool restoreTextToControlDistanceCore = false;
		/// <summary>
		/// Only the two text-related flags start true; every other option starts false.
		/// </summary>
		public LayoutSerializationOptions() {
			restoreAppearanceTabPageCore = false;
			restoreLayoutGroupAppearanceGroupCore = false;
			restoreLayoutItemAppearanceCore = false;
			restoreLayoutItemTextCore = true;
			restoreLayoutItemCustomizationFormTextCore = true;
			discardOldItemsCore = false;
		}
		/// <summary>
		/// Copies every option from another instance so the two end up with equal settings.
		/// </summary>
		public override void Assign(BaseOptions options) {
			// Opens an update bracket around all fifteen copies; the finally block closes it even
			// if base.Assign throws, so the update count stays balanced.
			BeginUpdate();
			try {
				// Runs before the type check, so the base part of the options is handled even when
				// the source is some other BaseOptions subclass.
				base.Assign(options);
				LayoutSerializationOptions opt = options as LayoutSerializationOptions;
				// A null source or one of another type stops here, leaving all fifteen flags of
				// this instance unchanged.
				if(opt == null) return;
				// Fields are copied rather than set through the properties, so no separate
				// OnChanged call is made for each flag inside the bracket.
				restoreLayoutItemTextCore = opt.restoreLayoutItemTextCore;
				restoreLayoutItemCustomizationFormTextCore = opt.restoreLayoutItemCustomizationFormTextCore;
				restoreAppearanceTabPageCore = opt.restoreAppearanceTabPageCore;
				restoreLayoutGroupAppearanceGroupCore = opt.restoreLayoutGroupAppearanceGroupCore;
				restoreLayoutItemAppearanceCore = opt.restoreLayoutItemAppearanceCore;
				discardOldItemsCore = opt.discardOldItemsCore;
				restoreGroupPaddingCore = opt.restoreGroupPaddingCore;
				restoreGroupSpacingCore = opt.restoreGroupSpacingCore;
				restoreLayoutItemPaddingCore = opt.restoreLayoutItemPaddingCore;
				restoreLayoutItemSpacingCore = opt.restoreLayoutItemSpacingCore;
				restoreRootGroupPaddingCore = opt.restoreRootGroupPaddingCore;
				restoreRootGroupSpacingCore = opt.restoreRootGroupSpacingCore;
				restoreTabbedGroupPaddingCore = opt.restoreTabbedGroupPaddingCore;
				restoreTabbedGroupSpacingCore = opt.restoreTabbedGroupSpacingCore;
				restoreTextToControlDistanceCore = opt.restoreTextToControlDistanceCore;
			}
			finally {
				// Closes the bracket opened at the top of Assign on both the normal and the
				// exception path.
				EndUpdate();
			}
		}
		/// <summary>
		/// Exposes the inherited ShouldSerialize to internal callers. Calling through base skips
		/// any override of ShouldSerialize in a subclass.
		/// </summary>
		internal bool ShouldSerializeCore() {
			return base.ShouldSerialize();
		}
		/// <summary>
		/// The DefaultValue of true here matches the constructor. If either one changes without the
		/// other, the designer will misjudge which value counts as modified.
		/// </summary>
		[DefaultValue(true), DXDescription("DevExpress.ZenmeRix.Controls.XtraLayout.LayoutSerializationOptions,RestoreLayoutItemText")]
		public virtual bool RestoreLayoutItemText {
			get { return restoreLayoutItemTextCore; }
			set {
				// Returning on an equal value means OnChanged only fires on a real flip, which the
				// old-value argument below depends on.
				if(restoreLayoutItemTextCore == value) return;
				restoreLayoutItemTextCore = value;
				// The old value is rebuilt as the negation of the new one, which is exact for a
				// bool that just changed. For example, setting true to false passes old true and
				// new false.
				OnChanged(new BaseOptionChangedEventArgs("RestoreLayoutItemText", !RestoreLayoutItemText, RestoreLayoutItemText));
			}
		}
		[DefaultValue(true), DXDescription("DevExpress.ZenmeRix.Controls.XtraLayout.LayoutSerializationOptions,RestoreLayoutItemCustomizationFormText")]
		public virtual bool RestoreLayoutItemCustomizationFormText {
			get { return restoreLayoutItemCustomizationFormTextCore; }
			set {
				if(restoreLayoutItemCustomizationFormTextCore == value) return;
				restoreLayoutItemCustomizationFormTextCore = value;
				OnChanged(new BaseOptionChangedEventArgs("RestoreLayoutItemCustomizationFormText", !RestoreLayoutItemCustomizationFormText, RestoreLayoutItemCustomizationFormText));
			}
		}
		[DefaultValue(false), DXDescription("DevExpress.ZenmeRix.Controls.XtraLayout.LayoutSerializationOptions,RestoreLayoutGroupAppearanceGroup")]
		public virtual bool RestoreLayoutGroupAppearanceGroup {
			get { return restoreLayoutGroupAppearanceGroupCore; }
			set {
				if(restoreLayoutGroupAppearanceGroupCore == value) return;
				restoreLayoutGroupAppearanceGroupCore = value;
				OnChanged(new BaseOptionChangedEventArgs("RestoreLayoutGroupAppearanceGroup", !RestoreLayoutGroupAppearanceGroup, RestoreLayoutGroupAppearanceGroup));
			}
		}
		[DefaultValue(false), DXDescription("DevExpress.ZenmeRix.Controls.XtraLayout.LayoutSerializationOptions,RestoreAppearanceTabPage")]
		public virtual bool RestoreAppearanceTabPage {
			get { return restoreAppearanceTabPageCore; }
			set {
				if(restoreAppearanceTabPageCore == value) return;
				restoreAppearanceTabPageCore = value;
				OnChanged(new BaseOptionChangedEventArgs("RestoreAppearanceTabPage", !RestoreAppearanceTabPage, RestoreAppearanceTabPage));
			}
		}
		/// <summary>
		/// The property name differs from its field: RestoreAppearanceItemCaption reads and writes
		/// restoreLayoutItemAppearanceCore, and Assign copies that field under its field name.
		/// </summary>
		[DefaultValue(false), DXDescription("DevExpress.ZenmeRix.Controls.XtraLayout.LayoutSerializationOptions,RestoreAppearanceItemCaption")]
		public virtual bool RestoreAppearanceItemCaption {
			get { return restoreLayoutItemAppearanceCore; }
			set {
				if(restoreLayoutItemAppearanceCore == value) return;
				restoreLayoutItemAppearanceCore = value;
				// The option name string passed to OnChanged is the property name, not the field
				// name, so listeners see "RestoreAppearanceItemCaption".
				OnChanged(new BaseOptionChangedEventArgs("RestoreAppearanceItemCaption", !RestoreAppearanceItemCaption, RestoreAppearanceItemCaption));
			}
		}
		/// <summary>
		/// The description key here contains a space after the comma, unlike the four keys above;
		/// this property and the ones after it all use that spacing.
		/// </summary>
		[DefaultValue(false), DXDescription("DevExpress.ZenmeRix.Controls.XtraLayout.LayoutSerializationOptions, DiscardOldItems")]
		public virtual bool DiscardOldItems {
			get { return discardOldItemsCore; }
			set {
				if(discardOldItemsCore == value) return;
				discardOldItemsCore = value;
				OnChanged(new BaseOptionChangedEventArgs("DiscardOldItems", !DiscardOldItems, DiscardOldItems));
			}
		}
		/// <summary>
		/// From here on, each property pairs a padding or spacing flag for a kind of group or item,
		/// and all of them default to false.
		/// </summary>
		[DefaultValue(false), DXDescription("DevExpress.ZenmeRix.Controls.XtraLayout.LayoutSerializationOptions, RestoreGroupPadding")]
		public virtual bool RestoreGroupPadding {
			get { return restoreGroupPaddingCore; }
			set {
				if(restoreGroupPaddingCore == value) return;
				restoreGroupPaddingCore = value;
				OnChanged(new BaseOptionChangedEventArgs("RestoreGroupPadding", !RestoreGroupPadding, RestoreGroupPadding));
			}
		}
		[DefaultValue(false), DXDescription("DevExpress.ZenmeRix.Controls.XtraLayout.LayoutSerializationOptions, RestoreGroupSpacing")]
		public virtual bool RestoreGroupSpacing {
			get { return restoreGroupSpacingCore; }
			set {
				if(restoreGroupSpacingCore == value) return;
				restoreGroupSpacingCore = value;
				OnChanged(new BaseOptionChangedEventArgs("RestoreGroupSpacing", !RestoreGroupSpacing, RestoreGroupSpacing));
			}
		}
		[DefaultValue(false), DXDescription("DevExpress.ZenmeRix.Controls.XtraLayout.LayoutSerializationOptions, RestoreLayoutItemPadding")]
		public virtual bool RestoreLayoutItemPadding {
			get { return restoreLayoutItemPaddingCore; }
			set {
				if(restoreLayoutItemPaddingCore == value) return;
				restoreLayoutItemPaddingCore = value;
				OnChanged(new BaseOptionChangedEventArgs("RestoreLayoutItemPadding", !RestoreLayoutItemPadding, RestoreLayoutItemPadding));
			}
		}
		[DefaultValue(false), DXDescription("DevExpress.ZenmeRix.Controls.XtraLayout.LayoutSerializationOptions, RestoreLayoutItemSpacing")]
		public virtual bool RestoreLayoutItemSpacing {
			get { return restoreLayoutItemSpacingCore; }
			set {
				if(restoreLayoutItemSpacingCore == value) return;
				restoreLayoutItemSpacingCore = value;
				OnChanged(new BaseOptionChangedEventArgs("RestoreLayoutItemSpacing", !RestoreLayoutItemSpacing, RestoreLayoutItemSpacing));
			}
		}
		/// <summary>
		/// The root-group flags are kept separate from the general group flags above, so each pair
		/// can be set on its own.
		/// </summary>
		[DefaultValue(false), DXDescription("DevExpress.ZenmeRix.Controls.XtraLayout.LayoutSerializationOptions, RestoreRootGroupPadding")]
		public virtual bool RestoreRootGroupPadding {
			get { return restoreRootGroupPaddingCore; }
			set {
				if(restoreRootGroupPaddingCore == value) return;
				restoreRootGroupPaddingCore = value;
				OnChanged(new BaseOptionChangedEventArgs("RestoreRootGroupPadding", !RestoreRootGroupPadding, RestoreRootGroupPadding));
			}
		}
		[DefaultValue(false), DXDescription("DevExpress.ZenmeRix.Controls.XtraLayout.LayoutSerializationOptions, RestoreRootGroupSpacing")]
		public virtual bool RestoreRootGroupSpacing {
			get { return restoreRootGroupSpacingCore; }
			set {
				if(restoreRootGroupSpacingCore == value) return;
				restoreRootGroupSpacingCore = value;
				OnChanged(new BaseOptionChangedEventArgs("RestoreRootGroupSpacing", !RestoreRootGroupSpacing, RestoreRootGroupSpacing));
			}
		}
		/// <summary>
		/// The tabbed-group flags follow the same getter, equality check and notification pattern
		/// as every other property.
		/// </summary>
		[DefaultValue(false), DXDescription("DevExpress.ZenmeRix.Controls.XtraLayout.LayoutSerializationOptions, RestoreTabbedGroupPadding")]
		public virtual bool RestoreTabbedGroupPadding {
			get { return restoreTabbedGroupPaddingCore; }
			set {
				if(restoreTabbedGroupPaddingCore == value) return;
				restoreTabbedGroupPaddingCore = value;
				OnChanged(new BaseOptionChangedEventArgs("RestoreTabbedGroupPadding", !RestoreTabbedGroupPadding, RestoreTabbedGroupPadding));
			}
		}
		[DefaultValue(false), DXDescription("DevExpress.ZenmeRix.Controls.XtraLayout.LayoutSerializationOptions, RestoreTabbedGroupSpacing")]
		public virtual bool RestoreTabbedGroupSpacing {
			get { return restoreTabbedGroupSpacingCore; }
			set {
				if(restoreTabbedGroupSpacingCore == value) return;
				restoreTabbedGroupSpacingCore = value;
				OnChanged(new BaseOptionChangedEventArgs("RestoreTabbedGroupSpacing", !RestoreTabbedGroupSpacing, RestoreTabbedGroupSpacing));
			}
		}
		/// <summary>
		/// The last option follows the same pattern: default false, set through Assign by field
		/// copy, and announced through OnChanged only when its value flips.
		/// </summary>
		[DefaultValue(false), DXDescription("DevExpress.ZenmeRix.Controls.XtraLayout.LayoutSerializationOptions, RestoreTextToControlDistance")]
		public virtual bool RestoreTextToControlDistance {
			get { return restoreTextToControlDistanceCore; }
			set {
				if(restoreTextToControlDistanceCore == value) return;
				restoreTextToControlDistanceCore = value;
				OnChanged(new BaseOptionChangedEventArgs("RestoreTextToControlDistance", !RestoreTextToControlDistance, RestoreTextToControlDistance));
			}
		}
	}
}
