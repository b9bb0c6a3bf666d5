/*
 * Models a namespace reference element with a plain name, an optional name expression and an
 * optional expression. The two expressions are its children: they are visited and enumerated name
 * expression first. The Set methods give each one this element as its parent. Name prefers the
 * name expression's own name over the stored string. Cloning deep-clones each expression into the
 * copy. Serialization writes the name expression and then the expression, and ReadData reads them
 * back in that order through the same setters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    internal class LiteNamespaceReference : LiteSolidElement, INamespaceReference, IElement
    {
        /// <summary>
        /// Name returns this string only when no name expression is set.
        /// </summary>
        string _Name;
        LiteElementReferenceExpression _NameExpression;
        LiteExpression _Expression;

        public LiteNamespaceReference()
        {
        }
        public LiteNamespaceReference(string name, LiteExpression expression)
        {
            _Name = name;
            SetExpression(expression);
        }
        public LiteNamespaceReference(LiteElementReferenceExpression nameExpression, LiteExpression expression)
        {
            SetNameExpression(nameExpression);
            SetExpression(expression);
        }
        protected override void Accept(IElementVisitor visitor)
        {
            if (_NameExpression != null)
                visitor.Visit(_NameExpression);
            if (_Expression != null)
                visitor.Visit(_Expression);
        }

        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_NameExpression != null)
                yield return _NameExpression;
            if (_Expression != null)
                yield return _Expression;
        }

        /// <summary>
        /// Every assignment of either expression goes through these setters, so a non-null
        /// expression always has this element as its parent; passing null simply clears the slot.
        /// </summary>
        protected void SetNameExpression(LiteElementReferenceExpression expression)
        {
            _NameExpression = expression;
            if (_NameExpression != null)
                _NameExpression.SetParent(this);
        }
        protected void SetExpression(LiteExpression expression)
        {
            _Expression = expression;
            if (_Expression != null)
                _Expression.SetParent(this);
        }
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (source is LiteNamespaceReference)
            {
                LiteNamespaceReference typedSource = (LiteNamespaceReference)source;
                _Name = typedSource._Name;
                // Each expression is cloned rather than shared and stored through its setter, so
                // the copy's parent is the new element. The as cast yields null if Clone returns
                // an unexpected type.
                if (typedSource._NameExpression != null)
                    SetNameExpression(typedSource._NameExpression.Clone(options) as LiteElementReferenceExpression);
                if (typedSource._Expression != null)
                    SetExpression(typedSource._Expression.Clone(options) as LiteExpression);
            }
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            LiteElement.Write(writer, _NameExpression);
            LiteElement.Write(writer, _Expression);
        }
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            // These are direct casts, so a stored element of another type throws
            // InvalidCastException, while a null read passes through and clears the slot.
            SetNameExpression((LiteElementReferenceExpression)LiteElement.Read(reader, FirstSourceFile));
            SetExpression((LiteExpression)LiteElement.Read(reader, FirstSourceFile));
        }


        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            // The match is by reference and checks the name expression first. A replacement of the
            // wrong type becomes null through the as cast and empties that slot.
            if (_NameExpression == oldElement)
                SetNameExpression(newElement as LiteElementReferenceExpression);
            else
                if (_Expression == oldElement)
                SetExpression(newElement as LiteExpression);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteNamespaceReference result = new LiteNamespaceReference();
            result.CloneDataFrom(this, options);
            return result;
        }

        #region INamespaceReference Members

        /// <summary>
        /// The base reference is never an alias; the property is virtual so derived elements can
        /// report otherwise.
        /// </summary>
        public virtual bool IsAlias
        {
            get { return false; }
        }

        public virtual IExpression NameExpression
        {
            get { return _NameExpression; }
        }

        public virtual IExpression Expression
        {
            get { return _Expression; }
        }

        public override string Name
        {
            get
            {
                // Example: with a name expression whose Name is "System.Text", that value is
                // returned even if _Name holds something else. Because the setter writes only
                // _Name, assigning Name has no visible effect while a name expression is present.
                if (_NameExpression != null)
                    return _NameExpression.Name;
                else
                    return _Name;
            }
            set { _Name = value; }
        }

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.NamespaceReference; }
        }

        public override int ImageIndex
        {
            get { return 53; }
        }

        #endregion
    }
}
