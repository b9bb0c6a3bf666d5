/*
 * Adds a namespace name string to a namespace reference and hands the prefix to the base as its
 * plain name. Clone, CloneDataFrom, WriteData and ReadData each run the base logic first and then
 * handle the extra string. In the stream, the namespace name therefore comes after all base data.
 * The element reports the XmlNamespaceReference kind, and everything else comes from the base.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    internal class LiteXmlNamespaceReference : LiteNamespaceReference, IXmlNamespaceReference, INamespaceReference, IElement
    {
        /// <summary>
        /// The field starts as an empty string, so a default-constructed instance can be written;
        /// BinaryWriter.Write(string) throws on null.
        /// </summary>
        string _NamespaceName = string.Empty;

        public LiteXmlNamespaceReference()
        {
        }
        /// <summary>
        /// The prefix becomes the base Name, and the namespace name is kept separately.
        /// </summary>
        public LiteXmlNamespaceReference(string prefixName, string namespaceName, LiteExpression expression)
            : base(prefixName, expression)
        {
            _NamespaceName = namespaceName;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteXmlNamespaceReference result = new LiteXmlNamespaceReference();
            result.CloneDataFrom(this, options);
            return result;
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (source is LiteXmlNamespaceReference)
            {
                LiteXmlNamespaceReference typedSource = (LiteXmlNamespaceReference)source;
                _NamespaceName = typedSource._NamespaceName;
            }
        }

        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            // The extra string is appended after the base fields, and ReadData reads it last to
            // match.
            writer.Write(_NamespaceName);
        }
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            _NamespaceName = reader.ReadString();
        }
        #region IXmlNamespaceReference Members

        public string NamespaceName
        {
            get { return _NamespaceName; }
            set { _NamespaceName = value; }
        }

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.XmlNamespaceReference; }
        }
        #endregion
    }
}
