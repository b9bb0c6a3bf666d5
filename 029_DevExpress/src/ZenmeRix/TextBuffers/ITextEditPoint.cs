/*
 * Disposable position in a text buffer, read as a line, an offset or a SourcePoint and moved in
 * either form; IsPushable can be set.
 */
using System;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.ZenmeRix.TextBuffers {
	public interface ITextEditPoint : IDisposable {
		void Move(int line, int offset);
		void Move(SourcePoint point);
		ITextBuffer TextBuffer { get; }
		int Line { get; }
		int Offset { get; }
		SourcePoint SourcePoint { get; }
		bool IsPushable { get; set; }
	}
}
