/*
 * Describes a dependency property as a lite element built from its declaring field and a
 * separately gathered IDependencyPropertyInfo. The constructor copies every flag, name, type and
 * default value out of info once, so later changes to info are not seen here, and the getters just
 * return those copies. Children and attributes are not stored but taken from the field on each
 * request. FirstFile falls back to the owner type's file when there is no field, while both ranges
 * are fixed at empty.
 */
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.CodeRush.StructuralParser {
    partial class LiteDependencyPropertyElement : LiteElement, IDependencyPropertyElement {

        private string _Name;

        private bool _IsAttached;
        private bool _IsReadonly;
        private bool _IsPropertyKey;
        private bool _IsAnimatable;
        private bool _IsAddOwner;
        private bool _IsOverrideMetadata;
        private string _RegisteredName;
        private IExpression _RegisteredNameExpression;
        private ITypeReferenceExpression _PropertyType;
        private ITypeReferenceExpression _OwnerType;
        private IExpression _DefaultValue;
        private IBaseVariable _Field;

        /// <summary>
        /// info must not be null, because every one of its members is read. field may be null, in
        /// which case Name starts as an empty string.
        /// </summary>
        public LiteDependencyPropertyElement(IBaseVariable field, IDependencyPropertyInfo info) {
            _Field = field;
            _Name = field != null ? field.Name : string.Empty;

            _IsAttached = info.IsAttached;
            _IsReadonly = info.IsReadonly;
            _IsPropertyKey = info.IsPropertyKey;
            _IsAnimatable = info.IsAnimatable;
            _IsAddOwner = info.IsAddOwner;
            _IsOverrideMetadata = info.IsOverrideMetadata;
            _RegisteredName = info.RegisteredName;
            _RegisteredNameExpression = info.RegisteredNameExpression;
            // The interface calls the property's value type MemberType, and it is kept here in
            // _PropertyType.
            _PropertyType = info.MemberType;
            _OwnerType = info.OwnerType;
            _DefaultValue = info.DefaultValue;            
        }

        public bool IsAttached {
            get { return _IsAttached; }
        }

        public bool IsReadonly {
            get { return _IsReadonly; }
        }

        public bool IsPropertyKey {
            get { return _IsPropertyKey; }
        }

        public bool IsAnimatable {
            get { return _IsAnimatable; }
        }

        public bool IsAddOwner {
            get { return _IsAddOwner; }
        }

        public bool IsOverrideMetadata {
            get { return _IsOverrideMetadata; }
        }

        public string RegisteredName {
            get { return _RegisteredName; }
        }

        public IExpression RegisteredNameExpression {
            get { return _RegisteredNameExpression; }
        }

        public ITypeReferenceExpression MemberType {
            get { return _PropertyType; }
        }

        public ITypeReferenceExpression OwnerType {
            get { return _OwnerType; }
        }

        public IExpression DefaultValue {
            get { return _DefaultValue; }
        }

        public IBaseVariable Field {
            get { return _Field; }
        }

        /// <summary>
        /// Settable independently of the field, so after a rename Name no longer matches
        /// Field.Name.
        /// </summary>
        public override string Name {
            get {
                return _Name;
            }
            set {
                _Name = value;
            }
        }

        /// <summary>
        /// Children are the field's children, or none when there is no field.
        /// </summary>
        protected override IEnumerable<IElement> GetAllChildren() {
            return Field == null ? Enumerable.Empty<IElement>() : Field.AllChildren;            
        }

        /// <summary>
        /// Prefers the field's file, then the owner type's file, and gives null when both are
        /// missing.
        /// </summary>
        public override ISourceFile FirstFile {
            get { return _Field != null ? _Field.FirstFile : _OwnerType != null ? _OwnerType.FirstFile : null; }
        }

        /// <summary>
        /// Always empty, even when a field is present, so this element reports no text position of
        /// its own.
        /// </summary>
        public override TextRange FirstRange {
            get { return TextRange.Empty; }
        }

        public override TextRange FirstNameRange {
            get { return TextRange.Empty; }
        }

        public override LanguageElementType ElementType {
            get { return LanguageElementType.DependencyProperty; }
        }

        /// <summary>
        /// Null when there is no field or when the field does not implement IHasAttributes.
        /// </summary>
        public IAttributeElementCollection Attributes {
            get {
                IHasAttributes hasAttributes = _Field as IHasAttributes;
                return hasAttributes == null ? null : hasAttributes.Attributes;
            }
        }
    }
}
