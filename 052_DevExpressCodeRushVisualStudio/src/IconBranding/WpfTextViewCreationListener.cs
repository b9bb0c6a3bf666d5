/*
 * Adds branding icons, the current theme and a sorted item order to the Visual Studio light bulb
 * context menu in document text views with text content. TextViewCreated subscribes to the view's
 * IntelliSense session collection. A light bulb session expanding, or quick info content that
 * shows the light bulb placeholder, leads to LightBulbButtonContextMenu, which finds the menu and
 * hooks ContextMenu_Opened to process it. Dismissed and Closed handlers remove the subscriptions
 * they pair with. When the engine stops, the sorting helper's feature descriptors are saved to the
 * "Neutral" options.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;
using System.Collections.Specialized;
using System.Windows.Controls.Primitives;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.Wpf;
using DevExpress.Xpf.Core;

namespace DevExpress.CodeRush.VisualStudio.IconBranding{
	[Export(typeof(IService))]
	[Export(typeof(IWpfTextViewCreationListener))]
	[ContentType("text")]
	[TextViewRole("DOCUMENT")]
    internal class WpfTextViewCreationListener : Service, IWpfTextViewCreationListener, IEngineListener {
		[Import]
		public IOptionsStorageService OptionsService { get; set; }

		[Import]
		IIntellisenseSessionStackMapService IntellisenseSessionsStackMapService { get; set; }
        
	    public override string Name {
	        get { return "WpfTextViewCreationListener"; }
	    }

		/// <summary>
		/// Holds the menu processed most recently, so a menu that raises Opened again without being
		/// reset is not themed, merged and sorted a second time. LightBulbButtonContextMenu clears
		/// it when it finds the menu closed.
		/// </summary>
		ContextMenu lastContextMenu = null;
        void ContextMenu_Opened(object sender, RoutedEventArgs e) {
	        ContextMenu cm = sender as ContextMenu;
	        if (cm == null)
	            return;
            try {
                if (!cm.HasItems)
                    return;
				// The early returns still run the finally block, so the handler is removed on
				// every path.
				if (cm == lastContextMenu)
					return;
				lastContextMenu = cm;
                if (UIThemeHolder.Instance != null)
                    ThemeManager.SetThemeName(cm, UIThemeHolder.Instance.ActiveTheme);
                var resDictionaty = new ResourceDictionary { Source = new Uri(@"/DevExpress.CodeRush.Wpf;component/Themes/Generic.xaml", UriKind.Relative) };
                cm.Resources.MergedDictionaries.Add(resDictionaty);
                // Either options object is null when no options service was imported.
                MenuSortingHelper.SortContextMenu(cm, OptionsService?.GetOptions<LightBulbMenuOptions>("Neutral"), OptionsService?.GetOptions<MenuItemsPriorityDescriptor>("Neutral"));
                foreach (object o in cm.Items) {
	                MenuItem mi = cm.ItemContainerGenerator.ContainerFromItem(o) as MenuItem;
	                var sa = MenuSortingHelper.GetSuggestedAction(mi);
					if (sa == null)
						continue;
					// For a container action, the icon comes from its first contained action.
					if(sa is CRContainerSuggestedAction crSa)
						sa = crSa.GetFirstSuggestedAction();
					var icon = GetBrandingIcon(sa);
	                if (icon != null)
						mi.Icon = new Xpf.Core.DXImage() { Source = ImageHelper.CreateImage(Enum.GetName(typeof(DevExpress.CodeAnalysis.Refactorings.Actions.BrandingIconTypes), icon), false) };
 	            }
            } catch {
            } finally {
                // Each subscription handles one opening only, and LightBulbButtonContextMenu
                // subscribes again when a session next expands.
                cm.Opened -= ContextMenu_Opened;
            }
        }
		/// <summary>
		/// Tries four sources in order and returns the first non-null icon: the suggested action's
		/// type, the Type of an IHasType code action, the code action's runtime type, and then the
		/// provider's type.
		/// </summary>
		DevExpress.CodeAnalysis.Refactorings.Actions.BrandingIconTypes? GetBrandingIcon(Microsoft.VisualStudio.Language.Intellisense.ISuggestedAction suggestedAction) {
			var result = DevExpress.CodeAnalysis.Refactorings.Actions.CodeRushCodeActionAttribute.GetBrandingIcon(suggestedAction?.GetType());
			if (result != null)
				return result;
			var codeAction = MenuSortingHelper.GetCodeAction(suggestedAction);
			var ht = codeAction as DevExpress.CodeAnalysis.Refactorings.IHasType;
			if (ht?.Type != null)
				result = DevExpress.CodeAnalysis.Refactorings.Actions.CodeRushCodeActionAttribute.GetBrandingIcon(ht?.Type);
			if (result != null)
				return result;
			result = DevExpress.CodeAnalysis.Refactorings.Actions.CodeRushCodeActionAttribute.GetBrandingIcon(codeAction?.GetType());
			if (result != null)
				return result;
			return DevExpress.CodeAnalysis.Refactorings.Actions.CodeRushCodeActionAttribute.GetBrandingIcon(MenuSortingHelper.GetProvider(suggestedAction)?.GetType());
		}

		void ehTextViewClosed(object sender, EventArgs e) {
			try {
				if (!(sender is IWpfTextView wpfTextView))
					return;
				wpfTextView.Closed -= ehTextViewClosed;
				// Looks up the same Sessions collection that TextViewCreated subscribed to, so its
				// handler can be removed.
				var notifications = IntellisenseSessionsStackMapService?.GetStackForTextView(wpfTextView)?.Sessions;
				if (notifications != null)
					((INotifyCollectionChanged)notifications).CollectionChanged -= SessionsCollectionChanged;
			} catch (Exception ex) {
				DevExpress.CodeRush.Platform.Diagnostics.Log.SendException(ex);
			}
		}
		/// <summary>
		/// Goes up two Parent levels from the text view and searches below that element for the
		/// light bulb control by full type name, ignoring case. It then reads the control's private
		/// LightBulbButton field by reflection. Returns null when any step finds nothing, and also
		/// after logging an exception.
		/// </summary>
		ContextMenu GetLightBulbContextMenuFromTextView(ITextView textView) {
			try {
				if(textView == null)
					return null;
				if (!(textView is FrameworkElement feTextView) || feTextView.Parent == null)
					return null;
				var frmParent = feTextView.Parent as FrameworkElement;
				frmParent = frmParent?.Parent as FrameworkElement;
				if (frmParent == null)
					return null;
				var ch = MenuSortingHelper.GetChild(frmParent, child => string.Compare(child.GetType().FullName, "Microsoft.VisualStudio.Language.Intellisense.Implementation.MarginBasedLightBulbControl", true) == 0);
				
				return (ch?.GetType().GetField("LightBulbButton", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(ch) as FrameworkElement)?.ContextMenu;
			} catch (Exception ex) {
				DevExpress.CodeRush.Platform.Diagnostics.Log.SendException(ex);
				return null;
			}
		}
		void LightBulbButtonContextMenu(DependencyObject root, ITextView textView) {
			// Looks for an element named LightBulbButton under root first. The text view fallback
			// gets nothing when textView is null, as it is for the quick info path.
			var contextMenu = MenuSortingHelper.GetChild(root, x => x.Name == "LightBulbButton")?.ContextMenu;
			if(contextMenu == null)
				contextMenu = GetLightBulbContextMenuFromTextView(textView);
		    if (contextMenu == null)
				return;
            // An open menu has already raised Opened, so it is processed directly. A closed menu
            // gets lastContextMenu reset, so that its next opening is processed even if it is the
            // same instance.
            if (contextMenu.IsOpen) {
		        ContextMenu_Opened(contextMenu, null);
            } else {
                lastContextMenu = null;
            }
		    contextMenu.Opened += ContextMenu_Opened;
		}
		void QSession_Dismissed(object sender, EventArgs e) {
			if (!(sender is IQuickInfoSession session) )
				return;
			// Removes the pair of handlers that SessionsCollectionChanged added for this quick
			// info session.
			session.QuickInfoContent.CollectionChanged -= QuickSessionCollectionChanged;
			session.Dismissed -= QSession_Dismissed;
		}
		void QuickSessionCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			if (!(sender is BulkObservableCollection<object> c) || c.Count == 0)
				return;
			// Compares the item's full type name as a string.
			var lp = c.FirstOrDefault(i => i.GetType().ToString() == "Microsoft.VisualStudio.Language.Intellisense.Implementation.LightBulbQuickInfoPlaceHolder");
			if(lp == null)
				return;
			// The placeholder keeps the light bulb popup in a private field, and the popup's Child
			// becomes the search root.
			var popup = lp?.GetType()?.GetField("_lightBulbControlPopup", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(lp) as Popup;
			if (popup != null)
				LightBulbButtonContextMenu(popup.Child, null);
		}
		void Session_Dismissed(object sender, EventArgs e) {
			if(!(sender is ILightBulbSession session))
				return;
			// Removes the pair of handlers added in SessionsCollectionChanged.
			session.Expanded -= SessionExpanded;
			session.Dismissed -= Session_Dismissed;
		}
		void SessionExpanded(object sender, EventArgs e) {
            // Runs only when the session is expanded, not when it collapses.
            if (!(sender is ILightBulbSession session) || !session.IsExpanded)
                return;
            // Searches from the main window, and passes the session's view in case the named
            // button is not found there.
            LightBulbButtonContextMenu(Application.Current.MainWindow, session.TextView);
		}
		void SessionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (!(sender is System.Collections.ObjectModel.ReadOnlyObservableCollection<IIntellisenseSession> collection))
				return;
            ILightBulbSession lightBulbSession = null;
			IQuickInfoSession quickWindowControl = null;
			// Stops early only when both kinds of session have been found. Otherwise each variable
			// holds the first session of its kind in the collection, or null if there is none.
			foreach (var session in collection) {
				quickWindowControl = quickWindowControl ?? (session as IQuickInfoSession);
                lightBulbSession = lightBulbSession ?? (session as ILightBulbSession);
                if (lightBulbSession != null && quickWindowControl != null)
                    break;
            }
			if (quickWindowControl != null) {
				// Each collection change can subscribe to the same session again, because the
				// subscription is not checked for duplicates here.
				quickWindowControl.QuickInfoContent.CollectionChanged += QuickSessionCollectionChanged;
				quickWindowControl.Dismissed += QSession_Dismissed;
			}
            if (lightBulbSession != null) {
	            lightBulbSession.Expanded += SessionExpanded;
	            lightBulbSession.Dismissed += Session_Dismissed;
	        }
		}

		public void TextViewCreated(IWpfTextView textView) {
			// A view with no session stack or no Sessions collection gets no handlers, not even
			// the Closed handler.
			var notifications = IntellisenseSessionsStackMapService?.GetStackForTextView(textView)?.Sessions;
			if(notifications == null)
				return;
			textView.Closed += ehTextViewClosed;
			((INotifyCollectionChanged)notifications).CollectionChanged += SessionsCollectionChanged;
		}

		void IEngineListener.EngineStart() {}

		void IEngineListener.EngineStarted() {}

		/// <summary>
		/// Saving happens here, before the engine stops.
		/// </summary>
		void IEngineListener.EngineStop() {
			SaveMenuFeaturesDescriptor();
		}

		void SaveMenuFeaturesDescriptor() {
			try {
				// Nothing is saved when no options service was imported or when the helper has no
				// descriptors.
				if(OptionsService == null || MenuSortingHelper.FeatureDescriptors == null)
					return;
				var menuItemsDescriptor = OptionsService.GetOptions<MenuItemsPriorityDescriptor>("Neutral");
				// Copies the helper's descriptors into the stored options object, and SaveOptions
				// then persists that object under "Neutral".
				menuItemsDescriptor.SetFeatureDescriptors(MenuSortingHelper.FeatureDescriptors);
				OptionsService.SaveOptions(menuItemsDescriptor, "Neutral");
			} catch { }
		}

		void IEngineListener.EngineStopped() { }
	}
}
