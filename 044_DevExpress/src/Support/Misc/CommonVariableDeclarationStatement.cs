using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A light local variable declaration read back from the element caches: its name, kind and
	/// declared type only.
	/// </summary>
	[Serializable]
	internal class CommonVariableDeclarationStatement : CommonElement, ILocalDeclaration
	{
		CommonTypeReferenceElement _Type;

		public CommonVariableDeclarationStatement(string name, LanguageElementType elementType)
			: base(name, elementType)
		{
		}

		/// <summary>A value that is not a CommonTypeReferenceElement is stored as null, as for CommonParameter.</summary>
		public ITypeReferenceExpression Type
		{
			get { return _Type; }
			set { _Type = value as CommonTypeReferenceElement; }
		}

		bool ILocalDeclaration.IsImplicit { get { return false; } }
		bool ILocalDeclaration.IsReturnedValue { get { return false; } }
	}
}
