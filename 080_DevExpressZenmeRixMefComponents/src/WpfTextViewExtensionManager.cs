/*
 * Connects one WPF text view from the Visual Studio editor to the editor model's TextView. The
 * constructor subscribes to layout, load and outlining events. It builds five editor layers,
 * installs a linked-identifier propagation object and a smart tag monitor, and makes sure the text
 * buffer has one shared manager that turns buffer changes into document text-change calls. Margin
 * layers are created on demand, at most one of each kind, and are removed one at a time. Close
 * undoes this setup, and it shuts down the buffer manager only when no other view of the document
 * remains.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Design;
using System.Windows;
using System.Windows.Controls;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.VSCore;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.MefComponents;
using DevExpress.ZenmeRix.MefComponents.Helpers;
using DevExpress.ZenmeRix.Platform;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.ZenmeRix.Wpf;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Editor.OptionsExtensionMethods;
using Microsoft.VisualStudio.Text.Formatting;
using Microsoft.VisualStudio.Text.Outlining;
using Microsoft.VisualStudio.Utilities;
using PlatformEngine = DevExpress.ZenmeRix.Platform.PlatformEngine;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;

namespace DevExpress.ZenmeRix.MefComponents {
	public class WpfTextViewExtensionManager {
		TextView _View;
		IWpfTextView _WpfView;
		/// <summary>
		/// Repaint and Close both walk this list in creation order.
		/// </summary>
		List<WPFLayerBase> _EditorLayers;
		Dictionary<ITextViewLine, LineTransform> _LineTransformations = new Dictionary<ITextViewLine, LineTransform>();

		LeftMarginLayer _LeftMarginLayer;
		RightMarginLayer _RightMarginLayer;
		BottomMarginLayer _BottomMarginLayer;
		TopMarginLayer _TopMarginLayer;
		AdornmentMap _AdornmentMap;
		IOutliningManager _OutliningManager;
		WpfSmartTagMonitor _VsSmartTagMonitor;
		/// <summary>
		/// Unlike the margins, this layer is created in the constructor; it is closed together with
		/// the margins.
		/// </summary>
		RightBottomCornerLayer _RightBottomCornerLayer;

		public WpfTextViewExtensionManager(TextView view, IWpfTextView wpfView) {
			_View = view;
			_WpfView = wpfView;
			// Each layout change notifies the model view and re-runs decorator processing.
			_WpfView.LayoutChanged += _WpfView_LayoutChanged;
			if(_WpfView.VisualElement != null)
				_WpfView.VisualElement.Loaded += VisualElement_Loaded;
			_AdornmentMap = new AdornmentMap();
			_OutliningManager = VisualStudioServices.OutliningManagerService.GetOutliningManager(wpfView);
			// With no outlining manager, collapse and expand events are never raised for this
			// view.
			if(_OutliningManager != null) {
				_OutliningManager.RegionsCollapsed += ehRegionsCollapsed;
				_OutliningManager.RegionsExpanded += ehRegionsExpanded;
			}
			CreateEditorLayers();
			// This assigns a shared global, so each manager constructed replaces the propagation
			// object set by the previous one.
			if(CodeRush.Core.CodeRush.LinkedIdentifiers != null)
				CodeRush.Core.CodeRush.LinkedIdentifiers.LinkedIdentifierPropagation = new WpfLinkedIdentifiersPropogation();
			_VsSmartTagMonitor = new WpfSmartTagMonitor(view);
			view.SetVSSmartTagMonitor(_VsSmartTagMonitor);
			_RightBottomCornerLayer = new RightBottomCornerLayer(this);
			// The result is discarded; the buffer's property bag keeps the shared manager
			// reachable, and a second view on the same buffer reuses it.
			WpfTextBufferExtensionManager.GetOrCreate(_WpfView);
		}
		void CreateEditorLayers() {
			_EditorLayers = new List<WPFLayerBase>();
			_EditorLayers.Add(new EditorBackgroundLayer(this));
			_EditorLayers.Add(new EditorLayer(this));
			_EditorLayers.Add(new EditorOutlining(this));
			_EditorLayers.Add(new EditorForegroundLayer(this));
			_EditorLayers.Add(new IntraTextLayer(this));
		}
		void CloseLeftMarginLayer() {
			if(_LeftMarginLayer == null)
				return;
			_LeftMarginLayer.Close();
			_LeftMarginLayer = null;
		}
		void CloseRightMarginLayer() {
			if(_RightMarginLayer == null)
				return;
			_RightMarginLayer.Close();
			_RightMarginLayer = null;
		}
		void CloseTopMarginLayer() {
			if(_TopMarginLayer == null)
				return;
			_TopMarginLayer.Close();
			_TopMarginLayer = null;
		}
		void CloseBottomMarginLayer() {
			if(_BottomMarginLayer == null)
				return;
			_BottomMarginLayer.Close();
			_BottomMarginLayer = null;
		}
		void CloseEditorLayers() {
			if(_EditorLayers == null)
				return;
			foreach(WPFLayerBase layer in _EditorLayers)
				layer.Close();
			// The list is cleared and then nulled, so a later Repaint or close call returns early
			// instead of touching closed layers.
			_EditorLayers.Clear();
			_EditorLayers = null;
		}
		void CloseMarginLayers() {
			CloseLeftMarginLayer();
			CloseRightMarginLayer();
			CloseBottomMarginLayer();
			CloseTopMarginLayer();
			if(_RightBottomCornerLayer != null) {
				_RightBottomCornerLayer.Close();
				_RightBottomCornerLayer = null;
			}
		}
		void CloseAllLayers() {
			CloseEditorLayers();
			CloseMarginLayers();
		}
		/// <summary>
		/// Shuts down the buffer-level manager only when this view is the last view of its
		/// document. It returns quietly at the first missing piece (view, buffer, manager, disposed
		/// view, document or view list).
		/// </summary>
		void CloseBufferIfNeeded() {
			if((_WpfView == null) || (_View == null))
				return;
			ITextBuffer buffer = _WpfView.TextBuffer;
			if(buffer == null)
				return;
			WpfTextBufferExtensionManager manager = WpfTextBufferExtensionManager.GetManager(buffer);
			if(manager == null)
				return;
			if(_View.IsDisposed)
				return;
			TextDocument doc = _View.TextDocument;
			if(doc == null)
				return;
			TextView[] views = doc.GetTextViews(false);
			if(views == null)
				return;
			// With two views listed, nothing is closed; with none, or with only this view, the
			// buffer manager stops listening to buffer changes.
			if((views.Length == 0) || ((views.Length == 1) && (views[0] == _View)))
				manager.Close();
		}
		public AdornmentMap GetAdornmentsMap() {
			return _AdornmentMap;
		}
		/// <summary>
		/// Repeated calls return the same layer until it is removed.
		/// </summary>
		public MarginLayerBase CreateLeftMargin() {
			if(_LeftMarginLayer != null)
				return _LeftMarginLayer;
			_LeftMarginLayer = new LeftMarginLayer(this);
			return _LeftMarginLayer;
		}
		public void RemoveLeftMargin() {
			CloseLeftMarginLayer();
		}
		public MarginLayerBase CreateRightMargin() {
			if(_RightMarginLayer != null)
				return _RightMarginLayer;
			_RightMarginLayer = new RightMarginLayer(this);
			return _RightMarginLayer;
		}
		public void RemoveRightMargin() {
			CloseRightMarginLayer();
		}
		public MarginLayerBase CreateBottomMargin() {
			if(_BottomMarginLayer != null)
				return _BottomMarginLayer;
			_BottomMarginLayer = new BottomMarginLayer(this);
			return _BottomMarginLayer;
		}
		/// <summary>
		/// The size is used only when the layer is first created: CreateTopMargin(20) followed by
		/// CreateTopMargin(40) returns the 20-sized layer.
		/// </summary>
		public MarginLayerBase CreateTopMargin(int size) {
			if(_TopMarginLayer != null)
				return _TopMarginLayer;
			_TopMarginLayer = new TopMarginLayer(this, size);
			return _TopMarginLayer;
		}
		public void RemoveBottomMargin() {
			CloseBottomMarginLayer();
		}
		public void RemoveTopMargin() {
			CloseTopMarginLayer();
		}
		public void ProcessDecorators() {
			if(_View == null)
				return;
			TextDocument document = _View.TextDocument;
			if(document == null)
				return;
			document.ProcessDecoratorsForView(_View);
		}
		void RepaintAllLayers() {
			if(_EditorLayers == null)
				return;
			foreach(WPFLayerBase layer in _EditorLayers)
				layer.Repaint();
		}
		/// <summary>
		/// Only the editor layers and the left and right margins are repainted; the top, bottom and
		/// corner layers are not.
		/// </summary>
		public void Repaint() {
			RepaintAllLayers();
			if(_LeftMarginLayer != null)
				_LeftMarginLayer.Repaint();
			if(_RightMarginLayer != null)
				_RightMarginLayer.Repaint();
		}
		/// <summary>
		/// Teardown order matters: view events are unhooked first, and the buffer check runs before
		/// _View is cleared, because it needs the view to find the document's other views.
		/// </summary>
		public void Close() {
			if(_WpfView != null) {
				_WpfView.LayoutChanged -= _WpfView_LayoutChanged;
				if(_WpfView.VisualElement != null)
					_WpfView.VisualElement.Loaded -= VisualElement_Loaded;
			}
			CloseBufferIfNeeded();
			CloseAllLayers();
			if(_AdornmentMap != null) {
				_AdornmentMap.Clear();
				_AdornmentMap = null;
			}
			if(_OutliningManager != null) {
				_OutliningManager.RegionsCollapsed -= ehRegionsCollapsed;
				_OutliningManager.RegionsExpanded -= ehRegionsExpanded;
			}
			if(_VsSmartTagMonitor != null) {
				_VsSmartTagMonitor.Stop();
				_VsSmartTagMonitor = null;
				// _View is still set at this point because it is cleared only at the end of Close.
				_View.SetVSSmartTagMonitor(null);
			}
			_OutliningManager = null;
			_View = null;
			_WpfView = null;
		}
		/// <summary>
		/// A null region maps to an empty range, which GetRegions then drops.
		/// </summary>
		SourceRange GetRange(ICollapsible region) {
			if(region == null)
				return SourceRange.Empty;
			return SourceRangeConverter.GetSourceRange(region.Extent);
		}
		/// <summary>
		/// Returns an empty list, never null, and keeps only non-empty ranges in the order the
		/// editor reported them.
		/// </summary>
		IEnumerable<SourceRange> GetRegions(IEnumerable<ICollapsible> regions) {
			List<SourceRange> result = new List<SourceRange>();
			if(regions == null)
				return result;
			foreach(ICollapsible region in regions) {
				SourceRange range = GetRange(region);
				if(!range.IsEmpty)
					result.Add(range);
			}
			return result;
		}
		void ehRegionsExpanded(object sender, Microsoft.VisualStudio.Text.Outlining.RegionsExpandedEventArgs e) {
			IEnumerable<SourceRange> regions = GetRegions(e.ExpandedRegions);
			if(regions == null)
				return;
			CodeRush.Core.EventNexus.OnRegionsExpanded(new DevExpress.CodeRush.Core.RegionsExpandedEventArgs(regions));
		}
		void ehRegionsCollapsed(object sender, Microsoft.VisualStudio.Text.Outlining.RegionsCollapsedEventArgs e) {
			IEnumerable<SourceRange> regions = GetRegions(e.CollapsedRegions);
			if(regions == null)
				return;
			CodeRush.Core.EventNexus.OnRegionsCollapsed(new DevExpress.CodeRush.Core.RegionsCollapsedEventArgs(regions));
		}

		/// <summary>
		/// Decorators are also processed on first load, because layout may already have run before
		/// the visual tree is ready.
		/// </summary>
		void VisualElement_Loaded(object sender, RoutedEventArgs e) {
			try {
				// Runs decorators only when the view has a valid visual; exceptions are logged so
				// they don't escape the WPF event.
				if(TextViewServices.HasValidVisual(_WpfView))
					ProcessDecorators();
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		void _WpfView_LayoutChanged(object sender, TextViewLayoutChangedEventArgs e) {
			try {
				// The model view hears about the layout change before decorators are re-run
				// against it.
				if(_View != null)
					_View.OnLayoutChanged();
				if(TextViewServices.HasValidVisual(_WpfView))
					ProcessDecorators();
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		public TextView View { get { return _View; } }
		public IWpfTextView WpfView { get { return _WpfView; } }
		public LeftMarginLayer LeftMarginLayer { get { return _LeftMarginLayer; } }
		public RightMarginLayer RightMarginLayer { get { return _RightMarginLayer; } }
		public BottomMarginLayer BottomMarginLayer { get { return _BottomMarginLayer; } }
		public TopMarginLayer TopMarginLayer { get { return _TopMarginLayer; } }
		public IEnumerable<WPFLayerBase> EditorLayers { get { return _EditorLayers == null ? null : _EditorLayers; } }


		/// <summary>
		/// One instance per text buffer, stored in the buffer's property bag under its own type.
		/// The constructor is private, so instances are made only through GetOrCreate, which reuses
		/// an existing one.
		/// </summary>
		class WpfTextBufferExtensionManager {
			TextDocument _TextDocument;
			ITextBuffer _TextBuffer;
			WpfTextBufferExtensionManager(ITextBuffer textBuffer) {
				_TextBuffer = textBuffer;
				_TextBuffer.Changed += ehTextBufferChanged;
				RegisterManager(textBuffer);
			}
			void RegisterManager(ITextBuffer textBuffer) {
				if(textBuffer == null)
					return;
				if(textBuffer.Properties == null)
					return;
				// AddProperty throws if the key is already present, which is why GetOrCreate
				// checks GetManager first.
				textBuffer.Properties.AddProperty(typeof(WpfTextBufferExtensionManager), this);
			}
			void UnRegisterManager(ITextBuffer textBuffer) {
				if(textBuffer == null)
					return;
				if(textBuffer.Properties == null)
					return;
				textBuffer.Properties.RemoveProperty(typeof(WpfTextBufferExtensionManager));
			}
			internal static WpfTextBufferExtensionManager GetManager(ITextBuffer textBuffer) {
				if((textBuffer == null) || (textBuffer.Properties == null))
					return null;
				if(!textBuffer.Properties.ContainsProperty(typeof(WpfTextBufferExtensionManager)))
					return null;
				return (WpfTextBufferExtensionManager)textBuffer.Properties.GetProperty(typeof(WpfTextBufferExtensionManager));
			}
			public static WpfTextBufferExtensionManager GetOrCreate(IWpfTextView wpfTextView) {
				if((wpfTextView == null) || (wpfTextView.TextBuffer == null))
					return null;
				WpfTextBufferExtensionManager result = GetManager(wpfTextView.TextBuffer);
				if(result != null)
					return result;
				return new WpfTextBufferExtensionManager(wpfTextView.TextBuffer);
			}
			public void Close() {
				if(_TextBuffer != null) {
					_TextBuffer.Changed -= ehTextBufferChanged;
					UnRegisterManager(_TextBuffer);
				}
				_TextBuffer = null;
				_TextDocument = null;
			}
			TextDocument GetTextDocument() {
				// The document is looked up lazily and cached; a null result is retried on the
				// next change.
				if(_TextDocument == null)
					_TextDocument = TextViewServices.GetTextDocument(_TextBuffer);
				return _TextDocument;
			}
			void ehTextBufferChanged(object sender, TextContentChangedEventArgs e) {
				try {
					INormalizedTextChangeCollection changes = e.Changes;
					if((changes == null) || (changes.Count == 0))
						return;
					TextDocument document = GetTextDocument();
					if(document == null)
						return;
					// Every change in one buffer event is bracketed by a single Begin/End pair,
					// and the finally block makes sure End runs even if handling a change throws.
					CodeRush.Core.CodeRush.Source.BeginTextChangeTranslate();
					try {
						foreach(ITextChange textChange in changes) {
							if(textChange == null)
								continue;
							// The old span is converted against the Before snapshot and the new
							// span against After, because each span's positions are valid only in
							// its own snapshot.
							SourceRange sourceRange = SourceRangeConverter.GetSourceRange(e.Before, textChange.OldSpan);
							SourceRange newRange = SourceRangeConverter.GetSourceRange(e.After, textChange.NewSpan);
							CodeRush.Core.TextChangedEventArgs args = new CodeRush.Core.TextChangedEventArgs();
							args.SetValues(document, sourceRange, newRange);
							document.HandleTextChange(args);
						}
					}
					finally {
						CodeRush.Core.CodeRush.Source.EndTextChangeTranslate();
					}
				}
				catch(Exception ex) {
					CodeRush.Diagnostics.Internal.Log.SendException(ex);
				}
			}
		}

		/// <summary>
		/// Implements both interface spellings with the same single Apply method.
		/// </summary>
		class WpfLinkedIdentifiersPropogation : ILinkedIdentifierPropagation, ILinkedIdentifierPropogation {
			#region ILinkedIdentifierPropagation Members
			public void Apply(TextDocument document, SourceRange[] ranges, string[] text) {
				if((document == null) || (ranges == null) || (ranges.Length == 0))
					return;
				ITextBuffer textBuffer = TextViewServices.GetTextBuffer(document);
				if(textBuffer == null)
					return;
				// All replacements go into one ITextEdit against the current snapshot, so every
				// range is read in the same coordinates and the edits are applied together.
				ITextEdit edit = textBuffer.CreateEdit();
				if(edit == null)
					return;
				try {
					int rangesCount = ranges.Length;
					int newTextCount = text.Length;
					for(int i = 0; i < rangesCount; i++) {
						SourceRange range = ranges[i];
						string newText = string.Empty;
						// Missing text entries become empty: with 3 ranges and 2 strings, the
						// third range is replaced with nothing, which deletes it.
						if(i < newTextCount)
							newText = text[i];
						SnapshotSpan span = SourceRangeConverter.GetSnapshotSpan(textBuffer.CurrentSnapshot, range);
						// A point range has no length to replace, so the text is inserted at its
						// position.
						if(range.IsPoint)
							edit.Insert(span.Start, newText);
						else
							edit.Replace(span, newText);
					}
					edit.Apply();
				}
				finally {
					// Disposal runs even when an exception skips Apply, and disposing an ITextEdit
					// that was never applied cancels it.
					edit.Dispose();
				}
			}
			#endregion
		}
	}
}
