using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>new T(arguments) { initializer }: the created type, the arguments, then the object initializer.</summary>
	[Serializable]
	public partial class ObjectCreationExpression : Expression, IObjectCreationExpression, IHasArguments
	{
		TypeReferenceExpression _ObjectType;
		ExpressionCollection _Arguments;
		ObjectInitializerExpression _ObjectInitializer;

		public ObjectCreationExpression()
		{
			_Arguments = CreateOwnedList<ExpressionCollection>();
		}
		public ObjectCreationExpression(TypeReferenceExpression objectType)
			: this()
		{
			ObjectType = objectType;
		}
		public ObjectCreationExpression(TypeReferenceExpression objectType, ICollection arguments)
			: this(objectType)
		{
			if (arguments != null)
				_Arguments.AddRange(arguments);
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ObjectCreationExpression; } }
		/// <summary>Managed C++: created with __nogc new, on the native heap.</summary>
		public bool HasNOGCModifier { get; set; }

		public override string Name
		{
			get { return _ObjectType != null ? _ObjectType.Name : base.Name; }
			set { base.Name = value; }
		}
		/// <summary>The range set, else the created type's name range (its name is the type's).</summary>
		public override SourceRange NameRange
		{
			get { return base.NameRange.IsEmpty && _ObjectType != null ? _ObjectType.NameRange : base.NameRange; }
			set { base.NameRange = value; }
		}
		public TypeReferenceExpression ObjectType
		{
			get { return _ObjectType; }
			set { SetOwnedPart(ref _ObjectType, value); }
		}
		public ExpressionCollection Arguments
		{
			get { return _Arguments; }
			set { FillOwnedList(_Arguments, value); }
		}
		public int ArgumentsCount { get { return Arguments.Count; } }
		public void AddArgument(Expression argument)
		{
			if (argument != null)
				_Arguments.Add(argument);
		}
		public void AddArguments(ICollection arguments)
		{
			if (arguments != null)
				_Arguments.AddRange(arguments);
		}
		public ObjectInitializerExpression ObjectInitializer
		{
			get { return _ObjectInitializer; }
			set { SetOwnedPart(ref _ObjectInitializer, value); }
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			parts.Add(_ObjectType);
			foreach (Expression argument in _Arguments)
				parts.Add(argument);
			parts.Add(_ObjectInitializer);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			if (_ObjectType == oldElement)
				_ObjectType = newElement as TypeReferenceExpression;
			if (_ObjectInitializer == oldElement)
				_ObjectInitializer = newElement as ObjectInitializerExpression;
			int index = _Arguments.IndexOf(oldElement);
			if (index >= 0)
				ReplaceInOwnedList(_Arguments, index, newElement as Expression);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ObjectCreationExpression creation = source as ObjectCreationExpression;
			_ObjectType = creation == null ? null : GetClonedNode(creation, creation._ObjectType) as TypeReferenceExpression;
			_ObjectInitializer = creation == null ? null : GetClonedNode(creation, creation._ObjectInitializer) as ObjectInitializerExpression;
			_Arguments = CloneOwnedList(creation, creation == null ? null : creation._Arguments);
		}

		ITypeReferenceExpression IObjectCreationExpression.ObjectType { get { return _ObjectType; } }
		IExpressionCollection IObjectCreationExpression.Arguments { get { return _Arguments; } }
		IObjectInitializerExpression IObjectCreationExpression.ObjectInitializer { get { return _ObjectInitializer; } }
		IExpressionCollection IWithArguments.Args { get { return _Arguments; } }
	}
}
