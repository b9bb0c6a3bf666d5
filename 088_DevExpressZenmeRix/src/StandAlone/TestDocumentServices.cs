/*
 * Reads a file's whole text straight from disk and wraps it in a TestTextDocument. The useDTE flag
 * is accepted but ignored, and a null or empty path gives an empty string.
 */
using DevExpress.CodeRush.StructuralParser;
using System;
using System.IO;

namespace DevExpress.ZenmeRix.StandAlone
{
  public class TestDocumentServices : IDocumentServices
  {
    public IDocument GetIDocumentImplementor(string fileName)
    {
      return new TestTextDocument(GetText(fileName));
    }

    public string GetText(string filePath, bool useDTE)
    {
      return GetText(filePath);
    }

    public string GetText(string filePath)
    {
      // The empty-path check avoids opening a file; any other missing or unreadable path makes the
      // StreamReader throw.
      if (String.IsNullOrEmpty(filePath))
        return String.Empty;
      using (var s = new StreamReader(filePath))
        return s.ReadToEnd();
    }
  }
}
