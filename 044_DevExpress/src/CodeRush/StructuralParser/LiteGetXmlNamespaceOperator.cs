/*
 * Lightweight method-call node standing for the XML namespace operator. It reports its own element
 * type and resolves through the resolver overload for IGetXmlNamespaceOperator; cloning and binary
 * data are left entirely to the base.
 */
using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser
{

    [Serializable]
    class LiteGetXmlNamespaceOperator : LiteMethodCallExpression, IGetXmlNamespaceOperator
    {
        public LiteGetXmlNamespaceOperator() : base() { }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options) {
            LiteGetXmlNamespaceOperator result = new LiteGetXmlNamespaceOperator();
            result.CloneDataFrom(this, options);
            return result;
        }

        public override IElement Resolve(ISourceTreeResolver resolver)
        {
            if (resolver == null)
                return null;
            // The cast selects the resolver's IGetXmlNamespaceOperator overload; without a
            // resolver the result is null.
            return resolver.Resolve((IGetXmlNamespaceOperator)this);
        }

        public override void WriteData(System.IO.BinaryWriter writer) {
            base.WriteData(writer);
        }

        public override void ReadData(System.IO.BinaryReader reader) {
            base.ReadData(reader);
        }

        public override DevExpress.CodeRush.StructuralParser.LanguageElementType ElementType
        {
            get{ return LanguageElementType.GetXmlNamespaceOperator; }
        }
    }


}
