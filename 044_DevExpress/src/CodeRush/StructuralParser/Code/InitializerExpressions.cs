using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A list of initializers in braces; the base of object and array initializers.</summary>
	[Serializable]
	public abstract class InitializerExpressionBase : Expression
	{
		ExpressionCollection _Initializers;

		protected InitializerExpressionBase()
		{
			_Initializers = CreateOwnedList<ExpressionCollection>();
		}
		protected InitializerExpressionBase(ICollection initializers)
			: this()
		{
			if (initializers != null)
				_Initializers.AddRange(initializers);
		}

		public ExpressionCollection Initializers
		{
			get { return _Initializers; }
			set { FillOwnedList(_Initializers, value); }
		}
		public void AddInitializer(Expression initializer)
		{
			if (initializer != null)
				_Initializers.Add(initializer);
		}
		public void AddInitializers(ICollection initializers)
		{
			if (initializers != null)
				foreach (object initializer in initializers)
					AddInitializer(initializer as Expression);
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			foreach (Expression initializer in _Initializers)
				parts.Add(initializer);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			int index = _Initializers.IndexOf(oldElement);
			if (index >= 0)
				ReplaceInOwnedList(_Initializers, index, newElement as Expression);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			InitializerExpressionBase initializer = source as InitializerExpressionBase;
			_Initializers = CloneOwnedList(initializer, initializer == null ? null : initializer._Initializers);
		}
	}

	/// <summary>{ A = 1, B = 2 } after an object creation.</summary>
	[Serializable]
	public class ObjectInitializerExpression : InitializerExpressionBase, IObjectInitializerExpression
	{
		public ObjectInitializerExpression()
		{
		}
		public ObjectInitializerExpression(ICollection initializers)
			: base(initializers)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ObjectInitializerExpression; } }

		IExpressionCollection IObjectInitializerExpression.Initializers { get { return Initializers; } }
	}

	/// <summary>{ 1, 2, 3 } of an array creation.</summary>
	[Serializable]
	public class ArrayInitializerExpression : InitializerExpressionBase, IArrayInitializerExpression
	{
		public ArrayInitializerExpression()
		{
		}
		public ArrayInitializerExpression(ICollection initializers)
			: base(initializers)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ArrayInitializerExpression; } }

		IExpressionCollection IArrayInitializerExpression.Initializers { get { return Initializers; } }
	}

	/// <summary>new T[dimensions] { initializer }: the element type, the sizes, then the initializer.</summary>
	[Serializable]
	public class ArrayCreateExpression : Expression, IArrayCreateExpression
	{
		TypeReferenceExpression _BaseType;
		ExpressionCollection _Dimensions;
		ArrayInitializerExpression _Initializer;
		bool _IsStackAlloc;

		public ArrayCreateExpression()
		{
			_Dimensions = CreateOwnedList<ExpressionCollection>();
		}
		public ArrayCreateExpression(TypeReferenceExpression baseType)
			: this()
		{
			BaseType = baseType;
		}
		public ArrayCreateExpression(TypeReferenceExpression baseType, ICollection dimensions)
			: this(baseType)
		{
			if (dimensions != null)
				_Dimensions.AddRange(dimensions);
		}
		public ArrayCreateExpression(TypeReferenceExpression baseType, ICollection dimensions, ArrayInitializerExpression initializer)
			: this(baseType, dimensions)
		{
			Initializer = initializer;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ArrayCreateExpression; } }
		/// <summary>Managed C++: created with __nogc new; and where a __gc or __nogc stands.</summary>
		public bool HasNOGCModifier { get; set; }
		public ArrayKindModifier ArrayKind { get; set; }

		/// <summary>The type of the array's elements.</summary>
		public TypeReferenceExpression BaseType
		{
			get { return _BaseType; }
			set { SetOwnedPart(ref _BaseType, value); }
		}
		public ExpressionCollection Dimensions
		{
			get { return _Dimensions; }
			set { FillOwnedList(_Dimensions, value); }
		}
		public ArrayInitializerExpression Initializer
		{
			get { return _Initializer; }
			set { SetOwnedPart(ref _Initializer, value); }
		}
		/// <summary>True for stackalloc T[n].</summary>
		public bool IsStackAlloc
		{
			get { return _IsStackAlloc; }
			set { _IsStackAlloc = value; }
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			parts.Add(_BaseType);
			foreach (Expression dimension in _Dimensions)
				parts.Add(dimension);
			parts.Add(_Initializer);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			if (_BaseType == oldElement)
				_BaseType = newElement as TypeReferenceExpression;
			if (_Initializer == oldElement)
				_Initializer = newElement as ArrayInitializerExpression;
			int index = _Dimensions.IndexOf(oldElement);
			if (index >= 0)
				ReplaceInOwnedList(_Dimensions, index, newElement as Expression);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ArrayCreateExpression creation = source as ArrayCreateExpression;
			_BaseType = creation == null ? null : GetClonedNode(creation, creation._BaseType) as TypeReferenceExpression;
			_Initializer = creation == null ? null : GetClonedNode(creation, creation._Initializer) as ArrayInitializerExpression;
			_Dimensions = CloneOwnedList(creation, creation == null ? null : creation._Dimensions);
			_IsStackAlloc = creation != null && creation._IsStackAlloc;
		}

		ITypeReferenceExpression IArrayCreateExpression.BaseType { get { return _BaseType; } }
		IExpressionCollection IArrayCreateExpression.Dimensions { get { return _Dimensions; } }
		IArrayInitializerExpression IArrayCreateExpression.Initializer { get { return _Initializer; } }
	}
}
