// Stand-in for the IDE editor's text model (not served): the text document of a file over a buffer. As the IDE's
// document factory does, it keeps itself in its buffer's properties under typeof(ITextDocument); Save writes the
// buffer's text to the file.
using System;
using System.IO;
using System.Text;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Utilities;

namespace EditorTextModel {
	public sealed class TextDocument : ITextDocument {
		public TextDocument(string filePath, TextBuffer buffer) {
			FilePath = filePath;
			TextBuffer = buffer;
			buffer.Properties.AddProperty(typeof(ITextDocument), this);
			buffer.Changed += (sender, e) => IsDirty = true;
		}

		public string FilePath { get; private set; }
		public ITextBuffer TextBuffer { get; }
		public bool IsDirty { get; private set; }
		public DateTime LastSavedTime { get; private set; }
		public DateTime LastContentModifiedTime => DateTime.Now;
		public Encoding Encoding { get; set; } = new UTF8Encoding(false);
		public bool IsReloading => false;

		public event EventHandler<EncodingChangedEventArgs> EncodingChanged { add { } remove { } }
		public event EventHandler<TextDocumentFileActionEventArgs> FileActionOccurred { add { } remove { } }
		public event EventHandler DirtyStateChanged { add { } remove { } }

		public void Save() {
			File.WriteAllText(FilePath, TextBuffer.CurrentSnapshot.GetText(), Encoding);
			IsDirty = false;
			LastSavedTime = DateTime.Now;
		}
		public void SaveAs(string filePath, bool overwrite) {
			FilePath = filePath;
			Save();
		}
		public void SaveAs(string filePath, bool overwrite, bool createFolder) => SaveAs(filePath, overwrite);
		public void SaveAs(string filePath, bool overwrite, IContentType newContentType) => SaveAs(filePath, overwrite);
		public void SaveAs(string filePath, bool overwrite, bool createFolder, IContentType newContentType) => SaveAs(filePath, overwrite);
		public void SaveCopy(string filePath, bool overwrite) => File.WriteAllText(filePath, TextBuffer.CurrentSnapshot.GetText(), Encoding);
		public void SaveCopy(string filePath, bool overwrite, bool createFolder) => SaveCopy(filePath, overwrite);
		public void SetEncoderFallback(EncoderFallback fallback) => throw new NotSupportedException();
		public void Rename(string newFilePath) => FilePath = newFilePath;
		public ReloadResult Reload() => throw new NotSupportedException();
		public ReloadResult Reload(EditOptions options) => throw new NotSupportedException();
		public void UpdateDirtyState(bool isDirty, DateTime lastContentModifiedTime) => IsDirty = isDirty;
		public void Dispose() => TextBuffer.Properties.RemoveProperty(typeof(ITextDocument));
	}
}
