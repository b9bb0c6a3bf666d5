using System;
using System.IO;
using DevExpress.CodeRush.StructuralParser;
using TelraTro.CppParser;
using Xunit;

namespace TelraTro.Tests
{
	public class ScratchDump
	{
		[Fact]
		public void Dump()
		{
			string path = Environment.GetEnvironmentVariable("CPPFILE") ?? "/tmp/w29/cpp/sample1.cpp";
			ParserCpp parser = new ParserCpp();
			LanguageElement file = parser.ParseString(File.ReadAllText(path));
			using (StreamWriter w = new StreamWriter("/tmp/w29/dump.txt"))
			{
				foreach (Error e in parser.ParseErrors)
					w.WriteLine("ERROR " + e);
				Write(w, file, 0);
			}
		}
		static void Write(StreamWriter w, LanguageElement e, int depth)
		{
			if (e == null) return;
			w.WriteLine("{0}{1} '{2}' {3}", new string(' ', depth * 2), e.ElementType, e.Name, e.Range);
			foreach (LanguageElement d in e.DetailNodes) { w.WriteLine("{0}  (detail)", new string(' ', depth * 2)); Write(w, d, depth + 2); }
			foreach (LanguageElement n in e.Nodes) Write(w, n, depth + 1);
			SourceFile f = e as SourceFile;
			if (f != null && f.CompilerDirectiveRootNode != null) { w.WriteLine("DIRECTIVES"); Write(w, f.CompilerDirectiveRootNode, depth + 1); }
		}
	}
}
