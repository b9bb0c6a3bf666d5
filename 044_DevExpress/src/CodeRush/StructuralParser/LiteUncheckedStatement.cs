/*
 * An unchecked statement built on LiteFakeStatement, adding only its element type and image index.
 */
using System;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    internal class LiteUncheckedStatement : LiteFakeStatement, IUncheckedStatement
    {
        public override LanguageElementType ElementType { get { return LanguageElementType.UncheckedStatement; } }
        public override int ImageIndex { get { return 0; } }
    }
}
