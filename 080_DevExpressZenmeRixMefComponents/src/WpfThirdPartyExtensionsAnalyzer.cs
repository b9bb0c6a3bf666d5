/*
 * Probes the editor for features supplied by other extensions and reports them through
 * IThirdPartyExtensionsAnalyzer. It checks whether an auto brace completion filter is installed,
 * and whether the quick find panel is shown, focused, and where it sits on screen. The brace check
 * inspects exported text view creation listeners once and caches the answer. The find panel is
 * located in a named adornment layer of the active WPF view by matching the adornment's type name,
 * which differs from VS2012 onward. Each access to the panel also hooks its layout updates so the
 * host is notified of changes.
 */
using System;
using System.Linq;
using DevExpress.CodeRush.Core;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.OLE.Interop;
using System.Drawing;
using System.Windows;
using Microsoft.VisualStudio.ComponentModelHost;
using System.Reflection;
using Microsoft.VisualStudio.Text.Editor;
namespace DevExpress.ZenmeRix.MefComponents {
	public class WpfThirdPartyExtensionsAnalyzer : IThirdPartyExtensionsAnalyzer {
		const string StrFindUIAdornmentLayer = "FindUIAdornmentLayer";
		const string StrFindUINamespace = "Microsoft.QuickFind";
		const string StrFindUI = "FindUI";
		const string StrFindUI11 = "Microsoft.VisualStudio.Editor.Implementation.Find.FindUI";
		#region Auto Brace Complete
		/// <summary>
		/// Asks the host application object, used as an OLE service provider, for the MEF component
		/// model; returns null if that service is not offered.
		/// </summary>
		IComponentModel GetComponentModel() {
			Microsoft.VisualStudio.Shell.ServiceProvider serviceProvider = new Microsoft.VisualStudio.Shell.ServiceProvider(DevExpress.CodeRush.Core.CodeRush.ApplicationObject as Microsoft.VisualStudio.OLE.Interop.IServiceProvider);
			IComponentModel componentModel = serviceProvider.GetService(typeof(SComponentModel)) as IComponentModel;
			return componentModel;
		}
		bool _IsAutoBraceCompleteOn;
		bool _Checked;
		/// <summary>
		/// Scans every exported IVsTextViewCreationListener and returns true as soon as one's
		/// concrete type has the matched simple name; a missing provider or missing exports give
		/// false.
		/// </summary>
		bool GetAutoBraceCompleteState() {
			IComponentModel comp = GetComponentModel();
			if (comp == null || comp.DefaultExportProvider == null) return false;
			var autoBraceComplete = comp.DefaultExportProvider.GetExports<Microsoft.VisualStudio.Editor.IVsTextViewCreationListener>();
			if (autoBraceComplete == null) return false;
			foreach (var item in autoBraceComplete) {
				if (item.Value == null) continue;
				Type type = item.Value.GetType();
				if (type == null) continue;
				if (type.Name == "AutoBraceCommandFilterInstaller") return true;
			}
			return false;
		}
		public bool IsAutoBraceCompleteOn { 
			get {
			   // Computed on the first read only; later reads return the cached value without
			   // probing the exports again.
			   if(!_Checked) {
					_IsAutoBraceCompleteOn = GetAutoBraceCompleteState();
					_Checked = true;
				}
				return _IsAutoBraceCompleteOn;
			}
		}
		#endregion
		#region Quick Find
		/// <summary>
		/// Null until the first lookup; after that it records whether the layer was found, so a
		/// failed probe and its exception are not repeated.
		/// </summary>
		bool? _CheckedQuickFindAdornmentLayer;
		bool CheckQuickFindIsActive() {
			try {
				UIElement uiElement = QuickFindUI;
				if(uiElement == null)
					return false;
				return uiElement.Visibility == Visibility.Visible;
			}
			catch(Exception ex) {
				DevExpress.CodeRush.Diagnostics.UserInterface.Log.SendException(ex);
				return false;
			}
		}
		bool CheckQuickFindIsFocused() {
			try {
				FrameworkElement uiElement = QuickFindUI;
				if(uiElement == null || uiElement.Visibility != Visibility.Visible)
					return false;
				object dataContext = uiElement.DataContext;
				// Uses the panel data context's IsAdornmentFocused property when it exists; a null
				// data context throws here and is caught, giving false.
				PropertyInfo pi = dataContext.GetType().GetProperty("IsAdornmentFocused");
				if(pi != null)
					return (bool)pi.GetValue(dataContext, null);
				// This is the fallback when that property is missing: it walks a fixed index path
				// down the visual tree to a TextBox. Each GetChild step returns null when its
				// index is out of range, and that null passes through the remaining steps, so a
				// different tree shape ends in false rather than an exception.
				System.Windows.Controls.TextBox textBox = GetChild(GetChild(GetChild(GetChild(GetChild(GetChild(GetChild(GetChild(GetChild(GetChild(uiElement, 0), 0), 0), 0), 1), 0), 0), 0), 0), 2) as System.Windows.Controls.TextBox;
				if(textBox == null)
					return false;
				return textBox.IsFocused;
			}
			catch(Exception ex) {
				DevExpress.CodeRush.Diagnostics.UserInterface.Log.SendException(ex);
				return false;
			}
		}
		DependencyObject GetChild(DependencyObject parent, int index) {
			// The bounds checks are needed because VisualTreeHelper.GetChild throws on an
			// out-of-range index.
			if(parent == null || index < 0)
				return null;
			int count = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);
			if(index >= count)
				return null;
			return System.Windows.Media.VisualTreeHelper.GetChild(parent, index);
		}
		/// <summary>
		/// Once a lookup has failed, later calls return null without querying the view; once one
		/// has succeeded, later calls query the view without the try.
		/// </summary>
		IAdornmentLayer CheckQuickFindUIAdornmentLayer(string layerName, IWpfTextView wpfTextView) {
			IAdornmentLayer result = null;
			if(_CheckedQuickFindAdornmentLayer != null) {
				if(_CheckedQuickFindAdornmentLayer.Value)
					result = wpfTextView.GetAdornmentLayer(layerName);
			}
			else {
				try {
					result = wpfTextView.GetAdornmentLayer(layerName);
				}
				catch {
					result = null;
				}
				// The cached answer is kept in one field for the analyzer, so it applies to every
				// view queried afterwards.
				_CheckedQuickFindAdornmentLayer = result != null;
			}
			return result;
		}
		UIElement GetQuickFindUI() {
			IAdornmentLayer quickFindLayer;
			return GetQuickFindUI(out quickFindLayer);
		}
		UIElement GetQuickFindUI(out IAdornmentLayer findUILayer) {
			findUILayer = null;
			TextView activeView = DevExpress.CodeRush.Core.CodeRush.TextViews.Active;
			if(activeView == null)
				return null;
			IWpfTextView textView = TextViewServices.GetTextView(activeView);
			if(textView == null)
				return null;
			findUILayer = CheckQuickFindUIAdornmentLayer(StrFindUIAdornmentLayer, textView);
			if(findUILayer == null)
				return null;
			// From VS2012 onward the full type name must match; earlier versions match the
			// namespace and the simple name separately.
			IAdornmentLayerElement element = findUILayer.Elements.Where(element1 => {
				object o = element1.Adornment;
				if(o == null)
					return false;
				Type type = o.GetType();
				if(DevExpress.CodeRush.Core.CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2012))
					return type.FullName == StrFindUI11;
				else
					return type.Namespace == StrFindUINamespace && type.Name == StrFindUI;
			}).FirstOrDefault();
			if(element == null)
				return null;
			return element.Adornment;
		}
		FrameworkElement QuickFindUI { 
			get { 
				FrameworkElement result = GetQuickFindUI() as FrameworkElement;
				if(result == null)
					return null;
				// Subscribes on every access; removing first keeps a single handler on the
				// element, since += does not de-duplicate.
				result.LayoutUpdated -= uiElement_LayoutUpdated;
				result.LayoutUpdated += uiElement_LayoutUpdated;
				return result;
			}
		}
		private void uiElement_SizeChanged(object sender, SizeChangedEventArgs e) {
			// No notification is raised while _FromSetQuickFindRect is set.
			if(!_FromSetQuickFindRect)
				EventNexus.OnMSPPTQuickFindUpdated();
		}
		private void uiElement_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
			if(!_FromSetQuickFindRect)
				EventNexus.OnMSPPTQuickFindUpdated();
		}
		private void uiElement_LayoutUpdated(object sender, EventArgs e) {
			if(!_FromSetQuickFindRect)
				EventNexus.OnMSPPTQuickFindUpdated();
		}
		bool _FromSetQuickFindRect;
		/// <summary>
		/// Converts the panel's top-left and bottom-right corners to screen coordinates and builds
		/// a rectangle from their truncated difference. For example, corners at (10.7, 20.2) and
		/// (310.4, 60.9) give (10, 20, 300, 40). Returns an empty rectangle when the panel is
		/// missing or hidden.
		/// </summary>
		Rectangle GetQuickFindRect() {
			FrameworkElement uiElement = QuickFindUI;
			if(uiElement == null || !uiElement.IsVisible)
				return Rectangle.Empty;
			System.Windows.Point startPoint = uiElement.PointToScreen(new System.Windows.Point(0, 0));
			System.Windows.Point endPoint = uiElement.PointToScreen(new System.Windows.Point(uiElement.ActualWidth, uiElement.ActualHeight));
			return new Rectangle((int)startPoint.X, (int)startPoint.Y, (int)endPoint.X - (int)startPoint.X, (int)endPoint.Y - (int)startPoint.Y);
		}
		private void SetQuickFindRect(Rectangle value) {
			try {
				_FromSetQuickFindRect = true;
			}
			finally {
				_FromSetQuickFindRect = false;
			}
		}
		public bool IsQuickFindActive {
			get {
				return CheckQuickFindIsActive();
			}
		}
		public Rectangle QuickFindRect {
			get {
				return GetQuickFindRect();
			}
			set {
				SetQuickFindRect(value);
			}
		}
		public bool IsQuickFindFocused {
			get {
				return CheckQuickFindIsFocused();
			}
		}
		#endregion
	}
}
