using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A type named in code (int, System.String, List&lt;T&gt;). An array type (int[]) keeps its
	/// element type as BaseType and its rank; a simple or qualified name has no base type.
	/// </summary>
	[Serializable]
	public class TypeReferenceExpression : ReferenceExpressionBase, ITypeReferenceExpression
	{
		TypeReferenceExpression _BaseType;
		int _Rank;
		TypeReferenceType _TypeReferenceType;
		bool _IsVolatile;
		bool _IsNullable;
		bool _IsManaged;
		bool _IsDynamic;

		public TypeReferenceExpression()
		{
		}
		public TypeReferenceExpression(string name)
			: base(name)
		{
		}
		public TypeReferenceExpression(string name, SourceRange range)
			: base(name, range)
		{
		}
		public TypeReferenceExpression(Expression qualifier, string name, SourceRange range)
			: base(qualifier, name, range)
		{
		}
		/// <summary>An array of <paramref name="baseType"/> with the given rank (1 for T[], 2 for T[,]).</summary>
		public TypeReferenceExpression(TypeReferenceExpression baseType, int rank)
		{
			BaseType = baseType;
			_Rank = rank;
			_TypeReferenceType = TypeReferenceType.Array;
			if (baseType != null)
				Name = baseType.Name;
		}
		/// <summary>A pointer, reference, managed handle or nullable form of <paramref name="baseType"/>.</summary>
		public TypeReferenceExpression(TypeReferenceExpression baseType, TypeReferenceType typeReferenceType)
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
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			if (_BaseType == oldElement)
				_BaseType = newElement as TypeReferenceExpression;
			base.ReplaceOwnedReference(oldElement, newElement);
		}
		protected internal override bool HasSameDataAs(LanguageElement other)
		{
			TypeReferenceExpression type = (TypeReferenceExpression)other;
			return _Rank == type._Rank && _TypeReferenceType == type._TypeReferenceType && _IsVolatile == type._IsVolatile
				&& IsNullable == type.IsNullable && IsManaged == type.IsManaged;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			TypeReferenceExpression type = source as TypeReferenceExpression;
			if (type == null)
				return;
			_BaseType = GetClonedNode(type, type._BaseType) as TypeReferenceExpression;
			_Rank = type._Rank;
			_TypeReferenceType = type._TypeReferenceType;
			_IsVolatile = type._IsVolatile;
			_IsNullable = type._IsNullable;
			_IsManaged = type._IsManaged;
			_IsDynamic = type._IsDynamic;
		}
		ITypeReferenceExpression ITypeReferenceExpression.BaseType { get { return _BaseType; } }
	}
}
