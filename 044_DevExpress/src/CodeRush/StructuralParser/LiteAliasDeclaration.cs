/*
 * Models an alias declaration as a leaf element that holds an alias name and an expression. It
 * reports no children and visits nothing. Cloning copies the name and reuses the same expression
 * object. Serialization writes the base data, then the name, then the expression, and ReadData
 * reads them back in that order. It reports itself as a NamespaceReference element, and both Name
 * and AliasName return the alias name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    internal class LiteAliasDeclaration : LiteSolidElement, IAliasDeclaration, IElement
    {
        string _AliasName;
        IExpression _Expression;

        /// <summary>
        /// Clone uses this constructor: it starts with an empty name and a null expression, and
        /// CloneDataFrom then overwrites both.
        /// </summary>
        protected LiteAliasDeclaration(): this(string.Empty, null)
        {
        }
        public LiteAliasDeclaration(string name, LiteExpression expression)
        {
            _AliasName = name;
            _Expression = expression;
        }
        protected override void Accept(IElementVisitor visitor)
        {
        }

        protected override IEnumerable<IElement> GetAllChildren()
        {
            // The expression is not yielded, so callers walking GetAllChildren never reach it from
            // this element.
            yield break;
        }


        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
        }
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (source is LiteAliasDeclaration)
            {
                LiteAliasDeclaration typedSource = (LiteAliasDeclaration)source;
                _AliasName = typedSource._AliasName;
                // The source's expression object is assigned directly, so the clone and the source
                // point at the same expression instance.
                _Expression = typedSource._Expression;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteAliasDeclaration result = new LiteAliasDeclaration();
            result.CloneDataFrom(this, options);
            return result;
        }

        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            // This field order is the stream format: the name string first, then the expression;
            // ReadData must consume them in the same order.
            writer.Write(_AliasName);
            LiteElement.Write(writer, _Expression as LiteExpression);
        }
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            _AliasName = reader.ReadString();
            // The as cast turns any stored element that is not a LiteExpression into null instead
            // of throwing.
            _Expression = LiteElement.Read(reader, FirstSourceFile) as LiteExpression;
        }
        public override LanguageElementType ElementType
        {
            // An alias reports the NamespaceReference kind; there is no separate alias kind here.
            get { return LanguageElementType.NamespaceReference; }
        }

        public override int ImageIndex
        {
            get { return 6; }
        }
        #region IAliasDeclaration Members

        public string AliasName
        {
            get { return _AliasName; }
        }
        public override string Name
        {
            get { return _AliasName; }
        }
        public IExpression Expression
        {
            get { return _Expression; }
        }

        #endregion
    }
}
