/*
 * Defines lightweight syntax-tree nodes for a parenthesized expression, a pointer or reference
 * type reference, a primitive literal, a string literal and a qualified element reference. Each
 * node holds its child nodes through a protected setter that also makes the node the child's
 * parent, and the constructors, cloning, ReplaceChild and ReadData all assign children through
 * that setter. Clone builds an empty instance and fills it with CloneDataFrom, which copies the
 * base data first and then deep-clones the children. WriteData and ReadData must stay mirror
 * images: the base data comes first, then the fields in the same order. The primitive value format
 * is shared through the static WriteValue and ReadValue pair.
 */
namespace DevExpress.CodeRush.StructuralParser {
	using DevExpress.CodeRush.StructuralParser;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.IO;
	using System.Security.Permissions;
	[Serializable()]
	internal class LiteParenthesizedExpression : LiteExpression, IParenthesizedExpression, IExpression, IElement {
		/// <summary>
		/// The single child. It may be null, and then Accept, GetAllChildren and WriteData have no
		/// inner expression to visit, yield or write.
		/// </summary>
		private LiteExpression _Expression;
		public LiteParenthesizedExpression() {
		}
		public LiteParenthesizedExpression(LiteExpression expression) {
			this.SetExpression(expression);
		}
		/// <summary>
		/// Unlike the other nodes here, base.Accept is not called, so the visitor sees only the
		/// inner expression.
		/// </summary>
		protected override void Accept(IElementVisitor visitor) {
			if ((this._Expression != null)) {
				visitor.Visit(((IElement)(this._Expression)));
			}
		}
		protected override System.Collections.Generic.IEnumerable<IElement> GetAllChildren() {
			if ((this._Expression != null)) {
				yield return this._Expression;
			}
		}
		/// <summary>
		/// A null argument clears the child without error. A non-null child gets this node as its
		/// parent, so walking up from the inner expression reaches the parentheses.
		/// </summary>
		protected void SetExpression(LiteExpression expression) {
			this._Expression = expression;
			if ((this._Expression == null)) {
				return;
			}
			this._Expression.SetParent(this);
		}
		/// <summary>
		/// Base data is copied first, then the inner expression is deep-cloned with the same
		/// options. A source of another type contributes only its base data.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if ((source == null)) {
				return;
			}
			base.CloneDataFrom(source, options);
			if ((source is LiteParenthesizedExpression)) {
				LiteParenthesizedExpression sourceExpression = ((LiteParenthesizedExpression)(source));
				if ((sourceExpression._Expression != null)) {
					this.SetExpression((sourceExpression._Expression.Clone(options) as LiteExpression));
				}
			}
		}
		/// <summary>
		/// Only the current child can be replaced. A newElement that is not a LiteExpression
		/// becomes null through the as cast and so clears the child.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if ((this._Expression == oldElement)) {
				this.SetExpression((newElement as LiteExpression));
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			// Because of the parameterless constructor and CloneDataFrom, the copy gets new child
			// instances whose parent is the copy, not the original.
			LiteParenthesizedExpression result = new LiteParenthesizedExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// A null resolver yields null. Otherwise the cast selects the resolver's
		/// IParenthesizedExpression overload.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if ((resolver == null)) {
				return null;
			}
			return resolver.Resolve(((IParenthesizedExpression)(this)));
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			// The child follows the base data, and ReadData reads in that same order.
			LiteElement.Write(writer, _Expression);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			// The child read back goes through SetExpression, so its parent link is restored.
			this.SetExpression(((LiteExpression)(LiteElement.Read(reader, FirstSourceFile))));
		}
		public override LanguageElementType ElementType {
			get {
				return LanguageElementType.ParenthesizedExpression;
			}
		}
		public override int ImageIndex {
			get {
				return 18;
			}
		}
		public IExpression Expression {
			get {
				return this._Expression;
			}
		}
	}
	[Serializable()]
	internal class LitePointerTypeReferenceExpression : LiteTypeReferenceExpression {
		/// <summary>
		/// The wrapped type. SetBaseType rejects null, so this is null only on an instance built
		/// with the parameterless constructor that has not yet been filled.
		/// </summary>
		private LiteTypeReferenceExpression _BaseType;
		private TypeReferenceType _Type;
		private bool _IsConst;
		private bool _IsVolatile;
		private bool _IsManaged;
		public LitePointerTypeReferenceExpression() {
		}
		public LitePointerTypeReferenceExpression(LiteTypeReferenceExpression baseType) {
			this.SetBaseType(baseType);
		}
		protected override void Accept(IElementVisitor visitor) {
			// The base class's children are visited first, then the wrapped type. GetAllChildren
			// uses the same order.
			base.Accept(visitor);
			if ((this._BaseType != null)) {
				visitor.Visit(((IElement)(this._BaseType)));
			}
		}
		/// <summary>
		/// Gives the iterator below a way to enumerate the inherited children before it yields the
		/// wrapped type.
		/// </summary>
		private System.Collections.Generic.IEnumerable<IElement> GetBaseAllChildren() {
			return base.GetAllChildren();
		}
		protected override System.Collections.Generic.IEnumerable<IElement> GetAllChildren() {
			foreach (IElement child in this.GetBaseAllChildren()) {
				yield return child;
			}
			if ((this._BaseType != null)) {
				yield return this._BaseType;
			}
		}
		/// <summary>
		/// Unlike the other setters in this file, null throws. This affects ReplaceChild: a
		/// newElement that is not a LiteTypeReferenceExpression becomes null through the as cast
		/// and throws. It also affects ReadData if the stored base type reads back as null.
		/// </summary>
		protected void SetBaseType(LiteTypeReferenceExpression baseType) {
			if ((baseType == null)) {
				throw new System.ArgumentNullException("baseType");
			}
			this._BaseType = baseType;
			this._BaseType.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if ((source == null)) {
				return;
			}
			base.CloneDataFrom(source, options);
			if ((source is LitePointerTypeReferenceExpression)) {
				LitePointerTypeReferenceExpression sourceRef = ((LitePointerTypeReferenceExpression)(source));
				if ((sourceRef._BaseType != null)) {
					// The wrapped type is deep-cloned; the kind and the three flags are then
					// copied by value through their properties.
					this.SetBaseType((sourceRef._BaseType.Clone(options) as LiteTypeReferenceExpression));
				}
				this.ReferenceType = sourceRef.ReferenceType;
				this.IsConst = sourceRef.IsConst;
				this.IsVolatile = sourceRef.IsVolatile;
				this.IsManaged = sourceRef.IsManaged;
			}
		}
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if ((resolver == null)) {
				return null;
			}
			return resolver.Resolve(((ITypeReferenceExpression)(this)));
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if ((this._BaseType == oldElement)) {
				this.SetBaseType((newElement as LiteTypeReferenceExpression));
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LitePointerTypeReferenceExpression result = new LitePointerTypeReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// Intentionally empty, so type arguments given to this node are dropped.
		/// </summary>
		public override void AddTypeArgument(ITypeReferenceExpression argument) {
		}
		/// <summary>
		/// Order: base data, the wrapped type, the kind as one byte, then IsConst, IsManaged,
		/// IsVolatile. IsManaged comes before IsVolatile here and in ReadData. The byte cast means
		/// only kind values that fit in a byte survive the round trip.
		/// </summary>
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			LiteElement.Write(writer, _BaseType);
			writer.Write(((byte)(this._Type)));
			writer.Write(this._IsConst);
			writer.Write(this._IsManaged);
			writer.Write(this._IsVolatile);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			this.SetBaseType(((LiteTypeReferenceExpression)(LiteElement.Read(reader, FirstSourceFile))));
			this._Type = ((TypeReferenceType)(reader.ReadByte()));
			this._IsConst = reader.ReadBoolean();
			this._IsManaged = reader.ReadBoolean();
			this._IsVolatile = reader.ReadBoolean();
		}
		public override ITypeReferenceExpression BaseType {
			get {
				return this._BaseType;
			}
		}
		public TypeReferenceType ReferenceType {
			get {
				return this._Type;
			}
			set {
				this._Type = value;
			}
		}
		/// <summary>
		/// Shares _Type with ReferenceType, so setting either one changes both.
		/// </summary>
		public override TypeReferenceType TypeReferenceType {
			get {
				return this.ReferenceType;
			}
			set {
				this.ReferenceType = value;
			}
		}
		/// <summary>
		/// IsPointerType and IsReferenceType are both derived from _Type, so at most one of them is
		/// true.
		/// </summary>
		public override bool IsPointerType {
			get {
				return (this._Type == TypeReferenceType.PointerType);
			}
		}
		public override bool IsConst {
			get {
				return this._IsConst;
			}
			set {
				this._IsConst = value;
			}
		}
		public override bool IsVolatile {
			get {
				return this._IsVolatile;
			}
			set {
				this._IsVolatile = value;
			}
		}
		public override bool IsReferenceType {
			get {
				return (this._Type == TypeReferenceType.ReferenceType);
			}
		}
		public override bool IsManaged {
			get {
				return this._IsManaged;
			}
			set {
				this._IsManaged = value;
			}
		}
	}
	[Serializable()]
	internal class LitePrimitiveExpression : LitePrimitiveExpressionBase {
		// Fields...
		private object _Value;
		/// <summary>
		/// The type tag that chooses how _Value is written and read. It is set only by the
		/// constructor, CloneDataFrom and ReadData.
		/// </summary>
		private PrimitiveType _PrimitiveType;
		public LitePrimitiveExpression() {
		}
		public LitePrimitiveExpression(PrimitiveType primitiveType) {
			this._PrimitiveType = primitiveType;
		}
		/// <summary>
		/// Sets the tag to Unknown. WriteValue has no case for Unknown, so such a value is written
		/// as just the not-null flag, and ReadValue's default case returns null for it.
		/// </summary>
		public LitePrimitiveExpression(object value) : 
				this(PrimitiveType.Unknown) {
			this.Value = value;
		}
		/// <summary>
		/// Format: a bool null flag, then a payload chosen by primitiveType. For example, an Int32
		/// value 42 is written as false followed by the 16-byte decimal 42. The cast cases throw
		/// InvalidCastException if value does not match primitiveType.
		/// </summary>
		internal static void WriteValue(BinaryWriter writer, PrimitiveType primitiveType, object value) {
			if ((value == null)) {
				writer.Write(true); // IsNull
				return;
			}
			writer.Write(false); // IsNull
			switch (primitiveType) {
				case PrimitiveType.Boolean:
					writer.Write(((bool)(value)));
					break;
				case PrimitiveType.Byte:
					writer.Write(((byte)(value)));
					break;
				case PrimitiveType.Char:
					// A Char literal's value may be held as a string or as a char. An extra flag
					// records which, so ReadValue returns the same kind of object.
					if ((value is string)) {
						writer.Write(true);
						writer.Write(((string)(value)));
					}
					else {
						writer.Write(false);
						writer.Write(((char)(value)));
					}
					break;
				case PrimitiveType.DateTime:
					// Only the Ticks are stored. The DateTime(long) constructor used on reading
					// gives Kind Unspecified whatever the original Kind was.
					writer.Write(((System.DateTime)(value)).Ticks);
					break;
				case PrimitiveType.Decimal:
				case PrimitiveType.SByte:
				case PrimitiveType.Int32:
				case PrimitiveType.UInt32:
				case PrimitiveType.Int16:
				case PrimitiveType.UInt16:
				case PrimitiveType.UInt64:
				case PrimitiveType.Int64:
					// Every integral type and Decimal is widened to a 16-byte decimal, so
					// ReadValue returns a decimal for all of them. For example, an Int16 value 7
					// comes back boxed as 7m, not as a short.
					writer.Write(System.Convert.ToDecimal(value));
					break;
				case PrimitiveType.Double:
					writer.Write(System.Convert.ToDouble(value));
					break;
				case PrimitiveType.Single:
					writer.Write(System.Convert.ToSingle(value));
					break;
				case PrimitiveType.String:
					writer.Write(((string)(value)));
					break;
			}
		}
		/// <summary>
		/// Must be called with the same primitiveType used by WriteValue, with the reader
		/// positioned at the null flag, or the payload is read from the wrong bytes.
		/// </summary>
		internal static object ReadValue(BinaryReader reader, PrimitiveType primitiveType) {
			var isNull = reader.ReadBoolean();
			if (isNull) {
				return null;
			}
			switch (primitiveType) {
				case PrimitiveType.Boolean:
					return reader.ReadBoolean();
				case PrimitiveType.Byte:
					return reader.ReadByte();
				case PrimitiveType.Char:
					var readString = reader.ReadBoolean();
					if (readString) {
						return reader.ReadString();
					}
					else {
						return reader.ReadChar();
					}
				case PrimitiveType.DateTime:
					var ticks = reader.ReadInt64();
					return new System.DateTime(ticks);
				case PrimitiveType.Decimal:
				case PrimitiveType.SByte:
				case PrimitiveType.Int32:
				case PrimitiveType.UInt32:
				case PrimitiveType.Int16:
				case PrimitiveType.UInt16:
				case PrimitiveType.UInt64:
				case PrimitiveType.Int64:
					return reader.ReadDecimal();
				case PrimitiveType.Double:
					return reader.ReadDouble();
				case PrimitiveType.Single:
					return reader.ReadSingle();
				case PrimitiveType.String:
					return reader.ReadString();
				default:
					return null;
			}
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if ((source == null)) {
				return;
			}
			base.CloneDataFrom(source, options);
			if ((source is LitePrimitiveExpression)) {
				LitePrimitiveExpression sourcePrimitive = ((LitePrimitiveExpression)(source));
				this._PrimitiveType = sourcePrimitive._PrimitiveType;
				// The value object is shared with the source rather than cloned.
				this._Value = sourcePrimitive._Value;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LitePrimitiveExpression result = new LitePrimitiveExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			// The tag is written before the value because ReadValue needs it to choose which
			// payload to read.
			writer.Write(((byte)(this._PrimitiveType)));
			WriteValue(writer, this._PrimitiveType, this._Value);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			this._PrimitiveType = ((PrimitiveType)(reader.ReadByte()));
			this._Value = ReadValue(reader, this._PrimitiveType);
		}
		public override object Value {
			get {
				return this._Value;
			}
			set {
				this._Value = value;
			}
		}
		public override PrimitiveType PrimitiveType {
			get {
				return this._PrimitiveType;
			}
		}
	}
	[Serializable()]
	internal class LiteStringPrimitiveExpression : LitePrimitiveExpression {
		/// <summary>
		/// The verbatim and interpolated flags follow the base data, which includes the tag and
		/// value, in the serialized form.
		/// </summary>
		private bool _IsVerbatimString;
		private bool _IsInterpolatedString;
		public LiteStringPrimitiveExpression() {
		}
		public LiteStringPrimitiveExpression(PrimitiveType primitiveType) : 
				base(primitiveType) {
		}
		public LiteStringPrimitiveExpression(object value) : 
				base(value) {
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if ((source == null)) {
				return;
			}
			base.CloneDataFrom(source, options);
			if ((source is LiteStringPrimitiveExpression)) {
				LiteStringPrimitiveExpression sourceNew = ((LiteStringPrimitiveExpression)(source));
				this._IsVerbatimString = sourceNew._IsVerbatimString;
				// Both flags are copied only when the source is also a string literal. Any other
				// primitive contributes only the tag and value.
				this._IsInterpolatedString = sourceNew.IsInterpolatedString;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteStringPrimitiveExpression result = new LiteStringPrimitiveExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			// The order is verbatim, then interpolated, matching ReadData.
			writer.Write(this._IsVerbatimString);
			writer.Write(this._IsInterpolatedString);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			this._IsVerbatimString = reader.ReadBoolean();
			_IsInterpolatedString = reader.ReadBoolean();
		}
		public override bool IsVerbatimString {
			get {
				return this._IsVerbatimString;
			}
			set {
				this._IsVerbatimString = value;
			}
		}
		public override bool IsInterpolatedString {
			get {
				return _IsInterpolatedString;
			}
			set {
				_IsInterpolatedString = value;
			}
		}
	}
	[Serializable()]
	internal class LiteQualifiedElementReferenceExpression : LiteElementReferenceExpression, IQualifiedElementReferenceExpression, IElementReferenceExpression, IReferenceExpression, IExpression, IElement, IGenericExpression, IWithSource {
		/// <summary>
		/// The qualifying expression. It may be null: SetSource accepts null, and Accept,
		/// GetAllChildren and WriteData handle it.
		/// </summary>
		private LiteExpression _Source;
		public LiteQualifiedElementReferenceExpression() {
		}
		public LiteQualifiedElementReferenceExpression(LiteExpression source, string name) : 
				this(source, name, false) {
		}
		public LiteQualifiedElementReferenceExpression(LiteExpression source, string name, bool isModified) : 
				base(name, isModified) {
			// The name and isModified go to the base class; the source is attached afterwards so
			// its parent is set.
			this.SetSource(source);
		}
		protected void SetSource(LiteExpression source) {
			this._Source = source;
			if ((this._Source == null)) {
				return;
			}
			this._Source.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if ((source == null)) {
				return;
			}
			// The base data, including the name, is copied first; the source is then deep-cloned
			// only when the original has one.
			base.CloneDataFrom(source, options);
			if ((source is LiteQualifiedElementReferenceExpression)) {
				LiteQualifiedElementReferenceExpression sourceQualified = ((LiteQualifiedElementReferenceExpression)(source));
				if ((sourceQualified._Source != null)) {
					this.SetSource((sourceQualified._Source.Clone(options) as LiteExpression));
				}
			}
		}
		protected override void Accept(IElementVisitor visitor) {
			// Base children are visited before the source, the same order GetAllChildren yields.
			base.Accept(visitor);
			if ((this._Source != null)) {
				visitor.Visit(((IElement)(this._Source)));
			}
		}
		private System.Collections.Generic.IEnumerable<IElement> GetBaseAllChildren() {
			return base.GetAllChildren();
		}
		protected override System.Collections.Generic.IEnumerable<IElement> GetAllChildren() {
			foreach (IElement child in this.GetBaseAllChildren()) {
				yield return child;
			}
			if ((this._Source != null)) {
				yield return this._Source;
			}
		}
		/// <summary>
		/// The source is checked first and the method returns once it is replaced. Any other child
		/// is passed to the base class, which holds the remaining children.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if ((oldElement == this._Source)) {
				this.SetSource((newElement as LiteExpression));
				return;
			}
			base.ReplaceChild(oldElement, newElement);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteQualifiedElementReferenceExpression result = new LiteQualifiedElementReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			// The source is written after the base data; ReadData reads it back in that position
			// and re-parents it through SetSource.
			LiteElement.Write(writer, _Source);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			this.SetSource(((LiteExpression)(LiteElement.Read(reader, FirstSourceFile))));
		}
		public override IExpression Source {
			get {
				return this._Source;
			}
		}
	}
}
