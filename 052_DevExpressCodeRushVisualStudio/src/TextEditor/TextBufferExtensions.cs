using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Projection;

namespace DevExpress.CodeRush.VisualStudio.TextEditor {
	static class TextBufferExtensions {
		/// <summary>
		/// The buffer that holds a file's text: a projection buffer (the code embedded in a markup file) has no document
		/// of its own, so the first of its source buffers (searched in depth) that has one is taken; else the buffer itself.
		/// </summary>
		public static ITextBuffer GetSourceBufferIfNeeded(this ITextBuffer textBuffer) {
			IProjectionBufferBase projection = textBuffer as IProjectionBufferBase;
			if (projection == null || textBuffer.Properties.ContainsProperty(typeof(ITextDocument)))
				return textBuffer;
			foreach (ITextBuffer source in projection.SourceBuffers) {
				ITextBuffer result = source.GetSourceBufferIfNeeded();
				if (result.Properties.ContainsProperty(typeof(ITextDocument)))
					return result;
			}
			return textBuffer;
		}
	}
}
