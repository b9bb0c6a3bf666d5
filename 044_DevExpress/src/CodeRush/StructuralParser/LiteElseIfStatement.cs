/*
 * Represents an else-if branch by reusing the if statement's condition, children, visiting, data
 * cloning and serialization unchanged. It overrides only its element type, image index, clone type
 * and CompletesPrevious. Its ReadData and WriteData only call the base, so its stored form is the
 * same as an if statement's.
 */
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
    [System.Serializable]
    class LiteElseIfStatement : LiteIfStatement, IElseIfStatement
    {
        public LiteElseIfStatement()
            : base()
        {
        }
        public LiteElseIfStatement(LiteExpression condition)
            : base(condition)
        {
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            // Creates an else-if rather than an if, so the clone keeps this element type while the
            // base copies the condition and children.
            var clone = new LiteElseIfStatement();
            clone.CloneDataFrom(this, options);
            return clone;
        }

        #region Save/Restore
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
        }
        #endregion

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.ElseIfStatement; }
        }
        public override int ImageIndex
        {
            get { return 25; }
        }
        public override bool CompletesPrevious
        {
            get
            {
                // Always true; the if statement this derives from does not override
                // CompletesPrevious.
                return true;
            }
        }
    }
}
