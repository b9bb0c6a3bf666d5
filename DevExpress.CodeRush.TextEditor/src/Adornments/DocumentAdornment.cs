using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>
	/// An adornment of a document: its model in a layer of every view of the document. Hide takes it
	/// out of the views and Show puts it back; Remove drops it from its document for good.
	/// </summary>
	public abstract class DocumentAdornment {
		readonly List<TextViewAdornment> viewAdornments = new List<TextViewAdornment>();

		protected DocumentAdornment(DocumentAdornmentHost host, IDocumentAdornmentModel model, string layer) {
			Host = host;
			Model = model;
			Layer = layer;
			IsVisible = true;
		}
		public IDocumentAdornmentHost Host { get; }
		public IDocumentAdornmentModel Model { get; }
		public string Feature => Model?.Feature;
		public string Layer { get; }
		public bool IsVisible { get; private set; }
		public bool IsRemoved { get; private set; }
		public IReadOnlyList<TextViewAdornment> ViewAdornments => viewAdornments.ToArray();

		/// <summary>The frame of the adornment in a view; null when the view can't show it.</summary>
		protected internal abstract IElementFrame CreateFrame(ITextView textView);
		/// <summary>True when the adornment lies in, or crosses, the span of the current text.</summary>
		public abstract bool IntersectsWith(TextSpan span);

		public void Show() {
			if (IsRemoved || IsVisible)
				return;
			IsVisible = true;
			((DocumentAdornmentHost)Host).AddToViews(this);
		}
		public void Hide() {
			if (IsRemoved || !IsVisible)
				return;
			IsVisible = false;
			RemoveFromViews();
		}
		public void Remove() {
			((DocumentAdornmentHost)Host).Remove(this);
		}

		internal bool IsShownIn(ITextView textView) {
			return viewAdornments.Any(a => a.TextView == textView);
		}
		internal void AddViewAdornment(TextViewAdornment viewAdornment) {
			viewAdornments.Add(viewAdornment);
		}
		internal void RemoveFromViews() {
			TextViewAdornment[] adornments = viewAdornments.ToArray();
			viewAdornments.Clear();
			foreach (TextViewAdornment adornment in adornments) {
				((DocumentAdornmentHost)Host).GetHolder(adornment.TextView, Layer)?.Remove(adornment);
				adornment.CleanUp();
			}
		}
		internal void RemoveFromView(ITextView textView) {
			foreach (TextViewAdornment adornment in viewAdornments.Where(a => a.TextView == textView).ToArray()) {
				viewAdornments.Remove(adornment);
				((DocumentAdornmentHost)Host).GetHolder(textView, Layer)?.Remove(adornment);
				adornment.CleanUp();
			}
		}
		internal virtual void OnRemoved() {
			IsRemoved = true;
			RemoveFromViews();
		}
	}
}
