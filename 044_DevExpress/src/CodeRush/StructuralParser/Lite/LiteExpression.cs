using System;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Base of the lite expressions: an expression lives in one file (solid element) and resolves
	/// through the resolver overload of its own kind.
	/// </summary>
	[Serializable]
	abstract class LiteExpression : LiteSolidElement, IExpression
	{
		protected LiteExpression()
		{
		}

		public abstract IElement Resolve(ISourceTreeResolver resolver);

		/// <summary>True when the expression stands alone as a statement (i++;); kept in bit 1 of the flags byte.</summary>
		public bool IsStatement
		{
			get { return LiteElementHelper.BitIsSet(_Flags, 1); }
			set { LiteElementHelper.ChangeBit(ref _Flags, 1, value); }
		}
	}

	/// <summary>
	/// Base of the lite type references (simple, qualified, generic, array, pointer). The flags a
	/// full type reference carries (nullable, managed, volatile, const, dynamic) are kept here; the
	/// array and pointer subclasses answer the shape questions themselves.
	/// </summary>
	[Serializable]
	abstract class LiteTypeReferenceExpression : LiteReferenceExpression, ITypeReferenceExpression, ITypeReferenceExpressionModifier
	{
		/// <summary>A reference that stands for this one and resolves where this one is written.</summary>
		public ITypeReferenceExpression CreateResolvePoint()
		{
			return new LiteTypeReferenceExpressionWrapper(this);
		}
		// Bits of the shared _Flags byte: 0 is the fake-node flag, 4 the multiplication operator.
		const byte IsNullableBit = 2;
		const byte IsManagedBit = 3;
		const byte IsVolatileBit = 5;
		const byte IsConstBit = 6;
		const byte IsDynamicBit = 7;

		protected LiteTypeReferenceExpression()
		{
		}

		/// <summary>Copies the flags of a type reference of either model onto this one.</summary>
		public void SetTypeProperties(ITypeReferenceExpression source)
		{
			if (source == null)
				return;
			IsNullable = source.IsNullable;
			IsManaged = source.IsManaged;
			IsVolatile = source.IsVolatile;
			if (source.IsDynamic)
				LiteElementHelper.ChangeBit(ref _Flags, IsDynamicBit, true);
			TypeArity = source.TypeArity;
		}
		public abstract void AddTypeArgument(ITypeReferenceExpression argument);
		public void AddTypeArguments(ITypeReferenceExpressionCollection arguments)
		{
			if (arguments == null)
				return;
			foreach (ITypeReferenceExpression argument in arguments)
				AddTypeArgument(argument);
		}

		public bool UsesTypeParameters(IGenericElement generic)
		{
			if (generic == null || !generic.IsGeneric)
				return false;
			foreach (ITypeReferenceExpression argument in TypeArguments)
				if (argument != null && argument.UsesTypeParameters(generic))
					return true;
			if (BaseType != null && HasElementType)
				return BaseType.UsesTypeParameters(generic);
			foreach (ITypeParameter parameter in generic.TypeParameters)
				if (parameter.Name == Name)
					return true;
			return false;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve((ITypeReferenceExpression)this);
		}
		/// <summary>True when the type is written with that full name, or resolves to the type with it.</summary>
		public bool Is(string fullTypeName)
		{
			if (string.IsNullOrEmpty(fullTypeName))
				return false;
			if (!HasElementType && !IsGeneric && FullSignature == fullTypeName)
				return true;
			return ParserServices.HasSourceTreeResolver && Is(ParserServices.SourceTreeResolver, fullTypeName);
		}
		public bool Is(Type type)
		{
			return type != null && Is(type.FullName);
		}
		public bool Is(ITypeElement type)
		{
			return type != null && Is(type.FullName);
		}
		public bool Is(ISourceTreeResolver resolver, string fullTypeName)
		{
			if (resolver == null || string.IsNullOrEmpty(fullTypeName))
				return false;
			ITypeElement type = resolver.Resolve((ITypeReferenceExpression)this) as ITypeElement;
			return type != null && type.Is(fullTypeName);
		}
		/// <summary>True when the type is a type parameter of <paramref name="generic"/> itself (T, not T[] or List&lt;T&gt;).</summary>
		public bool IsTypeParameter(IGenericElement generic)
		{
			if (generic == null || !generic.IsGeneric || HasElementType || IsGeneric || Source != null)
				return false;
			foreach (ITypeParameter parameter in generic.TypeParameters)
				if (parameter.Name == Name)
					return true;
			return false;
		}
		/// <summary>The type an array, pointer or reference type is made of; the type itself for other types.</summary>
		public ITypeReferenceExpression GetElementType()
		{
			return HasElementType ? BaseType : this;
		}
		/// <summary>A new array type of a copy of this type, with the given rank.</summary>
		public ITypeReferenceExpression CreateArrayReference(int rank)
		{
			return new LiteArrayTypeReferenceExpression(Clone() as LiteTypeReferenceExpression, (ushort)rank);
		}
		public override string ToString()
		{
			return FullSignature;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.TypeReferenceExpression; } }
		public override int ImageIndex { get { return (int)ElementImageIndex.TypeReferenceExpression; } }
		public virtual ITypeReferenceExpression BaseType { get { return null; } }
		/// <summary>True for arrays, pointers and references, whose BaseType is the type they are made of.</summary>
		public bool HasElementType { get { return IsArrayType || IsPointerType || IsReferenceType; } }
		public virtual TypeReferenceType TypeReferenceType
		{
			get
			{
				if (IsNullable)
					return TypeReferenceType.Nullable;
				if (IsDynamic)
					return TypeReferenceType.Dynamic;
				return TypeReferenceType.Normal;
			}
			set { }
		}
		public virtual bool IsArrayType { get { return false; } }
		public virtual int Rank { get { return 0; } }
		public virtual IExpressionCollection ArrayBounds { get { return EmptyLiteElements.EmptyIExpressionCollection; } }
		public virtual bool IsPointerType { get { return false; } }
		public virtual bool IsReferenceType { get { return false; } }
		public bool IsNullable
		{
			get { return LiteElementHelper.BitIsSet(_Flags, IsNullableBit); }
			set { LiteElementHelper.ChangeBit(ref _Flags, IsNullableBit, value); }
		}
		public virtual bool IsManaged
		{
			get { return LiteElementHelper.BitIsSet(_Flags, IsManagedBit); }
			set { LiteElementHelper.ChangeBit(ref _Flags, IsManagedBit, value); }
		}
		public virtual bool IsVolatile
		{
			get { return LiteElementHelper.BitIsSet(_Flags, IsVolatileBit); }
			set { LiteElementHelper.ChangeBit(ref _Flags, IsVolatileBit, value); }
		}
		public virtual bool IsConst
		{
			get { return LiteElementHelper.BitIsSet(_Flags, IsConstBit); }
			set { LiteElementHelper.ChangeBit(ref _Flags, IsConstBit, value); }
		}
		public virtual bool IsDynamic { get { return LiteElementHelper.BitIsSet(_Flags, IsDynamicBit) || (Source == null && Name == "dynamic"); } }
	}

	/// <summary>A reference to a declared element by name (a local, a field, a method group).</summary>
	[Serializable]
	class LiteElementReferenceExpression : LiteReferenceExpression, IElementReferenceExpression
	{
		// Bit 5 of the shared _Flags byte (0 is the fake-node flag, 4 the multiplication operator).
		const byte IsModifiedBit = 5;
		string _Name;

		public LiteElementReferenceExpression()
		{
		}
		public LiteElementReferenceExpression(string name)
			: this(name, false)
		{
		}
		public LiteElementReferenceExpression(string name, bool isModified)
		{
			_Name = name;
			IsModified = isModified;
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteElementReferenceExpression reference = source as LiteElementReferenceExpression;
			if (reference != null)
				_Name = reference._Name;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteElementReferenceExpression result = new LiteElementReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve((IElementReferenceExpression)this);
		}
		/// <summary>The name is written by LiteElement.Write; the flags by the solid element.</summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
		}
		public override string ToString()
		{
			return FullSignature;
		}

		public override string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		public bool IsModified
		{
			get { return LiteElementHelper.BitIsSet(_Flags, IsModifiedBit); }
			set { LiteElementHelper.ChangeBit(ref _Flags, IsModifiedBit, value); }
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ElementReferenceExpression; } }
		public override int ImageIndex { get { return (int)ElementImageIndex.ElementReferenceExpression; } }
	}
}
