/*
 * Represents an extern alias directive as a leaf node in the lightweight tree, and its name is its
 * only state of its own. The name comes from the constructor or the Name setter. Clone builds an
 * empty instance and copies data in through CloneDataFrom. The class reports no children, and it
 * ignores visitors and child replacement.
 */
using System;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    internal class LiteExternAlias : LiteSolidElement, IExternAlias
    {
        private string _Name;

        public LiteExternAlias()
        {
        }

        /// <summary>
        /// The name is stored as given, and null is accepted.
        /// </summary>
        public LiteExternAlias(string name)
        {
            _Name = name;
        }

        protected override void Accept(IElementVisitor visitor)
        {
        }
        protected override System.Collections.Generic.IEnumerable<IElement> GetAllChildren()
        {
            yield break;
        }
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            // A null source returns before the base copy is tried. A source that is not an alias
            // still has its base data copied, but it leaves _Name unchanged.
            if (source == null)
            {
                return;
            }
            base.CloneDataFrom(source, options);
            LiteExternAlias alias = source as LiteExternAlias;
            if (alias == null)
            {
                return;
            }
            _Name = alias._Name;
        }
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
        }
        /// <summary>
        /// The method stays public and callable, but the attribute hides it from editor member
        /// lists.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteExternAlias clone = new LiteExternAlias();
            clone.CloneDataFrom(this, options);
            return clone;
        }

        public override string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }
        public override LanguageElementType ElementType
        {
            get
            {
                return LanguageElementType.ExternAlias;
            }
        }
        public override int ImageIndex
        {
            get
            {
                return 53;
            }
        }
    }
}
