/*
 * Expands a macro as it stands at a given point of a C++ file. GetCompileUnit picks the project's
 * unit for the file, or for a header the first .cpp path found for it. It runs only the
 * preprocessor directives from the top of that source up to the point and returns the resulting
 * unit. GetMacroTokens then scans the macro text and expands it with that unit, and GetMacroText
 * joins the tokens into one string.
 */
using System;
using System.Collections;
using System.Text;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Core;
using TelraTro;
using TelraTro.CppScanner;
using TelraTro.NewPreprocessor;
using TelraTro.CppCompileUnit;

namespace TelraTro {
    public class MacroExpander {
        private static Scanner GetScannerForString(string code){
            if (code == null || code.Length == 0)
                return null;
            ISourceReader reader = new SourceStringReader(code, 1, 1);
            Scanner scanner = new Scanner(reader);
            return scanner;
        }
        private static NewCppPreprocessor GetPreprocessor(CompileUnit unit) {
            if (unit == null)
                return null;
            NewCppPreprocessor preprocessor = new NewCppPreprocessor(unit);
            preprocessor.IsPlugInMode = true;
            return preprocessor;
        }
        private static Queue GetMacroTokens(string macro, CompileUnit unit) {
            if (macro == null || macro.Length == 0)
                return null;
            Scanner scanner = GetScannerForString(macro);
            NewCppPreprocessor preprocessor = GetPreprocessor(unit);
            if (scanner == null || preprocessor == null)
                return null;
            Queue tokens = preprocessor.ExpandMacroWithSaveRanges(true, scanner.Scan(), scanner);
            return tokens;
        }
        /// <summary>
        /// Returns null when the unit, scanner or preprocessor could not be set up, and an empty
        /// string when expansion yields no tokens. The preprocessor is given a clone of the file,
        /// so it does not hold the caller's instance.
        /// </summary>
        public static string GetMacroText(ISourceReader reader, SourcePoint begPoint, string macro, SourceFile file, string path) {
            file = file.Clone() as SourceFile;
            CompileUnit unit = GetCompileUnit(reader, begPoint, file, path);
            Queue tokens = GetMacroTokens(macro, unit);
            if (tokens == null)
                return null;
            if (tokens.Count == 0)
                return string.Empty;
            StringBuilder sb = new StringBuilder();
            int macroTokensCount = tokens.Count;
            if (macroTokensCount <= 0)
                return string.Empty;
            Token fToken = tokens.Dequeue() as Token;
            sb.Append(fToken.Value);
            // A space is added only where token ranges are not adjacent: tokens a, +, b at offsets
            // 0-1, 1-2 and 3-4 give "a+ b", and the result is trimmed.
            for (int i = 1; i < macroTokensCount; i++) {
                Token sToken = tokens.Dequeue() as Token;
                if (HasWsBetweenTokens(fToken, sToken))
                    sb.Append(" ");
                fToken = sToken;
                string val = fToken.Value;
                sb.Append(val);
            }
            return sb.ToString().Trim();
        }
        private static bool HasWsBetweenTokens(Token fToken, Token sToken) {
            if (fToken == null || sToken == null)
                return false;
            SourceRange fTokenRange = fToken.Range;
            SourceRange sTokenRange = sToken.Range;
            // A backslash token never gets a space on either side, and a gap of any width becomes
            // a single space.
            if (fToken.Type == TokenId.Backslash || sToken.Type == TokenId.Backslash)
                return false;
            int fEndOffset = fTokenRange.End.Offset;
            int sBegOffset = sTokenRange.Start.Offset;
            if (fEndOffset != sBegOffset)
                return true;
            else
                return false;
        }
        private static CompileUnit GetCompileUnit(ISourceReader reader, SourcePoint point,
                                                        SourceFile file, string path) {
            if (reader == null || file == null)
                return null;
            CppProjectElement project = file.Project as CppProjectElement;
            if (project == null)
                return null;
            CompileUnitManager manager = project.CompileUnitManager;
            CompileUnit unit = null;
            string filePath = file.FilePath;
            string cppFile = GetCppFile(manager, filePath);
            string includeFile = null;
            // When a .cpp path is returned for this header, that source is preprocessed instead,
            // read through CppFileHelper so unsaved edits are seen. The header path is kept as
            // IncludeFilePath and as the stop file.
            if (cppFile != null && cppFile != string.Empty) {
                includeFile = filePath;
                filePath = cppFile;
                reader = CppFileHelper.GetSourceReader(filePath);
            }
            if (filePath != null && manager.Units.ContainsKey(filePath)) {
                unit = manager.Units[filePath] as CompileUnit;
                // The stored unit is not run directly; its partial clone receives the directives.
                unit = unit.PartialClone();
                unit.IncludeFilePath = includeFile;
            } else {
                // A file unknown to the manager, including a null path, gets a fresh unit.
                unit = new CompileUnit(manager, filePath);
                unit.IncludeFilePath = includeFile;
            }
            Scanner scanner = new Scanner(reader);
            if (manager == null || unit == null || scanner == null)
                return null;
            NewCppPreprocessor preprocessor = GetPreprocessor(unit);
            preprocessor._StopIncludeFile = includeFile;
            preprocessor.CppSourceFile = file;
            Token token = null;
            // Non-directive tokens are read and dropped, and a null token aborts with null. The
            // loop ends at end of file or at the first token whose top is at or past the point, so
            // only directives above the point take effect.
            do {
                token = scanner.Scan();
                if (token == null)
                    return null;
                if (token.Type == TokenId.EndOfFile)
                    break;
                if (token.Type != TokenId.Backslash && IsPreprocessorDirective(token))
                    token = preprocessor.PreProcess(scanner, token);
            } while (!IsEndOfPreprocess(token, point));
            return preprocessor.FileCompileUnit;
        }
        private static bool IsEndOfPreprocess(Token token, SourcePoint endPoint) {
            if (token.Type == TokenId.EndOfFile)
                return true;
            if (token.Range.Top >= endPoint)
                return true;
            return false;
        }
        private static string GetCppFile(CompileUnitManager manager, string includePath) {
            // A null or empty header path means there is no substitute source, so the file itself
            // is preprocessed.
            if (includePath == null || includePath == string.Empty || manager == null)
                return null;
            string cppName = CppProjectElement.GetFirstCppPath(manager, includePath);
            return cppName;
        }
        private static bool IsPreprocessorDirective(Token t) {
            return (t.Type == TokenId.Include || t.Type == TokenId.MSIncludeAs ||
                t.Type == TokenId.Pragma || t.Type == TokenId.MSRegion || t.Type == TokenId.MSEndRegion ||
                t.Type == TokenId.Define || t.Type == TokenId.Line ||
                t.Type == TokenId.Error || t.Type == TokenId.Undef ||
                t.Type == TokenId.If || t.Type == TokenId.Elif || t.Type == TokenId.Endif ||
                t.Type == TokenId.Ifndef || t.Type == TokenId.Ifdef);
        }
    }
}
