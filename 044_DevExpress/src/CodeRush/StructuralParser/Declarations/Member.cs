using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A member of a type: method, property, event, field, variable or parameter. Its declared type
	/// is a detail node (MemberTypeReference); MemberType is that type's name.
	/// </summary>
	[Serializable]
	public abstract partial class Member : AccessSpecifiedElement, IMemberElement
	{
		TypeReferenceExpression _MemberTypeReference;
		ExpressionCollection _ImplementsExpressions;
		ExpressionCollection _HandlesExpressions;
		BaseVariable _ImplicitVariable;
		SourceRange _TypeRange;

		protected Member()
		{
		}
		protected Member(string name)
		{
			Name = name ?? string.Empty;
		}
		protected Member(string type, string name)
			: this(name)
		{
			MemberType = type;
		}

		public override bool IsMember { get { return true; } }

		#region Type
		public TypeReferenceExpression MemberTypeReference { get { return _MemberTypeReference; } set { SetMemberTypeReference(value); } }
		public void SetMemberTypeReference(TypeReferenceExpression type)
		{
			if (_MemberTypeReference != null)
				RemoveDetailNode(_MemberTypeReference);
			_MemberTypeReference = type;
			if (type != null)
				AddDetailNode(type);
		}
		/// <summary>The range of the declared type in the source.</summary>
		public SourceRange TypeRange { get { return _TypeRange; } set { _TypeRange = value; } }
		/// <summary>The declared type's name as written; setting it replaces the type reference (an empty name removes it).</summary>
		public string MemberType
		{
			get { return SignatureBuilder.TypeText(_MemberTypeReference); }
			set { SetMemberTypeReference(string.IsNullOrEmpty(value) ? null : new TypeReferenceExpression(value)); }
		}
		#endregion

		#region Explicit interface implementation
		/// <summary>The qualifier of an explicitly implemented member's name (IFoo in IFoo.Bar), or null.</summary>
		IExpression IMemberElement.NameQualifier { get { return NameQualifier; } }
		/// <summary>The members named in a Visual Basic Implements clause (Implements IFoo.Bar); changing the list changes the member.</summary>
		public ExpressionCollection ImplementsExpressions
		{
			get
			{
				if (_ImplementsExpressions == null)
					_ImplementsExpressions = CreateOwnedList<ExpressionCollection>();
				return _ImplementsExpressions;
			}
		}
		System.Collections.Specialized.StringCollection _Implements;
		/// <summary>The names of the interface members the member implements, as text (beside ImplementsExpressions).</summary>
		public System.Collections.Specialized.StringCollection Implements
		{
			get
			{
				if (_Implements == null)
					_Implements = new System.Collections.Specialized.StringCollection();
				return _Implements;
			}
		}
		public void AddImplementsExpression(Expression expression)
		{
			ImplementsExpressions.Add(expression);
		}
		/// <summary>The events named in a Visual Basic Handles clause (Handles Button1.Click); changing the list changes the member.</summary>
		public ExpressionCollection HandlesExpressions
		{
			get
			{
				if (_HandlesExpressions == null)
					_HandlesExpressions = CreateOwnedList<ExpressionCollection>();
				return _HandlesExpressions;
			}
		}
		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			base.GetOwnedParts(parts);
			if (_ImplementsExpressions != null)
				foreach (Expression expression in _ImplementsExpressions)
					parts.Add(expression);
			if (_HandlesExpressions != null)
				foreach (Expression expression in _HandlesExpressions)
					parts.Add(expression);
		}
		/// <summary>The Implements clause's members, else the explicit qualifier.</summary>
		IExpressionCollection IMemberElement.Implements
		{
			get
			{
				ExpressionCollection result = new ExpressionCollection();
				if (_ImplementsExpressions != null)
					result.AddRange(_ImplementsExpressions);
				if (NameQualifier != null)
					result.Add(NameQualifier);
				return result;
			}
		}
		#endregion

		#region Implicit variable
		/// <summary>
		/// The variable Visual Basic declares for a method or accessor without writing it (a
		/// function's result named like the function, a setter's Value); its parent is the member.
		/// </summary>
		public BaseVariable ImplicitVariable
		{
			get { return _ImplicitVariable; }
			set
			{
				_ImplicitVariable = value;
				if (value != null)
					value.SetParent(this);
			}
		}
		public bool HasImplicitVariable { get { return _ImplicitVariable != null; } }
		#endregion

		/// <summary>The member's name with its parameter types, which tells overloads apart (see SignatureBuilder).</summary>
		public string Signature { get { return SignatureBuilder.GetSignature(this); } }

		public override string ToString()
		{
			return Signature;
		}

		#region Tree links
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			Member member = source as Member;
			if (member == null)
				return;
			_MemberTypeReference = GetClonedReference(member, member._MemberTypeReference);
			_ImplementsExpressions = member._ImplementsExpressions == null ? null : CloneOwnedList(member, member._ImplementsExpressions);
			_HandlesExpressions = member._HandlesExpressions == null ? null : CloneOwnedList(member, member._HandlesExpressions);
			_Implements = null;
			if (member._Implements != null)
				foreach (string name in member._Implements)
					Implements.Add(name);
			ImplicitVariable = member._ImplicitVariable == null ? null : (BaseVariable)member._ImplicitVariable.Clone(options);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			if (oldElement == _MemberTypeReference)
				_MemberTypeReference = newElement as TypeReferenceExpression;
			int index = _ImplementsExpressions == null ? -1 : _ImplementsExpressions.IndexOf(oldElement);
			if (index >= 0)
				ReplaceInOwnedList(_ImplementsExpressions, index, newElement as Expression);
			index = _HandlesExpressions == null ? -1 : _HandlesExpressions.IndexOf(oldElement);
			if (index >= 0)
				ReplaceInOwnedList(_HandlesExpressions, index, newElement as Expression);
		}
		#endregion

		#region Characteristics
		/// <summary>True when the member has any of the characteristics given.</summary>
		public bool HasCharacteristics(MethodCharacteristics characteristics)
		{
			return ((GetCharacteristics() | GetAskedCharacteristics(characteristics)) & characteristics) != 0;
		}
		MethodCharacteristics GetCharacteristics()
		{
			MethodCharacteristics result = MethodCharacteristics.None;
			if (!IsStatic)
				result |= MethodCharacteristics.IsInstanceMethod;
			if (IsAbstract)
				result |= MethodCharacteristics.Abstract;
			if (IsVirtual)
				result |= MethodCharacteristics.Virtual;
			if (IsOverride)
				result |= MethodCharacteristics.Override;
			if (IsExtern)
				result |= MethodCharacteristics.Extern;
			if (IsIterator)
				result |= MethodCharacteristics.Iterator;
			Method method = this as Method;
			if (method != null)
			{
				if (!string.IsNullOrEmpty(method.Alias))
					result |= MethodCharacteristics.ExternAlias;
				if (method.IsConstructor)
					result |= MethodCharacteristics.Constructor;
				if (method.IsDestructor)
					result |= MethodCharacteristics.Destructor;
				if (SourceModelUtils.IsEventHandler(method))
					result |= MethodCharacteristics.EventHandler;
				if (method.IsClassOperator)
					result |= MethodCharacteristics.OperatorOverload;
				if (method.MethodType == MethodTypeEnum.Property || method.MethodType == MethodTypeEnum.Event)
					result |= MethodCharacteristics.Resolver;
				if (method.MethodType == MethodTypeEnum.Property && method.Name.StartsWith("get_"))
					result |= MethodCharacteristics.Getter;
				if (method.InsideInterface)
					result |= MethodCharacteristics.Signature;
				if (SourceModelUtils.IsTestMethod(method))
					result |= MethodCharacteristics.Test;
			}
			if (this is Get)
				result |= MethodCharacteristics.GetAccessor | MethodCharacteristics.Access;
			else if (this is Set)
				result |= MethodCharacteristics.SetAccessor | MethodCharacteristics.Access;
			else if (this is EventAccessor)
				result |= MethodCharacteristics.Event | MethodCharacteristics.Access;
			return result;
		}
		#endregion
	}
}