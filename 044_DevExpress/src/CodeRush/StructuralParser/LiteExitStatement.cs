/*
 * Represents an exit statement as a leaf node in the lightweight syntax tree, adding one value,
 * its ExitKind, to what LiteFlowBreakStatement holds. It reports no children, and visiting or
 * replacing a child does nothing. Clone creates an empty instance and fills it through
 * CloneDataFrom. WriteData stores the kind as a 32-bit integer right after the base data, and
 * ReadData reads it back in that same order.
 */
using System;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    internal class LiteExitStatement : LiteFlowBreakStatement, IExitStatement
    {
        /// <summary>
        /// Holds the enum's zero value until it is set, cloned or read from a stream.
        /// </summary>
        private ExitKind _ExitKind;

        protected override void Accept(IElementVisitor visitor)
        {
        }
        protected override System.Collections.Generic.IEnumerable<IElement> GetAllChildren()
        {
            yield break;
        }
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
        }
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            base.CloneDataFrom(source, options);
            // A source of another element type still gets its base data copied, but this node
            // keeps its current _ExitKind.
            LiteExitStatement statement = source as LiteExitStatement;
            if (statement == null)
            {
                return;
            }
            _ExitKind = statement._ExitKind;
        }
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteExitStatement clone = new LiteExitStatement();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        public override void ReadData(System.IO.BinaryReader reader)
        {
            base.ReadData(reader);
            // This must come after base.ReadData to match the order WriteData uses. The integer is
            // cast without a range check, so any stored number becomes an ExitKind value.
            _ExitKind = (ExitKind)reader.ReadInt32();
        }
        public override void WriteData(System.IO.BinaryWriter writer)
        {
            base.WriteData(writer);
            writer.Write((int)_ExitKind);
        }

        public override LanguageElementType ElementType
        {
            get
            {
                return LanguageElementType.Exit;
            }
        }
        public override int ImageIndex
        {
            get
            {
                return 22;
            }
        }
        public ExitKind ExitKind
        {
            get
            {
                return _ExitKind;
            }
            set
            {
                _ExitKind = value;
            }
        }
        public LiteExitStatement()
        {
        }
    }
}
