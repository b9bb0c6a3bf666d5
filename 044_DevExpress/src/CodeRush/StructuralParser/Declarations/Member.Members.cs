namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class Member
	{
		/// <summary>
		/// Whether the member's block was opened and never closed: its closing delimiter is missing (no range,
		/// or the zero-width token the parser puts in its place).
		/// </summary>
		public bool Unclosed
		{
			get
			{
				SourceRange start = BlockStart;
				SourceRange end = BlockEnd;
				return !start.IsEmpty && !start.IsPoint && (end.IsEmpty || end.IsPoint);
			}
		}

		/// <summary>How many members the member's Implements clause names (Visual Basic's Implements IFoo.Bar).</summary>
		public int ImplementsCount { get { return _ImplementsExpressions == null ? 0 : _ImplementsExpressions.Count; } }
		/// <summary>Takes a member's name out of the Implements clause.</summary>
		public void RemoveImplementsExpression(Expression expression)
		{
			if (_ImplementsExpressions != null)
				_ImplementsExpressions.Remove(expression);
		}

		/// <summary>
		/// The characteristics that take a lookup, computed only where they are asked: an extension method, a private
		/// member, a method that implements an interface member without naming it (no explicit qualifier, no Implements).
		/// </summary>
		MethodCharacteristics GetAskedCharacteristics(MethodCharacteristics asked)
		{
			MethodCharacteristics result = MethodCharacteristics.None;
			Method method = this as Method;
			if ((asked & MethodCharacteristics.Private) != 0 && Visibility == MemberVisibility.Private)
				result |= MethodCharacteristics.Private;
			if (method == null)
				return result;
			if ((asked & MethodCharacteristics.IsExtension) != 0 && method.IsExtensionMethod())
				result |= MethodCharacteristics.IsExtension;
			if ((asked & MethodCharacteristics.ImplicitImplementation) != 0 && method.NameQualifier == null
				&& (method.ImplementsExpressions == null || method.ImplementsExpressions.Count == 0)
				&& ParserServices.HasSourceTreeResolver && SourceModelUtils.IsInterfaceImplementedMember(method))
				result |= MethodCharacteristics.ImplicitImplementation;
			return result;
		}

		/// <summary>The range of the static (Visual Basic: Shared) keyword as written; empty when the member has none.</summary>
		public SourceRange StaticRange { get; set; }
	}
}
