using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// An anonymous method (delegate (int x) { ... }); the lambda and the anonymous constructor
	/// derive from it. Holds its parameters and the statements of its body.
	/// </summary>
	[Serializable]
	class LiteAnonymousMethodExpression : LiteExpression, IAnonymousMethodExpression
	{
		// Bits of the shared _Flags byte (0 is the fake-node flag).
		const byte IsAsynchronousBit = 2;
		const byte ParameterListOmittedBit = 3;
		string _Name;
		LiteParameterElementCollection _ParameterList;
		IElementCollection _ChildrenList;
		TextRange _Range;

		public LiteAnonymousMethodExpression()
		{
		}

		/// <summary>A function is a script's scope: it keeps its whole range, as an object initializer does.</summary>
		public override void AddLocation(SourceFile file, TextRange range, TextRange nameRange)
		{
			base.AddLocation(file, range, nameRange);
			_Range = range;
		}
		public override void RemoveLocationAt(int index)
		{
			base.RemoveLocationAt(index);
			_Range = new TextRange(-1, -1, -1, -1);
		}

		protected override void Accept(IElementVisitor visitor)
		{
			if (_ParameterList != null)
				LiteModelUtils.VisitNodeList(_ParameterList, visitor);
			if (_ChildrenList != null)
				LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_ParameterList != null)
				foreach (IElement parameter in _ParameterList)
					yield return parameter;
			if (_ChildrenList != null)
				foreach (IElement child in _ChildrenList)
					yield return child;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteAnonymousMethodExpression method = source as LiteAnonymousMethodExpression;
			if (method == null)
				return;
			_Name = method._Name;
			_Range = method._Range.Clone();
			if (method._ParameterList != null)
			{
				_ParameterList = method._ParameterList.DeepClone(options) as LiteParameterElementCollection;
				SetParent(_ParameterList);
			}
			if (method._ChildrenList != null)
			{
				_ChildrenList = method._ChildrenList.DeepClone(options);
				SetParent(_ChildrenList);
			}
		}
		public override void AddChild(LiteElement element)
		{
			if (element == null)
				return;
			if (_ChildrenList == null)
				_ChildrenList = new IElementCollection();
			LiteElementHelper.AddElement(this, _ChildrenList, element);
		}
		public void AddParameters(LiteParameterElementCollection parameters)
		{
			if (parameters == null)
				return;
			if (_ParameterList == null)
				_ParameterList = new LiteParameterElementCollection();
			LiteElementHelper.AddElements(this, _ParameterList, parameters);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (LiteElementHelper.Contains(_ParameterList, oldElement))
				LiteElementHelper.Replace(_ParameterList, oldElement, newElement);
			else if (LiteElementHelper.Contains(_ChildrenList, oldElement))
				LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteAnonymousMethodExpression result = new LiteAnonymousMethodExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve((IAnonymousMethodExpression)this);
		}
		/// <summary>Order: solid element data, parameters, body, range.</summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, _ParameterList);
			LiteElement.Write(writer, _ChildrenList);
			WriteRange(writer, _Range);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			ReadElements(ref _ParameterList, reader, FirstSourceFile);
			ReadElements(ref _ChildrenList, reader, FirstSourceFile);
			_Range = ReadRange(reader);
		}

		public override string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		public IParameterElementCollection Parameters
		{
			get { return _ParameterList == null ? EmptyLiteElements.EmptyIParameterElementCollection : _ParameterList; }
		}
		public override IElementCollection CodeChildren
		{
			get { return _ChildrenList == null ? EmptyLiteElements.EmptyIElementCollection : _ChildrenList; }
		}
		public bool IsAsynchronous
		{
			get { return LiteElementHelper.BitIsSet(_Flags, IsAsynchronousBit); }
			set { LiteElementHelper.ChangeBit(ref _Flags, IsAsynchronousBit, value); }
		}
		public virtual bool ParameterListOmitted
		{
			get { return LiteElementHelper.BitIsSet(_Flags, ParameterListOmittedBit); }
			set { LiteElementHelper.ChangeBit(ref _Flags, ParameterListOmittedBit, value); }
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.AnonymousMethodExpression; } }
		public override int ImageIndex { get { return 29; } }
		public override ITextRangeCollection Ranges
		{
			get
			{
				if (_Range.IsEmpty)
					return EmptyLiteElements.EmptyTextRangeCollection;
				TextRangeCollection result = new TextRangeCollection();
				result.Add(_Range);
				return result;
			}
		}
		public override TextRange FirstRange { get { return _Range; } }
	}

	/// <summary>condition ? a : b; the Visual Basic If operator derives from it.</summary>
	[Serializable]
	class LiteConditionalExpression : LiteExpression, IConditionalExpression
	{
		LiteExpression _Condition;
		LiteExpression _TrueExpression;
		LiteExpression _FalseExpression;

		public LiteConditionalExpression()
		{
		}
		public LiteConditionalExpression(LiteExpression condition, LiteExpression trueExpression, LiteExpression falseExpression)
		{
			SetPart(ref _Condition, condition);
			SetPart(ref _TrueExpression, trueExpression);
			SetPart(ref _FalseExpression, falseExpression);
		}

		void SetPart(ref LiteExpression field, LiteExpression value)
		{
			field = value;
			if (field != null)
				field.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Condition != null)
				visitor.Visit(_Condition);
			if (_TrueExpression != null)
				visitor.Visit(_TrueExpression);
			if (_FalseExpression != null)
				visitor.Visit(_FalseExpression);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Condition != null)
				yield return _Condition;
			if (_TrueExpression != null)
				yield return _TrueExpression;
			if (_FalseExpression != null)
				yield return _FalseExpression;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteConditionalExpression conditional = source as LiteConditionalExpression;
			if (conditional == null)
				return;
			if (conditional._Condition != null)
				SetPart(ref _Condition, conditional._Condition.Clone(options) as LiteExpression);
			if (conditional._TrueExpression != null)
				SetPart(ref _TrueExpression, conditional._TrueExpression.Clone(options) as LiteExpression);
			if (conditional._FalseExpression != null)
				SetPart(ref _FalseExpression, conditional._FalseExpression.Clone(options) as LiteExpression);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (oldElement == _Condition)
				SetPart(ref _Condition, newElement as LiteExpression);
			else if (oldElement == _TrueExpression)
				SetPart(ref _TrueExpression, newElement as LiteExpression);
			else if (oldElement == _FalseExpression)
				SetPart(ref _FalseExpression, newElement as LiteExpression);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteConditionalExpression result = new LiteConditionalExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve((IConditionalExpression)this);
		}
		/// <summary>Order: solid element data, condition, true branch, false branch.</summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, _Condition);
			LiteElement.Write(writer, _TrueExpression);
			LiteElement.Write(writer, _FalseExpression);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetPart(ref _Condition, LiteElement.Read(reader, FirstSourceFile) as LiteExpression);
			SetPart(ref _TrueExpression, LiteElement.Read(reader, FirstSourceFile) as LiteExpression);
			SetPart(ref _FalseExpression, LiteElement.Read(reader, FirstSourceFile) as LiteExpression);
		}

		public IExpression Condition { get { return _Condition; } }
		public IExpression TrueExpression { get { return _TrueExpression; } }
		public IExpression FalseExpression { get { return _FalseExpression; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.ConditionalExpression; } }
		public override int ImageIndex { get { return 101; } }
	}
}
