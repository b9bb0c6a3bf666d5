/*
 * Keeps advice bound to the code it was made for while the user edits. Each registered
 * FeatureAdvice is stored in _UserCodeBindingHash with a hash sum of its bound code. On every text
 * buffer change, the advice's BindingRanges are shifted or looked up again, the hash is
 * recomputed, and advice whose hash no longer matches is dropped. Single tracked points, the
 * BindedPoint objects in _BindedPoints, are moved with the same insertion and deletion arithmetic.
 * History updates add and remove entries, and reloading a document drops all advice for that file.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;
using DevExpress.ZenmeRix.TextBuffers;


namespace FeatureAdvisor
{
    public class AdviceCodeBinder
    {      
        private static AdviceCodeBinder _Instance;

        /// <summary>
        /// Every new instance replaces the shared Instance and subscribes to TextBufferChanged and
        /// TextDocumentReloaded on its own.
        /// </summary>
        public AdviceCodeBinder()
        {
            _Instance = this;
            SubscribeEvents();
        }

        ~AdviceCodeBinder()
        {
            UnsubscribeEvents();
        }
		
        /// <summary>
        /// Created on first access, which also subscribes the new instance to the editor events.
        /// </summary>
        public static AdviceCodeBinder Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new AdviceCodeBinder();
                }
                return _Instance;
            }
        }

        private void ehTextBufferChanged(TextBufferChangedEventArgs ea)
        {
            if (ea.TextBuffer == null)
            {
                return;
            }

            // Only buffers backed by an open text document are tracked.
            if (CodeRush.Documents.GetTextDocument(ea.TextBuffer.FullName) == null)
            {
                return;
            }

            // Removals are collected and applied after the loop, since removing keys from a
            // dictionary while enumerating it throws InvalidOperationException.
            List<FeatureAdvice> adviceToDelete = new List<FeatureAdvice>();
            foreach (FeatureAdvice advice in _UserCodeBindingHash.Keys)
            {
                // Advice is matched to the buffer by the buffer's full file name.
                if (ea.TextBuffer.FullName == advice.FileName)
                {
                    bool isCorrupted;
                    UpdateRangesForAdvice(advice, ea, out isCorrupted);
                    if (isCorrupted)
                    {
                        adviceToDelete.Add(advice);
                    }
                }
            }

            // Tracked points are updated once per change, separately from the advice ranges.
            UpdateBindedPoints(ea);

            foreach (FeatureAdvice advice in adviceToDelete)
            {
                _UserCodeBindingHash.Remove(advice);
            }         
        }

        private void ehTextDocumentReloaded(TextDocumentEventArgs ea)
        {
            if (ea.TextDocument == null || ea.TextDocument.FileNode == null)
            {
                return;
            }

            List<FeatureAdvice> adviceToDel = new List<FeatureAdvice>();

            foreach (FeatureAdvice advice in _UserCodeBindingHash.Keys)
            {
                // Here the file is matched by FileNode.Name rather than the buffer's FullName;
                // every advice for the reloaded file is removed, so IsBinded becomes false for it.
                if (advice.FileName == ea.TextDocument.FileNode.Name)
                {
                    adviceToDel.Add(advice);
                }
            }

            foreach (FeatureAdvice advice in adviceToDel)
            {
                _UserCodeBindingHash.Remove(advice);
            }
        }


        /// <summary>
        /// New advice is registered against its open document and deleted advice is unbound; any
        /// exception, including a duplicate registration, is logged and ends the update.
        /// </summary>
        public void ehHistoryUpdate(HistoryUpdateEventArgs ea)
        {
            try
            {
                TextDocument active = CodeRush.Documents.ActiveTextDocument;

                if (ea.New != null)
                {
                    foreach (FeatureAdvice advice in ea.New)
                    {
                        TextDocument doc = CodeRush.Documents.Find(advice.FileName) as TextDocument;
                        if (doc == null)
                        { break; }

                        RegisterAdvice(advice, doc);
                    }
                }

                if (ea.Deleted != null)
                {
                    foreach (FeatureAdvice advice in ea.Deleted)
                    {
                        if (advice == null)
                        { continue; }

                        if (_UserCodeBindingHash.ContainsKey(advice))
                        {
                            _UserCodeBindingHash.Remove(advice);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DevExpress.CodeRush.StructuralParser.Diagnostics.Log.SendErrorWithStackTrace(ex.Message);
                return;
            }
        }

        private void RegisterAdvice(FeatureAdvice advice, TextDocument doc)
        {
            if (doc == null || advice == null)
            { return; }

            // A nonzero BindingHashSumm carried by the advice becomes the baseline; only when it
            // is zero is the hash computed from the document now.
            long hash  = advice.BindingHashSumm != 0 ? 
                         advice.BindingHashSumm : 
                         AdvisingHelper.GetUserCodeBindingHashSum(advice, doc);

            // Add throws ArgumentException for advice that is already registered.
            _UserCodeBindingHash.Add(advice, hash);

            return;
        }


        /// <summary>
        /// The returned object is kept in _BindedPoints, and its Point is moved on every later
        /// insertion or deletion until UnbindSourcePoint is called; the lock keeps this from
        /// overlapping UpdateBindedPoints.
        /// </summary>
        public BindedPoint BindSourcePoint(SourcePoint point, bool endPoint)
        {
            lock (_BindedPoints)
            {
                BindedPoint binding = new BindedPoint(point, endPoint);
                _BindedPoints.Add(binding);
                return binding;
            }
        }

        public void UnbindSourcePoint(BindedPoint binded)
        {
            lock (_BindedPoints)
            {
                if (binded != null)
                    _BindedPoints.Remove(binded);
            }
        }


        private SourcePoint SubstractDeletedRange(SourcePoint point, SourceRange deletedRange, bool endPoint)
        {
            //избавляется от удаленного текста - сдвигает точку связывания

            if (deletedRange.StartsAfter(point.Line, point.Offset))
            {
                return point;
            }

            // A point at the deletion start stays put, so the range does not grow.
            if (point == deletedRange.Start)
            {
                return point;
            }

            SourcePoint result;
            result = new SourcePoint();

            // When the deletion ends on the point's line, the point moves to the deletion's start
            // line and loses the deleted width: deleting (5,10)-(5,14) moves (5,20) to (5,16), and
            // deleting (3,4)-(5,2) moves (5,8) to (3,10).
            if (deletedRange.End.Line == point.Line)
            {
                result.Line = deletedRange.Start.Line;
                result.Offset = point.Offset - (deletedRange.End.Offset - deletedRange.Start.Offset);
            }
            else
            {
                // A point on a later line keeps its offset and moves up by the number of removed
                // line breaks: deleting (3,4)-(5,2) moves (7,3) to (5,3).
                result.Line = point.Line - (deletedRange.End.Line - deletedRange.Start.Line);
                result.Offset = point.Offset;
            }

            return result;
        }

        private SourceRange SubstractDeletedRange(SourceRange range, SourceRange deletedRange)
        {
            //избавляется от удаленного текста - сдвигает блок связывания            

            SourceRange result;
            result = new SourceRange();

            if (deletedRange.End.Line == range.Start.Line)
            {
                result.Start.Line = deletedRange.Start.Line;
                result.Start.Offset = range.Start.Offset - (deletedRange.End.Offset - deletedRange.Start.Offset);

                result.End.Line = result.Start.Line + range.End.Line - range.Start.Line;
                result.End.Offset = (result.Start.Line == result.End.Line) ? range.End.Offset - (deletedRange.End.Offset - deletedRange.Start.Offset) : range.End.Offset;
            }
            else
            {
                result.Start.Line = range.Start.Line - (deletedRange.End.Line - deletedRange.Start.Line);
                result.Start.Offset = range.Start.Offset;

                result.End.Line = range.End.Line - (deletedRange.End.Line - deletedRange.Start.Line); ;
                result.End.Offset = range.End.Offset;
            }            

            return result;
        }



        /// <summary>
        /// Moves a point forward past inserted text; an insertion that starts after the point
        /// leaves it where it is.
        /// </summary>
        private SourcePoint AddInsertedRange(SourcePoint point, SourceRange insertedRange, bool endPoint)
        {
            if (insertedRange.StartsAfter(point.Line, point.Offset))
            {
                return point;
            }

            // An end point sitting exactly where text is inserted stays put, so typing at the end
            // of a bound range does not extend it.
            if (endPoint && point == insertedRange.Start)
            {
                return point;
            }

            SourcePoint result;
            result = new SourcePoint();

            // On the insertion's line, the point moves to the insertion's last line and gains its
            // width: inserting (2,1)-(4,3) before (2,5) moves it to (4,7), and a three-character
            // insertion at (2,1) moves (2,9) to (2,12).
            if (insertedRange.Start.Line == point.Line)
            {
                result.Line = insertedRange.End.Line;
                result.Offset = point.Offset + (insertedRange.End.Offset - insertedRange.Start.Offset);
            }
            else
            {
                // On later lines only the line number changes, by the number of inserted line
                // breaks.
                result.Line = point.Line + (insertedRange.End.Line - insertedRange.Start.Line);
                result.Offset = point.Offset;
            }

            return result;
        }

        private SourceRange AddInsertedRange(SourceRange range, SourceRange insertedRange)
        {
            SourceRange result;
            result = new SourceRange();

            if (insertedRange.Start.Line == range.Start.Line)
            {
                result.Start.Line = insertedRange.End.Line;
                result.Start.Offset = range.Start.Offset + (insertedRange.End.Offset - insertedRange.Start.Offset);

                result.End.Line = result.Start.Line + range.End.Line - range.Start.Line;
                result.End.Offset = (result.Start.Line == result.End.Line) ? range.End.Offset + (insertedRange.End.Offset - insertedRange.Start.Offset) : range.End.Offset;
            }
            else
            {
                result.Start.Line = range.Start.Line + (insertedRange.End.Line - insertedRange.Start.Line);
                result.Start.Offset = range.Start.Offset;

                result.End.Line = range.End.Line + (insertedRange.End.Line - insertedRange.Start.Line); ;
                result.End.Offset = range.End.Offset;
            }

            return result;
        }


        /// <summary>
        /// Empty bindings and deletions that remove nothing are returned unchanged.
        /// </summary>
        private SourceRange ProcessDeletion(SourceRange bindingRange, SourceRange deletion)
        {
            if (deletion.IsEmpty || deletion.IsPoint || bindingRange.IsEmpty)
                return bindingRange;

            // Both ends are shifted from the copy taken before the change, and a zero-length range
            // stays zero-length by reusing the new start.
            SourceRange oldRange = bindingRange.Clone();
            bindingRange.Start = SubstractDeletedRange(oldRange.Start, deletion, false);
            bindingRange.End = (oldRange.IsPoint) ? bindingRange.Start : SubstractDeletedRange(oldRange.End, deletion, true);

            return bindingRange;
        }

        /// <summary>
        /// Every binding range of the advice is replaced by its shifted version.
        /// </summary>
        private void ProcessDeletion(FeatureAdvice advice, SourceRange deletion)
        {
            if (deletion.IsEmpty || deletion.IsPoint)
                return;

            for (int i = 0; i < advice.BindingRanges.Length; i++)
            {
                advice.BindingRanges[i] = ProcessDeletion(advice.BindingRanges[i], deletion);
            }
        }



        /// <summary>
        /// Uses the same rules as ProcessDeletion with the insertion arithmetic: the start is
        /// shifted as a start point and the end as an end point.
        /// </summary>
        private SourceRange ProcessInsertion(SourceRange bindingRange, SourceRange insertion)
        {
            if (insertion.IsEmpty || insertion.IsPoint || bindingRange.IsEmpty)
                return bindingRange;

            SourceRange oldRange = bindingRange.Clone();
            bindingRange.Start = AddInsertedRange(oldRange.Start, insertion, false);
            bindingRange.End = (oldRange.IsPoint) ? bindingRange.Start : AddInsertedRange(oldRange.End, insertion, true);

            return bindingRange;
        }

        private void ProcessInsertion(FeatureAdvice advice, SourceRange insertion)
        {
            if (insertion.IsEmpty || insertion.IsPoint)
                return;

            for (int i = 0; i < advice.BindingRanges.Length; i++)
            {
                advice.BindingRanges[i] = ProcessInsertion(advice.BindingRanges[i], insertion);
            }
        }




        /// <summary>
        /// Ranges that the replaced text does not touch are shifted as a deletion followed by an
        /// insertion; touched ranges are looked up again in the buffer by their binding string.
        /// </summary>
        private void ProcessReplacement(FeatureAdvice advice, SourceRange deletionRange, SourceRange insertionRange, ITextBuffer buffer)
        {
            //обрабатывает    
            for (int i = 0; i < advice.BindingRanges.Length; i++)
            {
                SourceRange newRange = advice.BindingRanges[i];
                if (deletionRange.IntersectsWith(newRange))
                {
                    SourceRange searchRange = insertionRange;
                    // A range only partly covered by the deletion has its end pushed past the
                    // inserted text, and the search covers both the insertion and that range; a
                    // range wholly inside the deletion is searched for only within the inserted
                    // text.
                    if (!deletionRange.Contains(newRange))
                    {
                        newRange.End = AddInsertedRange(newRange.End, insertionRange, true);
                        searchRange = SourceRange.Union(insertionRange, newRange);                        
                    }

                    //если пересечение с удалением не полное, то пересчитаем новую привязку
                    advice.BindingRanges[i] = AdvisingHelper.FindUserCodeRange(searchRange, advice.BindingStrings[i], buffer);
                }
                else
                {
                    advice.BindingRanges[i] = ProcessDeletion(advice.BindingRanges[i], deletionRange);
                    advice.BindingRanges[i] = ProcessInsertion(advice.BindingRanges[i], insertionRange);
                }
            }
        }

        /// <summary>
        /// Other change types leave the ranges as they are, but the hash is still recomputed and
        /// compared.
        /// </summary>
        private void UpdateRangesForAdvice(FeatureAdvice advice, TextBufferChangedEventArgs ea, out bool corrupted)
        {
            corrupted = false;

            ITextBuffer textBuf = ea.TextBuffer;

            if (textBuf == null)
            {
                return;
            }

            if (ea.TextChangeType == TextChangeType.Deletion)
            {
                ProcessDeletion(advice, ea.DeletionRange);
            }
            else if (ea.TextChangeType == TextChangeType.Insertion)
            {
                ProcessInsertion(advice, ea.InsertionRange);
            }
            else if (ea.TextChangeType == TextChangeType.Replacement)
            {
                ProcessReplacement(advice, ea.DeletionRange, ea.InsertionRange, textBuf);
            }

            long newHash = AdvisingHelper.GetUserCodeBindingHashSum(advice, textBuf);
            // The indexer needs the advice to be registered, and the caller only passes keys of
            // the dictionary; any difference from the stored hash marks the advice corrupted, and
            // the caller then unbinds it.
            corrupted = !Equals(_UserCodeBindingHash[advice], newHash);
        }


        /// <summary>
        /// Only insertions and deletions move tracked points; a replacement leaves them where they
        /// were.
        /// </summary>
        private void UpdateBindedPoints(TextBufferChangedEventArgs ea)
        {
            lock (_BindedPoints)
            {
                foreach (BindedPoint binding in _BindedPoints)
                {
                    if (binding == null)
                    { continue; }

                    if (ea.TextChangeType == TextChangeType.Deletion)
                    {
                        binding.Point = SubstractDeletedRange(binding.Point, ea.DeletionRange, binding.EndPoint);
                    }
                    else if (ea.TextChangeType == TextChangeType.Insertion)
                    {
                        binding.Point = AddInsertedRange(binding.Point, ea.InsertionRange, binding.EndPoint);
                    }
                }
            }
        }


        /// <summary>
        /// Delegates built from the same method and instance compare equal, which lets
        /// UnsubscribeEvents remove these with newly created delegate objects.
        /// </summary>
        private void SubscribeEvents()
        {
            EventNexus.TextBufferChanged += new TextBufferChangedEventHandler(ehTextBufferChanged);
            EventNexus.TextDocumentReloaded += new TextDocumentEventHandler(ehTextDocumentReloaded);
        }

        private void UnsubscribeEvents()
        {
            EventNexus.TextBufferChanged -= new TextBufferChangedEventHandler(ehTextBufferChanged);
            EventNexus.TextDocumentReloaded -= new TextDocumentEventHandler(ehTextDocumentReloaded);
        }

        /// <summary>
        /// AdviceCombiningRuleBase uses this to skip advice that has lost its binding.
        /// </summary>
        public bool IsBinded(FeatureAdvice advice)
        {
            return _UserCodeBindingHash.ContainsKey(advice);
        }

        /// <summary>
        /// Advice currently bound, each with the hash sum of its code taken at registration; being
        /// a key here is what IsBinded reports.
        /// </summary>
        private Dictionary<FeatureAdvice, long> _UserCodeBindingHash = new Dictionary<FeatureAdvice, long>();

        /// <summary>
        /// Every access to this list, including the updates on text changes, is made under a lock
        /// on the list itself.
        /// </summary>
        private List<BindedPoint> _BindedPoints = new List<BindedPoint>();
    }
}
