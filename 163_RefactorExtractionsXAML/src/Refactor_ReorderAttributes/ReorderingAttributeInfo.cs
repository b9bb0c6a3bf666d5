/*
 * Tracks one attribute of the tag being reordered through a TextReference in the worker's buffer,
 * so its text and range follow edits. Reorder swaps this attribute's text and name with those of
 * the entry at the previous index. It records both sides' old text, range and name for the
 * animation. Index never changes, so a position stays fixed while attribute text moves between
 * positions.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using System;

namespace Refactor_ReorderAttributes
{
    /// <summary>
    /// Represents a HTML attribute that is contained
    /// within the HTML start tag being processed.
    /// </summary>
    public class ReorderingAttributeInfo : ICloneable
    {
        #region Data
        private int _Index;
        private string _AttributeName;
        private string _PreviousName;
        private string _PreviousText;
        private SourceRange _PreviousRange;
        private TextReference _Reference;
        private ReorderWorker _Worker;
        #endregion

        #region Constructors
        public ReorderingAttributeInfo(ReorderWorker worker, int index, HtmlAttribute attribute)
        {
            _Worker = worker;
            _Index = index;
            // The reference covers the attribute range converted into the buffer's coordinates
            // relative to the worker's Origin.
            _Reference = _Worker.Buffer.CreateReference(attribute.Range.ExtractFromDocument(_Worker.Origin));
            _AttributeName = string.Copy(attribute.Name);
        }

        /// <summary>
        /// Copies the index, name and a cloned reference; the Previous fields are not copied and
        /// stay at their defaults.
        /// </summary>
        private ReorderingAttributeInfo(ReorderingAttributeInfo attribute)
        {
            _Worker = attribute._Worker;
            _Index = attribute._Index;
            _Reference = attribute._Reference.Clone();
            _AttributeName = string.Copy(attribute._AttributeName);
        }
        #endregion

        #region Reorder
        /// <summary>
        /// Swaps the order of the current attribute and
        /// the previous attribute.
        /// </summary>
        public void Reorder()
        {
            // The first attribute has no predecessor, so nothing happens.
            if (PreviousAttribute == null)
                return;
            // Snapshots both sides before writing. For a="1" b="2", Reorder on index 1 writes
            // a="1" into index 1 and b="2" into index 0, and swaps their names.
            _PreviousText = string.Copy(Text);
            _PreviousRange = Range;
            _PreviousName = string.Copy(this._AttributeName);
            PreviousAttribute._PreviousName = string.Copy(PreviousAttribute._AttributeName);
            PreviousAttribute._PreviousText = string.Copy(PreviousAttribute.Text);
            PreviousAttribute._PreviousRange = PreviousAttribute.Range;
            this._AttributeName = PreviousAttribute._AttributeName;
            PreviousAttribute._AttributeName = this._PreviousName;

            // Both writes use the snapshots, so the second write is not affected by the first.
            _Worker.Buffer.SetText(_Reference, PreviousAttribute.PreviousText);
            _Worker.Buffer.SetText(PreviousAttribute._Reference, this.PreviousText);
        }
        #endregion

        #region ICloneable
        public object Clone()
        {
            return new ReorderingAttributeInfo(this);
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The zero based index with which this ReorderingAttributeInfo is associated
        /// </summary>
        public int Index { get { return _Index; } }

        public string AttributeName { get { return _AttributeName; } }

        public ReorderingAttributeInfo PreviousAttribute
        {
            get
            {
                // Index 0 has no predecessor; other entries look up the worker's list at Index -
                // 1.
                if (_Index == 0)
                    return null;
                else
                    return _Worker.ReorderingAttributeInfos[_Index - 1];
            }
        }

        public SourceRange PreviousRange { get { return _PreviousRange; } }

        public string PreviousText { get { return _PreviousText; } }

        public string Text { get { return _Reference.Text; } }

        /// <summary>
        /// Converts the buffer range back to document coordinates on every call, so it reflects
        /// edits made so far.
        /// </summary>
        public SourceRange Range { get { return _Reference.Range.RestoreToDocument(_Worker.Origin); } }
        #endregion
    }
}
