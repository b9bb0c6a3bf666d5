using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A C++ bit field (int flags : 3;): the width is a detail node.</summary>
	[Serializable]
	public class BitFieldVariable : Variable
	{
		Expression _BitFieldSize;

		public BitFieldVariable()
		{
		}
		public BitFieldVariable(string type, string name, Expression bitFieldSize)
			: base(type, name)
		{
			BitFieldSize = bitFieldSize;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.BitFieldVariable; } }
		public override bool IsBitField { get { return true; } }

		/// <summary>The number of bits (3 in int flags : 3), or null.</summary>
		public Expression BitFieldSize
		{
			get { return _BitFieldSize; }
			set { BitFieldParts.Set(this, ref _BitFieldSize, value); }
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			BitFieldVariable variable = source as BitFieldVariable;
			if (variable != null)
				_BitFieldSize = GetClonedReference(variable, variable._BitFieldSize);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			if (oldElement == _BitFieldSize)
				_BitFieldSize = newElement as Expression;
		}
	}

	/// <summary>A volatile C++ bit field (volatile int flags : 3;).</summary>
	[Serializable]
	public class BitFieldVolatile : BitFieldVariable
	{
		public BitFieldVolatile()
		{
		}
		public BitFieldVolatile(string type, string name, Expression bitFieldSize)
			: base(type, name, bitFieldSize)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.BitFieldVolatile; } }
		public override bool IsVolatile { get { return true; } set { } }
	}

	/// <summary>A constant C++ bit field (const int flags : 3 = 1;): the width and the value are detail nodes.</summary>
	[Serializable]
	public class BitFieldConst : Const
	{
		Expression _BitFieldSize;

		public BitFieldConst()
		{
		}
		public BitFieldConst(string type, string name, Expression expression, Expression bitFieldSize)
			: base(type, name, expression)
		{
			BitFieldSize = bitFieldSize;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.BitFieldConst; } }
		public override bool IsBitField { get { return true; } }

		/// <summary>The number of bits, or null.</summary>
		public Expression BitFieldSize
		{
			get { return _BitFieldSize; }
			set { BitFieldParts.Set(this, ref _BitFieldSize, value); }
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			BitFieldConst constant = source as BitFieldConst;
			if (constant != null)
				_BitFieldSize = GetClonedReference(constant, constant._BitFieldSize);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			if (oldElement == _BitFieldSize)
				_BitFieldSize = newElement as Expression;
		}
	}

	static class BitFieldParts
	{
		/// <summary>Replaces the detail node held in <paramref name="field"/> by <paramref name="value"/>.</summary>
		internal static void Set(LanguageElement owner, ref Expression field, Expression value)
		{
			if (field != null)
				owner.RemoveDetailNode(field);
			field = value;
			if (value != null)
				owner.AddDetailNode(value);
		}
	}
}
