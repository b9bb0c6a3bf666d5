
/*
 * Describes a routed event as a lite element built from its declaring field and an
 * IRoutedEventInfo. The constructor copies the registered name, its expression, the event type and
 * the owner type from info once. The file, the ranges and the attributes are read from the field
 * on each request. They fall back to null or empty when there is no field.
 */
namespace DevExpress.CodeRush.StructuralParser {
    partial class LiteRoutedEventElement : LiteElement, IRoutedEventElement {

        private IBaseVariable _Field;
        private string _Name;
        private string _RegisteredName;
        private IExpression _RegisteredNameExpression;
        private ITypeReferenceExpression _EventType;
        private ITypeReferenceExpression _OwnerType;

        /// <summary>
        /// info must be non-null, because its members are read directly. A null field gives an
        /// empty Name.
        /// </summary>
        public LiteRoutedEventElement(IBaseVariable field, IRoutedEventInfo info) {
            _Field = field;
            _Name = field != null ? field.Name : string.Empty;
            _RegisteredName = info.RegisteredName;
            _RegisteredNameExpression = info.RegisteredNameExpression;
            _EventType = info.MemberType;
            _OwnerType = info.OwnerType;
        }

        public string RegisteredName {
            get { return _RegisteredName; }
        }

        public IExpression RegisteredNameExpression {
            get { return _RegisteredNameExpression; }
        }

        public ITypeReferenceExpression OwnerType {
            get { return _OwnerType; }
        }

        public ITypeReferenceExpression MemberType {
            get { return _EventType; }
        }

        public IBaseVariable Field {
            get { return _Field; }
        }

        /// <summary>
        /// Can be reassigned apart from the field, so it may drift from Field.Name.
        /// </summary>
        public override string Name {
            get {
                return _Name;
            }
            set {
                _Name = value;
            }
        }

        public override ISourceFile FirstFile {
            get { return _Field == null ? null : _Field.FirstFile; }
        }

        /// <summary>
        /// The position comes from the field when there is one, so navigation lands on the field
        /// declaration.
        /// </summary>
        public override TextRange FirstRange {
            get { return _Field == null ? TextRange.Empty : _Field.FirstRange; }
        }

        public override TextRange FirstNameRange {
            get { return _Field == null ? TextRange.Empty : _Field.FirstNameRange; }
        }

        public override LanguageElementType ElementType {
            get { return LanguageElementType.RoutedEvent; }
        }

        /// <summary>
        /// Null unless the field exists and implements IHasAttributes.
        /// </summary>
        public IAttributeElementCollection Attributes {
            get {
                IHasAttributes hasAttributes = _Field as IHasAttributes;
                return hasAttributes == null ? null : hasAttributes.Attributes;
            }
        }
    }
}
