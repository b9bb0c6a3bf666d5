/*
 * Represents one method parameter read from compiled metadata, holding a name, a type reference, a
 * direction and an optional attribute list. The type and the attributes are child elements: the
 * constructor, the Type setter, ReadData and cloning all set the type through SetType so it gets
 * this parameter as its parent, and attribute additions go through LiteElementHelper with this
 * element as owner. Visiting and child enumeration yield attributes before the type, while binary
 * serialization writes type, direction and then attributes, and ReadData must read them back in
 * that same order. Many of the boolean queries return fixed answers, so the element always reports
 * itself as a local parameter and never as a field.
 */
namespace DevExpress.CodeRush.StructuralParser
{
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using System.ComponentModel;
    using System.Runtime;
    using System.IO;
    
    
    [Serializable()]
    internal class LiteMetaDataParameterElement : LiteMetaDataElement, IParameterElement, IElement, IHasType, ILocalDeclaration, IBaseVariable, IHasAttributes, IParameterElementModifier, IElementModifier, IHasAttributesModifier {
        
        private string _Name;
        
        private ITypeReferenceExpression _Type;
        
        private ArgumentDirection _Direction;
        
        /// <summary>
        /// Stays null until an attribute is first added, so a parameter without attributes
        /// allocates no list; read paths test the field for null instead of using the creating
        /// property.
        /// </summary>
        private LiteAttributeElementCollection _AttributeList;
        
        public LiteMetaDataParameterElement() {
        }
        
        /// <summary>
        /// Going through SetType rather than assigning the field makes the type element's parent
        /// point at this parameter.
        /// </summary>
        public LiteMetaDataParameterElement(string name, ITypeReferenceExpression type) {
            this._Name = name;
            this.SetType(type);
        }
        
        /// <summary>
        /// Only non-null children are visited, attributes first and then the type, the same order
        /// GetAllChildren yields them.
        /// </summary>
        protected override void Accept(IElementVisitor visitor) {
            if ((this._AttributeList != null)) {
                LiteModelUtils.VisitNodeList(this._AttributeList, visitor);
            }
            if ((this._Type != null)) {
                visitor.Visit(this._Type);
            }
        }
        
        /// <summary>
        /// Creates the list on first use; only the add and set paths use it, so reading attributes
        /// never allocates.
        /// </summary>
        private LiteAttributeElementCollection AttributeList {
            get {
                if ((this._AttributeList == null)) {
                    this._AttributeList = new LiteAttributeElementCollection();
                }
                return this._AttributeList;
            }
        }
        
        protected override System.Collections.Generic.IEnumerable<IElement> GetAllChildren() {
            if ((this._AttributeList != null)) {
                foreach (IElement childElement in this._AttributeList) {
                    yield return childElement;
                }
            }
            if ((this._Type != null)) {
                yield return this._Type;
            }
        }
        
        /// <summary>
        /// The parent link is set only when the type implements IElementModifier; passing null just
        /// clears the field.
        /// </summary>
        protected void SetType(ITypeReferenceExpression type) {
            this._Type = type;
            IElementModifier typeElement = (this._Type as IElementModifier);
            if ((typeElement != null)) {
                typeElement.SetParent(this);
            }
        }
        
        /// <summary>
        /// A null source returns before the base copy runs, and a source of another element type
        /// gets only the base data copied. When called from Clone the target is brand new, so
        /// fields the source lacks stay null or default.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
            if ((source == null)) {
                return;
            }
            base.CloneDataFrom(source, options);
            if ((source is LiteMetaDataParameterElement)) {
                LiteMetaDataParameterElement sourceNode = ((LiteMetaDataParameterElement)(source));
                this._Name = sourceNode._Name;
                if ((sourceNode._AttributeList != null)) {
                    // The attribute list is deep cloned rather than shared, so edits to the
                    // clone's attributes do not reach the source.
                    this._AttributeList = (((NodeList)(sourceNode._AttributeList)).DeepClone(options) as LiteAttributeElementCollection);
                    this.SetParent(((NodeList)(this._AttributeList)));
                }
                if ((sourceNode._Type != null)) {
                    // The type is cloned and then reparented through SetType so the copy belongs
                    // to this element and not to the source.
                    this.SetType((((IElement)(sourceNode._Type)).Clone(options) as ITypeReferenceExpression));
                }
                this._Direction = sourceNode._Direction;
            }
        }
        
        /// <summary>
        /// A null attribute is ignored rather than added.
        /// </summary>
        public void AddAttribute(LiteMetaDataAttributeElement attr) {
            if ((attr == null)) {
                return;
            }
            LiteElementHelper.AddElement(this, this.AttributeList, attr);
        }
        
        public void AddAttributes(LiteAttributeElementCollection attributes) {
            if ((attributes == null)) {
                return;
            }
            LiteElementHelper.AddElements(this, this.AttributeList, attributes);
        }
        
        /// <summary>
        /// Clearing first makes this a replace; passing null leaves the list empty, and the list is
        /// created even if it was null before.
        /// </summary>
        public void SetAttributes(LiteAttributeElementCollection attributes) {
            this.AttributeList.Clear();
            this.AddAttributes(attributes);
        }
        
        /// <summary>
        /// The type is matched by reference first; if newElement is not an ITypeReferenceExpression
        /// the type becomes null. Otherwise the element is replaced in the attribute list only when
        /// it is found there, and an oldElement matching neither is ignored.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
            if ((this._Type == oldElement)) {
                this.SetType((newElement as ITypeReferenceExpression));
            }
            else {
                if (LiteElementHelper.Contains(this._AttributeList, oldElement)) {
                    LiteElementHelper.Replace(this._AttributeList, oldElement, newElement);
                }
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options) {
            LiteMetaDataParameterElement result = new LiteMetaDataParameterElement();
            result.CloneDataFrom(this, options);
            return result;
        }
        
        /// <summary>
        /// The field order written here must match ReadData exactly, because the stream has no
        /// field markers.
        /// </summary>
        public override void WriteData(System.IO.BinaryWriter writer) {
            base.WriteData(writer);
            LiteMetaDataElement.Write(writer, ((LiteMetaDataElement)(this._Type)));
            // Direction is written as a 32-bit integer.
            writer.Write(((int)(this._Direction)));
            LiteElement.Write(writer, this._AttributeList);
        }
        
        public override void ReadData(System.IO.BinaryReader reader) {
            base.ReadData(reader);
            // Assigning through the Type property reparents the type that was just read.
            this.Type = ((ITypeReferenceExpression)(LiteMetaDataElement.Read(reader)));
            // The 32-bit value is narrowed to a byte before the enum cast, so only its low eight
            // bits are kept: 3 stays 3, while 259 would become 3.
            this._Direction = ((ArgumentDirection)(((byte)(reader.ReadInt32()))));
            this.ReadElements(ref this._AttributeList, reader);
        }
        
        /// <summary>
        /// Each Is overload returns false when there is no type and otherwise delegates the
        /// comparison to the type reference.
        /// </summary>
        public bool Is(string fullTypeName) {
            if ((this.Type == null)) {
                return false;
            }
            return this.Type.Is(fullTypeName);
        }
        
        public bool Is(ITypeElement type) {
            if ((this.Type == null)) {
                return false;
            }
            return this.Type.Is(type);
        }
        
        public bool Is(System.Type type) {
            if ((this.Type == null)) {
                return false;
            }
            return this.Type.Is(type);
        }
        
        public bool Is(ISourceTreeResolver resolver, string fullTypeName) {
            if ((this.Type == null)) {
                return false;
            }
            return this.Type.Is(resolver, fullTypeName);
        }
        
        public override string Name {
            get {
                return this._Name;
            }
            set {
                this._Name = value;
            }
        }
        
        public ITypeReferenceExpression Type {
            get {
                return this._Type;
            }
            set {
                this.SetType(value);
            }
        }
        
        public ArgumentDirection Direction {
            get {
                return this._Direction;
            }
            set {
                this._Direction = value;
            }
        }
        
        /// <summary>
        /// Virtual so a derived element can report optionality; here a parameter is never optional.
        /// </summary>
        public virtual bool IsOptional {
            get {
                return false;
            }
        }
        
        /// <summary>
        /// Derived from Direction, so changing Direction to ParamArray is the only way this becomes
        /// true.
        /// </summary>
        public bool IsParamArray {
            get {
                return (this.Direction == ArgumentDirection.ParamArray);
            }
        }
        
        public bool IsImplicit {
            get {
                return false;
            }
        }
        
        public bool IsReturnedValue {
            get {
                return false;
            }
        }
        
        public bool IsArgList {
            get {
                return false;
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsAspxTag {
            get {
                return false;
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsRunAtServer {
            get {
                return false;
            }
        }
        
        public override LanguageElementType ElementType {
            get {
                return LanguageElementType.Parameter;
            }
        }
        
        public override int ImageIndex {
            get {
                return 66;
            }
        }
        
        /// <summary>
        /// IsLocal and IsParameter are both true for every instance, matching the ILocalDeclaration
        /// and IBaseVariable views of a parameter.
        /// </summary>
        public bool IsLocal {
            get {
                return true;
            }
        }
        
        public bool IsField {
            get {
                return false;
            }
        }
        
        public bool IsParameter {
            get {
                return true;
            }
        }
        
        public bool IsTypeDef {
            get {
                return false;
            }
        }
        
        public IExpression NameQualifier {
            get {
                return null;
            }
        }
        
        /// <summary>
        /// The getter always returns null and the setter discards the value, unless a derived class
        /// overrides them.
        /// </summary>
        public virtual IExpression DefaultValue {
            get {
                return null;
            }
            set {
            }
        }
        
        /// <summary>
        /// Returns a shared empty collection when there are no attributes, so callers never see
        /// null and nothing is allocated; the setter converts with as, so a collection of another
        /// type clears the attributes.
        /// </summary>
        public IAttributeElementCollection Attributes {
            get {
                if ((this._AttributeList == null)) {
                    return EmptyLiteElements.EmptyIAttributeElementCollection;
                }
                return this._AttributeList;
            }
            set {
                this.SetAttributes((value as LiteAttributeElementCollection));
            }
        }
        
        /// <summary>
        /// An attribute that is not a LiteMetaDataAttributeElement converts to null and is then
        /// ignored by AddAttribute's null check.
        /// </summary>
        void IHasAttributesModifier.AddAttribute(IAttributeElement attribute) {
            this.AddAttribute((attribute as LiteMetaDataAttributeElement));
        }
        
        /// <summary>
        /// Like the add path, a foreign attribute type converts to null before the helper is
        /// called.
        /// </summary>
        void IHasAttributesModifier.RemoveAttribute(IAttributeElement attribute) {
            LiteElementHelper.RemoveElement(this._AttributeList, (attribute as LiteMetaDataAttributeElement));
        }
        
        void IParameterElementModifier.SetType(ITypeReferenceExpression type) {
            this.SetType(type);
        }
        
        /// <summary>
        /// Routed through the Direction property, so IsParamArray follows the new value.
        /// </summary>
        void IParameterElementModifier.SetDirection(ArgumentDirection direction) {
            this.Direction = direction;
        }
    }
}
