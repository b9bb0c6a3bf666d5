using System;

namespace DevExpress.CodeRush.StructuralParser.VB
{
	/// <summary>For Each item [As Type] In collection ... Next (Visual Basic).</summary>
	[Serializable]
	public class VBForEach : ForEach
	{
		public VBForEach()
		{
		}
		public VBForEach(LanguageElement loopVariable, Expression expression)
			: base(loopVariable, expression)
		{
		}

		/// <summary>What takes each item: the variable the loop declares, or the reference to an existing one.</summary>
		public LanguageElement Initializer { get { return LoopVariable; } }
	}

	/// <summary>A Visual Basic property (Property ... End Property, or an auto-implemented one).</summary>
	[Serializable]
	public class VBProperty : Property
	{
	}

	/// <summary>A Visual Basic event (Event Name As Handler, or a Custom Event with its handlers).</summary>
	[Serializable]
	public class VBEvent : Event
	{
	}

	/// <summary>Resume, Resume Next or Resume label: where an On Error handler goes on (Visual Basic).</summary>
	[Serializable]
	public class Resume : Statement
	{
		bool _IsNext;

		public override LanguageElementType ElementType { get { return LanguageElementType.Resume; } }

		/// <summary>The label execution goes on at (Resume label); empty for Resume and Resume Next.</summary>
		public string Label
		{
			get { return Name; }
			set { Name = value ?? string.Empty; }
		}
		/// <summary>Resume Next: execution goes on after the statement that failed.</summary>
		public bool IsNext
		{
			get { return _IsNext; }
			set { _IsNext = value; }
		}

		protected internal override bool HasSameDataAs(LanguageElement other)
		{
			return base.HasSameDataAs(other) && _IsNext == ((Resume)other)._IsNext;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			Resume statement = source as Resume;
			if (statement != null)
				_IsNext = statement._IsNext;
		}
	}
}
