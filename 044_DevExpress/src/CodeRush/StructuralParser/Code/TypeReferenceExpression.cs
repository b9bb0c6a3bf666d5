using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A type named in code (int, System.String, List&lt;T&gt;). An array type (int[]) keeps its
	/// element type as BaseType and its rank; a simple or qualified name has no base type.
	/// </summary>
	[Serializable]
	public partial class TypeReferenceExpression : ReferenceExpressionBase, ITypeReferenceExpression, ITypeReferenceExpressionModifier
	{
		/// <summary>A reference that stands for this one and resolves where this one is written.</summary>
		public ITypeReferenceExpression CreateResolvePoint()
		{
			return new LiteTypeReferenceExpressionWrapper(this);
		}
		TypeReferenceExpression _BaseType;
		int _Rank;
		TypeReferenceType _TypeReferenceType;
		bool _IsVolatile;
		bool _IsNullable;
		bool _IsManaged;
		bool _IsDynamic;
		bool _IsConst;
		ExpressionCollection _ArrayBounds;
		Expression _BasedPointer;

		/// <summary>The pointer a Visual C++ based pointer is relative to (__based(p) in int __based(p) *q), or null.</summary>
		public Expression BasedPointer { get { return _BasedPointer; } set { _BasedPointer = value; } }

		public TypeReferenceExpression()
		{
			_ArrayBounds = CreateOwnedList<ExpressionCollection>();
		}
		public TypeReferenceExpression(string name)
			: base(name)
		{
			_ArrayBounds = CreateOwnedList<ExpressionCollection>();
		}
		public TypeReferenceExpression(string name, SourceRange range)
			: base(name, range)
		{
			_ArrayBounds = CreateOwnedList<ExpressionCollection>();
		}
		public TypeReferenceExpression(Expression qualifier, string name, SourceRange range)
			: base(name, range)
		{
			// The bounds list first: setting the qualifier walks the owned parts, the bounds among them.
			_ArrayBounds = CreateOwnedList<ExpressionCollection>();
			Qualifier = qualifier;
		}
		/// <summary>A type reached through a qualifying type (Qualifier.Name).</summary>
		public TypeReferenceExpression(string name, SourceRange range, TypeReferenceExpression qualifier)
			: this(qualifier, name, range)
		{
		}
		/// <summary>A generic type with its type arguments (Name&lt;arguments&gt;).</summary>
		public TypeReferenceExpression(string name, ICollection typeArguments, SourceRange range)
			: this(name, range)
		{
			if (typeArguments != null)
				foreach (object argument in typeArguments)
					AddTypeArgument(argument as TypeReferenceExpression);
		}
		/// <summary>The nullable form of <paramref name="baseType"/> (T?) when <paramref name="isNullable"/>.</summary>
		public TypeReferenceExpression(TypeReferenceExpression baseType, bool isNullable)
			: this(baseType, isNullable ? TypeReferenceType.Nullable : TypeReferenceType.Normal)
		{
		}
		/// <summary>A form of <paramref name="baseType"/> with the bounds written (an array with its sizes).</summary>
		public TypeReferenceExpression(TypeReferenceExpression baseType, TypeReferenceType typeReferenceType, ICollection arrayBounds)
			: this(baseType, typeReferenceType)
		{
			if (arrayBounds != null)
				ArrayBounds = new ExpressionCollection(arrayBounds);
			if (typeReferenceType == TypeReferenceType.Array)
				_Rank = Math.Max(1, _ArrayBounds.Count);
		}
		/// <summary>An array of <paramref name="baseType"/> with the given rank (1 for T[], 2 for T[,]).</summary>
		public TypeReferenceExpression(TypeReferenceExpression baseType, int rank)
			: this()
		{
			BaseType = baseType;
			_Rank = rank;
			_TypeReferenceType = TypeReferenceType.Array;
			if (baseType != null)
				Name = baseType.Name;
		}
		/// <summary>A type made of <paramref name="baseType"/>, whose form (TypeReferenceType) is set after.</summary>
		public TypeReferenceExpression(TypeReferenceExpression baseType)
			: this(baseType, TypeReferenceType.Normal)
		{
		}
		/// <summary>A pointer, reference, managed handle or nullable form of <paramref name="baseType"/>.</summary>
		public TypeReferenceExpression(TypeReferenceExpression baseType, TypeReferenceType typeReferenceType)
			: this()
		{
			BaseType = baseType;
			_TypeReferenceType = typeReferenceType;
			if (baseType != null)
				Name = baseType.Name;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.TypeReferenceExpression; } }

		/// <summary>The type an array, pointer, reference or nullable type is made of; null for a named type.</summary>
		public TypeReferenceExpression BaseType
		{
			get { return _BaseType; }
			set { SetOwnedPart(ref _BaseType, value); }
		}
		public bool HasElementType { get { return _BaseType != null; } }
		public TypeReferenceType TypeReferenceType
		{
			get { return _TypeReferenceType; }
			set { _TypeReferenceType = value; }
		}
		/// <summary>The number of dimensions of an array type (1 for T[], 2 for T[,]); 0 for other types.</summary>
		public int Rank
		{
			get { return _Rank; }
			set { _Rank = value; }
		}
		public bool IsArrayType { get { return _Rank > 0 || _TypeReferenceType == TypeReferenceType.Array; } }
		public bool IsPointerType { get { return _TypeReferenceType == TypeReferenceType.Pointer; } }
		public bool IsReferenceType { get { return _TypeReferenceType == TypeReferenceType.Reference; } }
		/// <summary>T? (set, or made with TypeReferenceType.Nullable).</summary>
		public bool IsNullable
		{
			get { return _IsNullable || _TypeReferenceType == TypeReferenceType.Nullable; }
			set { _IsNullable = value; }
		}
		/// <summary>A managed handle, T^ (set, or made with TypeReferenceType.Managed).</summary>
		public bool IsManaged
		{
			get { return _IsManaged || _TypeReferenceType == TypeReferenceType.Managed; }
			set { _IsManaged = value; }
		}
		/// <summary>The dynamic type (set, made with TypeReferenceType.Dynamic, or named dynamic).</summary>
		public bool IsDynamic
		{
			get { return _IsDynamic || _TypeReferenceType == TypeReferenceType.Dynamic || (Qualifier == null && Name == "dynamic"); }
			set { _IsDynamic = value; }
		}
		public bool IsVolatile
		{
			get { return _IsVolatile; }
			set { _IsVolatile = value; }
		}
		public bool IsConst
		{
			get { return _IsConst; }
			set { _IsConst = value; }
		}
		/// <summary>The sizes written in an array type (Integer(9) in Visual Basic); empty where none is written.</summary>
		public ExpressionCollection ArrayBounds
		{
			get { return _ArrayBounds; }
			set { FillOwnedList(_ArrayBounds, value); }
		}
		/// <summary>Attaches the type this one is made of, keeping this type's own name.</summary>
		public void SetBaseTypeAfterCreation(TypeReferenceExpression baseType)
		{
			BaseType = baseType;
		}

		/// <summary>True when the type is written with that full name, or with the keyword of that built-in type (int for System.Int32); Is(resolver, name) also finds it through usings and aliases.</summary>
		public bool Is(string fullTypeName)
		{
			if (string.IsNullOrEmpty(fullTypeName) || HasElementType || IsGeneric)
				return false;
			PrimitiveType primitive = PrimitiveTypeUtils.ToPrimitiveType(FullSignature);
			return FullSignature == fullTypeName || (primitive != PrimitiveType.Unknown && primitive == PrimitiveTypeUtils.ToPrimitiveType(fullTypeName));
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
			if (Is(fullTypeName))
				return true;
			ITypeElement type = resolver.GetDeclaration(this) as ITypeElement;
			return type != null && type.Is(fullTypeName);
		}
		/// <summary>True when the type is a type parameter of <paramref name="generic"/> itself (T, not T[] or List&lt;T&gt;).</summary>
		public bool IsTypeParameter(IGenericElement generic)
		{
			if (generic == null || !generic.IsGeneric || HasElementType || IsGeneric || Qualifier != null)
				return false;
			foreach (ITypeParameter parameter in generic.TypeParameters)
				if (parameter.Name == Name)
					return true;
			return false;
		}
		/// <summary>The type an array, pointer or reference type is made of, through all its layers; the type itself for other types.</summary>
		public TypeReferenceExpression GetElementType()
		{
			TypeReferenceExpression type = this;
			while (type._BaseType != null)
				type = type._BaseType;
			return type;
		}
		/// <summary>A new array type of this type with the given rank; this type becomes its base type.</summary>
		public TypeReferenceExpression CreateArrayReference(int rank)
		{
			return new TypeReferenceExpression(this, rank);
		}

		/// <summary>
		/// True when the type is a type parameter of <paramref name="generic"/>, or is built from one
		/// (as a type argument, or as the element type of an array, pointer or nullable type).
		/// </summary>
		public bool UsesTypeParameters(IGenericElement generic)
		{
			if (generic == null || !generic.IsGeneric)
				return false;
			foreach (TypeReferenceExpression argument in TypeArguments)
				if (argument.UsesTypeParameters(generic))
					return true;
			if (_BaseType != null)
				return _BaseType.UsesTypeParameters(generic);
			foreach (ITypeParameter parameter in generic.TypeParameters)
				if (parameter.Name == Name)
					return true;
			return false;
		}

		/// <summary>The name as written: the qualified name with type arguments, and [] for an array.</summary>
		public override string ToString()
		{
			string baseText = _BaseType != null ? _BaseType.ToString() : Name;
			if (IsArrayType)
				return baseText + "[" + new string(',', Math.Max(_Rank - 1, 0)) + "]";
			if (IsPointerType)
				return baseText + "*";
			if (IsNullable)
				return baseText + "?";
			string result = FullSignature;
			if (IsGeneric)
			{
				string[] arguments = new string[TypeArguments.Count];
				for (int i = 0; i < arguments.Length; i++)
					arguments[i] = TypeArguments[i].ToString();
				result += "<" + string.Join(", ", arguments) + ">";
			}
			return result;
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			parts.Add(_BaseType);
			base.GetOwnedParts(parts);
			foreach (Expression bound in _ArrayBounds)
				parts.Add(bound);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			if (_BaseType == oldElement)
				_BaseType = newElement as TypeReferenceExpression;
			base.ReplaceOwnedReference(oldElement, newElement);
			int index = _ArrayBounds.IndexOf(oldElement);
			if (index >= 0)
				ReplaceInOwnedList(_ArrayBounds, index, newElement as Expression);
		}
		protected internal override bool HasSameDataAs(LanguageElement other)
		{
			TypeReferenceExpression type = (TypeReferenceExpression)other;
			return _Rank == type._Rank && _TypeReferenceType == type._TypeReferenceType && _IsVolatile == type._IsVolatile && _IsConst == type._IsConst
				&& IsNullable == type.IsNullable && IsManaged == type.IsManaged;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			TypeReferenceExpression type = source as TypeReferenceExpression;
			_ArrayBounds = CloneOwnedList(type, type == null ? null : type._ArrayBounds);
			if (type == null)
				return;
			_IsConst = type._IsConst;
			_BaseType = GetClonedNode(type, type._BaseType) as TypeReferenceExpression;
			_Rank = type._Rank;
			_TypeReferenceType = type._TypeReferenceType;
			_IsVolatile = type._IsVolatile;
			_IsNullable = type._IsNullable;
			_IsManaged = type._IsManaged;
			_IsDynamic = type._IsDynamic;
		}
		ITypeReferenceExpression ITypeReferenceExpression.BaseType { get { return _BaseType; } }
		ITypeReferenceExpression ITypeReferenceExpression.GetElementType() { return GetElementType(); }
		ITypeReferenceExpression ITypeReferenceExpression.CreateArrayReference(int rank) { return CreateArrayReference(rank); }
	}
}
