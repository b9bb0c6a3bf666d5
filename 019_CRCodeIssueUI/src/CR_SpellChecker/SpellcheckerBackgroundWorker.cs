/*
 * Queues text taken from code elements and spell-checks it on one background thread, reporting
 * per-item progress and then a batch of error markers. AddSpellItem turns an element into
 * SpellItems under a lock, enqueues them, starts the thread if it is not running and sets a
 * ManualResetEvent. The thread wakes, drains the queue item by item, and raises Checked once the
 * queue is empty if any markers were found. The queue and the added count are shared with
 * ClearForDocument and guarded by locking this instance. Each drain first copies dictionaries,
 * options, culture and ignore list from the supplied spell checker into a private SpellCheckerBase
 * that does the checking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.ZenmeRix.TextBuffers;

using DevExpress.ZenmeRix.Controls.XtraSpellChecker;
using DevExpressParser = DevExpress.ZenmeRix.Controls.XtraSpellChecker.Parser;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Parser;

namespace CR_SpellChecker {
    public class SpellcheckerBackgroundWorker {

        /// <summary>
        /// One unit of work: Text is what gets checked, OriginalText holds the whole source lines
        /// stored with each error, and Range.Start anchors the computed word positions.
        /// </summary>
        public class SpellItem {
            #region ctr

            public SpellItem(string file, string shortFile, SourceRange range, string text, string originalText){
                File = file;
                ShortFile = shortFile;
                Range = range;
                Text = text;
                OriginalText = originalText;
            }

            #endregion
            #region Props

            public string File { get; private set; }
            public SourceRange Range { get; private set; }
            public string Text { get; private set; }
            public string OriginalText{ get; private set; }
            public string ShortFile { get; private set; }
            /// <summary>
            /// When true, multi-word suggestions for a misspelled word are rejoined into camel
            /// case.
            /// </summary>
            public bool IsMemberName { get; set; }

            #endregion
            
        }

        /// <summary>
        /// count is the total for the current drain, passed the number of items processed so far.
        /// </summary>
        public delegate void CheckProgressChangedHandler(int count, int passed);
        public delegate void CheckedEvent(ErrorMarkers markers);

        #region Events

        /// <summary>
        /// Raised on the background thread, so handlers do not run on the thread that queued the
        /// items.
        /// </summary>
        public event CheckedEvent Checked;
        public event CheckProgressChangedHandler CheckProgressChanged;

        #endregion

        #region Fields

        //background worker
        private int _AddedCount;
        /// <summary>
        /// Stays signaled until the worker resets it. The reset and the count read share the lock
        /// with enqueuing, so items added before a Set are seen.
        /// </summary>
        private ManualResetEvent _WaitHandler;

        //spellcheckers
        private DevExpress.ZenmeRix.Controls.XtraSpellChecker.SpellCheckerBase _SpellChecker;
        /// <summary>
        /// Settings source only: its dictionaries, options, culture and ignore list are copied into
        /// _SpellChecker, which runs the checks.
        /// </summary>
        private DevExpress.ZenmeRix.Controls.XtraSpellChecker.SpellChecker _BaseSpellchecker;

        /// <summary>
        /// _Working is set just before the thread starts and cleared when its loop exits; _Stoped
        /// ends both the wait and the outer loop.
        /// </summary>
        private bool _Working,
                     _Stoped;

        /// <summary>
        /// Shared between callers and the worker thread; every access in this class is under
        /// lock(this).
        /// </summary>
        private Queue<SpellItem> _QueueSpelling = new Queue<SpellItem>();

        #endregion

        #region ctr

        public SpellcheckerBackgroundWorker(DevExpress.ZenmeRix.Controls.XtraSpellChecker.SpellChecker baseSpellchecker){
            _SpellChecker = new SpellCheckerBase();
            _WaitHandler = new ManualResetEvent(false);
            _BaseSpellchecker = baseSpellchecker;
        }

        #endregion

        #region Background work

        /// <summary>
        /// Thread body: waits until the queue is non-empty, drains it, and repeats until stopped.
        /// Exceptions from a pass are logged and the loop goes on.
        /// </summary>
        private void BackgroundSpell(){
            while (!_Stoped) {
                try{
                    int count = 0;
                    // The progress total restarts from the items still queued for each drain, so
                    // items added while a drain runs count toward the current total.
                    lock (this) _AddedCount = _QueueSpelling.Count;
                    // Loops because the event can be set while nothing is queued, for example
                    // after ClearForDocument emptied the queue. Stop also sets it and ends this
                    // wait; ProcessSpellItems still runs once before the outer loop sees the flag.
                    while (count == 0 && !_Stoped){
                        _WaitHandler.WaitOne();
                        lock (this){
                            _WaitHandler.Reset();
                            count = _QueueSpelling.Count;
                        }
                    }

                    ProcessSpellItems();
                }
                catch (Exception ex){
                    Log.SendExceptionSync(ex);
                }
            }
            _Working = false;
        }

        /// <summary>
        /// Returns null when the queue is empty, which ends the drain loop in ProcessSpellItems.
        /// </summary>
        private SpellItem GetNextItem(){
            lock (this){
                if (_QueueSpelling.Count == 0) return null;
                return _QueueSpelling.Dequeue();
            }
        }

        /// <summary>
        /// Subscriber exceptions are logged so they do not abort the drain.
        /// </summary>
        private void OnProgressChanged(int count, int passed){
             if (CheckProgressChanged == null) return;
             
            try{
                CheckProgressChanged(count, passed);
            } catch (Exception ex){
               Log.SendExceptionSync(ex);
            }
        }

        #endregion
        #region SpellCheck

        /// <summary>
        /// Refreshes checker settings once per drain and collects markers from every item,
        /// including ones queued mid-drain. It reports progress after each item and raises Checked
        /// only when at least one marker was found.
        /// </summary>
        private void ProcessSpellItems() {
            AssingOptions(_BaseSpellchecker);
            int passedCount = 0;
            var item = GetNextItem();
            ErrorMarkers markers = new ErrorMarkers();
            while (item != null){
                var newMarkers = CollectSpellCheckMarkers(item);
                if (newMarkers != null)
                    markers.Add(newMarkers);
                // _AddedCount is read without the lock, so the total grows with adds made during
                // the drain: 3 queued plus 2 added mid-drain ends at 5 of 5.
                OnProgressChanged(_AddedCount, ++passedCount);
                item = GetNextItem();
            }

            if (Checked == null || markers.Count == 0)
                return;

            try{
                Checked(markers);
            }
            catch (Exception ex){
               Log.SendExceptionSync(ex);
            }
        }

        /// <summary>
        /// Turns multi-word suggestions into identifiers, so "file name" becomes "fileName". Single
        /// words pass through, and a null list gives an empty one.
        /// </summary>
        private List<string> GetMemberNameSuggestions(List<string> suggestions){
            List<string> output = new List<string>();
            if (suggestions == null) return output;
            foreach (var s in suggestions){
                var splitted = s.Split(' ');
                if (splitted.Length > 1){
                    string memberName = splitted[0];
                    for (int i = 1; i < splitted.Length; i++) memberName += char.ToUpper(splitted[i][0]) + splitted[i].Substring(1);
                    output.Add(memberName);
                }
                else output.Add(s);
            }
            return output;
        }

        /// <summary>
        /// Checks the text line by line and maps each wrong word back to a source range. Returns
        /// null for a null item or empty text, otherwise a possibly empty set; on an exception it
        /// logs and keeps the markers collected so far.
        /// </summary>
        private ErrorMarkers CollectSpellCheckMarkers(SpellItem item){
            if (item == null) return null;
            if (string.IsNullOrEmpty(item.Text)) return null;
            // Copied again for each item, so ignore-list changes made during a drain apply from
            // the next item on.
            AssignIgnoreList(_BaseSpellchecker);
            ErrorMarkers markers = new ErrorMarkers();
            try{
                // Start of the item's range; it moves down one line for each text line below.
                var sourcePoint = item.Range.Start;

                var splittedText = item.Text.Split(new string[] {Environment.NewLine}, StringSplitOptions.None);
                var originalLines = item.OriginalText.Split(new string[] {Environment.NewLine}, StringSplitOptions.None);
                bool firstLine = true;
                for (int i = 0; i < splittedText.Length; i++){
                    string singleLine = splittedText[i];
                    var wrongWords = _SpellChecker.CheckText(singleLine);
                    foreach (WrongWordRecord ww in wrongWords){
                        // Falls back to empty when Text has more lines than OriginalText.
                        string sourceText = i < originalLines.Length ? originalLines[i] : string.Empty;
                        
                        //	Needed to explicit conversion Position to IntPosition and actual property to integer
                        //	, to avoid Cast error (MessageError: {"[7] RuntimeCastException: cannot cast from source type to destination type."})
						int actualPosition = ((IntPosition)ww.Position).ActualIntPosition;
                        var range = GetWordRange(singleLine, actualPosition, sourcePoint, ww.Word.Length);
                        // Repeated words get a marker built with a true flag instead of
                        // suggestions.
                        if (ww.IsRepeatedWord)
                            markers.Add(new ErrorMarker(range, ww.Word, sourceText, item.File, item.ShortFile, true));
                        else {
                            var suggestions = item.IsMemberName ? GetMemberNameSuggestions(ww.Suggestions) : ww.Suggestions;
                            markers.Add(new ErrorMarker(range, ww.Word, sourceText, item.File, item.ShortFile, suggestions){IsMemberName = item.IsMemberName});
                        }
                    }
                    // Only the first line starts at the range's own column; later lines start at
                    // offset 1, so a word at position 4 on the second line lands at offset 5.
                    sourcePoint.Line++;
                    if (firstLine){
                        sourcePoint.Offset = 1;
                        firstLine = false;
                    }
                }

            } catch (Exception ex) {
                Log.SendException(ex);
            }
            return markers;
        }

        /// <summary>
        /// Yields nothing for an empty path or a buffer that can't be found or opened. Elements
        /// picked by MemberCheckHelper are handed to it, and any other element yields exactly one
        /// item.
        /// </summary>
        private IEnumerable<SpellItem> GetSpellItems(LanguageElement element, string file){
            if (string.IsNullOrEmpty(file)) yield break;
            var range = SourceRange.Empty;
            string text = string.Empty;
            string originalText = string.Empty;
            // Reuses a loaded buffer and opens the file only when none is loaded.
            var buffer = CodeRush.TextBuffers[file];
            if (buffer == null) buffer = CodeRush.TextBuffers.Open(file);
            if (buffer == null) yield break;
            var project = element.Project;
            var shortFile = file;
            // Builds a display name from the project name and the project-relative path, such as
            // "MyProj, src\A.cs", using backslashes.
            if (project != null && !string.IsNullOrEmpty(project.FilePath)){
                var relative = new Uri(project.FilePath).MakeRelativeUri(new Uri(file));
                shortFile = project.Name + ", " + Uri.UnescapeDataString(relative.OriginalString).Replace("/", "\\");
            }

            if (MemberCheckHelper.IsMemberForCheck(element)){
                foreach (var item in MemberCheckHelper.GetSpellItems(element, file, shortFile, buffer)) yield return item;
                yield break;
            }

            //original text для записи в окно Spell Checker	
            originalText = buffer.GetText(element.Range.Start.Line, 1, element.Range.End.Line, buffer.GetLineLength(element.Range.End.Line) + 1);

            // HTML attributes check only their value and its range. Other elements use their whole
            // range, with string literals cleaned first.
            var attr = element as HtmlAttribute;
            if (attr != null){
                text = attr.Value;
                range = attr.ValueRange;
            }
            else{ 
                if (element is PrimitiveExpression) text = GetSourceFromPrimitiveExpression((PrimitiveExpression)element, buffer);
                else text = buffer.GetText(element.Range);
                range = element.Range;
            }
            yield return new SpellItem(file, shortFile, range, text, originalText);
            yield break;
        }

        /// <summary>
        /// Returns an empty string for anything but a string literal. Non-C# sources and verbatim
        /// literals are returned raw; other strings have escape sequences blanked.
        /// </summary>
        private string GetSourceFromPrimitiveExpression(PrimitiveExpression element, ITextBuffer buffer){
            // Anything but a string literal returns empty, which makes CollectSpellCheckMarkers
            // skip the item.
            if (buffer == null || element == null || element.PrimitiveType != PrimitiveType.String) return string.Empty;

            var source = buffer.GetText(element.Range);
            // The language comes from the project when there is one, else from the file's
            // extension; with neither, C# handling applies.
            if (element.Project != null){
                if (ParserLanguage.FromString(element.Project.Language) != ParserLanguageID.CSharp) return source;
            }
            else if (element.FileNode != null){
                if (ParserLanguage.FromFileExtension(System.IO.Path.GetExtension(element.FileNode.FilePath)) != ParserLanguageID.CSharp) return source;
            }
            
            if (element.IsVerbatimStringLiteral) return source;
            return ReplaceEscape(source);
        }

        /// <summary>
        /// Replaces each backslash and the character after it with two spaces, keeping the length
        /// so word positions still match the source: "a\nb" becomes "a  b".
        /// </summary>
        private string ReplaceEscape(string text){
            if (string.IsNullOrEmpty(text)) return string.Empty;

            while (text.Contains(@"\")){
                int i = text.IndexOf('\\');
                text = text.Remove(i, 2);
                text = text.Insert(i, "  ");
            }

            return text;
        }

        /// <summary>
        /// Walks the first actualPosition characters from currentPosition, one column each, with
        /// '\r' moving to the next line and resetting the column to 0. From (10, 5) with position
        /// 3, the range is (10, 8) to (10, 8 + wordLength).
        /// </summary>
        private SourceRange GetWordRange(string source, int actualPosition, SourcePoint currentPosition, int wordLength) {
           int line = currentPosition.Line;
           int offset = currentPosition.Offset;
           for (int i = 0; i < actualPosition; i++ ){
               if (source[i] == '\r'){
                   line++;
                   offset = 0;
               }
               else offset++;
           } 

           return new SourceRange(line, offset, line, offset + wordLength);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Called under the lock in AddSpellItem, so only one thread starts at a time. As a
        /// background thread, it does not keep the process alive.
        /// </summary>
        private void StartIfNeeded(){
            if (_Working) return;
            Thread thread = new Thread(BackgroundSpell);
            thread.Name = "CR_Spellchecker thread";
            thread.IsBackground = true;
            _Working = true;
            thread.Start();
        }

        /// <summary>
        /// Replaces the private checker's dictionaries and ignore list rather than merging them
        /// with the old ones.
        /// </summary>
        private void AssingOptions(DevExpress.ZenmeRix.Controls.XtraSpellChecker.SpellChecker checker) {
            _SpellChecker.Dictionaries.Clear();
            _SpellChecker.Dictionaries.AddRange(checker.Dictionaries);
            _SpellChecker.OptionsSpelling.Assign(checker.OptionsSpelling);
            _SpellChecker.Culture = checker.Culture;
            AssignIgnoreList(checker);
        }

        private void AssignIgnoreList(DevExpress.ZenmeRix.Controls.XtraSpellChecker.SpellChecker checker) {
            _SpellChecker.IgnoreList.Clear();
            _SpellChecker.IgnoreList.AddRange(checker.IgnoreList);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Clears a pending stop, so adding after Stop resumes work. Items are built while the lock
        /// is held, and the event is set even when none were produced.
        /// </summary>
        public void AddSpellItem(string file, LanguageElement element){
            lock (this){
                _Stoped = false;
                StartIfNeeded();

                foreach (var item in GetSpellItems(element, file)){
                    _QueueSpelling.Enqueue(item);
                    _AddedCount++;
                }

                _WaitHandler.Set();
            }
        }

        /// <summary>
        /// Drops queued items for the given file and lowers the progress total by one for each. An
        /// item the worker has already dequeued is still checked; the kept items are re-queued in
        /// their old order.
        /// </summary>
        public void ClearForDocument(string file){
            lock (this){
                if (_QueueSpelling.Count == 0) return;
                var readd = new List<SpellItem>();
                var item = _QueueSpelling.Dequeue();
                while (item != null){
                    if (item.File != file) readd.Add(item);
                    else _AddedCount--;
                    item = _QueueSpelling.Count > 0 ? _QueueSpelling.Dequeue() : null;
                }

                _QueueSpelling.Clear();
                foreach (var i in readd) _QueueSpelling.Enqueue(i);
            }
        }

        /// <summary>
        /// Only flags and wakes the worker and returns without waiting. The worker still finishes
        /// everything in its current drain before its loop exits.
        /// </summary>
        public void Stop(){
            if (_Working){
                _Stoped = true;
                lock (this) _WaitHandler.Set();
            }
        }

        #endregion
    }
}
