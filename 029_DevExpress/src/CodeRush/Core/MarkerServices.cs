/*
 * Forwards marker, selection-marker, bookmark and collection requests to one static IMarkerEngine,
 * and returns null, zero or does nothing while no engine is attached. The engine reaches this
 * class through the internal Engine setter. When none is set yet, the Engine getter asks the
 * loader to demand the "Markers" service and then returns whatever is attached, which may still be
 * null. The many Drop and DropSelection overloads fill omitted arguments from the DEFAULT_
 * constants, the active text document, or the caret and selection of a document's active view, and
 * each family funnels into one full overload that checks the engine and the document. Members that
 * read _Engine directly, namely Count, Top and the collection members, never trigger the demand.
 */
using System;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics;
using System.Collections;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Implements IMarkerEngine itself, so the service can be handed out wherever an engine is
    /// expected, while every member delegates to the single static engine that all instances share.
    /// </summary>
    public sealed class MarkerServices : Service, IMarkerEngine
    {
        const int INT_MarkerHeight = 5;
        const int INT_MarkerHalfBase = 3;

        /// <summary>
        /// Defaults the shorter overloads use for any argument they leave out: not hidden, lifeSpan
        /// 0, MarkerStyle.Standard and not undoable.
        /// </summary>
        const bool DEFAULT_Hidden = false;
        const int DEFAULT_LifeSpan = 0;
        const MarkerStyle DEFAULT_Style = MarkerStyle.Standard;
        const bool DEFAULT_Undoable = false;
        /// <summary>
        /// Starts at 30 and is read and written only through the static TemporalMarkerLifeInSeconds
        /// property, which applies no range check.
        /// </summary>
        static int _TemporalMarkerLifeInSeconds = 30;

        /// <summary>
        /// Internal, so only code in this assembly can create the service instance.
        /// </summary>
        internal MarkerServices() : base() { }

        /// <summary>
        /// Nothing is built here, because the engine arrives separately through the Engine setter
        /// rather than being created by the service.
        /// </summary>
        protected internal override void InitializeService(InitializeCause cause)
        {
        }

        /// <summary>
        /// Leaves the static engine attached; nothing here resets _Engine.
        /// </summary>
        protected internal override void FinalizeService(FinalizeCause cause)
        {
        }

        /// <summary>
        /// Returns the same string that the Engine getter passes to DemandService, so the two
        /// should be kept in step.
        /// </summary>
        protected internal override string Name
        {
            get { return "Markers"; }
        }

        /// <summary>
        /// Static, so every MarkerServices instance and the static Engine property see the same
        /// engine.
        /// </summary>
        static IMarkerEngine _Engine;
        
        /// <summary>
        /// Lazy accessor that the Drop, DropSelection, Collect, Remove, Swap and bookmark members
        /// go through, so calling any of them can trigger the service demand.
        /// </summary>
        internal static IMarkerEngine Engine
        {
            get
            {
                if (_Engine == null)
                {
                    // Asks the loader for the service by name; afterwards the getter returns
                    // _Engine whether or not the demand attached one, so every caller still tests
                    // the result for null.
                    DemandResult cruiseResult = CodeRush.LoaderEngine.DemandService("Markers");
                    // The result is tested as a set of flags, so only the Warning bit causes the
                    // error to be logged; other bits are ignored here.
                    if ((cruiseResult & DemandResult.Warning) == DemandResult.Warning)
                        DevExpress.CodeRush.Diagnostics.Core.Log.SendErrorWithStackTrace("Attempt to demand MarkerServices has failed.");
                }
                return _Engine;
            }
            set 
            {
                // Only replacing one attached engine with another is refused. Setting null
                // detaches the current engine, after which a new one may be set, and setting any
                // value while none is attached always succeeds.
                if (_Engine != null && value != null)
                    throw new System.InvalidOperationException("MarkerServices.Engine is already set.");
                
                _Engine = value; 
            }
        }

        /// <summary>
        /// Returns the engine's result, or null when no engine could be obtained.
        /// </summary>
        public IMarker Collect()
        {
            if (Engine != null)
                return Engine.Collect();
            else
                return null;
        }
        /// <summary>
        /// Repeatedly removes whatever Top currently returns until Top is null, so the loop ends
        /// only if each Remove call makes Top change. With no engine, Top is null and nothing is
        /// removed. Afterwards the views of the active document, if there is one, are refreshed so
        /// the display reflects the removals.
        /// </summary>
        public void Clear()
        {
            IMarker marker = Top;
            while ((marker = Top) != null)
                Remove(marker);
            TextDocument activeTextDocument = CodeRush.Documents.ActiveTextDocument;
            if (activeTextDocument == null)
                return;
            activeTextDocument.RefreshViews();
        }
        /// <summary>
        /// Reads _Engine directly, so it returns 0 without demanding the service when no engine is
        /// attached.
        /// </summary>
        public int Count
        {
            get
            {
                if (_Engine != null)
                    return _Engine.Count;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Full overload that every other Drop overload eventually reaches. A null document or a
        /// missing engine gives null instead of a marker, and line and column are passed to the
        /// engine without any range check.
        /// </summary>
        public IMarker Drop(TextDocument document, int line, int column, MarkerStyle style, int lifeSpan, bool hidden, bool undoable)
        {
            if (Engine != null && document != null)
                return Engine.Drop(document, line, column, style, lifeSpan, hidden, undoable);
            else
                return null;
        }

        /// <summary>
        /// The overloads from here on fill each omitted argument from the DEFAULT_ constants.
        /// Because lifeSpan is an int and hidden is a bool, C# picks among them by argument type.
        /// For example, Drop(doc, 10, 4, 30) resolves to the lifeSpan overload and ends here with
        /// style Standard, lifeSpan 30, hidden false, then reaches the full overload with undoable
        /// false.
        /// </summary>
        public IMarker Drop(TextDocument document, int line, int column, MarkerStyle style, int lifeSpan, bool hidden)
        {
            return Drop(document, line, column, style, lifeSpan, hidden, DEFAULT_Undoable);
        }

        public IMarker Drop(TextDocument document, int line, int column, MarkerStyle style, int lifeSpan)
        {
            return Drop(document, line, column, style, lifeSpan, DEFAULT_Hidden);
        }

        public IMarker Drop(TextDocument document, int line, int column, MarkerStyle style, bool hidden)
        {
            return Drop(document, line, column, style, DEFAULT_LifeSpan, hidden);
        }

        public IMarker Drop(TextDocument document, int line, int column, MarkerStyle style)
        {
            return Drop(document, line, column, style, DEFAULT_LifeSpan, DEFAULT_Hidden);
        }

        public IMarker Drop(TextDocument document, int line, int column, int lifeSpan, bool hidden)
        {
            return Drop(document, line, column, DEFAULT_Style, lifeSpan, hidden);
        }

        public IMarker Drop(TextDocument document, int line, int column, int lifeSpan)
        {
            return Drop(document, line, column, DEFAULT_Style, lifeSpan, DEFAULT_Hidden);
        }

        public IMarker Drop(TextDocument document, int line, int column, bool hidden)
        {
            return Drop(document, line, column, DEFAULT_Style, DEFAULT_LifeSpan, hidden);
        }

        /// <summary>
        /// Shortest line-and-column form; equivalent to Drop(document, line, column,
        /// MarkerStyle.Standard, 0, false, false).
        /// </summary>
        public IMarker Drop(TextDocument document, int line, int column)
        {
            return Drop(document, line, column, DEFAULT_Style, DEFAULT_LifeSpan, DEFAULT_Hidden);
        }

        /// <summary>
        /// SourcePoint overloads split the point into point.Line and point.Offset, using Offset as
        /// the column.
        /// </summary>
        public IMarker Drop(TextDocument document, SourcePoint point, MarkerStyle style, int lifeSpan, bool hidden, bool undoable)
        {
            return Drop(document, point.Line, point.Offset, style, lifeSpan, hidden, undoable);
        }

        public IMarker Drop(TextDocument document, SourcePoint point, MarkerStyle style, int lifeSpan, bool hidden)
        {
            return Drop(document, point.Line, point.Offset, style, lifeSpan, hidden);
        }

        public IMarker Drop(TextDocument document, SourcePoint point, MarkerStyle style, int lifeSpan)
        {
            return Drop(document, point, style, lifeSpan, DEFAULT_Hidden);
        }

        /// <summary>
        /// Apart from the previous overload, this is the only document-and-point form that passes a
        /// caller's undoable value through; it supplies DEFAULT_LifeSpan.
        /// </summary>
        public IMarker Drop(TextDocument document, SourcePoint point, MarkerStyle style, bool hidden, bool undoable)
        {
            return Drop(document, point, style, DEFAULT_LifeSpan, hidden, undoable);
        }

        public IMarker Drop(TextDocument document, SourcePoint point, MarkerStyle style, bool hidden)
        {
            return Drop(document, point, style, DEFAULT_LifeSpan, hidden);
        }

        public IMarker Drop(TextDocument document, SourcePoint point, MarkerStyle style)
        {
            return Drop(document, point, style, DEFAULT_LifeSpan, DEFAULT_Hidden);
        }

        public IMarker Drop(TextDocument document, SourcePoint point, int lifeSpan, bool hidden)
        {
            return Drop(document, point, DEFAULT_Style, lifeSpan, hidden);
        }

        public IMarker Drop(TextDocument document, SourcePoint point, int lifeSpan)
        {
            return Drop(document, point, DEFAULT_Style, lifeSpan, DEFAULT_Hidden);
        }

        public IMarker Drop(TextDocument document, SourcePoint point, bool hidden)
        {
            return Drop(document, point, DEFAULT_Style, DEFAULT_LifeSpan, hidden);
        }

        public IMarker Drop(TextDocument document, SourcePoint point)
        {
            return Drop(document, point, DEFAULT_Style, DEFAULT_LifeSpan, DEFAULT_Hidden);
        }

        /// <summary>
        /// Drops the marker at the caret of the document's active view, and a missing view is
        /// logged and gives null. The document must not be null here, because its ActiveView is
        /// read before any check.
        /// </summary>
        public IMarker Drop(TextDocument document, MarkerStyle style, int lifeSpan, bool hidden)
        {
            TextView activeTextView = document.ActiveView;
            if (activeTextView == null)
            {
                DevExpress.CodeRush.Diagnostics.Core.Log.SendMsg("Can't drop marker, document active text view is null.");
                return null;
            }
            // The caret position then goes through the point overloads, which supply
            // DEFAULT_Undoable.
            return Drop(document, activeTextView.Caret.SourcePoint, style, lifeSpan, hidden);
        }

        public IMarker Drop(TextDocument document, MarkerStyle style, int lifeSpan)
        {
            return Drop(document, style, lifeSpan, DEFAULT_Hidden);
        }

        public IMarker Drop(TextDocument document, MarkerStyle style, bool hidden)
        {
            return Drop(document, style, DEFAULT_LifeSpan, hidden);
        }

        public IMarker Drop(TextDocument document, MarkerStyle style)
        {
            return Drop(document, style, DEFAULT_LifeSpan, DEFAULT_Hidden);
        }

        /// <summary>
        /// These also place the marker at the caret and differ only in which of style, lifeSpan and
        /// hidden they accept.
        /// </summary>
        public IMarker Drop(TextDocument document, int lifeSpan, bool hidden)
        {
            return Drop(document, DEFAULT_Style, lifeSpan, hidden);
        }

        public IMarker Drop(TextDocument document, int lifeSpan)
        {
            return Drop(document, DEFAULT_Style, lifeSpan, DEFAULT_Hidden);
        }

        public IMarker Drop(TextDocument document, bool hidden)
        {
            return Drop(document, DEFAULT_Style, DEFAULT_LifeSpan, hidden);
        }

        /// <summary>
        /// Caret marker with every default: standard style, lifeSpan 0, visible, not undoable.
        /// </summary>
        public IMarker Drop(TextDocument document)
        {
            return Drop(document, DEFAULT_Style, DEFAULT_LifeSpan, DEFAULT_Hidden);
        }

        /// <summary>
        /// The overloads from here to the point forms use CodeRush.Documents.ActiveTextDocument.
        /// When no document is active, they reach the full overload's null check and return null.
        /// </summary>
        public IMarker Drop(int line, int column, MarkerStyle style, int lifeSpan, bool hidden, bool undoable)
        {
            return Drop(CodeRush.Documents.ActiveTextDocument, line, column, style, lifeSpan, hidden, undoable);
        }

        public IMarker Drop(int line, int column, MarkerStyle style, int lifeSpan, bool hidden)
        {
            return Drop(CodeRush.Documents.ActiveTextDocument, line, column, style, lifeSpan, hidden);
        }

        public IMarker Drop(int line, int column, MarkerStyle style, int lifeSpan)
        {
            return Drop(CodeRush.Documents.ActiveTextDocument, line, column, style, lifeSpan);
        }

        public IMarker Drop(int line, int column, MarkerStyle style, bool hidden)
        {
            return Drop(CodeRush.Documents.ActiveTextDocument, line, column, style, hidden);
        }

        public IMarker Drop(int line, int column, MarkerStyle style)
        {
            return Drop(CodeRush.Documents.ActiveTextDocument, line, column, style);
        }

        public IMarker Drop(int line, int column, int lifeSpan, bool hidden)
        {
            return Drop(CodeRush.Documents.ActiveTextDocument, line, column, lifeSpan, hidden);
        }

        public IMarker Drop(int line, int column, int lifeSpan)
        {
            return Drop(CodeRush.Documents.ActiveTextDocument, line, column, lifeSpan);
        }

        public IMarker Drop(int line, int column, bool hidden)
        {
            return Drop(CodeRush.Documents.ActiveTextDocument, line, column, hidden);
        }

        public IMarker Drop(int line, int column)
        {
            return Drop(CodeRush.Documents.ActiveTextDocument, line, column);
        }

        /// <summary>
        /// These call the line-and-column overloads directly instead of the document-and-point
        /// ones, which gives the same final arguments.
        /// </summary>
        public IMarker Drop(SourcePoint point, MarkerStyle style, int lifeSpan, bool hidden, bool undoable)
        {
            return Drop(CodeRush.Documents.ActiveTextDocument, point.Line, point.Offset, style, lifeSpan, hidden, undoable);
        }

        public IMarker Drop(SourcePoint point, MarkerStyle style, int lifeSpan, bool hidden)
        {
            return Drop(CodeRush.Documents.ActiveTextDocument, point.Line, point.Offset, style, lifeSpan, hidden);
        }

        public IMarker Drop(SourcePoint point, MarkerStyle style, int lifeSpan)
        {
            return Drop(CodeRush.Documents.ActiveTextDocument, point.Line, point.Offset, style, lifeSpan);
        }

        public IMarker Drop(SourcePoint point, MarkerStyle style, bool hidden)
        {
            return Drop(CodeRush.Documents.ActiveTextDocument, point.Line, point.Offset, style, hidden);
        }

        public IMarker Drop(SourcePoint point, MarkerStyle style)
        {
            return Drop(CodeRush.Documents.ActiveTextDocument, point.Line, point.Offset, style);
        }

        public IMarker Drop(SourcePoint point, int lifeSpan, bool hidden)
        {
            return Drop(CodeRush.Documents.ActiveTextDocument, point.Line, point.Offset, lifeSpan, hidden);
        }

        public IMarker Drop(SourcePoint point, int lifeSpan)
        {
            return Drop(CodeRush.Documents.ActiveTextDocument, point.Line, point.Offset, lifeSpan);
        }

        public IMarker Drop(SourcePoint point, bool hidden)
        {
            return Drop(CodeRush.Documents.ActiveTextDocument, point.Line, point.Offset, hidden);
        }

        public IMarker Drop(SourcePoint point)
        {
            return Drop(CodeRush.Documents.ActiveTextDocument, point.Line, point.Offset);
        }

        /// <summary>
        /// These use the caret of the active document's active view by way of the
        /// document-and-style overloads, so they need a document to be active.
        /// </summary>
        public IMarker Drop(MarkerStyle style, int lifeSpan, bool hidden)
        {
            return Drop(CodeRush.Documents.ActiveTextDocument, style, lifeSpan, hidden);
        }

        public IMarker Drop(MarkerStyle style, int lifeSpan)
        {
            return Drop(CodeRush.Documents.ActiveTextDocument, style, lifeSpan);
        }

        public IMarker Drop(MarkerStyle style, bool hidden)
        {
            return Drop(CodeRush.Documents.ActiveTextDocument, style, hidden);
        }

        public IMarker Drop(MarkerStyle style)
        {
            return Drop(CodeRush.Documents.ActiveTextDocument, style);
        }

        public IMarker Drop(int lifeSpan, bool hidden)
        {
            return Drop(CodeRush.Documents.ActiveTextDocument, lifeSpan, hidden);
        }

        public IMarker Drop(int lifeSpan)
        {
            return Drop(CodeRush.Documents.ActiveTextDocument, lifeSpan);
        }

        public IMarker Drop(bool hidden)
        {
            return Drop(CodeRush.Documents.ActiveTextDocument, hidden);
        }

        /// <summary>
        /// Marker at the active caret with every default.
        /// </summary>
        public IMarker Drop()
        {
            return Drop(CodeRush.Documents.ActiveTextDocument);
        }
        /// <summary>
        /// Full overload for a marker spanning two positions, with line and column at one end and
        /// anchorLine and anchorColumn at the other. A null document or a missing engine gives
        /// null.
        /// </summary>
        public ISelectionMarker DropSelection(TextDocument document, int line, int column, int anchorLine, int anchorColumn, MarkerStyle style, int lifeSpan, bool hidden, bool undoable)
        {
            if (Engine != null && document != null)
                return Engine.DropSelection(document, line, column, anchorLine, anchorColumn, style, lifeSpan, hidden, undoable);
            else
                return null;
        }

        /// <summary>
        /// The shorter DropSelection overloads follow the same defaults and type-based choice as
        /// Drop, and they end here with DEFAULT_Undoable unless undoable is passed.
        /// </summary>
        public ISelectionMarker DropSelection(TextDocument document, int line, int column, int anchorLine, int anchorColumn, MarkerStyle style, int lifeSpan, bool hidden)
        {
            return DropSelection(document, line, column, anchorLine, anchorColumn, style, lifeSpan, hidden, DEFAULT_Undoable);
        }

        public ISelectionMarker DropSelection(TextDocument document, int line, int column, int anchorLine, int anchorColumn, MarkerStyle style, int lifeSpan)
        {
            return DropSelection(document, line, column, anchorLine, anchorColumn, style, lifeSpan, DEFAULT_Hidden);
        }

        public ISelectionMarker DropSelection(TextDocument document, int line, int column, int anchorLine, int anchorColumn, MarkerStyle style, bool hidden)
        {
            return DropSelection(document, line, column, anchorLine, anchorColumn, style, DEFAULT_LifeSpan, hidden);
        }

        public ISelectionMarker DropSelection(TextDocument document, int line, int column, int anchorLine, int anchorColumn, MarkerStyle style)
        {
            return DropSelection(document, line, column, anchorLine, anchorColumn, style, DEFAULT_LifeSpan, DEFAULT_Hidden);
        }

        public ISelectionMarker DropSelection(TextDocument document, int line, int column, int anchorLine, int anchorColumn, int lifeSpan, bool hidden)
        {
            return DropSelection(document, line, column, anchorLine, anchorColumn, DEFAULT_Style, lifeSpan, hidden);
        }

        public ISelectionMarker DropSelection(TextDocument document, int line, int column, int anchorLine, int anchorColumn, int lifeSpan)
        {
            return DropSelection(document, line, column, anchorLine, anchorColumn, DEFAULT_Style, lifeSpan, DEFAULT_Hidden);
        }

        public ISelectionMarker DropSelection(TextDocument document, int line, int column, int anchorLine, int anchorColumn, bool hidden)
        {
            return DropSelection(document, line, column, anchorLine, anchorColumn, DEFAULT_Style, DEFAULT_LifeSpan, hidden);
        }

        public ISelectionMarker DropSelection(TextDocument document, int line, int column, int anchorLine, int anchorColumn)
        {
            return DropSelection(document, line, column, anchorLine, anchorColumn, DEFAULT_Style, DEFAULT_LifeSpan, DEFAULT_Hidden);
        }

        /// <summary>
        /// As with Drop, each SourcePoint is split into Line and Offset, with Offset used as the
        /// column.
        /// </summary>
        public ISelectionMarker DropSelection(TextDocument document, SourcePoint point, SourcePoint anchorPoint, MarkerStyle style, int lifeSpan, bool hidden, bool undoable)
        {
            return DropSelection(document, point.Line, point.Offset, anchorPoint.Line, anchorPoint.Offset, style, lifeSpan, hidden, undoable);
        }

        public ISelectionMarker DropSelection(TextDocument document, SourcePoint point, SourcePoint anchorPoint, MarkerStyle style, int lifeSpan, bool hidden)
        {
            return DropSelection(document, point.Line, point.Offset, anchorPoint.Line, anchorPoint.Offset, style, lifeSpan, hidden);
        }

        public ISelectionMarker DropSelection(TextDocument document, SourcePoint point, SourcePoint anchorPoint, MarkerStyle style, int lifeSpan)
        {
            return DropSelection(document, point, anchorPoint, style, lifeSpan, DEFAULT_Hidden);
        }

        public ISelectionMarker DropSelection(TextDocument document, SourcePoint point, SourcePoint anchorPoint, MarkerStyle style, bool hidden)
        {
            return DropSelection(document, point, anchorPoint, style, DEFAULT_LifeSpan, hidden);
        }

        public ISelectionMarker DropSelection(TextDocument document, SourcePoint point, SourcePoint anchorPoint, MarkerStyle style)
        {
            return DropSelection(document, point, anchorPoint, style, DEFAULT_LifeSpan, DEFAULT_Hidden);
        }

        public ISelectionMarker DropSelection(TextDocument document, SourcePoint point, SourcePoint anchorPoint, int lifeSpan, bool hidden)
        {
            return DropSelection(document, point, anchorPoint, DEFAULT_Style, lifeSpan, hidden);
        }

        public ISelectionMarker DropSelection(TextDocument document, SourcePoint point, SourcePoint anchorPoint, int lifeSpan)
        {
            return DropSelection(document, point, anchorPoint, DEFAULT_Style, lifeSpan, DEFAULT_Hidden);
        }

        public ISelectionMarker DropSelection(TextDocument document, SourcePoint point, SourcePoint anchorPoint, bool hidden)
        {
            return DropSelection(document, point, anchorPoint, DEFAULT_Style, DEFAULT_LifeSpan, hidden);
        }

        /// <summary>
        /// Selection between two points with standard style, lifeSpan 0, visible and not undoable.
        /// </summary>
        public ISelectionMarker DropSelection(TextDocument document, SourcePoint point, SourcePoint anchorPoint)
        {
            return DropSelection(document, point, anchorPoint, DEFAULT_Style, DEFAULT_LifeSpan, DEFAULT_Hidden);
        }

        /// <summary>
        /// Builds the marker from the active view's selection. Unlike the caret-based Drop, this
        /// overload returns null for a null document, but document.ActiveView must not be null
        /// because its Selection is read directly.
        /// </summary>
        public ISelectionMarker DropSelection(TextDocument document, MarkerStyle style, int lifeSpan, bool hidden)
        {
            if (document == null)
                return null;

            TextViewSelection selection = document.ActiveView.Selection;
            // With no selection, it falls back to a plain caret marker cast with as, so the result
            // is null if that marker does not implement ISelectionMarker.
            if (!selection.Exists)
                return Drop(document, style, lifeSpan, hidden) as ISelectionMarker;

            SourcePoint start;
            SourcePoint end;
            // Get writes its first out argument into end and its second into start. In the call
            // below, start becomes the marker's point and end becomes its anchor.
            selection.Get(out end, out start);
            // This overload takes no undoable argument, so the selection marker always gets
            // DEFAULT_Undoable.
            return DropSelection(document, start, end, style, lifeSpan, hidden);
        }

        public ISelectionMarker DropSelection(TextDocument document, MarkerStyle style, int lifeSpan)
        {
            return DropSelection(document, style, lifeSpan, DEFAULT_Hidden);
        }

        public ISelectionMarker DropSelection(TextDocument document, MarkerStyle style, bool hidden)
        {
            return DropSelection(document, style, DEFAULT_LifeSpan, hidden);
        }

        public ISelectionMarker DropSelection(TextDocument document, MarkerStyle style)
        {
            return DropSelection(document, style, DEFAULT_LifeSpan, DEFAULT_Hidden);
        }

        /// <summary>
        /// These read the selection as well and differ only in which of style, lifeSpan and hidden
        /// they accept.
        /// </summary>
        public ISelectionMarker DropSelection(TextDocument document, int lifeSpan, bool hidden)
        {
            return DropSelection(document, DEFAULT_Style, lifeSpan, hidden);
        }

        public ISelectionMarker DropSelection(TextDocument document, int lifeSpan)
        {
            return DropSelection(document, DEFAULT_Style, lifeSpan, DEFAULT_Hidden);
        }

        public ISelectionMarker DropSelection(TextDocument document, bool hidden)
        {
            return DropSelection(document, DEFAULT_Style, DEFAULT_LifeSpan, hidden);
        }

        public ISelectionMarker DropSelection(TextDocument document)
        {
            return DropSelection(document, DEFAULT_Style, DEFAULT_LifeSpan, DEFAULT_Hidden);
        }

        /// <summary>
        /// Active-document forms with explicit positions. When no document is active, they reach
        /// the full overload's null check and return null.
        /// </summary>
        public ISelectionMarker DropSelection(int line, int column, int anchorLine, int anchorColumn, MarkerStyle style, int lifeSpan, bool hidden, bool undoable)
        {
            return DropSelection(CodeRush.Documents.ActiveTextDocument, line, column, anchorLine, anchorColumn, style, lifeSpan, hidden, undoable);
        }

        public ISelectionMarker DropSelection(int line, int column, int anchorLine, int anchorColumn, MarkerStyle style, int lifeSpan, bool hidden)
        {
            return DropSelection(CodeRush.Documents.ActiveTextDocument, line, column, anchorLine, anchorColumn, style, lifeSpan, hidden);
        }

        public ISelectionMarker DropSelection(int line, int column, int anchorLine, int anchorColumn, MarkerStyle style, int lifeSpan)
        {
            return DropSelection(CodeRush.Documents.ActiveTextDocument, line, column, anchorLine, anchorColumn, style, lifeSpan);
        }

        public ISelectionMarker DropSelection(int line, int column, int anchorLine, int anchorColumn, MarkerStyle style, bool hidden)
        {
            return DropSelection(CodeRush.Documents.ActiveTextDocument, line, column, anchorLine, anchorColumn, style, hidden);
        }

        public ISelectionMarker DropSelection(int line, int column, int anchorLine, int anchorColumn, MarkerStyle style)
        {
            return DropSelection(CodeRush.Documents.ActiveTextDocument, line, column, anchorLine, anchorColumn, style);
        }

        public ISelectionMarker DropSelection(int line, int column, int anchorLine, int anchorColumn, int lifeSpan, bool hidden)
        {
            return DropSelection(CodeRush.Documents.ActiveTextDocument, line, column, anchorLine, anchorColumn, lifeSpan, hidden);
        }

        public ISelectionMarker DropSelection(int line, int column, int anchorLine, int anchorColumn, int lifeSpan)
        {
            return DropSelection(CodeRush.Documents.ActiveTextDocument, line, column, anchorLine, anchorColumn, lifeSpan);
        }

        public ISelectionMarker DropSelection(int line, int column, int anchorLine, int anchorColumn, bool hidden)
        {
            return DropSelection(CodeRush.Documents.ActiveTextDocument, line, column, anchorLine, anchorColumn, hidden);
        }

        public ISelectionMarker DropSelection(int line, int column, int anchorLine, int anchorColumn)
        {
            return DropSelection(CodeRush.Documents.ActiveTextDocument, line, column, anchorLine, anchorColumn);
        }

        /// <summary>
        /// Point forms for the active document go straight to the line-and-column overloads, with
        /// Offset used as the column.
        /// </summary>
        public ISelectionMarker DropSelection(SourcePoint point, SourcePoint anchorPoint, MarkerStyle style, int lifeSpan, bool hidden, bool undoable)
        {
            return DropSelection(CodeRush.Documents.ActiveTextDocument, point.Line, point.Offset, anchorPoint.Line, anchorPoint.Offset, style, lifeSpan, hidden, undoable);
        }

        public ISelectionMarker DropSelection(SourcePoint point, SourcePoint anchorPoint, MarkerStyle style, int lifeSpan, bool hidden)
        {
            return DropSelection(CodeRush.Documents.ActiveTextDocument, point.Line, point.Offset, anchorPoint.Line, anchorPoint.Offset, style, lifeSpan, hidden);
        }

        public ISelectionMarker DropSelection(SourcePoint point, SourcePoint anchorPoint, MarkerStyle style, int lifeSpan)
        {
            return DropSelection(CodeRush.Documents.ActiveTextDocument, point.Line, point.Offset, anchorPoint.Line, anchorPoint.Offset, style, lifeSpan);
        }

        public ISelectionMarker DropSelection(SourcePoint point, SourcePoint anchorPoint, MarkerStyle style, bool hidden)
        {
            return DropSelection(CodeRush.Documents.ActiveTextDocument, point.Line, point.Offset, anchorPoint.Line, anchorPoint.Offset, style, hidden);
        }

        public ISelectionMarker DropSelection(SourcePoint point, SourcePoint anchorPoint, MarkerStyle style)
        {
            return DropSelection(CodeRush.Documents.ActiveTextDocument, point.Line, point.Offset, anchorPoint.Line, anchorPoint.Offset, style);
        }

        public ISelectionMarker DropSelection(SourcePoint point, SourcePoint anchorPoint, int lifeSpan, bool hidden)
        {
            return DropSelection(CodeRush.Documents.ActiveTextDocument, point.Line, point.Offset, anchorPoint.Line, anchorPoint.Offset, lifeSpan, hidden);
        }

        public ISelectionMarker DropSelection(SourcePoint point, SourcePoint anchorPoint, int lifeSpan)
        {
            return DropSelection(CodeRush.Documents.ActiveTextDocument, point.Line, point.Offset, anchorPoint.Line, anchorPoint.Offset, lifeSpan);
        }

        public ISelectionMarker DropSelection(SourcePoint point, SourcePoint anchorPoint, bool hidden)
        {
            return DropSelection(CodeRush.Documents.ActiveTextDocument, point.Line, point.Offset, anchorPoint.Line, anchorPoint.Offset, hidden);
        }

        public ISelectionMarker DropSelection(SourcePoint point, SourcePoint anchorPoint)
        {
            return DropSelection(CodeRush.Documents.ActiveTextDocument, point.Line, point.Offset, anchorPoint.Line, anchorPoint.Offset);
        }

        /// <summary>
        /// These go through the selection-based overload, which itself returns null when no
        /// document is active.
        /// </summary>
        public ISelectionMarker DropSelection(MarkerStyle style, int lifeSpan, bool hidden)
        {
            return DropSelection(CodeRush.Documents.ActiveTextDocument, style, lifeSpan, hidden);
        }

        public ISelectionMarker DropSelection(MarkerStyle style, int lifeSpan)
        {
            return DropSelection(CodeRush.Documents.ActiveTextDocument, style, lifeSpan);
        }

        public ISelectionMarker DropSelection(MarkerStyle style, bool hidden)
        {
            return DropSelection(CodeRush.Documents.ActiveTextDocument, style, hidden);
        }

        public ISelectionMarker DropSelection(MarkerStyle style)
        {
            return DropSelection(CodeRush.Documents.ActiveTextDocument, style);
        }

        public ISelectionMarker DropSelection(int lifeSpan, bool hidden)
        {
            return DropSelection(CodeRush.Documents.ActiveTextDocument, lifeSpan, hidden);
        }

        public ISelectionMarker DropSelection(int lifeSpan)
        {
            return DropSelection(CodeRush.Documents.ActiveTextDocument, lifeSpan);
        }

        public ISelectionMarker DropSelection(bool hidden)
        {
            return DropSelection(CodeRush.Documents.ActiveTextDocument, hidden);
        }

        public ISelectionMarker DropSelection()
        {
            // Marks the active document's selection, or drops a caret marker when nothing is
            // selected.
            return DropSelection(CodeRush.Documents.ActiveTextDocument);
        }
        /// <summary>
        /// Static and unvalidated, so any int, including zero or a negative value, is stored as
        /// given and shared process-wide.
        /// </summary>
        public static int TemporalMarkerLifeInSeconds
        {
            get
            {
                return _TemporalMarkerLifeInSeconds;
            }
            set
            {
                _TemporalMarkerLifeInSeconds = value;
            }
        }

        /// <summary>
        /// Forwards to the engine and does nothing if none is attached. Clear relies on this call
        /// taking the given marker away so that Top changes.
        /// </summary>
        public void Remove(IMarker marker)
        {
            if (Engine != null)
                Engine.Remove(marker);
        }

        /// <summary>
        /// Returns whatever the engine's Swap returns, or null when no engine could be obtained.
        /// </summary>
        public IMarker Swap()
        {
            if (Engine != null)
                return Engine.Swap();
            else
                return null;
        }

        /// <summary>
        /// Reads _Engine directly, so querying it never demands the service; Clear uses it as its
        /// loop condition.
        /// </summary>
        public IMarker Top
        {
            get
            {
                if (_Engine != null)
                    return _Engine.Top;
                else
                    return null;
            }
        }
        /// <summary>
        /// The bookmark calls are skipped silently when there is no engine or, for the methods that
        /// take one, when the document is null. The index name and the position go to the engine
        /// unchecked.
        /// </summary>
        public void AddBookmark(TextDocument document, int line, int column)
        {
            if (Engine == null || document == null)
                return;

            Engine.AddBookmark(document, line, column);
        }

        /// <summary>
        /// Same guard as AddBookmark, and indexName is forwarded as given, including null.
        /// </summary>
        public void ToggleBookmark(string indexName, TextDocument document, int line, int column)
        {
            if (Engine == null || document == null)
                return;

            Engine.ToggleBookmark(indexName, document, line, column);
        }

        /// <summary>
        /// Only the engine check applies here because no document is involved; the engine decides
        /// what an unknown indexName does.
        /// </summary>
        public void GotoBookmark(string indexName)
        {
            if (Engine == null)
                return;

            Engine.GotoBookmark(indexName);
        }

        /// <summary>
        /// Silently does nothing without an engine; the engine decides which bookmark counts as
        /// next.
        /// </summary>
        public void GotoNextBookmark()
        {
            if (Engine == null)
                return;

            Engine.GotoNextBookmark();
        }

        /// <summary>
        /// Mirrors GotoNextBookmark with the same engine-only guard.
        /// </summary>
        public void GotoPreviousBookmark()
        {
            if (Engine == null)
                return;

            Engine.GotoPreviousBookmark();
        }

        /// <summary>
        /// Forwards indexName unchecked; without an engine the call has no effect.
        /// </summary>
        public void RemoveBookmark(string indexName)
        {
            if (Engine == null)
                return;

            Engine.RemoveBookmark(indexName);
        }

        /// <summary>
        /// With no engine attached, the array is left untouched, and neither array nor index is
        /// examined.
        /// </summary>
        void ICollection.CopyTo(Array array, int index)
        {
            if (_Engine != null)
                _Engine.CopyTo(array, index);
        }

        /// <summary>
        /// Reports false when no engine is attached; otherwise it reports the engine's own value.
        /// </summary>
        bool ICollection.IsSynchronized
        {
            get
            {
                if (_Engine != null)
                    return _Engine.IsSynchronized;
                else
                    return false;
            }
        }

        /// <summary>
        /// Always null, whether or not an engine is attached, because the engine's SyncRoot is not
        /// forwarded.
        /// </summary>
        object ICollection.SyncRoot
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// With no engine, the result is null rather than an empty enumerator, so code that
        /// enumerates must first check for an attached engine or a null result.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            if (_Engine != null)
                return _Engine.GetEnumerator();
            else
                return null;
        }
        /// <summary>
        /// Valid indexes and out-of-range behaviour come from the engine; with no engine, every
        /// index, including a negative one, returns null.
        /// </summary>
        public IMarker this[int index]
        {
            get
            {
                if (_Engine != null)
                    return _Engine[index];
                else
                    return null;
            }
        }
    }
}
