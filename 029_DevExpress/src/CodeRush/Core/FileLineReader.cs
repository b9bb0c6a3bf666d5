/*
 * Reads lines of a source file straight from disk by one-based line number. On the first request
 * the whole file is read and the positions of its line terminators are found; each line is then
 * cut between the end of the terminator before it and the start of the one after it. A null or
 * missing file gives empty text, which is cached like real content, so the file is not read again.
 */
namespace DevExpress.CodeRush.Core
{
    using System;
    using System.Collections;
    using System.IO;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.CodeRush.Text;

    public class FileLineReader : LineReaderBase
    {
        public FileLineReader(SourceFile file)
        {
            _File = file;
        }

        private string ReadFileText(SourceFile file)
        {
            if (file == null)
                return string.Empty;
            string fileName = file.Name;
            if (!File.Exists(fileName))
                return string.Empty;

            string result = string.Empty;
            using (StreamReader sr = new StreamReader(fileName))
                result = sr.ReadToEnd();
            return result;
        }

        private string GetLineText(ArrayList terminators, string text,
            int start, int end)
        {
            if (text == string.Empty || text.Length == 0)
                return string.Empty;

            // The range spans from the start of the start line to the end of the end line, so it
            // includes any terminators between them.
            int startIndex = GetLineStartIndex(terminators, text, start);
            int endIndex = GetLineEndIndex(terminators, text, end);

            return CodeRush.StrUtil.GetSubstring(text, startIndex, endIndex);
        }

        private string GetLineText(ArrayList terminators, string text, int line)
        {
            if (text == string.Empty || text.Length == 0)
                return string.Empty;
            int startIndex = GetLineStartIndex(terminators, text, line);
            int endIndex = GetLineEndIndex(terminators, text, line);
            return CodeRush.StrUtil.GetSubstring(text, startIndex, endIndex);
        }

        private int GetLineStartIndex(ArrayList terminators, string text, int line)
        {
            if (text == null || text.Length == 0)
                return 0;
            if ((line <= 1) || (terminators == null))
                return 0;
            if (line > terminators.Count + 1)
                return text.Length;
            int terminatorIndex = ((TagText)terminators[line - 2]).EndIndex;
            int result = terminatorIndex + 1;
            if (result > text.Length)
                result = text.Length;
            return result;
        }

        private int GetLineEndIndex(ArrayList terminators, string text, int line)
        {
            if (text == null || text.Length == 0)
                return 0;
            if ((line < 1) || (terminators == null))
                return 0;
            if (line > terminators.Count)
                return text.Length - 1;
            int terminatorIndex = ((TagText)terminators[line - 1]).StartIndex;
            int result = terminatorIndex - 1;
            if (result > text.Length - 1)
                result = text.Length - 1;
            return result;
        }

        private void PrepareFileText()
        {
            // Null means not yet read; after reading, the text is at least an empty string.
            if (_FileText == null)
            {
                _FileText = ReadFileText(SourceFile);
                _Terminators = CodeRush.StrUtil.GetLineTerminators(_FileText);
            }
        }

        public override string GetLineText(int line)
        {
            PrepareFileText();
            return GetLineText(_Terminators, _FileText, line);
        }

        public override string GetLines(int start, int end)
        {
            PrepareFileText();
            return GetLineText(_Terminators, _FileText, start, end);
        }

        public string FileText
        {
            get { return _FileText; }
        }

        public SourceFile SourceFile
        {
            get { return _File; }
        }

        private SourceFile _File;
        private string _FileText;
        private ArrayList _Terminators;
    }
}
