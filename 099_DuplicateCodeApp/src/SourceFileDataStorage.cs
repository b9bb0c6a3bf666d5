/*
 * Extracts the text of source ranges, caching each file's full contents by path so that repeated
 * requests read the disk once per file. The overload that takes a node sequence uses the first
 * node's file and the combined range of all nodes. It returns both, with the extracted text, as a
 * SourceFileData.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using System.IO;

namespace DuplicateCodeApp {
  public class SourceFileDataStorage {
    private Dictionary<string, string> _FileCodeMap;
    private IStringService _StringService;
    public SourceFileDataStorage() {
      // Keys ignore case, so paths that differ only in letter case share one cached text.
      _FileCodeMap = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
    }
    private static SourceFile GetFirstNodeFile(IEnumerable<IElement> nodes) {
      IElement firstNode = null;
      foreach (IElement node in nodes) {
        firstNode = node;
        break;
      }
      SourceFile result = firstNode as SourceFile;
      // When the first node is not itself a source file, the file that contains it is used.
      if (result == null)
        result = firstNode.FirstFile as SourceFile;
      return result;
    }

    public string GetCode(SourceFile fileNode, SourceRange range) {
      if (fileNode == null)
        return string.Empty;
      return GetCode(fileNode.Name, range);
    }
    public string GetCode(string path, SourceRange range) {
      string text;
      if (!_FileCodeMap.TryGetValue(path, out text)) {
        // A failed read throws before Add, so nothing is cached for that path.
        text = File.ReadAllText(path);
        _FileCodeMap.Add(path, text);
      }
      // A StringService assigned through the property takes precedence over the parser's shared
      // one.
      if (StringService != null)
        return StringService.GetText(text, range);
      return ParserServices.StringService.GetText(text, range);
    }

    public SourceFileData GetCode(IEnumerable<IElement> nodes) {
      SourceFile firstFile = GetFirstNodeFile(nodes);
      SourceRange range = IElementCollection.GetRange(nodes);
      string code = GetCode(firstFile, range);
      return new SourceFileData(firstFile, range, code);
    }

    public IStringService StringService {
      get { return _StringService; }
      set { _StringService = value; }
    }
  }
}
