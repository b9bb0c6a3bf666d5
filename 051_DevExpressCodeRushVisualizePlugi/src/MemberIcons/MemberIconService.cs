/*
 * Turns the member icon feature on and off from the stored options and keeps the icon adornments
 * in step with it. Start reads the "Neutral" options and subscribes to option changes. SetEnabled
 * then either hooks the text-view decoration event and redecorates every opened document, or
 * unhooks it and removes this feature's adornments. Decoration is limited to C# and Visual Basic
 * files and is handed to a single MemberDocumentDecorator created on first use.
 */
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualizePlugins.MemberIcons.Options;
using Microsoft.CodeAnalysis.Text;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DevExpress.CodeAnalysis.Workspaces;

namespace DevExpress.CodeRush.VisualizePlugins.MemberIcons
{
	[Export(typeof(IStartable))]
	sealed class MemberIconService : IStartable
	{
		public const int StartableOrder = 270;
		public const string FeatureName = "Member Icon";

		bool enabled;

		[Import]
		public IMemberIconAdornmentFactory AdornmentFactory { get; set; }

		[Import]
		public ITextViewAdornmentServices TextViewAdornmentServices { get; set; }

		[Import]
		public ITextDocumentServices DocumentServices { get; set; }

		[Import]
		public IOptionsStorageService OptionsService { get; set; }

		MemberDocumentDecorator decorator;

		public void Start()
		{
			var values = OptionsService?.GetOptions<MemberIconOptions>("Neutral");
			// Without stored options nothing is subscribed and the feature stays off.
			if(values == null)
				return;
			OptionsService.OptionsChanged += ehOptionsChanged;
			SetEnabled(values.Enabled);
		}

		void ehOptionsChanged(object sender, OptionsChangedEventArgs args)
		{
			var values = args.Get<MemberIconOptions>();
			if(values == null)
				return;
			bool v = values.Enabled;
			SetEnabled(v);
		}

		void SetEnabled(bool value)
		{
			// Returning on an unchanged value keeps the handler from being added twice.
			if(this.enabled == value)
				return;
			this.enabled = value;
			if(enabled)
				Enable();
			else
				Disable();
		}

		void Enable()
		{
			TextViewAdornmentServices.DecorateTextDocumentAsync += ehDecorateTextDocumentAsync;
			this.UpdateOpenedDocuments();
		}

		void UpdateOpenedDocuments()
		{
			var documents = this.DocumentServices.GetAllOpenedDocuments();
			foreach(var data in documents) {
				IDocumentAdornmentHost host = null;
				var list = new List<TextSpan>();
				try {
					foreach(var view in data.GetAllViews()) {
						var span = view.GetVisibleSpan();
						list.Add(span);
					}
					host = data.GetAdornmentHost();
				} catch(Exception ex) {
					Log.SendException(ex);
					// A document whose views or host cannot be read is skipped, and the other
					// documents are still updated.
					continue;
				}
				// Old icons are removed and new ones added inside one update on the host, and the
				// decoration here runs with isAsync set to false.
				host.BeginUpdate();
				data.RemoveFeatureAdornments(FeatureName);
				DecorateTextDocument(data, list, false);
				host.EndUpdate();
			}
		}

		void DecorateTextDocument(ITextDocument document, IReadOnlyList<TextSpan> spans, bool isAsync = true)
		{
			if(document == null || string.IsNullOrEmpty(document.FilePath) || spans == null || spans.Count == 0)
				return;
			var name = KnownLanguageNames.GetLanguageFromFileNameOrExtension(document.FilePath);
			if(string.IsNullOrEmpty(name))
				return;
			// Any language name other than these two ends decoration, so other files get no icons.
			if(name != "C#" && name != "Visual Basic")
				return;
			if(decorator == null)
				decorator = new MemberDocumentDecorator(AdornmentFactory);
			decorator.DecorateNodes(document, spans, isAsync);
		}

		void Disable()
		{
			TextViewAdornmentServices.DecorateTextDocumentAsync -= ehDecorateTextDocumentAsync;
			var documents = this.DocumentServices.GetAllOpenedDocuments();
			foreach(var data in documents)
				data.RemoveFeatureAdornments(FeatureName);
		}

		void ehDecorateTextDocumentAsync(object sender, DecorateTextDocumentAsyncEventArgs args)
		{
			try {
				DecorateTextDocument(args.Document, args.Spans);
			} catch(Exception ex) {
				// Failures are logged, so one document's error does not escape into the event
				// source.
				Log.SendException(ex);
			}
		}

		public void Stop()
		{
			TextViewAdornmentServices.DecorateTextDocumentAsync -= ehDecorateTextDocumentAsync;
			if(OptionsService != null)
				OptionsService.OptionsChanged -= ehOptionsChanged;
			// When the feature is already disabled, SetEnabled returns at once, so the handler is
			// detached only by the line above.
			SetEnabled(false);
		}

		public int Order => StartableOrder;
	}
}
