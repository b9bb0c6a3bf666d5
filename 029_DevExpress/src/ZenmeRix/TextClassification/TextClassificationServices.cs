/*
 * Guards calls into a static text classification engine and looks up editor font and color
 * settings through a provider. Initialization subscribes to editor font changes and creates the
 * provider, and each font change clears the provider's text-properties cache. Classification calls
 * return an empty result or do nothing when the engine or view is missing or the range is empty.
 * Finalization unsubscribes, drops the engine, then clears and releases the provider.
 */
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.TextMarkers;
using DevExpress.CodeRush.VSCore;
using DevExpress.ZenmeRix.Platform;
using DevExpress.ZenmeRix.Platform.Drawing;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using VSConstants = Microsoft.VisualStudio.Shell.Interop.Constants;

namespace DevExpress.ZenmeRix.TextClassification {
	public class TextClassificationServices : Service {
		const string ExtensionName = "TextClassification";
		static ITextClassificationEngine _Engine;
		IFontAndColorSettingsProvider provider;
		protected internal override void InitializeService(InitializeCause cause) {
			EventNexus.InternalEditorFontChanged += ehInternalEditorFontChanged;
			InitFontAndColorSettingsProvider();
		}

		void InitFontAndColorSettingsProvider() {
			try {
				// The as cast leaves provider null if the manager returns another type;
				// GetTextProperties then returns null.
				provider = Manager.CreateVSFontAndColorSettingsProvider() as IFontAndColorSettingsProvider;
				if (provider != null)
					provider.Initialize(DevExpress.CodeRush.Core.CodeRush.ApplicationObject);
			} catch (Exception ex) {
				// A failed creation is only logged, which leaves the service running without font
				// and color lookups.
				Log.SendException(ex);
			}
		}

		protected internal override void FinalizeService(FinalizeCause cause) {
			EventNexus.InternalEditorFontChanged -= ehInternalEditorFontChanged;

			// The engine field is static, so clearing it here affects every instance of this
			// service.
			_Engine = null;

			if (provider != null)
				provider.ResetTextPropertiesCache();
			provider = null;
		}

		public IEnumerable<string> GetTextClassifications(TextView textView, SourceRange range) {
			if (_Engine == null || textView == null || range.IsEmpty)
				return System.Linq.Enumerable.Empty<string>();
			return _Engine.GetTextClassifications(textView, range);
		}
		public void SetTextClassification(TextView textView, string classificationId, SourceRange range, ClassificationProperties classification) {
			if (_Engine == null || textView == null || range.IsEmpty)
				return;
			// A missing identifier or missing properties make the call a silent no-op.
			if (String.IsNullOrEmpty(classificationId) || classification == null)
				return;
			_Engine.SetTextClassification(textView, classificationId, range, classification);
		}
		public void RemoveTextClassification(TextView textView, string classificationId, SourceRange range) {
			if (_Engine == null || textView == null || range.IsEmpty)
				return;
			// An empty identifier is ignored rather than passed to the engine.
			if (String.IsNullOrEmpty(classificationId))
				return;
			_Engine.RemoveTextClassification(textView, classificationId, range);
		}
		public void ClearTextClassification(TextView textView, SourceRange range) {
			if (_Engine == null || textView == null || range.IsEmpty)
				return;
			_Engine.ClearTextClassification(textView, range);
		}
		public void UpdateMarkerClassification(ITextMarker marker) {
			if (_Engine == null || marker == null)
				return;
			_Engine.UpdateMarkerClassification(marker);
		}
		public IFontAndColorSetting GetTextProperties(string classificationTypeName) {
			if (provider == null)
				return null;
			// Provider failures are logged and reported as null, the same result as having no
			// provider.
			try {
				return provider.GetTextProperties(classificationTypeName);
			} catch (Exception ex) {
				Log.SendException(ex);
				return null;
			}
		}

		protected internal override string Name { get { return ExtensionName; } }
		/// <summary>
		/// The setter stores any value without checks, including replacing an engine already set.
		/// </summary>
		public ITextClassificationEngine Engine { get { return _Engine; } set { _Engine = value; } }
		void ehInternalEditorFontChanged(System.EventArgs ea) {
			// Clearing the cache makes the next GetTextProperties reflect the new editor font.
			if (provider != null)
				provider.ResetTextPropertiesCache();
		}
	}
}
