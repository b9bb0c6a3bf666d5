/*
 * Records several files' contents so a code cleanup can be undone in one step. Each file's bytes
 * go into a temporary cache file and its index, keyed by path, and the path is queued. Execute
 * writes each queued file back from the cache. Before it overwrites a file, it copies that file's
 * current bytes into a new unit, which ReverseUnit returns as the redo step, so ReverseUnit
 * depends on Execute having run. Cleanup closes the cache and deletes both temporary files;
 * ReverseUnit and the finalizer both call it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DevExpress.CodeRush.Common.Processing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.Wizards;
using DevExpress.CodeRush.Interop.OLE.Helpers;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeCleanup
{
    class MultiFileUndoUnit : UndoUnit
    {
        #region Private Fields
        /// <summary>
        /// Created by Path.GetTempFileName; the index file sits beside it with only the extension
        /// changed.
        /// </summary>
        private string _CacheFile;
        private string _IndexFile;
        private CacheFileSystem _System;
        private List<string> _Files;
        /// <summary>
        /// Built by Execute from the files' contents just before they are overwritten; it stays
        /// null until then.
        /// </summary>
        private MultiFileUndoUnit _Reverse;
        #endregion
        #region Construction
        public MultiFileUndoUnit()
        {
            _CacheFile = Path.GetTempFileName();
            _IndexFile = Path.ChangeExtension(_CacheFile, ".index");
            _System = new CacheFileSystem(_CacheFile, _IndexFile);
            _Files = new List<string>();
        }
        ~MultiFileUndoUnit()
        {
            Cleanup();
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// A null or empty text is not recorded, so that file is not restored later. Appending the
        /// same path twice queues it twice, and it is then restored once per entry.
        /// </summary>
        public void AppendFile(string file, string originalCode)
        {
            if (string.IsNullOrEmpty(file) || string.IsNullOrEmpty(originalCode))
                return;
            // The text is stored as UTF-8 bytes with a byte order mark.
            using (MemoryStream stream = new MemoryStream())
            {
                StreamWriter writer = new StreamWriter(stream, Encoding.UTF8);
                writer.Write(originalCode);
                writer.Flush();
                // The writer is flushed and the stream rewound so the cache reads the encoded text
                // from its start.
                stream.Position = 0;
                _System.Write(file, stream);
            }
            _Files.Add(file);
        }
        public void AppendFile(string file)
        {
            if (string.IsNullOrEmpty(file))
                return;
            // Reads the file's current bytes from disk; a missing file throws here, and inside
            // Execute that is logged like any other failure.
            using (Stream stream = new MemoryStream(File.ReadAllBytes(file)))
                _System.Write(file, stream);
            _Files.Add(file);
        }
        #endregion
        #region Protected Properties
        protected override string Description
        {
            get { return "Code cleanup"; }
        }
        #endregion
        #region Protected Methods
        protected override void Execute()
        {
            _Reverse = new MultiFileUndoUnit();
            IProgressVisualizer visualizer = null;
            if (CodeRush.ProgressService != null)
                visualizer = CodeRush.ProgressService.GetProgressVisualizer(VisualizerType.StatusBar, true, true);
            if (visualizer != null)
            {
                visualizer.Description = "Code Cleanup undo operation";
                visualizer.ProcessingStarted(_Files.Count);
            }
            foreach (string file in _Files)
            {
                try
                {
                    // Capturing the current bytes first gives the redo unit what it needs; a
                    // failure on one file is logged and the loop goes on to the next file.
                    _Reverse.AppendFile(file);
                    using (Stream source = _System.Read(file))
                    {
                        byte[] buffer = new byte[source.Length];
                        source.Read(buffer, 0, (int)source.Length);
                        File.WriteAllBytes(file, buffer);
                    }
                }
                catch (Exception ex)
                {
                    Log.SendExceptionSync(ex);
                }
                if (visualizer != null)
                    visualizer.Increment();
            }
            if (visualizer != null)
                visualizer.ProcessingFinished();
        }
        private void Cleanup()
        {
            try
            {
                if (_System != null)
                    _System.Close();
            }
            catch { }
            _System = null;
            try
            {
                File.Delete(_CacheFile);
                File.Delete(_IndexFile);
            }
            catch { }
        }
        protected override UndoUnit ReverseUnit()
        {
            // Releases this unit's cache before handing back the redo unit, which has its own
            // temporary files.
            Cleanup();
            return _Reverse;
        }
        #endregion
    }
}
