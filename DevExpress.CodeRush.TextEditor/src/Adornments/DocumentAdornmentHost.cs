using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>
	/// The adornments of one document. Spans are bound to the document's buffer by the binding manager
	/// (so they follow edits); each adornment goes to the holder of its layer in every view of the
	/// document, and to views that open later.
	/// </summary>
	public class DocumentAdornmentHost : IDocumentAdornmentHost {
		public const string BackgroundLayer = "CodeRushBackgroundLayer";
		public const string EditorLayer = "CodeRushLayer";
		public const string ForegroundLayer = "CodeRushForegroundLayer";
		public const string OutliningLayer = "CodeRushOutlining";

		readonly AdornmentServices services;
		readonly List<DocumentAdornment> adornments = new List<DocumentAdornment>();
		readonly List<DocumentAdornment> pending = new List<DocumentAdornment>();
		int updateCount;

		public DocumentAdornmentHost(AdornmentServices services, ITextDocument document) {
			this.services = services;
			Document = document;
		}
		public ITextDocument Document { get; }

		public void BeginUpdate() {
			updateCount++;
		}
		public void EndUpdate() {
			if (updateCount == 0)
				return;
			updateCount--;
			if (updateCount > 0)
				return;
			DocumentAdornment[] toShow = pending.ToArray();
			pending.Clear();
			foreach (DocumentAdornment adornment in toShow)
				AddToViews(adornment);
		}

		public TextSpanDocumentAdornment AddTextSpanAdornment(IDocumentAdornmentModel model, string layer, int startLine, int startCharacter, int endLine, int endCharacter, TextSpanTrackingMode trackingMode) {
			IBindingManager bindingManager = services.BindingManager;
			ITextBuffer buffer = Document?.TextBuffer;
			if (bindingManager == null || buffer == null || model == null)
				return null;
			LinePositionSpan span = new LinePositionSpan(new LinePosition(startLine, startCharacter), new LinePosition(endLine, endCharacter));
			IAdornmentTextSpanBinding binding = bindingManager.CreateCodeBinding(buffer, span, trackingMode);
			if (binding == null)
				return null;
			TextSpanDocumentAdornment adornment = new TextSpanDocumentAdornment(this, model, layer, binding);
			Add(adornment);
			return adornment;
		}
		public TextSpanDocumentAdornment AddTextSpanAdornment(IDocumentAdornmentModel model, string layer, int start, int end, TextSpanTrackingMode trackingMode) {
			ITextBuffer buffer = Document?.TextBuffer;
			if (buffer == null)
				return null;
			LinePosition startPosition = buffer.GetLinePositionFromPosition(Math.Max(0, Math.Min(start, buffer.Length)));
			LinePosition endPosition = buffer.GetLinePositionFromPosition(Math.Max(0, Math.Min(end, buffer.Length)));
			return AddTextSpanAdornment(model, layer, startPosition.Line, startPosition.Character, endPosition.Line, endPosition.Character, trackingMode);
		}
		public TextSpanDocumentAdornment AddBackgroundAdornment(IDocumentAdornmentModel model, int start, int end, TextSpanTrackingMode trackingMode = TextSpanTrackingMode.EdgeInclusive) {
			return AddTextSpanAdornment(model, BackgroundLayer, start, end, trackingMode);
		}
		public TextSpanDocumentAdornment AddEditorAdornment(IDocumentAdornmentModel model, int start, int end, TextSpanTrackingMode trackingMode = TextSpanTrackingMode.EdgeInclusive) {
			return AddTextSpanAdornment(model, EditorLayer, start, end, trackingMode);
		}
		public TextSpanDocumentAdornment AddEditorAdornment(IDocumentAdornmentModel model, int startLine, int startCharacter, int endLine, int endCharacter, TextSpanTrackingMode trackingMode) {
			return AddTextSpanAdornment(model, EditorLayer, startLine, startCharacter, endLine, endCharacter, trackingMode);
		}
		public TextSpanDocumentAdornment AddForegroundAdornment(IDocumentAdornmentModel model, int start, int end, TextSpanTrackingMode trackingMode = TextSpanTrackingMode.EdgeInclusive) {
			return AddTextSpanAdornment(model, ForegroundLayer, start, end, trackingMode);
		}
		public TextSpanDocumentAdornment AddOutliningAdornment(IDocumentAdornmentModel model, int start, int end, TextSpanTrackingMode trackingMode = TextSpanTrackingMode.EdgeInclusive) {
			return AddTextSpanAdornment(model, OutliningLayer, start, end, trackingMode);
		}

		public IReadOnlyList<DocumentAdornment> GetAllAdornments() {
			return adornments.ToArray();
		}
		public void RemoveFeatureAdornments(string feature) {
			foreach (DocumentAdornment adornment in adornments.Where(a => a.Feature == feature).ToArray())
				Remove(adornment);
		}
		/// <summary>Removes the feature's adornments that lie in, or cross, any of the spans.</summary>
		public void RemoveFeatureAdornmentsFromSpans(string feature, IEnumerable<TextSpan> spans) {
			TextSpan[] spanList = (spans ?? Enumerable.Empty<TextSpan>()).ToArray();
			foreach (DocumentAdornment adornment in adornments.Where(a => a.Feature == feature && spanList.Any(a.IntersectsWith)).ToArray())
				Remove(adornment);
		}

		void Add(DocumentAdornment adornment) {
			adornments.Add(adornment);
			if (updateCount > 0)
				pending.Add(adornment);
			else
				AddToViews(adornment);
		}
		internal void Remove(DocumentAdornment adornment) {
			if (adornment == null || !adornments.Remove(adornment))
				return;
			pending.Remove(adornment);
			adornment.OnRemoved();
		}
		internal void RemoveAll() {
			foreach (DocumentAdornment adornment in adornments.ToArray())
				Remove(adornment);
		}
		internal void AddToViews(DocumentAdornment adornment) {
			IEnumerable<ITextView> views = Document?.GetAllViews();
			if (views == null)
				return;
			foreach (ITextView view in views.ToArray())
				AddToView(adornment, view);
		}
		internal void AddToView(ITextView view) {
			foreach (DocumentAdornment adornment in adornments.ToArray())
				AddToView(adornment, view);
		}
		internal void RemoveFromView(ITextView view) {
			foreach (DocumentAdornment adornment in adornments.ToArray())
				adornment.RemoveFromView(view);
		}
		void AddToView(DocumentAdornment adornment, ITextView view) {
			if (view == null || view.IsClosed || adornment.IsRemoved || !adornment.IsVisible || adornment.IsShownIn(view))
				return;
			IAdornmentsHolder holder = GetHolder(view, adornment.Layer);
			if (holder == null)
				return;
			try {
				TextViewAdornment viewAdornment = new TextViewAdornment(adornment, view, adornment.CreateFrame(view));
				adornment.AddViewAdornment(viewAdornment);
				holder.Add(viewAdornment);
			} catch (Exception ex) {
				Log.SendException(ex);
			}
		}
		internal IAdornmentsHolder GetHolder(ITextView view, string layer) {
			return services.TextViewAdornmentServices?.GetAdornmentsHolder(view, layer);
		}
	}
}
