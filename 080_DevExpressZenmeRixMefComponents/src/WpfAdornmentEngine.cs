/*
 * Adornment engine for WPF text views. It owns the adornment factory and the span binding manager,
 * and maps each text view to its extension manager. Construction registers decorator creators for
 * language elements, region directives, code issues and the editor with CodeRush, plus a smart tag
 * manager provider. Its Clear and Update methods do nothing.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using Microsoft.VisualStudio.Text.Editor;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.MefComponents.SmartTags;
using Microsoft.VisualStudio.TextManager.Interop;
using System.ComponentModel.Composition;
using DevExpress.ZenmeRix.Platform;

namespace DevExpress.ZenmeRix.MefComponents {
	class WpfAdornmentEngine : IAdornmentsEngine {
		AdornmentFactory _AdornmentFactory;
		SpanBindingManager _BindingManager;
		Dictionary<IWpfTextView, WpfTextViewExtensionManager> _TextViewExtensionManagers;
		public WpfAdornmentEngine() {
			_TextViewExtensionManagers = new Dictionary<IWpfTextView, WpfTextViewExtensionManager>();
			_AdornmentFactory = new AdornmentFactory();
			_BindingManager = new SpanBindingManager();
			// Each creator receives a document adornments host and builds that host's decorator.
			DevExpress.CodeRush.Core.CodeRush.Adornments.RegisterAdornmentDecoratorCreator((DocumentAdornmentsHost host) => { return new LanguageElementAdornmentDecorator(host); });
			DevExpress.CodeRush.Core.CodeRush.Adornments.RegisterAdornmentDecoratorCreator((DocumentAdornmentsHost host) => { return new RegionDirectiveAdormentDecorator(host); });
			DevExpress.CodeRush.Core.CodeRush.Adornments.RegisterAdornmentDecoratorCreator((DocumentAdornmentsHost host) => { return new CodeIssueAdornmentDecorator(host); });
			DevExpress.CodeRush.Core.CodeRush.SmartTags.RegisterManagerProvider("VisualStudio10", new VisualStudioSmartTagManagerProvider());
			DevExpress.CodeRush.Core.CodeRush.Adornments.RegisterAdornmentDecoratorCreator((DocumentAdornmentsHost host) => { return new EditorAdornmentDecorator(host); });
		}
		#region IAdornmentsEngine Members
		public AdornmentFactory AdornmentFactory { get { return _AdornmentFactory; } }
		public BindingManager BindingManager { get { return _BindingManager; } }
		public void Clear() {
		}
		/// <summary>
		/// A view can be registered only once; adding the same view a second time makes the
		/// dictionary throw.
		/// </summary>
		public void RegisterManager(IWpfTextView view, WpfTextViewExtensionManager manager) {
			_TextViewExtensionManagers.Add(view, manager);
		}
		/// <summary>
		/// Views that were never registered are ignored.
		/// </summary>
		public void UnregisterManager(IWpfTextView view) {
			if(!_TextViewExtensionManagers.ContainsKey(view)) {
				return;
			}
			_TextViewExtensionManagers.Remove(view);
		}
		/// <summary>
		/// Returns null for a null view or one that is not registered.
		/// </summary>
		public WpfTextViewExtensionManager GetManager(IWpfTextView view) {
			if(view == null) {
				return null;
			}
			WpfTextViewExtensionManager manager;
			_TextViewExtensionManagers.TryGetValue(view, out manager);
			return manager;
		}
		public void Update() {
		}
		public void Update(IAdornmentsHolder holder) {
		}
		#endregion
		/// <summary>
		/// Reads the background color of the "Selected Text" entry in the view's editor format map.
		/// Returns null when the view, the format map service or the WPF view is missing.
		/// </summary>
		public object GetSelectedTextBackgroundColor(TextView view) {
			if(view == null) {
				return null;
			}
			if(VisualStudioServices.EditorFormatMapService == null) {
				return null;
			}
			var wpfView = TextViewServices.GetTextView(view);
			if(wpfView == null) {
				return null;
			}
			var formatMap = VisualStudioServices.EditorFormatMapService.GetEditorFormatMap(wpfView);
			return formatMap.GetProperties("Selected Text")["BackgroundColor"];
		}
		/// <summary>
		/// Resolves the adapter to a document buffer and returns its text document's file path, or
		/// an empty string when there is no document. Any exception is logged, and a message
		/// containing the exception text is returned in place of a path.
		/// </summary>
		public string GetVSTextDocumentFileName(IVsTextBuffer bufferAdaprter) {
			try {
				var textBufferIn = TextViewServices.GetDocumentBufferFromAdapter(bufferAdaprter);
				var result = DevExpress.ZenmeRix.MefComponents.Helpers.TextViewHelper.Instance.GetTextDocument(textBufferIn);
				return result != null ? result.FilePath : string.Empty;
			} catch(Exception exception) {
				DevExpress.CodeRush.StructuralParser.Diagnostics.Log.SendException(exception);
				return string.Format("<Exception has occured: {0}", exception.Message);
			}
		}
	}
}
