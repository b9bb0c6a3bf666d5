/*
 * An unsafe statement built on LiteFakeStatement, adding only its element type and image index.
 */
using System;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    internal class LiteUnsafeStatement : LiteFakeStatement, IUnsafeStatement
    {
        public override LanguageElementType ElementType { get { return LanguageElementType.UnsafeStatement; } }
        public override int ImageIndex { get { return 0; } }
    }
}
