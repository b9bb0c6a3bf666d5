using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A lite &lt;script&gt; element: its language, its text, and the range of the code between its
	/// tags.
	/// </summary>
	internal class LiteHtmlScriptDefinition : LiteHtmlElement, IHtmlScriptDefinition
	{
		TextRange _CodeRange;
		string _ScriptText = string.Empty;

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteHtmlScriptDefinition script = source as LiteHtmlScriptDefinition;
			if (script == null)
				return;
			Language = script.Language;
			_ScriptText = script._ScriptText;
			_CodeRange = script._CodeRange;
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteHtmlScriptDefinition result = new LiteHtmlScriptDefinition();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>Language, text, then code range; WriteData writes them in this order.</summary>
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			Language = (DotNetLanguageType)reader.ReadByte();
			_ScriptText = reader.ReadString();
			_CodeRange = ReadRange(reader);
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			writer.Write((byte)Language);
			writer.Write(_ScriptText ?? string.Empty);
			WriteRange(writer, _CodeRange);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.HtmlScriptDefinition; } }
		public DotNetLanguageType Language { get; set; }
		public string ScriptText
		{
			get { return _ScriptText; }
			set { _ScriptText = value ?? string.Empty; }
		}
		public SourceRange CodeRange
		{
			get { return _CodeRange.ToSourceRange(); }
			set { _CodeRange = value; }
		}
	}
}
