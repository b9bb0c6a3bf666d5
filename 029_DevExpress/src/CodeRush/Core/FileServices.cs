/*
 * Wraps the Visual Studio automation model and plain file IO in a service that opens and activates
 * editor windows for files, checks whether files are open, reads and writes text files line by
 * line, and routes source edits to FileChangeExecutor. Activate and ActivateHtmlView first ask
 * IsOpen, then look for a suitable window on the matching CodeRush Document, and open the file
 * through ItemOperations.OpenFile only when no such window is found. The ChangeFile overloads
 * reduce names and range collections to a SourceFile and a FileChangeCollection before handing
 * them to the executor. A second small service, GlobalConstants, holds a begin and an end
 * character.
 */
namespace DevExpress.CodeRush.Core
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using EnvDTE80;
    using System.Text;
    using System.Collections.Specialized;
    using System.IO;
    using System.Security.Permissions;
    using DevExpress.CodeRush.Core.Replacement;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.CodeRush.Helpers;
    using DevExpress.CodeRush.Interop.OLE.Helpers;
    using DevExpress.Refactor.Core;
    using System.CodeDom.Compiler;
    using SD = DevExpress.CodeRush.Diagnostics;
    using System.ComponentModel;
    using System.Runtime.ExceptionServices;

    /// <summary>
    /// Service whose members all work through the static CodeRush entry points and hold no state of
    /// their own.
    /// </summary>
    public sealed class FileServices : Service
    {
        /// <summary>
        /// Internal, so only code in this assembly can create the service.
        /// </summary>
        internal FileServices()
            : base()
        {
        }

        /// <summary>
        /// Overrides Service.Name with the fixed string "Files".
        /// </summary>
        protected internal override string Name { get { return "Files"; } }
        /// <summary>
        /// Maps a window to its CodeRush Document through Documents.Find on window.Document. A null
        /// window gives null, and any exception from the automation call is logged and also gives
        /// null, so Activate returns null instead of throwing.
        /// </summary>
        private Document GetDocumentFromWindow(EnvDTE.Window window)
        {
            if (window == null)
                return null;
            try
            {
                return CodeRush.Documents.Find(window.Document);
            }
            catch (Exception Ex)
            {
                SD::LogBase<SD::Core.Log>.SendException("Exception raised while retrieving EnvDTE.Document from an EnvDTE.Window", Ex);
                return null;
            }
        }

        /// <summary>
        /// Forwards to FileIndexServices. EditorBrowsable Never hides the member from IntelliSense
        /// without changing its behaviour.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int GetIndex(string fileName)
        {
            return FileIndexServices.IndexOf(fileName);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int GetIndex()
        {
            // Active yields an empty string when no document is active, so in that case the lookup
            // receives "".
            return this.GetIndex(Active);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Activate(int fileIndex)
        {
            // Resolves the index to a name and goes through Activate(string), so a null or empty
            // name from GetFileAt makes that overload throw.
            this.Activate(FileIndexServices.GetFileAt(fileIndex));
        }

        /// <summary>
        /// HandleProcessCorruptedStateExceptions lets the bare catch around OpenFile also receive
        /// corrupted-state exceptions such as access violations, which the runtime otherwise keeps
        /// from managed catch blocks.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public Document Activate(string fileName)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");
            if (fileName.Length == 0)
                throw new ArgumentException("fileName cannot be empty.", "fileName");
            // Stays null unless an existing code window is found; null later triggers opening the
            // file.
            EnvDTE.Window fileWindow = null;
            if (IsOpen(fileName))
            {
                Document Document = DevExpress.CodeRush.Core.CodeRush.Documents.Find(fileName);
                // If the document is reported open but CodeRush has no Document for it, only a
                // warning is logged and control falls through to the OpenFile path.
                if (Document == null)
                    SD::LogBase<SD::Core.Log>.SendWarningWithStackTrace("Could not locate Document for specified file, though EnvDTE reports it as open. Attempting to open manually. File: {0}", new object[] { fileName });
                else
                {
                    // EnvDTE collections are indexed from 1, so the loop runs from 1 to Count
                    // inclusive.
                    for (int window = 1; window <= Document.Windows.Count; ++window)
                    {
                        EnvDTE.Window Window = Document.Windows.Item(window);
                        // Only code or HTML code windows qualify and the first match wins. For a
                        // document whose first window is a designer and whose second is a code
                        // editor, the second is chosen.
                        if ((CodeRush.Windows.IsCodeWindow(Window) || CodeRush.Windows.IsHTMLCodeWindow(Window)))
                        {
                            fileWindow = Window;
                            // An already active window is not activated again; in both branches
                            // the loop stops at the first match.
                            if (CodeRush.Windows.Active == fileWindow)
                                break;
                            fileWindow.Activate();
                            break;
                        }
                    }
                }
            }
            try
            {
                // Reached when the file is not open, has no Document, or has no code-like window.
                // The window OpenFile returns becomes the result.
                if (fileWindow == null)
                    fileWindow = CodeRush.ApplicationObject.ItemOperations.OpenFile(fileName, "{7651A703-06E5-11D1-8EBD-00A0C90F26EA}");
            }
            catch
            {
                // Any failure of OpenFile is logged, and the method then returns null rather than
                // throwing.
                SD::LogBase<SD::Core.Log>.SendErrorWithStackTrace("CodeRush.ApplicationObject.ItemOperations.OpenFile failed for: ", new object[] { fileName });
                return null;
            }
            // A null window, for example one OpenFile did not return, also ends up as a null
            // Document here.
            return GetDocumentFromWindow(fileWindow);
        }

        /// <summary>
        /// Counterpart of Activate that prefers HTML or HTML code windows and returns nothing. Its
        /// OpenFile calls have no try block, so their exceptions reach the caller.
        /// </summary>
        public void ActivateHtmlView(string fileName)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");
            if (fileName == "")
                throw new ArgumentException("fileName cannot be empty.", "fileName");
            if (IsOpen(fileName))
            {
                Document Document = DevExpress.CodeRush.Core.CodeRush.Documents.Find(fileName);
                if (Document == null)
                {
                    SD::LogBase<SD::Core.Log>.SendWarning("Could not locate Document for specified file, though EnvDTE reports it as open. Attempting to open manually. File: {0}", new object[] { fileName });
                    // Without a Document the file is opened directly and the method ends, with no
                    // window search.
                    CodeRush.ApplicationObject.ItemOperations.OpenFile(fileName, "{7651A703-06E5-11D1-8EBD-00A0C90F26EA}");
                    return;
                }
                for (int window = 1; window <= Document.Windows.Count; ++window)
                {
                    EnvDTE.Window Window = Document.Windows.Item(window);
                    // The first HTML or HTML code window is activated, even if it is already
                    // active.
                    if ((CodeRush.Windows.IsHTMLWindow(Window) || CodeRush.Windows.IsHTMLCodeWindow(Window)))
                    {
                        Window.Activate();
                        return;
                    }
                }
            }
            // Reached when the file is not open or has no matching window; it uses the same view
            // kind as Activate.
            CodeRush.ApplicationObject.ItemOperations.OpenFile(fileName, "{7651A703-06E5-11D1-8EBD-00A0C90F26EA}");
        }

        /// <summary>
        /// A false result means either the file is not open or the query itself failed, because
        /// exceptions are logged and turned into false.
        /// </summary>
        public bool IsOpen(string fileName)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");
            if (fileName == "")
                throw new ArgumentException("fileName cannot be empty.", "fileName");
            try
            {
                // Passes a fixed view-kind string as the first argument of get_IsOpenFile, the
                // slot the two-argument overload fills from viewKind.
                return CodeRush.ApplicationObject.get_IsOpenFile("{FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF}", fileName);
            }
            catch
            {
                SD::LogBase<SD::Core.Log>.SendErrorWithStackTrace("CodeRush.ApplicationObject.IsOpenFile failed for: " + fileName);
            }
            return false;
        }

        /// <summary>
        /// Unlike the single-argument overload, this one has no try block, so exceptions from
        /// get_IsOpenFile propagate.
        /// </summary>
        public bool IsOpen(string fileName, string viewKind)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");
            if (viewKind == null)
                throw new ArgumentNullException("viewKind");
            if (fileName == "")
                throw new ArgumentException("fileName cannot be empty.", "fileName");
            if (viewKind == "")
                throw new ArgumentException("viewKind cannot be empty.", "viewKind");
            return CodeRush.ApplicationObject.get_IsOpenFile(viewKind, fileName);
        }

        /// <summary>
        /// Demands read permission before checking that the file exists, then returns each line
        /// without its terminator. An empty file yields a zero-length array.
        /// </summary>
        public string[] ReadTextFile(string fileName, Encoding encoding)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");
            if (fileName.Length == 0)
                throw new ArgumentException("Argument is empty.", "fileName");
            FileIOPermission IOPermission = new FileIOPermission(FileIOPermissionAccess.Read, fileName);
            IOPermission.Demand();

            if (!File.Exists(fileName))
                throw new FileNotFoundException("File does not exist.", fileName);
            // Growable buffer that starts at 256 slots and doubles when full. For 300 lines it
            // grows to 512 at index 256, and 300 entries are then copied into the exact-size
            // result.
            string[] result = new string[256];
            int index = 0;
            using (StreamReader sr = new StreamReader(fileName, encoding))
            {
                string s;
                while ((s = sr.ReadLine()) != null)
                {
                    if (index == result.Length)
                    {
                        string[] temp = new string[result.Length * 2];
                        Array.Copy(result, 0, temp, 0, result.Length);
                        result = temp;
                    }
                    result[index] = s;
                    index++;
                }

                // Trims the buffer so the result length equals the number of lines read.
                string[] actual = new string[index];
                Array.Copy(result, 0, actual, 0, actual.Length);

                return actual;
            }
        }

        /// <summary>
        /// Uses StreamReader's default UTF-8 decoding with byte-order-mark detection and makes no
        /// permission demand, unlike the encoding overload.
        /// </summary>
        public StringCollection ReadTextFile(string fileName)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");
            if (fileName == "")
                throw new ArgumentException("fileName cannot be empty.", "fileName");

            if (!File.Exists(fileName))
                throw new FileNotFoundException("fileName does not exist.", fileName);

            StringCollection result = new StringCollection();
            using (StreamReader sr = new StreamReader(fileName))
            {
                string s;
                while ((s = sr.ReadLine()) != null)
                    result.Add(s);
            }
            return result;
        }

        /// <summary>
        /// Creates or overwrites the file in UTF-8 without a byte order mark and writes every
        /// element followed by a newline, so the last line is terminated too and null elements
        /// become empty lines.
        /// </summary>
        public void WriteTextFile(string fileName, StringCollection text)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");
            if (text == null)
                throw new ArgumentNullException("text");
            if (fileName == "")
                throw new ArgumentException("fileName cannot be empty.", "fileName");

            using (StreamWriter writer = new StreamWriter(fileName))
            {
                for (int i = 0; i < text.Count; i++)
                    writer.WriteLine(text[i]);
                writer.Flush();
            }
        }
        /// <summary>
        /// Same behaviour as the StringCollection overload, for an array.
        /// </summary>
        public void WriteTextFile(string fileName, string[] text)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");
            if (text == null)
                throw new ArgumentNullException("text");
            if (fileName == "")
                throw new ArgumentException("fileName cannot be empty.", "fileName");

            using (StreamWriter writer = new StreamWriter(fileName))
            {
                for (int i = 0; i < text.Length; i++)
                    writer.WriteLine(text[i]);
                writer.Flush();
            }
        }

        /// <summary>
        /// Checks fileName before text, demands write permission, and passes append false, so an
        /// existing file is overwritten in the given encoding.
        /// </summary>
        public void WriteTextFile(string fileName, string[] text, Encoding encoding)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");
            if (fileName.Length == 0)
                throw new ArgumentException("Argument is empty.", "fileName");
            if (text == null)
                throw new ArgumentNullException("text");
            FileIOPermission IOPermission = new FileIOPermission(FileIOPermissionAccess.Write, fileName);
            IOPermission.Demand();

            using (StreamWriter sw = new StreamWriter(fileName, false, encoding))
            {
                for (int i = 0; i < text.Length; i++)
                    sw.WriteLine(text[i]);
                sw.Flush();
            }
        }

        /// <summary>
        /// Creates or truncates the file to empty and returns the same path.
        /// </summary>
        public string WriteTextFile(string filePath)
        {
            return WriteTextFile(filePath, string.Empty);
        }

        /// <summary>
        /// Writes text exactly as given, with no trailing newline. Exceptions are logged and not
        /// rethrown, and the path is returned whether or not the write succeeded.
        /// </summary>
        public string WriteTextFile(string filePath, string text)
        {
            try
            {
                using (StreamWriter streamWriter = new StreamWriter(filePath))
                {
                    streamWriter.Write(text);
                    streamWriter.Flush();
                }
            }
            catch (Exception exception)
            {
                SD::LogBase<SD::Core.Log>.SendException("Exception raised while creating new file.", exception);
            }
            return filePath;
        }

        /// <summary>
        /// Returns null when there is no active solution, and otherwise whatever FindSourceFile
        /// returns for the name.
        /// </summary>
        private SourceFile GetFileNode(string fileName)
        {
            SolutionElement solution = CodeRush.Source.ActiveSolution;
            return solution == null ? null : solution.FindSourceFile(fileName);
        }
        /// <summary>
        /// Converts the collection to an array and continues with the string and array overload.
        /// </summary>
        public FileSourceRangeCollection ChangeFile(string fileName, SourceRangeCollection ranges, string text)
        {
            return ChangeFile(fileName, ranges.ToArray(), text);
        }
        /// <summary>
        /// A file missing from the active solution gives an empty result instead of an exception.
        /// </summary>
        public FileSourceRangeCollection ChangeFile(string fileName, SourceRange[] ranges, string text)
        {
            SourceFile fileNode = GetFileNode(fileName);
            if (fileNode == null)
                return new FileSourceRangeCollection();
            else
                return ChangeFile(fileNode, ranges, text);
        }
        public FileSourceRangeCollection ChangeFile(SourceFile fileNode, SourceRangeCollection ranges, string text)
        {
            return ChangeFile(fileNode, ranges.ToArray(), text);
        }
        /// <summary>
        /// Delegates by name to FileChangeExecutor.
        /// </summary>
        public FileSourceRangeCollection ChangeFile(string fileName, FileChangeCollection changes)
        {
            return FileChangeExecutor.ChangeFile(fileName, changes);
        }
        public FileSourceRangeCollection ChangeFile(SourceFile fileNode, FileChangeCollection changes)
        {
            // Only fileNode.Name reaches the executor, so this is equivalent to the name overload.
            return FileChangeExecutor.ChangeFile(fileNode.Name, changes);
        }
        /// <summary>
        /// End of the chain from name to GetFileNode to here: the ranges and text become a
        /// FileChangeCollection, which then goes to the executor under the node's name.
        /// </summary>
        public FileSourceRangeCollection ChangeFile(SourceFile fileNode, SourceRange[] ranges, string text)
        {
            if (fileNode == null)
                return new FileSourceRangeCollection();
            FileChangeCollection changes = FileChangeCollection.CreateInstance(fileNode, ranges, text);
            return this.ChangeFile(fileNode, changes);
        }
        /// <summary>
        /// Each ApplyChanges overload forwards its arguments unchanged. A lone bool means withUndo,
        /// while the (bool, bool) overload means withFormat and withMultiLinks.
        /// </summary>
        public FileSourceRangeCollection ApplyChanges(FileChangeCollection changes)
        {
            return FileChangeExecutor.ApplyChanges(changes);
        }
        public FileSourceRangeCollection ApplyChanges(FileChangeCollection changes, bool withUndo)
        {
            return FileChangeExecutor.ApplyChanges(changes, withUndo);
        }
        public FileSourceRangeCollection ApplyChanges(FileChangeCollection changes, bool withUndo, FileChangeProcessor processor)
        {
            return FileChangeExecutor.ApplyChanges(changes, withUndo, processor);
        }
        public FileSourceRangeCollection ApplyChanges(FileChangeCollection changes, string description, bool withUndo)
        {
            return FileChangeExecutor.ApplyChanges(changes, description, withUndo);
        }
        public FileSourceRangeCollection ApplyChanges(FileChangeCollection changes, string description, bool withUndo, bool withFormat)
        {
            return FileChangeExecutor.ApplyChanges(changes, description, withUndo, withFormat);
        }
        public FileSourceRangeCollection ApplyChanges(FileChangeCollection changes, bool withFormat, bool withMultiLinks)
        {
            return FileChangeExecutor.ApplyChanges(changes, withFormat, withMultiLinks);
        }

        public void ChangeNewFileText(ProjectElement project, string activeDocumentFullName, string newFilePath, string newFileCode)
        {
            TextDocument textDocument = CodeRush.File.Activate(newFilePath) as TextDocument;
            CreatedFileUndoUnit createdFileUndoUnit = new CreatedFileUndoUnit(newFilePath, newFileCode);
            CodeRush.UndoStack.Add(createdFileUndoUnit);
            AddedProjectFileUndoUnit addedProjectFileUndoUnit = new AddedProjectFileUndoUnit(project.Name, newFilePath);
            CodeRush.UndoStack.Add(addedProjectFileUndoUnit);
            FileActivateUndoUnit activeFileUndoUnit = new FileActivateUndoUnit(activeDocumentFullName);
            CodeRush.UndoStack.Add(activeFileUndoUnit);
            CodeRush.TextExpansions.Insert(textDocument, new SourcePoint(1, 1), newFileCode, false, true);
            CodeRush.Source.ParseIfTextChanged(textDocument);
            // Stores the document text as it stands after the insert and reparse, rather than
            // newFileCode, in the created-file undo unit.
            createdFileUndoUnit.SetFileText(textDocument.Text);
        }

        /// <summary>
        /// Full name of the active document, or an empty string when there is none, never null.
        /// </summary>
        public string Active
        {
            get
            {
                Document Document = CodeRush.Documents.Active;
                if (Document != null)
                    return Document.FullName;
                else
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// Service named "Constants" that exposes two character values as readonly instance fields.
    /// </summary>
    public sealed class GlobalConstants : Service
    {
        /// <summary>
        /// Begin and end characters, a guillemet pair; readonly, so they are fixed once the
        /// instance is constructed.
        /// </summary>
        public readonly char TextCommandBegin = '«';
        public readonly char TextCommandEnd = '»';

        internal GlobalConstants() : base() { }
        protected internal override string Name { get { return "Constants"; } }
    }
}
