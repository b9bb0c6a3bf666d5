/*
 * Models a markup extension expression made of a qualifier expression, two ordered lists of
 * positional arguments and initializers, and a text range. The qualifier is always assigned
 * through SetQualifier, which parents it to this element, and cloned lists are passed to
 * SetParent. The lists are created on first add, while the public Arguments and Initializers
 * properties return a shared empty collection in place of null. Name follows the qualifier.
 * Visitors, child walks and binary data all take the parts in the same order: qualifier,
 * arguments, initializers, with the range written before them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
	[Serializable]
	class LiteMarkupExtensionExpression : LiteExpression, IMarkupExtensionExpression
	{
		private LiteExpression _Qualifier;
		private LiteExpressionCollection _Arguments;
		private LiteExpressionCollection _Initializers;
		/// <summary>
		/// Range recorded by the last AddLocation call, or copied by cloning or reading; FirstRange
		/// returns it.
		/// </summary>
		private TextRange _Range;

		public LiteMarkupExtensionExpression() : base()
		{
		}

		public LiteMarkupExtensionExpression(LiteExpression qualifier) : this()
		{
			SetQualifier(qualifier);
		}

		#region LiteExpression implementation

		protected override void Accept(IElementVisitor visitor)
		{
			if (_Qualifier != null)
				visitor.Visit(_Qualifier);
			if (_Arguments != null)
				LiteModelUtils.VisitNodeList(_Arguments, visitor);
			if (_Initializers != null)
				LiteModelUtils.VisitNodeList(_Initializers, visitor);
		}

		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Qualifier != null)
				yield return _Qualifier;
			if (_Arguments != null)
			{
				foreach (var arg in _Arguments)
				{
					yield return (IElement)arg;
				}
			}
			if (_Initializers != null)
			{
				foreach (var init in _Initializers)
				{
					yield return (IElement)init;
				}
			}
			yield break;
		}

		protected void SetQualifier(LiteExpression qualifier)
		{
			_Qualifier = qualifier;
			if (_Qualifier == null)
				return;
			_Qualifier.SetParent(this);
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;

			base.CloneDataFrom(source, options);

			if (!(source is LiteMarkupExtensionExpression))
				return;

			LiteMarkupExtensionExpression literal = (LiteMarkupExtensionExpression)source;

			_Range = literal._Range.Clone();

			if (literal._Qualifier != null)
				SetQualifier(literal._Qualifier.Clone(options) as LiteExpression);

			if (literal._Arguments != null)
			{
				_Arguments = literal._Arguments.DeepClone(options) as LiteExpressionCollection;
				// SetParent is called with the cloned list so that the copies belong to this
				// element and not to the source.
				SetParent(_Arguments);
			}

			if (literal._Initializers != null)
			{
				_Initializers = literal._Initializers.DeepClone(options) as LiteExpressionCollection;
				SetParent(_Initializers);
			}
		}

		public override void AddLocation(SourceFile file, TextRange range, TextRange nameRange)
		{
			base.AddLocation(file, range, nameRange);
			// Only the latest range is kept in _Range, so an element located more than once
			// reports its last range as FirstRange.
			_Range = range;
		}

		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;

			return resolver.Resolve(this);
		}

		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			// Checks go qualifier, then arguments, then initializers; the first match is replaced
			// and the later parts are not searched. A replacement for the qualifier that is not a
			// LiteExpression clears it.
			if (_Qualifier == oldElement)
			{
				SetQualifier(newElement as LiteExpression);
				return;
			}
			if (LiteElementHelper.Contains(_Arguments, oldElement))
			{
				LiteElementHelper.Replace(_Arguments, oldElement, newElement);
				return;
			}
			if (LiteElementHelper.Contains(_Initializers, oldElement))
			{
				LiteElementHelper.Replace(_Initializers, oldElement, newElement);
				return;
			}
		}

		/// <summary>
		/// Created on first use, so elements without arguments carry no list; AddArgument uses it,
		/// while readers go through Arguments.
		/// </summary>
		LiteExpressionCollection ArgumentsList
		{
			get
			{
				if (_Arguments == null)
					_Arguments = new LiteExpressionCollection();
				return _Arguments;
			}
		}

		/// <summary>
		/// Null is ignored; otherwise the argument is appended through
		/// LiteElementHelper.AddElement, which receives this element as the owner.
		/// </summary>
		public void AddArgument(LiteExpression argument)
		{
			if (argument == null)
				return;
			LiteElementHelper.AddElement(this, ArgumentsList, argument);
		}

		LiteExpressionCollection InitializersList
		{
			get
			{
				if (_Initializers == null)
					_Initializers = new LiteExpressionCollection();
				return _Initializers;
			}
		}

		public void AddInitializer(LiteExpression initializer)
		{
			if (initializer == null)
				return;
			LiteElementHelper.AddElement(this, InitializersList, initializer);
		}

		/// <summary>
		/// Passes _Arguments directly, which is still null when no argument was ever added.
		/// </summary>
		public void RemoveArgument(LiteExpression argument)
		{
			LiteElementHelper.RemoveElement(_Arguments, argument);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteMarkupExtensionExpression literal = new LiteMarkupExtensionExpression();
			literal.CloneDataFrom(this, options);
			return literal;
		}

		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			WriteRange(writer, _Range);
			LiteElement.Write(writer, _Qualifier);
			LiteElement.Write(writer, _Arguments);
			LiteElement.Write(writer, _Initializers);
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			// Reads back in the order WriteData wrote, so changing one of the two without the
			// other breaks stored data.
			_Range = ReadRange(reader);
			SetQualifier((LiteExpression)LiteElement.Read(reader, FirstSourceFile));
			ReadElements(ref _Arguments, reader, FirstSourceFile);
			ReadElements(ref _Initializers, reader, FirstSourceFile);
		}
		#endregion

		#region IMarkupExtensionExpression implementation

		public IExpression Qualifier
		{
			get
			{
				return _Qualifier;
			}
		}
		#endregion

		#region IWithSource implementation

		/// <summary>
		/// Through IWithSource the qualifier is seen as the source.
		/// </summary>
		IExpression IWithSource.Source
		{
			get
			{
				return _Qualifier;
			}
		}

		#endregion

		#region IExpression implementation

		public override string Name
		{
			get
			{
				// Name is taken from the qualifier, or is an empty string when there is none; the
				// setter ignores assignments.
				return Qualifier != null ? Qualifier.Name : String.Empty;
			}
			set
			{
			}
		}

		#endregion

		#region IWithArguments implementation

		public IExpressionCollection Arguments
		{
			get
			{
				// Returns the shared empty collection when no argument was added, so readers need
				// no null check.
				return _Arguments == null ? EmptyLiteElements.EmptyIExpressionCollection : _Arguments;
			}
		}

		public IExpressionCollection Initializers
		{
			get
			{
				return _Initializers == null ? EmptyLiteElements.EmptyIExpressionCollection : _Initializers;
			}
		}

		/// <summary>
		/// Args is the same as Arguments; initializers are not included.
		/// </summary>
		IExpressionCollection IWithArguments.Args
		{
			get
			{
				return Arguments;
			}
		}

		#endregion

		#region Public Properties

		public override LanguageElementType ElementType
		{
			get
			{
				return LanguageElementType.MarkupExtensionExpression;
			}
		}

		public override int ImageIndex
		{
			get
			{
				return 145;
			}
		}

		public override TextRange FirstRange
		{
			get
			{
				return _Range;
			}
		}
		#endregion
	}
}
