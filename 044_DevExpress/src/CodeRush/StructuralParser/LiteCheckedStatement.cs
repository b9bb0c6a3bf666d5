/*
 * A checked statement built on LiteFakeStatement, adding only its element type and image index.
 */
using System;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    internal class LiteCheckedStatement : LiteFakeStatement, ICheckedStatement
    {
        public override LanguageElementType ElementType { get { return LanguageElementType.CheckedStatement; } }
        public override int ImageIndex { get { return 0; } }
    }
}
