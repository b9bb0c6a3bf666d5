/*
 * Extends the lite type parameter element with one activated type reference, set only through
 * SetActivatedType so the reference gets this element as parent. Clone makes an empty instance,
 * and CloneDataFrom fills it with base data and a deep copy of the reference. Serialized data is
 * base data, then the reference's source file, then the reference.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    internal class LiteActivatedTypeParameterElement : LiteTypeParameterElement
    {
        /// <summary>
        /// Null when no type was given or copied. ActivatedType exposes it as the interface type.
        /// </summary>
        private LiteTypeReferenceExpression _ActivatedType;

        public LiteActivatedTypeParameterElement()
            : base()
        {

        }

        public LiteActivatedTypeParameterElement(string name, LiteTypeReferenceExpression type)
            : base(name)
        {
            this.SetActivatedType(type);
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null) return;
            base.CloneDataFrom(source, options);
            // Other source classes pass only their base data.
            if (!(source is LiteActivatedTypeParameterElement))
                return;
            LiteActivatedTypeParameterElement sourceElement = (LiteActivatedTypeParameterElement)source;
            // Cloned with the same options rather than shared. A null source value leaves this
            // field unchanged.
            if (sourceElement._ActivatedType != null)
                this.SetActivatedType(sourceElement._ActivatedType.Clone(options) as LiteTypeReferenceExpression);
        }

        public void SetActivatedType(LiteTypeReferenceExpression type)
        {
            _ActivatedType = type;
            if (_ActivatedType != null)
                _ActivatedType.SetParent(this);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteActivatedTypeParameterElement clone = new LiteActivatedTypeParameterElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        public override void WriteData(System.IO.BinaryWriter writer)
        {
            base.WriteData(writer);
            // The file goes first so ReadData can hand it to LiteElement.Read. Null is written
            // when no type is held.
            if (_ActivatedType != null)
                this.WriteFile(writer, _ActivatedType.FirstSourceFile);
            else
                this.WriteFile(writer, null);
            LiteElement.Write(writer, _ActivatedType);
        }

        public override void ReadData(System.IO.BinaryReader reader)
        {
            base.ReadData(reader);
            // Reads must follow WriteData's order exactly, or later fields are misread.
            SourceFile sourceFile = this.ReadFile(reader) as SourceFile;
            this.SetActivatedType((LiteTypeReferenceExpression)LiteElement.Read(reader, sourceFile));
        }

        public override ITypeReferenceExpression ActivatedType
        {
            get
            {
                return _ActivatedType;
            }
        }
    }
}
