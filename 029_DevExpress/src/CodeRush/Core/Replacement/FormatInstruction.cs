/*
 * Gathers source ranges to reformat, grouped by file, and keeps each range tied to edit points so
 * it follows text edits made before formatting runs. FormatRange stores start and end edit points
 * in a text buffer and rebuilds its SourceRange only when those points have moved. FileFormatting
 * holds the ranges for one buffer and formats each non-empty one when Execute runs. It formats
 * through the active text document if that document shows the same buffer, and through the buffer
 * otherwise. FileFormattingCollection merges formattings keyed by buffer path, and
 * FormatInstruction owns one collection, which it executes and then clears. ElementInstruction and
 * ElementProcessInstructionBase carry the flags and the active element for replacement
 * instructions.
 */
namespace DevExpress.CodeRush.Core.Replacement
{
    using System;
    using System.Collections.Generic;

    public class FileFormatting
    {
        #region Fields
        private List<FormatRange> _FormatRanges;
        private DevExpress.ZenmeRix.TextBuffers.ITextBuffer _Buffer;
        private StructuralParser.SourceFile _File;
        #endregion Fields

        /// <summary>
        /// Throws ArgumentException for a null or empty path. It reuses a buffer that is already
        /// loaded and opens one only if none is found. If the buffer is still null, AddFormatRange
        /// returns null and Execute does nothing.
        /// </summary>
        public FileFormatting(string path)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(path))
                throw new ArgumentException("file path should be assigned", "path");
            _FormatRanges = new List<FormatRange>();
            _Buffer = CodeRush.TextBuffers[path];
            if (_Buffer == null)
                _Buffer = CodeRush.TextBuffers.Open(path);
            // The null-conditional leaves _File null when there is no active solution.
            _File = CodeRush.Source.ActiveSolution?.FindSourceFile(path);
        }

        #region Methods
        /// <summary>
        /// Anchors the range as edit points in this file's buffer, so later edits shift it. Returns
        /// null and records nothing when there is no buffer.
        /// </summary>
        public FormatRange AddFormatRange(StructuralParser.SourceRange range)
        {
            if (_Buffer == null)
                return null;
            FormatRange formatRange = new FormatRange(_Buffer, range);
            _FormatRanges.Add(formatRange);
            return formatRange;
        }

        public void AddFormatRanges(SourceRangeCollection ranges)
        {
            if (ranges == null)
                return;
            foreach (StructuralParser.SourceRange range in ranges)
                AddFormatRange(range);
        }

        /// <summary>
        /// Re-anchors each range in this buffer from its current Range value. This creates new
        /// FormatRange objects instead of sharing the given ones.
        /// </summary>
        public void AddFormatRanges(IEnumerable<FormatRange> ranges)
        {
            if (ranges == null)
                return;
            foreach (FormatRange range in ranges)
                AddFormatRange(range.Range);
        }

        /// <summary>
        /// Does nothing without a buffer or ranges. The ranges are formatted in the order they were
        /// added.
        /// </summary>
        public void Execute()
        {
            if (_Buffer == null || _FormatRanges == null || _FormatRanges.Count == 0)
                return;
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            // The active document is used only when its full name matches this buffer's name
            // exactly. For any other file the buffer is formatted directly.
            if (document != null)
            {
                if (String.Compare(((DevExpress.ZenmeRix.TextBuffers.ITextBuffer)document).FullName, _Buffer.FullName) != 0)
                    document = null;                    
            }

            for (int i = 0; i < _FormatRanges.Count; i++)
            {
                FormatRange range = _FormatRanges[i];
                if (range == null)
                    continue;
                // Empty ranges are skipped rather than passed to Format.
                if (range.Range.IsEmpty)
                    continue;
                if (document == null)
                    _Buffer.Format(range.Range);
                else
                    document.Format(range.Range, true);
            }
        }
        #endregion Methods

        #region Properties

        /// <summary>
        /// Serves as the dictionary key in FileFormattingCollection. Every formatting without a
        /// buffer reports the same String.Empty path.
        /// </summary>
        public string Path
        {
            get
            {
                if (_Buffer == null)
                    return String.Empty;
                return _Buffer.FullName;
            }
        }

        /// <summary>
        /// Exposes the live list, so ranges added later appear to callers who are already holding
        /// it.
        /// </summary>
        public IEnumerable<FormatRange> FormatRanges { get { return _FormatRanges; } }
        #endregion Properties
    }

    public class FileFormattingCollection
    {
        #region Fields
        /// <summary>
        /// Keyed by the buffer's FullName, not the path passed in. Two spellings that resolve to
        /// one buffer therefore merge into one entry.
        /// </summary>
        private Dictionary<string, FileFormatting> _Formattings;
        #endregion Fields
        public FileFormattingCollection()
        {
            _Formattings = new Dictionary<string, FileFormatting>();
        }

        #region Methods
        /// <summary>
        /// Merges formattings by path. If A for "x.cs" holds 2 ranges and B for "x.cs" holds 1,
        /// adding B copies its range into A, so A has 3 and B is not stored. Adding A again does
        /// nothing, which prevents its ranges from being duplicated.
        /// </summary>
        public void Add(FileFormatting formatting)
        {
            if (formatting == null)
                return;
            FileFormatting existing = this[formatting.Path];
            if (existing != null)
            {
                if (existing != formatting)
                    existing.AddFormatRanges(formatting.FormatRanges);
                return;
            }
            _Formattings.Add(formatting.Path, formatting);
        }

        /// <summary>
        /// Returns null for an empty path or an empty range. When the path already has a
        /// formatting, the range is copied into the existing one as a new FormatRange, so the
        /// returned object is not the one kept in the collection.
        /// </summary>
        public FormatRange Add(string path, StructuralParser.SourceRange range)
        {
            if (String.IsNullOrEmpty(path) || range.IsEmpty)
                return null;
            FileFormatting formatting = new FileFormatting(path);
            FormatRange formatRange = formatting.AddFormatRange(range);
            Add(formatting);
            return formatRange;
        }

        /// <summary>
        /// Merges every file of the other collection through Add(FileFormatting), so shared paths
        /// combine their ranges.
        /// </summary>
        public void Add(FileFormattingCollection formatting)
        {
            if (formatting == null)
                return;
            foreach (string name in formatting.Files)
            {
                FileFormatting file = formatting[name];
                Add(file);
            }
        }

        /// <summary>
        /// Looks the path up through the indexer, so a null path throws like TryGetValue does.
        /// </summary>
        bool Contains(string path)
        {
            return (this[path] != null);
        }

        public void Clear()
        {
            _Formattings.Clear();
        }

        public void Execute()
        {
            if (_Formattings == null)
                return;
            // Iterating a snapshot keeps the loop valid even if the dictionary changes while the
            // files are being formatted.
            List<FileFormatting> valueList = new List<FileFormatting>(_Formattings.Values);
            foreach (FileFormatting formatting in valueList)
                formatting.Execute();
        }
        #endregion Methods

        #region Properties
        public IEnumerable<string> Files { get { return _Formattings.Keys; } }
        /// <summary>
        /// Returns null for an unknown path. A null path throws ArgumentNullException from
        /// TryGetValue.
        /// </summary>
        public FileFormatting this[string path]
        {
            get
            {
                FileFormatting value = null;
                if (_Formattings.TryGetValue(path, out value))
                    return value;
                return null;
            }
        }
        #endregion Properties
    }

    public class FormatRange
    {
        #region Fields
        /// <summary>
        /// Starts as Empty and acts as a cache that ValidateRange compares against the edit points.
        /// The constructor never sets it, so the first read usually rebuilds it.
        /// </summary>
        StructuralParser.SourceRange _Range = StructuralParser.SourceRange.Empty;
        private DevExpress.ZenmeRix.TextBuffers.ITextEditPoint _Start;
        private DevExpress.ZenmeRix.TextBuffers.ITextEditPoint _End;
        #endregion Fields

        public FormatRange(DevExpress.ZenmeRix.TextBuffers.ITextBuffer buffer, StructuralParser.SourceRange range)
        {
            // The start and end points get opposite pushable settings, so text inserted exactly at
            // a boundary moves each one differently.
            _Start = buffer.NewEditPoint(range.Start.Line, range.Start.Offset);
            _Start.IsPushable = false;
            _End = buffer.NewEditPoint(range.End.Line, range.End.Offset);
            _End.IsPushable = true;
        }

        /// <summary>
        /// Rebuilds the cached range only when a line or offset differs. For example, a range at
        /// (3,1)-(5,10) becomes (4,1)-(6,10) after a line is inserted above it, and the next read
        /// of Range builds a new SourceRange from the moved points.
        /// </summary>
        void ValidateRange()
        {
            if (_Range.Start.Line != _Start.Line || _Range.Start.Offset != _Start.Offset ||
              _Range.End.Line != _End.Line || _Range.End.Offset != _End.Offset)
                _Range = new StructuralParser.SourceRange(_Start.SourcePoint, _End.SourcePoint);
        }
        #region Properties
        public StructuralParser.SourceRange Range
        {
            get
            {
                ValidateRange();
                return _Range;
            }
        }
        #endregion Properties
    }

    public abstract class ElementInstruction : IElementInstruction
    {
        #region Fields
        private bool _ProcessReferences;
        private bool _ProcessInterfaceQualifiers;
        private StructuralParser.IElement _ActiveElement;
        #endregion Fields

        public ElementInstruction()
            : this(false)
        {
        }

        public ElementInstruction(bool processInterfaceQualifiers)
            : this(processInterfaceQualifiers, false)
        {
        }

        public ElementInstruction(bool processInterfaceQualifiers, bool processReferences)
        {
            _ProcessInterfaceQualifiers = processInterfaceQualifiers;
            _ProcessReferences = processReferences;
        }

        #region Methods
        /// <summary>
        /// Returns false for null. It returns true for the four reference or type kinds listed, and
        /// for any method call expression, method call statement or object creation.
        /// </summary>
        protected virtual bool IsValidMethodReference(StructuralParser.IElement element)
        {
            if (element == null)
                return false;
            StructuralParser.LanguageElementType type = element.ElementType;
            switch (type)
            {
                case StructuralParser.LanguageElementType.MethodReference:
                case StructuralParser.LanguageElementType.ObjectType:
                case StructuralParser.LanguageElementType.FunctionType:
                case StructuralParser.LanguageElementType.PropertyReference:
                    return true;
            }
            // the reference search hands the call itself (a constructor's: the object creation), whose arguments the instructions rewrite
            return element is StructuralParser.IMethodCallExpression || element is StructuralParser.IMethodCallStatement || element is StructuralParser.IObjectCreationExpression;
        }

        /// <summary>
        /// Two elements count as the same when their first files have identical full names and
        /// their first name ranges are equal. It returns false for null or before SetActiveElement
        /// has been called.
        /// </summary>
        protected bool IsActiveElement(StructuralParser.IElement element)
        {
            if (element == null || _ActiveElement == null)
                return false;
            return String.Compare(_ActiveElement.FirstFile.FullName, element.FirstFile.FullName) == 0 && _ActiveElement.FirstNameRange == element.FirstNameRange;
        }

        internal void SetActiveElement(StructuralParser.IElement element)
        {
            _ActiveElement = element;
        }
        #endregion Methods

        #region Properties
        public bool ProcessReferences { get { return _ProcessReferences; } set { _ProcessReferences = value; } }
        public bool ProcessInterfaceQualifiers { get { return _ProcessInterfaceQualifiers; } set { _ProcessInterfaceQualifiers = value; } }
        #endregion Properties
    }

    public abstract class ElementProcessInstructionBase : ElementInstruction, IElementProcessInstruction
    {
        #region Fields
        private bool _ForPreview;
        #endregion Fields
        
        /// <summary>
        /// Subclasses record their edits for one target of the declaration into replacements. The
        /// resolver is passed along to support that.
        /// </summary>
        public abstract void CollectChangesForTarget(StructuralParser.SourceTreeResolver resolver, ReplacementsInfo replacements, StructuralParser.IElement declaration, StructuralParser.IElement target);

        public ElementProcessInstructionBase()
            : this(false)
        {
        }

        public ElementProcessInstructionBase(bool forPreview)
            : this(forPreview, false)
        {
        }

        /// <summary>
        /// Reference processing defaults to true here, while ElementInstruction's defaults are
        /// false. For example, new ElementProcessInstructionBase() ends up with forPreview false,
        /// interface qualifiers false and references true.
        /// </summary>
        public ElementProcessInstructionBase(bool forPreview, bool processInterfaceQualifiers)
            : this(forPreview, processInterfaceQualifiers, true)
        {
        }

        public ElementProcessInstructionBase(bool forPreview, bool processInterfaceQualifiers, bool processReferences)
            : base(processInterfaceQualifiers, processReferences)
        {
            _ForPreview = forPreview;
        }

        #region Properties
        public bool ForPreview { get { return _ForPreview; } set { _ForPreview = value; } }
        #endregion Properties
    }

    public abstract class FormatInstruction : ElementProcessInstructionBase
    {
        public FormatInstruction()
            : this(false)
        {
        }

        public FormatInstruction(bool forPreview)
            : this(forPreview, false)
        {
        }

        public FormatInstruction(bool forPreview, bool processInterfaceQualifiers)
            : this(forPreview, processInterfaceQualifiers, true)
        {
        }

        /// <summary>
        /// Each instruction owns its own collection. Ranges from every file it touches gather here
        /// until Execute runs.
        /// </summary>
        FileFormattingCollection _FormatRanges = new FileFormattingCollection();

        public FormatInstruction(bool forPreview, bool processInterfaceQualifiers, bool processReferences) : base(forPreview, processInterfaceQualifiers, processReferences)
        {
        }

        #region Methods
        /// <summary>
        /// Clearing after formatting means a second call formats nothing. Ranges added afterwards
        /// are kept for the next call.
        /// </summary>
        internal void Execute()
        {
            _FormatRanges.Execute();
            _FormatRanges.Clear();
        }

        /// <summary>
        /// Drops the FormatRange that Add returns. A null or empty path or an empty range is
        /// ignored.
        /// </summary>
        public void AddFormatRange(string path, StructuralParser.SourceRange range)
        {
            _FormatRanges.Add(path, range);
        }
        #endregion Methods

        #region Properties
        public FileFormattingCollection FormatRanges { get { return _FormatRanges; } }
        #endregion Properties
    }
}
