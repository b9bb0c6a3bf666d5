/*
 * Maps lightweight metadata element classes to LiteMetaDataElementType values in both directions
 * and defines several of those element classes. RegisterLiteMetaDataElements fills a type-to-enum
 * dictionary that GetMetaDataElementType reads, while CreateInstance goes the other way through a
 * switch and returns an empty instance. The element classes extend field or constraint elements
 * with extra child expressions and registration data. Their ReadData methods consume values in the
 * same order their WriteData methods produce them, always after the base class data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using EnvDTE;


namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// Static two-way registry. The enum-to-instance direction is hard-coded in CreateInstance,
	/// while the type-to-enum direction depends on RegisterLiteMetaDataElements having been called.
	/// </summary>
	internal class LiteMetaDataElementRegistry {

		/// <summary>
		/// Keyed by exact runtime type, one entry per registered class, so a type can appear only
		/// once.
		/// </summary>
		static Dictionary<Type, LiteMetaDataElementType> _TypeToEnum;

		delegate object CreateInstanceHandler();
		/// <summary>
		/// Creates the dictionary before any static member runs, so Register and
		/// GetMetaDataElementType never see a null map; the map stays empty until
		/// RegisterLiteMetaDataElements is called.
		/// </summary>
		static LiteMetaDataElementRegistry() {
			_TypeToEnum = new Dictionary<Type, LiteMetaDataElementType>();
		}

		/// <summary>
		/// Must run once before GetMetaDataElementType is used. A second call throws
		/// ArgumentException on the first duplicate key, because Register uses Dictionary.Add. A
		/// new element class has to be added here and, if it is concrete, also to the switch in
		/// CreateInstance.
		/// </summary>
		internal static void RegisterLiteMetaDataElements() {
			Register<LiteMetaDataAttributeElement>(LiteMetaDataElementType.AttributeElement);

			Register<LiteMetaDataClassElement>(LiteMetaDataElementType.ClassElement);
			Register<LiteMetaDataDelegateElement>(LiteMetaDataElementType.DelegateElement);
			Register<LiteMetaDataEnumerationElement>(LiteMetaDataElementType.EnumerationElement);

			Register<LiteMetaDataInterfaceElement>(LiteMetaDataElementType.InterfaceElement);

			Register<LiteMetaDataModuleElement>(LiteMetaDataElementType.ModuleElement);

			Register<LiteMetaDataStructElement>(LiteMetaDataElementType.StructElement);

			Register<LiteMetaDataFieldElement>(LiteMetaDataElementType.FieldElement);

			Register<LiteMetaDataNamespaceElement>(LiteMetaDataElementType.NamespaceElement);

			Register<LiteMetaDataDestructorElement>(LiteMetaDataElementType.DestructorElement);
			Register<LiteMetaDataDestructorPrototype>(LiteMetaDataElementType.DestructorPrototype);

			Register<LiteMetaDataFinalizerElement>(LiteMetaDataElementType.FinalizerElement);
			Register<LiteMetaDataFinalizerPrototype>(LiteMetaDataElementType.FinalizerPrototype);

			Register<LiteMetaDataQualifiedTypeReferenceExpression>(LiteMetaDataElementType.QualifiedTypeReferenceExpression);

			Register<LiteMetaDataConstructorElement>(LiteMetaDataElementType.ConstructorElement);
			Register<LiteMetaDataConstructorPrototype>(LiteMetaDataElementType.ConstructorPrototype);

			Register<LiteMetaDataArrayTypeReferenceExpression>(LiteMetaDataElementType.ArrayTypeReferenceExpression);

			Register<LiteMetaDataEventElement>(LiteMetaDataElementType.EventElement);

			Register<LiteMetaDataFunctionElement>(LiteMetaDataElementType.FunctionElement);

			Register<LiteMetaDataQualifiedGenericTypeReferenceExpression>(LiteMetaDataElementType.QualifiedGenericTypeReferenceExpression);
			Register<LiteMetaDataSimpleGenericTypeReferenceExpression>(LiteMetaDataElementType.SimpleGenericTypeReferenceExpression);
			Register<LiteMetaDataSimpleTypeReferenceExpression>(LiteMetaDataElementType.SimpleTypeReferenceExpression);

			Register<LiteMetaDataEnumElement>(LiteMetaDataElementType.EnumElement);

			Register<LiteMetaDataFunctionPrototype>(LiteMetaDataElementType.FunctionPrototype);

			Register<LiteMetaDataIndexerPropertyElement>(LiteMetaDataElementType.IndexerPropertyElement);

			Register<LiteMetaDataParameterElement>(LiteMetaDataElementType.ParameterElement);

			Register<LiteMetaDataOptionalParameterElement>(LiteMetaDataElementType.OptionalParameterElement);

			Register<LiteMetaDataProcedureElement>(LiteMetaDataElementType.ProcedureElement);
			Register<LiteMetaDataProcedurePrototype>(LiteMetaDataElementType.ProcedurePrototype);

			Register<LiteMetaDataPropertyElement>(LiteMetaDataElementType.PropertyElement);

			Register<LiteMetaDataTypeParameterElement>(LiteMetaDataElementType.TypeParameterElement);

			Register<LiteMetaDataFieldConstElement>(LiteMetaDataElementType.ConstElement);

			Register<LiteMetaDataPointerTypeReferenceExpression>(LiteMetaDataElementType.PointerTypeReferenceExpression);
			Register<LiteMetaDataDynamicTypeReferenceExpression>(LiteMetaDataElementType.DynamicTypeReferenceExpression);

			Register<LiteMetaDataPrimitiveExpression>(LiteMetaDataElementType.PrimitiveExpression);
			Register<LiteMetaDataTruePrimitiveExpression>(LiteMetaDataElementType.TruePrimitiveExpression);
			Register<LiteMetaDataFalsePrimitiveExpression>(LiteMetaDataElementType.FalsePrimitiveExpression);

			Register<LiteMetaDataTypeParameterConstraintElement>(LiteMetaDataElementType.TypeParameterConstraintElement);

			Register<LiteMetaDataNamedTypeParameterConstraintElement>(LiteMetaDataElementType.NamedTypeParameterConstraintElement);			

			Register<LiteMetaDataAssignmentExpression>(LiteMetaDataElementType.AssignmentExpression);
			Register<LiteMetaDataBinaryOperatorExpression>(LiteMetaDataElementType.BinaryOperatorExpression);

			Register<LiteMetaDataElementReferenceExpression>(LiteMetaDataElementType.ElementReferenceExpression);
			Register<LiteMetaDataQualifiedElementReferenceExpression>(LiteMetaDataElementType.QualifiedElementReferenceExpression);

			Register<LiteMetaDataDependencyProperty>(LiteMetaDataElementType.DependencyProperty);
			Register<LiteMetaDataRoutedEvent>(LiteMetaDataElementType.RoutedEvent);
		}

		/// <summary>
		/// Keys on typeof(T) and adds without checking, so registering the same class twice throws
		/// instead of overwriting.
		/// </summary>
		public static void Register<T>(LiteMetaDataElementType elementType) {
			Type lookupKey = typeof(T);
			_TypeToEnum.Add(lookupKey, elementType);
		}
		/// <summary>
		/// Builds each element with its parameterless constructor, so the result carries no data
		/// yet. For example, ConstElement yields a LiteMetaDataFieldConstElement whose Expression
		/// is null.
		/// </summary>
		public static LiteMetaDataElement CreateInstance(LiteMetaDataElementType elementType) {
			switch (elementType) {
				case LiteMetaDataElementType.NamespaceElement:
					return new LiteMetaDataNamespaceElement();

				case LiteMetaDataElementType.ClassElement:
					return new LiteMetaDataClassElement();
				case LiteMetaDataElementType.TypeParameterElement:
					return new LiteMetaDataTypeParameterElement();

				case LiteMetaDataElementType.ModuleElement:
					return new LiteMetaDataModuleElement();

				case LiteMetaDataElementType.StructElement:
					return new LiteMetaDataStructElement();

				case LiteMetaDataElementType.InterfaceElement:
					return new LiteMetaDataInterfaceElement();

				case LiteMetaDataElementType.AttributeElement:
					return new LiteMetaDataAttributeElement();

			  case LiteMetaDataElementType.ProcedureElement:
					return new LiteMetaDataProcedureElement();
				case LiteMetaDataElementType.ProcedurePrototype:
					return new LiteMetaDataProcedurePrototype();
				case LiteMetaDataElementType.DelegateElement:
					return new LiteMetaDataDelegateElement();

				case LiteMetaDataElementType.PropertyElement:
					return new LiteMetaDataPropertyElement();

				case LiteMetaDataElementType.EnumerationElement:
					return new LiteMetaDataEnumerationElement();

				case LiteMetaDataElementType.ConstructorElement:
					return new LiteMetaDataConstructorElement();

				case LiteMetaDataElementType.ConstructorPrototype:
					return new LiteMetaDataConstructorPrototype();

				case LiteMetaDataElementType.DestructorElement:
					return new LiteMetaDataDestructorElement();
				case LiteMetaDataElementType.DestructorPrototype:
					return new LiteMetaDataDestructorPrototype();

				case LiteMetaDataElementType.FinalizerElement:
					return new LiteMetaDataFinalizerElement();
				case LiteMetaDataElementType.FinalizerPrototype:
					return new LiteMetaDataFinalizerPrototype();

				case LiteMetaDataElementType.EnumElement:
					return new LiteMetaDataEnumElement();

				case LiteMetaDataElementType.EventElement:
					return new LiteMetaDataEventElement();

				case LiteMetaDataElementType.FieldElement:
					return new LiteMetaDataFieldElement();

				case LiteMetaDataElementType.FunctionElement:
					return new LiteMetaDataFunctionElement();
				case LiteMetaDataElementType.FunctionPrototype:
					return new LiteMetaDataFunctionPrototype();

				case LiteMetaDataElementType.IndexerPropertyElement:
					return new LiteMetaDataIndexerPropertyElement();

				case LiteMetaDataElementType.ParameterElement:
					return new LiteMetaDataParameterElement();

				case LiteMetaDataElementType.OptionalParameterElement:
					return new LiteMetaDataOptionalParameterElement();

				case LiteMetaDataElementType.ArrayTypeReferenceExpression:
					return new LiteMetaDataArrayTypeReferenceExpression();

				case LiteMetaDataElementType.QualifiedGenericTypeReferenceExpression:
					return new LiteMetaDataQualifiedGenericTypeReferenceExpression();
				case LiteMetaDataElementType.QualifiedTypeReferenceExpression:
					return new LiteMetaDataQualifiedTypeReferenceExpression();
				case LiteMetaDataElementType.SimpleGenericTypeReferenceExpression:
					return new LiteMetaDataSimpleGenericTypeReferenceExpression();
				case LiteMetaDataElementType.SimpleTypeReferenceExpression:
					return new LiteMetaDataSimpleTypeReferenceExpression();

				case LiteMetaDataElementType.ConstElement:
					return new LiteMetaDataFieldConstElement();

				case LiteMetaDataElementType.PointerTypeReferenceExpression:
					return new LiteMetaDataPointerTypeReferenceExpression();
				case LiteMetaDataElementType.DynamicTypeReferenceExpression:
					return new LiteMetaDataDynamicTypeReferenceExpression();

				case LiteMetaDataElementType.PrimitiveExpression:
					return new LiteMetaDataPrimitiveExpression();
				case LiteMetaDataElementType.FalsePrimitiveExpression:
					return new LiteMetaDataFalsePrimitiveExpression();
				case LiteMetaDataElementType.TruePrimitiveExpression:
					return new LiteMetaDataTruePrimitiveExpression();
				case LiteMetaDataElementType.NamedTypeParameterConstraintElement:
					return new LiteMetaDataNamedTypeParameterConstraintElement();
				case LiteMetaDataElementType.AssignmentExpression:
					return new LiteMetaDataAssignmentExpression();
				case LiteMetaDataElementType.BinaryOperatorExpression:
					return new LiteMetaDataBinaryOperatorExpression();
				case LiteMetaDataElementType.ElementReferenceExpression:
					return new LiteMetaDataElementReferenceExpression();
				case LiteMetaDataElementType.QualifiedElementReferenceExpression:
					return new LiteMetaDataQualifiedElementReferenceExpression();

				case LiteMetaDataElementType.DependencyProperty:
					return new LiteMetaDataDependencyProperty();
				case LiteMetaDataElementType.RoutedEvent:
					return new LiteMetaDataRoutedEvent();
			}

			// Any enum value without a case ends here and returns null. This includes
			// TypeParameterConstraintElement, which is registered but whose class is abstract and
			// cannot be instantiated.
			return null;
		}

		/// <summary>
		/// Looks up element.GetType() exactly, so base types do not match. An unregistered
		/// subclass, or any call made before registration, throws KeyNotFoundException, and a null
		/// element throws NullReferenceException.
		/// </summary>
		public static LiteMetaDataElementType GetMetaDataElementType(LiteElement element) {
			return _TypeToEnum[element.GetType()];
		}
	} 

	#region Langauge Support metadata classes

	#region LiteMetaDataFieldConstElement
	/// <summary>
	/// Constant field element that holds its value expression as a child, in addition to the base
	/// field's name and type.
	/// </summary>
	[Serializable]
	internal class LiteMetaDataFieldConstElement : LiteMetaDataFieldElement, IConstElement {
		IExpression _Expression;

		public LiteMetaDataFieldConstElement() { }
		public LiteMetaDataFieldConstElement(string name, ITypeReferenceExpression type, IExpression valueExpression)
			: base(name, type) {
			// Attaches the value expression as a child when it supports reparenting.
			SetExpression(valueExpression);
		}
		/// <summary>
		/// A null expression is stored as null because the as-cast yields null. An expression that
		/// does not implement IElementModifier is stored but keeps its old parent.
		/// </summary>
		void SetExpression(IExpression exp) {
			_Expression = exp;
			IElementModifier modifier = exp as IElementModifier;
			if (modifier != null)
				modifier.SetParent(this);
		}
		/// <summary>
		/// Visits the base field's children first, then the value expression, so visitors see the
		/// expression last.
		/// </summary>
		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);

			if (_Expression != null)
				visitor.Visit(_Expression);
		}
		/// <summary>
		/// Wraps the base enumeration so the iterator below can yield it.
		/// </summary>
		IEnumerable<IElement> GetBaseAllChildren() {
			return base.GetAllChildren();
		}
		/// <summary>
		/// Yields every base child followed by the value expression. A const with no expression
		/// yields exactly the base children.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren() {
			foreach (IElement child in GetBaseAllChildren())
				yield return child;
			if (_Expression != null)
				yield return _Expression;
		}

		/// <summary>
		/// Copies the base field data first, then deep-clones the source's expression with the same
		/// options and reparents the copy to this element, so the clone and the source share no
		/// expression.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteMetaDataFieldConstElement _source = (LiteMetaDataFieldConstElement)source;
			if (_source == null)
				return;
			if (_source._Expression != null)
				SetExpression(_source._Expression.Clone(options) as IExpression);
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteMetaDataFieldConstElement result = new LiteMetaDataFieldConstElement();
			result.CloneDataFrom(this, options);
			return result;
		}

		public override IExpression Expression {
			get { return _Expression; }
		}

		public override LanguageElementType ElementType {
			get { return LanguageElementType.FieldConstElement; }
		}
		public override int ImageIndex {
			get { return 62; }
		}

		/// <summary>
		/// Only base field data is read. The value expression is not part of the stream, so an
		/// element restored this way has a null Expression until one is set.
		/// </summary>
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
		}
		/// <summary>
		/// Writes exactly what the base writes, keeping the format identical to a plain field
		/// element.
		/// </summary>
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
		}

		/// <summary>
		/// Overridden so this element reports itself as const regardless of what the base field
		/// element returns.
		/// </summary>
		public override bool IsConst {
			get { return true; }
		}
	} 
	#endregion

	#region LiteMetaDataRoutedEvent
	/// <summary>
	/// Field-based element that records a routed event's registered name, event type and owner
	/// type, and adds them to the binary stream.
	/// </summary>
	[Serializable]
	internal class LiteMetaDataRoutedEvent : LiteMetaDataFieldElement, IRoutedEventElement {
		string _RegisteredName;
		IExpression _RegisteredNameExpression;
		ITypeReferenceExpression _EventType;
		ITypeReferenceExpression _OwnerType;

		public LiteMetaDataRoutedEvent() { }
		/// <summary>
		/// The element name comes from info.EventName, while the registered name is stored
		/// separately. The event and owner types are not set here and need SetEventType and
		/// SetOwnerType.
		/// </summary>
		public LiteMetaDataRoutedEvent(IRoutedEventInfo info, ITypeReferenceExpression type)
			: base(info.EventName, type) {
			_RegisteredName = info.RegisteredName;
			// The constructor always leaves the name expression null, so RegisteredNameExpression
			// returns null for elements built this way.
			_RegisteredNameExpression = null;
		}

		/// <summary>
		/// Order is base data, then the registered name, then the event type, then the owner type.
		/// BinaryWriter.Write(string) throws on null, so _RegisteredName must be set before
		/// writing.
		/// </summary>
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
			writer.Write(_RegisteredName);
			LiteMetaDataElement.Write(writer, (LiteMetaDataElement)_EventType);
			LiteMetaDataElement.Write(writer, (LiteMetaDataElement)_OwnerType);
		}

		/// <summary>
		/// Reads in exactly the order WriteData writes. Changing one method without the other
		/// misaligns every later value in the stream.
		/// </summary>
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
			_RegisteredName = reader.ReadString();
			_EventType = (ITypeReferenceExpression)LiteMetaDataElement.Read(reader);
			_OwnerType = (ITypeReferenceExpression)LiteMetaDataElement.Read(reader);
		}

		/// <summary>
		/// Returns the base field's element type unchanged.
		/// </summary>
		public override LanguageElementType ElementType { get { return base.ElementType; } }

		public override int ImageIndex {
			get { return 19; }
		}

		public string RegisteredName { get { return _RegisteredName; } }
		public IExpression RegisteredNameExpression { get { return _RegisteredNameExpression; } }
		public ITypeReferenceExpression OwnerType { get { return _OwnerType; } }

		/// <summary>
		/// The event type doubles as the member type required by the interface.
		/// </summary>
		public ITypeReferenceExpression MemberType { get { return _EventType; } }

		/// <summary>
		/// typeRef must be non-null, because the cast and SetParent would throw
		/// NullReferenceException. The same rule holds for SetOwnerType.
		/// </summary>
		public void SetEventType(ITypeReferenceExpression typeRef) {
			_EventType = typeRef;
			((LiteElement)typeRef).SetParent(this);
		}
		public void SetOwnerType(ITypeReferenceExpression typeRef) {
			_OwnerType = typeRef;
			((LiteElement)typeRef).SetParent(this);
		}
	}
	#endregion

	#region LiteMetaDataDependencyProperty
	/// <summary>
	/// Field-based element describing a dependency property: six boolean traits, a registered name,
	/// property and owner types, and an optional default value expression.
	/// </summary>
	[Serializable]
	internal class LiteMetaDataDependencyProperty : LiteMetaDataFieldElement, IDependencyPropertyElement {
		bool _IsAttached;
		bool _IsReadonly;
		bool _IsPropertyKey;
		bool _IsAnimatable;
		bool _IsAddOwner;
		bool _IsOverrideMetadata;

		string _RegisteredName;
		IExpression _RegisteredNameExpression;

		ITypeReferenceExpression _PropertyType;
		ITypeReferenceExpression _OwnerType;

		IExpression _DefaultValue;

		public LiteMetaDataDependencyProperty() { }
		/// <summary>
		/// Copies the six traits and the registered name from info and takes the element name from
		/// info.PropertyName. The types and default value are filled later through the setters.
		/// </summary>
		public LiteMetaDataDependencyProperty(IDependencyPropertyInfo info, ITypeReferenceExpression type)
			: base(info.PropertyName, type) {
			_IsAttached = info.IsAttached;
			_IsReadonly = info.IsReadonly;
			_IsPropertyKey = info.IsPropertyKey;
			_IsAnimatable = info.IsAnimatable;
			_IsAddOwner = info.IsAddOwner;
			_IsOverrideMetadata = info.IsOverrideMetadata;

			_RegisteredName = info.RegisteredName;
			_RegisteredNameExpression = null;
		}

		/// <summary>
		/// Packs the six booleans into one int, with the first one shifted highest: IsAttached is
		/// 32, IsReadonly 16, IsPropertyKey 8, IsAnimatable 4, IsAddOwner 2 and IsOverrideMetadata
		/// 1. For example, attached plus readonly gives 110000 in binary, which is 48.
		/// </summary>
		private int GetFlags() {
			int result = 0;
			result = (result << 1) | (_IsAttached ? 1 : 0);
			result = (result << 1) | (_IsReadonly ? 1 : 0);
			result = (result << 1) | (_IsPropertyKey ? 1 : 0);
			result = (result << 1) | (_IsAnimatable ? 1 : 0);
			result = (result << 1) | (_IsAddOwner ? 1 : 0);
			result = (result << 1) | (_IsOverrideMetadata ? 1 : 0);
			return result;
		}
		/// <summary>
		/// Unpacks in reverse from the lowest bit, so it exactly inverts GetFlags. Tracing 48: bits
		/// 0 to 3 are clear, so the last four flags are false; bit 4 sets IsReadonly and bit 5 sets
		/// IsAttached. Higher bits are ignored.
		/// </summary>
		private void SetFlags(int flags) {
			_IsOverrideMetadata = (flags & 1) == 1;
			flags = flags >> 1;
			_IsAddOwner = (flags & 1) == 1;
			flags = flags >> 1;
			_IsAnimatable = (flags & 1) == 1;
			flags = flags >> 1;
			_IsPropertyKey = (flags & 1) == 1;
			flags = flags >> 1;
			_IsReadonly = (flags & 1) == 1;
			flags = flags >> 1;
			_IsAttached = (flags & 1) == 1;
		}

		/// <summary>
		/// Stream layout after the base data is a 32-bit flags int, the registered name, the
		/// property type, the owner type and the default value. The default value goes through
		/// LiteElement.Write rather than LiteMetaDataElement.Write, and ReadData uses the matching
		/// Read.
		/// </summary>
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
			writer.Write(GetFlags());
			writer.Write(_RegisteredName);
			LiteMetaDataElement.Write(writer, (LiteMetaDataElement)_PropertyType);
			LiteMetaDataElement.Write(writer, (LiteMetaDataElement)_OwnerType);
			LiteElement.Write(writer, (LiteElement)_DefaultValue);
		}

		/// <summary>
		/// Mirrors WriteData step by step. ReadInt32 matches the int written by
		/// writer.Write(GetFlags()), so the flags must stay an int on both sides.
		/// </summary>
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
			SetFlags(reader.ReadInt32());
			_RegisteredName = reader.ReadString();
			_PropertyType = (ITypeReferenceExpression)LiteMetaDataElement.Read(reader);
			_OwnerType = (ITypeReferenceExpression)LiteMetaDataElement.Read(reader);
			_DefaultValue = (IExpression)LiteElement.Read(reader);
		}

		/// <summary>
		/// Returns the base field's element type unchanged.
		/// </summary>
		public override LanguageElementType ElementType { get { return base.ElementType; } }

		public override int ImageIndex {
			get { return 19; }
		}

		public bool IsAttached { get { return _IsAttached; } }
		public bool IsReadonly { get { return _IsReadonly; } }
		public bool IsPropertyKey { get { return _IsPropertyKey; } }
		public bool IsAnimatable { get { return _IsAnimatable; } }
		public bool IsAddOwner { get { return _IsAddOwner; } }
		public bool IsOverrideMetadata { get { return _IsOverrideMetadata; } }

		public string RegisteredName { get { return _RegisteredName; } }
		public IExpression RegisteredNameExpression { get { return _RegisteredNameExpression; } }

		/// <summary>
		/// The property type serves as the interface's member type.
		/// </summary>
		public ITypeReferenceExpression MemberType { get { return _PropertyType; } }
		public ITypeReferenceExpression OwnerType { get { return _OwnerType; } }

		public IExpression DefaultValue { get { return _DefaultValue; } }

		/// <summary>
		/// Each of these setters stores the value and reparents it to this element. The argument
		/// must be non-null, or the cast and SetParent throw NullReferenceException.
		/// </summary>
		public void SetPropertyType(ITypeReferenceExpression typeRef) {
			_PropertyType = typeRef;
			((LiteElement)typeRef).SetParent(this);
		}
		public void SetOwnerType(ITypeReferenceExpression typeRef) {
			_OwnerType = typeRef;
			((LiteElement)typeRef).SetParent(this);
		}
		public void SetDefaultValue(IExpression defaultValue) {
			_DefaultValue = defaultValue;
			((LiteElement)defaultValue).SetParent(this);
		}
	}
	#endregion

	#region LiteMetaDataNamedTypeParameterConstraintElement
	/// <summary>
	/// Type parameter constraint that names one type, held as a single child type reference.
	/// </summary>
	[Serializable]
	internal class LiteMetaDataNamedTypeParameterConstraintElement : LiteMetaDataTypeParameterConstraintElement, INamedTypeParameterConstraint {
		LiteMetaDataTypeReferenceExpression _TypeReference;
		public LiteMetaDataNamedTypeParameterConstraintElement() {
		}
		public LiteMetaDataNamedTypeParameterConstraintElement(LiteMetaDataTypeReferenceExpression typeReference) {
			SetTypeReference(typeReference);
		}

		/// <summary>
		/// Visits only the type reference, and nothing when it is null.
		/// </summary>
		protected override void Accept(IElementVisitor visitor) {
			if (_TypeReference != null)
				visitor.Visit(_TypeReference);
		}

		/// <summary>
		/// Yields at most one child, the type reference.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren() {
			if (_TypeReference != null)
				yield return _TypeReference;
		}

		/// <summary>
		/// Base data is copied for any source. The type-specific part runs only when the source is
		/// this class, and it deep-clones the type reference and reparents it here.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteMetaDataNamedTypeParameterConstraintElement))
				return;
			LiteMetaDataNamedTypeParameterConstraintElement _source = (LiteMetaDataNamedTypeParameterConstraintElement)source;
			if (_source._TypeReference != null)
				SetTypeReference(_source._TypeReference.Clone(options) as LiteMetaDataTypeReferenceExpression);
		}

		/// <summary>
		/// Calls SetParent without a null check, so expression must be non-null. A clone whose
		/// as-cast fails, or a ReplaceChild newElement that is not a
		/// LiteMetaDataTypeReferenceExpression, reaches here as null and throws
		/// NullReferenceException.
		/// </summary>
		protected void SetTypeReference(LiteMetaDataTypeReferenceExpression expression) {
			_TypeReference = expression;
			_TypeReference.SetParent(this);
		}

		/// <summary>
		/// Compares by reference and only swaps when oldElement is the current type reference; any
		/// other element is ignored.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (_TypeReference == oldElement)
				SetTypeReference(newElement as LiteMetaDataTypeReferenceExpression);
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteMetaDataNamedTypeParameterConstraintElement result = new LiteMetaDataNamedTypeParameterConstraintElement();
			result.CloneDataFrom(this, options);
			return result;
		}

		/// <summary>
		/// Appends the type reference after the base data; ReadData reads it back in the same
		/// position.
		/// </summary>
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			LiteMetaDataElement.Write(writer, _TypeReference);
		}
		/// <summary>
		/// Restores the type reference through SetTypeReference, so the restored child is
		/// reparented to this element.
		/// </summary>
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			SetTypeReference((LiteMetaDataTypeReferenceExpression)LiteMetaDataElement.Read(reader));
		}

		public override LanguageElementType ElementType {
			get { return LanguageElementType.NamedTypeParameterConstraintElement; }
		}
		public override int ImageIndex {
			get { return 58; }
		}

		public ITypeReferenceExpression TypeReference {
			get { return _TypeReference; }
		}
	} 
	#endregion

	#endregion

	#region TypeParameterConstraint metadata classes

	#region LiteMetaDataTypeParameterConstraintElement
	/// <summary>
	/// Abstract base for constraint elements. Its read and write only defer to LiteMetaDataElement,
	/// so each subclass appends its own data after the common base data.
	/// </summary>
	[Serializable]
	abstract class LiteMetaDataTypeParameterConstraintElement : LiteMetaDataElement, ITypeParameterConstraint {
		public LiteMetaDataTypeParameterConstraintElement() {
		}

		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
	} 
	#endregion

	#endregion
}
