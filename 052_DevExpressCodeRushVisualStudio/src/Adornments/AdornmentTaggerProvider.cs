/*
 * Gives the editor the AdornmentTagger for any text buffer, built with the imported adornment and
 * document services. GetOrCreateSingletonProperty stores the tagger in the buffer's properties, so
 * every request for the same buffer gets one shared instance.
 */
using System;
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text.Tagging;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Utilities;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TextEditor;
using ITextBuffer = Microsoft.VisualStudio.Text.ITextBuffer;

namespace DevExpress.CodeRush.VisualStudio.Adornments {
	[Export(typeof(ITaggerProvider))]
	[ContentType("text")]
	[TagType(typeof(TextMarkerTag))]
	sealed class AdornmentTaggerProvider : ITaggerProvider {
		[Import] internal ITextViewAdornmentServices AdornmentServices { get; set; }
		[Import] private ITextDocumentServices documentService { get; set; }
		public ITagger<T> CreateTagger<T>(ITextBuffer buffer) where T : ITag {
			if(buffer == null)
				throw new ArgumentNullException("buffer");
			// The as-cast returns null when T is not a tag type the tagger implements, so such
			// requests get no tagger.
			return buffer.Properties.GetOrCreateSingletonProperty<AdornmentTagger>(() => new AdornmentTagger(buffer, AdornmentServices, documentService)) as ITagger<T>;
		}
	}
}
